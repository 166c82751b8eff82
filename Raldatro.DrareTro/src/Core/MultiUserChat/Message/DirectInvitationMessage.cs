/*
 * Sends and reads a direct room invitation carried in a message as an x element in the
 * jabber:x:conference namespace, built on the invitation message base class. Every constructor
 * sets Directed to true and creates an empty per-language body table. GetProperties lets the base
 * write the message first, then writes the bodies and the invitation attributes. SetProperties
 * lets the base read first, then overwrites the inviter, Body and Password from the x element's
 * attributes. MatchesXML decides which documents this type accepts.
 */
using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Core.MultiUserChat.Message
{
    /// <summary>
    /// A verbose invitation message as described in 1.1 of XEP 0249
    /// </summary>
    public class DirectInvitationMessage : InvitationMessage
    {
        #region Fields

        /// <summary>
        /// Body text keyed by language, written by GetPropertiesForLangEnabledElement; this class
        /// only ever creates it empty.
        /// </summary>
        private Dictionary<string, string> _bodiesByCulture;
        private string _password;
        private JabberID _roomToJoin;

        #endregion

        #region Constructors

        public DirectInvitationMessage()
        {
            _password = string.Empty;
            _bodiesByCulture = new Dictionary<string, string>();
            Directed = true;
        }

        /// <summary>
        /// Creates a new instance of the DirectInvitationMessage class.
        /// </summary>
        /// <param name="roomJID">
        /// <see cref="RoomJID">RoomJID</see>
        /// </param>
        /// <param name="invitee">
        /// <see cref="InvitedJID">InvitationJID</see>
        /// </param>
        /// <param name="reason">
        /// <see cref="Body">Body</see>
        /// </param>
        public DirectInvitationMessage(JabberID roomJID, JabberID invitee, string reason) : base(roomJID, invitee, reason)
        {
            _password = string.Empty;
            _bodiesByCulture = new Dictionary<string, string>();
            Directed = true;
        }

        /// <summary>
        /// Creates a new instance of the DirectInvitationMessage class.
        /// </summary>
        /// <param name="roomJID"><see cref="RoomJID">RoomJID</see></param>
        /// <param name="invitee"><see cref="InvitedJID">InvitedJID</see></param>
        /// <param name="inviteReason"><see cref="Body">Body</see></param>
        /// <param name="invitePassword"><see cref="Password">Password</see></param>
        public DirectInvitationMessage(JabberID roomJID, JabberID invitee, string inviteReason,string invitePassword) : base(roomJID, invitee, inviteReason, invitePassword)
        {
            _password = string.Empty;
            _bodiesByCulture = new Dictionary<string, string>();
            Directed = true;
        }
        #endregion

        #region Public Methods

        public override Packet CreateInstance()
        {
            return new DirectInvitationMessage();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement xMessageElement = properties["message"];

            GetPropertiesForLangEnabledElement("body", xMessageElement, _bodiesByCulture);
            XmlElement xInviteRootElement = xMessageElement.GetCreateElement("x", "jabber:x:conference", true);
            // The jid attribute is filled from InvitationFrom, reason from Body and password from
            // Password; SetProperties reads the same three attributes back.
            XMLNodeUtilities.SetAttribute(xInviteRootElement, "jid", InvitationFrom.ToString());
            XMLNodeUtilities.SetAttribute(xInviteRootElement, "reason", Body);
            XMLNodeUtilities.SetAttribute(xInviteRootElement, "password", Password);
        }

        public override bool MatchesXML(XmlDocument xml)
        {
            XmlElement xMessageRoot = xml.DocumentElement;
            // Only the presence of the conference x element is checked, so any message carrying it
            // matches, whatever its type or other content.
            XmlElement xElementInvite = xMessageRoot.GetElement("x", "jabber:x:conference");
            return xElementInvite != null;
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement xMessageElement = properties["message"];
            // The x element is taken as present, which MatchesXML requires; without it the
            // attribute reads below throw NullReferenceException.
            XmlElement xInviteRootElement = xMessageElement.GetElement("x", "jabber:x:conference");
            string inviteFrom = xInviteRootElement.GetStringAttribute("jid");
            InvitationFrom = new JabberID(inviteFrom);
            // This runs after base.SetProperties, so Body ends up holding the reason attribute and
            // replaces any value the base read.
            Body = xInviteRootElement.GetStringAttribute("reason");
            Password = xInviteRootElement.GetStringAttribute("password");
        }

        #endregion
    }
}
