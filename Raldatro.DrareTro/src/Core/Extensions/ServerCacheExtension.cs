using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Marks an extension whose content was left out of a logged packet: the extension's
	/// namespace and the audit id of the packet that holds it.
	/// </summary>
	public sealed class ServerCacheExtension : PacketExtension
	{
		private const string ElementName = "cached";
		private const string Namespace = "http://raldatro.net/protocol/servercache";

		public ServerCacheExtension()
		{
		}

		public ServerCacheExtension(string extensionNamespace, int packetAuditID)
		{
			ExtensionNamespace = extensionNamespace;
			PacketAuditID = packetAuditID;
		}

		public string ExtensionNamespace { get; set; }

		public int PacketAuditID { get; set; }

		public override object Clone()
		{
			// The constructor sets only the two values, so Priority is copied separately.
			return new ServerCacheExtension(ExtensionNamespace, PacketAuditID) { Priority = Priority };
		}

		public override bool ContainedInXML(XmlDocument packetXML)
		{
			return packetXML.GetElementsByTagName(ElementName, Namespace).Count > 0;
		}

		public override PacketExtension CreateInstance()
		{
			return new ServerCacheExtension();
		}

		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement root = (XmlElement)properties.FirstChild;
			// Appends a new cached element on every call, so calling twice on the same node adds
			// two elements.
			XmlElement e = (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement(ElementName, Namespace));
			XMLNodeUtilities.SetAttribute(e, "ns", ExtensionNamespace);
			XMLNodeUtilities.SetAttribute(e, "id", PacketAuditID);
		}

		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement e = XMLNodeUtilities.GetElement((XmlElement)properties.FirstChild, ElementName, Namespace);
			// Without a cached element both properties keep their previous values.
			if (e != null)
			{
				ExtensionNamespace = e.GetAttribute("ns");
				PacketAuditID = XMLNodeUtilities.GetIntegerAttribute(e, "id");
			}
		}
	}
}
