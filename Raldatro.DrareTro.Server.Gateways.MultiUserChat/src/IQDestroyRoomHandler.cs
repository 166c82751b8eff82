/*
 * Handles a request to destroy a multi-user chat room. The packet goes to the base class's set-IQ
 * handling, which reaches the ProcessAsOwner override with the room. There each current occupant
 * is sent an unavailable presence carrying the destroy flag, the reason and any alternate venue;
 * the requester then gets an IQ result, and only after that is the room destroyed.
 */
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
    [Traceable( Raldatro.Trace.TraceLevel.Verbose )]
    public class IQDestroyRoomHandler : IQMUCBaseOwnerHandler
    {
        public IQDestroyRoomHandler( MultiUserChatGateway gw ) : base( gw ) { }

        [HandlesPacketOfType( typeof( DestroyRoomRequest ) )]
        public void DestroyRoomRequestHandler( PacketTransaction pt )
        {
            HandleMUCSetIQPacket( pt );
        }

        protected override void ProcessAsOwner( PacketTransaction pt, Room rm )
        {
            DestroyRoomRequest p = WConvert.ToDestroyRoomRequest( pt.Packet );
            OccupantUnavailableResponse response;

            // Each occupant is addressed at its real full JID from its own in-room JID, with
            // affiliation and role None, so every client sees itself removed.
            foreach ( Occupant o in rm.Occupants.Values )
            {
                //create the destroy room response
                response = new OccupantUnavailableResponse();
                response.From = o.OccupantJID;
                response.To = o.FullJID;
                response.Affiliation = MUCAffiliationEnum.None;
                response.Role = MUCRoleEnum.None;
                response.Destroy = true;
                response.DestroyReason = p.DestroyReason;
                response.AlternateVenueJID = p.AlternateVenueJID;

                //send this to the occupant
                SendAndForget( response );
            }

            //send a result back to the user
            SendAndForget( new IQResultResponse( p ) );

            // Destroy runs last, so the occupant list stays intact while the notices and the
            // result are sent.
            rm.Destroy();
        }
    }
}
