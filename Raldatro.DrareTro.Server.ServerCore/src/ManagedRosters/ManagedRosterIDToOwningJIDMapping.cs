/*
 * Keeps an in-memory index of who owns each managed roster, keyed by roster ID, with three kinds
 * of owner: bare user JIDs, parent roster IDs and role names. Role owners are also mirrored into a
 * role-and-domain to roster index, so the reverse question of which rosters a role owns can be
 * answered. One reader-writer lock guards both structures: adds and removes take the writer lock
 * and lookups take the reader lock. Adds ignore duplicates, and removals drop a roster's entry
 * once all three of its owner lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
	[Traceable(TraceLevel.General)]
	internal sealed class ManagedRosterIDToOwningJIDMapping
	{
		/// <summary>
		/// An entry exists only while at least one owner of any kind is recorded for that roster
		/// ID.
		/// </summary>
		private readonly Dictionary<int, RosterOwners> _rosterIDToOwningJID = new Dictionary<int, RosterOwners>();
		private readonly RoleToManagedRosterMapping _roleToManagedRoster = new RoleToManagedRosterMapping();
		private readonly ReaderWriterLock _rwLock = new ReaderWriterLock();
		private static readonly Type _myType = typeof(ManagedRosterIDToOwningJIDMapping);

		/// <summary>
		/// Empties only the roster-to-owner map and leaves the role-to-roster index as it is.
		/// </summary>
		public void Clear()
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Clearing Cache");

			using(new WriterLock(_rwLock))
				_rosterIDToOwningJID.Clear();
		}

		public void AddRosterOwnerMapping(int childRosterID, int parentRosterID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Adding Child Roster {0} Mapping to Parent Roster {1}", childRosterID, parentRosterID);

			using(new WriterLock(_rwLock))
			{
				RosterOwners ro;

				// The child roster records its parent as a group owner, so a deep lookup on the
				// child also gathers the parent's owners.
				if(_rosterIDToOwningJID.ContainsKey(childRosterID))
				{
					ro = _rosterIDToOwningJID[childRosterID];

					if (ro.GroupOwners.Contains(parentRosterID))
						return;

					ro.GroupOwners.Add(parentRosterID);
				}
				else
				{
					var newRO = new RosterOwners();
					newRO.GroupOwners.Add(parentRosterID);
					_rosterIDToOwningJID.Add(childRosterID, newRO);
				}
			}
		}

		public void AddUserOwnerMapping(int managedRosterID, JabberID jid)
		{
			// get a bare jabber id as we don't care about resources on owners.
			JabberID bareJID = jid.BareJID;

			if(WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Adding User '{0}' as owner to Roster '{1}'", bareJID, managedRosterID);

			using(new WriterLock(_rwLock))
			{
				RosterOwners ro;

				if(_rosterIDToOwningJID.ContainsKey(managedRosterID))
				{
					ro = _rosterIDToOwningJID[managedRosterID];

					// If the user is already an owner, nothing changes and no duplicate is stored.
					if (ro.JIDOwners.Contains(bareJID))
						return;

					ro.JIDOwners.Add(bareJID);
				}
				else
				{
					var newRO = new RosterOwners();
					newRO.JIDOwners.Add(bareJID);
					_rosterIDToOwningJID.Add(managedRosterID, newRO);
				}
			}
		}

		public void AddRoleOwnerMapping(int managedRosterID, string role, string domain)
		{
			if(WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Adding role '{0}' as owner to Roster '{1}'", role, managedRosterID);

			using(new WriterLock(_rwLock))
			{
				RosterOwners ro;

				if(_rosterIDToOwningJID.ContainsKey(managedRosterID))
				{
					ro = _rosterIDToOwningJID[managedRosterID];

					if(!ro.RoleOwners.Contains(role))
						ro.RoleOwners.Add(role);
				}
				else
				{
					var newRO = new RosterOwners();
					newRO.RoleOwners.Add(role);
					_rosterIDToOwningJID.Add(managedRosterID, newRO);
				}

				// Called even when the role was already listed for this roster.
				_roleToManagedRoster.AddRoleMapping(role, domain, managedRosterID);
			}
		}

		public void RemoveGroupOwnerMapping(int childrosterID, int parentRosterID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Removing child rolser '{0}' from parent '{1}'", childrosterID, parentRosterID);

			using(new WriterLock(_rwLock))
			{
				if(_rosterIDToOwningJID.ContainsKey(childrosterID))
				{
					var ro = _rosterIDToOwningJID[childrosterID];

					// if removed, bye bye time...
					if(ro.GroupOwners.Remove(parentRosterID))
					{
						// Example: roster 7 with parent 3 as its only owner loses its entry when 3
						// is removed, but if it also has a user owner, the entry stays.
						if(ro.JIDOwners.Count == 0 && ro.GroupOwners.Count == 0 && ro.RoleOwners.Count == 0)
							_rosterIDToOwningJID.Remove(childrosterID);
					}
				}
				else
					return;
			}
		}

		public void RemoveUserOwnerMapping(int managedRosterID, JabberID jid)
		{
			// get a bare jabber id as we don't care about resources on owners.
			JabberID bareJID = jid.BareJID;

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Removing user owner '{0}' from roster '{1}'", bareJID, managedRosterID);

			using(new WriterLock(_rwLock))
			{
				RosterOwners ro;

				if(_rosterIDToOwningJID.ContainsKey(managedRosterID))
				{
					ro = _rosterIDToOwningJID[managedRosterID];

					// if removed, bye bye time...
					if(ro.JIDOwners.Remove(bareJID))
					{
						if(ro.JIDOwners.Count == 0 & ro.GroupOwners.Count == 0 & ro.RoleOwners.Count == 0)
							_rosterIDToOwningJID.Remove(managedRosterID);
					}
				}
				else
					return;
			}
		}

		public void RemoveRoleOwnerMapping(int managedRosterID, string role, string domain)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Removing role owner '{0}' from roster '{1}'", role, managedRosterID);

			using(new WriterLock(_rwLock))
			{
				RosterOwners ro;

				if(_rosterIDToOwningJID.ContainsKey(managedRosterID))
				{
					ro = _rosterIDToOwningJID[managedRosterID];

					// if removed, bye bye time...
					if(ro.RoleOwners.Remove(role))
					{
						if(ro.JIDOwners.Count == 0 & ro.GroupOwners.Count == 0 & ro.RoleOwners.Count == 0)
							_rosterIDToOwningJID.Remove(managedRosterID);
					}
				}

				// Runs whether or not the roster had an entry, so the reverse index is updated
				// even after Clear has emptied the owner map.
				_roleToManagedRoster.RemoveRoleMapping(role, domain, managedRosterID);
			}
		}

		public ReadOnlyCollection<int> LookupOwnedRosters(string role, string domain)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Looking Up Owned Roster for Role '{0}' Domain '{1}'", role, domain);

			ReadOnlyCollection<int> retVal;

			using(new ReaderLock(_rwLock))
			{
				var entries = _roleToManagedRoster.GetRosterIdsForForRole(role, domain);
				// The result is wrapped read-only while the reader lock is still held.
				retVal = entries.AsReadOnly();
			}

			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose("Managed Roster Mappings", _myType, "Found {0} Managed Rosters owned by role '{1}'", retVal.Count, role);

			return retVal;
		}

		/// <summary>
		/// groupsAlreadyChecked is shared across the recursion and is added to, so the caller sees
		/// every roster ID visited. A list that already holds the requested ID makes that roster
		/// yield no owners.
		/// </summary>
		public ConcreteRosterOwners LookupRosterOwners(int managedRosterID, bool deepCheck, IList<int> groupsAlreadyChecked)
		{
			if (groupsAlreadyChecked == null)
				throw new ArgumentNullException("groupsAlreadyChecked");

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Managed Roster Mappings", _myType, "Building Owner Lists for Roster ID '{0}'. Already Checked {1} groups.", managedRosterID, groupsAlreadyChecked.Count);

			var retVal = new ConcreteRosterOwners();

			// seed the group stack so we don't recurse
			if (groupsAlreadyChecked.Contains(managedRosterID))
				return retVal;
			// Example: roster 5 has parent 3, and 3 has parent 5 and user U. A deep lookup of 5
			// marks 5, recurses into 3, marks 3, collects U, then finds 5 already marked and gets
			// an empty set back, so the result holds U once.
			groupsAlreadyChecked.Add(managedRosterID);

			using(new ReaderLock(_rwLock))
			{
				if(_rosterIDToOwningJID.ContainsKey(managedRosterID))
				{
					RosterOwners ro = _rosterIDToOwningJID[managedRosterID];

					// Clones and string copies give the caller objects that are detached from the
					// stored lists.
					foreach (JabberID id in ro.JIDOwners)
						retVal.OwningJID.Add(id.CloneAsJID());

					foreach (string role in ro.RoleOwners)
						retVal.OwningRoles.Add(String.Copy(role));

					if (deepCheck)
					{
						// Owners of parent rosters are merged in without removing duplicates, so a
						// user who owns both the roster and its parent appears twice.
						foreach (var id in ro.GroupOwners)
						{
							ConcreteRosterOwners childSet = LookupRosterOwners(id, deepCheck, groupsAlreadyChecked);

							foreach (JabberID jid in childSet.OwningJID)
								retVal.OwningJID.Add(jid.CloneAsJID());

							foreach (string role in childSet.OwningRoles)
								retVal.OwningRoles.Add(String.Copy(role));
						}
					}
				}

				if(WTrace.TraceEnabled)
					WTrace.TraceVerbose("Managed Roster Mappings", _myType, "Returning {0} Owning JID's and {1} Owning Roles for Managed Roster ID '{2}'.", retVal.OwningJID.Count, retVal.OwningRoles.Count, managedRosterID);

				return retVal;
			}
		}

		/// <summary>
		///  Rosters have owners
		/// </summary>
		private class RosterOwners
		{
			/// <summary>
			/// Owner lists kept per roster ID; the add methods store each owner at most once.
			/// </summary>
			public readonly List<JabberID> JIDOwners = new List<JabberID>();
			public readonly List<int> GroupOwners = new List<int>();
			public readonly List<string> RoleOwners = new List<string>();
		}

		/// <summary>
		///  A concrete list of owning jids and owning roles
		/// </summary>
		public class ConcreteRosterOwners 
		{
			/// <summary>
			/// Flattened result handed to callers, built from copies and detached from the internal
			/// lists.
			/// </summary>
			public readonly IList<JabberID> OwningJID = new List<JabberID>();
			public readonly IList<string> OwningRoles = new List<string>();
		}
	}
}
