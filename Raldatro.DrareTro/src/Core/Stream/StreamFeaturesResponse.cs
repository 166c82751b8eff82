/*
 * Represents the stream:features element, with the advertised features held as child XML of the
 * payload. Both constructors hide culture info and reset the payload's owner document to a bare
 * stream:features element. The second constructor then appends the XML of every feature in a
 * dictionary. Features exposes that live owner document, so callers read or change it directly.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Core.Stream
{
    /// <summary>
    /// Used to describe the features of the remote XMPP server.
    /// 
    /// <features xmlns="http://etherx.jabber.org/streams">
    ///	  <session xmlns="urn:ietf:params:xml:ns:xmpp-session"/>
    ///	  <mechanisms xmlns="urn:ietf:params:xml:ns:xmpp-sasl"><mechanism>PLAIN</mechanism></mechanisms>
    ///	  <bind xmlns="urn:ietf:params:xml:ns:xmpp-bind"/>
    ///   <ver xmlns="urn:xmpp:features:rosterver"/> 
    /// </features>
    /// </summary>
    public sealed class StreamFeaturesResponse : StreamPacket
    {
        public StreamFeaturesResponse()
            : base()
        {
            this.HideCultureInfo = true;

            ResetFeatures();
        }

        public StreamFeaturesResponse(StreamFeatureDictionary newFeatures)
            : base()
        {
            this.HideCultureInfo = true;

            ResetFeatures();
            LoadFeatures(newFeatures);
        }

        public override Packet CreateInstance()
        {
            return new StreamFeaturesResponse();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
        }

        public void LoadFeatures(StreamFeatureDictionary newFeatures)
        {
            StringBuilder sb = new StringBuilder();

            foreach (StreamFeature feature in newFeatures.GetAllValues())
            {
                sb.Append(feature.GetXML());
            }

            // An empty dictionary leaves the payload as the reset made it.
            if (sb.Length > 0)
            {
                // Setting InnerXml replaces all existing children, so a second LoadFeatures call
                // keeps only the second set of features.
                Payload.InnerXml = sb.ToString();
            }
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            // Matches on the prefixed name only. An element in the same namespace with a different
            // prefix, or with no prefix, does not match.
            return XML.DocumentElement.Name.Equals("stream:features");
        }

        /// <summary>
        /// Called to barebones features
        /// </summary>
        private void ResetFeatures()
        {
            // Reloads the whole owner document from the skeleton, discarding any earlier content.
            Payload.OwnerDocument.LoadXml(this.XMLSkeleton.OuterXml);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
        }

        public XmlDocument Features
        {
            get
            {
                return Payload.OwnerDocument;
            }
        }

        public override System.Xml.XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument xmlSkeleton = new XmlDocument();
                xmlSkeleton.AppendChild(xmlSkeleton.CreateElement("stream:features", "http://etherx.jabber.org/streams"));
                return xmlSkeleton;
            }
        }
    }
}
