/*
 * A pubsub set request that carries a collection of affiliated entities for one node; the base is
 * given the name entities and the pubsub namespace. GetProperties and SetProperties both let the
 * base handle the IQ and node first, then pass the element returned by GetCustomNode to the
 * affiliation collection.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.PublishSubscribe;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ {
  public class SetAffiliationsForNodeRequest : PubsubIQSetPacketWithNodeBase {
    #region Constructors

    public SetAffiliationsForNodeRequest()
      : base( "entities", JABBER_PUBSUB_NS ) {
      this._affiliations = new AffiliatedEntityCollection();
    }//Constructor

    public SetAffiliationsForNodeRequest(string nodeID, JabberID to )
      : base( "entities", JABBER_PUBSUB_NS, to ) {
      this._affiliations = new AffiliatedEntityCollection();
      this.NodeID = nodeID;
    }//Constructor

    #endregion

    #region Methods

    #region Public Methods

    public override void GetProperties( XmlNode properties ) {
      base.GetProperties( properties );

      // The base call comes first, and the affiliations are then written into the element
      // GetCustomNode returns for this XML.
      XmlElement customNode = this.GetCustomNode( properties );
      this._affiliations.GetProperties( customNode );
    }//GetProperties

    public override void SetProperties( XmlNode properties ) {
      base.SetProperties( properties );

      XmlElement customNode = this.GetCustomNode( properties );
      // This class does not clear the collection before parsing into it.
      this._affiliations.SetProperties( customNode );
    }//SetProperties

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Read-only reference; callers fill or change the collection in place.
    /// </summary>
    public AffiliatedEntityCollection AffiliatedEntities {
      get {
        return this._affiliations;
      }//get
    }//AffiliatedEntities

    #endregion

    #region Private Data Members

    private AffiliatedEntityCollection _affiliations;

    #endregion

  }//SetAffiliationsForNodeRequest
}//namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
