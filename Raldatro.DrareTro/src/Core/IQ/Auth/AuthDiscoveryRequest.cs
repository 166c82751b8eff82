/*
 * IQ get request in AUTHENTICATION_NAMESPACE that passes typeof(AuthDiscoveryResponse) to its
 * base. MatchesXML recognizes an incoming document as this packet when its root is an iq element
 * of type get that holds a query child in that namespace. GetProperties and SetProperties defer to
 * the base serialization.
 */
using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Auth
{
    public class AuthDiscoveryRequest : IQGetPacket
    {
        #region Constructors

        public AuthDiscoveryRequest() : base(AUTHENTICATION_NAMESPACE, typeof(AuthDiscoveryResponse))
        {
        }

        /// <param name="Server"></param>
        public AuthDiscoveryRequest(JabberID Server) : base(AUTHENTICATION_NAMESPACE, typeof(AuthDiscoveryResponse))
        {
            // Only the Server part of the given JID becomes the address, so user@host/desk yields
            // host.
            this.To = new JabberID(Server.Server);
        }
        #endregion

        #region Methods

        /// <param name="properties"></param>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement iqElement = properties[IQ_PACKET_NODE_NAME];
            XmlElement query = iqElement[IQ_PACKET_QUERY_NODE_NAME];
        }

        /// <param name="XML"></param>
        /// <returns></returns>
        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement iqNode = XML.DocumentElement;

            // All three tests must hold: the root element has the iq name, its type attribute
            // equals get, and it has a query child in the authentication namespace. A set or
            // result iq with the same query therefore does not match.
            bool matches = (iqNode.Name.Equals(IQ_PACKET_NODE_NAME)
                && iqNode.GetAttribute(IQ_PACKET_TYPE_ATTRIBUTE).Equals(IQ_PACKET_TYPE_GET)
                && XMLNodeUtilities.GetElement(iqNode, IQ_PACKET_QUERY_NODE_NAME, AUTHENTICATION_NAMESPACE) != null);


            return matches;

        }

        /// <param name="properties"></param>
        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement iq = properties[IQ_PACKET_NODE_NAME];

            XmlElement query = iq[IQ_PACKET_QUERY_NODE_NAME];
        }
        #endregion
    }
}
