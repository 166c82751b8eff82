/*
 * Converts multi-user chat affiliation, role and status enums to and from strings and ints, and
 * ranks affiliations and roles. The ParseAs methods map an int, or a string matched after
 * lowercasing, to an enum member and throw ArgumentOutOfRangeException for anything not listed.
 * The ToString methods go the other way, giving an empty string for NoValue and null for any value
 * not listed. GetHighestAffiliation, HasRequiredAffiliation and HasRequiredRole rank values by
 * explicit cases, never by their numeric enum values.
 */
using System;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Helper functions for the multi-user chat enumerations.
	/// </summary>
	public static class MUCEnumHelper
	{
		#region Helper Functions
        /// <summary>
        /// Returns lowercase names; NoValue gives an empty string, and any other value (for example
        /// an int cast outside the listed members) gives null.
        /// </summary>
        public static string AffiliationToString( MUCAffiliationEnum affiliation )
        {
            switch ( affiliation )
            {
                case MUCAffiliationEnum.owner:
                    return "owner";
                case MUCAffiliationEnum.admin:
                    return "admin";
                case MUCAffiliationEnum.member:
                    return "member";
                case MUCAffiliationEnum.outcast:
                    return "outcast";
                case MUCAffiliationEnum.none:
                    return "none";
				case MUCAffiliationEnum.NoValue:
					return String.Empty;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Traced cases: an outcast or owner first argument wins outright; admin against owner
        /// gives owner; member against admin gives admin; none against any of member, admin, owner
        /// or outcast gives the other; none against NoValue stays none. A first argument of
        /// NoValue, or any unlisted value, falls through and returns none.
        /// </summary>
        public static MUCAffiliationEnum GetHighestAffiliation( MUCAffiliationEnum affWithPriority, MUCAffiliationEnum otherAffiliation )
        {
            // Neither can be lower than None
            // Hierarchy: member < admin < owner < outcast

            if ( affWithPriority == MUCAffiliationEnum.outcast )
                return MUCAffiliationEnum.outcast;
            else if ( affWithPriority == MUCAffiliationEnum.owner )
                return MUCAffiliationEnum.owner;
			else if ( affWithPriority == MUCAffiliationEnum.admin )
			{
				// Admin gives way only to owner; against outcast, member or none the first
				// argument stays admin.
				if ( otherAffiliation == MUCAffiliationEnum.owner )
					return otherAffiliation;
				else
					return affWithPriority;
			}
			else if ( affWithPriority == MUCAffiliationEnum.member )
			{
				// Member gives way to admin or owner; against outcast or none it stays member.
				if ( otherAffiliation == MUCAffiliationEnum.admin || otherAffiliation == MUCAffiliationEnum.owner )
					return otherAffiliation;
				else
					return affWithPriority;
			}
			else if ( affWithPriority != MUCAffiliationEnum.none )
				return MUCAffiliationEnum.none;
			else // affWithPriority == MUCAffiliationEnum.none
			{
				// None gives way to every real affiliation, including outcast.
				if ( otherAffiliation == MUCAffiliationEnum.member || otherAffiliation == MUCAffiliationEnum.admin || otherAffiliation == MUCAffiliationEnum.owner || otherAffiliation == MUCAffiliationEnum.outcast )
					return otherAffiliation;
				else
					return affWithPriority;
				
			}
        }

        /// <summary>
        /// Extension method. Owner requires owner; admin accepts admin or owner; member accepts
        /// member, admin or owner. For example, outcast.HasRequiredAffiliation(member) is false. A
        /// required value of NoValue, or any unlisted value, is never met.
        /// </summary>
        public static bool HasRequiredAffiliation( this MUCAffiliationEnum affiliationInQuestion, MUCAffiliationEnum requiredAffiliation )
        {
            // if the return AffEnum level is > the parameter AffEnum level
            // Hierarchy: member < admin < owner

            switch (requiredAffiliation)
            {
                case MUCAffiliationEnum.member:
                    return affiliationInQuestion == MUCAffiliationEnum.admin || 
                        affiliationInQuestion == MUCAffiliationEnum.owner || 
                        affiliationInQuestion == MUCAffiliationEnum.member;
                case MUCAffiliationEnum.admin:                    
                    return affiliationInQuestion == MUCAffiliationEnum.admin || 
                        affiliationInQuestion == MUCAffiliationEnum.owner;
                case MUCAffiliationEnum.owner:
                    return affiliationInQuestion == MUCAffiliationEnum.owner;
                // Requiring outcast is met by every listed affiliation except NoValue.
                case MUCAffiliationEnum.outcast:
                    return affiliationInQuestion == MUCAffiliationEnum.admin || 
                        affiliationInQuestion == MUCAffiliationEnum.owner || 
                        affiliationInQuestion == MUCAffiliationEnum.member || 
                        affiliationInQuestion == MUCAffiliationEnum.none || 
                        affiliationInQuestion == MUCAffiliationEnum.outcast;
                // Requiring none is met by everything except outcast and NoValue.
                case MUCAffiliationEnum.none:
                    return affiliationInQuestion == MUCAffiliationEnum.admin || 
                        affiliationInQuestion == MUCAffiliationEnum.owner || 
                        affiliationInQuestion == MUCAffiliationEnum.member ||
                        affiliationInQuestion == MUCAffiliationEnum.none;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Ranks moderator above participant above visitor. A role of none or NoValue meets no
        /// requirement, and requiring none, NoValue or an unlisted role always returns false.
        /// </summary>
        public static bool HasRequiredRole( MUCRoleEnum roleInQuestion, MUCRoleEnum requiredRole )
        {
            switch ( requiredRole )
            {
                case MUCRoleEnum.moderator:
                    return roleInQuestion == MUCRoleEnum.moderator;
                case MUCRoleEnum.participant:
                    return roleInQuestion == MUCRoleEnum.moderator || roleInQuestion == MUCRoleEnum.participant;
                case MUCRoleEnum.visitor:
                    return roleInQuestion == MUCRoleEnum.moderator || roleInQuestion == MUCRoleEnum.participant || roleInQuestion == MUCRoleEnum.visitor;
                default:
                    return false;
            }
        }

		public static MUCAffiliationEnum ParseAsAffiliation( int affiliation )
		{
			// Casting an int to an enum never fails, so values outside the listed members are
			// caught by the default branch.
			switch ( ( MUCAffiliationEnum ) affiliation )
			{
				case MUCAffiliationEnum.owner:
					return MUCAffiliationEnum.owner;
				case MUCAffiliationEnum.admin:
					return MUCAffiliationEnum.admin;
				case MUCAffiliationEnum.member:
					return MUCAffiliationEnum.member;
				case MUCAffiliationEnum.outcast:
					return MUCAffiliationEnum.outcast;
				case MUCAffiliationEnum.none:
					return MUCAffiliationEnum.none;
				case MUCAffiliationEnum.NoValue:
					return MUCAffiliationEnum.NoValue;
				default:
					throw new System.ArgumentOutOfRangeException( "affiliation" );
			}
		}

        public static MUCAffiliationEnum ParseAsAffiliation( string affiliation )
        {
            // Matching is done on the lowercased input; a null argument throws
            // NullReferenceException from ToLower.
            switch ( affiliation.ToLower() )
            {
                case "owner":
                    return MUCAffiliationEnum.owner;
                case "admin":
                    return MUCAffiliationEnum.admin;
                case "member":
                    return MUCAffiliationEnum.member;
                case "outcast":
                    return MUCAffiliationEnum.outcast;
                case "none":
                    return MUCAffiliationEnum.none;
				case "NoValue":
				case "":
					// An empty string maps to NoValue, the inverse of AffiliationToString.
					return MUCAffiliationEnum.NoValue;
                default:
					throw new System.ArgumentOutOfRangeException( "affiliation" );
            }
        }

		public static MUCRoleEnum ParseAsRole( int role )
		{
			switch ( ( MUCRoleEnum ) role )
			{
				case MUCRoleEnum.moderator:
					return MUCRoleEnum.moderator;
				case MUCRoleEnum.participant:
					return MUCRoleEnum.participant;
				case MUCRoleEnum.visitor:
					return MUCRoleEnum.visitor;
				case MUCRoleEnum.none:
					return MUCRoleEnum.none;
				case MUCRoleEnum.NoValue:
					return MUCRoleEnum.NoValue;
				default:
					throw new System.ArgumentOutOfRangeException( "role" );
			}
		}
		
        public static MUCRoleEnum ParseAsRole( string role )
        {
            // Same lowercasing match as ParseAsAffiliation; an empty string gives NoValue.
            switch ( role.ToLower() )
            {
                case "moderator":
                    return MUCRoleEnum.moderator;
                case "participant":
                    return MUCRoleEnum.participant;
                case "visitor":
                    return MUCRoleEnum.visitor;
                case "none":
                    return MUCRoleEnum.none;
                case "NoValue":
	            case "":
					return MUCRoleEnum.NoValue;
                default:
					throw new System.ArgumentOutOfRangeException( "role" );
            }
        }

        public static MUCStatusEnum ParseAsStatus( int status )
        {
            // The int is cast to MUCStatusEnum and must equal one of the listed members; anything
            // else throws.
            switch ( ( MUCStatusEnum ) status )
            {
                case MUCStatusEnum.RoomIsNonAnonymous:
                    return MUCStatusEnum.RoomIsNonAnonymous;
                case MUCStatusEnum.AffiliateAffiliationChanged:
                    return MUCStatusEnum.AffiliateAffiliationChanged;
                case MUCStatusEnum.AffiliateBannedFromRoom:
                    return MUCStatusEnum.AffiliateBannedFromRoom;
                case MUCStatusEnum.RoomShowsUnavailableMembers:
                    return MUCStatusEnum.RoomShowsUnavailableMembers;
                case MUCStatusEnum.OccupantNewNickName:
                    return MUCStatusEnum.OccupantNewNickName;
                case MUCStatusEnum.OccupantKickedFromRoom:
                    return MUCStatusEnum.OccupantKickedFromRoom;
                case MUCStatusEnum.OccupantRemovedAffiliationChange:
                    return MUCStatusEnum.OccupantRemovedAffiliationChange;
                case MUCStatusEnum.RoomDoesNotShowUnavailbleMembers:
                    return MUCStatusEnum.RoomDoesNotShowUnavailbleMembers;
                case MUCStatusEnum.OccupantRemovedMembersOnlyRoom:
                    return MUCStatusEnum.OccupantRemovedMembersOnlyRoom;
                case MUCStatusEnum.OccupantRemovedSystemShutdown:
                    return MUCStatusEnum.OccupantRemovedSystemShutdown;
                case MUCStatusEnum.RoomConfigurationChanged:
                    return MUCStatusEnum.RoomConfigurationChanged;
                case MUCStatusEnum.RoomCreated:
                    return MUCStatusEnum.RoomCreated;
                case MUCStatusEnum.NoValue:
                    return MUCStatusEnum.NoValue;
                default:
                    throw new ArgumentOutOfRangeException( "status" );
            }
        }

        /// <summary>
        /// Its output for each listed role is read back to the same member by ParseAsRole(string).
        /// </summary>
        public static string RoleToString( MUCRoleEnum role )
        {
            switch ( role )
            {
                case MUCRoleEnum.moderator:
                    return "moderator";
                case MUCRoleEnum.participant:
                    return "participant";
                case MUCRoleEnum.visitor:
                    return "visitor";
                case MUCRoleEnum.none:
                    return "none";
                case MUCRoleEnum.NoValue:
                    return String.Empty;
                default:
                    return null;
            }
        }
		#endregion
	}
}
