/*
 * Reads and writes the jabber:x:delay element of a packet, which carries a sender, a reason text
 * and a timestamp. PostSetProperties clears all three and then fills them from the element if it
 * is present. PostGetProperties finds or creates the element under the root and writes them back.
 * Stamps are written in UTC with the pattern yyyyMMddTHH:mm:ss and are held in local time.
 */
using System; 
using System.Xml; 

using Raldatro.DrareTro.Base; 

namespace Raldatro.DrareTro.Core.Extensions
{
	
	/// <summary>
	/// Summary description for XMPPPacketDelay.
	/// </summary>
	public class PacketDelayProperties : Base.PacketExtension
	{
		private JabberID _from = new JabberID();
		private string _reason = string.Empty;
		private DateTime _stamp = new DateTime();
		/// <summary>
		/// A default DateTime used as a marker: a stamp equal to it means no stamp was set, so none
		/// is written.
		/// </summary>
		private DateTime _emptyDate = new DateTime();

        public override object Clone()
        {
            // Clones the sender JID so that the copy does not share it, and carries over the base
            // Priority as well.
            return new PacketDelayProperties { _from = (JabberID)_from.Clone(), _reason = _reason, _stamp = _stamp, Priority = Priority };
        }

		public override bool ContainedInXML(XmlDocument packetXML)
		{
			XmlNodeList foundNodes = packetXML.GetElementsByTagName("x", "jabber:x:delay");

			if(foundNodes == null) return false;

			return foundNodes.Count > 0;
		}

        public override PacketExtension CreateInstance()
        {
            return new PacketDelayProperties();
        }

		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement rootNode = (XmlElement)properties.FirstChild;
			XmlElement propertiesNode = XMLNodeUtilities.GetCreateElement(rootNode, "x", "jabber:x:delay", true);
			
			if(propertiesNode != null)
			{
				XMLNodeUtilities.SetAttribute(propertiesNode, "from", _from);
				propertiesNode.InnerText = _reason;

				// Converts to UTC before formatting, so 10:00 local time at UTC+2 is written as
				// 08:00.
				if(_stamp != _emptyDate) XMLNodeUtilities.SetAttribute(propertiesNode, "stamp", XmlConvert.ToString(_stamp.ToUniversalTime(), "yyyyMMddTHH:mm:ss"));
			}
		}

		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement rootNode = (XmlElement)properties.FirstChild;
			XmlElement delayNode = XMLNodeUtilities.GetElement(rootNode, "x", "jabber:x:delay");

            // Resetting first means a packet without the delay element reports an empty sender, an
            // empty reason and the default stamp instead of values left over from earlier.
            _from.FullJabberID = string.Empty;
			_reason = string.Empty;
			_stamp = new DateTime();

			if(delayNode != null)
			{
				_from = JabberID.Parse(delayNode.GetAttribute("from"));
				_reason = delayNode.InnerText;

				if(delayNode.HasAttribute("stamp")) _stamp = XmlConvert.ToDateTime(delayNode.GetAttribute("stamp"), "yyyyMMddTHH:mm:ss").ToLocalTime();
			}
		}

		public JabberID From
		{
			get{return _from;}
            set { if (value == null) throw new ArgumentNullException("Value"); _from = value; }
		}

		public string Reason
		{
			get{return _reason;}
            set { if (value == null) throw new ArgumentNullException("Value"); _reason = value; }
		}

		public DateTime Stamp
		{
			get{return _stamp;}
			set{_stamp = value;}
		}
    }
}
