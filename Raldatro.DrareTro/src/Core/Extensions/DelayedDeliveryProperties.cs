using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Contains the properties of a delayed delivery
	/// </summary>
	public class DelayedDeliveryProperties : PacketExtension
	{
		/// <summary>
		/// The supplier of the information about the delayed delivery
		/// </summary>
		public JabberID From
		{
			get
			{
				return _from;
			}
			set
			{
				// Null is rejected; use an empty value to clear it.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_from = value;
			}
		}

		/// <summary>
		/// The reason for the delay
		/// </summary>
		public string Reason
		{
			get
			{
				return _reason;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_reason = value;
			}
		}

		/// <summary>
		/// The time at which thw delayed entity was sent
		/// </summary>
		public DateTime Stamp
		{
			get
			{
				return _stamp;
			}
			set
			{
				_stamp = value;
			}
		}

		/// <summary>
		/// Clones the object
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// The sender id is cloned, so the copy does not share the JabberID instance.
			return new DelayedDeliveryProperties() { _from = WConvert.ToJabberID(this._from.Clone()), _reason = this._reason, _stamp = this._stamp, Priority = this.Priority };
		}

		/// <summary>
		/// Determines whether the XML about this delayed delivery is included in the XML document
		/// </summary>
		/// <param name="packetXML"></param>
		/// <returns></returns>
		public override bool ContainedInXML(XmlDocument packetXML)
		{
			return packetXML.GetElementsByTagName("delay", "urn:xmpp:delay").Count > 0;
		}

		/// <summary>
		/// Creates an instance of a delayed delivery properties packet extension
		/// </summary>
		/// <returns></returns>
		public override PacketExtension CreateInstance()
		{
			return new DelayedDeliveryProperties();
		}

		/// <summary>
		/// Gets the XmlNode for this DelayedDeliveryProperties packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement packetElement = (XmlElement)properties.FirstChild;
			XmlElement delayElement = XMLNodeUtilities.GetCreateElement(packetElement, "delay", "urn:xmpp:delay", true);
			if (delayElement != null)
			{
				XMLNodeUtilities.SetAttribute(delayElement, "from", _from);
				delayElement.InnerText = _reason;
				// A default DateTime means no stamp, and the attribute is then omitted. Otherwise
				// it is written as UTC.
				if (!System.DateTime.Equals(_stamp, new DateTime()))
				{
					XMLNodeUtilities.SetAttribute(delayElement, "stamp", XmlConvert.ToString(_stamp, XmlDateTimeSerializationMode.Utc));
				}
			}
		}

		/// <summary>
		/// Sets the XmlNode for this DelayedDeliveryProperties packet extension
		/// </summary>
		/// <param name="properties"></param>
		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement packetElement = (XmlElement)properties.FirstChild;
			XmlElement delayElement = XMLNodeUtilities.GetElement(packetElement, "delay", "urn:xmpp:delay");
			// Fields are reset first, so a packet without a delay element leaves them empty rather
			// than keeping earlier values.
			_from.FullJabberID = string.Empty;
			_reason = string.Empty;
			_stamp = new DateTime();
			if (delayElement != null)
			{
				_from = JabberID.Parse(delayElement.GetAttribute("from"));
				_reason = delayElement.InnerText;
				if (!string.IsNullOrEmpty(delayElement.GetAttribute("stamp")))
				{
					// The stamp is read back as local time, so a value written as UTC returns as
					// its local equivalent.
					_stamp = XmlConvert.ToDateTime(delayElement.GetAttribute("stamp"), XmlDateTimeSerializationMode.Local);
				}
			}
		}

		private JabberID _from = new JabberID();
		private string _reason = string.Empty;
		private DateTime _stamp;
	}
}
