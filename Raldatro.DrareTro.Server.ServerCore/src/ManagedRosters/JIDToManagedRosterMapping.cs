/*
 * Caches which managed roster IDs apply to each user and to each role. It uses two Hashtables that
 * map a bare JID string or a role name to an ArrayList of integer roster IDs. Add, remove and
 * clear calls take the writer lock; lookups take the reader lock and hand back a clone, so callers
 * never hold a list that another thread is changing. A key is present only while its list is
 * non-empty, and each list holds a given ID at most once.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;


namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
	/// <summary>
	/// A single ReaderWriterLock guards both tables, so a writer on either table blocks every
	/// reader of both.
	/// </summary>
	[Traceable(TraceLevel.Max)]
	public sealed class JIDToManagedRosterMapping
	{
		#region data
		/// <summary>
		/// Keyed by the bare JID string, so full JIDs that differ only in resource share one entry;
		/// each value is an ArrayList of boxed int roster IDs.
		/// </summary>
		Hashtable _jidToManagedRosters = new Hashtable();
		/// <summary>
		/// Keyed by the role string exactly as passed in, with no case or domain normalization
		/// here.
		/// </summary>
		Hashtable _roleToManagedRosters = new Hashtable();
		Type _myType = typeof(JIDToManagedRosterMapping);

		/// <summary>
		/// Every wait on this lock uses Timeout.Infinite, so a caller blocks until the lock is free
		/// instead of failing with a timeout.
		/// </summary>
		ReaderWriterLock _rwLock = new ReaderWriterLock();
		#endregion

		public void Clear()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Clearing Cache");
			}
			// Both tables are emptied under one writer lock, so no reader sees one cleared and the
			// other not.
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				_jidToManagedRosters.Clear();
				_roleToManagedRosters.Clear();
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}
	
		public void AddJIDMapping(JabberID jid, int managedRosterID)
		{
			// Dropping the resource here means that a JID added with a resource and later removed
			// or looked up without one still reaches the same entry.
			string jidForToKeyOn = jid.BareJID.ToString();
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Adding User '{0}' To Managed Roster '{1}'", jidForToKeyOn, managedRosterID);
			}	
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				if (_jidToManagedRosters.ContainsKey(jidForToKeyOn))
				{
					ArrayList managedRosters = (ArrayList)_jidToManagedRosters[jidForToKeyOn];
					// ArrayList.Contains compares with Equals, so a boxed int matches any boxed
					// int of the same value; adding the same ID twice leaves one copy.
					if (managedRosters.Contains(managedRosterID))
					{
						//Avoid duplicates
						return;
					}
					managedRosters.Add(managedRosterID);
				}
				else
				{
					// The first ID for a key creates its list, which keeps the rule that a present
					// key has at least one ID.
					ArrayList managedRosters = new ArrayList();
					managedRosters.Add(managedRosterID);
					_jidToManagedRosters.Add(jidForToKeyOn, managedRosters);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Same steps as AddJIDMapping, applied to the role table with the role string used
		/// unchanged as the key.
		/// </summary>
		public void AddRoleMapping(string role, int managedRosterID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Adding Role '{0}' To Managed Roster '{1}'", role, managedRosterID);
			}
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				if (_roleToManagedRosters.ContainsKey(role))
				{
					ArrayList managedRosters = (ArrayList)_roleToManagedRosters[role];
					if (managedRosters.Contains(managedRosterID))
					{
						//Avoid duplicates
						return;
					}
					managedRosters.Add(managedRosterID);
				}
				else
				{
					ArrayList managedRosters = new ArrayList();
					managedRosters.Add(managedRosterID);
					_roleToManagedRosters.Add(role, managedRosters);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}
	
		public void RemoveJIDMapping(JabberID jid, int managedRosterID)
		{
			string jidForToKeyOn = jid.BareJID.ToString();
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Removing JID '{0}' From Managed Roster '{1}'", jidForToKeyOn, managedRosterID);
			}
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				if (_jidToManagedRosters.ContainsKey(jidForToKeyOn))
				{
					ArrayList managedRosters = (ArrayList)_jidToManagedRosters[jidForToKeyOn];
					//Awkward, but this Hashtable is returning -1 !!!  MSFT says to do a .Contains first and then Remove.
					if (managedRosters.Contains(managedRosterID))
					{
						managedRosters.Remove(managedRosterID);
						// When the last ID goes, the key is removed too, so ContainsKey stays true
						// only for keys with a non-empty list; removing an ID that is not there
						// changes nothing.
						if (managedRosters.Count == 0)
						{
							_jidToManagedRosters.Remove(jidForToKeyOn);
						}
					}
				}
				else
				{
					return;
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		public void RemoveRoleMapping(string role, int managedRosterID)
		{
			_rwLock.AcquireWriterLock(Timeout.Infinite);

			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Removing role '{0}' From Managed Roster '{1}'", role, managedRosterID);
			}
			try
			{
				// Removing an unknown role or an ID the role does not have is a no-op, as in
				// RemoveJIDMapping.
				if (_roleToManagedRosters.ContainsKey(role))
				{
					ArrayList managedRosters = (ArrayList)_roleToManagedRosters[role];
					//Awkward, but this Hashtable is returning -1 !!!  MSFT says to do a .Contains first and then Remove.
					if (managedRosters.Contains(managedRosterID))
					{
						managedRosters.Remove(managedRosterID);
						if (managedRosters.Count == 0)
						{
							_roleToManagedRosters.Remove(role);
						}
					}
				}
				else
				{
					return;
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Returns a copy of the cached list taken under the read lock, so later changes do not
		/// affect it; an unknown JID gets a new empty list.
		/// </summary>
		public System.Collections.ArrayList LookupRosterIDsByJID(JabberID jid)
		{
			string jidForToKeyOn = jid.BareJID.ToString();
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Managed Rosters", _myType, "Looking Up RosterIDs for JID '{0}'", jidForToKeyOn);
			}
			_rwLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				if (_jidToManagedRosters.ContainsKey(jidForToKeyOn))
				{
					ArrayList managedRosters = (ArrayList)_jidToManagedRosters[jidForToKeyOn];
					// The clone is shallow, but its elements are boxed ints, so nothing the caller
					// does to it reaches the cached list.
					return (ArrayList)managedRosters.Clone();
				}
				else
				{
					return new ArrayList();
				}
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

        /// <summary>
        /// Role counterpart of LookupRosterIDsByJID: returns a clone of the role's list under the
        /// reader lock, or a new empty list for an unmapped role, so callers never get null.
        /// </summary>
        public System.Collections.ArrayList LookupRosterIDsByRole(string role)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Managed Rosters", _myType, "Looking Up RosterIDs for Role '{0}'", role);
            }
            _rwLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (_roleToManagedRosters.ContainsKey(role))
                {
                    ArrayList managedRosters = (ArrayList)_roleToManagedRosters[role];
                    return (ArrayList)managedRosters.Clone();
                }
                else
                {
                    return new ArrayList();
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
   
	}
}
