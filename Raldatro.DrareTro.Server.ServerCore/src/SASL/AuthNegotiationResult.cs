namespace Raldatro.DrareTro.Server.ServerCore.SASL
{
	using Raldatro.DrareTro.Base;
	using System.Security.Principal;
	

	/// <summary>
	/// Represents the result of an authentication negotiation.
	/// </summary>
	public sealed class AuthNegotiationResult
	{
		/// <summary>
		/// Socket ID on which the negotiation took place.
		/// </summary>
		public long SocketID = 0;
		/// <summary>
		/// If negotiation is sucessful,
		/// the bare JID of the user authenticated.
		/// </summary>
		public JabberID BareJabberID = null;
		/// <summary>
		/// Final packet to send after a sucessful negotiation.
		/// </summary>
		public Packet FinalPacketToSend = null;
		/// <summary>
		/// Specifies if the negotiation was sucessfull.
		/// </summary>
		public bool Successful = false;
		/// <summary>
		/// Any exceptions which were asynchronously
		/// generated during the negotiation.
		/// </summary>
		public System.Exception AsynchronousException = null;
		/// <summary>
		/// Specifies what entity requested an authentication negotiation.
		/// </summary>
		public AuthEntityEnum AuthEntity = AuthEntityEnum.Server;
		/// <summary>
		/// True if the requested authentication was anonymous.
		/// </summary>
		public bool Anonymous = false;
		/// <summary>
		/// The principal representing an authenticated user.
		/// </summary>
		public IPrincipal Principal = null; 

		/// <summary>
		/// Constructs a <see cref="AuthNegotiationResult"/> object.
		/// </summary>
		public AuthNegotiationResult()
		{
		}

		/// <summary>
		/// Constructs a <see cref="AuthNegotiationResult"/> object.
		/// </summary>
		/// <param name="scktID">Socket ID to use.</param>
		/// <param name="user">Authenticated user's bare JID.</param>
		/// <param name="pkt">Packet to return on successful negotiation.</param>
		/// <param name="success">True if negotiation was sucessful.</param>
		/// <param name="entity">Entity requesting the negotiation.</param>
		/// <param name="userPrincipal">The principal representing an authenticated user.</param>
		public AuthNegotiationResult(long scktID, JabberID user, IPrincipal userPrincipal, Packet pkt, bool success, AuthEntityEnum entity)
		{
			// Only this overload sets AuthEntity; the others leave it at the Server default.
			this.SocketID = scktID;
			this.BareJabberID = user;
			this.FinalPacketToSend = pkt;
			this.Successful = success;
			this.AuthEntity = entity;
			this.Principal = userPrincipal;
		}

		/// <summary>
		/// Constructs a <see cref="AuthNegotiationResult"/> object.
		/// </summary>
		/// <param name="scktID">Socket ID to use.</param>
		/// <param name="user">Authenticated user's bare JID.</param>
		/// <param name="userPrincipal">The principal representing an authenticated user.</param>
		/// <param name="pkt">Packet to return on successful negotiation.</param>
		/// <param name="success">True if negotiation was sucessful.</param>
		public AuthNegotiationResult(long scktID, JabberID user, IPrincipal userPrincipal, Packet pkt, bool success)
		{
			// AuthEntity stays Server and Anonymous stays false with this overload, so callers
			// that need either value must use another overload or set the field afterwards.
			this.SocketID = scktID;
			this.BareJabberID = user;
			this.FinalPacketToSend = pkt;
			this.Successful = success;
			this.Principal = userPrincipal;
		}

		/// <summary>
		/// Constructs a <see cref="AuthNegotiationResult"/> object.
		/// </summary>
		/// <param name="scktID">Socket ID to use.</param>
		/// <param name="user">Authenticated user's bare JID.</param>
		/// <param name="pkt">Packet to return on successful negotiation.</param>
		/// <param name="success">True if negotiation was sucessful.</param>
		/// <param name="anon">True if requested authencation mechanism was Anonymous.</param>
		/// <param name="userPrincipal">The principal representing an authenticated user.</param>
		public AuthNegotiationResult(long scktID, JabberID user, IPrincipal userPrincipal, Packet pkt, bool success, bool anon)
		{
			// AuthEntity is not set here and keeps its Server default, even when anon is true.
			this.SocketID = scktID;
			this.BareJabberID = user;
			this.FinalPacketToSend = pkt;
			this.Successful = success;
			this.Anonymous = anon;
			this.Principal = userPrincipal;
		}
	}
}
