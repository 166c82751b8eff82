namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Each member is a const, so its value is copied into calling assemblies at compile time and a
	/// changed value reaches them only after they are rebuilt.
	/// </summary>
	public class RegisteredXMPPNamespaces
	{
		//RFC 3920 I.3.  Stream Features	xmlns='urn:ietf:params:xml:ns:xmpp-bind'
		//http://www.xmpp.org/rfcs/rfc3920.html#bind
		public const string ResourceBinding = "urn:ietf:params:xml:ns:xmpp-bind";

		//RFC 3920 I.4.  SASL Negotiation	xmlns='urn:ietf:params:xml:ns:xmpp-sasl'
		//http://www.xmpp.org/rfcs/rfc3920.html#sasl
		public const string SASL = "urn:ietf:params:xml:ns:xmpp-sasl";

		//RFC 3920 I.5.  Session Establishment	xmlns='urn:ietf:params:xml:ns:xmpp-session'
		//http://www.xmpp.org/rfcs/rfc3920.html#session
		public const string SessionRequest = "urn:ietf:params:xml:ns:xmpp-session";

		//RFC 3920 I.2.  TLS Negotiation	xmlns='urn:ietf:params:xml:ns:xmpp-tls'
		//http://www.xmpp.org/rfcs/rfc3920.html#tls
		public const string TLS = "urn:ietf:params:xml:ns:xmpp-tls";

		/// <summary>
		/// Protected so the Jabber constants class can derive from this one.
		/// </summary>
		protected RegisteredXMPPNamespaces()
		{
		}
	}
}
