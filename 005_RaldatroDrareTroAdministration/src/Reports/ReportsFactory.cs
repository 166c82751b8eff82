namespace Raldatro.DrareTro.Administration.Reports
{
	#region Using directives
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	#endregion

	/// <summary>
	/// Provides access to the global portal reports.
	/// </summary>
	public class ReportsFactory : SecureConnectedAdminBase
	{
		public const string Command_EnumerateAllReports = "administration.reports.enumerate";

		private Reports		_reports;
		private bool		_cacheValid;


		#region Constructor & Permission determination
		public ReportsFactory(Session connection):base(connection, null, null, null, null)
		{
		}


		public bool CanEnumerateReports
		{
			get
			{
				// Permissions are checked only once; _cacheValid is set afterwards, so a throwing
				// check is retried on the next read.
				if (!_cacheValid)
				{
					CheckPermissions();
					_cacheValid = true;
				}
				return IsAuthorized;
			}
		}
		#endregion 

		#region Reports API
		internal JabberID FullReportsNodeAddress
		{
			get
			{
				// Reports are addressed to the administrator's own JID, not to a separate node.
				return this.AdminJID;
			}
		}
		
		/// <summary>
		/// Returns global portal reports list
		/// </summary>
		/// <returns></returns>
		public Reports GetReports()
		{
			// Reports are fetched once and cached, so later calls skip the permission check and
			// the request.
			if (_reports == null)
			{
				if (!CanEnumerateReports)
					throw new DraretroSecurityException();

				System.Data.DataSet ds = DoOperationImpl(Command_EnumerateAllReports, null, FullReportsNodeAddress);
				_reports = new Reports(this, ds, DraretroAdministrationConstants.DataTableName, Command_EnumerateAllReports, CommonDataColumns.MetaFieldReportName, FullReportsNodeAddress);
			}
			return _reports;
		}


		#endregion
	}
}
