/*
 * Report command that fills the response packet it is given with a dataset from
 * Reports.ReadTopStorageUsers and returns that same packet. It is governed by the "reports_run"
 * policy. It also exposes an assembly name and a class name that identify the report definition
 * used with this node.
 */
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports
{
	public class ReportTopStorageUsers : ReportCommand
	{
		public ReportTopStorageUsers(InProcessGatewayBase gw) : base(gw)
		{
		}

        #region ICommandProcessor Members
        public override string Name
		{
            get{ return "Top Storage Users"; }
		}
		
		public override string NodeName
		{
			get
			{
                return "report.top.storage.users";
			}
		}
		
        public override DatasetEnabledCommandResponse SecureProcessReportCommand(DatasetEnabledCommandRequest p,
	        DatasetEnabledCommandResponse responsePacket)
        {
            // Any dataset already on the passed response is replaced, and because there is no try
            // block here, a data-access exception passes straight to the caller.
            responsePacket.Dataset = Raldatro.DrareTro.Server.ServerCore.Data.Reports.ReadTopStorageUsers();

	        return responsePacket;
        }

        public override string PolicyName()
        {
            return "reports_run";
        }

        public override string AssemblyName
        {
            // Both names are returned exactly as written, with no path and no version attached.
            get { return "StandardReports.dll"; }
        }

        public override string ClassName
        {
            get { return "Raldatro.Reports.TopStorageUsers"; }
        }

        #endregion
    }
}
