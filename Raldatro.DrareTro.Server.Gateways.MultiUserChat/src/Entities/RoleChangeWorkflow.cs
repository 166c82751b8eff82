/*
 * Carries out moderator actions on a room occupant: plain role changes, kicks and bans all end in
 * the eight-argument ChangeRole, which differ only in the target role and status code passed. That
 * method checks the affiliations of the actor and the target. It then either removes the occupant
 * (role None) by broadcasting an unavailable presence, calling OccupantParted and adjusting the
 * local or remote occupant counter, or it saves the new role and broadcasts an available presence.
 * Refusals go to the server's exception handler and return false; success returns true.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	public class RoleChangeWorkflow
	{
 		/// <summary>
 		/// Passes MUCStatusEnum.None, so called with MUCRoleEnum.None this acts as a kick: the
 		/// status defaults to OccupantHasBeenKickedFromTheRoom further down.
 		/// </summary>
 		public static bool ChangeRole( Packet p, Room rm, Occupant occupantToChange, MUCRoleEnum newRole, JabberID actor, string reason, PacketHandlerBase ph )
 		{
			return ChangeRole( p, rm, occupantToChange, newRole, actor, reason, ph, MUCStatusEnum.None );
		}
	
 		/// <summary>
 		/// Ban and kick both set the role to None; only the status code carried in the unavailable
 		/// presence tells them apart.
 		/// </summary>
 		public static bool BanOccupant( Packet p, Room rm, Occupant occupantToBan, JabberID actor, string reason, PacketHandlerBase ph )
 		{
			return ChangeRole( 	p, rm, occupantToBan, 
								MUCRoleEnum.None, actor, 
								reason, ph, 
								MUCStatusEnum.OccupantIsNoLongerAllowedToEnterThisRoom );
		}
		
 		public static bool KickOccupant( Packet p, Room rm, Occupant occupantToKick, JabberID actor, string reason, PacketHandlerBase ph )
		{
			return ChangeRole( 	p, rm, occupantToKick, 
								MUCRoleEnum.None, actor, 
								reason, 
								ph, MUCStatusEnum.OccupantHasBeenKickedFromTheRoom );
		}
	
		public static bool ChangeRole( Packet p, Room rm, Occupant occupantToChange, MUCRoleEnum newRole, JabberID actor, string reason, PacketHandlerBase ph, MUCStatusEnum changeStatus )
		{
			//Make sure we are allowed to change the role
			MUCAffiliationEnum occupantToChangeAffiliation = rm.GetAffiliation( occupantToChange, ph.SessionManager );
			MUCAffiliationEnum actorAffiliation = rm.GetAffiliation( actor, ph.SessionManager );
		
			// The owner/admin guard is skipped only when the target role is Moderator, so owners
			// and admins can be made moderators but cannot be demoted or kicked here.
			if ( newRole != MUCRoleEnum.Moderator )
			{	
				//Owners and admins role cannot be changed this way
				if (  occupantToChangeAffiliation == MUCAffiliationEnum.Owner ||
						occupantToChangeAffiliation == MUCAffiliationEnum.Admin )
				{
					ph.SessionManager.Server.HandleException( new NotAllowedPacketException( "You cannot change the role of an owner or admin", p, PacketExceptionActionTypeEnum.Cancel ) );
					return false;
				}
			}
				
			//Client is trying to change role of an occupant with higher affiliation or same affiliation (They must be an admin or owner )
			if ( !actorAffiliation.HasRequiredAffiliation( occupantToChangeAffiliation ) )
			{
				// Reached when HasRequiredAffiliation says the actor's affiliation does not cover
				// the target's; this refusal uses the Auth action, unlike the Cancel used by the
				// other checks.
				ph.SessionManager.Server.HandleException( new NotAllowedPacketException( "A higher affiliation is required to change this occupant's role", p, PacketExceptionActionTypeEnum.Auth));
				return false;
			}
		
			// Role None means the occupant leaves the room rather than getting a new role.
			if ( newRole == MUCRoleEnum.None ) //KICK or BAN This guy
			{
				//Safety check to make sure a moderator with admin affiliation or higher isn't kicked
				if ( occupantToChange.Role == MUCRoleEnum.Moderator && occupantToChangeAffiliation.HasRequiredAffiliation( MUCAffiliationEnum.Admin ) )
				{
					ph.SessionManager.Server.HandleException( new NotAllowedPacketException( "The occupant cannot be kicked", p, PacketExceptionActionTypeEnum.Cancel ) );
					return false;
				}
			
				OccupantUnavailableResponse kickedPresence = new OccupantUnavailableResponse();
				kickedPresence.Reason = reason;
				kickedPresence.ActorJID = actor.BareJID;
				kickedPresence.Affiliation = occupantToChangeAffiliation;
				kickedPresence.Role = newRole;
				
				// A status of None means a kick; an explicit status, such as the ban code, is used
				// as given.
				if ( changeStatus == MUCStatusEnum.None )
				{
					kickedPresence.StatusCode = MUCStatusEnum.OccupantHasBeenKickedFromTheRoom;
				}
				else
				{
					kickedPresence.StatusCode = changeStatus;
				}
				
				// The presence is broadcast before OccupantParted is called for the occupant.
				PacketSend.BroadcastToOccupants( rm, occupantToChange, kickedPresence, ph );
				
				rm.OccupantParted( occupantToChange );
				
				//Performance Counter Update
				if ( ph.SessionManager.IsDomainSupported( occupantToChange.FullJID.Server ) )
				{
					// The counter is chosen by whether the occupant's server domain is one the
					// session manager supports.
					MUCPerformanceMonitors.Instance.LocalOccupantDecrement();
				}
				else
				{
					MUCPerformanceMonitors.Instance.RemoteOccupantDecrement();
				}
			}
			else
			{
				// The role is set and saved before the presence packet is built from the occupant.
				occupantToChange.Role = newRole;
				occupantToChange.Save();


				// send the available role change presence
				

				OccupantAvailableResponse newPres = occupantToChange.GetAvailablePresenceAsPacket();
				// For a plain role change this status is None.
				newPres.StatusCode = changeStatus;
				newPres.ActorJID = actor.BareJID;
				newPres.Reason = reason;
				
				PacketSend.BroadcastToOccupants( rm, occupantToChange, newPres, ph );
				
				PacketSend.FunnelPresence( rm, occupantToChange, ph );
			}
		
			return true;	
		}
	}
}
