using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
    /// <summary>
    /// This class contains a lot of extra information about a node, including its
    /// configuration, affiliations and subscriptions, which is used in
    /// the publish and subscription processes.
    /// </summary>
    public class MetaNode
    {
        /**
         * We've got to be able to send every bit of information needed for processing a publish.
         * We'll use member public functions to manage our container.  Public members are OK.
         * */
        public Node Node;
        /// <summary>
        /// The affiliate the publish came from, kept apart from the full affiliation list of the
        /// node.
        /// </summary>
        public Affiliate OriginatingAffiliate;
        public AffiliationCollection NodeAffiliations;
        public PublishSubscribeDomainConfig DomainConfig;
        public PublishSubscribeGatewayConfig GatewayConfig;
        public SubscriptionCollection NodeSubscriptions;

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaNode()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n"></param>
        /// <param name="orgAffiliate"></param>
        /// <param name="allNodeAffiliations"></param>
        /// <param name="domainCfg"></param>
        /// <param name="gatewayCfg"></param>
        /// <param name="subscriptions"></param>
        public MetaNode(Node n, Affiliate orgAffiliate, AffiliationCollection allNodeAffiliations, PublishSubscribeDomainConfig domainCfg, PublishSubscribeGatewayConfig gatewayCfg, SubscriptionCollection subscriptions)
        {
            // References are stored exactly as passed in, and none of them is checked for null.
            Node = n;
            OriginatingAffiliate = orgAffiliate;
            NodeAffiliations = allNodeAffiliations;
            DomainConfig = domainCfg;
            GatewayConfig = gatewayCfg;
            NodeSubscriptions = subscriptions;
        }
    }
}
