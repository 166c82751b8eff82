namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// Values are implicit, starting at 0 with ActiveDirectory, so reordering changes the stored
	/// numbers.
	/// </summary>
	public enum LdapDirectoryProfile
	{
		/// <summary>
		///	Default profile.
		/// </summary>
		ActiveDirectory,
		EDirectory,
		SunOne,
		OpenLdap,
		Other
	};
}
