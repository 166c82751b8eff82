/*
 * Holds translation items keyed by their Id and moves them to and from XML: GetProperties passes
 * the same element to each item in turn, and SetProperties rebuilds the collection from matching
 * child elements.
 */
namespace Raldatro.DrareTro.Core.IQ.Translation
{
	using System.Collections;
	using System.Xml;

	public class TranslationItemCollection : System.Collections.ObjectModel.KeyedCollection<string, TranslationItem>
	{
		public void AddRange( System.Collections.Generic.IList<TranslationItem> items )
		{
			// KeyedCollection throws on a duplicate Id, so items added before the duplicate stay
			// in the collection.
			foreach (TranslationItem item in items) this.Add(item);
		}

		protected override string GetKeyForItem(TranslationItem item)
		{
			return item.Id;
		}

		public void GetProperties( XmlElement properties )
		{
			foreach( TranslationItem item in this )
			{
				item.GetProperties( properties );
			}
		}

		public void SetProperties(XmlElement properties)
		{
			this.Clear();
			XmlElement itemelement;
			TranslationItem item;
			foreach (XmlNode node in properties.ChildNodes)
			{
				if ( node is XmlElement )
				{
					itemelement = node as XmlElement;
					// Name includes any prefix, so only unprefixed item elements in this namespace
					// are read; other nodes are skipped.
					if (itemelement.Name == "item" && itemelement.NamespaceURI == "http://raldatro/protocol/translateitems")
					{
						item = new TranslationItem();
						item.SetProperties(itemelement);
						this.Add(item);
					}
				}
			}
		}
	}
}
