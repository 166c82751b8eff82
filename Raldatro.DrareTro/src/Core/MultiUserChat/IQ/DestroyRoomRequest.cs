/*
 * Builds and reads a multi-user chat owner request that destroys a room, optionally with a reason
 * and an alternate venue JID. The base IQ set packet writes the iq and query elements;
 * GetProperties then adds a destroy child under query, SetProperties reads it back, and MatchesXML
 * decides whether an incoming document is this request.
 */
namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core.IQ;
    using System.Xml;

    public class DestroyRoomRequest : IQSetPacket
    {
        private JabberID _alternateVenueJID;
        private string _destroyReason;

        /// <summary>
        /// Every constructor starts from an empty reason and a new empty JabberID, so both
        /// properties are non-null unless a caller passes or sets null.
        /// </summary>
        public DestroyRoomRequest() : base("http://jabber.org/protocol/muc#owner")
        {
            this._destroyReason = string.Empty;
            this._alternateVenueJID = new JabberID();
        }

        public DestroyRoomRequest(JabberID toJID) : base("http://jabber.org/protocol/muc#owner", toJID)
        {
            this._destroyReason = string.Empty;
            this._alternateVenueJID = new JabberID();
        }

        public DestroyRoomRequest(string reason, JabberID toJID) : base("http://jabber.org/protocol/muc#owner", toJID)
        {
            this._destroyReason = string.Empty;
            this._alternateVenueJID = new JabberID();
            this._destroyReason = reason;
        }

        public DestroyRoomRequest(string reason, JabberID newVenueJID, JabberID toJID) : base("http://jabber.org/protocol/muc#owner", toJID)
        {
            this._destroyReason = string.Empty;
            this._alternateVenueJID = new JabberID();
            this._destroyReason = reason;
            this._alternateVenueJID = newVenueJID;
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iqElement = properties["iq"];
            XmlElement queryElement = iqElement["query"];
            // An existing destroy element is emptied of children and attributes before being
            // refilled, so repeated calls do not pile up reason elements or stale attributes.
            XmlElement destroyElement = XMLNodeUtilities.GetCreateElement(queryElement, "destroy", "http://jabber.org/protocol/muc#owner", true, true);
            // Goes through the string overload, so when the JID's string form is empty no jid
            // attribute is written.
            XMLNodeUtilities.SetAttribute(destroyElement, "jid", this.AlternateVenueJID.ToString());
            // A null or empty reason removes the reason element instead of writing an empty one.
            XMLNodeUtilities.SetElementText(destroyElement, "reason", this.DestroyReason, "http://jabber.org/protocol/muc#owner");
        }

        /// <summary>
        /// base.MatchesXML must hold first, and it is assumed to guarantee a query child, because
        /// queryElement is dereferenced without a null check.
        /// </summary>
        public override bool MatchesXML(XmlDocument XML)
        {
            if (base.MatchesXML(XML))
            {
                XmlElement documentElement = XML.DocumentElement;
                XmlElement queryElement = documentElement["query"];
                // The destroy child is found by name only, in any namespace.
                if (queryElement["destroy"] != null)
                {
                    return true;
                }
            }
            return false;
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement iqElement = properties["iq"];
            XmlElement queryElement = iqElement["query"];
            // Reset before the lookup so a packet without a destroy element leaves empty values
            // instead of ones from an earlier read.
            this.DestroyReason = string.Empty;
            this.AlternateVenueJID = new JabberID();
            XmlElement destroyElement = XMLNodeUtilities.GetElement(queryElement, "destroy", "http://jabber.org/protocol/muc#owner");
            if (destroyElement != null)
            {
                // The reason child is found by name alone, while destroy itself had to match the
                // owner namespace; a missing reason gives an empty string.
                this.DestroyReason = XMLNodeUtilities.GetNodeText(destroyElement["reason"], string.Empty);
                this.AlternateVenueJID.FullJabberID = destroyElement.GetAttribute("jid");
            }
        }

        public JabberID AlternateVenueJID
        {
            get
            {
                return this._alternateVenueJID;
            }
            set
            {
                this._alternateVenueJID = value;
            }
        }

        public string DestroyReason
        {
            get
            {
                return this._destroyReason;
            }
            set
            {
                this._destroyReason = value;
            }
        }
    }
}
