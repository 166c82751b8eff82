using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
    /// <summary>
    /// Creates a new node.
    /// </summary>
    public class CreateNodeResponse : PubSubIQResultPacketWithNodeBase
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public CreateNodeResponse()
            : base("http://jabber.org/protocol/pubsub", "create")
        {
        }

        /// <summary>
        /// Constructor with CreateNodeRequest
        /// </summary>
        public CreateNodeResponse(CreateInstantNodeRequest p)
            : base(p)
        {
            
        }

        /// <summary>
        /// Constructor with CreateNodeRequest
        /// </summary>
        public CreateNodeResponse(CreateNamedNodeRequest p)
            : base(p)
        {
        }

        /// <param name="nodeName">Node name.</param>
        /// <summary>
        /// Constructor with CreateNodeRequest
        /// </summary>
        public CreateNodeResponse(CreateInstantNodeRequest p, string nodeName)
            : base(p)
        {
            // The base constructor copies routing from the request; the created node name is set
            // afterwards so an instant node's server-assigned name can be reported.
            NodeID = nodeName;
        }

        /// <param name="nodeName">Node name.</param>
        /// <summary>
        /// Constructor with CreateNodeRequest
        /// </summary>
        public CreateNodeResponse(CreateNamedNodeRequest p, string nodeName)
            : base(p)
        {
            // Named nodes may still receive a different name from the server, so the response
            // carries the name given here rather than the one that was requested.
            NodeID = nodeName;
        }
    }
}
