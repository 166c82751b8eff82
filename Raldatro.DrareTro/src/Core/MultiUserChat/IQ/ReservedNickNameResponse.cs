/*
 * A disco#info result that carries a nickname as a conference/user identity and matches only
 * queries whose node attribute is x-roomuser-item. Setting NickName replaces all identities with
 * the single identity built from the name. SetProperties reads the name back from the first
 * conference/user identity found.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ {

  #region ReservedNickNameResponse

  public class ReservedNickNameResponse : DiscoveryInfoResponse {

    #region Constructors

    /// <summary>
    /// The base parameterless constructor runs first and creates empty collections.
    /// </summary>
    public ReservedNickNameResponse() {
      this._nickName = string.Empty;
    }//Constructor

    public ReservedNickNameResponse( string nick ) {
      this._nickName = string.Empty;
      this.NickName = nick;
    }//Constructor

    #endregion

    #region Methods    
    #region Public Methods
    public override Packet CreateInstance() {
      return new ReservedNickNameResponse();
    }//CreateInstance


    public override bool MatchesXML(System.Xml.XmlDocument XML) {
      // The && stops the node check unless the base matches first.
      return base.MatchesXML (XML) &&
        XMLNodeUtilities.GetElement( XML.DocumentElement, "query", DISCO_INFO_NS ).GetAttribute( "node" ).Equals( "x-roomuser-item" );
    }

    public override void SetProperties(System.Xml.XmlNode properties) {
      base.SetProperties (properties);

      // Uses only the first matching identity; if none matches, the nickname keeps its previous
      // value.
      foreach( DiscoveryInfoIdentity id in this.Identities.Filter( "conference","user" ).Values ) {
        this._nickName = id.Name;
        break;
      }
    }
    #endregion
    #endregion

    #region Properties
    public string NickName {
      get {
        return this._nickName;
      }//get
      set {
        // Null is rejected; an empty string is accepted and still produces an identity.
        if( value == null ) {
          throw new System.ArgumentNullException( "Value" );
        }
        this._nickName = value;
        //empty the hashtable
        this.Identities.Clear();
        //Add the disco#id specific for this name
        this.Identities.Add( MUCDiscoIdentities.GetNickNameIdentity( this.NickName ) );
      }
    }//NickName

    #endregion

    #region Private Data Members

    private string _nickName;
    #endregion

  }//ReservedNickNameResponse
  #endregion
}//namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
