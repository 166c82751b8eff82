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
  #region InvalidDialbackKeyResponse
  [Traceable(Raldatro.Trace.TraceLevel.Verbose)]
  public class InvalidDialbackKeyResponse : DialbackPacket
  {
    #region Construction
    /// <summary>
    /// Every constructor loads the same embedded skeleton and starts DialbackID as an empty string
    /// rather than null.
    /// </summary>
    public InvalidDialbackKeyResponse()
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackKeyResponse.xml", typeof(InvalidDialbackKeyResponse).Assembly);
    }

    public InvalidDialbackKeyResponse(long socketID)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackKeyResponse.xml", typeof(InvalidDialbackKeyResponse).Assembly);
      
      this.SocketID = socketID;
    }

    public InvalidDialbackKeyResponse(long socketID, JabberID fromServer, JabberID toServer)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackKeyResponse.xml", typeof(InvalidDialbackKeyResponse).Assembly);

      this.SocketID = socketID;
      this.From = fromServer;
      this.To = toServer;
    }

    public InvalidDialbackKeyResponse(long socketID, JabberID fromServer, JabberID toServer, string dialbackID)
    {
      this._dialbackID = String.Empty;
      this._xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Core.Dialback.XMLSkeletons.InvalidDialbackKeyResponse.xml", typeof(InvalidDialbackKeyResponse).Assembly);

      this.SocketID = socketID;
      this.From = fromServer;
      this.To = toServer;
      this.DialbackID = dialbackID;
    }
    #endregion
    
    #region Propreties
    private string _dialbackID;
    
    public string DialbackID
    {
      [DebuggerStepThrough()]
      get {return this._dialbackID;}
      [DebuggerStepThrough()]
      set {this._dialbackID = value;}
    }

    private string _xmlSkeleton;

    #endregion

    #region Public Methods
    public override bool ResponseRequired
    {
      get{return true;}
    }

    /// <summary>
    /// Maps a db:result reply by its type. "valid" gives a ValidDialbackConnectionResponse and
    /// "invalid" an InvalidDialbackConnectionResponse. Names and values are compared ordinally, so
    /// prefix and case must match exactly.
    /// </summary>
    public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
    {
      XmlElement nodeResponseElement = responseXML.DocumentElement;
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
      // Any other reply gives null. ResponseMatchesXML accepts exactly the two cases above, so the
      // two methods must change together.
      return null;
    }

    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties (properties);
      XMLNodeUtilities.SetAttribute(properties["db:verify"] , "id" , DialbackID);
    }

    /// <summary>
    /// Compares the qualified name, so the same element under a prefix other than db does not
    /// match.
    /// </summary>
    public override bool MatchesXML(XmlDocument XML)
    {
      XmlElement nodeElement = XML.DocumentElement;
      return nodeElement.Name.Equals ("db:verify", StringComparison.Ordinal) 
        && nodeElement.GetAttribute ("type").Equals ("invalid", StringComparison.Ordinal);
    }

    /// <summary>
    /// The response is stored before the event is set, so a waiter woken by ResponseEvent finds it
    /// in place.
    /// </summary>
    public override void OnResponsePacket(Packet responsePacket)
    {
      Response = responsePacket;
      ResponseEvent.Set ();
    }

    public override bool ResponseMatchesXML(XmlDocument responseXML)
    {
      XmlElement nodeResponseElement = responseXML.DocumentElement;
      // A missing type attribute reads as empty and is rejected.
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
      // A missing id reads as an empty string.
      this.DialbackID = properties["db:verify"].GetAttribute ("id");
    }

    /// <summary>
    /// Parses a fresh document on each read, so a caller can change the result without touching
    /// later packets.
    /// </summary>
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
