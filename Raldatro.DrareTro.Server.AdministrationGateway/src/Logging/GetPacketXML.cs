/*
 * Looks up one archived packet by the packetid request item and returns its ID and XML text as a
 * single-table DataSet on the supplied response. The query runs against the archive entity model
 * opened with the packet archive manager's connection string, and the context is disposed once the
 * table is built. The reports run policy gates access.
 */
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data.EntityModels;
using System.Data;
using System.Data.Objects;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;
using System.Linq;


namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging {
    using Raldatro.DrareTro.Server.ServerCore.Data;
    public class GetPacketXML : LoggingCommand {

        public GetPacketXML(InProcessGatewayBase gw)
            :
            base(gw)
        {

        }


        public override string Name {
            get {
                return "Get Packet XML";
            }
        }

        public override string NodeName {
            get {
                return "administration.logging.history.getpacketxml";
            }
        }

        public override string PolicyName()
        {
            //// The policy to execute
            ////
            return AdministrativePolicies.Reports_Run;
        }



        public override DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
        {
            int packetID = p.Package.ItemByNameAsInt32("packetid", -1);
            // When packetid is missing it reads as -1, and the response goes back as it came, with
            // no dataset set here and no error raised.
            if (packetID != -1) {
                using (ArchiveEntities ctx = 
                    new ArchiveEntities(PacketArchiveManager.ConnectionString))
                {

                    // Filter and projection form one LINQ to Entities query, so only the packet ID
                    // and the XML text are selected, not the whole packet entity.
                    var results = ctx.PacketSet.Where(pa => pa.PacketID == packetID)
                    .Select(pa => new { PacketID = pa.PacketID, XML = pa.PacketXML.XML });

                    // The table is built while the context is still open because the query runs
                    // only when enumerated, and it cannot run after the using block disposes the
                    // context.
                    var tbl = results.CreateTable(row => new object[] { row.PacketID, row.XML });
                    var ds = new DataSet();
                    ds.Tables.Add(tbl);
                    responsePacket.Dataset = ds;
                }
            }

            return responsePacket;
        }

    }


}
