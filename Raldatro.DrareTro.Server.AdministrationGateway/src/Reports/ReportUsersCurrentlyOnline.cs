/*
 * Defines the report command that returns the users currently online. It runs through the
 * ReportCommand base and is guarded by the reports_run policy. The dataset comes from the server
 * data layer's Reports.ReadUsersCurrentlyOnline and is attached to the response packet the base
 * passes in.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports
{
	public class ReportUsersCurrentlyOnline : ReportCommand
	{
		public ReportUsersCurrentlyOnline(InProcessGatewayBase gw)
			: base(gw)
		{
		
		}
		public override string Name
		{
			get
			{
				return "Users Currently Online";
			}
		}

		public override string NodeName
		{
			get
			{
				return "report.users.currently.online";
			}
		}

		/// <summary>
		/// Fills the Dataset of the supplied response and returns that same object. Other fields of
		/// the response stay as the caller set them.
		/// </summary>
		public override DatasetEnabledCommandResponse SecureProcessReportCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
		{
			responsePacket.Dataset = Raldatro.DrareTro.Server.ServerCore.Data.Reports.ReadUsersCurrentlyOnline();
			return responsePacket;
		}


		public override string PolicyName()
		{
			return "reports_run";
		}


		/// <summary>
		/// AssemblyName and ClassName are fixed strings returned to whatever reads them. This class
		/// does not use them itself.
		/// </summary>
		public override string AssemblyName
		{
			get { return "StandardReports.dll"; }
		}
		public override string ClassName
		{
			get { return "Raldatro.Reports.UsersCurrentlyOnline"; }
		}

	}
}
