/*
 * Handles a request to cancel a room registration by removing the sender's reserved nick name. The
 * base class is built with None for both affiliation and role, and the work is done in the
 * ProcessAsRequiredAffiliation override, which receives the room. There the sender's bare JID
 * selects an affiliate; if it holds a reserved nick name, the name is removed and an IQ result is
 * returned, and otherwise an item-not-found error goes to the server's exception handler.
 */
using System;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
    public class IQRegisterRemoveHanlder : IQMUCBaseHandler
    {
        public IQRegisterRemoveHanlder( MultiUserChatGateway g ) : base( g, MUCAffiliationEnum.None, MUCRoleEnum.None ) { }

        [HandlesPacketOfType( typeof( RegisterRemoveRequest ) )]
        public void RegisterRemoveRequestHandler( PacketTransaction pt )
        {
            HandleMUCSetIQPacket( pt );
        }

        protected override void ProcessAsRequiredAffiliation( PacketTransaction pt, Room rm )
        {
            // The packet is read through its RegisterRequest view, which supplies From and is
            // echoed back in the IQ result.
            RegisterRequest p = WConvert.ToRegisterRequest(pt.Packet);

            // The lookup uses the bare JID, so a request from any resource of the same user
            // matches the affiliate.
            if (rm.Affiliates.Contains((p.From.BareJID)))
            {
                Affiliate a = rm.Affiliates[(p.From.BareJID)];

                if ( a.HasReservedNickName )
                {
                    //delete the nick name from the DB & update this instance
                    a.RemoveNickName();

                    //send the result to the requestor
                    SendAndForget( new IQResultResponse( p ) );
                }
                else //send an error stating this is not found
                {
                    // A missing affiliate and an affiliate without a reserved nick name report the
                    // same item-not-found error, with Continue passed as the action type.
                    SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Registration could not be found", p, PacketExceptionActionTypeEnum.Continue ) );
                }
            }
            else
            {
                SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Registration could not be found", p, PacketExceptionActionTypeEnum.Continue ) );
            }
        }
    }
}
