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
		private bool		_canEnumerateReports;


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
				return _canEnumerateReports;
			}
		}

		/// <summary>
		/// Whether the reports node advertises the enumeration of reports to this account.
		/// </summary>
		public override void CheckPermissions()
		{
			_canEnumerateReports = CheckPermissionImpl(AdministrativeDrareTroNamespaces.EnumerateReports, FullReportsNodeAddress);
		}
		#endregion 

		#region Reports API
		internal JabberID FullReportsNodeAddress
		{
			get
			{
				return new JabberID("reports", AdminGatewayAddress.Server, string.Empty);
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

				// The reports node lists each report as an item: its name and its command node.
				Core.IQ.Disco.DiscoveryItemsResponse items = (Core.IQ.Disco.DiscoveryItemsResponse)SendAndReceive(new Core.IQ.Disco.DiscoveryItemsRequest(FullReportsNodeAddress));
				_reports = new Reports();
				foreach (Core.IQ.Disco.DiscoveryItem item in items.Items)
					_reports.Add(new Report(item.Name, item.Node, this));
			}
			return _reports;
		}

		/// <summary>
		/// Runs the report's command at the reports node and returns its data.
		/// </summary>
		internal System.Data.DataSet RunReport(string nodeName)
		{
			return DoOperationImpl(nodeName, null, FullReportsNodeAddress);
		}


		#endregion
	}
}
