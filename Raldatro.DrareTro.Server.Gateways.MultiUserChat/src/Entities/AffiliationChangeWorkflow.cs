using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.MultiUserChat.Message;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	public class AffiliationChangeWorkflow
	{
		/// <summary>
		/// Returns false after an error has already been reported; true once every occupant of the
		/// affiliate has been updated.
		/// </summary>
		static public bool ChangeAffiliation(Packet p, Room rm, Affiliate affiliateToChange, MUCAffiliationEnum newAffiliation, MUCAffiliationEnum actorAffiliation, JabberID actor, string reason, PacketHandlerBase ph)
		{
			// The old value is captured before the change because the later invitation and role
			// rules depend on it.
			MUCAffiliationEnum oldAffiliation = affiliateToChange.Affiliation;
			if (affiliateToChange.Affiliation.Equals(MUCAffiliationEnum.Owner) && !actorAffiliation.Equals(MUCAffiliationEnum.Owner))
			{ //XEP-0045 8.6.1 example 96
				ph.SessionManager.Server.HandleException(new ForbiddenPacketException("Only an owner may change the affiliation of other owners", p, PacketExceptionActionTypeEnum.None));
				return false;
			}

			// Only an owner may grant the Admin or Owner affiliation.
			if (!actorAffiliation.Equals(MUCAffiliationEnum.Owner) && ((newAffiliation.Equals(MUCAffiliationEnum.Admin)) || (newAffiliation.Equals(MUCAffiliationEnum.Owner))))
			{
				ph.SessionManager.Server.HandleException(new ForbiddenPacketException(String.Format("You do not have permission to change the affiliation of {0} to {1}", affiliateToChange.BareJID, newAffiliation), p, PacketExceptionActionTypeEnum.None));
				return false;
			}
			// Users below Admin may only move non-admin, non-owner affiliates to Member or below.
			if (!MUCEnumHelper.HasRequiredAffiliation(actorAffiliation, MUCAffiliationEnum.Admin))
			{
				if ((newAffiliation.Equals(MUCAffiliationEnum.Admin)) || (newAffiliation.Equals(MUCAffiliationEnum.Owner)))
				{ //XEP-0045 8.6.1 example 97
					ph.SessionManager.Server.HandleException(new ForbiddenPacketException(String.Format("You do not have permission to change the affiliation of {0} to {1}", affiliateToChange.BareJID, newAffiliation), p, PacketExceptionActionTypeEnum.None));
					return false;
				}
				if (affiliateToChange.Affiliation.Equals(MUCAffiliationEnum.Owner) || affiliateToChange.Affiliation.Equals(MUCAffiliationEnum.Admin))
				{ //XEP-0045 8.6.1 example 98
					ph.SessionManager.Server.HandleException(new ForbiddenPacketException(String.Format("You do not have permission to change the affiliation of {0} to {1}", affiliateToChange.BareJID, newAffiliation), p, PacketExceptionActionTypeEnum.None));
					return false;
				}
			}
			// Demoting an owner fails when only one owner remains, so a room always keeps at least
			// one owner.
			if (oldAffiliation.Equals(MUCAffiliationEnum.Owner) && !newAffiliation.Equals(MUCAffiliationEnum.Owner))
			{ //Do not allow them to remove all owners from the room...someone must have control
				AffiliateDictionary owners = rm.Affiliates.GetAffiliates(MUCAffiliationEnum.Owner);
				if (owners.Count == 1)
				{ //The last owner
					ph.SessionManager.Server.HandleException(new ConflictPacketException("Unable to revoke ownership priveleges. You are the last owner in the room.", p, PacketExceptionActionTypeEnum.Modify));
					return false;
				}
			}
			// The affiliation is saved before occupant updates, so a failure partway leaves the
			// new affiliation stored.
			affiliateToChange.Affiliation = newAffiliation;
			affiliateToChange.Save();
			OccupantDictionary occupants = rm.Occupants.GetOccupants(affiliateToChange);
			// An invitation is sent only when an affiliate rises from below Member to Member or
			// above in a members-only room.
			if (rm.MembersOnly && !MUCEnumHelper.HasRequiredAffiliation(oldAffiliation, MUCAffiliationEnum.Member) && MUCEnumHelper.HasRequiredAffiliation(newAffiliation , MUCAffiliationEnum.Member))
			{ //XEP-#45 7.11 Invitation to Members Only Room
				InvitationMessage im = new InvitationMessage();
				im.To = affiliateToChange.BareJID;
				im.From = rm.JID;
				im.InvitationFrom = p.From;
				im.SocketID = -1;
				im.Password = rm.Password;
				ph.SendAndForget(im);
			}
			//Modify or Send new presence to all occupants...

			foreach (Occupant occ in occupants.Values)
			{
				// shouldContinue is true to continue; a false result from a role change aborts the
				// loop for the remaining occupants.
				bool shouldContinue = true;
				bool funnelInformation = false;
				
				OccupantAvailableResponse oar = occ.GetAvailablePresenceAsPacket();
				oar.ActorJID = actor.BareJID;
				oar.Reason = reason;
				
				switch (newAffiliation)
				{
					case MUCAffiliationEnum.Owner:
					case MUCAffiliationEnum.Admin:
						if (MUCEnumHelper.HasRequiredRole(occ.Role, MUCRoleEnum.Moderator))
						{//XEP-#45 9.7 Granting Moderator Privilege
							funnelInformation = true;
						}
						else
						{
							// Role changes send their own presence, so funneling is only done when
							// the role is left as it is.
							shouldContinue = RoleChangeWorkflow.ChangeRole(p, rm, occ, MUCRoleEnum.Moderator, actor, reason, ph, MUCStatusEnum.NoStatusCode);
						}
						break;
					case MUCAffiliationEnum.Member:
						if (MUCEnumHelper.HasRequiredAffiliation(oldAffiliation, MUCAffiliationEnum.Admin))
						{//XEP-#45 9.8 Revoking Moderator Privilege
							shouldContinue = RoleChangeWorkflow.ChangeRole(p, rm, occ, MUCRoleEnum.Participant, actor, reason, ph, MUCStatusEnum.NoStatusCode);
						}
						else
						{//XEP-#45 9.9 Granting Voice
							funnelInformation = true;
						}
						break;
				
					case MUCAffiliationEnum.Banned:
						//Must also remove them from the room.
						shouldContinue = RoleChangeWorkflow.BanOccupant(p, rm, occ, actor, reason, ph);
						break;
					
					case MUCAffiliationEnum.None:
						if (rm.MembersOnly) //response to your own affiliation change from member to none
							shouldContinue = RoleChangeWorkflow.ChangeRole(p, rm, occ, MUCRoleEnum.Banned, actor, reason, ph, MUCStatusEnum.RoomNoLongerMemberOnly);
						else if (MUCEnumHelper.HasRequiredAffiliation(oldAffiliation, MUCAffiliationEnum.Admin))
						{ //walking a former moderator down to a participant
							shouldContinue = RoleChangeWorkflow.ChangeRole(p, rm, occ, MUCRoleEnum.Participant, actor, reason, ph, MUCStatusEnum.NoStatusCode);
						}	
						else 
						{//walking a former participant all the way down to a visitor
							funnelInformation = true;
						}
						break;

				}
				if (!shouldContinue)
					return false;
				if (funnelInformation)
				{
					// Presence goes out with the actor's bare JID and the reason.
					PacketSend.BroadcastToOccupants(rm, occ, oar, ph);
					PacketSend.FunnelPresence(rm, occ, ph);
				}
			}
			return true;
		}
	}
}
