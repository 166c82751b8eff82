/*
 * Returns the logged record of one packet by its audit ID as a DataSet on the response the caller
 * supplies, optionally narrowed by include and exclude extension filters. The request must carry
 * PacketAuditID, and the reports run policy gates access.
 */
namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging {
    using System;
    using System.Data;
    using Raldatro.DrareTro.Administration;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core.IQ.Commands;
    using Raldatro.DrareTro.Core.IQ.Disco;
    using Raldatro.DrareTro.Server.ServerCore;
    using Raldatro.DrareTro.Server.ServerCore.Data;
    using Raldatro.DrareTro.Server.ServerCore.Gateways;
    using Raldatro.Trace;

    public class GetPacketLoggingCommand : LoggingCommand {
        public GetPacketLoggingCommand(InProcessGatewayBase gw) : base(gw) { }

        public override DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p,
                                                                                  DatasetEnabledCommandResponse
                                                                                      responsePacket) {
            // -1 is the fallback for a missing item, so an absent ID and an explicit -1 both end
            // in an ArgumentException with no message.
            int packetID = p.Package.ItemByNameAsInt32("PacketAuditID", -1);

            if (-1 == packetID) {
                throw new ArgumentException();
            }

            // The include default is "*", so when neither filter item is sent the filtering below
            // still runs; it is skipped only when both values arrive empty.
            string includeExtensions = p.Package.ItemByNameAsText("includeExtensionsFilter", "*");
            string excludeExtensions = p.Package.ItemByNameAsText("excludeExtensionsFilter", string.Empty);

            DataSet ds = PacketLogging.ReadPacketLoggingById(packetID);

            if (!string.IsNullOrEmpty(includeExtensions) || !string.IsNullOrEmpty(excludeExtensions)) {
                ds = PacketHistoryLoggingCommand.FilterExtensions(ds, includeExtensions, excludeExtensions);
            }
            // The passed-in response is reused, and any dataset it already carried is replaced.
            responsePacket.Dataset = ds;

            return responsePacket;
        }

        public override string PolicyName() {
            return AdministrativePolicies.Reports_Run;
        }

        public override string Name {
            get { return "Get Packet Logging"; }
        }

        public override string NodeName {
            get { return "administration.logging.history.getpacketlogging"; }
        }
    }
}
