/*
 * Handles an owner cancelling room configuration. It always acknowledges with an IQ result first.
 * Only if the room is still locked, meaning it was never submitted, it then tells the requesting
 * occupant they have left, with role and affiliation None and a cancellation reason, and destroys
 * the room.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[ Traceable(TraceLevel.Finest) ]
	public class IQCancelRoomConfigurationHandler : IQMUCBaseOwnerHandler
	{
		public IQCancelRoomConfigurationHandler(MultiUserChatGateway gw) : base(gw) {}

		[ HandlesPacketOfType(typeof(RoomCancelConfigurationRequest)) ]
		public void RoomCancelConfigurationRequestPacketHanlder(PacketTransaction pt) {HandleMUCSetIQPacket(pt);}
		

		protected override void ProcessAsOwner(PacketTransaction pt, Room rm)
		{
			RoomCancelConfigurationRequest	configRequest = WConvert.ToRoomCancelConfigurationRequest(pt.Packet);
			
			IQResultResponse				respPacket;


			respPacket = new IQResultResponse(configRequest.From, configRequest.To, configRequest.ID, -1); 
			SendAndForget(respPacket); 

			
			if(rm.Locked)
			{
				//
				// This is a room that has not been submitted
				//
				if(rm.Occupants.ContainsByFullJID(configRequest.From))
				{
					Occupant							o;
					OccupantUnavailableResponse			p; 

					// Only the requester is notified, because a locked room holds only its creator
					// at this point.
					o					= rm.Occupants.GetItemByFullJID(configRequest.From);

					p					= o.GetUnavailablePresenceAsPacket();
					p.To				= o.FullJID; 
					p.From				= o.OccupantJID;
					p.Affiliation		= MUCAffiliationEnum.None;
					p.Role				= MUCRoleEnum.None;
					p.DestroyReason		= "Canceled initial room configuration";

					SendAndForget(p); 
				}


				// Destroyed even if the requester was not found among the occupants.
				rm.Destroy(); 
			}
		}
	}

}
