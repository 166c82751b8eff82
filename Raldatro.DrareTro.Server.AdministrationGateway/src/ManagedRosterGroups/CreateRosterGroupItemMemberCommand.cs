/*
 * Adds one member, which may be a nested group, a distribution role or a user, to an existing
 * managed roster group. SecureProcessCommand validates the group ID and member type from the
 * request package, then hands off to AddChildGroup, AddChildRole or CreateUser. Each helper checks
 * ManagedRosterCache for a duplicate, stores the row through ManagedGroups, adds the item to the
 * cache and writes result fields into the shared response. Failures are reported through the
 * server's HandleException, and the helper returns -1, which makes SecureProcessCommand return
 * null instead of the response.
 */
using System;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Caching;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups
{
    [Trace.Traceable(Trace.TraceLevel.Detail)]
    public class CreateRosterGroupItemMemberCommand : RosterGroupCommand
    {
        public CreateRosterGroupItemMemberCommand(InProcessGatewayBase gw) : base(gw) { }

        public override String Name
        {
            get
            {
                return "Create New Managed Roster Item Member";
            }
        }

        public override String NodeName
        {
            get
            {
                return "administration.managedrostergroups.creategroupitemmember";
            }
        }

        /// <summary>
        /// Returns empty feature and item lists for this command node.
        /// </summary>
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, Object state)
        {
            return new DiscoveryInfoFeatures();
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, Object state)
        {
            return new DiscoveryItems();
        }

        /// <summary>
        /// Returns the completed response on success. After each validation failure it reports the
        /// error through HandleException and returns null; it does not throw.
        /// </summary>
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            String domainName = _sessionManager.GetDomain( p.SocketID );

            // The group ID arrives as text. An empty or missing value is rejected before any
            // parsing is attempted.
            String managedGroupId = p.Package.ItemByNameAsText("groupid", String.Empty);

            if (managedGroupId.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster ID is required", p));

                return null;
            }

            // Values that are not numbers or do not fit in an int, such as "abc" or "99999999999",
            // fail in int.Parse and are caught below. Parsed values under 1, such as "0" or "-5",
            // are rejected next. Only positive IDs reach the helpers.
            int managedGroupIDInt = 0;

            try
            {
                managedGroupIDInt = int.Parse(managedGroupId);
            }
            catch (Exception)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster ID is invalid", p));

                return null;
            }

            if (managedGroupIDInt < 1)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Managed Roster ID is invalid", p));

                return null;
            }

            // Lowercased here so that "Group", "ROLE" and "user" all match the comparisons below.
            String packageType = p.Package.ItemByNameAsText("grouptype", String.Empty).ToLower();

            if (packageType.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Package Type is required", p));

                return null;
            }

            // Takes the first DataSubmit extension, if there is one. It is required only for the
            // user type and is checked in that branch.
            DataSubmit userForm = null;

            foreach (PacketExtension pe in p.Extensions)
            {
                if (pe is DataSubmit)
                {
                    userForm = (DataSubmit)pe;
                    break;
                }
            }

            // UserManager for the session's domain, passed on to the role and user helpers.
            UserManager um = _sessionManager.GetUserManager(domainName);
            
            int newManagedGroupItemId = 0;

            // Created as Completed before the work starts so the helpers can add result fields to
            // it. It is dropped whenever a helper returns -1.
            ExecuteCommandResponse response = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Completed);

            if (packageType.ToLower() == "group")
            {
                // A missing childgroupjid item becomes an empty string, which AddChildGroup
                // rejects as required.
                String childGroupItemJid = p.Package.ItemByNameAsText("childgroupjid", String.Empty);

                newManagedGroupItemId = AddChildGroup(response, childGroupItemJid, domainName, managedGroupIDInt, p);

                if (newManagedGroupItemId == -1)
                {
                    return null;
                }

            }
            else if (packageType.ToLower() == "role")
            {
                // A missing childgrouprole item becomes an empty string, which AddChildRole
                // rejects as required.
                String childGroupRoleName = p.Package.ItemByNameAsText("childgrouprole", String.Empty);

                newManagedGroupItemId = AddChildRole(response, childGroupRoleName, domainName, um, managedGroupIDInt, p);

                if (newManagedGroupItemId == -1)
                {
                    return null;
                }
            }
            else if (packageType.ToLower() == "user")
            {
                
                // The form is checked only in this branch because group and role members come from
                // package items, not from the form.
                if (userForm == null)
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException("Data Submission Form Extension is required", p));

                    return null;
                }
               
                newManagedGroupItemId = CreateUser(response, userForm, um, domainName, managedGroupIDInt, p);

                if (newManagedGroupItemId == -1)
                {
                    return null;
                }

            }
            else
            {
                // Any type other than group, role or user ends the request here.
                _sessionManager.Server.HandleException(new BadRequestPacketException("Package Type is invalid", p));

                return null;
            }

            return response;
        }

        /// <summary>
        /// Validates the role name and refuses a role already in the roster. If the domain
        /// auto-registers, it first creates the role's users, then stores the member row and caches
        /// it. Returns the new item ID, or -1 after reporting the error.
        /// </summary>
        private int AddChildRole(ExecuteCommandResponse returnToClient, String childRoleName, String domainName, UserManager userManager, int rosterGroupID, Packet originalPacket)
        {
            // Built from the fixed text distribution-role, the request's target server and the
            // role name. It is used only for the cache duplicate check.
            JabberID childRoleJid = new JabberID("distribution-role", originalPacket.To.Server, childRoleName);

            if (childRoleName == null)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role is required", originalPacket));

                return -1;
            }
            else if (childRoleName.Equals(String.Empty))
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Role is required", originalPacket));

                return -1;
            }
            else if (!userManager.IsValidRoleName(childRoleName))
            {
                _sessionManager.Server.HandleException(new JIDMalformedPacketException("Malformed Role Name", originalPacket));

                return -1;
            }
            else //is valid
            {
                try
                {
                    // The cache lookup also checks that the roster group exists. An
                    // ArgumentOutOfRangeException from it is reported as an unknown roster ID.
                    if (ManagedRosterCache.RosterContainsRole(rosterGroupID, childRoleJid, _sessionManager))
                    {
                        _sessionManager.Server.HandleException(new ConflictPacketException("Role Already Exists for Managed Roster", originalPacket));

                        return -1;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    _sessionManager.Server.HandleException(new ConflictPacketException("Managed RosterID is unknown", originalPacket));

                    return -1;
                }

                UserManagerConfig umc = _sessionManager.GetUserManagerConfig(domainName);

                // With auto-registration on, the role's users are created before the member row is
                // written, even if the insert below later fails.
                if (umc.AutoRegister == true)
                {
                    userManager.CreateAllRoleUsersIfRequired(childRoleName, domainName, _sessionManager);
                }
            }

            int newMgItemId = 0;

            try
            {
                // The type code comes from the UserManager, and the role name fills two of the
                // fields. Catching the store's duplicate-key error reports a duplicate that the
                // cache did not show.
                newMgItemId = ManagedGroups.CreateManagedGroupMember(userManager.ManagedGroupItemRoleTypeId, rosterGroupID, childRoleName, String.Empty, String.Empty, String.Empty, childRoleName);


            }
            catch (DuplicateKeyException )
            {
                _sessionManager.Server.HandleException(new ConflictPacketException("Role Already Exists for Managed Roster", originalPacket));


                return -1;
            }

            // The cache is updated only after a successful insert, so a failed insert leaves the
            // cache unchanged.
            ManagedRosterCache.AddRoleItemToCache(childRoleName, domainName, rosterGroupID, _sessionManager);

            return newMgItemId;
        }

        /// <summary>
        /// Adds another roster group, given as a bare JID in the session's domain, as a nested
        /// member. Returns the new item ID and adds the JID to the response as nestedgroupjid, or
        /// returns -1 after reporting the error.
        /// </summary>
        private int AddChildGroup(ExecuteCommandResponse returnToClient, String childGroupName, String domainName, int rosterGroupID, Packet originalPacket)
        {
            JabberID childGroupJid = null;

            if (childGroupName == null)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Child Group JID is required", originalPacket));

                return -1;
            }
            else
            {
                if (childGroupName.Equals(String.Empty))
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException("Child Group JID is required", originalPacket));

                    return -1;
                }

                try
                {
                    // Any exception while parsing the JID text is reported as a malformed JID.
                    childGroupJid = new JabberID(childGroupName);
                }
                catch (Exception)
                {
                    _sessionManager.Server.HandleException(new JIDMalformedPacketException("Invalid Child Group JID", originalPacket));

                    return -1;
                }

                // A JID that carries a resource part is refused; only the bare form is stored.
                if (!childGroupJid.IsBareJID())
                {
                    _sessionManager.Server.HandleException(new JIDMalformedPacketException("Invalid Resource on Child Group JID", originalPacket));

                    return -1;
                }

                // The JID's server part must match the session domain exactly as a string. Any
                // other domain is rejected before the cache is consulted.
                if (!childGroupJid.ServerJID.ToString().Equals(domainName))
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException("JID must match the logged in domain", originalPacket));

                    return -1;
                }
                else
                {

                    try
                    {
                        // As in AddChildRole, this lookup both detects duplicates and, through
                        // ArgumentOutOfRangeException, an unknown roster ID.
                        if (ManagedRosterCache.RosterContainsJID(rosterGroupID, childGroupJid, _sessionManager))
                        {
                            _sessionManager.Server.HandleException(new ConflictPacketException("JID Already Exists for Managed Roster", originalPacket));

                            return -1;
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        _sessionManager.Server.HandleException(new ConflictPacketException("Managed RosterID is unknown", originalPacket));

                        return -1;
                    }

                }
            }

            int newMgItemId = 0;

            try
            {
                // Stored with type code 103. The JID's user part and the full JID text go into the
                // positions shown, and the other fields are empty.
                newMgItemId = ManagedGroups.CreateManagedGroupMember(103, rosterGroupID, childGroupJid.UserName, String.Empty, String.Empty, childGroupJid.ToString(), String.Empty);
            }
            catch (DuplicateKeyException )
            {
                _sessionManager.Server.HandleException(new ConflictPacketException("JID Already Exists for Managed Roster", originalPacket));


                return -1;
            }

            // The cache and the response are updated only after the row is stored.
            ManagedRosterCache.AddNestedGroupToCache(childGroupJid, rosterGroupID, _sessionManager, domainName);

            returnToClient.Package.Add("nestedgroupjid", childGroupJid.ToString());

            return newMgItemId;

        }

        /// <summary>
        /// Every user is first checked against the cache. Users in the session domain are internal:
        /// they may be auto-registered, and are stored with type 101. Any other domain is external
        /// and stored with type 102, with the same duplicate-key catch.
        /// </summary>
        private int CreateUser(ExecuteCommandResponse returnToClient, DataSubmit submitForm, UserManager um, String domainName, int rosterGroupID, Packet originalPacket)
        {
            UserInformation userInfo = null;


            // The JID, friendly name and key/value collections all come from the submitted form
            // through the UserManager.
            userInfo = um.ExtractUserInformation(submitForm);

            int newMgItemId = 0;

            // A JID with a resource part is refused before the cache or the store is touched.
            if (userInfo.JID.IsBareJID() == false)
            {
                _sessionManager.Server.HandleException(new BadRequestPacketException("Only bare JIDs can be added as users to the managed group", originalPacket));

                return -1;
            }

            try
            {
                // An ArgumentOutOfRangeException from this lookup means the roster group ID is
                // unknown.
                if (ManagedRosterCache.RosterContainsJID(rosterGroupID, userInfo.JID, _sessionManager))
                {
                    _sessionManager.Server.HandleException(new ConflictPacketException("JID Already Exists for Managed Roster", originalPacket));

                    return -1;
                }

            }
            catch (ArgumentOutOfRangeException)
            {
                _sessionManager.Server.HandleException(new ConflictPacketException("Managed RosterID is unknown", originalPacket));

                return -1;
            }

            // The domain comparison is exact string equality with the session domain's text. Any
            // mismatch takes the external branch.
            if (userInfo.JID.ServerJID.ToString().Equals(domainName))
            {
                //  This is an internal user

                UserManagerConfig umc = _sessionManager.GetUserManagerConfig(domainName);

                if( umc.AutoRegister == true )
                {
                    // The UserManager is fetched for the JID's server, which equals the session
                    // domain in this branch.
                    UserManager internalUserManager = _sessionManager.GetUserManager(userInfo.JID.Server);

                    internalUserManager.CreateUserIfRequired(userInfo.JID.UserName, userInfo.JID.Server, _sessionManager);
                }

                try
                {
                    newMgItemId = ManagedGroups.CreateManagedGroupMember(101, rosterGroupID, userInfo.FriendlyName, userInfo.JID.ToString(), String.Empty, String.Empty, String.Empty);

                }
                catch (DuplicateKeyException )
                {
                    _sessionManager.Server.HandleException(new ConflictPacketException("JID Already Exists for Managed Roster", originalPacket));


                    return -1;
                }

                // Only internal users get the isinternal flag; external results leave it out.
                returnToClient.Package.Add("isinternal", true);

                ManagedRosterCache.AddInteralUsertoCache(userInfo.JID, rosterGroupID, userInfo.FriendlyName, _sessionManager, domainName);
            }
            else
            {
                //  This is an external user

                try
                {
                    // For external users the JID text goes into a different field than for
                    // internal users, as the argument positions show.
                    newMgItemId = ManagedGroups.CreateManagedGroupMember(102, rosterGroupID, userInfo.FriendlyName, String.Empty, userInfo.JID.ToString(), String.Empty, String.Empty);
                }
                catch (DuplicateKeyException )
                {
                    _sessionManager.Server.HandleException(new ConflictPacketException("JID Already Exists for Managed Roster", originalPacket));

                    return -1;
                }

                ManagedRosterCache.AddExternalUsertoCache(userInfo.JID, rosterGroupID, userInfo.FriendlyName, _sessionManager, domainName);


            }

            // This point is reached only after a successful insert and cache update, so the
            // response carries the stored JID and display name.
            returnToClient.Package.Add("jid", userInfo.JID.ToString());
            returnToClient.Package.Add("displayname", userInfo.FriendlyName);

            // Short and long key/value pairs are stored against the new item ID, with each key and
            // value converted to text. These inserts sit outside any try block, so an exception
            // from them propagates out of the command after the member row and the cache entry
            // already exist.
            if (userInfo.ShortKeyValues.Count > 0)
            {
                foreach (System.Collections.DictionaryEntry de in userInfo.ShortKeyValues)
                {

                    String key = Convert.ToString(de.Key);
                    String val = Convert.ToString(de.Value);

                    ManagedGroups.CreateManagedGroupMemberKeyShortValue(newMgItemId, key, val);

                }
            }

            if (userInfo.LongKeyValues.Count > 0)
            {
                foreach (System.Collections.DictionaryEntry de in userInfo.LongKeyValues)
                {

                    String key = Convert.ToString(de.Key);
                    String val = Convert.ToString(de.Value);

                    ManagedGroups.CreateManagedGroupMemberKeyLongValue(newMgItemId, key, val);

                }
            }

            return newMgItemId;
        }

        /// <summary>
        /// Policy the caller must hold to add roster group members.
        /// </summary>
        public override String PolicyName()
        {
            return "rostergroup_modify_members";
        }
    }
}
