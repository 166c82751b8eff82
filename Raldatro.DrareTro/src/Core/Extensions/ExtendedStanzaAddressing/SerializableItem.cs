namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	using System;
	using System.Xml;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// Defines what is serializable from a base SerilizableItem.
	/// </summary>
	public abstract class SerializableItem : ISerializableItem, ICloneable
	{
		/// <summary>
		/// The name of the element that will be contain this serializable item.
		/// </summary>
		private string _elementName;

		/// <summary>
		/// The xml namespace of the a subclassed SerializableItem.
		/// </summary>
		private string _xmlNamespace;

		/// <summary>
		/// Serialies this item down to XML.
		/// </summary>
		/// <param name="properties">The properties node to serialize this object into.</param>
		public abstract void GetProperties(XmlElement properties);

		/// <summary>
		/// Given a XmlElement a subclasses element, can get its data and needed properties.
		/// </summary>
		/// <param name="properties">The XMl to get the properties from.</param>
		/// <remarks>Properties are defined in XPath that do not use nodes to seach.</remarks>
		public abstract void SetProperties(XmlElement properties);

		/// <summary>
		/// DOes nothing.
		/// </summary>
		public SerializableItem()
		{
		}

		/// <summary>
		/// Constructor that sets the elements name.
		/// </summary>
		/// <param name="elementName">The name of the element.</param>
		/// <remarks>Since the subclass will be entirely responsible for serializing and deserializing, there is no default value for the element name.</remarks>
		public SerializableItem(string elementName) : this()
		{
			// Subclasses are wholly responsible for their own XML, so the element name has no
			// default and stays null unless supplied.
			this.ElementName = elementName;
		}

		/// <summary>
		/// Constructor that sets the elements name and the XML namespace.
		/// </summary>
		/// <param name="elementName">The local element name.</param>
		/// <param name="xmlNamespace">The XML namespace of the sub class.</param>
		public SerializableItem(string elementName, string xmlNamespace) : this(elementName)
		{
			// Chains through the element-name constructor, so both values are set before any
			// subclass constructor body runs.
			this.XmlNamespace = xmlNamespace;
		}

		/// <summary>
		/// Helper function to easily check strings before adding them as an attribute into a xml element.
		/// </summary>
		/// <param name="element">The element that will containt the attribute.</param>
		/// <param name="attributeName">The name of this attribute.</param>
		/// <param name="value">The value of said attribute.</param>
		protected void AddAttributeIfNotNullOrEmpty(XmlElement element, string attributeName, string value)
		{
			// Empty and null values are both skipped, so an attribute set to an empty string is
			// never written and reads back as the default.
			if (!string.IsNullOrEmpty(value))
			{
				element.SetAttribute(attributeName, value);
			} // if

		} // AddAttributeIfNotNullOrEmpty

		/// <summary>
		/// Clone method not implemented.
		/// </summary>
		/// <returns>Not applicable.</returns>
		/// <exception cref="NotImplementedException">Always.</exception>
		public virtual object Clone()
		{
			// Subclasses that are cloned must override this method; the base version always
			// throws.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Helper function for subclasses to easily take care of the appending of the main element to the properties.
		/// </summary>
		/// <param name="properties">The properties root element.</param>
		/// <param name="element">The element that contains this subclasses schema.</param>
		protected virtual void EndGetProperties(XmlElement properties, System.Xml.XmlElement element)
		{
			// The element is attached only at the end, so a subclass can fill in every attribute
			// before it appears in the tree.
			properties.AppendChild(element);

		} // EndGetProperties

		/// <summary>
		/// Helper function to easily get a attribute from the XmlElement passed in.
		/// </summary>
		/// <param name="properties">The element that contains this attribute.</param>
		/// <param name="attributeName">The attribute we need the value of.</param>
		/// <param name="defaultValue">The default value of the value is not present.</param>
		/// <returns>The value of the attribute or the default value if none.</returns>
		protected JabberID GetAttribute(System.Xml.XmlElement properties, string attributeName, JabberID defaultValue)
		{
			if (properties.HasAttribute(attributeName))
			{
				// Only the presence of the attribute is tested; an attribute that is present but
				// empty is still handed to JabberID.Parse.
				return JabberID.Parse(properties.GetAttribute(attributeName));
			}
			else
			{
				return defaultValue;
			} // if

		} // GetAttribute

		/// <summary>
		/// Helper function to easily get a attribute from the XmlElement passed in.
		/// </summary>
		/// <param name="properties">The element that contains this attribute.</param>
		/// <param name="attributeName">The attribute we need the value of.</param>
		/// <param name="defaultValue">The default value of the value is not present.</param>
		/// <returns>The value of the attribute or the default value if none.</returns>
		protected string GetAttribute(System.Xml.XmlElement properties, string attributeName, string defaultValue)
		{			
			if (properties.HasAttribute(attributeName))
			{
				// A present but empty attribute returns an empty string, not the default value.
				return properties.GetAttribute(attributeName);
			}
			else
			{
				return defaultValue;
			} // if

		} // GetAttribute

		/// <summary>
		/// Helper fucntion that creates the root element with the correct name of childs 
		/// serialized instances and the correct xml namespace.
		/// </summary>
		/// <param name="properties">This element is from there we can get the owning document, so we can create the child element.</param>
		/// <returns>A new element that is owned by the properties element document.</returns>
		protected virtual XmlElement StartGetProperties(XmlElement properties)
		{
			// The element is created in the same document as properties, so it can be appended
			// there without importing it first; it is not attached yet.
			return properties.OwnerDocument.CreateElement(this.ElementName, this.XmlNamespace);

		} // StartGetProperties

		/// <summary>
		/// Gets or sets the name of the elemetn that will be serialized into XML.
		/// </summary>
		public virtual string ElementName
		{
			get { return this._elementName; }
			set { this._elementName = value; }
		} // ElementName

		/// <summary>
		/// Gets or sets the XML namespace of the subclass.
		/// </summary>
		public virtual string XmlNamespace
		{
			get { return this._xmlNamespace; }
			set { this._xmlNamespace = value; }
		} // XmlNamespace
	} // SerializableItem
} // Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
