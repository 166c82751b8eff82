/*
 * Stores component domain config objects keyed by their Element name, over the Hashtable behind
 * DictionaryBase; adding and removing an object both use that key.
 */
using System;
using System.Collections;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class ComponentDomainConfigDictionary : DictionaryBase
	{
		public void Add(ComponentDomainConfigBase configObject) 
		{
			// A second object whose Element is already present throws rather than replacing the
			// entry; the indexer setter replaces instead.
			Dictionary.Add(configObject.Element, configObject);
		}

		public ComponentDomainConfigBase this[string elementName] 
		{
			get 
			{
				if (elementName == null)
					throw new ArgumentNullException("elementName");
				// An unknown name yields null, not an exception.
				return (ComponentDomainConfigBase) Dictionary[elementName];
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (elementName == null)
					throw new ArgumentNullException("elementName");
				Dictionary[elementName] = value;
			}
		}

		public void Remove(ComponentDomainConfigBase item) 
		{
			Dictionary.Remove(item.Element);
		}

		public void Remove(string elementName) 
		{
			// Removing an absent name does nothing.
			Dictionary.Remove(elementName);
		}

		public bool Contains(string elementName) 
		{
			return Dictionary.Contains(elementName);
		}

		public ICollection Values 
		{
			get 
			{
				return Dictionary.Values;
			}
		}

		public ICollection Keys 
		{
			get 
			{
				return Dictionary.Keys;
			}
		}
	}
}
