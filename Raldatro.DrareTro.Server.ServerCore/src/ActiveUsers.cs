using System;
using System.Collections.Generic;
using System.Security.Principal;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    ///     Class stores a list of active users in the system, essentially this is a cache of the SSL/TCP connections
    ///     currently going on in the Server.  This is that authoritative place to determine who is still connected.
    /// </summary>
    internal class ActiveUsers
    {
        /// <summary>
        /// Maps a bare JID to every full JID connected under it; a bare JID key is present only
        /// while its list is non-empty.
        /// </summary>
        private readonly Dictionary<JabberID, List<JabberID>>       _hashTableJIDNoResource = new Dictionary<JabberID, List<JabberID>>();
        /// <summary>
        /// Socket ID to full JID, the reverse of _hashTableJIDKey; the two maps are always changed
        /// together under the writer lock.
        /// </summary>
        private readonly Dictionary<long, JabberID>                 _hashTableSocketIDKey   = new Dictionary<long, JabberID>();
        private readonly Dictionary<JabberID, long>                 _hashTableJIDKey        = new Dictionary<JabberID, long>();
        /// <summary>
        /// Per-socket session state, keyed by the same socket IDs as _hashTableSocketIDKey.
        /// </summary>
        private readonly Dictionary<long, LocalUserState>           _localUserCache         = new Dictionary<long, LocalUserState>();

        /// <summary>
        /// Readers can run in parallel; AddUser and RemoveUser take the writer lock because they
        /// change several maps that must stay consistent.
        /// </summary>
        private readonly System.Threading.ReaderWriterLock         _rwLock                 = new System.Threading.ReaderWriterLock();
        
        /// <summary>
        ///     Gets the socket ID by associated user JID
        /// </summary>
        /// <returns>SocketID or -1 if not found</returns>
        public long GetSocketIDByJabberID(JabberID JID)
        {
            JabberID.AssertNotEmpty(JID);

            _rwLock.AcquireReaderLock(-1);
            try
            {
                long id = 0;
                List<JabberID> resources = null;

                // A full JID is looked up directly, while a bare JID resolves to the first
                // resource that connected under it.
                if (JID.HasResource)
                {
                    if (!(_hashTableJIDKey.TryGetValue(JID, out id)))
                        return -1;
                }
                else
                {
                    if (_hashTableJIDNoResource.TryGetValue(JID.BareJID, out resources))
                    {
                        if (resources == null || resources.Count == 0)
                            return -1;

                        // Index 0 is the earliest resource still present, since AddUser appends
                        // and RemoveUser removes, so a bare lookup prefers the oldest connection.
                        JabberID resource = resources[0];
                        if (!(_hashTableJIDKey.TryGetValue(resource, out id)))
                            return -1;
                    }
                    else
                        return -1;
                }
                
                return id;
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }


        /// <summary>
        ///     Gets the JabberID associated with the given socketId
        /// </summary>
        /// <param name="socketID"></param>
        /// <returns>JabberID or new JID (its not in the system)</returns>
        public JabberID GetJabberIDBySocketID(long socketID)
        {
            _rwLock.AcquireReaderLock(-1);
            try
            {
                JabberID ret;
                // A clone is returned so that callers cannot change the key stored in the map.
                if (_hashTableSocketIDKey.TryGetValue(socketID, out ret))
                    return ret.CloneAsJID();
                else
                    return new JabberID();
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
        
        /// <summary>
        ///     Adds a new user to the system, given reference to the key components needed.
        /// </summary>
        /// <param name="JID">User's JID to add</param>
        /// <param name="SocketID">User's SocketID to add</param>
        /// <param name="Principal">Associated user principle for this connection</param>
        /// <param name="isAuthenticated">Whether or not the user has been authenticated and established a session key</param>
        /// <param name="isResourceBound">Whether or not a resource has been bound for the user</param>
        /// <param name="isAnonymous">Whether or not this is an anonymous login</param>
        /// <param name="isExternallyAuthenticated">Whether or not the endpoint has been externally authenticated (SSL)</param>
        public void AddUser(JabberID JID, long SocketID, IPrincipal Principal, bool isAuthenticated, bool isResourceBound, bool isAnonymous, bool isExternallyAuthenticated)
        {
            JabberID.AssertNotEmpty(JID);
            if (Principal == null)
                throw new ArgumentNullException("principal");
            
            _rwLock.AcquireWriterLock(-1);
            try
            {
                // Dictionary.Add throws on a duplicate key, so adding a JID or socket ID that is
                // already active fails; the maps can already be partly updated at that point.
                _hashTableJIDKey.Add(JID.CloneAsJID(), SocketID);
                _hashTableSocketIDKey.Add(SocketID, JID.CloneAsJID());
                                
                List<JabberID> resources;
                if (_hashTableJIDNoResource.TryGetValue(JID.BareJID, out resources))
                {//add if doesn't exist
                    // The Contains check keeps a resource from being listed twice under its bare
                    // JID.
                    if (!resources.Contains(JID))
                        resources.Add(JID);       
                }
                else
                {//new node, create JID list
                    resources = new List<JabberID>();
                    resources.Add(JID);
                    _hashTableJIDNoResource.Add(JID.BareJID, resources);
                }
                
                LocalUserState state = new LocalUserState();
                state.SocketID = SocketID;
                state.JID = JID;
                state.IsAuthenticated = isAuthenticated;
                state.IsResourceBound = isResourceBound;
                state.IsAnonymous = isAnonymous;
                state.IsExternallyAuthenticated = isExternallyAuthenticated;
                state.UserPrincipal = Principal;

                _localUserCache.Add(SocketID, state);
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        ///     Establishes files in a user cache to specify that auth is now permanent 
        /// </summary>
        /// <param name="socketID">SocketID that we are establishing as authenticated</param>
        public void EstablishSession(long socketID)
        {
            // Only a reader lock is taken here because no map is changed; the flag is written on
            // the shared LocalUserState object in place.
            _rwLock.AcquireReaderLock(-1);
            try
            {
                LocalUserState state;
                if (_localUserCache.TryGetValue(socketID, out state))
                {//found in cache
                    state.IsSessionEstablished = true;
                }                
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
        
        /// <summary>
        ///     Establishes files in a user cache to specify that external auth is good
        /// </summary>
        /// <param name="socketID">SocketID that we are establishing as authenticated</param>
        public void SetExternallyAuthenticated(long socketID)
        {
            _rwLock.AcquireReaderLock(-1);
            try
            {
                LocalUserState state;
                if (_localUserCache.TryGetValue(socketID, out state))
                {//found in cache
                    state.IsExternallyAuthenticated = true;
                }                
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        ///     Establishes files in a user cache to specify that user is authenticated
        /// </summary>
        /// <param name="socketID">SocketID that we are establishing as authenticated</param>
        public void SetAuthenticated(long socketID)
        {
            _rwLock.AcquireReaderLock(-1);
            try
            {
                LocalUserState state;
                if (_localUserCache.TryGetValue(socketID, out state))
                {//found in cache
                    state.IsAuthenticated = true;
                }                
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }


        /// <summary>
        ///     Determines if a given user exists as an active connection
        /// </summary>
        /// <param name="JID">Check the JabberID for existance</param>
        /// <returns>True if active, false if not found</returns>
        public bool UserExists(JabberID JID)
        {
            JabberID.AssertNotEmpty(JID);

            _rwLock.AcquireReaderLock(-1);
            try
            {
                if (JID.HasResource)
                    return _hashTableJIDKey.ContainsKey(JID);
                
                else
                    return _hashTableJIDNoResource.ContainsKey(JID);
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
        
        /// <summary>
        ///     Removes an active user from the system
        /// </summary>
        /// <param name="JID">JabberID to remove</param>
        public void RemoveUser(JabberID JID)
        {
            JabberID.AssertNotEmpty(JID);

            //see if we have old cache items to dump
            PacketLogger.InvalidateJIDSettingsCache(JID);

            _rwLock.AcquireWriterLock(-1);
            try
            {
                // The indexer throws KeyNotFoundException if the JID is not active, so removing a
                // user twice throws.
                long socketID = _hashTableJIDKey[JID];
                
                _hashTableJIDKey.Remove(JID);
                _hashTableSocketIDKey.Remove(socketID);

                LocalUserState state = _localUserCache[socketID];
                // The state is disposed before it is dropped, which also disposes its roster
                // DataSet and any disposable principal.
                state.Dispose();
                _localUserCache.Remove(socketID);

                List<JabberID> resourceList = _hashTableJIDNoResource[JID.BareJID];
                if (resourceList.Contains(JID))
                    resourceList.Remove(JID);
                
                // Empty lists are removed so that UserExists and bare lookups stop matching once
                // the last resource is gone.
                if (resourceList.Count == 0)
                    _hashTableJIDNoResource.Remove(JID.BareJID);                
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        ///     Gets a (non-referenced) copy of user state data related to the local server state.  This is not the 
        ///     authoritative information, but rather state kept on the current Server about information that
        ///     we can optimize around for better performance.
        /// </summary>
        /// <param name="socketId">SocketID ofr retrieval</param>
        /// <returns>Local user state cache for a user (or empty item if not found)</returns>
        public LocalUserState GetUserCachedData(long socketId)
        {
            _rwLock.AcquireReaderLock(-1);
            try
            {
                LocalUserState state;
                // This returns the live cached object rather than a copy, so changes made by the
                // caller show up in the cache.
                if (_localUserCache.TryGetValue(socketId, out state))
                    return state;
                else
                    return new LocalUserState();                
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
    }
}
