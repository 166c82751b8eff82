using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// This class is used to request deletion of nodes
	/// as a node owner.
	/// </summary>
	public class DeleteNodeAsOwnerRequest : PubsubIQSetPacketWithNodeBase
	{
		/// <summary>
		/// Creates a new instance of the DeleteNodeAsOwnerRequest class.
		/// </summary>
		public DeleteNodeAsOwnerRequest():
			base ("delete", "http://jabber.org/protocol/pubsub#owner")
		{
		}

		/// <summary>
		/// Creates a new instance of the DeleteNodeAsOwnerRequest class.
		/// </summary>
		/// <param name="nodeID">The node to delete information about.</param>
		public DeleteNodeAsOwnerRequest(
			string nodeID):
			base ("delete", "http://jabber.org/protocol/pubsub#owner")
		{
			// Node ID is set after the base has built the delete element in the pubsub#owner
			// namespace.
			NodeID = nodeID;
		}

		/// <summary>
		/// Creates a new instance of the DeleteNodeAsOwnerRequest class.
		/// </summary>
		/// <param name="toJID">The entity managing node information.</param>
		/// <param name="nodeID">The node to delete information about.</param>
		public DeleteNodeAsOwnerRequest(
			JabberID toJID, 
			string nodeID):
			base ("delete", "http://jabber.org/protocol/pubsub#owner", toJID)
		{
			NodeID = nodeID;
		}
	}
}
