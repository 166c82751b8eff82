/*
 * Answers a client's XMPP session request by opening the session only once the socket is
 * authenticated and resource bound. It acknowledges with an IQ result sent from the socket's
 * domain and records the session stream feature as applied.
 */
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Session;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	public class SessionRequestHandler : PacketHandlerBase
	{
		public SessionRequestHandler(XMPPGateway gw) : base(gw)
		{
		}

		[HandlesPacketOfType(typeof(SessionRequest), false)]
		public void SessionRequestHandlerMethod(PacketTransaction pt)
		{
			SessionRequest req = WConvert.ToSessionRequest(pt.Packet);
			try
			{
				if(SessionManager.IsAuthenticateAndIsResourceBound(req.SocketID)
					&& !SessionManager.IsSessionEstablished(req.SocketID))
				{
					SessionManager.EstablishSession(req.SocketID);
					IQResultResponse ack = new IQResultResponse(req.From, new JabberID(SessionManager.GetDomain(req.SocketID)), req.ID, req.SocketID);
					SendAndForget(ack);

					SessionManager.StreamFeatureApplied(req.SocketID, SessionStreamFeature.Name);
				}
				else if(SessionManager.IsSessionEstablished(req.SocketID))
				{
					SessionManager.Server.HandleException(
						new BadRequestPacketException("Session already established.", req, PacketExceptionActionTypeEnum.Warning));
				}
				else
				{
					SessionManager.Server.HandleException(
						new ForbiddenPacketException("Session either not authenticated or not resource bound.", req, PacketExceptionActionTypeEnum.Warning));
				}
			}
			finally
			{
				// Runs on every path, including exceptions, so the transaction is marked handled
				// whatever the outcome.
				pt.SetHandledTrueAllowFalse();
			}
		}
	}
}
