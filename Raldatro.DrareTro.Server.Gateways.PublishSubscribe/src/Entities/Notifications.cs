using System.Collections;

using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;


namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	/// <summary>
	/// NotificationPurge
	/// </summary>
	public class NotificationPurge : NotificationBase
	{
		
		#region Constructors
		public NotificationPurge(Node n, PubSubGateway g) : base(n,g)
		{}
		#endregion

		#region Methods
		/// <summary>
		/// Only the node id is sent, not which items were purged.
		/// </summary>
		public void NotifySubscribers() 
		{
			// publish the event
			PurgeEventNotificationMessage m=new PurgeEventNotificationMessage(_node.NodeID);
			SendNotifications(m);
		}
		#endregion
		
	}

    /// <summary>
    /// NotificationNodeDelete
    /// </summary>
    public class NotificationNodeDelete : NotificationBase
    {
        #region Constructors
        public NotificationNodeDelete(Node n, PubSubGateway g)
            : base(n, g)
        { }
        #endregion

        #region Methods
        public void NotifySubscribers()
        {
            // publish the event
            DeleteNodeEventNotificationMessage m = new DeleteNodeEventNotificationMessage(_node.NodeID);
            SendNotifications(m);
        }
        #endregion

    }

    /// <summary>
    /// NotificationItemDelete
    /// </summary>
    public class NotificationItemDelete : NotificationBase
    {
        #region Constructors
        public NotificationItemDelete(LeafNode n, PubSubGateway g)
            : base(n, g)
        { }
        #endregion

        #region Methods
        /// <summary>
        /// Every element of items must be a string id; any other element throws an
        /// InvalidCastException inside the loop, before anything is sent.
        /// </summary>
        public void NotifySubscribers(ArrayList items)
        {
            // The constructor accepts only a LeafNode and passes it to the base, which is why this
            // cast is expected to hold.
            LeafNode node=(LeafNode)_node;
            // publish the event
            DeleteEventNotificationMessage m = new DeleteEventNotificationMessage(node.NodeID);
            // add all the items to be deleted to the Notification
            foreach (string id in items)
            {
                PubSubItem p = new PubSubItem(id);
                // do not render payload here for optimized navite to http/tcp serialization 
                // of an array of items clients.
                p.EventItemPayloadCollection.RenderPayload = false;
                m.Items.Add(p);
            }
            // One message covers the whole batch; an empty list still sends it, with no items.
            SendNotifications(m);
        }
        #endregion

    }
}
