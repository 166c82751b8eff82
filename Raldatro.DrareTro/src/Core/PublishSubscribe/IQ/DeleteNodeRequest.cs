/*
 * Pubsub IQ set request that deletes a node. It passes the "delete" element name and the pubsub
 * namespace to its base class; its constructors can also set the target JID and the node ID.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public class DeleteNodeRequest : PubsubIQSetPacketWithNodeBase
	{
		#region Constructor(s)
		public DeleteNodeRequest() : base( "delete", "http://jabber.org/protocol/pubsub" )
		{
		}

		public DeleteNodeRequest( string nodeID ) : base( "delete", "http://jabber.org/protocol/pubsub" )
		{
			this.NodeID = nodeID;
		}

		public DeleteNodeRequest( JabberID toJID, string nodeID ) 
			: base( "delete", "http://jabber.org/protocol/pubsub", toJID )
		{
			this.NodeID = nodeID;
		}
		#endregion
	}
}
