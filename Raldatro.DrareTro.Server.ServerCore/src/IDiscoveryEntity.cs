using System.Dynamic;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    /// Server side client of producer and consumer of disco stanzas. <see cref="http://xmpp.org/extensions/xep-0030.html"/>
    /// </summary>
    public interface IDiscoveryEntity
    {
        /// <summary>
        /// The returned state object is handed back to IdentityList, FeatureList and InfoExtensions
        /// for the same request.
        /// </summary>
        object BuildDiscoInfoState(DiscoveryInfoRequest p);
        /// <summary>
        /// The state built here goes to ItemsQuery and ItemsExtensions for the same items request.
        /// </summary>
        object BuildDiscoItemsState(DiscoveryItemsRequest p);

        DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object discoState);

        DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object discoState);

        /// <summary>
        /// Gets the value of the JIDPrefix.
        /// </summary>
        /// <value>The JID prefix to express JIDs to requesting clients</value>
        string JIDPrefix { get; }

        /// <summary>
        /// Gets the value of the Name.
        /// </summary>
        /// <value>the name to be used to in user facing services lists</value>
        string Name { get; }

        string NodeName { get; }

        DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object discoState);

        PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object discoState);
        PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object discoState);

        /// <summary>
        /// True when this entity answers disco requests for the given node name.
        /// </summary>
        bool CanHandleNode(string nodeName);
    }
}
