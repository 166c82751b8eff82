namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Element and attribute names shared by the packet classes.
	/// </summary>
	public static class Strings
	{
		public const string bind = "bind";
		public const string features = "features";
		public const string id = "id";
		public const string iq = "iq";
		public const string item = "item";
		public const string mime_type = "mime-type";
		public const string profile = "profile";
		public const string query = "query";
		public const string resource = "resource";
		public const string set = "set";
		public const string si = "si";
		public const string type = "type";
	}
}
