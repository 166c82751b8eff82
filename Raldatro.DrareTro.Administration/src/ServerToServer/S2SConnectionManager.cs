/*
 * Finds the server's S2S gateway through service discovery and lists its connections. The
 * constructor asks the server domain for its discovery items. It then asks each item for its
 * identities and keeps the item whose identity matches the S2S directory category and type.
 * GetS2SConnections queries that gateway for its items and links each resulting group back to this
 * manager. The permission flags come from the configuration manager and the base class.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	/// <summary>
	/// Enumerating is allowed as the configuration manager reads it; reset maps to the base class's IsAuthorized.
	/// </summary>
	public sealed class S2SConnectionManager : SecureConnectedAdminBase
	{
	    private JabberID _s2sGatewayAddress;
        private S2SConfigurationManager _s2sConfig;
        public JabberID Gateway
        {
            get{return _s2sGatewayAddress;}
        }

        public S2SConfigurationManager ConfigurationManager
        {
            get{return _s2sConfig;}
        }

		public S2SConnectionManager(Session xmppConnection)
            :base(xmppConnection, null, null, null, null)
        {
            _s2sConfig = new S2SConfigurationManager(xmppConnection);
            // The S2S gateway is the server's item whose identity is the S2S directory.
            DiscoveryItemsResponse items = xmppConnection.Send(new DiscoveryItemsRequest(new JabberID(xmppConnection.Domain))) as DiscoveryItemsResponse;
            if (items != null)
                foreach (DiscoveryItem item in items.Items)
                {
                    DiscoveryInfoResponse info = xmppConnection.Send(new DiscoveryInfoRequest(item.JID)) as DiscoveryInfoResponse;
                    // A reply that is not an info response gives null and is skipped. If several
                    // items match, the last one checked is kept. With no match, the gateway stays
                    // null.
                    if (info != null)
                        foreach (DiscoveryInfoIdentity identity in info.Identities.Values)
                            if (identity.Category == RegisteredDiscoCategories.Directory_S2S.category && identity.Type == RegisteredDiscoCategories.Directory_S2S.type)
                                _s2sGatewayAddress = item.JID;
                }
        }

        public bool CanEnumerateConnections
        {
            get { return _s2sConfig.CanEnumerateConnections; }
        }

        public bool CanResetConnections
        {
            get { return IsAuthorized; }
        }

        /// <summary>
        /// The gateway's discovery items, one per domain pair; none when the server has no S2S gateway.
        /// </summary>
        public S2SConnectionCollection GetS2SConnections()
        {
            S2SConnectionCollection connections = new S2SConnectionCollection(_s2sGatewayAddress, XMPPConnection);
            // The collection is built before this check, so a server without a gateway gives an
            // empty collection, not null.
            if (_s2sGatewayAddress == null)
                return connections;
            DiscoveryItemsResponse items = XMPPConnection.Send(new DiscoveryItemsRequest(_s2sGatewayAddress)) as DiscoveryItemsResponse;
            if (items != null)
                connections.AddRange(items.Items);
            // Set after AddRange, so every group taken from the reply refers back to this manager.
            foreach (S2SDomainPairConnectionGroup group in connections)
                group.ConnectionManager = this;
            return connections;
        }
	}
}
