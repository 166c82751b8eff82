/*
 * An IQ set packet in the register namespace whose query carries a remove element; the base is
 * given IQResultResponse as its response type.
 */
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.IQ.Register {
  public class RegisterRemoveRequest : IQSetPacket {
    #region Constructors

    public RegisterRemoveRequest():base( JABBER_IQ_REGISTER_NS, typeof( global::Raldatro.DrareTro.Core.IQ.IQResultResponse ) ) {
    }//Constructor

    public RegisterRemoveRequest(JabberID to, JabberID from):base( JABBER_IQ_REGISTER_NS, typeof( global::Raldatro.DrareTro.Core.IQ.IQResultResponse ) ){
      To = to;
      From = from;
    }//Constructor
    #endregion

    #region Methods
    #region Public Methods
    public override void GetProperties(System.Xml.XmlNode properties) {
      base.GetProperties (properties);

      // Adds the remove element under iq/query in the register namespace after the base has
      // written the IQ.
      XMLNodeUtilities.GetCreateElement( properties[ "iq" ][ "query" ], "remove", JABBER_IQ_REGISTER_NS, false );
    }

    public override bool MatchesXML(XmlDocument XML) {
      XmlElement root = XML.DocumentElement;
      // Requires root iq, type set, a query child in the register namespace and a remove element
      // inside it; for example the same packet with type get does not match.
      if( root.Name == "iq" && root.GetAttribute( "type" ) == "set" ) {
        XmlElement query = root[ "query" ];
        // root["query"] matches by name only, so the namespace has to be checked separately.
        if (query != null && query.NamespaceURI == JABBER_IQ_REGISTER_NS && query[ "remove" ] != null) {
          return true;
        }
      }

      return false;
    }
    #endregion

    #endregion
  }//RegisterRemoveRequest
}//namespace Raldatro.DrareTro.Core.IQ.Register
