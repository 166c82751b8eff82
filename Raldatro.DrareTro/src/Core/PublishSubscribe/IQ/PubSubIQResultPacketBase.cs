/*
 * Base for pubsub IQ result packets whose payload sits in a pubsub element, which may hold one
 * custom child identified by SubNodeName and SubNodeNamespace. Constructors that answer a get or
 * set request copy the request's namespace and child element name. Unless told not to, they also
 * copy its sub-node settings, so the result mirrors the request's shape. GetProperties makes sure
 * the custom child exists when writing XML. MatchesXML requires that child whenever both its name
 * and its namespace are set.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{

    /// <summary>
    /// 
    /// </summary>
    public abstract class PubSubIQResultPacketBase : IQResultPacket 
    {
        /// <summary>
        /// Gets the name of the custom node element that will be added to the pubsub node.
        /// </summary>
        public string SubNodeName
        {
            get { return _subNodeName; }
        }

        /// <summary>
        /// Gets the URI of the namespace for the custom node element.
        /// </summary>
        public string SubNodeNamespace
        {
            get { return _subNodeNamespace; }
        }

        /// <summary>
        /// Defaults are no custom child and the pubsub protocol namespace. Every constructor resets
        /// to these before applying its own values.
        /// </summary>
        private string _subNodeName = String.Empty;
        private string _subNodeNamespace = "http://jabber.org/protocol/pubsub";

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketBase(PubsubIQGetPacketBase p) :
            base(p)
        {
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            NamespaceURI = p.NamespaceURI;
            ChildElementName = p.ChildElementName;
            _subNodeName = p.SubNodeName;
            _subNodeNamespace = p.SubNodeNamespace;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketBase(PubsubIQSetPacketBase p) :
            base(p)
        {
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            NamespaceURI = p.NamespaceURI;
            ChildElementName = p.ChildElementName;
            _subNodeName = p.SubNodeName;
            _subNodeNamespace = p.SubNodeNamespace;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="namespaceURI"></param>
        public PubSubIQResultPacketBase(string namespaceURI)
            :
            base(namespaceURI, "pubsub")
        {
            // This overload ends with both sub-node fields empty, overriding the
            // protocol-namespace default. As a result MatchesXML requires no custom child and
            // GetProperties creates none.
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            _subNodeName = String.Empty;
            _subNodeNamespace = String.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="useChildSubNodeInformation"></param>
        public PubSubIQResultPacketBase(PubsubIQGetPacketBase p, bool useChildSubNodeInformation)
            : base(p)
        {
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            NamespaceURI = p.NamespaceURI;
            ChildElementName = p.ChildElementName;

            // When useChildSubNodeInformation is false, the result keeps the defaults: an empty
            // name and the pubsub namespace. With an empty name, no custom child is created or
            // required.
            if (useChildSubNodeInformation == true)
            {
                _subNodeName = p.SubNodeName;
                _subNodeNamespace = p.SubNodeNamespace;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="useChildSubNodeInformation"></param>
        public PubSubIQResultPacketBase(PubsubIQSetPacketBase p, bool useChildSubNodeInformation)
            : base(p)
        {
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            NamespaceURI = p.NamespaceURI;
            ChildElementName = p.ChildElementName;

            if (useChildSubNodeInformation == true)
            {
                _subNodeName = p.SubNodeName;
                _subNodeNamespace = p.SubNodeNamespace;
            }
        }

        /// <summary>
        /// 
        /// </summary> 
        /// <param name="namespaceURI"></param>
        /// <param name="childElement"></param>
        public PubSubIQResultPacketBase(string namespaceURI, string childElement)
            : base(namespaceURI, "pubsub")
        {
            _subNodeName = String.Empty;
            _subNodeNamespace = "http://jabber.org/protocol/pubsub";
            // Here the custom child is named by childElement and placed in the namespace passed
            // for the packet. Example: arguments (ns, "x") give a pubsub element in ns holding an
            // x element in ns.
            _subNodeName = childElement;
            _subNodeNamespace = namespaceURI;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public XmlElement GetCustomNode(XmlNode properties)
        {
            // Looks up the custom child inside the pubsub element; the XmlNode indexer returns
            // null when that child is absent.
            return GetPubSubNode(properties)[SubNodeName, SubNodeNamespace];
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        public override void GetProperties(XmlNode properties)
        {
            // The base writes the packet first; then a custom child is added under pubsub only
            // when SubNodeName is non-empty.
            base.GetProperties(properties);

            XmlElement pubsubElm = GetPubSubNode(properties);

            // ensure sub node exists
            if (SubNodeName != null && !SubNodeName.Equals(String.Empty))
            {
                XMLNodeUtilities.GetCreateElement(pubsubElm, SubNodeName, SubNodeNamespace, true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public XmlElement GetPubSubNode(XmlNode properties)
        {
            // Takes the first iq child and then its pubsub child in NamespaceURI. A missing pubsub
            // returns null, while a missing iq makes the second lookup run on null and throw
            // NullReferenceException.
            return properties["iq"]["pubsub", NamespaceURI];
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="XML"></param>
        /// <returns></returns>
        public override bool MatchesXML(XmlDocument XML)
        {
            if (base.MatchesXML(XML) == false)
                return false;

            // If either the name or the namespace of the custom child is null or empty, base
            // matching alone decides.
            if (SubNodeName == null 
                || SubNodeName.Equals(String.Empty)
                || SubNodeNamespace == null
                || SubNodeNamespace.Equals(String.Empty))
                return true;

            // Otherwise the document must hold the custom child under pubsub. Example: SubNodeName
            // "x" in namespace ns matches only when pubsub contains an x element in ns.
            if (GetPubSubNode(XML)[SubNodeName, SubNodeNamespace] != null)
                return true;

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        public override void SetProperties(XmlNode properties)
        {
            // Adds nothing to the base. PubSubIQResultPacketWithNodeBase extends it to read the
            // node attribute.
            base.SetProperties(properties);
        }

    }

}
