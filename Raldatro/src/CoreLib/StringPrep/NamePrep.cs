namespace Raldatro.CoreLib.StringPrep
{
	/// <summary>
	/// The Nameprep profile (RFC 3491) for domain names.
	/// </summary>
	public static class NamePrep
	{
		public static string Prepare(string name)
		{
			return StringPrep.Prepare(name, true, string.Empty);
		}
	}
}
