/*
 * Deletes a managed roster group named by the request's "jid" field. The JID must be non-empty,
 * bare, and on the caller's own domain, and it must resolve to a stored group whose DomainName
 * also matches that domain. Each failed check reports a BadRequestPacketException through the
 * server's exception handler and returns null instead of a response. On success the group is
 * deleted from the store and then from ManagedRosterCache, in that order, and a completed response
 * is returned.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups {
    [Traceable(TraceLevel.Verbose)]
    public class DeleteRosterGroupCommand : RosterGroupCommand {
        public DeleteRosterGroupCommand(InProcessGatewayBase gw) : base(gw) { }

        public override string Name {
            get { return "Delete Managed Roster Group"; }
        }

        public override string NodeName {
            get { return "administration.managedrostergroups.delete"; }
        }

        /// <summary>
        /// No discovery features and no child items are advertised for this command node.
        /// </summary>
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state) {
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) {
            return new DiscoveryItems();
        }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p) {
            string mrgJID = p.Package.ItemByNameAsText("jid", string.Empty);
            if (mrgJID.Equals(string.Empty)) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name is required", p));
                return null;
            }

            JabberID JID_MRG = JabberID.Parse(mrgJID);
            if (!JID_MRG.IsBareJID()) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name format is invalid", p));
                return null;
            }

            string domain = _sessionManager.GetDomain(p.SocketID);
            // The JID's server part, as text, is compared with the caller's domain lower-cased, so
            // a JID whose server part is written in upper case fails here even if it names the
            // same domain.
            if (!JID_MRG.ServerJID.ToString().Equals(domain.ToLower())) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("The Domain of the Roster JID does not match your logged in domain.", p));
                return null;
            }

            // A lookup that returns no row is rejected; otherwise the first row supplies the
            // ID and the domain.
            System.Data.DataSet managedGroup = ManagedGroups.ReadManagedGroupByManagedGroupJID(JID_MRG.ToString());
            if (managedGroup == null || managedGroup.Tables.Count == 0 || managedGroup.Tables[0].Rows.Count == 0) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster was not found.", p));
                return null;
            }
            // ManagedGroupID and DomainName are read before the try block below, so a conversion
            // failure here is not turned into a bad-request reply.
            int managedGroupID = System.Convert.ToInt32(managedGroup.Tables[0].Rows[0]["ManagedGroupID"]);
            string domainName = System.Convert.ToString(managedGroup.Tables[0].Rows[0]["DomainName"]);
            // This check compares both sides lower-cased, so "Chat" and "chat" match.
            if (!domainName.ToLower().Equals(domain.ToLower())) {
                _sessionManager.Server.HandleException(new BadRequestPacketException("The Domain of the Roster does not match the domain of the JID that was passed in.", p));
                return null;
            }

            // The store delete comes first; if the cache removal then throws, the stored group is
            // already gone and is not restored, and the caller still receives a "not deleted"
            // error.
            try {
                ManagedGroups.DeleteManagedGroupByManagedGroupJID(JID_MRG.ToString());
                // The cache entry is keyed by the numeric ID and domain name read from the lookup
                // row, not by the JID.
                ManagedRosterCache.DeleteRosterFromCache(managedGroupID, domainName, _sessionManager);
            } catch (System.Exception e) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Managed Roster was not deleted: " + e.Message, p));
                return null;
            }

            return new ExecuteCommandResponse(p, Raldatro.DrareTro.Core.IQ.Commands.CommandStatusAttributeEnum.completed);
        }

        public override string PolicyName() { return "rostergroup_delete"; }
    }
}
