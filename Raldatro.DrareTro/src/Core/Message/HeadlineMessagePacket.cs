/*
 * Defines a message packet of type "headline". Its constructors chain so that each one sets only
 * what it adds: the type, then the recipient, then the sender or the body.
 */
using System;
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// Summary description for HeadlineMessagePacket.
	/// </summary>
	public class HeadlineMessagePacket : MessagePacket
	{
		private const string MESSAGE_TYPE = "headline";

		public HeadlineMessagePacket() : base(MESSAGE_TYPE) {}

		public HeadlineMessagePacket(JabberID toJID) : this() {To = toJID;}

		public HeadlineMessagePacket(JabberID toJID, JabberID fromJID) : this(toJID) {From = fromJID;}

		public HeadlineMessagePacket(JabberID toJID, string msgBody) : this(toJID){Body = msgBody;}

		public override Packet CreateInstance()
		{
			return new HeadlineMessagePacket();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
            XmlElement rootNode = XML.DocumentElement;
			// The comparison is exact and case-sensitive. A message with no type attribute yields
			// an empty string and does not match.
			return rootNode.Name.Equals("message") && rootNode.GetAttribute("type").Equals(MESSAGE_TYPE);
		}
	}
}
