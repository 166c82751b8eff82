/*
 * Holds one keyed configuration entry: a key, a string value, an XML element payload and a nested
 * ConfigurationItems collection, and converts it to and from an XML element. GetProperties writes
 * type, assembly, key and value attributes onto the given element, imports the payload and nests
 * the child collection under a ConfigurationItems element. SetProperties reads them back, creating
 * the child collection's class by reflection from its assembly and type attributes. Protected
 * before and after events let subclasses act on either side of both conversions.
 */
using System;
using System.Reflection;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base.Configuration {
  public class ConfigurationItem : IPersistable {
    #region Methods

    #region Public Methods

    /// <summary>
    /// Properties must be an XmlElement, or the cast below throws InvalidCastException; the before
    /// event has already run by then.
    /// </summary>
    public void GetProperties(XmlNode Properties) {
      if( OnBeforeGetProperties != null ) {
        OnBeforeGetProperties( Properties );
      }

      XmlElement propertyNode = ( XmlElement )Properties;
      propertyNode.SetAttribute( "type", GetType().FullName );
      propertyNode.SetAttribute( "assembly", GetType().Assembly.FullName );

      propertyNode.SetAttribute( "key", _key );
      propertyNode.SetAttribute( "value", _stringValue );
      
      if( _value != null ) {
        // The payload belongs to another document (the private one made in the constructor), and
        // AppendChild rejects nodes from a different document, so a deep copy is imported first.
        propertyNode.AppendChild( propertyNode.OwnerDocument.ImportNode( _value, true ) );
      }

      // An empty collection writes no ConfigurationItems element, so on reading back the item
      // keeps its default empty collection.
      if( _items.Count > 0 ) {
        XmlElement itemsNode = propertyNode.OwnerDocument.CreateElement( "ConfigurationItems" );
        propertyNode.AppendChild( itemsNode );
        // SetProperties later reads assembly and type attributes from this element to recreate the
        // collection class.
        _items.GetProperties( itemsNode );
      }

      if( OnAfterGetProperties != null ) {
        OnAfterGetProperties( Properties );
      }
    }

    public void SetProperties(XmlNode Properties) {
      if( OnBeforeSetProperties != null ) {
        OnBeforeSetProperties( Properties );
      }

      this._key = XMLNodeUtilities.GetNodeText(Properties.Attributes["key"]);
      this._stringValue = XMLNodeUtilities.GetNodeText(Properties.Attributes["value"]);

      // Only element children count; text and comments are ignored. Every element not named
      // ConfigurationItems becomes the payload, so with several such children the last one wins.
      foreach(XmlNode Child in Properties.ChildNodes){
        if(Child.NodeType == XmlNodeType.Element){
          if( Child.Name.Equals( "ConfigurationItems" ) ) {
            string assemblyType = XMLNodeUtilities.GetNodeText(Child.Attributes["assembly"]);
            string className = XMLNodeUtilities.GetNodeText(Child.Attributes["type"]);
            // If either attribute is empty the element is skipped and the current collection is
            // kept.
            if(assemblyType.Length > 0 && className.Length > 0){
              // Loads the assembly by its full name and creates the named class; the cast throws
              // if that class is not a ConfigurationItems.
              ConfigurationItems item = (ConfigurationItems)Assembly.Load(assemblyType).CreateInstance(className);
              item.SetProperties(Child);
              this._items = item;
            }
          }
          else {
            // The element is kept as a reference and stays in the source document rather than
            // being copied.
            this._value = ( XmlElement )Child;
          }
        }//if
      }//foreach

      if( OnAfterSetProperties != null ) {
        OnAfterSetProperties( Properties );
      }
    }

    #endregion

    #endregion

    #region Constructors

    /// <summary>
    /// The default payload is an empty "data" element in a private document, so GetProperties
    /// always emits at least that element for items made this way.
    /// </summary>
    public ConfigurationItem() {
      this._key = string.Empty;
      this._stringValue = string.Empty;
      this._items = new ConfigurationItems();
      this._documentOwner = new XmlDocument();
      this._value = this._documentOwner.CreateElement("data");
    }//constructor

    public ConfigurationItem(string key, string value) {
      this._key = string.Empty;
      this._stringValue = string.Empty;
      this._items = new ConfigurationItems();
      this._documentOwner = new XmlDocument();
      this._value = this._documentOwner.CreateElement("data");
      this._key = key;
      this._stringValue = value;
    }//constructor

    /// <summary>
    /// No private document is created here; the given element becomes the payload as is, and a null
    /// one makes GetProperties skip the payload.
    /// </summary>
    public ConfigurationItem(string key, string value, XmlElement xmlValue) {
      this._key = string.Empty;
      this._stringValue = string.Empty;
      this._items = new ConfigurationItems();
      this._key = key;
      this._stringValue = value;
      this._value = xmlValue;
    }//constructor

    #endregion

    #region Events

    #region Event Delegates

    protected delegate void OnAfterGetPropertiesEventHandler( System.Xml.XmlNode properties );
    protected delegate void OnAfterSetPropertiesEventHandler( System.Xml.XmlNode properties );
    protected delegate void OnBeforeGetPropertiesEventHandler( System.Xml.XmlNode properties );
    protected delegate void OnBeforeSetPropertiesEventHandler( System.Xml.XmlNode properties );

    #endregion

    #region Event Definitions

    protected event OnAfterGetPropertiesEventHandler OnAfterGetProperties;
    protected event OnAfterSetPropertiesEventHandler OnAfterSetProperties;
    protected event OnBeforeGetPropertiesEventHandler OnBeforeGetProperties;
    protected event OnBeforeSetPropertiesEventHandler OnBeforeSetProperties;

    #endregion

    #endregion

    #region Properties

    public ConfigurationItems Items {
      get{
        return this._items;
      }
    }

    public string Key {
      get{
        return this._key;
      }
      set{
        this._key = value;
      }
    }

    public string StringValue {
      get{
        return this._stringValue;
      }
      set{
        this._stringValue = value;
      }
    }

    public XmlElement Value {
      get{ 
        return this._value;
      }
      set{
        this._value = value;
      }
    }

    /// <summary>
    /// Builds a fresh document on each read, so callers can change the result without affecting
    /// later reads.
    /// </summary>
    public XmlDocument XMLSkeleton {
      get {
        XmlDocument result = new XmlDocument();
        System.Xml.XmlElement policyNode = result.CreateElement("ConfigurationItem");

        policyNode.SetAttribute( "key", string.Empty );
        policyNode.SetAttribute( "value", string.Empty );

        policyNode.AppendChild(result.CreateElement("value"));

        policyNode.AppendChild(result.CreateElement("ConfigurationItems"));

        result.AppendChild( policyNode );

        return result;
      }
    }//XMLSkeleton
    #endregion

    #region Private Data Members

    /// <summary>
    /// Same shape as the document XMLSkeleton builds, kept as text.
    /// </summary>
    protected const string XML_SKELETON = "<ConfigurationItem key='' value=''><value></value><ConfigurationItems></ConfigurationItems></ConfigurationItem>";
    /// <summary>
    /// Owns the default "data" payload element created by the constructors.
    /// </summary>
    private System.Xml.XmlDocument _documentOwner;
    private ConfigurationItems _items;
    private string _key;
    private string _stringValue;
    private XmlElement _value;

    #endregion

  }
}
