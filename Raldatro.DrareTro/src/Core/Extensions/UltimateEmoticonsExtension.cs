using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Rich emoticon items carried by a message, one item element each.
	/// </summary>
	public sealed class UltimateEmoticonsExtension : PacketExtension
	{
		private const string ElementName = "emoticons";

		public string Id { get; set; }

		public List<UEExtensionItem> Items { get; private set; } = new List<UEExtensionItem>();

		public override object Clone()
		{
			UltimateEmoticonsExtension copy = new UltimateEmoticonsExtension() { Id = Id, Priority = Priority };
			// Shallow copy: the new list is separate, but both extensions share the same item
			// objects.
			copy.Items.AddRange(Items);
			return copy;
		}

		public override bool ContainedInXML(XmlDocument packetXML)
		{
			return packetXML.GetElementsByTagName(ElementName, MividorNamespaces.UltimateEmoticons).Count > 0;
		}

		public override PacketExtension CreateInstance()
		{
			return new UltimateEmoticonsExtension();
		}

		public override void PostGetProperties(XmlNode properties)
		{
			XmlElement e = XMLNodeUtilities.GetCreateElement((XmlElement)properties.FirstChild, ElementName, MividorNamespaces.UltimateEmoticons, true);
			XMLNodeUtilities.SetAttribute(e, "id", Id);
			foreach (UEExtensionItem item in Items)
			{
				XmlElement i = (XmlElement)e.AppendChild(e.OwnerDocument.CreateElement("item", MividorNamespaces.UltimateEmoticons));
				XMLNodeUtilities.SetAttribute(i, "type", item.UEType);
				XMLNodeUtilities.SetAttribute(i, "render", item.RenderType);
				// With no DisplayOptions, none of the sharepane, destination or mode attributes is
				// written.
				if (item.DisplayOptions != null)
				{
					// bool.ToString gives "True"/"False", so the value is lowercased;
					// bool.TryParse reads either case back.
					XMLNodeUtilities.SetAttribute(i, "sharepane", item.DisplayOptions.CanUseSharePane.HasValue ? item.DisplayOptions.CanUseSharePane.Value.ToString().ToLowerInvariant() : null);
					XMLNodeUtilities.SetAttribute(i, "destination", item.DisplayOptions.Destination);
					XMLNodeUtilities.SetAttribute(i, "mode", item.DisplayOptions.DisplayMode);
				}
				// Null content is written as empty text and reads back as "", not null.
				i.InnerText = item.Content ?? string.Empty;
			}
		}

		public override void PostSetProperties(XmlNode properties)
		{
			// Items are cleared before the lookup, so a missing element leaves an empty list,
			// while Id keeps its old value.
			Items.Clear();
			XmlElement e = XMLNodeUtilities.GetElement((XmlElement)properties.FirstChild, ElementName, MividorNamespaces.UltimateEmoticons);
			if (e == null)
			{
				return;
			}
			Id = e.GetAttribute("id");
			foreach (XmlNode node in e.ChildNodes)
			{
				XmlElement i = node as XmlElement;
				// Skips text, comments and other elements; only the local name is checked, not the
				// namespace.
				if (i == null || i.LocalName != "item")
				{
					continue;
				}
				UEExtensionItem item = new UEExtensionItem() { UEType = i.GetAttribute("type"), RenderType = i.GetAttribute("render"), Content = i.InnerText };
				// DisplayOptions is created only when one of the three attributes exists, so an
				// item written without options reads back with null.
				if (i.HasAttribute("sharepane") || i.HasAttribute("destination") || i.HasAttribute("mode"))
				{
					bool share;
					item.DisplayOptions = new UEDisplayOptions()
					{
						CanUseSharePane = bool.TryParse(i.GetAttribute("sharepane"), out share) ? share : (bool?)null,
						Destination = i.GetAttribute("destination"),
						DisplayMode = i.GetAttribute("mode"),
					};
				}
				Items.Add(item);
			}
		}
	}

	public class UEExtensionItem
	{
		public string Content { get; set; }
		public UEDisplayOptions DisplayOptions { get; set; }
		public string RenderType { get; set; }
		public string UEType { get; set; }
	}

	public class UEDisplayOptions
	{
		public bool? CanUseSharePane { get; set; }
		public string Destination { get; set; }
		public string DisplayMode { get; set; }
	}
}
