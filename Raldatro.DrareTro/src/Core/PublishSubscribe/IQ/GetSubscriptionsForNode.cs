using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
    public class GetSubscriptionsForNodeRequest : PubsubIQGetPacketWithNodeBase
    {
        #region Constructors

        public GetSubscriptionsForNodeRequest() : base("subscriptions", typeof (GetSubscriptionsForNodeResponse))
        {
            // Constructors that take no node leave NodeID null.
            NodeID = null;
        }

        public GetSubscriptionsForNodeRequest(bool asOwner) : base("subscriptions", asOwner ? "http://jabber.org/protocol/pubsub#owner" : "http://jabber.org/protocol/pubsub", typeof (GetSubscriptionsForNodeResponse))
        {
            NodeID = null;
        }

        public GetSubscriptionsForNodeRequest(JabberID toJID, string nodeID) : base("subscriptions", toJID, typeof (GetSubscriptionsForNodeResponse))
        {
            NodeID = nodeID;
        }

        public GetSubscriptionsForNodeRequest(JabberID toJID, string nodeID, bool asOwner) : base("subscriptions", asOwner ? "http://jabber.org/protocol/pubsub#owner" : "http://jabber.org/protocol/pubsub", toJID, typeof (GetSubscriptionsForNodeResponse))
        {
            NodeID = nodeID;
        }

        #endregion

        #region Overriding Methods

        public override Packet CreateInstance()
        {
            // Passing GetAsOwner keeps the namespace choice, so the new instance is built for the
            // same namespace as this one.
            return new GetSubscriptionsForNodeRequest(GetAsOwner);
        }

        public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
        {
            // The response is created from this request and filled by the standard response
            // handling; isolate is left unchanged.
            return IQPacket.CreateStandardResponse(responseXML, new GetSubscriptionsForNodeResponse(this));
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public virtual bool GetAsOwner
        {
            // True only for the exact owner namespace string; any other NamespaceURI reads as
            // false.
            get { return NamespaceURI == "http://jabber.org/protocol/pubsub#owner"; }
        }

        #endregion

        #endregion
    }

    public class GetSubscriptionsForNodeResponse : PubSubIQResultPacketWithNodeBase
    {
        #region Constructors

        public GetSubscriptionsForNodeResponse() : base("http://jabber.org/protocol/pubsub", "subscriptions")
        {
            // Each constructor creates its own empty collection, and Subscriptions returns that
            // same instance, so entries are added to it directly.
            _subscriptions = new SubscribedEntityCollection();
        }

        public GetSubscriptionsForNodeResponse(GetSubscriptionsForNodeRequest request) : base(request)
        {
            _subscriptions = new SubscribedEntityCollection();
        }

        #endregion

        #region Overriding Methods

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement n = GetCustomNode(properties);
            // The collection writes its entries into the element from GetCustomNode using this
            // packet's namespace, so the entries share the enclosing element's namespace.
            _subscriptions.GetProperties(n, NamespaceURI);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement n = GetCustomNode(properties);
            _subscriptions.SetProperties(n, NamespaceURI);
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public SubscribedEntityCollection Subscriptions
        {
            get { return _subscriptions; }
        }

        #endregion

        #endregion

        #region Fields

        private SubscribedEntityCollection _subscriptions;

        #endregion
    }
}
