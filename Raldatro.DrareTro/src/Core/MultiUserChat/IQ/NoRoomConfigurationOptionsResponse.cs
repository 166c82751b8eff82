/*
 * Represents the owner's reply that carries no room configuration options. MatchesXML accepts
 * incoming XML only when it is a result iq whose query element in the muc#owner namespace is
 * present and has no child nodes.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    public class NoRoomConfigurationOptionsResponse : IQResultPacket
    {
        public NoRoomConfigurationOptionsResponse()
            : base("http://jabber.org/protocol/muc#owner")
        {
        }

        public override bool MatchesXML(System.Xml.XmlDocument XML)
        {
            // Example Packet
            // <iq type="result" id="mmc3">
            // <query xmlns="http://jabber.org/protocol/muc#owner" />
            // </iq>

            XmlElement rootElement = XML.DocumentElement;
            // Name is the qualified name, so a prefixed root such as "x:iq" does not match.
            // GetAttribute returns an empty string when type is missing, so that case fails
            // without throwing.
            if (rootElement.Name.Equals("iq") && rootElement.GetAttribute("type").Equals("result"))
            {
                XmlElement queryElement = XMLNodeUtilities.GetElement(rootElement, "query", "http://jabber.org/protocol/muc#owner");
                // A query with any child node, element or text, gives a nonzero count, and the
                // packet is not treated as this response.
                if (queryElement != null && queryElement.ChildNodes.Count == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
