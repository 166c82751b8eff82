/*
 * Message packet of type groupchat whose constructor adds a MUCUserNamespaceProperties extension.
 * Its MUC-related properties, such as ActorJID, Affiliation, Role and NickName, read and write
 * through that extension and hold no state of their own. MatchesXML accepts a message element
 * whose type attribute is groupchat and which has no subject child.
 */
using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Core.MultiUserChat.Message
{
	public class GroupChatMessage : MessagePacket, IMUCUserNamespace
	{
        #region Constants
        /// <summary>
        /// Passed to the base as the message type and compared against the type attribute in
        /// MatchesXML.
        /// </summary>
        protected const string MESSAGE_TYPE = "groupchat";
        #endregion

        #region Constructors

		public GroupChatMessage() : base(MESSAGE_TYPE)
		{
            // Both other constructors chain here, so the extension that MUCProperties looks up is
            // present after any of them runs.
            AddExtension( new MUCUserNamespaceProperties() ); 
		}

        /// <param name="roomJID"></param>
        /// <param name="messageBody"></param>
        public GroupChatMessage( JabberID roomJID, string messageBody ) : this()
        {
            // This overload only addresses the message and sets its body; From is left unset.
            this.To = roomJID;
            this.Body = messageBody;
        }

        /// <param name="occupantRoomJID"></param>
        /// <param name="occupantFullJID"></param>
        public GroupChatMessage( JabberID occupantRoomJID, JabberID occupantFullJID, string messageBody ) : this()
        {
            // The occupant's room JID becomes the sender and the full JID becomes the recipient,
            // which is the reverse of the parameter order.
            this.To = occupantFullJID;
            this.From = occupantRoomJID;
            this.Body = messageBody;
        }

        #endregion

        #region Methods

		public override Packet CreateInstance()
		{
			return new GroupChatMessage();
		}

        public override bool MatchesXML( XmlDocument XML )
        {
            XmlElement messageNode = XML.DocumentElement;

            // A groupchat message with a subject child is rejected, so messages that set a subject
            // are not recognized as this type.
            return (messageNode.Name.Equals(MESSAGE_PACKET_NODE_NAME)
                    && messageNode.GetAttribute(MESSAGE_TYPE_ATTRIBUTE).Equals(MESSAGE_TYPE)
                    && messageNode["subject"] == null);
        }

        #endregion

        #region Properties

        public JabberID ActorJID
        {
            get
            {
                return MUCProperties.ActorJID;
            }
            set
            {
                MUCProperties.ActorJID = value;
            }
        }

        public MUCAffiliationEnum Affiliation
        {
            get
            {
                return MUCProperties.Affiliation;
            }
            set
            {
                MUCProperties.Affiliation = value;
            }
        }

        public JabberID ItemJID
        {
            get
            {
                return MUCProperties.ItemJID;
            }
            set
            {
                MUCProperties.ItemJID = value;
            }
        }

        public MUCUserNamespaceProperties MUCProperties
        {
            get
            {
                // Looks the extension up by its type. The as cast gives null for an entry of
                // another type, and every property below dereferences this result.
                return Extensions[typeof(MUCUserNamespaceProperties)] as MUCUserNamespaceProperties;
            }
        }

        public string NickName
        {
            get
            {
                return MUCProperties.NickName;
            }
            set
            {
                MUCProperties.NickName = value;
            }
        }

        public string Reason
        {
            get
            {
                return MUCProperties.Reason;
            }
            set
            {
                MUCProperties.Reason = value;
            }
        }

        public MUCRoleEnum Role
        {
            get
            {
                return MUCProperties.Role;
            }
            set
            {
                MUCProperties.Role = value;
            }
        }

        public MUCStatusEnum StatusCode
        {
            get
            {
                return MUCProperties.StatusCode;
            }
            set
            {
                MUCProperties.StatusCode = value;
            }
        }
        #endregion
    }
}
