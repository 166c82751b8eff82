/*
 * Lock-guarded list of SubscribedEntity that writes each entry as a subscription child element in
 * a caller-given namespace and rebuilds itself from such children.
 */
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public class SubscribedEntityCollection : CollectionBase
	{
		public void Add(SubscribedEntity entity)
		{
			lock(List.SyncRoot)
			{
				List.Add(entity);
			}
		}

		public void GetProperties(XmlElement properties, string namespaceUri)
		{
			lock(List.SyncRoot)
			{
				foreach(SubscribedEntity s in List)
				{
					XmlElement e=properties.OwnerDocument.CreateElement("subscription",namespaceUri);
					s.GetProperties(e);
					properties.AppendChild(e);
				}
			}
		}
		public void SetProperties(XmlElement properties, string namespaceUri)
		{
			// Existing entries are dropped before reading, so the result holds only this element's
			// subscriptions.
			Clear();

			SubscribedEntity subscription;

			lock(List.SyncRoot)
			{
				foreach(XmlNode n in properties.ChildNodes)
				{
					if(n is XmlElement)
					{
						XmlElement e= (XmlElement) n;
						// Only direct children are read; Name is the qualified name, so a prefixed
						// element does not match.
						if(e.Name.Equals("subscription") && e.NamespaceURI.Equals(namespaceUri))
						{
							subscription= new SubscribedEntity();
							subscription.SetProperties(e);
							List.Add(subscription);
						}
					}
				}
			}
		}
	}
}
