/*
 * Answers an administration command with a dataset of managed roster groups. The domain is taken
 * from the session bound to the request's socket, and the rows read for that domain are wrapped in
 * a completed response. An exception is reported through HandleException and the method returns
 * null.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups {
    [Traceable(TraceLevel.Verbose)]
    public class EnumerateAllRosterGroupsCommand : RosterGroupCommand {
        public EnumerateAllRosterGroupsCommand(InProcessGatewayBase gw) : base(gw) { }

        public override string Name {
            get { return "Enumerate All Managed Roster Groups"; }
        }

        public override string NodeName {
            get { return "administration.managedrostergroups.enumerateall"; }
        }

        /// <summary>
        /// Discovery for this node advertises no features, and ItemsQuery below lists no items.
        /// </summary>
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state) {
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) {
            return new DiscoveryItems();
        }

        /// <summary>
        /// Lists managed groups only for the domain of the caller's own session, so no domain can
        /// be chosen through the request.
        /// </summary>
        public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p) {
            // Both the domain lookup and the read are inside the try, so a failure in either
            // becomes a bad-request error that carries the exception message.
            try {
                string domain = _sessionManager.GetDomain(p.SocketID);
                System.Data.DataSet ds = ManagedGroups.ReadManagedGroupsByDomain(domain);
                return new DatasetEnabledCommandResponse(NodeName, p.From, p.To, Raldatro.DrareTro.Core.IQ.Commands.CommandStatusAttributeEnum.completed, ds);
            } catch (System.Exception e) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Managed Rosters were not enumerated: " + e.Message, p));
            }
            // This null is reached only after an exception, so it means the failure has already
            // been reported.
            return null;
        }

        public override string PolicyName() { return "rostergroup_enumerate"; }
    }
}
