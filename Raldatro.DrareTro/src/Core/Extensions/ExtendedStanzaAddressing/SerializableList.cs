/*
 * A List of ISerializableItem values that maps to and from XML. SetProperties rebuilds the list
 * from the child elements whose name and namespace match ChildElementName and XmlNamespace, and
 * GetProperties has each item write itself into a given element. Clone makes a deep copy.
 */
using System.Xml;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	public class SerializableList<T> : List<T>, ISerializableItem
		where T : ISerializableItem, new()
	{
		private string _childElementName;
		private string _elementName;
		private string _XmlNamespace;

		public SerializableList() : base ()
		{

		}

		public SerializableList(IEnumerable<T> items) : base(items)
		{

		}

		public SerializableList (string xmlNamespace) : this()
		{
			this.XmlNamespace = xmlNamespace;
		}

		public SerializableList (IEnumerable<T> items, string xmlNamespace) : base(items)
		{
			this.XmlNamespace = xmlNamespace;
		}

		public SerializableList (string xmlNamespace, string elementName) : this(xmlNamespace)
		{
			this.ElementName = elementName;
		}

		public SerializableList (IEnumerable<T> items, string xmlNamespace, string elementName) : this(items, xmlNamespace)
		{
			this.ElementName = elementName;
		}

		public SerializableList (string xmlNamespace, string elementName, string childElementName) : this(xmlNamespace, elementName)
		{
			this.ChildElementName = childElementName;
		}

		public SerializableList (IEnumerable<T> items, string xmlNamespace, string elementName, string childElementName) : this(items, xmlNamespace, elementName)
		{
			this.ChildElementName = childElementName;
		}

		#region ISerializableItem Members

		public void GetProperties(XmlElement properties)
		{
			// Every item writes into the same element it is given, in list order.
			foreach (T t in this)
				t.GetProperties(properties);
		}

		public void SetProperties(XmlElement properties)
		{
			// Replaces the contents rather than adding to them; calling this twice does not give
			// duplicates.
			this.Clear();
			foreach (XmlNode n in properties.ChildNodes)
			{
				if (n is XmlElement)
				{
					XmlElement e = n as XmlElement;
	
					// Matches on both the qualified name and the namespace URI; any other child,
					// text or comment is skipped.
					if (e.Name == this.ChildElementName && e.NamespaceURI == this.XmlNamespace)
					{
						T t = new T();
						t.SetProperties(e);
						this.Add (t);
					}
				}
			}
		}

		public virtual object Clone()
		{
			// Builds the copy from the runtime type, so a derived class needs a public
			// parameterless constructor or this throws.
			SerializableList<T> copy = (SerializableList<T>)System.Activator.CreateInstance(this.GetType());
			copy.ChildElementName = this.ChildElementName;
			copy.ElementName = this.ElementName;
			copy.XmlNamespace = this.XmlNamespace;
			foreach (T t in this)
				copy.Add((T)t.Clone());
			return copy;
		}

		public string ChildElementName
		{
			get { return _childElementName; }
			set { _childElementName = value; }
		}

		public string ElementName
		{
			get { return _elementName; }
			set { _elementName = value; }
		}

		public string XmlNamespace
		{
			get { return _XmlNamespace; }
			set { _XmlNamespace = value; }
		}

		#endregion
	}
}
