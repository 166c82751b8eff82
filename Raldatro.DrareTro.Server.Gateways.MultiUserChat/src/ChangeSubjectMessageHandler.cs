/*
 * Handles room subject-change messages. The attributed entry method passes each transaction to the
 * base class's ProcessMessage, and the ProcessMUCMessage override receives the packet, the room
 * and the sending occupant. A change is refused only when the room disallows subject changes and
 * the sender's role also fails the Moderator check. Refusals go to the server's exception handler
 * as a forbidden packet. Accepted changes update the room's subject and are then broadcast to the
 * occupants.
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
	public class ChangeSubjectMessageHandler : MUCMessagePacketHandlerBase
	{
		public ChangeSubjectMessageHandler(MultiUserChatGateway g):base(g)
		{
		}

		[HandlesPacketOfType(typeof(ChangeSubjectMessage))]	
		public void ChangeSubjectMessageHandlerMethod(PacketTransaction pt)
		{
			ProcessMessage(pt, true);
		}

		#region PacketHandlerBase Overrides
		protected override void ProcessMUCMessage(Packet p, Room rm, Occupant sendingOccupant) 
		{
			ChangeSubjectMessage cs=WConvert.ToChangeSubjectMessage(p);
			// Both tests must fail to refuse. With AllowChangeSubject false, a sender passing the
			// Moderator check is still allowed. With it true, any role is allowed.
			if(!rm.AllowChangeSubject && !MUCEnumHelper.HasRequiredRole(sendingOccupant.Role, MUCRoleEnum.Moderator)) // is allow change subject enabled, does the user have right to change subject
			{
				if(WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Unauthorized user {0} attempted to change subject in room {1}", p.From, p.To);

				// NoAction reports the refusal without any further step, and the room subject is
				// left untouched.
				SessionManager.Server.HandleException(new ForbiddenPacketException("You are not allowed to change the subject in this room", p, PacketExceptionActionTypeEnum.NoAction));
			}
			else
			{
				// The room's subject is stored, along with the sender's JID, before the packet is
				// relayed.
				rm.ChangeSubject(cs.Subject, sendingOccupant.OccupantJID);
				PacketSend.BroadcastToOccupants(rm, sendingOccupant, p, this);
			}
		}
		#endregion
	}
}
