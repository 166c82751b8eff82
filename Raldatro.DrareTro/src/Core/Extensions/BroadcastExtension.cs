using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Broadcast options carried by a message: template, classification, receipt and timeout
	/// settings, as attributes of one broadcast element.
	/// </summary>
	public sealed class BroadcastExtension : PacketExtension
	{
		private const string ElementName = "broadcast";
		private const string Namespace = "http://raldatro.net/protocol/broadcast";

		public string Id { get; set; }
		public bool? AutoConfirm { get; set; }
		public bool? CancelationRequest { get; set; }
		public string ClassificationNodeID { get; set; }
		public bool? Confirmation { get; set; }
		public bool? RequestReceipt { get; set; }
		public bool? Silent { get; set; }
		public string TemplateItemID { get; set; }
		public string TemplateName { get; set; }
		public string TemplateNodeID { get; set; }
		public bool? Test { get; set; }
		public bool? TimeoutEnabled { get; set; }
		public int? TimeoutValue { get; set; }

		public override object Clone()
		{
			// All members are strings or nullable value types, so a shallow copy shares nothing
			// mutable.
			return MemberwiseClone();
		}

		public override bool ContainedInXML(XmlDocument packetXML)
		{
			// Searches the whole document by local name and namespace, so the element counts
			// wherever it sits in the packet.
			return packetXML.GetElementsByTagName(ElementName, Namespace).Count > 0;
		}

		public override PacketExtension CreateInstance()
		{
			return new BroadcastExtension();
		}

		public override void PostGetProperties(XmlNode properties)
		{
			// The broadcast element lives under the first child of properties.
			XmlElement e = XMLNodeUtilities.GetCreateElement((XmlElement)properties.FirstChild, ElementName, Namespace, true);
			XMLNodeUtilities.SetAttribute(e, "id", Id);
			Write(e, "autoconfirm", AutoConfirm);
			Write(e, "cancel", CancelationRequest);
			XMLNodeUtilities.SetAttribute(e, "classification", ClassificationNodeID);
			Write(e, "confirmation", Confirmation);
			Write(e, "receipt", RequestReceipt);
			Write(e, "silent", Silent);
			XMLNodeUtilities.SetAttribute(e, "templateitem", TemplateItemID);
			XMLNodeUtilities.SetAttribute(e, "templatename", TemplateName);
			XMLNodeUtilities.SetAttribute(e, "templatenode", TemplateNodeID);
			Write(e, "test", Test);
			Write(e, "timeoutenabled", TimeoutEnabled);
			// An unset timeout passes null, as Write does for unset flags.
			XMLNodeUtilities.SetAttribute(e, "timeout", TimeoutValue.HasValue ? TimeoutValue.Value.ToString() : null);
		}

		public override void PostSetProperties(XmlNode properties)
		{
			// Without a broadcast element every property keeps its previous value; nothing is
			// cleared.
			XmlElement e = XMLNodeUtilities.GetElement((XmlElement)properties.FirstChild, ElementName, Namespace);
			if (e == null)
			{
				return;
			}
			// Absent string attributes read as empty strings, so a null Id comes back as "" after
			// a round trip.
			Id = e.GetAttribute("id");
			AutoConfirm = Read(e, "autoconfirm");
			CancelationRequest = Read(e, "cancel");
			ClassificationNodeID = e.GetAttribute("classification");
			Confirmation = Read(e, "confirmation");
			RequestReceipt = Read(e, "receipt");
			Silent = Read(e, "silent");
			TemplateItemID = e.GetAttribute("templateitem");
			TemplateName = e.GetAttribute("templatename");
			TemplateNodeID = e.GetAttribute("templatenode");
			Test = Read(e, "test");
			TimeoutEnabled = Read(e, "timeoutenabled");
			int timeout;
			// A missing or unparsable timeout becomes null.
			TimeoutValue = XMLNodeUtilities.TryParseInt(e.GetAttribute("timeout"), out timeout) ? timeout : (int?)null;
		}

		private static void Write(XmlElement e, string name, bool? value)
		{
			// Writes the literal "true" or "false"; null stays null.
			XMLNodeUtilities.SetAttribute(e, name, value.HasValue ? (value.Value ? "true" : "false") : null);
		}

		private static bool? Read(XmlElement e, string name)
		{
			bool value;
			// A missing or unparsable attribute gives null, which keeps "absent" apart from false.
			return XMLNodeUtilities.TryParseBool(e.GetAttribute(name), out value) ? value : (bool?)null;
		}
	}
}
