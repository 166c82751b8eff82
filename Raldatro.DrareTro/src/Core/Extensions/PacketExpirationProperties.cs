using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// This class represents a packetExtension and its needed methods and properties
	/// for the XEP-0023 Message Expiration.
	/// </summary>
	public sealed class PacketExpirationProperties : PacketExtension
	{
		/// <summary>
		/// Relative lifetime in seconds; 0 after a read means the extension was absent or carried
		/// no seconds.
		/// </summary>
		private int _seconds;
		/// <summary>
		/// default(DateTime) marks "not stored"; the stored attribute is written only when this
		/// differs from it.
		/// </summary>
		private DateTime _stored;

		/// <summary>
		/// Constructor to create a new instance of this class.
		/// </summary>
		public PacketExpirationProperties()
		{
		}

		public PacketExpirationProperties(int expirationSeconds)
			: this()
		{
			_seconds = expirationSeconds;
		}

		/// <summary>
		/// Clones the packet expiration properties.
		/// </summary>
		/// <returns>
		/// This method will never return null.
		/// </returns>
		public override object Clone()
		{
			// Copies both fields and the priority into a new instance.
			return new PacketExpirationProperties()
				{
					_seconds = _seconds,
					_stored = _stored,
					Priority = this.Priority,
				};
		}

		/// <summary>
		/// This function will search the packet XML for the existence of <x xmlns='jabber:x:expire'/> and return
		/// true if it exists, or false if it does not.
		/// </summary>
		/// <param name="packetXML">The packet to check to see if the subject exists.</param>
		/// <returns>True if this packet contains the message expiration extension, false if not.</returns>
		public override bool ContainedInXML(XmlDocument packetXML)
		{
			// Searches every x element anywhere in the document, not only direct children of the
			// root.
			XmlNodeList nodes = packetXML.GetElementsByTagName("x");
			int count = nodes.Count;
			for (int i = 0; i < count; i++)
			{
				XmlNode node = nodes[i];
				if (node.NamespaceURI == RegisteredJabberNamespaces.MessageExpiration)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Constructs a clean copy of the Object.
		/// </summary>
		/// <returns>This method will never return null.</returns>
		public override PacketExtension CreateInstance()
		{
			return new PacketExpirationProperties();
		}

		/// <summary>
		/// This function is responsible for writing the XEP-0023 data into the packet XML.
		/// </summary>
		/// <param name="properties">Packet XML passed in. Do not modify, only append to it.</param>
		public override void PostGetProperties(XmlNode properties)
		{
			//map this bean onto the outgoing packet.
			XmlElement pkt = (XmlElement)properties.FirstChild;
			// Written into the first child of properties, which is taken as the packet root
			// element.
			XmlElement x = XMLNodeUtilities.GetCreateElement(pkt, "x",
				RegisteredJabberNamespaces.MessageExpiration, true);

			XMLNodeUtilities.SetAttribute(x, "seconds", _seconds, 0);

			DateTime newDate = new DateTime();
			if (!DateTime.Equals(this._stored, newDate))
			{
				// Converted to UTC and written with no zone suffix.
				XMLNodeUtilities.SetAttribute(x, "stored", XmlConvert.ToString(this._stored.ToUniversalTime(), "yyyyMMddTHH:mm:ss"));
			}
		}

		/// <summary>
		/// This function is responsible for populating this packet from properties in the packet to fill its data in.
		/// </summary>
		/// <param name="properties">Packet XML passed in. Do not modify.</param>
		public override void PostSetProperties(XmlNode properties)
		{
			//map this bean onto the outgoing packet.
			XmlElement pkt = (XmlElement)properties.FirstChild;
			XmlElement x = XMLNodeUtilities.GetElement(pkt, "x", RegisteredJabberNamespaces.MessageExpiration);
			// Reset before reading so a packet without the extension keeps no values from an
			// earlier read.
			_seconds = 0;
			_stored = new DateTime();
			if (x != null)
			{
				_seconds = XMLNodeUtilities.GetIntegerAttribute(x, "seconds");
				if (x.HasAttribute("stored"))
				{
					// The parsed value has Unspecified kind, which ToLocalTime treats as UTC,
					// reversing the conversion done on write.
					_stored = XmlConvert.ToDateTime(x.GetAttribute("stored"),
						"yyyyMMddTHH:mm:ss").ToLocalTime();
				}
			}
		}

		/// <summary>
		/// Sets/Gets the _seconds attribute.
		/// 
		/// For outgoing messages, this value specifies the number of seconds to keep the
		/// message available. Note that this is a relative value.
		/// 
		/// For incoming messages handled by the Offline Storage service conforming to the
		/// XEP-0160 "Handling Offline Messages" standard, this data MUST be included and will
		/// always represent the number of seconds the message was kept on the server before
		/// being delivered. Applications can then re-write this property, and forward the message
		/// onto other clients.
		/// </summary>
		public int Seconds
		{
			get { return _seconds; }
			set { _seconds = value; }
		}

		/// <summary>
		/// IGNORED on outgoing messages. Normally only set by the server (allowing it to serve the message from
		/// the offline pool), this property will only be populated when inbound messages contain the
		/// 'stored' attribute mandated by the XEP-0023 specification / XEP-0160 handling offline messages.
		/// </summary>
		public DateTime Stored
		{
			get { return _stored; }
			// Kept as set, but PostGetProperties writes it only when it differs from
			// default(DateTime).
			set { _stored = value; }
		}
	}
}
