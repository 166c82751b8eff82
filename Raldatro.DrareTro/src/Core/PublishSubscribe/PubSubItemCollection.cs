using System;
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Core.PublishSubscribe
{
  /// <summary>
  /// Key-value collection of items.
  /// </summary>
  public class PubSubItemCollection : CollectionBase
  {
    #region Member Variables

    /// <summary>
    /// Starts true. Only SetProperties sets it to false, and nothing here sets it back, so it stays
    /// false even after a later parse of valid items.
    /// </summary>
    private bool _isValid;
    private string _itemsTag;
    private string _itemTag;
    private string _nodeId;
    private bool _renderItemContents;
    private string _targetNamespace;
    private string _validationErrorMessage;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PubSubItemCollection"/> class.
    /// </summary>
    public PubSubItemCollection()
    {
      _nodeId = string.Empty;
      _itemTag = "item";
      _itemsTag = "items";
      _targetNamespace = "http://jabber.org/protocol/pubsub";
      _renderItemContents = true;
      _isValid = true;
      _validationErrorMessage = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PubSubItemCollection"/> class.
    /// </summary>
    public PubSubItemCollection(string targetNamespace)
    {
      // The default namespace is assigned first and then replaced by the argument.
      _nodeId = string.Empty;
      _itemTag = "item";
      _itemsTag = "items";
      _targetNamespace = "http://jabber.org/protocol/pubsub";
      _renderItemContents = true;
      _isValid = true;
      _validationErrorMessage = string.Empty;
      _targetNamespace = targetNamespace;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PubSubItemCollection"/> class.
    /// </summary>
    /// <param name="customItemTag">Custom tag for each item element</param>
    /// <param name="renderItemContents">Wether to render the contents of the item element or not</param>
    public PubSubItemCollection(string customItemTag, bool renderItemContents, string targetNamespace)
    {
      // Defaults are assigned first, then the tag, render flag and namespace are replaced by the
      // arguments.
      _nodeId = string.Empty;
      _itemTag = "item";
      _itemsTag = "items";
      _targetNamespace = "http://jabber.org/protocol/pubsub";
      _renderItemContents = true;
      _isValid = true;
      _validationErrorMessage = string.Empty;
      _itemTag = customItemTag;
      _renderItemContents = renderItemContents;
      _targetNamespace = targetNamespace;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool IsValid
    {
      get { return _isValid; }
    }

    /// <summary>
    /// Gets or sets the NodeId property.
    /// </summary>
    /// <exception cref="ArgumentNullException">Thrown when value is null.</exception>
    /// <value>The node id.</value>
    public string NodeId
    {
      get { return _nodeId; }
      set
      {
        // Keeps NodeId non-null; it starts as an empty string.
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        _nodeId = value;
      }
    }

    /// <summary>
    /// Gets the ValidationErrorMessage property.
    /// </summary>
    /// <value>The validation error messages.</value>
    public string ValidationErrorMessage
    {
      // Holds only the text of the last invalid item parsed, because each invalid item overwrites
      // it.
      get { return _validationErrorMessage; }
    }

    #endregion

    #region Members

    #region Collection Methods

    /// <summary>
    /// Adds the specified item to the collection.
    /// </summary>
    /// <param name="item">The item.</param>
    public void Add(PubSubItem item)
    {
      List.Add(item);
    }

    #endregion

    #region Other Methods

    /// <summary>
    /// Gets the properties.
    /// </summary>
    /// <param name="properties">The properties.</param>
    public void GetProperties(XmlElement properties)
    {
      XmlElement elementNode;

      foreach (PubSubItem itm in List)
      {
        // Each item is written as its own element, named by the item tag in the target namespace,
        // in list order. NodeId and the items wrapper are not written here.
        elementNode = properties.OwnerDocument.CreateElement(_itemTag, _targetNamespace);
        properties.AppendChild(elementNode);
        itm.GetProperties(elementNode, _renderItemContents);
      }
    }

    /// <summary>
    /// Sets the properties.
    /// </summary>
    /// <param name="properties">The properties.</param>
    public void SetProperties(XmlElement properties)
    {
      // Clearing first makes repeated calls replace the items rather than add to them. A null
      // argument leaves the collection empty.
      Clear();
      if (properties != null)
      {
        string n = properties.GetAttribute("node");
        // A missing or empty node attribute keeps the current NodeId.
        if (!string.IsNullOrEmpty(n))
        {
          NodeId = n;
        }

        // Items are accepted both inside an items wrapper and as direct children. Name is the
        // qualified name, so prefixed elements do not match.
        foreach (XmlNode xN in properties.ChildNodes)
        {
          // If this element is the element named ITEMS specific to the PUBSUB PUBLISH request and in the right namespace..
          if (xN is XmlElement && xN.Name.Equals(_itemsTag) && xN.NamespaceURI.Equals(_targetNamespace))
          {
            // Only one level below the wrapper is searched.
            foreach (XmlNode itemNode in xN.ChildNodes)
            {
              if (itemNode is XmlElement && itemNode.Name.Equals(_itemTag) && itemNode.NamespaceURI.Equals(_targetNamespace))
              {
                XmlElement xel = (XmlElement) itemNode;
                PubSubItem pI = new PubSubItem();
                pI.SetProperties(xel);
                // Invalid items are still added; they only mark the whole collection invalid.
                if (!pI.EventItemPayloadCollection.IsValid)
                {
                  _isValid = false;
                  _validationErrorMessage = pI.EventItemPayloadCollection.ValidationErrorText;
                }
                Add(pI);
              }
            }
          }
          else
          {
            if (xN is XmlElement && xN.Name.Equals(_itemTag) && xN.NamespaceURI.Equals(_targetNamespace))
            {
              XmlElement xel = (XmlElement) xN;
              PubSubItem pI = new PubSubItem();
              pI.SetProperties(xel);
              if (!pI.EventItemPayloadCollection.IsValid)
              {
                _isValid = false;
                _validationErrorMessage = pI.EventItemPayloadCollection.ValidationErrorText;
              }
              Add(pI);
            }
          }
        }
      }
    }

    #endregion

    #endregion
  }
}
