/*
 * IQ result carrying a unique room name as the text of a unique element in the muc#unique
 * namespace; GetProperties writes UniqueRoomName there and SetProperties reads it back.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    public class UniqueRoomNameResponse : IQResultPacket
    {
        #region Constructors

        public UniqueRoomNameResponse() : base("http://jabber.org/protocol/muc#unique", "unique")
        {
        }

        public UniqueRoomNameResponse(string uniqueName) : base("http://jabber.org/protocol/muc#unique", "unique")
        {
            UniqueRoomName = uniqueName;
        }

        public UniqueRoomNameResponse(IQGetPacket request, string uniqueName) : base("http://jabber.org/protocol/muc#unique", "unique", request)
        {
            UniqueRoomName = uniqueName;
        }

        #endregion

        #region Public Methods

        public override Packet CreateInstance()
        {
            return new UniqueRoomNameResponse();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            // The element is fetched or created directly under iq, after base.GetProperties has
            // built the envelope.
            XmlElement xUniqueName = properties["iq"].GetCreateElement("unique", "http://jabber.org/protocol/muc#unique", false);
            xUniqueName.SetElementTextDontRemove(UniqueRoomName);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement xuniqueName = properties["iq"].GetElement("unique", "http://jabber.org/protocol/muc#unique");
            // A missing unique element leaves UniqueRoomName as the empty string, not null;
            // otherwise the whole text is taken through InnerText.
            string name = string.Empty;
            if (xuniqueName != null)
            {
                name = xuniqueName.InnerText;
            }
            UniqueRoomName = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Settable only by this class and its subclasses, so its value comes from a constructor or
        /// from SetProperties.
        /// </summary>
        public string UniqueRoomName { get; protected set; }

        #endregion
    }
}
