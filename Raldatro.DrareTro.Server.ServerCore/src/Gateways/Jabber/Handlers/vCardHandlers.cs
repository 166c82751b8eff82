/*
 * Serves vcard-temp get and set requests. Incoming requests and responses are passed to the base
 * IQ handler methods. The overrides below handle requests aimed at a bare local user JID, a full
 * JID with a resource, or the server itself. Reads go through GetAUsersVCard to the UserManager of
 * the target JID's server. Updates store the card under the sender's JID and answer with an empty
 * IQ result.
 */
using Trace=Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;

using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Feature("vcard-temp")]
	[Trace.Traceable(Trace.TraceLevel.Extended)]
	public class vCardHandlers : IQPacketHandlerBase
	{
		#region Construction
		public vCardHandlers( InProcessGatewayBase g )  : base (g)
		{
		}
		#endregion

		#region New Packet Handlers

		#region Request

		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.vCard.vCardRequest ) )]
		public void VCardRequestHandler( PacketTransaction pt )
		{
			this.BasicIQRequestHandler(pt);
		}



		/// <summary>
		/// Unlike the other handlers, updates are registered with extra mapping arguments,
		/// including the Client socket category.
		/// </summary>
		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.vCard.vCardUpdateRequest ), true, true, true, true, PacketMappingSocketCategoryEnum.Client )]
		public void VCardUpdateRequestHandler( PacketTransaction pt )
		{
			this.BasicIQRequestHandler(pt);
		}

		#endregion

		#region Response

		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.vCard.vCardResponse ) )]
		public void VCardResponseHandler( PacketTransaction pt )
		{
			BasicIQResponseHandler(pt);
		}
		#endregion

		#endregion

		/// <summary>
		/// Handles inbound iq requests directed towards a local user
		/// without a resource
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected override Core.IQ.IQResultPacket InboundIQRequestToLocalUserNoResource(Core.IQ.IQPacket p)
		{
			// Inbound is server receiving an IQ request from somewhere - 
			// Leave the To attribute set as-is.
			if(p is Core.IQ.vCard.vCardRequest )
			{
				// To is left unchanged, so GetAUsersVCard reads the card of the addressed user.
				return GetAUsersVCard( WConvert.TovCardRequest(p));
			}

			if(p is Core.IQ.vCard.vCardUpdateRequest)
			{
				// The UserManager is chosen by the To server, but the card is stored under p.From,
				// the sender's JID.
				Core.IQ.vCard.vCardUpdateRequest up = WConvert.TovCardUpdateRequest(p);
				UserManager m = SessionManager.GetUserManager( up.To.Server);
				m.SetVCard( p.From, up.VCard);
				return new Core.IQ.IQResultResponse(up);
			}
			// Other packet types produce no result here.
			return null;
		}

		protected override Core.IQ.IQResultPacket InboundIQRequestToLocalUserWithResource(Core.IQ.IQPacket p)
		{
			if(p is Core.IQ.vCard.vCardRequest )
			{
				return GetAUsersVCard( p as Core.IQ.vCard.vCardRequest);
			}
			// Updates addressed to a full JID with a resource are not handled here and fall
			// through to the base implementation.
			if(p is Core.IQ.vCard.vCardUpdateRequest)
			{
				// yikes - we cant do that.
				return base.InboundIQRequestToLocalUserWithResource(p);
			}
			return null;
		}

		/// <summary>
		/// Reads the card of the To JID. Without To, it reads the sender's bare JID, so such a
		/// request returns the sender's own card. The UserManager is picked by the server part of
		/// whichever JID was chosen.
		/// </summary>
		private Core.IQ.IQResultPacket GetAUsersVCard(Core.IQ.vCard.vCardRequest p)
		{

			JabberID id;
			if (p.HasToAttribute())
				id = p.To;
			else
				id = p.From.BareJID;
			

			UserManager m = SessionManager.GetUserManager( id.Server);
			Core.IQ.vCard.vCardResponse response = new Core.IQ.vCard.vCardResponse(p);
			response.VCard = m.GetVCard(id);
			
			return response;
		}

		/// <summary>
		/// Handles inbound iq request to the local server
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected override Core.IQ.IQResultPacket InboundIQRequestToServer(Core.IQ.IQPacket p)
		{
			// With a To address, a request to the server gets a card built from configuration
			// rather than a stored user card. It carries the server JID and the configured server
			// description.
			if(p is Core.IQ.vCard.vCardRequest && p.HasToAttribute())
			{
				Core.IQ.vCard.vCardRequest request = WConvert.TovCardRequest( p);
				Core.IQ.vCard.vCardResponse response = new Core.IQ.vCard.vCardResponse(request);
				UserManager m = Gateway.SessionManager.GetUserManager( request.To.Server );
				
				// build our vCard
				Core.IQ.vCard.VCard vCard = new Core.IQ.vCard.VCard();
				vCard.JabberID = request.To.ServerJID;
				vCard.Description = SessionManager.Server.Configuration.ServerDescription;

				response.VCard = vCard;

				return response;
			}

			// Without a To address, the request is treated as the sender asking for their own
			// card.
			if(p is Core.IQ.vCard.vCardRequest && !p.HasToAttribute())
			{
				return this.GetAUsersVCard(p as Core.IQ.vCard.vCardRequest);
			}

			// Same update path as for a bare local user: the card is stored under the sender's
			// JID.
			if(p is Core.IQ.vCard.vCardUpdateRequest)
			{
				Core.IQ.vCard.vCardUpdateRequest up = WConvert.TovCardUpdateRequest(p);
				UserManager m = SessionManager.GetUserManager( up.To.Server);
				m.SetVCard( p.From, up.VCard);
				return new Core.IQ.IQResultResponse(up);
			}
			
			// Any other packet is reported through HandleException as a not-implemented feature,
			// and no result is returned.
			SessionManager.Server.HandleException( new FeatureNotImplementedPacketException("Unknown vCard status", p)); 
			return null;
		}

	}
}
