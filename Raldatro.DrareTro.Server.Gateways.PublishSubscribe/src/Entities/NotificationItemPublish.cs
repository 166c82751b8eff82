/*
 * Sends publish event notifications for a leaf node's items to its subscribers and records
 * performance counter statistics. The counters are looked up once by name in the constructor. The
 * item overload of NotifySubscribers builds one message, capped at the node's MaxItems, adds up
 * the payload bytes, updates the counters and passes the message to SendNotifications. The
 * parameterless overload sends a message with no items and leaves every counter untouched.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Gateways;
using Raldatro.DrareTro.Server.ServerCore;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	public class NotificationItemPublish : NotificationBase
	{
		protected SafePerformanceCounter _averagePayloadSize;
		protected SafePerformanceCounter _averagePayloadSizeBase;
		protected SafePerformanceCounter _notificationWithPayload;
		protected SafePerformanceCounter _notificationWithPayloadPerSecond;
		protected SafePerformanceCounter _notificationEvents;
		protected SafePerformanceCounter _notificationEventsPerSecond;

		/// <summary>
		/// Each counter is fetched by its display name from the shared PubSubPerformanceMonitors
		/// instance.
		/// </summary>
		public NotificationItemPublish(LeafNode n, PubSubGateway g) : base(n, g)
		{
            _averagePayloadSize = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Average Payload Size (bytes)");
            _averagePayloadSizeBase = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Average Payload Size (bytes) Base");
            _notificationWithPayload = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications with Payload Sent");
            _notificationWithPayloadPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications with Payload Sent / Sec");
            _notificationEvents = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications without Payload Sent");
            _notificationEventsPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Notifications without Payload Sent / Sec");

		}
        
        public void NotifySubscribers(PubSubItemCollection items)
        {
            LeafNode n = (LeafNode)_node;
            int payloadByteCount = 0;

            // build the message
            ItemsEventNotificationMessage m = new ItemsEventNotificationMessage(n.NodeID);
            int itemCount = 0;
            foreach (PubSubItem item in items)
            {
                // Whether each item renders its payload follows the node's DeliverPayloads
                // setting.
                item.EventItemPayloadCollection.RenderPayload = n.DeliverPayloads;
                m.Items.Add(item);
                payloadByteCount += item.EventItemPayloadCollection.PayloadByteCount;
                itemCount++;
                // The check runs after the increment, so with MaxItems 3 and five items only the
                // first three are added. A MaxItems of zero or less is never matched, so every
                // item is added.
                if (itemCount == n.MaxItems)
                {
                    break;
                }
            }
            
            // build performance counter stats
            if (n.DeliverPayloads )
            {
                // The counters rise by the node's subscription count, not by one: four
                // subscriptions add four.
                _notificationWithPayload.IncrementBy(_node.Subscriptions.Count);
                _notificationWithPayloadPerSecond.IncrementBy(_node.Subscriptions.Count);
            }
            else
            {
                _notificationEvents.IncrementBy(_node.Subscriptions.Count);
                _notificationEventsPerSecond.IncrementBy(_node.Subscriptions.Count);
            }

            // Each call adds its byte total and raises the base by one, so 300 bytes then 100
            // bytes gives an average of 200.
            _averagePayloadSize.IncrementBy(payloadByteCount);
            _averagePayloadSizeBase.Increment();

            // send it
            SendNotifications(m);
        }

        public void NotifySubscribers()
        {
            LeafNode n = (LeafNode)_node;

            // build the message
            ItemsEventNotificationMessage m = new ItemsEventNotificationMessage(n.NodeID);

            // send it
            SendNotifications(m);
        }
    }
}
