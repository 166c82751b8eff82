using System;
using System.Data;
using Raldatro.Trace;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters {
    /// <summary>
    /// The ManagedRosterCollection holds the instances of ManagedRoster that the server
    /// keeps track of.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public sealed class ManagedRosterCollection : IEnumerable
    {
        private static readonly Type _myType = typeof(ManagedRosterCollection);
        private static bool _managedRostersPopulated = false;

        private SafePerformanceCounter _rostersInCache;
        private Dictionary<int, ManagedRoster> _rosters = new Dictionary<int,ManagedRoster>();
        private ReaderWriterLock _rwLock = new ReaderWriterLock();

        public ManagedRosterCollection() {
            _rostersInCache = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Managed Rosters In cache");
            _rostersInCache.RawValue = 0;
        }

        /// <summary>
        /// Exposes the ReaderWriterLock that the ManagedRosterCollection uses.
        /// </summary>
        public ReaderWriterLock Lock {
            get { return _rwLock; }
        }

        private void PopulateRosterCache(SessionManager sm) {
            bool populated = false;
            try {
                //Load the db
                using (DataSet rosters = ServerCore.Data.ManagedGroups.ReadAllManagedGroups()) {
                    //if no rows, return;
                    if (rosters.Tables.Count == 0 || rosters.Tables[0].Rows.Count == 0) {
                        populated = true;
                        return;
                    }
                    using (WriterLock wl = new WriterLock(_rwLock)) {
                        //cache the roster managed rosters
                        foreach (DataRow row in rosters.Tables[0].Rows) {
                            ManagedRoster newManagedRoster = new ManagedRoster(row, sm);
                            if (!_rosters.ContainsKey(newManagedRoster.ManagedRosterID)) {
                                this.Add(newManagedRoster, true);
                            }
                        }
                    }
                    populated = true;
                }
            }
            finally {
                if (populated) {
                    _managedRostersPopulated = true;
                }
            }
        }

        internal void Add(ManagedRoster mr, bool nolock) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Managed Roster Collection", _myType, "Adding managed roster {0} to collection with no lock", mr.ManagedRosterID);
            }
            if (_rosters.ContainsKey(mr.ManagedRosterID)) { return; }
            _rosters.Add(mr.ManagedRosterID, mr);
            _rostersInCache.RawValue = _rosters.Count;
        }

        /// <summary>
        /// Adds the specified ManagedRoster to the collection.
        /// </summary>
        /// <param name="mr">The instance to add.</param>
        public void Add(ManagedRoster mr) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Managed Roster Collection", _myType, "Adding managed roster {0} to collection", mr.ManagedRosterID);
            }
            using (WriterLock wl = new WriterLock(_rwLock)) {
                if (_rosters.ContainsKey(mr.ManagedRosterID)) { return; }
                _rosters.Add(mr.ManagedRosterID, mr);
                _rostersInCache.RawValue = _rosters.Count;
            }
        }

        /// <summary>
        /// Removes the specified ManagedRoster from the collection.
        /// </summary>
        /// <param name="rosterId">The ID of the ManagedRoster to remove.</param>
        public void Remove(int rosterId) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceInfo("Managed Roster Collection", _myType, "Removing managed roster {0} from collection", rosterId);
            }
            using (WriterLock wl = new WriterLock(_rwLock)) {
                _rosters.Remove(rosterId);
                _rostersInCache.RawValue = _rosters.Count;
            }
        }

        /// <summary>
        /// Determines if the supplied JID is in the collection.
        /// </summary>
        /// <param name="rosterJID">Roster to look for, by its JID.</param>
        /// <param name="sm">SessionManager</param>
        /// <returns>Returns whether the supplied JID just checked was in the collection or not.</returns>
        public bool Contains(JabberID rosterJID, SessionManager sm) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Managed Roster Collection", _myType, "Checking if roster JID {0} is in collection", rosterJID);
            }
            bool populateCache = false;

            using (ReaderLock rl = new ReaderLock(_rwLock)) {
                foreach (ManagedRoster mr in _rosters.Values) {
                    if (mr.JID.Equals(rosterJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource)) {
                        if (WTrace.TraceEnabled) {
                            WTrace.TraceVerbose("Managed Roster Collection", _myType, "Roster JID {0} is in collection", rosterJID);
                        }
                        return true;
                    }
                }
                if (!_managedRostersPopulated) {
                    populateCache = true;
                }
            }

            if (populateCache) {
                PopulateRosterCache(sm);
                return this.Contains(rosterJID, sm);
            }

            return false;
        }

        private bool PopulateCacheIfPrudent(SessionManager sm) {
            bool retval = false;
            if (!_managedRostersPopulated) {
                PopulateRosterCache(sm);
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Locates the managed roster corresponding with the particular ID.
        /// </summary>
        /// <param name="rosterJID">The managed roster being sought.</param>
        /// <returns>The corresponding ManagedRoster instance (or null).</returns>
        public ManagedRoster LookupRoster(JabberID rosterJID, SessionManager SM) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Managed Roster Collection", _myType, "Looking up roster JID {0}", rosterJID);
            }
            using (ReaderLock rl = new ReaderLock(_rwLock)) {
                foreach (ManagedRoster mr in _rosters.Values) {
                    if (mr.JID.Equals(rosterJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource)) {
                        //return a reference to the managed roster
                        return mr;
                    }
                }
            }//end read-only lock

            if (PopulateCacheIfPrudent(SM)) {
                return LookupRoster(rosterJID, SM);
            }
            else {
                ManagedRoster return_roster = null;

                //now go to the DB to determine if roster exists
                using (ReaderLock rl = new ReaderLock(_rwLock)) {
                    return_roster = CheckDatabaseForRoster(rosterJID, SM);
                }
                return return_roster;
            }
        }

        /// <summary>
        /// Locates the managed roster corresponding with the particular ID.
        /// </summary>
        /// <param name="rosterID">The managed roster ID being sought.</param>
        /// <returns>The corresponding ManagedRoster instance (or null).</returns>
        public ManagedRoster LookupRoster(int rosterID, SessionManager SM) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Managed Roster Collection", _myType, "Looking up roster Id {0}", rosterID);
            }

            using (ReaderLock rl = new ReaderLock(_rwLock)) {
                if (_rosters.ContainsKey(rosterID)) {
                    return _rosters[rosterID];
                }
            }//end read-only lock

            if (PopulateCacheIfPrudent(SM)) {
                return LookupRoster(rosterID, SM);
            } else {
                ManagedRoster managedRoster;

                //now go to the DB to determine if roster exists
                try {
                    using (ReaderLock rl = new ReaderLock(_rwLock)) {
                        managedRoster = CheckDatabaseForRoster(rosterID, SM);
                        return managedRoster;
                    }
                }
                catch (Exception){
                    return null;
                }
            }
        }

        /// <summary>
        /// Look up a managed roster in the database (useful when the managed roster isn't in the cache)
        /// </summary>
        /// <remarks>Should be called from within a reader lock!</remarks>
        /// <param name="rosterJID">The managed roster JID</param>
        /// <returns>The managed roster if found, or null</returns>
        private ManagedRoster CheckDatabaseForRoster(JabberID rosterJID, SessionManager sm) {
            //go to the DB to fetch
            try {
                DataSet managedRosterDataSet = Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.ReadManagedGroupByManagedGroupJID(rosterJID.ToString());

                //if no records were found, return null
                if (managedRosterDataSet.Tables.Count == 0 || managedRosterDataSet.Tables[0].Rows.Count == 0) {
                    return null;
                }

                //So a record was found, this means the roster exists, so we need to cache it and
                //return it.
                ManagedRoster newManagedRoster = new ManagedRoster(managedRosterDataSet, sm);
                //lock up
                LockCookie lc = _rwLock.UpgradeToWriterLock(Timeout.Infinite);
                try {
                    //cache the new object
                    this.Add(newManagedRoster, true);
                }
                finally {
                    //unlock
                    _rwLock.DowngradeFromWriterLock(ref lc);
                }

                return newManagedRoster;
            }
            catch (Exception) { //if an exception occurred, just return null
                return null;
            }
        }


        /// <summary>
        /// Look up a managed roster in the database (useful when the managed roster isn't in the cache)
        /// </summary>
        /// <remarks>Should be called from within a reader lock!</remarks>
        /// <param name="rosterID">The managed roster ID</param>
        /// <returns>The managed roster if found, or null</returns>
        private ManagedRoster CheckDatabaseForRoster(int rosterID, SessionManager sm) {
            //go to the DB to fetch
            try {
                DataSet managedRosterDataSet = Raldatro.DrareTro.Server.ServerCore.Data.ManagedGroups.ReadManagedGroupByID(rosterID);

                //if no records were found, return null
                if (managedRosterDataSet.Tables.Count == 0 || managedRosterDataSet.Tables[0].Rows.Count == 0) {
                    return null;
                }

                //So a record was found, this means the roster exists, so we need to cache it and
                //return it.
                ManagedRoster newManagedRoster = new ManagedRoster(managedRosterDataSet, sm);
                //lock up
                LockCookie lc = _rwLock.UpgradeToWriterLock(Timeout.Infinite);
                try {
                    //cache the new object
                    this.Add(newManagedRoster, true);
                }
                finally {
                    //unlock
                    _rwLock.DowngradeFromWriterLock(ref lc);
                }

                return newManagedRoster;
            }
            catch (Exception) { //if an exception occurred, just return null
                return null;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that can iterate through the ManagedRosterCollection
        /// </summary>
        public IEnumerator GetEnumerator() {
            return _rosters.GetEnumerator();
        }

        public ICollection Values {
            get { return _rosters.Values; }
        }

        public ICollection Keys {
            get { return _rosters.Keys; }
        }

        #endregion
    }
}
