/*
 * Lock-guarded list of LegacyAffiliatedEntity that finds entries by JID and writes them as entity
 * elements in the pubsub namespace, rebuilding itself from such elements on read.
 */
using System;
using System.Collections;
using System.Xml;

using Raldatro.DrareTro.Base;
namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	public class LegacyAffiliatedEntityCollection : CollectionBase
	{
		public void	Add(LegacyAffiliatedEntity entity)
		{
			lock(List.SyncRoot)
			{
				List.Add(entity);
			}
		}

		/// <summary>
		/// Contains and Item compare in JabberIDCompareNoResource mode and stop at the first match,
		/// so with duplicate JIDs only the earliest entry is found.
		/// </summary>
		public bool Contains(JabberID jid)
		{
			lock(List.SyncRoot)
			{
				foreach (LegacyAffiliatedEntity entity in List)
				{
					if(entity.JID.Equals(jid,JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
					{
						return true;
					}
				}
			}

			return false;
		}


		public void GetProperties(XmlElement properties)
		{
			lock(List.SyncRoot)
			{
				foreach(LegacyAffiliatedEntity a in List)
				{
					XmlElement e=properties.OwnerDocument.CreateElement("entity", "http://jabber.org/protocol/pubsub");
					a.GetProperties(e);
					properties.AppendChild(e);
				}
			}
		}

		public LegacyAffiliatedEntity Item (JabberID jid)
		{
			lock(List.SyncRoot)
			{
				foreach (LegacyAffiliatedEntity entity in List)
				{
					if(entity.JID.Equals(jid,JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
					{
						return entity;
					}
				}
			}
			// null means no entry matched the JID.
			return null;
		}

		public  void	SetProperties(XmlElement properties)
		{
			// Previous entries are removed, so the collection mirrors only this element's direct
			// entity children.
			Clear();

			LegacyAffiliatedEntity entity;

			lock(List.SyncRoot)
			{
				foreach(XmlNode n in properties.ChildNodes)
				{
					if(n is XmlElement)
					{
						XmlElement e= (XmlElement) n;
						if(e.Name.Equals("entity") && e.NamespaceURI.Equals("http://jabber.org/protocol/pubsub"))
						{
							entity= new LegacyAffiliatedEntity();
							entity.SetProperties(e);
							List.Add(entity);
						}
					}
				}
			}
		}

	}
}
