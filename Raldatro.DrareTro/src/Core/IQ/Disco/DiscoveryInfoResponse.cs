/*
 * Represents a disco#info result IQ carrying a feature collection, an identity collection and an
 * optional node name. Constructors set the sender, the recipient or the originating request, and
 * may take prebuilt feature and identity collections that replace the empty defaults. When built
 * from a request with a non-empty node, the reply keeps that node. GetProperties writes the base
 * IQ, puts the node on iq/query and has both collections write under iq; SetProperties clears both
 * collections, reads the node, then lets the base and both collections parse the same XML.
 */
using System;
using Raldatro.DrareTro.Base;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.Disco {

  #region DiscoveryInfoResponse

  public class DiscoveryInfoResponse : IQResultPacket {

    #region Constructors

    /// <summary>
    /// Default Constructor.
    /// </summary>
    public DiscoveryInfoResponse() : base( DISCO_INFO_NS )
    {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
    }//Constructor

    public DiscoveryInfoResponse(JabberID From) : base (DISCO_INFO_NS){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
    }//Constructor

    /// <summary>
    /// The request is also handed to the base constructor; only its node is handled here.
    /// </summary>
    public DiscoveryInfoResponse(DiscoveryInfoRequest request) : base(DISCO_INFO_NS, request) {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      // A null or empty request node leaves _node null, which Node reports as an empty string.
      if( request.Node != null && !request.Node.Equals( string.Empty ) ) {
        // string.Copy yields a distinct string instance with the same text.
        _node = string.Copy( request.Node );
      }
    }//Constructor

    public DiscoveryInfoResponse(string From) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = new JabberID(From);
    }//Constructor

    public DiscoveryInfoResponse(JabberID From, JabberID To) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
      this.To = To;
    }//Constructor

    /// <summary>
    /// The given collection replaces the fresh one and is stored as passed, so a null here makes
    /// GetProperties fail with a NullReferenceException.
    /// </summary>
    public DiscoveryInfoResponse(JabberID From, DiscoveryInfoFeatures features) : base( DISCO_INFO_NS )
    {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
      this._features = features;
    }//Constructor

    public DiscoveryInfoResponse(DiscoveryInfoRequest request, DiscoveryInfoFeatures features) : base( DISCO_INFO_NS, request ) {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this._features = features;
      if( request.Node != null && !request.Node.Equals( string.Empty ) ) {
        _node = string.Copy( request.Node );
      }
    }//Constructor

    public DiscoveryInfoResponse(DiscoveryInfoRequest request, DiscoveryInfoIdentities identities) : base( DISCO_INFO_NS, request ) {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this._identities = identities;
      if( request.Node != null && !request.Node.Equals( string.Empty ) ) {
        _node = string.Copy( request.Node );
      }
    }//Constructor

    public DiscoveryInfoResponse(string From, DiscoveryInfoFeatures features) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = new JabberID(From);
      this._features = features;
    }//Constructor

    public DiscoveryInfoResponse(JabberID From, JabberID To, DiscoveryInfoFeatures features) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
      this.To = To;
      this._features = features;
    }//Constructor

    public DiscoveryInfoResponse(JabberID From, DiscoveryInfoFeatures features, DiscoveryInfoIdentities identities) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
      this._features = features;
      this._identities = identities;
    }//Constructor

    public DiscoveryInfoResponse(DiscoveryInfoRequest request, DiscoveryInfoFeatures features, DiscoveryInfoIdentities identities) : base( DISCO_INFO_NS, request ) {
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this._features = features;
      this._identities = identities;
      if( request.Node != null && !request.Node.Equals( string.Empty ) ) {
        _node = string.Copy( request.Node );
      }
    }//Constructor

    public DiscoveryInfoResponse(string From, DiscoveryInfoFeatures features, DiscoveryInfoIdentities identities) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = new JabberID(From);
      this._features = features;
      this._identities = identities;
    }//Constructor

    public DiscoveryInfoResponse(JabberID From, JabberID To, DiscoveryInfoFeatures features, DiscoveryInfoIdentities identities) : base( DISCO_INFO_NS ){
      this._features = new DiscoveryInfoFeatures();
      this._identities = new DiscoveryInfoIdentities();
      this.From = From;
      this.To = To;
      this._features = features;
      this._identities = identities;
    }//Constructor

    #endregion

    #region Methods

    #region Public Methods
    /// <summary>
    /// Returns a blank instance of this same type, with empty collections and no node.
    /// </summary>
    public override Packet CreateInstance() {
      return new DiscoveryInfoResponse();
    }//CreateInstance

    public override void GetProperties(System.Xml.XmlNode properties) {
      base.GetProperties (properties);

      // Relies on base.GetProperties having produced an iq element with a query child.
      XmlElement query = properties[ "iq" ][ "query" ];
      XMLNodeUtilities.SetAttribute( query, "node", this.Node);

      // Both collections receive the iq element, not the query element.
      this._features.GetProperties( properties[ "iq" ] );
      this._identities.GetProperties( properties[ "iq" ] );
    }

    public override void SetProperties(System.Xml.XmlNode properties) {
      // Clearing first keeps a reused instance from merging old entries with newly parsed ones.
      this._features.Clear();
      this._identities.Clear();

      XmlElement query = properties[ "iq" ][ "query" ];
      // Without a node attribute, _node keeps whatever value it had before, for example one copied
      // from a request.
      if( query.HasAttribute( "node" ) ) {
        this._node = query.GetAttribute( "node" );
      }

      base.SetProperties (properties);

      // Takes the first child of properties as the iq element, so iq must come first there, unlike
      // GetProperties, which looks it up by name.
      this._features.SetProperties( properties.ChildNodes[ 0 ] );
      this._identities.SetProperties( properties.ChildNodes[ 0 ] );
    }
    #endregion

    #endregion

    #region Properties
    public DiscoveryInfoFeatures Features {
      [System.Diagnostics.DebuggerStepThrough]
      get{
        return _features;
      }
    }//Features

    public DiscoveryInfoIdentities Identities {
      [System.Diagnostics.DebuggerStepThrough]
      get {
        return _identities;
      }//get
    }//Identities

    /// <summary>
    /// Read-only; a missing node is reported as an empty string, never null.
    /// </summary>
    public string Node {
      [System.Diagnostics.DebuggerStepThrough]
      get {
        if( this._node == null ) {
          return string.Empty;
        }
        else {
          return this._node;
        }
      }
    }//Node

    #endregion

    #region Private Data Members

    private DiscoveryInfoFeatures _features;
    private DiscoveryInfoIdentities _identities;
    private string _node;
    #endregion
  }//DiscoveryInfoResponse

#endregion

}//namespace Raldatro.DrareTro.Core.IQ.Disco
