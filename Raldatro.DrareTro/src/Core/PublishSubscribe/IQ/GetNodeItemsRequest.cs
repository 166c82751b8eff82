/*
 * Requests the items of a pubsub node, optionally narrowed by subscription ID, a maximum count or
 * specific item IDs. GetProperties writes into the items element the base classes create: subid
 * only when non-empty, maxitems only when positive, and one item child per stored ID.
 * SetProperties resets all three from that element, treating a missing attribute as empty or -1.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;
using System.Collections.ObjectModel;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public class GetNodeItemsRequest:PubsubIQGetPacketWithNodeBase
	{
		/// <summary>
		/// -1 means no limit; any value of zero or below is left out of the XML, so MaxItems 10
		/// gives maxitems="10" while 0 gives nothing.
		/// </summary>
		private int _maxItems = -1;
		private string _subscriptionID = string.Empty;
		private List<string> _items = new List<string>();

		public GetNodeItemsRequest()
			:base("items", typeof(GetNodeItemsResponse))
		{
		}

		public GetNodeItemsRequest(JabberID to, string nodeID)
			:base("items", typeof(GetNodeItemsResponse))
		{
			this.NodeID = nodeID;
			this.To = to;
		}

		public GetNodeItemsRequest(JabberID to, string nodeID, string subscriptionID)
			:base("items", typeof(GetNodeItemsResponse))
		{
			this.NodeID = nodeID;
			this.To = to;
			// Rejects null and empty subscription IDs, unlike the SubscriptionId setter, which
			// accepts any value.
			if (subscriptionID == null) { throw new ArgumentNullException("subscriptionID"); }
			if (subscriptionID.Equals(string.Empty)) { throw new ArgumentException("subscriptionID"); }
			_subscriptionID = subscriptionID;
		}

		public GetNodeItemsRequest(JabberID to, string nodeID, string subscriptionID, int maxItems)
			: base("items", typeof(GetNodeItemsResponse))
		{
			this.NodeID = nodeID;
			this.To = to;
			if (subscriptionID == null) { throw new ArgumentNullException("subscriptionID"); }
			if (subscriptionID.Equals(string.Empty)) { throw new ArgumentException("subscriptionID"); }
			_subscriptionID = subscriptionID;
			_maxItems = maxItems;
		}

		public Collection<string> Items
		{
			get
			{
				// The Collection constructor wraps _items rather than copying it, so IDs added
				// through the returned collection are stored and later written by GetProperties.
				return new Collection<string>(_items);
			}
		}

		public int MaxItems
		{
			get
			{
				return _maxItems;
			}
			set
			{
				_maxItems = value;
			}
		}

		public string SubscriptionId
		{
			get
			{
				return _subscriptionID;
			}
			set
			{
				_subscriptionID = value;
			}
		}

		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties(properties);

			XmlElement x_items_node =
				this.GetCustomNode(properties);

			// Equals is called on the field itself, so SubscriptionId must not be null when the
			// packet is written.
			if (!_subscriptionID.Equals(string.Empty))
				x_items_node.SetAttribute("subid", _subscriptionID);

			if (_maxItems > 0)
				x_items_node.SetAttribute("maxitems", _maxItems.ToString());

			foreach (string s in _items)
			{
				XmlElement x_item_node =
					x_items_node.OwnerDocument.CreateElement("item", "http://jabber.org/protocol/pubsub");
				x_item_node.SetAttribute("id", s);
				x_items_node.AppendChild(x_item_node);
			}
		}

		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties(properties);

			XmlElement x_items =
				this.GetCustomNode(properties);

			if(x_items.HasAttribute("subid"))
				_subscriptionID = x_items.GetAttribute("subid");
			else
				_subscriptionID = string.Empty;

			// Int32.Parse throws on a non-numeric or out-of-range maxitems value.
			if(x_items.HasAttribute("maxitems"))
				_maxItems = Int32.Parse(x_items.GetAttribute("maxitems"));
			else
				_maxItems = -1;

			// Cleared first so that parsing replaces any earlier IDs instead of appending to them.
			_items.Clear();
			foreach(XmlNode x_node in x_items.ChildNodes)
			{
				if(x_node is XmlElement)
				{
					XmlElement x_element =
						(XmlElement)x_node;

					// Only elements named item in the pubsub namespace that have an id count. Name
					// is the qualified name, so a prefixed item element does not match.
					if (x_element.Name.Equals("item") && x_element.NamespaceURI.Equals("http://jabber.org/protocol/pubsub") &&
						x_element.HasAttribute("id"))
					{
						string itemId = x_element.GetAttribute("id");
						_items.Add(itemId);
					}
				}
			}
		}

	}
}
