/*
 * Relays groupchat messages to a room's occupants when the sender may speak. The attributed entry
 * method hands the transaction to the base ProcessMessage, and the ProcessMUCMessage override
 * decides by role. Moderators and participants may always post, visitors may post only in rooms
 * that are not moderated, and any other role is refused. Refusals are sent to the server's
 * exception handler as a forbidden packet with NoAction.
 */
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	public class GroupChatMessageHandler : MUCMessagePacketHandlerBase
	{
		public GroupChatMessageHandler(MultiUserChatGateway g):base(g)
		{
		}

		#region Packet Handler
		[HandlesPacketOfType(typeof(GroupChatMessage))]		
		public void GroupChatMessagePacketHandler(PacketTransaction pt)
		{
			ProcessMessage(pt, true);
		}
		#endregion

		#region PacketHandlerBase Overrides
		protected override void ProcessMUCMessage(Packet p, Room rm, Occupant sendingOccupant) 
		{
			// isOwner ends up true exactly when the sender is allowed to post to the room.
			bool isOwner=false;
			switch(sendingOccupant.Role)
			{
				case MUCRoleEnum.Moderator:
				case MUCRoleEnum.Participant:
					isOwner=true;
					break;
				case MUCRoleEnum.Visitor:
					// A Visitor in a moderated room gets false and is refused. The same Visitor in
					// an unmoderated room gets true and the message is broadcast.
					isOwner=!rm.Moderated;		// Visitor is a participant if room is not Moderated
					break;
				// Any role value not listed above is refused.
				default:
					isOwner=false;
					break;
			}
			if(isOwner)
			{
				if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Broadcasting received groupchat message from {0}: {1}", sendingOccupant.OccupantJID, p);
				PacketSend.BroadcastToOccupants(rm, sendingOccupant, p, this);
			}
			else
			{
				if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Unauthorized user {0} attempted to send message to room {1}", p.From, p.To);

				SessionManager.Server.HandleException(new ForbiddenPacketException("You are not allowed to send messages to this room", p, PacketExceptionActionTypeEnum.NoAction));
			}
		}
		#endregion
	}
}
