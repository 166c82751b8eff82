using System;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;
using Raldatro.DrareTro.Server.ServerCore.MessageRouting;


namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
    //HELP: This class helps to send notifications to all subscribers of the current node
    [Traceable(TraceLevel.Warning)]
    public abstract class NotificationBase
    {
        /// <summary>
        /// Trace category for failures when delivering a notification.
        /// </summary>
        private const string TRACE_CATEGORY = "Pubsub Item Publish";


        protected Node _node;
        protected PubSubGateway _gateway;
        private Type _myType;
        protected SafePerformanceCounter _totalNotificationsSent;
        protected SafePerformanceCounter _totalNotificationsSentPerSecond;


        /// <summary>
        /// Performance counters are fetched once per instance by name, so the names must match
        /// those registered in PubSubPerformanceMonitors.
        /// </summary>
        public NotificationBase(Node n, PubSubGateway g)
        {
            _node = n;
            _gateway = g;
            _myType = this.GetType();
            _totalNotificationsSent = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Total Notifications Sent");
            _totalNotificationsSentPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Total Notifications Sent / Sec");
        }


        protected void SendNotifications(NotificationMessageBase packetToSend)
        {
            //Extract the to attribute for serialization
            string origXML = packetToSend.GetXML();

            //This is a hack. I need to replace the To attribute, however, the ToAddress prop generates a new JabberID, 
            //So, change the to manually before sending the packet to the Node's subscribers.
            int endOfStartTag = origXML.IndexOf('>');
            int indexOfTo = origXML.IndexOf(" to=", 0, endOfStartTag == -1 ? origXML.Length : endOfStartTag);

            //Write in the "To" ourselves
            if (indexOfTo == -1)
                origXML = origXML.Insert("<message ".Length, string.Format("to=\"{0}\" ", "$$to$$"));
            else
            {
                //Remove what is there, and replace internal with "$$to$$"
                int firstq = origXML.IndexOf("\"", indexOfTo);
                // The value lies between the first two quotes after to=; everything between them
                // is cut out and replaced by the $$to$$ placeholder.
                int secondq = origXML.IndexOf("\"", firstq + 1);

                // An empty value (to="") has nothing to remove, so only the placeholder is
                // inserted.
                if (secondq - firstq > 1)
                    origXML = origXML.Remove(firstq + 1, secondq - firstq - 1);

                // The XML is serialized once and only the placeholder is replaced per subscriber,
                // which avoids rebuilding the packet for each recipient.
                origXML = origXML.Insert(firstq + 1, "$$to$$");
            }


            //For each Subscription, Send the resulting Notification
            foreach (Subscription s in _node.Subscriptions)
            {
                // Errors are caught per subscriber, so one failed delivery is traced and the rest
                // still receive the notification.
                try
                {
                    //Replace the changed TO
                    string newXML = origXML.Replace("$$to$$", s.JID.ToString());

                    // The XML and the routing target both come from the same subscription JID, so
                    // the to address always matches the endpoint.
                    MessageRouter.RouteMessageToEndpoint(newXML, s.JID.CloneAsJID(), false, true, false, _gateway.SessionManager);
                    // The counters are incremented only after routing returns without an
                    // exception; failed deliveries are not counted.
                    _totalNotificationsSent.Increment();
                    _totalNotificationsSentPerSecond.Increment();
                }
                catch (Exception e)
                {
                    if( WTrace.TraceEnabled )
                        WTrace.TraceError(TRACE_CATEGORY, _myType, "Unable to publish item on node '{0}' to user '{1}' due to error '{2}'", _node.NodeID, s.JID, e);
                }
            }
        }
    }
}
