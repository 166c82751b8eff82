/*
 * List of discovery items whose adding, removing and searching lock the list's SyncRoot.
 * GetProperties appends one item element in the disco#items namespace per entry to the given node,
 * and SetProperties clears the list and rebuilds it from that node's item children.
 */
using System;
using System.Collections;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>
	/// Summary description for DiscoveryItems.
	/// </summary>
	public class DiscoveryItems : CollectionBase
	{
		public void Add(DiscoveryItem item)
		{
			lock(this.List.SyncRoot)
			{
				this.List.Add(item);
			}
		}

		public void Add(DiscoveryItems items)
		{
			// Locks the source list and then this one so neither changes while items are copied.
			lock(items.List.SyncRoot)
			{
				lock(this.List.SyncRoot)
				{
					foreach(DiscoveryItem item in items)
					{
						this.List.Add(item);
					}
				}
			}
		}

		public DiscoveryItem Add(string JID)
		{
			DiscoveryItem item = new DiscoveryItem(new JabberID(JID));
			lock(this.List.SyncRoot)
			{
				this.List.Add(item);
			}
			return item;
		}

		public DiscoveryItem Add(JabberID JID, string name)
		{
			DiscoveryItem item = new DiscoveryItem(JID, name);
			lock(this.List.SyncRoot)
			{
				this.List.Add(item);
			}
			return item;
		}

		public DiscoveryItem Add(string JID, string name)
		{
			DiscoveryItem item = new DiscoveryItem(new JabberID(JID), name);
			lock(this.List.SyncRoot)
			{
				this.List.Add(item);
			}
			return item;
		}

		public DiscoveryItem Add(string JID, string name, string node)
		{
			DiscoveryItem item = new DiscoveryItem(new JabberID(JID), name, node);
			lock(this.List.SyncRoot)
			{
				this.List.Add(item);
			}
			return item;
		}

		public bool Contains(DiscoveryItem item)
		{
			lock(this.List.SyncRoot)
			{
				return(this.List.Contains(item));
			}
		}

		public bool Contains(JabberID jid, string node)
		{
			// Both arguments are checked before locking; matching needs an equal JID and an equal
			// node, so an item with the same JID but another node is not found.
			JabberID.AssertNotEmpty(jid);
			
			if(node == null)
				throw new ArgumentNullException("node");

			lock(this.List.SyncRoot)
			{
				foreach(DiscoveryItem item in this)
				{
					if(item.JID.Equals(jid) && item.Node.Equals(node))
						return true;
				}
			}
			
			return false;
		}

		public void GetProperties(XmlNode properties)
		{
			foreach(DiscoveryItem item in this.List)
			{
				// Existing children of properties are left untouched, so each call appends a
				// further set of item elements.
				XmlNode itemNode = properties.OwnerDocument.CreateElement("item", "http://jabber.org/protocol/disco#items");
				item.GetProperties(itemNode);
				properties.AppendChild(itemNode);
			}
		}

		public void Remove(DiscoveryItem item)
		{
			lock(this.List.SyncRoot)
			{
				this.List.Remove(item);
			}
		}

		public void SetProperties(XmlNode properties)
		{
			this.Clear();
			foreach(XmlNode node in properties.ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Element)
				{
					// Only direct children named item are read; they are taken from properties
					// itself, not from a query child as in the identity collection.
					if(node.Name.Equals("item"))
					{
						DiscoveryItem item = null;
						item = new DiscoveryItem();
						item.SetProperties(node);
						this.Add(item);
					}
				}
			}
		}
	}
}
