/*
 * Extends the pubsub result base with a NodeID carried in the node attribute of the custom child
 * element. GetProperties writes that attribute after the base has created the element, and
 * SetProperties reads it back. Constructors taking a request that has a node copy its NodeID; the
 * others start with it empty.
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
    public abstract class PubSubIQResultPacketWithNodeBase : PubSubIQResultPacketBase 
    {
        /// <summary>
        /// 
        /// </summary>
        public string NodeID
        {
            get { return _nodeID; }
            set
            {
                // The public setter rejects null and empty values. ClearNodeID and SetProperties
                // write the field directly and can leave it empty.
                if (value == null)
                    throw new ArgumentNullException("nodeID");

                if (value.Equals(String.Empty))
                    throw new ArgumentException("nodeID");

                _nodeID = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ClearNodeID()
        {
            _nodeID = String.Empty;
        }

        private string _nodeID = String.Empty;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketWithNodeBase(PubsubIQGetPacketBase p) :
            base(p)
        {
            _nodeID = String.Empty;
            _nodeID = String.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketWithNodeBase(PubsubIQGetPacketWithNodeBase p) :
            base(p)
        {
            // Only a request that carries a node passes one on; the plain get and set overloads
            // leave NodeID empty.
            _nodeID = String.Empty;
            _nodeID = p.NodeID;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketWithNodeBase(PubsubIQSetPacketBase p) :
            base(p)
        {
            _nodeID = String.Empty;
            _nodeID = String.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public PubSubIQResultPacketWithNodeBase(PubsubIQSetPacketWithNodeBase p) :
            base(p)
        {
            _nodeID = String.Empty;
            _nodeID = p.NodeID;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="namespaceURI"></param>
        public PubSubIQResultPacketWithNodeBase(string namespaceURI)
            :
            base(namespaceURI)
        {
            _nodeID = String.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="namespaceURI"></param>
        /// <param name="childElement"></param>
        public PubSubIQResultPacketWithNodeBase(string namespaceURI, string childElement)
            :
            base(namespaceURI, childElement)
        {
            _nodeID = String.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement pubsubElm = GetPubSubNode(properties);
            // Relies on base.GetProperties having created the custom child, which happens only
            // when SubNodeName is non-empty.
            XmlElement custElm = pubsubElm[SubNodeName, SubNodeNamespace];
            XMLNodeUtilities.SetAttribute(custElm, "node", NodeID);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="properties"></param>
        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement pubsubElm = GetPubSubNode(properties);
            // An absent node attribute gives an empty string. An absent custom child leaves
            // custNode null, so GetAttribute throws NullReferenceException.
            XmlElement custNode = pubsubElm[SubNodeName, SubNodeNamespace];
            _nodeID = custNode.GetAttribute("node");
        }
    }

}
