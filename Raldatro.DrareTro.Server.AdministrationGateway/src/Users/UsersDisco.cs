using System;
using System.Data;
using System.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users {
    /// <summary>
    /// Disco entity for the user management commands
    /// </summary>
    [Traceable(TraceLevel.ErrorsOnly)]
    public class UsersDisco : IAdminDiscoItem, IDiscoveryEntity {
        #region Member Variables

        private SessionManager _sm;
        private AdminGateway _adminGateway;
        /// <summary>
        /// This field is static but is reassigned in every constructor, so every instance shares
        /// whatever the last construction set.
        /// </summary>
        private static DiscoveryInfoIdentities _identities;
        /// <summary>
        /// Unauthorized callers get this empty list rather than null.
        /// </summary>
        private DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();

        #endregion

        public UsersDisco(SessionManager sm,
                          AdminGateway owningGateway) {
            _sm = sm;
            _adminGateway = owningGateway;
            _identities = new DiscoveryInfoIdentities();
            _identities.Add("administration", "users", "DrareTro Server User Manager");
        }

        #region IDiscoveryEntity members

        /// <summary>
        /// Provides the feature set for this disco entity
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state) {
            // Features are added one by one, so the caller's permissions decide which ones are
            // advertised.
            var ret = new DiscoveryInfoFeatures();

            string domain = _sm.GetDomain(p.SocketID);
            UserManagerConfig config = _sm.GetUserManagerConfig(p.SocketID);

            // Enumerate rights advertise both the get and the role-listing features. The role URI
            // string must match what clients send exactly.
            if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_Enumerate, p.SocketID)) {
                ret.Add("http://mividor.com/protocol/administration/users/get");
                ret.Add("http://mividor.com/protocol/administration/users/EnumerateUserRolesr");
            }

            if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_ModityLogSettings, p.SocketID)) {
                ret.Add(
                    "http://mividor.com/protocol/administration/users/EditLoggingSettings");
            }

            // Create, delete and modify are offered only when the domain's user manager supports
            // management. Log settings and enumeration do not need it.
            if (config.SupportsUserManagement) {
                if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_Delete, p.SocketID)) {
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/delete");
                }
                if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_Create, p.SocketID)) {
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/create");
                }
                // One Modify policy covers adding and removing roles, lockout and password change.
                if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_Modify, p.SocketID)) {
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/AddRoleToUser");
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/RemoveRoleFromUser");
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/LockoutUser");
                    ret.Add(
                        "http://mividor.com/protocol/administration/users/ChangePassword");
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks whether the sender may enumerate users
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool ValidateSecurity(Packet p) {
            // This uses the gateway's SessionManager, not _sm. The two are expected to be the same
            // manager.
            return _adminGateway.SessionManager.CanUserPerformPolicy(
                _adminGateway.SessionManager.GetDomain(p.SocketID), AdministrativePolicies.Users_Enumerate, p.SocketID);
        }

        /// <summary>
        /// Returns the identities for this disco entity
        /// The Disco spec states that unauthorized identity lists are null
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state) {
            // The identity is shown only to callers allowed Users_Enumerate. Others see an empty
            // list.
            if (ValidateSecurity(p))
                return _identities;
            else
                return _noIdentities;
        }

        /// <summary>
        /// Provides the items for the disco entity
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) {
            var ret = new DiscoveryItems();

            UserManagerConfig config = _sm.GetUserManagerConfig(p.SocketID);

            // Role items are listed only when user management is supported, the caller may
            // enumerate users, and the node names a user.
            if (config.SupportsUserManagement) {
                string domain = _sm.GetDomain(p.SocketID);
                if (_sm.CanUserPerformPolicy(domain, AdministrativePolicies.Users_Enumerate, p.SocketID))
                    if (!p.Node.Equals(string.Empty)) {
                        //// node should be the jabberid value of the user to enumerate item(s) on
                        var executorJID = new JabberID(p.Node);
                        // Users outside the cluster are skipped, and the result is an empty item
                        // list.
                        if (_sm.IsJIDLocalToCluster(executorJID)) {
                            DataSet ds = config.UserManagerInstance.GetUserRolesDataset(executorJID);

                            DiscoveryItem item;
                            // Only the RoleTypeName column of the first table is used. Each role
                            // becomes an item with a name and no JID or node.
                            foreach (DataRow dr in ds.Tables[0].Rows) {
                                item = new DiscoveryItem();
                                item.Name = Convert.ToString(dr["RoleTypeName"]);
                                ret.Add(item);
                            }
                        }
                    }
            }
            return ret;
        }

        #endregion

        #region IDiscoEntity members

        /// <summary>
        /// Required for IDiscoItem, the disco item that owns this item
        /// </summary>
        public string JIDPrefix {
            get { return _adminGateway.Configuration.PrefixName; }
        }

        /// <summary>
        /// Required for IDiscoItem, the name of this disco item
        /// </summary>
        public string Name {
            get { return string.Empty; }
        }

        /// <summary>
        /// Required for IDiscoItem, the node of this disco item
        /// </summary>
        public string NodeName {
            // The node is empty, so CanHandleNode matches only the root node, given as an empty
            // string.
            get { return string.Empty; }
        }

        /// <summary>
        /// Required for IDiscoItem, the JID prefix of this disco item
        /// </summary>
        public string JIDName {
            get { return "users"; }
        }

        /// <summary>
        /// Required for IDiscoItem, this disco item requires a JID resource part
        /// </summary>
        public bool RequiresResource {
            get { return false; }
        }

        public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state) {
            return null;
        }

        /// <summary>
        /// Required for IDiscoItem
        /// Extensions to decorate the response, can be null
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state) {
            return null;
        }

        /// <summary>
        /// Determines if this DiscoItem handles a specific _nodeName
        /// Usefull in for disco item handlers that span several nodes
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CanHandleNode(string nodeName) {
            return (NodeName.Equals(nodeName));
        }

        public object BuildDiscoInfoState(DiscoveryInfoRequest p) {
            return null;
        }

        public object BuildDiscoItemsState(DiscoveryItemsRequest p) {
            return null;
        }

        #endregion
    }
}
