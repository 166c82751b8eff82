/*
 * Discovery entity for the server-to-server administration node. It returns one fixed identity and
 * builds a new feature list for each request. The gateway feature is always listed. Each s2s
 * filter and connection feature is added only when the requesting socket may perform the matching
 * policy in the root domain of the addressed server. Items and extensions are always empty, the
 * state builders return null, and any node name is accepted.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerToServer {
    public class S2SDisco : IAdminDiscoItem, IDiscoveryEntity {
        SessionManager _sm;
        AdminGateway _adminGateway;
        /// <summary>
        /// Static, so every constructor call replaces the identity list shared by all instances.
        /// </summary>
        static DiscoveryInfoIdentities _identities;

        DiscoveryInfoIdentities _noIdentities = new DiscoveryInfoIdentities();

        public S2SDisco(SessionManager sm, AdminGateway owningGateway) {
            _sm = sm;
            _adminGateway = owningGateway;
            _identities = new DiscoveryInfoIdentities();
            _identities.Add(RegisteredDiscoCategories.S2S_Admin.category,
            RegisteredDiscoCategories.S2S_Admin.type,
            "DrareTro Server S2S Administration");
        }

        public string JIDName { get { return "s2s"; } }
        public bool RequiresResource { get { return false; } }

        public object BuildDiscoInfoState(DiscoveryInfoRequest p) { return null; }
        public object BuildDiscoItemsState(DiscoveryItemsRequest p) { return null; }

        public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object discoState) {
            return _identities;
        }

        public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object discoState) {
            DiscoveryInfoFeatures features = new DiscoveryInfoFeatures();
            // Policies are checked against the root domain of the addressed server, not the raw
            // server name in the request.
            string root_domain = _sm.GetRootDomainName(p.To.Server);

            features.Add("http://raldatro.net/protocol/administration/s2s/gateway");
            // For example, a socket allowed only s2sfilters_enumerate gets two features: the
            // gateway feature and filters/enumerate.
            if (_sm.CanUserPerformPolicy(root_domain, "s2sfilters_enumerate", p.SocketID))
                features.Add("http://raldatro.net/protocol/administration/s2s/filters/enumerate");
            if (_sm.CanUserPerformPolicy(root_domain, "s2sfilters_modify", p.SocketID))
                features.Add("http://raldatro.net/protocol/administration/s2s/filters/modify");
            if (_sm.CanUserPerformPolicy(root_domain, "s2sconnections_enumerate", p.SocketID))
                features.Add("http://raldatro.net/protocol/administration/s2s/connections/enumerate");
            if (_sm.CanUserPerformPolicy(root_domain, "s2sconnections_reset", p.SocketID))
                features.Add("http://raldatro.net/protocol/administration/s2s/connections/reset");

            return features;
        }

        /// <summary>
        /// The JID prefix comes from the owning admin gateway's configuration, while JIDName
        /// supplies the fixed "s2s" part.
        /// </summary>
        public string JIDPrefix { get { return _adminGateway.Configuration.PrefixName; } }
        public string Name { get { return string.Empty; } }
        public string NodeName { get { return string.Empty; } }

        public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object discoState) { return new DiscoveryItems(); }
        public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object discoState) { return new PacketExtensions(); }
        public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object discoState) { return new PacketExtensions(); }

        public bool CanHandleNode(string nodeName) { return true; }
    }
}
