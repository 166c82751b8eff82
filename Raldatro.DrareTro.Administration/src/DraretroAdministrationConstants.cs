namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Names shared by the administration commands and their datasets.
	/// </summary>
	public static class DraretroAdministrationConstants
	{
		public const string DataTableName = "data";
	}

	/// <summary>
	/// Column names of the administration datasets.
	/// </summary>
	public static class CommonDataColumns
	{
		public const string MetaFieldRoleName = "name";
		public const string MetaFieldReportName = "name";
		public const string MetaFieldUserJID = "jid";
	}
}
