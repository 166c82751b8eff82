/*
 * An IQ set request carrying a session element in the urn:ietf:params:xml:ns:xmpp-session
 * namespace; its expected reply type is IQResultResponse. One constructor also addresses it to a
 * given JID.
 */
namespace Raldatro.DrareTro.Core.IQ.Session
{
	/// <summary>
	/// Summary description for SessionRequest.
	/// </summary>
	public sealed class SessionRequest : IQSetPacket
	{
		public SessionRequest(): base("urn:ietf:params:xml:ns:xmpp-session", "session", typeof(IQResultResponse))
		{
		}

		public SessionRequest(Raldatro.DrareTro.Base.JabberID toJID) : base("urn:ietf:params:xml:ns:xmpp-session", "session", typeof(IQResultResponse))
		{
			this.To = toJID;
		}

		/// <summary>
		/// Returns a blank request with no recipient set.
		/// </summary>
		public override Raldatro.DrareTro.Base.Packet CreateInstance()
		{
			return new SessionRequest();
		}
	}
}
