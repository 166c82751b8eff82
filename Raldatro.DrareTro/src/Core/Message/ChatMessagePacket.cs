/*
 * Models a message packet of type chat; the constructors chain through this(), so the type is set
 * first and the recipient, sender, body or subject are added after it.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// Summary description for ChatMessagePacket.
	/// </summary>
	public class ChatMessagePacket : MessagePacket
	{
		private const string MESSAGE_TYPE = "chat";

		public ChatMessagePacket() : base(MESSAGE_TYPE)
		{
		}

		public ChatMessagePacket(JabberID toJID) : this()
		{
			this.To = toJID;
		}

		public ChatMessagePacket(JabberID toJID, JabberID fromJID) : this(toJID)
		{
			this.From = fromJID;
		}

		public ChatMessagePacket(JabberID toJID, string msgBody) : this(toJID) {
			this.Body = msgBody;
		}
		
		public ChatMessagePacket(JabberID toJID, string msgBody, string msgSubject) : this(toJID) 
		{
			this.Body = msgBody;
			this.Subject = msgSubject;
		}

		/// <summary>
		/// Returns an empty ChatMessagePacket for callers that need a fresh instance of this packet
		/// type.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new ChatMessagePacket();
		}

		/// <summary>
		/// Matches a message element whose type attribute is chat or multicast, so multicast
		/// messages are also handled by this class; any other type, or no type attribute, fails.
		/// </summary>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement messageAttributes = XML.DocumentElement;

			return messageAttributes.Name.Equals("message") 
				&& (messageAttributes.GetAttribute("type") == MESSAGE_TYPE
				|| messageAttributes.GetAttribute("type") == "multicast");
		}
	}
}
