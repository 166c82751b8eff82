/*
 * Routes the seven kinds of server dialback packet to the dialback negotiators. Each handler
 * converts the packet, validates its socket ID and finds the matching socket. Outgoing sockets go
 * to OutgoingDialbackNegotiator and incoming sockets to IncomingDialbackNegotiator. Only
 * InitiateDialbackRequest may create an incoming socket, keyed by the packet's domain pair; a
 * failed lookup becomes InvalidSocketIDException. XMPP exceptions reach the server unchanged,
 * other exceptions become InternalServerErrorStreamException for the socket, and a finally block
 * marks the transaction handled.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.Handlers
{
	using Raldatro.Trace;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Dialback;
	using Raldatro.DrareTro.Administration.ServerToServer;

	/// <summary>
	/// Processes and handles incoming Dialback packets for the
	/// <see cref="S2SGateway"/>.
	/// </summary>
	[Traceable(TraceLevel.High)]
	public class DialbackPacketHandler :
		PacketHandlerBase
	{
		/// <summary>
		/// Kept alongside the Gateway property, which casts base.Gateway instead; the handlers use
		/// the two in different places.
		/// </summary>
		private S2SGateway _s2sGateway = null;

		/// <summary>
		/// Constructs a <see cref="DialbackPacketHandler"/> object.
		/// </summary>
		/// <param name="g">The <see cref="S2SGateway"/> the handler is bound to.</param>
		public DialbackPacketHandler(S2SGateway g) : base(g)
		{
			this._s2sGateway = g;
		}

		/// <summary>
		/// The <see cref="S2SGateway"/> the handler is bound to.
		/// </summary>
		public S2SGateway Gateway
		{
			// Casts base.Gateway on each read, so a gateway that is not an S2SGateway throws
			// InvalidCastException here.
			get
			{
				return (S2SGateway)base.Gateway;
			}
		}

		/// <summary>
		/// Handles a <see cref="ErrorDialbackConnectionResponse"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(ErrorDialbackConnectionResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void ErrorDialbackConnectionResponseHandler(PacketTransaction pt)
		{
			// The conversion sits outside the try, so if it fails the exception propagates to the
			// caller and pt is not marked handled.
			ErrorDialbackConnectionResponse pkt = WConvert.ToErrorDialbackConnectionResponse(pt.Packet);
			try
			{
				// ValidateSocket runs before the socket lookup. Any exception it raises goes to
				// the same catch blocks as a failed lookup.
				this._s2sGateway.ValidateSocket(pkt.SocketID);
				OutgoingS2SSocket oSocket = null;
				// Only the outgoing socket table is searched; a missing ID becomes
				// InvalidSocketIDException, which the XMPPException catch below reports.
				if(!this.Gateway.S2SSocketManager.TryGetOutgoingSocket(pkt.SocketID, out oSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				OutgoingDialbackNegotiator.ProcessPacket(oSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				// XMPP exceptions are passed to the server as they are, keeping their own error
				// type. The trace line is written only when tracing is enabled.
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				// Any other exception is traced with its details, but the server receives only an
				// InternalServerErrorStreamException built from the socket ID.
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				// Runs whether processing succeeded or failed, so pt is marked even after an error
				// has been reported.
				pt.SetHandledTrueAllowFalse();
			}
		}
					
		/// <summary>
		/// Handles a <see cref="InitiateDialbackRequest"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(InitiateDialbackRequest), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void InitiateDialbackRequestHandler(PacketTransaction pt)
		{
			InitiateDialbackRequest pkt = WConvert.ToInitiateDialbackRequest(pt.Packet);
			try
			{
				this.Gateway.ValidateSocket(pkt.SocketID);
				// Built from pkt.To and then pkt.From, in the order S2SDomainPair takes them.
				S2SDomainPair domainPair = new S2SDomainPair(pkt.To, pkt.From);
				IncomingS2SSocket iSocket = null;
				// This is the only handler that may create a socket: an incoming socket is found
				// or created for this ID and domain pair, and false becomes
				// InvalidSocketIDException.
				if(!this.Gateway.S2SSocketManager.TryGetOrCreateIncomingSocket(
					pkt.SocketID, domainPair, out iSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				// The socket was resolved from the incoming table, so the packet goes to
				// IncomingDialbackNegotiator.
				IncomingDialbackNegotiator.ProcessPacket(iSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles a <see cref="InvalidDialbackConnectionResponse"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(InvalidDialbackConnectionResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void InvalidDialbackConnectionResponseHandler(PacketTransaction pt)
		{
			InvalidDialbackConnectionResponse pkt = WConvert.ToInvalidDialbackConnectionResponse(pt.Packet);
			try
			{
				this._s2sGateway.ValidateSocket(pkt.SocketID);
				OutgoingS2SSocket oSocket = null;
				// Uses the same outgoing-only lookup as ErrorDialbackConnectionResponseHandler.
				if(!this.Gateway.S2SSocketManager.TryGetOutgoingSocket(pkt.SocketID, out oSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				OutgoingDialbackNegotiator.ProcessPacket(oSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles a <see cref="InvalidDialbackKeyResponse"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(InvalidDialbackKeyResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void InvalidDialbackKeyResponseHandler(PacketTransaction pt)
		{
			InvalidDialbackKeyResponse pkt = WConvert.ToInvalidDialbackKeyResponse(pt.Packet);
			try
			{
				this._s2sGateway.ValidateSocket(pkt.SocketID);
				IncomingS2SSocket iSocket = null;
				// Key responses are split between the tables: this invalid one is looked up among
				// incoming sockets and goes to IncomingDialbackNegotiator, while
				// ValidDialbackKeyResponseHandler uses the outgoing table.
				if(!this.Gateway.S2SSocketManager.TryGetIncomingSocket(pkt.SocketID, out iSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				IncomingDialbackNegotiator.ProcessPacket(iSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				// Same replacement as in the other handlers: the original exception appears only
				// in the trace, and the server sees only the socket ID.
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles a <see cref="ValidDialbackConnectionResponse"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(ValidDialbackConnectionResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void ValidDialbackConnectionResponseHandler(PacketTransaction pt)
		{
			ValidDialbackConnectionResponse pkt = WConvert.ToValidDialbackConnectionResponse(pt.Packet);
			try
			{
				this._s2sGateway.ValidateSocket(pkt.SocketID);
				OutgoingS2SSocket oSocket = null;
				// Valid connection responses resolve to an outgoing socket, like the error and
				// invalid connection responses.
				if(!this.Gateway.S2SSocketManager.TryGetOutgoingSocket(pkt.SocketID, out oSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				OutgoingDialbackNegotiator.ProcessPacket(oSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles a <see cref="ValidDialbackKeyResponse"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(ValidDialbackKeyResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void ValidDialbackKeyResponseHandler(PacketTransaction pt)
		{
			ValidDialbackKeyResponse pkt = WConvert.ToValidDialbackKeyResponse(pt.Packet);
			try
			{
				this.Gateway.ValidateSocket(pkt.SocketID);
				OutgoingS2SSocket oSocket = null;
				// Searches the outgoing table, unlike InvalidDialbackKeyResponseHandler, which
				// searches the incoming one.
				if(!this._s2sGateway.S2SSocketManager.TryGetOutgoingSocket(pkt.SocketID, out oSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				OutgoingDialbackNegotiator.ProcessPacket(oSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Handles a <see cref="VerifyDialbackKeyRequest"/> packet.
		/// </summary>
		/// <param name="pt">The incoming packet to process.</param>
		[HandlesPacketOfType(typeof(VerifyDialbackKeyRequest), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		protected void VerifyDialbackKeyRequestHandler(PacketTransaction pt)
		{
			VerifyDialbackKeyRequest pkt = WConvert.ToVerifyDialbackKeyRequest(pt.Packet);
			try
			{
				this.Gateway.ValidateSocket(pkt.SocketID);
				IncomingS2SSocket iSocket = null;
				// Verification requests need an existing incoming socket; unlike in
				// InitiateDialbackRequestHandler, none is created here.
				if(!this.Gateway.S2SSocketManager.TryGetIncomingSocket(pkt.SocketID, out iSocket))
				{
					throw new InvalidSocketIDException(pkt.SocketID);
				}
				IncomingDialbackNegotiator.ProcessPacket(iSocket, pkt, pt);
			}
			catch(XMPPException xmppEx)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID,
						xmppEx);
				}
				this.SessionManager.Server.HandleException(xmppEx);
			}
			catch(System.Exception ex)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(typeof(S2SGateway),
						"Error handling dialback negotiation packet on socket {0}: {1}",
						pkt.SocketID, ex);
				}
				this.SessionManager.Server.HandleException(
					new InternalServerErrorStreamException(pkt.SocketID));
			}
			finally
			{
				// Marked in finally, as in every handler here, so an exception reported above
				// still leaves the packet handled.
				pt.SetHandledTrueAllowFalse();
			}
		}
	}
}
