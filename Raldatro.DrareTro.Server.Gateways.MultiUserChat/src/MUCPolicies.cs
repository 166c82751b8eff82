/*
 * Answers MUC permission questions by mapping each one to a named server policy and asking the
 * session manager whether a full JID may perform it for a root domain. Room-creation checks choose
 * the persistent or non-persistent policy from the room's persistence setting. The global
 * affiliation is found by testing policies in a fixed order.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat {
	/// <summary>
	/// Private constructor and only const or static members, so it is never instantiated.
	/// </summary>
	public class MUCPolicies {
		/// <summary>
		/// These policy names are passed to SessionManager.CanUserPerformPolicy, and
		/// MultiUserChatCommand uses GlobalOwner as its policy name.
		/// </summary>
		public const string GlobalOwner = "MUCGlobalOwner";
		public const string GlobalAdmin ="MUCGlobalAdmin";
		public const string GlobalMember = "MUCGlobalMember";
		public const string GlobalOutcast = "MUCGlobalOutcast";
		public const string CreatePersistentRooms = "MUCCreatePersistentRooms";
		public const string CreateNonPersistentRooms = "MUCCreateNonPersistentRooms";

		private MUCPolicies(){}

		
		/// <summary>
		/// The submitted form's persistentroom field wins over the default form's, and if neither
		/// has it the room counts as non-persistent. For example, a request without the field and a
		/// default of true checks the persistent-room policy. A field of that name that is not a
		/// BooleanField throws InvalidCastException.
		/// </summary>
		public static bool CanUserConfigureRoom(JabberID realFullJID, DataForm roomConfig, DataForm defaultRoomConfig, string serviceRootDomain, SessionManager sm) {
			bool persistent = false;
			if (roomConfig.Fields.Contains("muc#roomconfig_persistentroom")) {
				persistent = ((BooleanField)roomConfig.Fields["muc#roomconfig_persistentroom"]).BoolValue;
			}
			else if (defaultRoomConfig.Fields.Contains("muc#roomconfig_persistentroom")){
				persistent = ((BooleanField)defaultRoomConfig.Fields["muc#roomconfig_persistentroom"]).BoolValue;
			}
			else{
				// Room does not have persistent room as an aspect
				persistent = false;
			}

			if (persistent) {
				return CanUserCreatePersistentRooms(realFullJID, serviceRootDomain, sm);
			}
			else {
				return CanUserCreateNonPersistentRooms(realFullJID, serviceRootDomain, sm);
			}
		}

		public static bool CanUserCreatePersistentRooms(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(CreatePersistentRooms, realFullJID, serviceRootDomain, sm);
		}

		public static bool CanUserCreateNonPersistentRooms(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(CreateNonPersistentRooms, realFullJID, serviceRootDomain, sm);
		}

		public static bool CanUserJoinRoom(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			// Joining is denied only by the GlobalOutcast policy, so a user who holds no policies
			// may join.
			return !CheckPolicy(GlobalOutcast, realFullJID, serviceRootDomain, sm);
		}

		public static bool IsGlobalOwner(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(GlobalOwner, realFullJID, serviceRootDomain, sm);
		}

		public static bool IsGlobalOwner(JabberID realFullJID, Room rm, SessionManager sm) {
			// Resolves the root domain from the room's service JID before checking the policy.
			return IsGlobalOwner(realFullJID, sm.GetRootDomainName(rm.ServiceJID.ToString()), sm);
		}

		public static bool IsGlobalAdmin(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(GlobalAdmin, realFullJID, serviceRootDomain, sm);
		}

		public static bool IsGlobalMember(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(GlobalMember, realFullJID, serviceRootDomain, sm);
		}

		public static bool IsGlobalOutcast(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			return CheckPolicy(GlobalOutcast, realFullJID, serviceRootDomain, sm);
		}

		private static bool CheckPolicy(string policyName, JabberID realFullJID, string serviceRootDomain, SessionManager sm){
			// A null or bare JID throws instead of returning false, so callers must pass the real
			// full JID, resource included.
			if (realFullJID == null) {
				throw new ArgumentNullException("realFullJID");
			}

			if (!realFullJID.IsFullJID()) {
				throw new ArgumentException("realFullJID must be a full JID");
			}

			return sm.CanUserPerformPolicy(serviceRootDomain, policyName, realFullJID);
		}

		public static MUCAffiliationEnum GetGlobalAffiliation(JabberID realFullJID, string serviceRootDomain, SessionManager sm) {
			// Outcast is tested first so it wins over any other global policy the same user holds.
			// Owner, Admin and Member follow in descending rank, with NoAffiliation as the
			// fallback. Each test is a separate policy lookup, up to four.
			if (IsGlobalOutcast(realFullJID, serviceRootDomain, sm)) {
				return MUCAffiliationEnum.Outcast;
			}
			else if (IsGlobalOwner(realFullJID, serviceRootDomain, sm)) {
				return MUCAffiliationEnum.Owner;
			}
			else if (IsGlobalAdmin(realFullJID, serviceRootDomain, sm)) {
				return MUCAffiliationEnum.Admin;
			}
			else if (IsGlobalMember(realFullJID, serviceRootDomain, sm)) {
				return MUCAffiliationEnum.Member;
			}
			else {
				return MUCAffiliationEnum.NoAffiliation;
			}
		}
	}
}
