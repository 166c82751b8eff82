using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// A publish to a pubsub node; PublishItemRequest adds the items.
	/// </summary>
	public class PublishToNodeRequest : PubsubIQSetPacketWithNodeBase
	{
		public PublishToNodeRequest() : base("publish")
		{
		}

		public PublishToNodeRequest(string nodeID) : base("publish")
		{
			NodeID = nodeID;
		}

		public PublishToNodeRequest(JabberID toJID, string nodeID) : base("publish", toJID)
		{
			NodeID = nodeID;
		}
	}
}
