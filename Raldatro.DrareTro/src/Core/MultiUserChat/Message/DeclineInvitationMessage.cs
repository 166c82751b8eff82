using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Core.MultiUserChat.Message
{
	/// <summary>
	/// XMPP decline invitation message
	/// 
	/// http://www.jabber.org/jeps/jep-0045.html
	///	
	///	The user rejects an invitation.  This message 
	/// uses the http://jabber.org/protocol/muc#user 
	/// namespace
	/// </summary>
	public class DeclineInvitationMessage : AbstractMessagePacket
	{
		private JabberID _declineFrom;
		
		private JabberID _declineTo;

		private string _reason;

		/// <summary>
		/// Creates new instance of DeclineInvitationMessage.
		/// </summary>
		public DeclineInvitationMessage ()
		{
			_declineTo = new JabberID ();
			_declineFrom = new JabberID ();
			_reason = string.Empty;
		}

		/// <summary>
		/// Creates a new instance of DeclineInvitationMessage
		/// based upon the Room JID and invitation author.
		/// </summary>
		/// <param name="roomJID">The room where the user was invited.</param>
		/// <param name="inviter">The inviter.</param>
		public DeclineInvitationMessage (JabberID roomJID, JabberID inviter)
		{
			_declineTo = new JabberID ();
			_declineFrom = new JabberID ();
			_reason = string.Empty;

			// The room goes in the stanza's To address, while the inviter is carried on the
			// decline element's own to attribute.
			To 			= roomJID;
			_declineTo 	= inviter;
		}

		/// <summary>
		/// Creates a new instance of DeclineInvitationMessage
		/// based upon the Invite Message received.
		/// </summary>
		/// <param name="invite">Invitation that was received.</param>
		/// <param name="declineReason">Reason for declining.</param>
		public DeclineInvitationMessage (InvitationMessage invite, string declineReason):
			base (invite.From)
		{
			// Every field starts non-null so serialising a partly filled instance never writes a
			// null JID or reason.
			_declineTo = new JabberID ();
			_declineFrom = new JabberID ();
			_reason = string.Empty;

			// The decline travels back through the room (base gets invite.From), addressed inside
			// to whoever sent the invitation.
			DeclineTo	= invite.InvitationFrom;
			_reason		= declineReason;
		}

		/// <summary>
		/// Creates a new instance of DeclineInvitationMessage
		/// based upon the Inviting user and the Reason for declining.
		/// </summary>
		/// <param name="roomJID">The room where the user was invited.</param>
		/// <param name="inviter">The inviter.</param>
		/// <param name="declineReason">Reason for declining.</param>
		public DeclineInvitationMessage (JabberID roomJID, JabberID inviter, string declineReason)
		{
			_declineTo = new JabberID ();
			_declineFrom = new JabberID ();
			_reason = string.Empty;

			To			= roomJID;
			_declineTo	= inviter;
			_reason		= declineReason;
		}

		/// <summary>
		/// Creates another instance of the DeclineInvitationMessage
		/// class.
		/// </summary>
		/// <returns>Returns a Packet instance.</returns>
		public override Packet CreateInstance ()
		{
			// Factory hook: returns a blank instance whose fields are later filled by
			// SetProperties.
			return new DeclineInvitationMessage ();
		}
    
		/// <summary>
		/// Obtains the properties of the DeclineInvitationMessage
		/// class for storage.
		/// </summary>
		/// <param name="properties">XML node to store the properties
		/// in.</param>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties (properties);

			// Relies on base.GetProperties having already written the message element; the x
			// element is created if absent and decline is added under it.
			XmlElement messageElement = properties["message"];
			XmlElement declineElement = XMLNodeUtilities.GetCreateElement (
				XMLNodeUtilities.GetCreateElement (messageElement, "x", "http://jabber.org/protocol/muc#user", true),
				"decline", "http://jabber.org/protocol/muc#user", false);
			XMLNodeUtilities.SetAttribute (declineElement, "to", _declineTo);
			XMLNodeUtilities.SetAttribute (declineElement, "from", _declineFrom);
			XMLNodeUtilities.SetElementText (declineElement, "reason", _reason, "http://jabber.org/protocol/muc#user");
		}

		/// <summary>
		/// Determines whether a given XML document matches the 
		/// DeclineInvitationMessage requirements.
		/// </summary>
		/// <param name="XML">The XML document in question.</param>
		/// <returns>Returns whether a document matches the requirements of the
		/// DeclineInvitationMessage class.</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement rootElement = XML.DocumentElement;
			if (rootElement.Name.Equals ("message"))
			{
				// A typed message is treated as not being a decline, so only untyped messages with
				// a muc#user decline child match.
				if (!rootElement.HasAttribute("type"))
				{
					XmlElement mucUserNode = XMLNodeUtilities.GetElement(rootElement, "x", "http://jabber.org/protocol/muc#user");
					if (mucUserNode != null)
					{
						// The decline child is looked up by name only; the namespace was already
						// checked on its x parent.
						XmlElement declineNode = mucUserNode["decline"];
						if (declineNode != null)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the properties of the DeclineInvitationMessage
		/// class to match the values in the given node.
		/// </summary>
		/// <param name="properties">XML node containing values for the properties of
		/// the DeclineInvitationMessage class.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement messageElement = properties["message"];
			// Assumes MatchesXML has passed; without the x and decline elements this throws a
			// NullReferenceException.
			XmlElement declineElement = XMLNodeUtilities.GetElement(messageElement, "x", "http://jabber.org/protocol/muc#user")["decline"];
			_declineFrom = new JabberID (declineElement.GetAttribute("from"));
			_declineTo = new JabberID (declineElement.GetAttribute("to"));
			// An absent reason element is handed to GetNodeText as null.
			_reason = XMLNodeUtilities.GetNodeText (declineElement["reason"]);
		}

		/// <summary>
		/// Gets and sets the users JabberID requesting the decline.
		/// </summary>
		public JabberID DeclineFrom
		{
			get
			{
				return _declineFrom;
			}
			set
			{
				_declineFrom = value;
			}
		}

		/// <summary>
		/// Gets and sets the JabberID of the inviting user.
		/// </summary>
		public JabberID DeclineTo
		{
			get
			{
				return _declineTo;
			}
			set
			{
				_declineTo = value;
			}
		}
	}
}
