using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Xml;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// A colleciton of <see cref="LanguageExtensionTranslationItem"/> objects.
	/// </summary>
	public class LanguageExtensionTranslationItemCollection : Collection<LanguageExtensionTranslationItem>, ICloneable
	{
		/// <summary>
		/// Items are added one at a time in list order. A null list throws when the loop starts.
		/// </summary>
		public void AddRange(IList<LanguageExtensionTranslationItem> items)
		{
			foreach (LanguageExtensionTranslationItem item in items)
			{
				Add(item);
			}
		}

		/// <summary>
		/// Clones the current contents of the colleciton and returns it within a new
		/// collection.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Deep copy: each item is cloned. If Clone returns another type, the as cast yields
			// null and that null is added.
			LanguageExtensionTranslationItemCollection newCollection = new LanguageExtensionTranslationItemCollection();
			foreach (LanguageExtensionTranslationItem item in this)
			{
				LanguageExtensionTranslationItem temp = item.Clone() as LanguageExtensionTranslationItem;
				newCollection.Add(temp);
			}

			return newCollection;
		}


		/// <summary>
		/// Sets a <see cref="XmlElement"/> object with the current values
		/// within the colleciton.
		/// </summary>
		/// <param name="properties"></param>
		public void GetProperties(XmlElement properties)
		{
			// Each item writes into the same element, in collection order.
			foreach (LanguageExtensionTranslationItem item in this)
			{
				item.GetProperties(properties);
			}
		}

		/// <summary>
		/// Sets the collection data based on the supplied <see cref="XmlElement"/>.
		/// </summary>
		/// <param name="properties">Source <see cref="XmlElement"/> to build the collection with.</param>
		public void SetProperties(XmlElement properties)
		{
			// Replaces the current contents. Only direct translation children in the langtrans
			// namespace are read, and other nodes are skipped.
			Clear();
			foreach (XmlNode node in properties.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement translationElement = node as XmlElement;
					if ((translationElement.Name == "translation") && (translationElement.NamespaceURI == "http://jabber.org/protocol/langtrans"))
					{
						LanguageExtensionTranslationItem item = new LanguageExtensionTranslationItem();

						item.SetProperties(translationElement);
						Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Returns true if one or more of the items in the collection has been 
		/// flagged as a translation request item (by virture of the fact that
		/// it has a NULL or empty string <see cref="LanguageExtensionTranslationItem.DerivedFrom"/> property.
		/// </summary>
		public bool TranslationRequested
		{
			get
			{
				foreach (LanguageExtensionTranslationItem item in this)
				{
					// An empty collection gives false.
					if (string.IsNullOrEmpty(item.DerivedFrom))
						return true;
				}
				return false;
			}
		}

	}
}
