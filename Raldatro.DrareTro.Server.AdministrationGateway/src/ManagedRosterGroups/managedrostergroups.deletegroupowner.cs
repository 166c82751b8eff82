/*
 * Deletes one managed roster group owner, given its numeric ID. The ID is checked first, then the
 * owner row is read to learn its group and owner type. The matching cache entry is dropped: by JID
 * for internal users, or by role name plus the requester's domain for XMPP, Active Directory or
 * LDAP roles. Only then is the row removed from the database. Each failure goes to the server's
 * exception handler, and the method then returns null instead of a response.
 */
using System;
using System.Data;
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
    /// Summary description for ManagedRosterGroupsDelete.
    /// </summary>
    [Traceable(TraceLevel.High)]
    public class DeleteRosterGroupOwnerCommand : RosterGroupCommand
    {

        public DeleteRosterGroupOwnerCommand(InProcessGatewayBase gw) : base(gw) { }
        #region Service Discovery Stuff
        public override string Name { get { return "Delete Managed Roster Owner"; } }
        public override string NodeName { get { return "administration.managedrostergroups.deletegroupowner"; } }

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
            // Domain of the requesting connection, used only to find role-based owners in the
            // cache.
            string domain = _sessionManager.GetDomain(p.SocketID);
            DataSet ds;
            int groupOwnerID;
            int groupOwnerType;
            int groupID;
            string groupOwnerJID;
            string groupOwnerRoleName;

            JabberID groupOwnerJIDasJID;

            // A missing item yields the default 0, which the next check reports as missing rather
            // than invalid; negative IDs fall through to the second check.
            groupOwnerID = p.Package.ItemByNameAsInt32("groupownerid", 0);

            if (groupOwnerID.Equals(0))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Group Owner ID is required", p));
                return null;
            }

            if (groupOwnerID < 1)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Group Owner ID is invalid", p));
                return null;
            }

            try
            {
                //Get the types to see what we are dealing with
                ds = ManagedGroups.ReadManagedGroupOwnerByID(groupOwnerID);

                // An ID with no matching row stops here, before any cache or database change.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Owner was not found in managed roster", p));
                    return null;
                }

                // Only the first row is read; its group ID is used for the cache removal in both
                // owner branches.
                groupID = Convert.ToInt32(ds.Tables[0].Rows[0]["ManagedGroupID"]);
                groupOwnerType = Convert.ToInt32(ds.Tables[0].Rows[0]["ManagedGroupOwnerTypeID"]);

                // Owner types outside the four checked here skip cache removal, but their database
                // row is still deleted below.
                if (groupOwnerType == Constants.ManagedGroupOwnerType_InternalUser)
                {
                    groupOwnerJID = Convert.ToString(ds.Tables[0].Rows[0]["OwnerUserJID"]);
                    groupOwnerJIDasJID = JabberID.Parse(groupOwnerJID);
                    // The stored owner JID string is parsed back into a JabberID so the cache
                    // entry for that user in this group can be removed.
                    ManagedRosterCache.RemoveOwnerJIDFromCache(groupOwnerJIDasJID, groupID, this._sessionManager);
                }
                else if ((groupOwnerType == Constants.ManagedGroupOwnerType_XMPPRole) ||
                        (groupOwnerType == Constants.ManagedGroupOwnerType_ActiveDirectoryRole) ||
                        (groupOwnerType == Constants.ManagedGroupOwnerType_LDAPRole))
                {
                    groupOwnerRoleName = Convert.ToString(ds.Tables[0].Rows[0]["OwnerRoleName"]);
                    // Role owners are removed by role name and the requester's domain, so the same
                    // role name in another domain is not touched here.
                    ManagedRosterCache.RemoveOwnerRoleFromCache(groupOwnerRoleName, domain, groupID, this._sessionManager);
                }

                //Make the packet call
                ManagedGroups.DeleteManagedGroupOwner(groupOwnerID);
            }
            catch (Exception ee)
            {
                // Any exception from the read, either cache removal or the delete is reported as a
                // bad request that carries the exception message.
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster Owner was not deleted: " + ee.Message, p));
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
            return "rostergroup_modify_owners";
        }
    }
}
