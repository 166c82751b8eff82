/*
 * Carries trace messages inside a headline message packet. The constructors copy an optional slice
 * of an array into one collection, and set To and From only when they are given. GetProperties
 * writes that collection as a "messages" element in the administrative trace namespace, with one
 * text-formatted serialized message per child. SetProperties replaces the collection from such an
 * element. MatchesXML recognizes a packet by the base check plus that element, and CreateInstance
 * gives a packet with an empty collection.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;

using Raldatro.DrareTro.Base;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Administration.AdminTrace
{
	
	/// <summary>
	/// TraceMessagePacket is used to wrap a TraceMessage and
	/// send it over the wire as a HeadLine
	/// </summary>
	[AsynchronousPacketAttribute(typeof(HeadlineMessagePacket))]
	public class TraceMessagePacket : HeadlineMessagePacket
	{
		/// <summary>
		/// Filled by the constructors and by SetProperties, and exposed by TraceMessages. It starts
		/// empty, so a packet built without items serializes an empty messages element.
		/// </summary>
		private TraceMessageCollection _messages = new TraceMessageCollection();



		public TraceMessagePacket()
		{
		}

		public TraceMessagePacket(JabberID toJID):this(toJID,null)
		{}

		public TraceMessagePacket(JabberID toJID, JabberID fromJID):this(toJID,fromJID,new TraceMessage[]{}){}

		public TraceMessagePacket(JabberID toJID, JabberID fromJID, TraceMessage traceItem):this(toJID,fromJID,new TraceMessage[]{traceItem}){}
		public TraceMessagePacket(TraceMessage traceItem):this(new TraceMessage[]{traceItem}){}
		/// <summary>
		/// A null array counts as length 0, so no items are copied and the array is never
		/// dereferenced.
		/// </summary>
		public TraceMessagePacket(JabberID toJID, JabberID fromJID,TraceMessage[] traceItems):this(toJID,fromJID,traceItems,0,traceItems == null ? 0 : traceItems.Length){}

		public TraceMessagePacket(JabberID toJID, JabberID fromJID, TraceMessage[] traceItems, int rangeStart, int rangeLength)
		{
			if(toJID != null)
				this.To = toJID;
			if(fromJID != null)
				this.From = fromJID;

			if(traceItems != null)
			{
				// The start is clamped to 0 and the end to the array length, but the end is still
				// rangeStart + rangeLength. Start -2 with length 5 on ten items copies items 0 to
				// 2, and start 8 with length 5 copies items 8 and 9.
				for(int i=Math.Max(rangeStart,0);i<rangeStart+rangeLength && i<traceItems.Length;i++)
					_messages.Add(traceItems[i]);
			}
		}
		public TraceMessagePacket(TraceMessage[] traceItems):this(traceItems,0,traceItems == null ? 0 : traceItems.Length){}
		public TraceMessagePacket(TraceMessage[] traceItems, int rangeStart, int rangeLength):this(null,null,traceItems,rangeStart,rangeLength){}

		public TraceMessageCollection TraceMessages { get { return _messages; } }

		public override bool MatchesXML(XmlDocument XML)
		{
			if(!base.MatchesXML(XML))
				return false;

			XmlNode node = XML.SelectSingleNode("//*[local-name()='messages']");
			// The element may sit anywhere in the document and must carry an attribute literally
			// named xmlns whose value equals the trace namespace.
			return (node != null && node.Attributes["xmlns"] != null && node.Attributes["xmlns"].Value == AdministrativeDrareTroNamespaces.AdministrativeTrace);
		}



		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XmlElement message = MessageElement(properties);
			XmlElement messages = message.OwnerDocument.CreateElement("messages", AdministrativeDrareTroNamespaces.AdministrativeTrace);

			TraceSerializer ser = new TraceSerializer(Formatter.Text);
			TraceMessage[] items = _messages.ToArray();
			for(int i=0;i<items.Length;i++)
			{
				// Each message is serialized into its own document, so its root is imported into
				// this packet's document before it is appended. A null root is skipped.
				XmlElement msg = ser.Serialize(items[i]).DocumentElement;
				if(msg != null)
					messages.AppendChild(message.OwnerDocument.ImportNode(msg,true));
			}

			message.AppendChild(messages);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			// Here the element is matched by its namespace URI, which is the form GetProperties
			// produces.
			XmlNode msgs = properties.SelectSingleNode("//*[local-name()='messages' and namespace-uri()='" + AdministrativeDrareTroNamespaces.AdministrativeTrace + "']");

			if(msgs != null)
			{
				TraceSerializer ser = new TraceSerializer(Formatter.Text);

				// The old messages are cleared only when the element is found; otherwise they
				// stay.
				_messages.Clear();
				for(int i=0;i<msgs.ChildNodes.Count;i++)
				{
					XmlNode childNode = msgs.ChildNodes[i];
					// Whitespace and text children are skipped, so only elements are deserialized.
					if(childNode.NodeType != XmlNodeType.Element)
						continue;

					// Deserialize takes a whole document, so each element is copied into a fresh
					// document as its root.
					XmlDocument msgDoc = new XmlDocument();
					msgDoc.AppendChild(msgDoc.ImportNode(childNode, true));
					_messages.Add( ser.Deserialize(msgDoc) );
				}
			}
		}

		public override Packet CreateInstance()
		{
			return new TraceMessagePacket();
		}
	}
}
