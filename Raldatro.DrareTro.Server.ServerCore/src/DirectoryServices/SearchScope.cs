#region using

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
	/// <summary>Specifies the options for setting the scope of a Active Directory search.</summary>
	public enum SearchScope
	{
		/// <summary>
		/// Indicates that the search should only include the base object.
		/// </summary>
		Base = 0x00,

		/// <summary>
		/// Indicates that the search should consider only one level below the base.
		/// </summary>
		OneLevel = 0x01,

		/// <summary>
		/// Indicates that the search should consider the all levels below the base.
		/// </summary>
		SubTree = 0x02

	}

}
