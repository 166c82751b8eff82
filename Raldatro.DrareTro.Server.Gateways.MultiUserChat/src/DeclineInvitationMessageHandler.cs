using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Core.MultiUserChat.Message;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	public class DeclineInvitationMessageHandler : MUCMessagePacketHandlerBase
	{		
		/// <summary>
		/// This sets up the MUCPacketHandlerBase class along with it members.
		/// </summary>
		/// <param name="g">The MultiUserChatGateway.</param>
		public DeclineInvitationMessageHandler(MultiUserChatGateway g) : base(g)
		{
		}				

		[HandlesPacketOfType(typeof(DeclineInvitationMessage))]
		public void InvitiationMessageHandler(PacketTransaction pt)
		{			
      ProcessMessage(pt, false);
		}		

    /// <summary>
    /// Relays an invitee's refusal to the inviter if the inviter is still in the room; otherwise an
    /// item-not-found error is raised with cancel action.
    /// </summary>
    protected override void ProcessMUCMessage(Packet p, Room rm)
    {
			// Break up the packet
			DeclineInvitationMessage m = WConvert.ToDeclineInvitationMessage(p);
			if ( rm.Occupants.ContainsByFullJID(m.DeclineTo) )
			{
				Occupant o = rm.Occupants.GetItemByFullJID(m.DeclineTo);
				// A clone is edited so the inbound packet stays unchanged.
				DeclineInvitationMessage forwardedDecline = WConvert.ToDeclineInvitationMessage(p.Clone());
				// The decline now comes from the room on behalf of the refusing user, so the
				// target field is cleared and the refuser is recorded as the sender.
				forwardedDecline.DeclineTo = new JabberID();
				forwardedDecline.DeclineFrom = p.From;
				forwardedDecline.From = rm.JID;
				forwardedDecline.To = o.FullJID;
				// Reset so that delivery is routed by the new recipient rather than the socket the
				// decline arrived on.
				forwardedDecline.SocketID = -1;
				SendAndForget(forwardedDecline);
			}
			else
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "User {0} attempted to decline invitation to room {1} but the inviter is not in the room.", p.From, p.To);
				}
				SessionManager.Server.HandleException(new ItemNotFoundPacketException("The user that invited you is no longer an occupant of this room.", p, PacketExceptionActionTypeEnum.Cancel));
			}
    }
	}
}
