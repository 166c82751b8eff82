using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
  public class vCardResponse : IQResultPacket
  {
    /// <summary>
    /// Creates a new response packet skeleton for vcard-temp
    /// </summary>
    public vCardResponse() : base("vcard-temp", "vCard") { }

    /// <summary>
    /// Takes a request packet and turns into the appropriate skeleton
    /// for the response to that packet.
    /// </summary>
    /// <param name="request"></param>
    public vCardResponse(vCardRequest request)
      : base("vcard-temp", "vCard", request)
    { }
    #region IPersistable Members

    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties(properties);
      // The cast is redundant because the indexer already returns XmlElement; a missing iq element
      // gives null here.
      XmlElement iq = properties["iq"];

      // We must remove the old vCardNodes before adding in the new nodes.
      // Otherwise, we get infinite growth of a botched vCard
      iq.RemoveChild(iq["vCard", "vcard-temp"]);

      XmlElement vCardServerNode = iq.OwnerDocument.CreateElement("vCard", "vcard-temp");
      iq.AppendChild(vCardServerNode);

      VCard.GetProperties(vCardServerNode);
    }

    public override void SetProperties(XmlNode properties)
    {
      base.SetProperties(properties);

      XmlElement iq = properties["iq"];
      // If the vCard element is missing, null is passed to VCard.SetProperties.
      XmlElement vCardServerNode = iq["vCard", "vcard-temp"];

      VCard.SetProperties(vCardServerNode);
    }

    /// <summary>
    /// Created lazily, so reading this never returns null unless null was set explicitly.
    /// </summary>
    public VCard VCard 
    { 
      get 
      { 
        if (_vcard == null)
        {
          _vcard = new VCard();
        }
        return _vcard;
      }
      set { _vcard = value; } 
    }

    /// <summary>
    /// The vCard associated with this response.
    /// </summary>
    private VCard _vcard;
    #endregion
  }
}
