/*
 * Represents a dialback db:verify packet of type valid and pairs it with the db:result reply it
 * expects. Each constructor loads the same embedded XML template text into _xmlSkeleton, and
 * XMLSkeleton parses that text into a fresh document on every get. After the base class handles
 * the shared fields, SetProperties and GetProperties move the id attribute of db:verify to and
 * from DialbackID. Incoming replies are checked by ResponseMatchesXML, turned into a valid or
 * invalid connection response by CreateResponsePacket, and handed to OnResponsePacket, which
 * stores the reply and signals ResponseEvent.
 */
using System;
using System.Xml;
using System.Diagnostics;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Dialback;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Dialback
{
  #region ValidDialbackKeyResponse
  /// <summary>
  /// Summary description for ValidDialbackKeyResponse.
  /// </summary>
  [Traceable(Raldatro.Trace.TraceLevel.Verbose)]
  public class ValidDialbackKeyResponse : DialbackPacket
  {
    #region Construction
    /// <summary>
    /// Every constructor sets DialbackID to empty and loads the template; the other overloads only
    /// add the socket, the server addresses and the id.
    /// </summary>
    public ValidDialbackKeyResponse()
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackKeyResponse.xml", typeof(ValidDialbackKeyResponse).Assembly);
    }

    public ValidDialbackKeyResponse(long socketID)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackKeyResponse.xml", typeof(ValidDialbackKeyResponse).Assembly);
      
      this.SocketID = socketID;
    }

    public ValidDialbackKeyResponse(long socketID, JabberID fromServer, JabberID toServer)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackKeyResponse.xml", typeof(ValidDialbackKeyResponse).Assembly);

      this.SocketID = socketID;
      this.From = fromServer;
      this.To = toServer;
    }

    /// <summary>
    /// DialbackID is set to empty first and then overwritten, so passing null here leaves it null.
    /// </summary>
    public ValidDialbackKeyResponse(long socketID, JabberID fromServer, JabberID toServer, string dialbackID)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.ValidDialbackKeyResponse.xml", typeof(ValidDialbackKeyResponse).Assembly);

      this.SocketID = socketID;
      this.From = fromServer;
      this.To = toServer;
      this.DialbackID = dialbackID;
    }
    #endregion
    
    #region Propreties
    /// <summary>
    /// Empty unless set; it is written to and read from the id attribute of db:verify.
    /// </summary>
    private string _dialbackID;
    
    public string DialbackID
    {
      [DebuggerStepThrough()]
      get {return this._dialbackID;}
      [DebuggerStepThrough()]
      set {this._dialbackID = value;}
    }

    /// <summary>
    /// Raw template text rather than a parsed document, so every XMLSkeleton call returns its own
    /// XmlDocument.
    /// </summary>
    private string _xmlSkeleton;

    #endregion

    #region Public Methods
    /// <summary>
    /// Always true, because a verify packet expects a db:result reply.
    /// </summary>
    public override bool ResponseRequired
    {
      get{return true;}
    }

    /// <summary>
    /// Creates a Response Packet (if the Packet has a response) for this packet based in the response packet's XML.
    /// </summary>
    /// <param name="responseXML">The response Packet's XML.</param>
    /// <returns>A new Response Packet.</returns>
    public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
    {
      XmlElement nodeResponseElement = responseXML.DocumentElement;
      // Names and type values are compared ordinally, so case must match exactly. For example,
      // type "Valid" matches neither branch and null is returned.
      if ((nodeResponseElement.Name.Equals("db:result", StringComparison.Ordinal))
        && nodeResponseElement.GetAttribute("type").Equals("valid", StringComparison.Ordinal))
      {
        ValidDialbackConnectionResponse validDialbackConnectionResponse = new ValidDialbackConnectionResponse();
        validDialbackConnectionResponse.LoadXML(responseXML);
        return validDialbackConnectionResponse;
      }
      else if ((nodeResponseElement.Name.Equals("db:result", StringComparison.Ordinal))
        && nodeResponseElement.GetAttribute("type").Equals("invalid", StringComparison.Ordinal))
      {
        InvalidDialbackConnectionResponse invalidDialbackConnectionResponse = new InvalidDialbackConnectionResponse();
        invalidDialbackConnectionResponse.LoadXML(responseXML);
        return invalidDialbackConnectionResponse;
      }
      return null;
    }

    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties (properties);
      // The indexer selects the first child element of properties named db:verify, and its id
      // attribute receives DialbackID.
      XMLNodeUtilities.SetAttribute(properties["db:verify"] , "id" , DialbackID);
    }

    /// <summary>
    /// Does the XML passed in represent this Packet?
    /// </summary>
    /// <param name="XML">XML to test.</param>
    /// <returns>True if it is.</returns>
    public override bool MatchesXML(XmlDocument XML)
    {
      XmlElement nodeElement = XML.DocumentElement;
      // Matches only a db:verify root whose type is exactly "valid".
      return nodeElement.Name.Equals ("db:verify", StringComparison.Ordinal) 
        && nodeElement.GetAttribute ("type").Equals ("valid", StringComparison.Ordinal);
    }

    public override void OnResponsePacket(Packet responsePacket)
    {
      Response = responsePacket;
      // Response is stored before the event is signalled, so a thread woken by ResponseEvent can
      // read it.
      ResponseEvent.Set ();
    }

    /// <summary>
    /// Does the response XML passed in belong to this Packet?
    /// </summary>
    /// <param name="responseXML">The XML to test.</param>
    /// <returns>True if it is.</returns>
    public override bool ResponseMatchesXML(XmlDocument responseXML)
    {
      XmlElement nodeResponseElement = responseXML.DocumentElement;
      // True only for a db:result root with type valid or invalid. These are the same two cases
      // CreateResponsePacket builds packets for, so a reply accepted here never yields null there.
      if (!nodeResponseElement.Name.Equals("db:result", StringComparison.Ordinal) ||
        !(nodeResponseElement.GetAttribute("type").Equals("valid", StringComparison.Ordinal)
        || nodeResponseElement.GetAttribute("type").Equals("invalid", StringComparison.Ordinal)))
      {
        return false;
      }
      return true;
    }

    public override void SetProperties(XmlNode properties)
    {
      base.SetProperties (properties);
      // Requires a db:verify child. If none exists, the indexer returns null and this line throws.
      this.DialbackID = properties["db:verify"].GetAttribute ("id");
    }

    public override XmlDocument XMLSkeleton
    {
      get
      {
        XmlDocument result = new XmlDocument();
        result.LoadXml(this._xmlSkeleton);

        return result;
      }
    }

    #endregion
  }
  #endregion
}
