namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Names shared by the administration commands and their datasets.
	/// </summary>
	public static class DraretroAdministrationConstants
	{
		public const string DataTableName = "data";
		public const string phFriendlyDomainName = "%FriendlyDomainName%";
		public const string fmtNodeSyntaxAdministrationRoles = "administration.roles.security." + phFriendlyDomainName;
		public const string fmtNodeSyntaxDistributionDistributionRoles = "administration.roles.distribution." + phFriendlyDomainName;
	}

	/// <summary>
	/// Column names of the administration datasets.
	/// </summary>
	public static class CommonDataColumns
	{
		public const string MetaFieldRoleName = "name";
		public const string MetaFieldRoleType = "type";
		public const string MetaFieldReportName = "name";
		public const string MetaFieldUserJID = "jid";
	}
}
