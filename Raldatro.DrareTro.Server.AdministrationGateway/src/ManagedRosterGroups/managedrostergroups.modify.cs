using System;
using System.Data.SqlClient;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    /// <summary>
    /// Summary description for ManagedRosterGroupsModify.
    /// </summary>
    [Traceable(TraceLevel.High)]
    public class ModifyRosterGroupCommand : RosterGroupCommand
    {
        public ModifyRosterGroupCommand(InProcessGatewayBase gw) : base(gw) { }
        #region Service Discovery Stuff
        public override string Name { get { return "Modify Managed Roster Group"; } }
        public override string NodeName { get { return "administration.managedrostergroups.modify"; } }

        #region IDiscoverableNode Members

        /// <summary>
        /// Any entity which supports the command list protocol SHOULD return the following XML.
        /// NOTE: The ability to execute commands would return [item/@jid = target.localhost
        ///       and item/@node = http://jabber.org/protocol/admin#command-list]
        /// </summary>
        /// <param name="p">Discovery Info request packet.</param>
        /// <returns></returns>
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, Object state)
        {
            // Make the new features list to return
            return new DiscoveryInfoFeatures();//No features
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, Object state)
        {
            return new DiscoveryItems();
        }

        #endregion

        #endregion

        /// <summary>
        /// Process the command (in secure mode)
        /// </summary>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            //Get Parameters
            int groupID = Int32.Parse(p.Package.ItemByNameAsText("groupid", "0"));
            // An absent jid parses from the empty default and is rejected by the IsEmpty check
            // below rather than here.
            JabberID jid = JabberID.Parse(p.Package.ItemByNameAsText("jid", String.Empty));
            string displayName = p.Package.ItemByNameAsText("displayname", String.Empty);
            string description = p.Package.ItemByNameAsText("description", String.Empty);
            string domain = _sessionManager.GetDomain(p.SocketID);
            // Broadcast defaults to on when the field is absent, while the offline and prioritized
            // flags default to off.
            bool broadcast = p.Package.ItemByNameAsBoolean("broadcast", true);
            bool broadcastOffline = p.Package.ItemByNameAsBoolean("broadcast-offline", false);
            bool broadcastPrioritized = p.Package.ItemByNameAsBoolean("broadcast-prioritized", false);

            //Verify the parameters
            if (groupID == 0)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster ID is invalid", p));
                return null;
            }

            if (jid.IsEmpty)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name is required", p));
                return null;
            }

            //If the jid has a resource, throw an error
            if (jid.HasResource)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name may not have a resource", p));
                return null;
            }

            //If the jid does not have a node, throw an error
            if (!jid.HasNode)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Name must have a node", p));
                return null;
            }

            // Only null or exactly empty is rejected; a display name of spaces passes.
            if (displayName == null || displayName.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("The Managed Roster must have a valid display name", p));
                return null;
            }

            //Make the packet call
            try
            {
                // The database is updated before the cache, so a cache failure leaves the stored
                // row changed while the client receives an error.
                ManagedGroups.UpdateManagedGroupByID(groupID, displayName, domain, description, broadcast, broadcastOffline, broadcastPrioritized);
                // The cache takes the same display name and broadcast flags as the database, so
                // the two stay in step for connected sessions.
                ManagedRosterCache.UpdateRosterInCache(groupID, displayName, broadcast, broadcastOffline, broadcastPrioritized, this._sessionManager);
            }
            catch (Exception ee)
            {
                // Every failure from either call is reported as an internal server error carrying
                // the underlying message, and no response packet is returned.
                _sessionManager.Server.HandleException(new InternalServerErrorPacketException("Managed Roster was not updated: " + ee.Message, p));
                return null;
            }

            //Give the ok and go home
            return new ExecuteCommandResponse(
                p,
                CommandStatusAttributeEnum.Completed
                );
        }

        public override string PolicyName()
        {
            // The policy checked before SecureProcessCommand runs for this command.
            return "rostergroup_modify";
        }
    }
}
