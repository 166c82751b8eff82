/*
 * Builds and recognises IQ get packets in the pubsub#owner namespace that ask for a node's
 * configuration form, handing the expected response type to the IQGetPacket base. GetProperties
 * writes the object into XML and SetProperties reads it back. The base class adds the
 * iq/pubsub/configure path, and the derived class puts NodeID on configure as its node attribute.
 * MatchesXML accepts a document only when the base matches, a pubsub#owner pubsub element holds a
 * configure child, and, for the derived class, configure carries a node attribute.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
    /// <summary>
    /// IQ Get packet defined in XEP-0060 Section 8, requesting the configuration options for an existing node..
    /// </summary>
    public abstract class NodeConfigurationFormRequestBase : IQGetPacket
    {
        public NodeConfigurationFormRequestBase(Type responseType)
            : base("http://jabber.org/protocol/pubsub#owner", "pubsub", responseType)
        { }

        public NodeConfigurationFormRequestBase(Type responseType, JabberID toJID)
            : base("http://jabber.org/protocol/pubsub#owner", "pubsub", responseType, toJID)
        { }

        protected XmlElement GetConfigureNode(XmlNode x)
        {
            // The indexers return null for a missing child, so a document lacking iq or pubsub
            // throws NullReferenceException here instead of returning null.
            return x["iq"]["pubsub", "http://jabber.org/protocol/pubsub#owner"]["configure", "http://jabber.org/protocol/pubsub#owner"];
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iq = properties["iq"];
            // Assumes base.GetProperties has already written the iq element and its pubsub#owner
            // pubsub child; otherwise pubsub is null here.
            XmlElement pubsub = iq["pubsub", "http://jabber.org/protocol/pubsub#owner"];
            XMLNodeUtilities.GetCreateElement(pubsub, "configure", "http://jabber.org/protocol/pubsub#owner", true);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            if (!base.MatchesXML(XML))
                return false;
            XmlElement pubsub = XML.DocumentElement["pubsub", "http://jabber.org/protocol/pubsub#owner"];
            return (pubsub != null && pubsub["configure", "http://jabber.org/protocol/pubsub#owner"] != null);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
        }
    }

    public class ExistingNodeConfigurationFormRequest : NodeConfigurationFormRequestBase
    {
        #region Constructors
        public ExistingNodeConfigurationFormRequest():base(typeof(ExistingNodeConfigurationFormResponse))
        {
            _nodeID = String.Empty;
        }

        public ExistingNodeConfigurationFormRequest(JabberID toJID, String nodeIdToConfigure):base(typeof(ExistingNodeConfigurationFormResponse), toJID)
        {
            _nodeID = String.Empty;
            _nodeID = nodeIdToConfigure;
        }
        #endregion

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            // A null or empty NodeID leaves configure without a node attribute, so the resulting
            // XML would fail this class's own MatchesXML.
            if (this.NodeID != null && !this.NodeID.Equals(String.Empty))
            {
                GetConfigureNode(properties).SetAttribute("node", this.NodeID);
            }
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            // The && skips GetConfigureNode unless the base match has already found pubsub with a
            // configure child.
            return base.MatchesXML(XML) && GetConfigureNode(XML).HasAttribute("node");
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            // GetAttribute yields an empty string when node is absent, so NodeID becomes empty,
            // not null.
            this.NodeID = GetConfigureNode(properties).GetAttribute("node");
        }


        #region Properties

        public string NodeID
        {
            get { return _nodeID; }
            set { _nodeID = value; }
        }
        #endregion
        private string _nodeID;
    }
}
