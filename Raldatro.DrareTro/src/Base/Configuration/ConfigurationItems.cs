/*
 * Keeps ConfigurationItem objects in a Hashtable keyed by each item's Key, and saves them to and
 * loads them from XML. Adding an item whose key is already present replaces the stored item
 * instead of throwing. One overload rewrites the item's Key before storing it. GetProperties
 * writes the collection's own type and assembly as attributes, then one ConfigurationItem child
 * element per item. SetProperties empties the table, then rebuilds each item by loading the
 * assembly and type named on its child element before letting the item read its own node.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base.Configuration
{
    /// <summary>
    /// Collection of ConfigurationItem objects
    /// </summary>
    public class ConfigurationItems : Hashtable, IPersistable
    {
        #region Constructor(s)

        #endregion

        #region Method(s)
        /// <summary>
        /// Routed through AddUpdate, so a duplicate key replaces the old entry rather than throwing
        /// as Hashtable.Add would.
        /// </summary>
        public ConfigurationItem Add(ConfigurationItem item)
        {
            return AddUpdate(item);
        }
        public ConfigurationItem Add(ConfigurationItem item, string Key)
        {
            return AddUpdate(item, Key);
        }

        public ConfigurationItem AddUpdate(ConfigurationItem item)
        {
            if (this.Contains(item.Key))
            {
                this[item.Key] = item;
                return item;
            }
            else
            {
                // Because the first argument is the key and not a ConfigurationItem, this resolves
                // to Hashtable.Add(object, object), not to the overloads above.
                this.Add(item.Key, item);
                return item;
            }
        }

        public ConfigurationItem AddUpdate(ConfigurationItem item, string newKey)
        {
            // The Key is overwritten before the lookup, so the stored item always carries the key
            // it is filed under.
            item.Key = newKey;
            if (this.Contains(item.Key))
            {
                this[item.Key] = item;
                return item;
            }
            else
            {
                this.Add(item.Key, item);
                return item;
            }
        }

        public void GetProperties(XmlNode Properties)
        {
            // Properties must actually be an XmlElement, or this cast throws InvalidCastException.
            XmlElement me = (XmlElement)Properties;
            // SetProperties does not read these two attributes back; it reads type and assembly
            // from each child node instead.
            me.SetAttribute("type", this.GetType().FullName);
            me.SetAttribute("assembly", this.GetType().Assembly.FullName);
            foreach (ConfigurationItem item in this.Values)
            {
                XmlElement el
                    = Properties.OwnerDocument.CreateElement("ConfigurationItem");
                // The element is attached to the tree first, and the item then fills the attached
                // node.
                XmlNode node = Properties.AppendChild(el);
                item.GetProperties(node);
            }
        }

        public ConfigurationItem Item(string key)
        {
            // The Hashtable indexer returns null for a missing key, so an unknown key yields null
            // here rather than an exception.
            return ((ConfigurationItem)this[key]);
        }

        public void SetProperties(XmlNode Properties)
        {
            // Clearing first makes a load replace the current contents instead of merging into
            // them.
            this.Clear();
            foreach (XmlNode node in Properties.ChildNodes)
            {
                // Skips text, whitespace and comment nodes between the child elements.
                if (node.NodeType == XmlNodeType.Element)
                {
                    if (node.Name.Equals("ConfigurationItem"))
                    {
                        string assembly = XMLNodeUtilities.GetNodeText(node.Attributes["assembly"]);
                        string type = XMLNodeUtilities.GetNodeText(node.Attributes["type"]);
                        // A child whose assembly or type value is empty is skipped without error.
                        if (assembly.Length > 0 && type.Length > 0)
                        {
                            // Assembly.Load takes the stored assembly display name, and
                            // CreateInstance builds the type through its public parameterless
                            // constructor.
                            ConfigurationItem item = (ConfigurationItem)
                                Assembly.Load(assembly).CreateInstance(type);
                            item.SetProperties(node);
                            // The item is filed under the Key it read from XML, so a later child
                            // with the same key replaces an earlier one.
                            this.AddUpdate(item, item.Key);
                        }
                    }
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each access returns a new, empty XmlDocument.
        /// </summary>
        public XmlDocument XMLSkeleton
        {
            get
            {
                return new XmlDocument();
            }
        }
        #endregion
    }
}
