/*
 * Removes one member from a managed roster group. It validates the group JID and the member
 * identifier from the request, loads the group and its member rows, finds the matching row, evicts
 * that member from the managed roster cache and then deletes the row from the database. Each
 * validation failure is reported through the server's exception handler as a bad request or
 * malformed JID error, and the method returns null instead of a response. The group must belong to
 * the caller's domain, and the discovery overrides return empty features and items.
 */
namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups {
    using System;
    using System.Data;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core.IQ.Commands;
    using Raldatro.DrareTro.Core.IQ.Disco;
    using Raldatro.DrareTro.Server.ServerCore;
    using Raldatro.DrareTro.Server.ServerCore.Data;
    using Raldatro.DrareTro.Server.ServerCore.Gateways;
    using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
    using Raldatro.Trace;

    [Traceable(TraceLevel.ErrorsOnly)]
    public class DeleteRosterGroupItemMemberCommand : RosterGroupCommand
    {
        public DeleteRosterGroupItemMemberCommand(InProcessGatewayBase gw)
            : base(gw)
        {
        }

        public override string Name {
            get { return "Delete Managed Roster Item Member"; }
        }

        public override string NodeName {
            get { return "administration.managedrostergroups.deletegroupitemmember"; }
        }


        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            //// See base for documentation
            ////
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            //// See base for documentation
            ////
            return new DiscoveryItems();
        }

        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p) 
        {
            //// get the contained values
            string domain = _sessionManager.GetDomain(p.SocketID);
            // Absent items default to empty, which the checks below treat as missing. groupitemjid
            // is required and parsed even when the member is a role matched only by rolename,
            // while rolename may stay empty.
            string ownerRosterJID = p.Package.ItemByNameAsText("groupjid", string.Empty);
            string childItemJID = p.Package.ItemByNameAsText("groupitemjid", string.Empty);
            string roleName = p.Package.ItemByNameAsText("rolename", string.Empty);

            if (ownerRosterJID.Equals(string.Empty)) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Owning Roster JID is required", p));
                return null;
            }

            if (childItemJID.Equals(string.Empty)) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Child Item JID is required", p));
                return null;
            }

            JabberID rosterJID = null;
            JabberID childJID = null;
            try {

                // Any parse exception becomes a malformed JID error, and the exception's own
                // message is not passed on.
                rosterJID = JabberID.Parse(ownerRosterJID);
            }
            catch (Exception) {
                _sessionManager.Server.HandleException(
                    new JIDMalformedPacketException("Owning Roster JID is malformed", p));
                return null;
            }

            try {
                childJID = JabberID.Parse(childItemJID);
            }
            catch (Exception) {
                _sessionManager.Server.HandleException(
                    new JIDMalformedPacketException("Child Item JID is malformed", p));
                return null;
            }

            // Only the group JID must be bare. The member JID is not checked for a resource, and
            // matching below compares the raw request string, not the parsed JID.
            if (!rosterJID.IsBareJID()) {
                _sessionManager.Server.HandleException(
                    new JIDMalformedPacketException("Owning Roster JID is improperly formed", p));
                return null;
            }

            //// they contained values were valid
            //// read the managed group
            ////
            DataSet managedGroupDS = ManagedGroups.ReadManagedGroupByManagedGroupJID(rosterJID.ToString());

            // A result with no table and one with no row both mean the group does not exist, and
            // both give the same error.
            if (managedGroupDS.Tables.Count == 0) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster JID", p));
                return null;
            }

            if (managedGroupDS.Tables[0].Rows.Count == 0) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster JID", p));
                return null;
            }

            // A group stored for another domain is refused like an unknown one.
            if (!string.Equals(Convert.ToString(managedGroupDS.Tables[0].Rows[0]["DomainName"]), domain, StringComparison.OrdinalIgnoreCase)) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster JID", p));
                return null;
            }

            // ManagedGroupID from the first row keys the member lookup and every cache removal
            // below.
            int groupID = Convert.ToInt32(managedGroupDS.Tables[0].Rows[0]["ManagedGroupID"]);

            //// get the children
            ////
            DataSet childItemDS = ManagedGroups.ReadManagedGroupMembersByManagedGroup(groupID);

            // A group with no member rows is reported as an unknown item, not as an unknown group.
            if (childItemDS.Tables.Count == 0) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster Item JID", p));
                return null;
            }

            if (childItemDS.Tables[0].Rows.Count == 0) {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster Item JID", p));
                return null;
            }


            // memberID of -1 means no match yet, and memberType and memberRoleName are set only
            // together with it.
            int memberType = 0;
            int memberID = -1;
            string memberRoleName = string.Empty;

            //// now find the kid
            //// .. as internal user, external user, nested group or role
            ////
            string internalJID, externalJID, nestedGroupJID;
            int rowMemberID;
            string rowRoleName;
            // Rows are checked in order and the first hit wins. Within a row, the internal user,
            // external user, nested group and role columns are tried in that order. JID
            // comparisons are exact and case sensitive, unlike the domain check above.
            // Convert.ToString turns DBNull into an empty string, and empty column values are
            // skipped. Example: with groupitemjid a@x and rolename Admins, an earlier row whose
            // ContainedRoleName is Admins matches as a role, even if a later row holds a@x as an
            // internal user.
            foreach (DataRow childItemRow in childItemDS.Tables[0].Rows) {
                internalJID = Convert.ToString(childItemRow["ContainedInternalUserJID"]);
                externalJID = Convert.ToString(childItemRow["ContainedExternalUserJID"]);
                nestedGroupJID = Convert.ToString(childItemRow["ContainedManagedGroupJID"]);
                rowMemberID = Convert.ToInt32(childItemRow["ManagedGroupMemberID"]);
                rowRoleName = Convert.ToString(childItemRow["ContainedRoleName"]);

                if (!internalJID.Equals(string.Empty) && internalJID.Equals(childItemJID)) {
                    memberType = Constants.ManagedGroupMemberType_InternalUser;
                    memberID = rowMemberID;
                    memberRoleName = rowRoleName;
                    break;
                }
                if (!externalJID.Equals(string.Empty) && externalJID.Equals(childItemJID)) {
                    memberType = Constants.ManagedGroupMemberType_ExternalUser;
                    memberID = rowMemberID;
                    memberRoleName = rowRoleName;
                    break;
                }
                if (!nestedGroupJID.Equals(string.Empty) && nestedGroupJID.Equals(childItemJID)) {
                    memberType = Constants.ManagedGroupMemberType_ManagedGroup;
                    memberID = rowMemberID;
                    memberRoleName = rowRoleName;
                    break;
                }
                // A role row is matched by rolename rather than groupitemjid and is recorded as
                // ManagedGroupMemberType_XMPPRole.
                if (!rowRoleName.Equals(string.Empty) && rowRoleName.Equals(roleName)) {
                    memberType = Constants.ManagedGroupMemberType_XMPPRole;
                    memberID = rowMemberID;
                    memberRoleName = rowRoleName;
                    break;
                }
            }

            //// if a match within the child item datatable
            //// .. was not found don't proceed
            ////
            if (memberID == -1)
            {
                _sessionManager.Server.HandleException(
                    new BadRequestPacketException("Unknown Managed Roster Item For Group", p));
                return null;
            }

            //// We have our match remove the item from the cache
            //// .. and delete the member from the database
            ////
            try {
                // The cache is updated before the database delete. If a cache removal throws, the
                // row is not deleted and the error goes back as a bad request carrying the
                // exception message.
                if (memberType == Constants.ManagedGroupMemberType_InternalUser) {
                    ManagedRosterCache.RemoveInternalUserFromCache(childJID, groupID, _sessionManager, domain);
                }
                else if (memberType == Constants.ManagedGroupMemberType_ExternalUser) {
                    ManagedRosterCache.RemoveExternalUserFromCache(childJID, groupID, _sessionManager, domain);
                }
                else if (memberType == Constants.ManagedGroupMemberType_ManagedGroup) {
                    ManagedRosterCache.RemoveNestedGroupFromCache(childJID, groupID, _sessionManager, domain);
                }
                else if (memberType >= Constants.ManagedGroupMemberType_XMPPRole && memberType <= Constants.ManagedGroupMemberType_LDAPRole)
                {
                    // Role members are evicted by role name, domain and group rather than by the
                    // parsed member JID. The range test accepts the role type constants from
                    // XMPPRole through LDAPRole.
                    ManagedRosterCache.RemoveRoleItemFromCache(
                        memberRoleName, domain, groupID, _sessionManager);
                }
                // Deletion is by the member row's ID, so only the matched row is removed, even if
                // other rows hold the same JID.
                ManagedGroups.DeleteManagedGroupMember(memberID);
            }
            catch (Exception ee) {
                _sessionManager.Server.HandleException(
                        new BadRequestPacketException("Managed Roster Item was not deleted: " + ee.Message, p));
                return null;
            }

            // Success returns an empty completed response without the deleted member's details.
            return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
        }


        public override string PolicyName()
        {
            //// The policy to execute
            ////
            return AdministrativePolicies.RosterGroup_Modify_Members;
        }

    }
}
