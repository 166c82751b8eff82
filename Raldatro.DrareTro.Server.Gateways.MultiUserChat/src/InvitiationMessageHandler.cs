/*
 * Handles MUC invitation messages. The entry point runs the shared ProcessMessage path under the
 * room's writer lock. That path finds the room and the sending occupant, then calls
 * ProcessMUCMessage here. This override checks whether the sender may invite, can add the invitee
 * to a members-only room's member list, and forwards a rewritten invitation from the room to the
 * invitee.
 */
using System;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	#region InvitiationMessageHandler
	public class InvitationMessageHandler : MUCMessagePacketHandlerBase
	{

		#region Constructors (1) 

		public InvitationMessageHandler(MultiUserChatGateway g)
			: base(g)
		{
		}

		#endregion 

		#region Methods (2) 

		// Public Methods (1) 

        /// <summary>
        /// Handles Invitation messages
        /// </summary>
		[HandlesPacketOfType(typeof(InvitationMessage))]
		public void InvitiationMessageHandler(PacketTransaction pt)
		{
			// A writer lock is requested because this handler can change and save room and
			// affiliate state.
			ProcessMessage(pt, true);
		}
		// Protected Methods (1) 

		/// <summary>
		/// Used to actually process a Message
		/// </summary>
		protected override void ProcessMUCMessage( Packet p, Room rm, Occupant sendingOccupant)
		{
			InvitationMessage invitation = WConvert.ToInvitationMessage(p);

			#region Trigger September 13, 2004

			// The room is saved only when the invitation turns Continued on and the room does not
			// have it yet. This avoids a needless save.
			if(invitation.Continued && !rm.Continued)
			{
				rm.Continued = true;
				rm.Save();
			}

			#endregion

			bool permission = true;
			
			// Permission stays true for open rooms that allow invites. Otherwise the sender needs
			// at least Admin affiliation.
			if(rm.MembersOnly || !rm.AllowInvites)
			{
				//check for permission
				MUCAffiliationEnum sendingOccupantAffiliation = rm.GetAffiliation(sendingOccupant, SessionManager);
				
				permission = MUCEnumHelper.HasRequiredAffiliation(sendingOccupantAffiliation, MUCAffiliationEnum.Admin);
				
				if(rm.MembersOnly)
				{
					//add newly invited occupant to the room's member list.
					if(permission)
					{
						Affiliate affiliate = null;
						// An existing affiliate below Member is raised to Member, and higher
						// affiliations are left as they are. A new invitee is added as a Member
						// with a reason. Either way the affiliate is saved.
						if(rm.Affiliates.Contains(invitation.InvitationTo.BareJID))
						{
							affiliate = rm.Affiliates[invitation.InvitationTo.BareJID];
							if( !MUCEnumHelper.HasRequiredAffiliation(affiliate.Affiliation, MUCAffiliationEnum.Member))
							{
								affiliate.Affiliation = MUCAffiliationEnum.Member;
							}
						}
						else
						{
							affiliate = rm.AddAffiliate(invitation.InvitationTo.BareJID);
							affiliate.ReasonForAffiliation = "Invited to Room";
							affiliate.Affiliation = MUCAffiliationEnum.Member;	
						}

						affiliate.Save();
					}
				}
			}

			bool hasAlreadyBeenInvited = false;
			
			if(permission)
			{
				// An invitee already in the room, matched by full or bare JID, gets no invitation
				// and no error.
				if(rm.Occupants.ContainsByFullJID(invitation.InvitationTo) || rm.Occupants.ContainsByBareJID(invitation.InvitationTo))
				{
					hasAlreadyBeenInvited = true;
				}
			}
			
			if(permission && !hasAlreadyBeenInvited)
			{
				// The changes go to a clone, not to p. The invite is addressed to the invitee and
				// sent from the room JID. It names the sender's full JID as inviter, clears
				// InvitationTo, sets SocketID to -1 and carries the room password.
				InvitationMessage invite = WConvert.ToInvitationMessage(p.Clone());
				invite.To = invitation.InvitationTo;
				invite.From = rm.JID;
				invite.InvitationTo = new JabberID();
				invite.InvitationFrom = sendingOccupant.FullJID;
				invite.SocketID = -1;
				invite.Password = rm.Password;
				
				SendAndForget(invite);
			}
			else if(hasAlreadyBeenInvited) //invitee is already in the room, so cancel invitation silently.
			{
				return;
			}
			else
			{
				if(WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "User {0} attempted to send invitation message to the room {1}", p.From, p.To); }

				// A refused sender gets a Forbidden error with CancelUnbindSession.
				SessionManager.Server.HandleException(new ForbiddenPacketException("You are not allowed to send invitation messages to this room", p, PacketExceptionActionTypeEnum.CancelUnbindSession));
				return;
			}
		}
		#endregion 
	}//class InvitiationMessageHandler
	#endregion
}
