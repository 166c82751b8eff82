using System;
using System.Xml;
using System.Collections.Generic;

using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing;


namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	/// <summary>
	/// SerializableDictionaryBase provides the base Dictionary collection used by StanzaCollection.
	/// </summary>
	/// <typeparam name="K">The Key used for this dictionary.</typeparam>
	/// <typeparam name="T">The T object to be derived from ISerializableItem.</typeparam>
	public abstract class SerializableDictionaryBase<K, T> :	Dictionary<K, T>, 
																ISerializableItem, 
																ICloneable
	where T: ISerializableItem, new()
	{
		private String _childElementName;
		private String _elementName;
		private String _XmlNamespace;

		/// <summary>
		/// Used internally to lock the collection during threaded operations.
		/// </summary>
		protected Object SyncLock;

		/// <summary>
		/// Constructor for the dictionary base.
		/// </summary>
		public SerializableDictionaryBase(): base()
		{
			// The lock object exists before any constructor adds items, so the AddRange call in
			// the items constructors can rely on it.
			SyncLock = new Object();
		}

		/// <summary>
		/// Constructor for the dictionary base with a collection of items to add.
		/// </summary>
		/// <param name="items">A collection of items to add to the collection object.</param>
		public SerializableDictionaryBase(IEnumerable<T> items): this()
		{
			this.AddRange(items);
		}

		/// <summary>
		/// Constructor based on a namespace.
		/// </summary>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		public SerializableDictionaryBase(String xmlNamespace): this()
		{
			// The namespace is compared with each child's NamespaceURI in SetProperties, so a null
			// or differing namespace means no child is ever loaded.
			XmlNamespace = xmlNamespace;
		}

		/// <summary>
		/// Constructor based on a namespace and a collection of items.
		/// </summary>
		/// <param name="items">A collection of items to add to the collection object.</param>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		public SerializableDictionaryBase(IEnumerable<T> items, String xmlNamespace): this(items)
		{
			XmlNamespace = xmlNamespace;
		}

		/// <summary>
		/// Constructor base on a namespace and parent element name.<br></br>
		/// 
		/// The parent element is not included in the final XML and is only used to
		/// construct the object.
		/// </summary>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		/// <param name="elementName">The name used for parent element of the 
		/// individual child elements.</param>
		public SerializableDictionaryBase(String xmlNamespace, String elementName): this(xmlNamespace)
		{
			ElementName = elementName;
		}

		/// <summary>
		/// Constructor base on a namespace, parent and child element name, and a
		/// collection of items.
		/// 
		/// The parent element is not included in the final XML and is only used to
		/// construct the object.
		/// </summary>
		/// <param name="items">A collection of items to add to the collection object.</param>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		/// <param name="elementName">The name used for parent element of the individual child
		/// elements.</param>
		public SerializableDictionaryBase(IEnumerable<T> items, String xmlNamespace, String elementName): this (items, xmlNamespace)
		{
			ElementName = elementName;
		}

		/// <summary>
		/// Constructor base on a namespace and parent and child element name.<br></br>
		/// 
		/// Both the parent and child element are included in the final XML and are used 
		/// to construct the object.
		/// </summary>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		/// <param name="elementName">The name used for parent element of the 
		/// individual child elements.</param>
		/// <param name="childElementName">The name of the individual child element.</param>
		public SerializableDictionaryBase(String xmlNamespace, String elementName, String childElementName): 
			this(xmlNamespace, elementName)
		{
			ChildElementName = childElementName;
		}

		/// <summary>
		/// Constructor base on a namespace, parent and child element name, and a 
		/// collection of items.<br></br>
		/// 
		/// Both the parent and child element are included in the final XML and are used 
		/// to construct the object.
		/// </summary>
		/// <param name="items">A collection of items to add to the collection object.</param>
		/// <param name="xmlNamespace">The XML namespace to use for this collection.</param>
		/// <param name="elementName">The name used for parent element of the individual child
		/// elements.</param>
		/// <param name="childElementName">The name of the individual child element.</param>
		public SerializableDictionaryBase(IEnumerable<T> items, String xmlNamespace, String elementName, String childElementName):
			this (items, xmlNamespace, elementName)
		{
			ChildElementName = childElementName;
		}

		/// <summary>
		/// Used for getting object to serialize into XML.<br></br><br></br>
		/// 
		/// Adds each child item to the parent object under the children bag.
		/// </summary>
		/// <param name="properties">The parent object to save the properties to.</param>
		public void GetProperties(XmlElement properties)
		{
			// Each value writes itself straight into the given element; no wrapper element is
			// created here, so the caller supplies the parent.
			lock(SyncLock)
			{
				foreach(T t in this.Values)
				{
					// Items are written in dictionary enumeration order, which is not guaranteed
					// to match insertion order.
					t.GetProperties(properties);
				}
			}
		}

		/// <summary>
		/// Used for setting the properties from the XML.<br></br><br></br>
		/// 
		/// Adds each child object it finds into the collection.
		/// </summary>
		/// <param name="properties">The XML node to construct the collection from.</param>
		public void SetProperties(XmlElement properties)
		{
			// SetProperties replaces the whole contents: the collection is cleared first, so a
			// failure partway leaves only the items read so far.
			lock(SyncLock)
			{  
				// Clear the collection.
				this.Clear();

				XmlElement element;
				T item;
			
				// Only direct children are examined; a match needs both the child element name and
				// the namespace, and anything else is skipped silently.
				foreach(XmlNode n in properties.ChildNodes)
				{
					if(n is XmlElement)
					{
						element = n as XmlElement;
						if( element.Name == this.ChildElementName && 
							element.NamespaceURI == this.XmlNamespace)
						{
							// The key comes from the item after it has read its XML, so CreateKey
							// may depend on parsed values.
							item = new T();
							item.SetProperties(element);
                
							// Add to dictionary.
							base.Add(CreateKey(item), item);
						}
					}
				}
			}
		}

		/// <summary>
		/// Abstract create key for the item that all implementing classes must define.
		/// </summary>
		/// <param name="item">The item to derive key from.</param>
		protected abstract K CreateKey(T item);

		/// <summary>
		/// Add an item to the collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <returns>Returns key for the added item.</returns>
		public virtual K Add(T item)
		{
			// The key is computed outside the lock, so CreateKey must not depend on the
			// collection's contents.
			K key = CreateKey(item);
			lock(SyncLock)
			{
				if(base.ContainsKey(key))
					throw new ArgumentException("Key already exists.");

				base.Add(key, item);
			}
			return key;
		}

		/// <summary>
		/// Used for adding a range of items to the collection.
		/// </summary>
		/// <param name="items">The items to add.</param>
		public virtual void AddRange(IEnumerable<T> items)
		{
			// Items are staged in a separate dictionary so that a duplicate key throws before
			// anything is added, keeping AddRange all-or-nothing.
			Dictionary<K, T> dicToAdd = new Dictionary<K,T>();
			K key;
			lock(SyncLock)
			{
				foreach(T i in items)
				{
					key = CreateKey(i);
					//check if the key already exists in the dictionary that holds contents
					if(base.ContainsKey(key))
						throw new ArgumentException("Key already exists.");
					dicToAdd.Add(key, i);
				}

				//add dictionary contents to the base dictionary
				foreach(KeyValuePair<K,T> kvp in dicToAdd)
				{
					base.Add(kvp.Key,kvp.Value);
				}
			}
		}

		/// <summary>
		/// Used for retrieving a copy of an item from the collection.
		/// </summary>
		/// <param name="match">Get the item to search for.</param>
		/// <returns>Returns the item found.</returns>
		public List<T> FindAll(Predicate<T> match)
		{
			// A null predicate is reported as NullReferenceException rather than
			// ArgumentNullException; callers catching the latter will not see it.
			if(match == null)
				throw new NullReferenceException("match cannot be null");

			// The returned list holds the same item references, not copies, and changing it does
			// not change the dictionary.
			List<T> items = new List<T>();
			
			lock(SyncLock)
			{
				foreach(KeyValuePair<K,T> item in this)
				{
					if(match(item.Value))
						items.Add(item.Value);
				}
			}

			return items;
		}

		/// <summary>
		/// Method to remove all objects meeting a certain criteria in the dictionary collection
		/// </summary>
		public int RemoveAll(Predicate<T> match)
		{
			if(match == null)
				throw new NullReferenceException("match cannot be null");

			// Keys are collected first because removing entries while enumerating a Dictionary
			// throws InvalidOperationException.
			List<K> itemKeys = new List<K>();
			int count = 0;

			lock(SyncLock)
			{
				//get all the keys that we need to remove
				foreach(KeyValuePair<K,T> item in this)
				{
					if(match(item.Value))
						itemKeys.Add(item.Key);
				}

				//remove the stanzas in our dictionary collection that matches the given criteria
				foreach(K key in itemKeys)
				{
					// The count reflects only removals that succeeded; an empty dictionary or no
					// match returns 0.
					if(this.Remove(key))
						count++;
				}
			}
			return count;		
		}

		/// <summary>
		/// Used for returning a copy of the object.
		/// </summary>
		/// <returns>Returns a copy of the object.</returns>
		public virtual Object Clone()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Gets or sets the namespace to use for the XML representation.
		/// </summary>
		public String XmlNamespace
		{
			get{return _XmlNamespace;}
			set{_XmlNamespace = value;}
		}

		/// <summary>
		/// Gets or sets the element name to use for the parent XML element.
		/// </summary>
		public String ElementName
		{
			get{return _elementName;}
			set{_elementName = value;}
		}

		/// <summary>
		/// Gets or sets the element name to use for the individual child XML elements.
		/// </summary>
		public string ChildElementName
		{
			get
			{
				return _childElementName;
			}
			set
			{
				_childElementName = value;
			}
		}
	}
}
