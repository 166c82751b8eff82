/*
 * Hashtable of discovery identities keyed by category, type and name joined with commas, so each
 * triple can appear only once. Identities move to and from XML through the identity elements under
 * a query child: GetProperties replaces the identity elements there, SetProperties rebuilds the
 * table from them, and Clone uses that round trip to yield new identity objects.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>
	/// Summary description for DiscoveryInfoIdentities.
	/// </summary>
	public class DiscoveryInfoIdentities : Hashtable
	{
		public void Add(DiscoveryInfoIdentity item)
		{
			base.Add(CreateKey(item), item);
		}

		public DiscoveryInfoIdentity Add(string category, string type, string name)
		{
			DiscoveryInfoIdentity item = new DiscoveryInfoIdentity(category,type, name);
			this.Add(item);
			return item;
		}

		public void AddRange(DiscoveryInfoIdentities identities)
		{
			foreach(DiscoveryInfoIdentity ident in identities.Values)
			{
				this.Add(ident);
			}
		}

		public DiscoveryInfoIdentities Clone()
		{
			DiscoveryInfoIdentities identities = new DiscoveryInfoIdentities();
			XmlDocument doc = new XmlDocument();
			XmlNode root = doc.CreateElement("root");
			doc.AppendChild(root);
			XmlNode query = doc.CreateElement("query");
			root.AppendChild(query);
			this.GetProperties(root);
			identities.SetProperties(root);
			return identities;
		}

		public bool Contains(DiscoveryInfoIdentity item)
		{
			return base.Contains(this.CreateKey(item));
		}

		public bool Contains(string category, string type)
		{
            // Linear scan that ignores the name, unlike the keyed Contains overloads, and compares
            // ordinally.
            foreach (DiscoveryInfoIdentity i in Values)
            {
                if (i.Category.Equals(category, StringComparison.Ordinal) &&
                    i.Type.Equals(type, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
		}

		public bool Contains(string category, string type, string name)
		{
			return base.Contains(this.CreateKey(category, type, name));
		}

		private string CreateKey(DiscoveryInfoIdentity item)
		{
			return this.CreateKey(item.Category, item.Type, item.Name);
		}

		private string CreateKey(string category, string type, string name)
		{
			// For example category client, type pc and name Desk give the key client,pc,Desk;
			// Hashtable.Add throws on a second item with the same key.
			return string.Format("{0},{1},{2}", category, type, name);
		}

		public DiscoveryInfoIdentities Filter(string category)
		{
			DiscoveryInfoIdentities newColl = new DiscoveryInfoIdentities();
			foreach(DiscoveryInfoIdentity item in this.Values)
			{
				if(item.Category == category)
				{
					newColl.Add(item);
				}
			}
			return(newColl);
		}

		public DiscoveryInfoIdentities Filter(string category, string type)
		{
			DiscoveryInfoIdentities newColl = new DiscoveryInfoIdentities();
			foreach(DiscoveryInfoIdentity item in this.Values)
			{
				if(item.Category == category && item.Type == type)
				{
					newColl.Add(item);
				}
			}
			return(newColl);
		}

		public DiscoveryInfoIdentity GetFirstIdentity()
		{
			if(this.Count == 0)
			{
				throw new InvalidOperationException("No items in collection");
			}
			// Hashtable order is not defined, so the first identity is whichever the enumerator
			// yields first, not necessarily the first added.
			IEnumerator e = Values.GetEnumerator();
			while(e.MoveNext())
				return (DiscoveryInfoIdentity)e.Current;
			return null;
		}

		public void GetProperties(XmlNode properties)
		{
			// Existing identity nodes are gathered first and removed afterwards, since
			// GetElementsByTagName returns a live list that removal would change during the loop.
			ArrayList toRemove = new ArrayList();
			foreach(XmlNode existingNode in properties["query"].GetElementsByTagName("identity"))
			{
				toRemove.Add(existingNode);
			}
			foreach(XmlNode rmNode in toRemove)
			{
				properties["query"].RemoveChild(rmNode);
			}
			foreach(string key in this.Keys)
			{
				((DiscoveryInfoIdentity)this[key]).GetProperties(properties);
			}
		}

		public void Remove(DiscoveryInfoIdentity item)
		{
			base.Remove(CreateKey(item));
		}

		public void SetProperties(XmlNode Properties)
		{
			// Clears first, then adds each identity element child of query; other element names
			// and non-element nodes are skipped, and a repeated triple makes Add throw.
			this.Clear();
			foreach(XmlNode node in Properties["query"].ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Element)
				{
					if(node.Name.Equals("identity"))
					{
						DiscoveryInfoIdentity identity = new DiscoveryInfoIdentity();
						identity.SetProperties(node);
						this.Add(identity);
					}
				}
			}
		}

	}
}
