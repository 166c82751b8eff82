/*
 * Represents the SASL success element in the urn:ietf:params:xml:ns:xmpp-sasl namespace, with its
 * text kept in SuccessData. SetProperties copies the element's text into SuccessData, and
 * GetProperties writes it back into the success child. XMLSkeleton supplies an empty element to
 * build new packets from.
 */
using System;
using System.Xml;
using Raldatro.Trace;

using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL
{

    /// <summary>
    /// Signals successful authentication has occurred.  This is sent from server to client, from client to server.
    /// </summary>
    [Traceable(TraceLevel.INFO)]
    public sealed class SASLSuccessResponse : SASLPacket
    {
        #region Construction and Destruction

        public SASLSuccessResponse()
            : base()
        {
        }

        /// <summary>
        /// Tags the packet with the socket it came from. The parameterless constructor leaves
        /// SocketID at its default.
        /// </summary>
        public SASLSuccessResponse(long socketID)
            : base()
        {
            this.SocketID = socketID;
        }
        #endregion

        #region Public Methods

        public override Packet CreateInstance()
        {
            return new SASLSuccessResponse();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XMLNodeUtilities.SetElementTextDontRemove(properties["success"], SuccessData);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement rootNode = XML.DocumentElement;
            // Both the name and the namespace must match, so a success element from any other
            // namespace is not taken as SASL success.
            return rootNode.Name.Equals("success") && rootNode.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl";
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            SuccessData = XMLNodeUtilities.GetNodeText(properties["success"]);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Starts as an empty string rather than null, and is overwritten by whatever text
        /// SetProperties finds.
        /// </summary>
        public string SuccessData { get; set; } = String.Empty;

        public override XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument xmlSkeleton = new XmlDocument();
                xmlSkeleton.AppendChild(xmlSkeleton.CreateElement("success", "urn:ietf:params:xml:ns:xmpp-sasl"));
                return xmlSkeleton;
            }
        }
        #endregion

    }
}
