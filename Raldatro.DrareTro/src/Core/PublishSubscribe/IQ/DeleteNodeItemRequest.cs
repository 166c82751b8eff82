/*
 * Builds or reads a pubsub retract set request that lists item ids to remove from a node.
 * GetProperties writes one item element for each id in _items under the custom node, and
 * SetProperties rebuilds _items from that node's child elements, so the list survives a trip
 * through XML.
 */
using System.Collections;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for DeleteNodeItem.
	/// </summary>
	public class DeleteNodeItemRequest : PubsubIQSetPacketWithNodeBase
	{
		/// <summary>
		/// Holds item id strings; every constructor creates it, so it is never null.
		/// </summary>
		private ArrayList _items;
		
		public DeleteNodeItemRequest() : base("retract", PublishSubscribeNamespaces.PubSub)
		{
			_items = new ArrayList();
		}
		
		public DeleteNodeItemRequest(string nodeID) : base("retract", PublishSubscribeNamespaces.PubSub)
		{
			_items = new ArrayList();
			NodeID = nodeID;
		}

		public DeleteNodeItemRequest(JabberID toJID, string nodeID) : base("retract", PublishSubscribeNamespaces.PubSub, toJID)
		{
			_items = new ArrayList();
			NodeID = nodeID;
		}
		
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);

			System.Xml.XmlElement n = GetCustomNode (properties);
			
			System.Xml.XmlElement e;
		
			//add the delete node subelement
			foreach(string item in _items)
			{
				// For example, ids a and b give two item elements, one with id a and one with id
				// b.
				e = n.OwnerDocument.CreateElement("item", PublishSubscribeNamespaces.PubSub);
				e.SetAttribute("id", item);
				n.AppendChild(e);
			}
		}
		
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);

			System.Xml.XmlNode n = GetCustomNode (properties);

			System.Xml.XmlElement e;

			// Clearing first keeps ids from an earlier parse out of the new list; child elements
			// without an id attribute are skipped.
			_items.Clear();

			foreach(System.Xml.XmlNode childNode in n.ChildNodes)
			{
				if (childNode.NodeType == System.Xml.XmlNodeType.Element)
				{
					e = (System.Xml.XmlElement)childNode;
					//look for the delete node sub element
					if (e.HasAttribute("id"))
						_items.Add(e.GetAttribute("id"));
				}
			}

		}
		
		/// <summary>
		/// List of items to delete.   Item objects are strings.
		/// </summary>
		public ArrayList ItemsToDelete
		{
			get 
			{
				return _items;
			}
		}
		
	}
}
