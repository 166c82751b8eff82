using System;
using System.Xml;

using Raldatro.DrareTro;

namespace Raldatro.DrareTro.Core.PublishSubscribe
{
  /// <summary>
  /// Encapsulate a Pub/Sub item.
  /// /// http://xmpp.org/extensions/xep-0060.html#schema-pubsub
  /// <complexType name='itemType'>
  ///   <xs:any namespace='##other' minOccurs='0'/>
  ///   <xs:attribute name='id' type='itemIDType' use='optional'/>
  ///   <xs:attribute name='node' type='nodeIDType' use='optional'/>
  ///   <xs:attribute name='publisher' type='jidType' use='optional'/>
  /// </complexType>
  /// </summary>
  public class PubSubItem
  {
    #region Construction
    public PubSubItem()
    {
    }

    /// <summary>
    /// Constructor that takes the item id attribute.
    /// </summary>
    /// <param name="itemID"></param>
    public PubSubItem(string itemID)
    {
      this.ItemID = itemID;
    }
    #endregion

    #region Propreties
    /// <summary>
    /// Created on the first read of EventItemPayloadCollection, so the getter never returns null.
    /// </summary>
    private PubSubItemPayloadCollection _payloadCollection;
    /// <summary>
    /// Gets the event payload (content) collection.
    /// </summary>
    public PubSubItemPayloadCollection EventItemPayloadCollection
    {
      get
      {
        if (this._payloadCollection == null)
        {
          this._payloadCollection = new PubSubItemPayloadCollection();
        }
        return this._payloadCollection;
      }
    }

    /// <summary>
    /// Gets or sets the item ID.
    /// </summary>
    public string ItemID { get; set; }
    #endregion

    #region Public Methods
    public void GetProperties(XmlElement properties)
    {
      // Renders the payload as well as the id.
      this.GetProperties(properties, true);
    }

    public void GetProperties(XmlElement properties, bool renderContent)
    {
      // Null, empty or whitespace-only IDs leave out the id attribute, so "  " writes none.
      if (!(string.IsNullOrEmpty(this.ItemID)) && !this.ItemID.Trim().Equals(string.Empty))
      {
        properties.SetAttribute("id", this.ItemID);
      }
      if (renderContent)
      {
        this.EventItemPayloadCollection.GetProperties(properties);
      }
    }

    public void SetProperties(XmlElement properties)
    {
      if (!properties.Name.Equals("item") && properties.NamespaceURI.Equals("http://jabber.org/protocol/pubsub"))
      {
        throw new ArgumentException("Incorrect XML Element passed in for PubSub Item Serialization");
      }
      if (properties.HasAttribute("id"))
      {
        this.ItemID = properties.GetAttribute("id");
      }
      else
      {
        // Reset to empty so that a reused item does not keep its previous ID when the element has
        // none.
        this.ItemID = string.Empty;
      }
      this.EventItemPayloadCollection.SetProperties(properties);
    }
    #endregion
  }
}
