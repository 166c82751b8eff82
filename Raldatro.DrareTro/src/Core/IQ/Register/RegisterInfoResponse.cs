using System;
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.Register
{
  /// <summary>
  /// Description of RegisterInfoResponse.
  /// </summary>
  public class RegisterInfoResponse : IQResultPacket 
  {
    #region Member Variables
    private string _instructions;
    private bool _isRegistered;
    private string _key;
    private ArrayList _requestedFields;
    private string _userName;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes an instance of the <c>RegisterInfoResponse</c> class 
    /// </summary>
    public RegisterInfoResponse() : base("jabber:iq:register") 
    {
      this._key = string.Empty;
      this._instructions = string.Empty;
      this._userName = string.Empty;
      this._requestedFields = new ArrayList();
    }

    /// <summary>
    /// Initializes an instance of the <c>RegisterInfoResponse</c> class with the request parameters
    /// </summary>
    /// <param name="req">The request paramters</param>
    public RegisterInfoResponse(RegisterInfoRequest req) : base("jabber:iq:register", req) 
    {
      this._key = string.Empty;
      this._instructions = string.Empty;
      this._userName = string.Empty;
      this._requestedFields = new ArrayList();
    }

    /// <summary>
    /// Initializes an instance of the <c>RegisterInfoResponse</c> class with the to, from, key, and instructions
    /// </summary>
    /// <param name="to">To who</param>
    /// <param name="from">From who</param>
    /// <param name="key">Registration key</param>
    /// <param name="instructions">How to process the request</param>
    public RegisterInfoResponse(Base.JabberID to, Base.JabberID from, string key, string instructions) : base("jabber:iq:register") 
    {
      this._key = string.Empty;
      this._instructions = string.Empty;
      this._userName = string.Empty;
      this._requestedFields = new ArrayList();
      this.To = to;
      this.From = from;
      this.Key = key;
      this.Instructions = instructions;
    }
    #endregion

    #region Packet Properties
    /// <summary>
    /// Fills an XmlNode with the properties of this packet
    /// </summary>
    /// <param name="properties">The XmlNode which holds the properties of this packet</param>
    public override void GetProperties(XmlNode properties) 
    {
      base.GetProperties(properties);
      // Assumes base.GetProperties has already created the iq/query elements; if they are missing,
      // the cast yields null.
      XmlElement qel = properties["iq"]["query"];

      // Key uses SetElementText while instructions and username use the DontRemove variant, so
      // these fields are written differently when empty.
      Base.XMLNodeUtilities.SetElementText(qel, "key", this._key, "jabber:iq:register");
      Base.XMLNodeUtilities.SetElementTextDontRemove(qel, "instructions", this._instructions, "jabber:iq:register");
      Base.XMLNodeUtilities.SetElementTextDontRemove(qel, "username", this._userName, "jabber:iq:register");

      // Each requested field is written as an empty element named after the entry, for example
      // "email" gives an empty email element.
      foreach(string s in this._requestedFields) 
      {
        Base.XMLNodeUtilities.GetCreateElement(qel, s, "jabber:iq:register", false);
      }

      if(this._isRegistered) 
      {
        Base.XMLNodeUtilities.GetCreateElement(qel, "registered", "jabber:iq:register", false);
      }
    }

    /// <summary>
    /// Fills an XmlNode with the properties of this packet
    /// </summary>
    /// <param name="properties">The XmlNode which holds the properties of this packet</param>
    public override void SetProperties(XmlNode properties) 
    {
      base.SetProperties(properties);
      this._key = Base.XMLNodeUtilities.GetNodeText(properties["iq"]["query"]["key"]);
      this._instructions = Base.XMLNodeUtilities.GetNodeText(properties["iq"]["query"]["instructions"]);
      this._userName = Base.XMLNodeUtilities.GetNodeText(properties["iq"]["query"]["username"]);
      // GetElementsByTagName searches all descendants, not only direct children of query.
      this._isRegistered = (properties["iq"]["query"].GetElementsByTagName("registered").Count > 0);

      // The list is replaced, not appended to, so fields from an earlier parse do not carry over.
      this._requestedFields = new ArrayList();
      // The foreach casts every child to XmlElement, so a text or comment node directly under
      // query would throw InvalidCastException.
      foreach(XmlElement s in properties["iq"]["query"].ChildNodes) 
      {
        if(!(s.Name.Equals("key") || s.Name.Equals("instructions") || s.Name.Equals("username") || s.Name.Equals("registered"))) 
        {
          this._requestedFields.Add(s.Name);
        }
      }
    }

    /// <summary>
    /// Gets and sets the Instructions field
    /// </summary>
    public string Instructions 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return this._instructions;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set 
      {
        this._instructions = value;
      }
    }

    /// <summary>
    /// Gets and sets if the user is already registered
    /// </summary>
    public bool IsRegistered 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return this._isRegistered;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set 
      {
        this._isRegistered = value;
      }
    }

    /// <summary>
    /// Gets and sets the Registration Key
    /// </summary>
    public string Key 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return this._key;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set 
      {
        this._key = value;
      }
    }

    /// <summary>
    /// Gets and sets the list of requested fields
    /// </summary>
    public ArrayList RequestedFields 
    {
      get 
      {
        return this._requestedFields;
      }
      set 
      {
        this._requestedFields = value;
      }
    }

    /// <summary>
    /// Gets and sets the Username
    /// </summary>
    public string Username 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return this._userName;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set 
      {
        this._userName = value;
      }
    }
    #endregion
  }
}
