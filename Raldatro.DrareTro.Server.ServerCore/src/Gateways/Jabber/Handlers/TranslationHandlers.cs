/*
 * Handles a client's presence that announces a translation service. The handler rejects packets
 * that arrive over a server-to-server connection or that carry a to address. Otherwise it marks
 * the sender available and registers it as the translator for its domain. The finally block marks
 * the transaction handled on every path, including rejections and exceptions.
 */
#region using directives


using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Translation;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;


#endregion


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.verbose)]
	public class TranslationHandlers : PresencePacketHandlerBase
	{
		// Constructor
		#region Ctor
		public TranslationHandlers(InProcessGatewayBase g)
			: base (g)
		{
		}
		#endregion

		#region Presence Handlers
		[HandlesPacketOfType(typeof (TranslationServiceAvailableRequest))]
		protected void TranslationServiceAvailableRequestHandler (PacketTransaction pt)
		{
			TranslationServiceAvailableRequest w = pt.Packet as TranslationServiceAvailableRequest;
			
			try 
			{
				// Remote servers may not register translators. The error is reported, and the
				// return still runs the finally block, so the packet counts as handled.
				if (S2SGateway.IsPacketFromS2SConnection(w, SessionManager))
				{
					SessionManager.Server.HandleException(new ServiceUnavailablePacketException("Translation Services must be local.", w));
					// skip prodessing, but mark handled...
					return;
				}

				if (w.HasToAttribute())
				{
					SessionManager.Server.HandleException(new BadRequestPacketException("No [to] Address allowed on Translation Availability.", w));
					// skip prodessing, but mark handled...
					return;
				}
				
				/**
				 * This packet was sent from a client/user.
				 * Check packet and add translation service
				 * to the server
				 **/	
				JabberID sJID = SessionManager.GetJID(w.SocketID);
				// The sender's JID comes from its socket, not from the packet, and it is marked
				// available before it is registered as the translator.
				SessionManager.UpdateJIDPresenceAvailable(sJID, w.SocketID, w);

				// Insert the discovery object into a JabberIDDOmain object
				JabberIDDomain jDom = new JabberIDDomain (SessionManager.GetDomain(w.SocketID));

				TranslatorService translation = new TranslatorService ();
				translation.Translator = sJID;

				SessionManager.AddTranslationServiceToDomain (jDom, translation);
			}
			finally 
			{
				// yap, handled.
				pt.SetHandledTrueAllowFalse();
			}
		}
		#endregion
	}
}
