using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
    /// <summary>
    /// This is an instance of a remote cluster of users. We need to manage
    /// it and it's users.   This is quite the involved class
    /// it reaches into Sessions and Users.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public sealed class ManagedRoster
    {
        private int _managedRosterID;
        private JabberID _managedRosterJID;
        private string _displayName;
        private string _domainName;
        private bool _broadcastEnabled;
        private bool _broadcastOffline = false;
        private bool _prioritizedGroup;
        private Dictionary<JabberID, string> _externalUsers;
        private Dictionary<JabberID, string> _internalUsers;
        private List<JabberID> _childGroups;
        private List<string> _childRoles;
        private SessionManager _sessionManager;
        private Type _myType = typeof(ManagedRoster);

        /// <summary>
        /// This is the readerwriter lock that protects the roster itself.
        /// this ensures safety when manipulating the items in the roster.
        /// ******If you lock this to do work make sure this is the ONLY lock in your method or you could easily deadlock things*****
        /// </summary>
        private ReaderWriterLock _rwLock = new ReaderWriterLock();
        /// <summary>
        /// Gives callers the roster's own lock so they can hold it around reads of the member
        /// collections. The rule in the summary applies: hold no other lock while holding this one.
        /// </summary>
        public ReaderWriterLock Lock
        {
            get
            {
                return _rwLock;
            }
        }


        #region Constructor Stuff

        /// <summary>
        /// Loads the row by ID. The DataSet constructor throws ArgumentException when no table or
        /// row comes back.
        /// </summary>
        public ManagedRoster(int id, SessionManager sm)
            : this(ManagedGroups.ReadManagedGroupByID(id), sm)
        {
        }

        public ManagedRoster(JabberID jid, SessionManager sm)
            : this(ManagedGroups.ReadManagedGroupByManagedGroupJID(jid.ToString()), sm)
        {
        }

        /// <summary>
        /// Construct a new instance of a Managed Roster from a Data Set
        /// </summary>
        public ManagedRoster(DataSet managedRosterDS, SessionManager sm)
        {
            // The three checks turn a missing group into an ArgumentException instead of an index
            // error on Tables[0] or Rows[0].
            if (managedRosterDS == null)
            {
                throw new ArgumentNullException("managedRosterDS");
            }

            if (managedRosterDS.Tables.Count == 0)
            {
                throw new ArgumentException("Unknown Managed Group");
            }

            if (managedRosterDS.Tables[0].Rows.Count == 0)
            {
                throw new ArgumentException("Unknown Managed Group");
            }

            // The DataSet is disposed even when hydration throws, for example on a missing column
            // or a failed Convert.
            try
            {
                DataRow resultRow = managedRosterDS.Tables[0].Rows[0];
                HydrateFromRow(resultRow, sm);
            }
            finally
            {
                //And free the table on the way out.
                managedRosterDS.Dispose();
            }

        }

        /// <summary>
        /// Constructs a Managed Roster From a DataRow
        /// The schemea of the row MUST be the same as the row that comes from ManagedGroup.ReadManagedGroupByID
        /// </summary>
        public ManagedRoster(DataRow managedRosterRow, SessionManager sm)
        {
            HydrateFromRow(managedRosterRow, sm);
        }

        /// <summary>
        /// The row must have ManagedGroupID, DisplayName, ManagedGroupJID, DomainName,
        /// BroadcastEnabled, BroadcastOffline and PrioritizedGroup. A missing column throws, and a
        /// DBNull in an int or bool column makes Convert throw.
        /// </summary>
        private void HydrateFromRow(DataRow managedRosterRow, SessionManager sm)
        {
            if (managedRosterRow == null)
            {
                throw new ArgumentNullException("managedRosterRow");
            }

            //And pilfer the resulting row.
            _managedRosterID = Convert.ToInt32(managedRosterRow["ManagedGroupID"]);
            _displayName = Convert.ToString(managedRosterRow["DisplayName"]);
            // The JID is parsed without stringprep, so it is compared as stored. Other JIDs must
            // be built the same way to match it as keys.
            _managedRosterJID = JabberID.ParseNoStringPrep(Convert.ToString(managedRosterRow["ManagedGroupJID"]));
            _domainName = Convert.ToString(managedRosterRow["DomainName"]);
            _sessionManager = sm;
            _broadcastEnabled = Convert.ToBoolean(managedRosterRow["BroadcastEnabled"]);
            _broadcastOffline = Convert.ToBoolean(managedRosterRow["BroadcastOffline"]);
            _prioritizedGroup = Convert.ToBoolean(managedRosterRow["PrioritizedGroup"]);
        }

        /// <summary>
        /// Build a managed group from values in classes
        /// </summary>
        public ManagedRoster(int ID, JabberID managedJID, string friendlyName, bool broadcast, bool broadcastToOfflineUsers, bool prioritized, SessionManager sm)
        {
            // This constructor leaves _domainName unset, so DomainName-based behaviour sees null
            // for rosters built this way.
            _managedRosterID = ID;
            _displayName = friendlyName;
            // The JID is cloned so later changes to the caller's instance do not alter this
            // roster's identity.
            _managedRosterJID = managedJID.CloneAsJID();
            _broadcastEnabled = broadcast;
            _broadcastOffline = broadcastToOfflineUsers;
            _sessionManager = sm;
            _prioritizedGroup = prioritized;
        }

        /// <summary>
        /// updates a managed group at runtime.
        /// </summary>
        public void Update(string friendlyName, bool broadcast, bool broadcastToOfflineUsers, bool prioritized, SessionManager sm)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", _myType, "Updating Roster:'{0}' Friendly Name: {1} Broadcast: {2}, OfflineBroadCast: {3}, Priortized: {4}'", ManagedRosterID, friendlyName, broadcast, broadcastToOfflineUsers, prioritized);
            }
            // A timeout of -1 waits indefinitely for the writer lock.
            _rwLock.AcquireWriterLock(-1);
            try
            {
                _displayName = friendlyName;
                _broadcastEnabled = broadcast;
                _broadcastOffline = broadcastToOfflineUsers;
                _prioritizedGroup = prioritized;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Resolves roster items from DB using groundwork on the new data layer
        /// </summary>
        private void ResolveItems()
        {
            _externalUsers = new Dictionary<JabberID, string>();
            _internalUsers = new Dictionary<JabberID, string>();
            _childGroups = new List<JabberID>();
            _childRoles = new List<string>();

            DataSet resultsDS = ManagedGroups.ReadManagedGroupMembersByManagedGroup(_managedRosterID);

            foreach (DataRow resultRow in resultsDS.Tables[0].Rows)
            {
                // These values are converted only for the exception a bad row would throw. The
                // results are discarded.
                Convert.ToInt32(resultRow["ManagedGroupMemberID"]);
                int rowmanagedGroupMemberTypeID = Convert.ToInt32(resultRow["ManagedGroupMemberTypeID"]);
                Convert.ToInt32(resultRow["ManagedGroupID"]);
                string rowdisplayName = Convert.ToString(resultRow["DisplayName"]);
                string rowcontainedInternalUserJID = Convert.ToString(resultRow["ContainedInternalUserJID"]);
                string rowcontainedExternalUserJID = Convert.ToString(resultRow["ContainedExternalUserJID"]);
                string rowcontainedManagedGroupJID = Convert.ToString(resultRow["ContainedManagedGroupJID"]);
                string rowcontainedRoleName = Convert.ToString(resultRow["ContainedRoleName"]);

                //So, once we have all the fields attach dynamic data like JabberIDs
                //to the objects for use by roster management functions.

                if (rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.LDAPGroup
                    || rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.BuiltInGroup
                    || rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.DrareTroRole
                    )
                {
                    _childRoles.Add(rowcontainedRoleName);
                }
                else if (rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.ExternalUser)
                {
                    JabberID externalJid = JabberID.ParseNoStringPrep(rowcontainedExternalUserJID);
                    // Dictionary.Add throws on a duplicate JID. Two member rows for the same
                    // external or internal user abort the whole resolve.
                    _externalUsers.Add(externalJid, rowdisplayName);
                }
                else if (rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.InternalUser)
                {
                    JabberID internalJid = JabberID.ParseNoStringPrep(rowcontainedInternalUserJID);
                    _internalUsers.Add(internalJid, rowdisplayName);
                }
                else if (rowmanagedGroupMemberTypeID == (Int32)ManagedGroups.ManagedRosterMemberType.ManagedGroup)
                {
                    JabberID groupJid = JabberID.ParseNoStringPrep(rowcontainedManagedGroupJID);
                    // Child groups are de-duplicated here, so repeated rows are harmless, unlike
                    // the user rows.
                    if (!_childGroups.Contains(groupJid))
                    {
                        _childGroups.Add(groupJid);
                    }
                }
            }
        }

        /// <summary>
        /// Lists only direct users and role members. Nested groups are not expanded.
        /// </summary>
        public ManagedRosterItemCollection GetShallowManagedRosterItems()
        {
            return GetManagedRosterItems(false, null, new ArrayList());
        }


        /// <summary>
        /// This gets up to date list of roster items.  This causes a resolve and MAY take some time for large lists.
        /// </summary>
        public ManagedRosterItemCollection GetManagedRosterItems(bool doChildGroups, JabberID groupToExclude, ArrayList groupsAlreadyResolved)
        {
            ManagedRosterItemCollection all = new ManagedRosterItemCollection();

            //* WE HAD AN ENDLESS RECURSION PROBLEM
            // to deal with this, the code accepts an array list or resolved groups,
            // it checks against this list to see if the group has been resolved.
            // if not it adds to the collection and continues.
            // if it has already been resolved, it just returns the list (which should be empty at the time of the first loop
            if (groupsAlreadyResolved.Contains(ManagedRosterID))
            {
                return all;
            }
            // It adds it to the list before continuing as the flow has not yet been resolved.
            groupsAlreadyResolved.Add(ManagedRosterID);

            // Child groups and roles are copied under the lock, then resolved after it is
            // released. This keeps the lock from being held while other rosters are locked.
            List<JabberID> localChildGroups = new List<JabberID>();
            List<string> localChildRoles = new List<string>();

            _rwLock.AcquireReaderLock(-1);
            try
            {
                // The first access upgrades to the writer lock so only one thread runs ResolveItems.
                if (_internalUsers == null)
                {
                    LockCookie cookie = _rwLock.UpgradeToWriterLock(-1);
                    try
                    {
                        if (_internalUsers == null)
                        {
                            ResolveItems();
                        }
                    }
                    finally
                    {
                        _rwLock.DowngradeFromWriterLock(ref cookie);
                    }
                }

                foreach (KeyValuePair<JabberID, string> pair in InternalUsers)
                {
                    ManagedRosterItem ri = new ManagedRosterItem(pair.Key, pair.Value, RosterItem.SubscriptionTypes.both, DisplayName);
                    all.Add(ri);
                }

                //add External Users to the list.
                foreach (KeyValuePair<JabberID, string> pair in ExternalUsers)
                {
                    ManagedRosterItem ri = new ManagedRosterItem(pair.Key, pair.Value, RosterItem.SubscriptionTypes.both, DisplayName);
                    all.Add(ri);

                }

                //create groups and children groups;
                if (doChildGroups)
                {
                    foreach (JabberID j in ChildGroups)
                    {
                        localChildGroups.Add(j);
                    }
                }

                foreach (string r in ChildRoles)
                {
                    localChildRoles.Add(String.Copy(r));
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }

            //we need to resolve groups
            if (doChildGroups)
            {
                foreach (JabberID j in localChildGroups)
                {
                    if (groupToExclude == null)
                    {
                        ManagedRosterItemCollection lkup = ManagedRosterCache.LookupManagedRosterBYJID(j, _sessionManager, groupsAlreadyResolved);
                        all.Merge(lkup);
                    }
                    else
                    {
                        // Only the bare JID is compared, so a resource on either side does not
                        // stop the exclusion.
                        if (!j.Equals(groupToExclude, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                        {
                            ManagedRosterItemCollection lkup = ManagedRosterCache.LookupManagedRosterBYJID(j, _sessionManager, groupsAlreadyResolved);
                            all.Merge(lkup);
                        }
                    }
                }
            }

            //WHEN CHILD ROLES ISN'T A ManagedRosterROLE     
            //we have to resolve all the role memberships and add them to the list here.
            //the ROLEs are a list of strings.
            Raldatro.DrareTro.Server.ServerCore.Security.UserManager um = _sessionManager.GetUserManager(JID.Server);
            // Role members are resolved on every call. Cost grows with role size, and nothing here
            // caches them.
            foreach (string roleName in localChildRoles)
            {
                Raldatro.DrareTro.Server.ServerCore.Security.RoleUsers roleUsers = um.GetRoleUsers(roleName, JID.Server);
                //add them to the list.
                ManagedRosterItemCollection nroster = new ManagedRosterItemCollection();
                foreach (Raldatro.DrareTro.Server.ServerCore.Security.User roleUser in roleUsers.Users.Values)
                {
                    ManagedRosterItem ri = new ManagedRosterItem(roleUser.JID, roleUser.FriendlyName, RosterItem.SubscriptionTypes.both, DisplayName);
                    nroster.Add(ri);
                }
                all.Merge(nroster);
            }

            return all;
        }

        /// <summary>
        /// Adds a new Internal User To the Roster. Does not do any data sync, simply updates memory.
        /// </summary>
        public void AddInternalUserToRoster(JabberID jid, string displayName)
        {
            if (displayName == null || displayName.Equals(String.Empty))
            {
                displayName = jid.ToString();
            }

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Adding Internal User {0} to Roster {1}", jid, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                string t = jid.BareJID.ToString();
                // The key is the JID as passed, not its bare form, unlike the external, remove and
                // contains paths. An internal user added with a resource will not be found by
                // RosterContainsJID.
                if (InternalUsers.ContainsKey(jid))
                {
                    //overwrite the name
                    InternalUsers[jid] = displayName;
                }
                else
                {
                    InternalUsers.Add(jid, displayName);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Stores the bare JID only, and adds it at most once.
        /// </summary>
        public void AddChildGroupToRoster(JabberID childGroupJID)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Adding Child Group {0} to Roster {1}", childGroupJID, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                if (!ChildGroups.Contains(childGroupJID.BareJID))
                {
                    ChildGroups.Add(childGroupJID.BareJID);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        public void RemoveRoleFromRoster(string role)
        {

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Removing Role {0} to Roster {1}", role, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                if (ChildRoles.Contains(role))
                {
                    ChildRoles.Remove(role);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        public void AddRoleToRoster(string role)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Adding Role {0} to Roster {1}", role, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                if (!ChildRoles.Contains(role))
                {
                    ChildRoles.Add(role);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }

        }

        public void AddInternalUserToRoster(JabberID jid)
        {
            AddInternalUserToRoster(jid, jid.BareJID.ToString());
        }

        /// <summary>
        /// Looks only at direct users, not at child groups or roles. The lookup uses the bare JID.
        /// </summary>
        public bool RosterContainsJID(JabberID jid)
        {
            JabberID bareJID = jid.BareJID;
            _rwLock.AcquireWriterLock(-1);
            try
            {
                //then see if its an External User
                if (ExternalUsers.ContainsKey(bareJID))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose("Managed Rosters", this._myType, "Roster {0} Contains External JID '{1}'", this.ManagedRosterID, bareJID);
                    }
                    return true;
                }

                //then see if its an Internal User
                if (InternalUsers.ContainsKey(bareJID))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose("Managed Rosters", this._myType, "Roster {0} Contains Internal JID '{1}'", this.ManagedRosterID, bareJID);
                    }
                    return true;
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Managed Rosters", this._myType, "Roster {0} Does Not Contain JID '{1}'", this.ManagedRosterID, bareJID);
            }

            return false;
        }

        /// <summary>
        /// Matches the JID's full string against the role names, so the role must be stored in
        /// exactly that form.
        /// </summary>
        public bool RosterContainsRole(JabberID jid)
        {
            bool returnValue = false;
            _rwLock.AcquireWriterLock(-1);
            try
            {
                returnValue = ChildRoles.Contains(jid.ToString());
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
            if (returnValue)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("Managed Rosters", this._myType, "Roster {0} Does Contain Role '{1}'", this.ManagedRosterID, jid);
                }
            }
            else
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("Managed Rosters", this._myType, "Roster {0} Does Not Contain Role '{1}'", this.ManagedRosterID, jid);
                }
            }

            return returnValue;
        }

        public void AddExternalUserToRoster(JabberID jid, string displayName)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Adding External User {0} to Roster {1}", jid, this.ManagedRosterID);
            }

            // The fallback name is the full JID, but the key stored below is the bare JID.
            if (displayName == null || displayName.Equals(String.Empty))
            {
                displayName = jid.ToString();
            }

            _rwLock.AcquireWriterLock(-1);
            try
            {
                JabberID bareJID = jid.BareJID;
                if (ExternalUsers.ContainsKey(bareJID))
                {
                    //overwrite the name.
                    ExternalUsers[bareJID] = displayName;
                }
                else
                {
                    ExternalUsers.Add(bareJID, displayName);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        public void AddExternalUserToRoster(JabberID jid)
        {
            AddExternalUserToRoster(jid, jid.BareJID.ToString());
        }

        public void RemoveExternalUserFromRoster(JabberID jid)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Removing External User {0} to Roster {1}", jid, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                JabberID bareJID = jid.BareJID;
                if (ExternalUsers.ContainsKey(bareJID))
                {
                    ExternalUsers.Remove(bareJID);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        public void RemoveInternalUserFromRoster(JabberID jid)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Removing Internal User {0} to Roster {1}", jid, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                JabberID bareJID = jid.BareJID;
                if (InternalUsers.ContainsKey(bareJID))
                {
                    InternalUsers.Remove(bareJID);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }
        public void RemoveChildGroupFromRoster(JabberID childGroupJID)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Managed Rosters", this._myType, "Removing Child Group User {0} to Roster {1}", childGroupJID, this.ManagedRosterID);
            }
            _rwLock.AcquireWriterLock(-1);
            try
            {
                if (ChildGroups.Contains(childGroupJID.BareJID))
                {
                    ChildGroups.Remove(childGroupJID.BareJID);
                }
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }
        #endregion

        #region Public Getters.

        /// <summary>
        /// All four collection getters trigger one shared ResolveItems. Whichever is read first
        /// loads all of them.
        /// </summary>
        public List<string> ChildRoles
        {
            get
            {
                //we don't want to do anything that will change the variable here so we are synchronized with the db.
                if (_childRoles == null)
                {
                    ResolveItems();
                }
                return _childRoles;
            }
        }

        public Dictionary<JabberID, string> ExternalUsers
        {
            get
            {
                //we don't want to do anything that will change the variable here so we are synchronized with the db.
                if (_externalUsers == null)
                {
                    ResolveItems();
                }
                return _externalUsers;
            }
        }

        public Dictionary<JabberID, string> InternalUsers
        {
            get
            {
                //we don't want to do anything that will change the variable here so we are synchronized with the db.
                if (_internalUsers == null)
                {
                    ResolveItems();
                }
                return _internalUsers;
            }
        }

        public List<JabberID> ChildGroups
        {
            get
            {
                //we don't want to do anything that will change the variable here so we are synchronized with the db.
                if (_childGroups == null)
                {
                    ResolveItems();
                }
                return _childGroups;
            }
        }

        public bool PrioritizedGroup
        {
            get
            {
                return _prioritizedGroup;
            }
        }

        public int ManagedRosterID
        {
            get
            {
                return _managedRosterID;
            }
        }
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
        public JabberID JID
        {
            get
            {
                return _managedRosterJID;
            }
        }
        public bool BroadcastEnabled
        {
            get
            {
                return _broadcastEnabled;
            }
        }
        public bool BroadcastOffline
        {
            get
            {
                return _broadcastOffline;
            }
        }
        #endregion

    }


}
