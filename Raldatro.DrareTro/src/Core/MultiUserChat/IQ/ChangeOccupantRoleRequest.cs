using System;
using Raldatro.DrareTro.Base;

#pragma warning disable 1591

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ {
	public class ChangeOccupantRoleRequest : AdminSetRequest {

		public ChangeOccupantRoleRequest() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeOccupantRoleRequest"/> class.
		/// </summary>
		/// <param name="jidToChange">JID of occupant in room.</param>
		/// <param name="newRole">The new role.</param>
		/// <param name="reason">The reason.</param>
		/// <param name="toJID">To JID.</param>
		public ChangeOccupantRoleRequest(JabberID jidToChange, MUCRoleEnum newRole, string reason, JabberID toJID)
			: base(toJID) {
			AddItemToChange(jidToChange, newRole, reason);
		}

		/// <summary>
		/// A null array throws, but an empty array is accepted and produces a request with no
		/// items, whereas the JabberIDCollection overload rejects an empty collection.
		/// </summary>
		public ChangeOccupantRoleRequest(string[] nicks, MUCRoleEnum newRole, string reason, JabberID toJID)
			: base(toJID) {
			if (nicks == null) {
				throw new ArgumentNullException("nicks");
			}
			foreach (string nick in nicks) {
				AddItemToChange(nick, newRole, reason);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeOccupantRoleRequest"/> class.
		/// </summary>
		/// <param name="jidsToChange">List of occupant jids to change.</param>
		/// <param name="newRole">The new role.</param>
		/// <param name="reason">The reason.</param>
		/// <param name="toJID">To JID.</param>
		public ChangeOccupantRoleRequest(JabberIDCollection jidsToChange, MUCRoleEnum newRole, string reason, JabberID toJID)
			: base(toJID) {
			if (jidsToChange == null || jidsToChange.Count == 0) {
				throw new ArgumentException("jidsToChange must contain JabberIDs");
			}

			foreach (JabberID jid in jidsToChange) {
				AddItemToChange(jid, newRole, reason);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeOccupantRoleRequest"/> class.
		/// </summary>
		/// <param name="nick">The nick of occupant in room.</param>
		/// <param name="newRole">The new role.</param>
		/// <param name="reason">The reason.</param>
		/// <param name="toJID">To JID.</param>
		public ChangeOccupantRoleRequest(string nick, MUCRoleEnum newRole, string reason, JabberID toJID) : base(toJID) {
			AddItemToChange(nick, newRole, reason);
		}

		/// <summary>
		/// Adds the specified jid to the request along with a new role and a reason.
		/// </summary>
		/// <param name="jidToChange">The jid to change.</param>
		/// <param name="newRole">The new role.</param>
		/// <param name="reason">The reason.</param>
		public void AddItemToChange(JabberID jidToChange, MUCRoleEnum newRole, string reason) {
			// A null or empty JID is reported as ArgumentNullException. Only full JIDs are
			// accepted, because roles apply to occupants in the room.
			if (jidToChange == null || jidToChange.IsEmpty) {
				throw new ArgumentNullException("jidToChange");
			}
			if (!jidToChange.IsFullJID()) {
				throw new ArgumentException("jidToChange must be a Full JID");
			}
			if (newRole == MUCRoleEnum.NoValue) {
				throw new ArgumentException("newRole must have a value other than NoValue");
			}
			AdminItem item = new AdminItem();
			item.ItemJID = jidToChange;
			item.Role = newRole;
			item.Reason = reason;
			Items.Add(item);
		}

		/// <summary>
		/// Adds the specified nick to the request along with a new role and a reason.
		/// </summary>
		/// <param name="nickToChange">The nick to change.</param>
		/// <param name="newRole">The new role.</param>
		/// <param name="reason">The reason.</param>
		public void AddItemToChange(string nickToChange, MUCRoleEnum newRole, string reason) {
			// A null or empty nick is reported as ArgumentNullException. The item is keyed by
			// nick, with no JID set.
			if (nickToChange == null || nickToChange.Equals(string.Empty)) {
				throw new ArgumentNullException("nickToChange");
			}
			if (newRole == MUCRoleEnum.NoValue) {
				throw new ArgumentException("newRole must have a value other than NoValue");
			}
			AdminItem item = new AdminItem();
			item.NickName = nickToChange;
			item.Role = newRole;
			item.Reason = reason;
			Items.Add(item);
		}
	}
}
#pragma warning restore 1591
