/*
 * Discovery entity for the role editor node, named "roles" under the admin gateway's prefix. The
 * features it reports depend on the caller's domain policies and on whether the user manager
 * supports role management. The identity is shown only to callers allowed to enumerate roles. It
 * has no items, extensions or per-request state.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;


namespace Raldatro.DrareTro.Server.AdministrationGateway.Roles
{
    [Traceable]
    public class RolesDisco:IAdminDiscoItem, IDiscoveryEntity
    {        
        DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();
        SessionManager _sm;
        AdminGateway _adminGateway;
        /// <summary>
        /// This is static, so every instance shares it, and each constructor call replaces it with
        /// a fresh set holding the one role editor identity.
        /// </summary>
        static DiscoveryInfoIdentities _identities;

        public RolesDisco(SessionManager sm, AdminGateway owningGateway)
        {
            _sm = sm;
            _adminGateway = owningGateway;
            _identities = new DiscoveryInfoIdentities();
            _identities.Add("administration", "roles", "DrareTro Server Role Editor");
        }

        public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
        {
            DiscoveryInfoFeatures dif = new DiscoveryInfoFeatures();
            string domain = _sm.GetDomain(p.SocketID);

            // Don't display the features unless the user has permission to perform the action. Also don't display any if UM doesn't support role
            // management.
            UserManagerConfig cfg = _sm.GetUserManagerConfig(p.SocketID);
            // Create and delete only make sense when the user manager can change roles, so both
            // need this flag and the policy.
            if(cfg.SupportsRoleManagement) {
                if(_sm.CanUserPerformPolicy(domain, "roles_create", p.SocketID)) {
                    dif.Add("http://mividor.com/protocol/administration/roles/create");
                }
                if(_sm.CanUserPerformPolicy(domain, "roles_delete", p.SocketID)) {
                    dif.Add("http://mividor.com/protocol/administration/roles/delete");
                }
            }

            // Enumerate does not depend on role management support. For example, a user with only
            // roles_enumerate on a read-only user manager gets just this one feature.
            if(_sm.CanUserPerformPolicy(domain, "roles_enumerate", p.SocketID)) {
                dif.Add("http://mividor.com/protocol/administration/roles/enumerate");
            }
            return dif;
        }

        /// <summary>
        /// Unlike FeatureList, this check reaches the session manager through the gateway rather
        /// than through _sm.
        /// </summary>
        public bool ValidateSecurity(Packet p)
        {
            //The ability to see the role tree is dependent on having permissions to enumerate roles
            return _adminGateway.SessionManager.CanUserPerformPolicy(_adminGateway.SessionManager.GetDomain(p.SocketID), "roles_enumerate", p.SocketID);
        }

        public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
        {
            if (ValidateSecurity(p))
            {
                return _identities;
            }
            else
            {
                // Callers without permission get an empty identity set rather than null, so the
                // role editor stays hidden from them.
                return _noIdentities;
            }
        }

        public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
        {
            return new DiscoveryItems();
        }
        #region IDiscoveryEntity Members

        public string JIDPrefix
        {
            get { return _adminGateway.Configuration.PrefixName; }
        }
        public string Name
        {
            get { return string.Empty; }
        }
        public string NodeName
        {
            get { return string.Empty; }
        }

        public string JIDName
        {
            get { return "roles"; }
        }

        public bool RequiresResource
        {
            get { return false; }
        }

        public PacketExtensions  InfoExtensions(DiscoveryInfoRequest p,object state)
        {
            return null;
        }

        public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
        {
            return null;
        }

        #endregion
        #region IDiscoveryEntity Members: Discover Support for Namespaces
        public bool CanHandleNode(string nodeName)
        {
            // This is an exact, case-sensitive match against NodeName, and a null nodeName returns
            // false.
            return this.NodeName.Equals(nodeName);
        }

        public object BuildDiscoInfoState(DiscoveryInfoRequest p)
        {
            return null;
        }

        public object BuildDiscoItemsState(DiscoveryItemsRequest p)
        {
            return null;
        }
        #endregion
    }
}
