using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// A request to delete all items from a publish-subscribe node.
	/// </summary>
	public class DeleteAllNodeItemsRequest : PubsubIQSetPacketWithNodeBase
	{
		/// <summary>
		/// Creates a new instance of the DeleteAllNodeItemsRequest class.
		/// </summary>
		public DeleteAllNodeItemsRequest() : base("purge", "http://jabber.org/protocol/pubsub#owner")
		{}

		/// <summary>
		/// Creates a new instance of the DeleteAllNodeItemsRequest class.
		/// </summary>
		/// <param name="nodeID">The ID of the node we are deleting all items from.</param>
		public DeleteAllNodeItemsRequest(string nodeID) : 
			base("purge", "http://jabber.org/protocol/pubsub#owner")
		{			
			// The base has already set up the "purge" element in the pubsub owner namespace. Only the
			// node to empty is added here.
			NodeID = nodeID;
		}

		/// <summary>
		/// Creates a new instance of the DeleteAllNodeItemsRequest class.
		/// </summary>
		/// <param name="toJID">The JID to whom the request packet will be sent.</param>
		/// <param name="nodeID">The ID of the node we are deleting all items from.</param>
		public DeleteAllNodeItemsRequest(JabberID toJID, string nodeID) : 
			base("purge", "http://jabber.org/protocol/pubsub#owner", toJID)
		{			
			// Same as the one-argument form, but the packet is also addressed to toJID.
			NodeID = nodeID;		
		}
	}
}
