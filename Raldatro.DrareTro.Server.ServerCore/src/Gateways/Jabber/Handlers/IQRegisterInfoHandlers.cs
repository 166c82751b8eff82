namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	using Raldatro.Trace;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.IQ;
	using Raldatro.DrareTro.Core.IQ.Register;

	/// <summary>
	/// Handles incomming <see cref="IQPacket"/> packets in the
	/// jabber:iq:register namespace. Requests for new accounts
	/// and requests for account information are both handled here.
	/// </summary>
	[Traceable(TraceLevel.High)]
	public class IQRegisterInfoHandlers :
		IQPacketHandlerBase
	{
		private JabberGateway _jabberGateway = null;
		/// <summary>
		/// Constructs a <see cref="IQRegisterInfoHandlers"/> object.
		/// </summary>
		public IQRegisterInfoHandlers(JabberGateway gw) : base(gw)
		{
			this._jabberGateway = gw;
		}

		/// <summary>
		/// Handles an incoming <see cref="RegisterInfoRequest"/>.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(RegisterInfoRequest), false, false, false)]
		public void RegisterInfoRequestHandler(PacketTransaction pt)
		{
			this.BasicIQRequestHandler(pt);
		}

		/// <summary>
		/// Handles an incoming <see cref="RegisterInfoResponse"/>. This is
		/// not really supported inbound
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(RegisterInfoResponse), false, false, false)]
		public void RegisterInfoResponseHandler(PacketTransaction pt)
		{
			this.BasicIQResponseHandler(pt);
		}

		/// <summary>
		/// Handles an inbound <see cref="IQPacket"/> request
		/// addressed to the server itself.
		/// </summary>
		/// <param name="p">The inbound packet to process.</param>
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
			// The redirect setting is checked before JEP77Enabled, so a redirect is sent even when
			// registration is enabled.
			if(this._jabberGateway.Configuration.JEP77RedirectOnRegister)
			{
				// An empty or whitespace-only target still refuses registration with a redirect
				// error, but without a RedirectTarget.
				if(this._jabberGateway.Configuration.JEP77RedirectOnRegisterTarget.Trim().Equals(string.Empty))
				{
					this.SessionManager.Server.HandleException
						(new RedirectPacketException("Registration is not supported on this server", p));
					// Returning null tells the base handler that no result packet is sent; the
					// error already went out through HandleException.
					return null;
				}
				RedirectPacketException exception =
					new RedirectPacketException("Registration is not supported on this server", p);
				exception.RedirectTarget = this._jabberGateway.Configuration.JEP77RedirectOnRegisterTarget.Trim();
				this.SessionManager.Server.HandleException(exception);
				return null;
			}
			// if we dont support it then return an error
			if(!this._jabberGateway.Configuration.JEP77Enabled)
			{
				this.SessionManager.Server.HandleException(
					new ForbiddenPacketException(
					"Registration is not allowed on this server.", p));
				return null;
			}

			// The jid that they specified, if we know it.
			JabberID jid = null;

			// if the user is authenticed, then we know who it is,
			// other wise we set the thid to an empty jid.
			if(this.SessionManager.IsAuthenticated(p.SocketID))
			{
				jid = p.From;
			}
			else
			{
				jid = new JabberID();
			}

			RegisterInfoResponse rir = new RegisterInfoResponse();
			rir.Instructions = "Please provide a username and password for registration.";
			rir.Username = jid.UserName;
			rir.To = jid;

			// True only for authenticated senders. An unauthenticated request gets an empty JID,
			// so IsRegistered is false and Username is taken from that empty JID.
			rir.IsRegistered = !jid.IsEmpty;
			// The reply comes from the bare domain the socket is bound to, not from the address
			// the request was sent to.
			rir.From = new JabberID(this.SessionManager.GetDomain(p.SocketID));
			// Password is the only requested field; the username is expected through the Username
			// element.
			rir.RequestedFields.Add("password");
			return rir;
		}
	}
}
