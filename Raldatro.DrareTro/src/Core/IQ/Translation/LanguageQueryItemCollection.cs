using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;

namespace Raldatro.DrareTro.Core.IQ.Translation
{
    /// <summary>
    /// Provides the collection container type for LanguageQueryItem objects.  Also exposes
    /// methods that return filtered data sets of LanguageQueryItem objects given criteria.
    /// </summary>
    /// <see cref="LanguageQueryItem"/>
    public class LanguageQueryItemCollection : Collection<LanguageQueryItem>
    {
        #region Public Instance Methods
        /// <summary>
        /// Returns true if this LanguageQueryItem
        /// collection contains items that are
        /// performed by computer engines (machines)
        /// </summary>
        /// <returns>true if this LanguageQueryItemCollection 
        /// contains computer engine (machine) type LanguageQueryItems</returns>
        public bool ContainsComputerEngines()
        {
            // A single non-human item is enough to return true. An empty collection returns false.
            foreach (LanguageQueryItem itm in this)
            {
                if (itm.IsHuman() == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if this LanguageQueryItem collection contains
        /// items that are performed by human engines
        /// </summary>
        /// <returns>true if this LanguageQueryItemCollection contains
        /// human engine type LanguageQueryItems</returns>
        public bool ContainsHumanEngines()
        {
            foreach (LanguageQueryItem lItem in this)
            {
                if (lItem.IsHuman() == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a ReadOnlyCollection of LanguageQueryItems that provide the
        /// specified source language and destination language.
        /// </summary>
        /// <param name="sourceLanguage">The source language to look for in the translation items</param>
        /// <param name="destinationLanguage">The destination language to look for in the
        /// translation items within the LanguageQueryItemCollection</param>
        /// <returns>A ReadOnlyCollection of LanguageQueryItems that specify the specified
        /// source langauge and destination language providing translation from the
        /// sourceLanguage to the destinationLanguage.</returns>
        public ReadOnlyCollection<LanguageQueryItem> GetItemsByLangPair(
            string sourceLanguage,
            string destinationLanguage)
        {
            List<LanguageQueryItem> returnValues = new List<LanguageQueryItem>();
            // Language codes are matched ordinally, ignoring case, and both source and destination
            // must match. Empty input gives an empty read-only result rather than null, and the
            // result is a snapshot that does not track later changes.
            foreach (LanguageQueryItem lItem in this)
            {
                if (lItem.SourceLanguage.Equals(sourceLanguage, StringComparison.OrdinalIgnoreCase) &&
                   lItem.DestinationLanguage.Equals(destinationLanguage, StringComparison.OrdinalIgnoreCase))
                {
                    returnValues.Add(lItem);
                }
            }

            return returnValues.AsReadOnly();
        }
        /// <summary>
        /// Gets the XML elements for the items in this LanguageQueryCollection.
        /// </summary>
        /// <param name="properties">The parent element to append the LanguageQueryItems to.</param>
        public void GetProperties(XmlElement properties)
        {
            foreach (LanguageQueryItem item in this)
            {
                // Each item appends its own XML under properties, in collection order.
                item.GetProperties(properties);
            }
        }

        /// <summary>
        /// Sets the items within this collection from the XmlElement specified.  Clears the contents
        /// if the Collection before attempting to add the items found.
        /// </summary>
        /// <param name="properties">An XmlElement that contains the items that specify the
        /// <seealso cref="LanguageQueryItem"/>s to add to this collection.</param>
        public void SetProperties(XmlElement properties)
        {
            // The collection is cleared first, so a load replaces rather than merges. Only item
            // elements in the langtrans#items namespace are kept, and everything else is skipped
            // silently.
            Clear();
            foreach (XmlNode n in properties.ChildNodes)
            {
                if ((n is XmlElement))
                {
                    XmlElement xel = (n as XmlElement);
                    if (xel.Name == "item" && xel.NamespaceURI == "http://jabber.org/protocol/langtrans#items")
                    {
                        LanguageQueryItem lItem = new LanguageQueryItem();
                        lItem.SetProperties(xel);
                        this.Add(lItem);
                    }
                }
            }
        }

        #endregion
    }
}
