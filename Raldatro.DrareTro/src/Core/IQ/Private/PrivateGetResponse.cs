using System;
using System.Xml;

using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Core.IQ.Private
{

  /// <summary>
  /// http://www.jabber.org/jeps/jep-0049.html
  /// </summary>
  /// <example>
  /// <iq from='juliet@example.com/balcony' id='pq23v81f' type='result'>
  ///   <query xmlns='jabber:iq:private'>
  ///     <exodus xmlns='exodus:prefs'>
  ///       <defaultnick>JuliC!</defaultnick>
  ///       <places>
  ///         <hotel name='The Empress' jid='empress@chat.shakespeare.lit'/>
  ///         <hotel name='The Windsor' jid='windsor@chat.shakespeare.lit'/>
  ///       </places>
  ///     </exodus>
  ///   </query>
  /// </iq>
  /// </example>
  public class PrivateGetResponse : IQResultPacket
  {

    /// <summary>
    /// default constructor.
    /// </summary>
    public PrivateGetResponse() : base("jabber:iq:private")
    {
    }


    public PrivateGetResponse(IQGetPacket request) : base("jabber:iq:private", request)
    {
    }


    public PrivateGetResponse(XmlElement packageXML) : base("jabber:iq:private")
    {
      Package = packageXML;
    }


    /// <summary>
    /// ID and SocketID are set directly, for building a reply without the original request object.
    /// </summary>
    public PrivateGetResponse(XmlElement packageXML, string PacketID, long SocketID) : base("jabber:iq:private")
    {
      this.ID = PacketID;
      this.SocketID = SocketID;
      Package = packageXML;
    }


    public override void GetProperties(XmlNode properties)
    {
      this.GetPropertiesPreserveChildNodes (properties);
    }


    /// <summary>
    /// Gets the query element that holds the package (the server writes the stored package into
    /// it), or sets the package, which must have its own namespace.
    /// </summary>
    public XmlElement Package
    {
      get
      {
        XmlElement nodePayload = Payload;
        // Passing false means the query element is not created here, so this can return null;
        // StoredPackage checks for that.
        return XMLNodeUtilities.GetCreateElement(nodePayload, "query", "jabber:iq:private", false);
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("Value");
        }
        // Private storage needs the stored element to carry its own namespace, so one without a
        // namespace is rejected.
        if (value.NamespaceURI == string.Empty)
        {
          throw new ArgumentException("Value must have its own namespace.");
        }
        XmlElement nodePackage = XMLNodeUtilities.GetCreateElement (this.Payload , "query" , "jabber:iq:private" , true);
          
        // ImportNode makes a deep copy in this packet's document, because a node from another
        // document cannot be appended directly; later changes to value do not reach the packet.
        nodePackage.AppendChild (nodePackage.OwnerDocument.ImportNode (value, true));
      }
    }


    /// <summary>
    /// The stored package: the first child element of the query, or null.
    /// </summary>
    private XmlElement StoredPackage
    {
      get
      {
        XmlElement nodeQuery = this.Package;
        if (nodeQuery == null)
        {
          return null;
        }
        foreach (XmlNode child in nodeQuery.ChildNodes)
        {
          if (child is XmlElement)
          {
            return (XmlElement)child;
          }
        }
        return null;
      }
    }


    public string PackageNamespaceURI
    {
      get
      {
        if (this.StoredPackage == null)
        {
          return string.Empty;
        }
        return this.StoredPackage.NamespaceURI;
      }
    }


    public string PackageNodeName
    {
      get
      {
        if (this.StoredPackage == null)
        {
          return string.Empty;
        }
        return this.StoredPackage.Name;
      }
    }
  }
}
