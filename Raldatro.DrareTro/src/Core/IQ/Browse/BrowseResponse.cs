/*
 * Represents a jabber:iq:browse result whose child element holds one BrowseItem tree. Parsing
 * records the name of the iq's first child and builds the root item from that element. Serializing
 * writes the base packet, then lets the root item fill the same child element.
 */
using System;
using System.Xml;
using Raldatro.DrareTro;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
	/// <summary>
	/// Summary description for BrowseResponse.
	/// </summary>
	public class BrowseResponse : IQResultPacket
	{
        private BrowseItem _rootItem;
        				
		public BrowseResponse():base("jabber:iq:browse"){}
		public BrowseResponse(IQGetPacket request):base("jabber:iq:browse", request)
		{
			// A reply to an item-style request uses an "item" child instead of the default
			// "query", which IsLegacy then reports as legacy.
			if(request is BrowseItemRequest)
			{
				this.ChildElementName = "item";
			}
		}

		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);
            if(_rootItem != null) _rootItem.GetProperties(properties["iq"][this.ChildElementName]);
		}

        public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			if(root.Name == "iq" && root.GetAttribute("type").Equals("result"))
			{
				XmlNode child = root.FirstChild;
				// Only the very first child node is checked, so a non-element node before the
				// browse element makes the match fail.
				if(child != null && child.NodeType == XmlNodeType.Element && ((XmlElement)child).NamespaceURI == "jabber:iq:browse")
				{
					return true;
				}
			}
			return false;
		}

		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);
			XmlNode child = properties["iq"].FirstChild;
			if(child !=  null)
			{
				this.ChildElementName = child.Name;
				bool isLegacy = !this.ChildElementName.Equals("query");
				XmlElement query = properties["iq"][this.ChildElementName];
                _rootItem = new BrowseItem(query, isLegacy);
			}
		}

		public bool IsLegacy{get{return !this.ChildElementName.Equals("query");}}
        public BrowseItem RootItem
        {
            get
            {
                return _rootItem;
            }
            set
            {
                _rootItem = value;
            }
        }
	}
}
