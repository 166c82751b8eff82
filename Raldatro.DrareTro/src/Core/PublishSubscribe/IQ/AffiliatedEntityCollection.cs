/*
 * Holds affiliated entities in a CollectionBase list, finds them by JID ignoring the resource, and
 * converts the whole list to and from entity child elements. The members shown lock List.SyncRoot
 * while they read or change the list.
 */
using System;
using System.Collections;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ {
	public class AffiliatedEntityCollection : CollectionBase {
		public void Add(AffiliatedEntity entity) {
			lock (this.List.SyncRoot) {
				this.List.Add(entity);
			}
		}

		/// <summary>
		/// Uses JabberIDCompareNoResource, so a JID that differs only in its resource still counts
		/// as contained.
		/// </summary>
		public bool Contains(JabberID jid) {
			bool returnValue = false;

			lock (this.List.SyncRoot) {
				foreach (AffiliatedEntity entity in this.List) {
					if (entity.JID.Equals(jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource)) {
						returnValue = true;
						break;
					}
				}
			}

			return returnValue;
		}

		public void GetProperties(XmlElement properties) {
			XmlElement element;

			lock (this.List.SyncRoot) {
				// Appends one entity element per entry, in list order, letting each entity fill
				// its own element.
				foreach (AffiliatedEntity entity in this.List) {
					element = properties.OwnerDocument.CreateElement("entity", PublishSubscribeCommon.ProtocolNamespace);
					entity.GetProperties(element);
					properties.AppendChild(element);
				}
			}
		}

		/// <summary>
		/// Returns the first match in list order, or null when nothing matches.
		/// </summary>
		public AffiliatedEntity Item(JabberID jid) {
			AffiliatedEntity returnVal = null;

			lock (this.List.SyncRoot) {
				foreach (AffiliatedEntity entity in this.List) {
					if (entity.JID.Equals(jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource)) {
						returnVal = entity;
						break;
					}
				}
			}

			return returnVal;
		}

		public void SetProperties(XmlElement properties) {
			// Clears first so the result holds only the entities in properties. This Clear call
			// runs before the lock is taken.
			this.Clear();

			XmlElement element;
			AffiliatedEntity entity;

			lock (this.List.SyncRoot) {
				foreach (XmlNode node in properties.ChildNodes) {
					if (node is XmlElement) {
						element = (XmlElement)node;
						// Only entity elements in the publish-subscribe namespace become entries;
						// any other children are ignored.
						if (element.Name.Equals("entity") && element.NamespaceURI.Equals(PublishSubscribeCommon.ProtocolNamespace)) {
							entity = new AffiliatedEntity();
							entity.SetProperties(element);
							this.List.Add(entity);
						}
					}
				}
			}
		}
	}
}
