using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Message
{
    /// <summary>
    /// Pubsub event notification carrying retracted items.  
    /// </summary>
    public class DeleteEventNotificationMessage : NotificationMessageBase
    {
        /// <summary>
        /// Every constructor builds the same retract collection in the pubsub#event namespace,
        /// because the base constructors do not create it. A new constructor must do the same, or
        /// GetProperties and SetProperties hit a null field.
        /// </summary>
        public DeleteEventNotificationMessage()
        {
            _items = new PubSubItemCollection("retract", false, "http://jabber.org/protocol/pubsub#event");
        }

        /// <summary>
        /// Constructor expecting the name of the node associated with the message.
        /// </summary>
        /// <param name="nodeName">Name of the node associated with the message</param>
        public DeleteEventNotificationMessage(string nodeName)
            : base(nodeName)
        {
            _items = new PubSubItemCollection("retract", false, "http://jabber.org/protocol/pubsub#event");
        }

        /// <summary>
        /// Constructor allowing specification of the service that owns the node, and the node name.
        /// </summary>
        /// <param name="toJID">Pubsub Service that hold sthe node</param>
        /// <param name="nodeName">Name of th node associated with the message.</param>
        public DeleteEventNotificationMessage(JabberID toJID, string nodeName)
            : base(toJID, nodeName)
        {
            _items = new PubSubItemCollection("retract", false, "http://jabber.org/protocol/pubsub#event");
        }

        private PubSubItemCollection _items;

        /// <summary>
        /// Returns an instance of this type of packet.
        /// </summary>
        /// <returns>This packet's type.</returns>
        public override Packet CreateInstance()
        {
            return new DeleteEventNotificationMessage();
        }

        /// <summary>
        /// Called to update the given XML subtree with the properties of this object.
        /// </summary>
        /// <param name="properties">Xml subtree to populate</param>
        public override void GetProperties(XmlNode properties)
        {
            // The base writes the common message fields first, and CustomNode looks up the "items"
            // element inside that output, so the base call has to come first.
            base.GetProperties(properties);

            XmlElement CustomProp = CustomNode(properties);
            _items.GetProperties(CustomProp);
        }

        /// <summary>
        /// Does this object match the given XML?
        /// </summary>
        /// <param name="XML">Reference to the XML document to use for matching</param>
        /// <returns>True if the xml document provided matches this object's properties.</returns>
        public override bool MatchesXML(XmlDocument XML)
        {
            // A packet counts as a match only when the base rules pass and its items element holds
            // at least one retract child; an items element with no retracts fails.
            if (!base.MatchesXML(XML))
            {
                return false;
            }
            
            if (CustomNode(XML.DocumentElement)["retract", "http://jabber.org/protocol/pubsub#event"] == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Property to access the pubsub items container.
        /// </summary>
        public PubSubItemCollection Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Called to update the packet's properties according the XML subtree provided.
        /// </summary>
        /// <param name="properties">XML subtree to read the properties from.</param>
        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement CustomProp = CustomNode(properties);

            _items.SetProperties(CustomProp);
        }

        /// <summary>
        /// Name of the child element that CustomNode reads and writes; the retract entries are
        /// nested under it.
        /// </summary>
        protected override string CustomNodeName
        {
            get
            {
                return "items";
            }
        }
    }
}
