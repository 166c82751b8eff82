/*
 * Keeps the server's connected users in a cache keyed by string, with three side indexes so a user
 * can be found by socket id, by full JID, or by bare JID, where one bare JID may map to several
 * cache keys. Within this class, only Add(string, ActiveUser) and Remove(string) change the
 * indexes, and they change them together with the base cache under the writer lock of the
 * inherited RWLock, so indexes and base entries stay in step. The lookups and Contains overloads
 * take the reader lock, read an index to get a cache key, then fetch the user through the base
 * string indexer. GetDebugState writes the indexes, base items and lock flags into a text dump for
 * tracing.
 */
using System;
using Raldatro.Trace;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.Caching;

namespace Raldatro.DrareTro.Server.ServerCore
{
    public class ActiveUsersCache : CacheBase<ActiveUser>
    {
        /// <summary>
        /// Maps a socket id to the cache key of the user on that connection; when a newer entry
        /// arrives on the same socket id, the value is overwritten with the newer key.
        /// </summary>
        private Dictionary<long, string> _socketIndex;
        /// <summary>
        /// Maps a JID, as stored on the user, to its single cache key; a later entry with an equal
        /// JID overwrites the key.
        /// </summary>
        private Dictionary<JabberID, string> _jidIndex;
        /// <summary>
        /// Maps a bare JID to the cache keys of all entries under it, in the order they were added;
        /// Remove deletes a list once it becomes empty.
        /// </summary>
        private Dictionary<JabberID, List<string>> _bareJIDIndex;

        public ActiveUsersCache()
        {

        }

        /// <summary>
        /// Created on first access, so these three properties never return null; code that must not
        /// create a dictionary checks the backing field instead, as the Contains overloads do.
        /// </summary>
        protected Dictionary<long, string> SocketIndex
        {
            get
            {
                if (this._socketIndex == null)
                {
                    this._socketIndex = new Dictionary<long, string>();
                }
                return this._socketIndex;
            }
        }

        protected Dictionary<JabberID, string> JIDIndex
        {
            get
            {
                if (this._jidIndex == null)
                {
                    this._jidIndex = new Dictionary<JabberID, string>();
                }
                return this._jidIndex;
            }
        }

        protected Dictionary<JabberID, List<string>> BareJIDIndex
        {
            get
            {
                if (this._bareJIDIndex == null)
                {
                    this._bareJIDIndex = new Dictionary<JabberID, List<string>>();
                }
                return this._bareJIDIndex;
            }
        }

        /// <summary>
        /// Resolves socket id to cache key, then key to user. An unknown socket id makes the
        /// dictionary throw KeyNotFoundException, which is caught and traced, so the caller gets
        /// null instead of an exception; any other exception from the lookup is handled the same
        /// way.
        /// </summary>
        public ActiveUser this[long socketId]
        {
            get
            {
                ActiveUser user = null;

                this.RWLock.AcquireReaderLock(-1);

                try
                {
                    string key = SocketIndex[socketId];
                    user = this[key];
                }
                catch (Exception)
                {
                    if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceError(this.GetType(), "socketId {0} not found in active user cache. User must have disconnected.", socketId);

                }
                finally
                {
                    this.RWLock.ReleaseReaderLock();
                }

                return user;
            }

        }

        /// <summary>
        /// Each helper catches and traces its own errors, so one failing section leaves the other
        /// sections in the dump; the outer catch covers the remaining calls and still returns
        /// whatever text was written before the failure.
        /// </summary>
        internal string GetDebugState()
        {
            System.Text.StringBuilder sb = null;
            try
            {
                sb = new System.Text.StringBuilder();
                sb.AppendLine("=============================================");
                sb.AppendLine(" Dump of ActiveUsersCache object state");
                sb.AppendLine("=============================================");

                #region Index contents
                // Reading these properties creates any index that did not exist yet, so the null
                // checks always pass and an unused index is dumped with Count 0.
                if (this.SocketIndex != null) this.AppendDictionaryState(this.SocketIndex, sb, "SocketIndex");
                if (this.JIDIndex != null) this.AppendDictionaryState(this.JIDIndex, sb, "JIDIndex");
                if (this.BareJIDIndex != null) this.AppendDictionaryState(this.BareJIDIndex, sb, "BareJIDIndex");
                if (this.Items != null) this.AppendEnumerableState(this.Items, sb, "Items");
                if (this.Keys != null) this.AppendEnumerableState(this.Keys, sb, "Keys");
                #endregion Index contents

                sb.AppendLine("---------------------------------------------");

                #region ownership properties
                this.AppendPropertyState(this.Count, sb, "Count");
                this.AppendPropertyState(this.ExpirationTimeSpan, sb, "ExpirationTimeSpan");

                if (this.RWLock != null)
                {
                    this.AppendPropertyState(this.RWLock.IsReaderLockHeld, sb, "RWLock.IsReaderLockHeld");
                    this.AppendPropertyState(this.RWLock.IsWriterLockHeld, sb, "RWLock.IsWriterLockHeld");
                    this.AppendPropertyState(this.RWLock.WriterSeqNum, sb, "RWLock.WriterSeqNum");
                }
                #endregion
                sb.AppendLine("---------------------------------------------");

                sb.AppendLine("=============================================");
            }
            catch (System.Exception ex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceError(this.GetType(), "The following error occured within ActiveUsersCache.GetDebugState: {0}\n{1}",
                    (ex.Message == null ? "no message" : ex.Message),
                    (ex.StackTrace == null ? "no stack trace" : ex.StackTrace));
            }

            return (sb != null) ? sb.ToString() : string.Empty;

        }

        /// <summary>
        /// A null value makes GetHashCode throw NullReferenceException; the catch traces it and
        /// nothing is written for that property.
        /// </summary>
        internal void AppendPropertyState<T>(T value, System.Text.StringBuilder sb, string title)
        {
            try
            {
                sb.AppendFormat(" Property {0} = {1}   HashCode = {2}", title, value, value.GetHashCode().ToString());
            }
            catch (System.Exception ex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceError(this.GetType(), "The following error occured within ActiveUsersCache.AppendPropertyState: {0}\n{1}",
                    (ex.Message == null ? "no message" : ex.Message),
                    (ex.StackTrace == null ? "no stack trace" : ex.StackTrace));
            }
        }

        /// <summary>
        /// For BareJIDIndex the value is a List&lt;string&gt;, whose ToString prints the type name
        /// rather than the keys it holds. A null key or value in any pair throws inside the loop,
        /// which ends the section at that pair.
        /// </summary>
        internal void AppendDictionaryState<T, C>(Dictionary<T, C> dic, System.Text.StringBuilder sb, string title)
        {
            try
            {
                sb.AppendLine("---------------------------------------------");
                sb.AppendLine(" " + title + " state");
                sb.AppendLine("---------------------------------------------");
                this.AppendPropertyState(dic.Count, sb, "Count");
                this.AppendPropertyState(dic.Comparer, sb, "Comparer");

                foreach (KeyValuePair<T, C> pair in dic)
                {
                    sb.AppendFormat("Key = {0} Value = {1} KeyHashCode = {2} ValueHashCode = {3}", pair.Key.ToString(), pair.Value.ToString(), pair.Key.GetHashCode().ToString(), pair.Value.GetHashCode().ToString());
                }
                sb.AppendLine("---------------------------------------------");
            }
            catch (System.Exception ex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceError(this.GetType(), "The following error occured within ActiveUsersCache.AppendDictionaryState: {0}\n{1}",
                    (ex.Message == null ? "no message" : ex.Message),
                    (ex.StackTrace == null ? "no stack trace" : ex.StackTrace));
            }
        }

        /// <summary>
        /// A null item throws on ToString, which ends the section at that item through the catch
        /// below.
        /// </summary>
        internal void AppendEnumerableState<T>(IEnumerable<T> col, System.Text.StringBuilder sb, string title)
        {
            try
            {
                sb.AppendLine("---------------------------------------------");
                sb.AppendLine(" " + title + " state");
                sb.AppendLine("---------------------------------------------");
                foreach (T item in col)
                {
                    sb.AppendFormat("Item = {0} ItemHashCode = {1}", item.ToString(), item.GetHashCode().ToString());
                }
                sb.AppendLine("---------------------------------------------");
            }
            catch (System.Exception ex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceError(this.GetType(), "The following error occured within ActiveUsersCache.AppendEnumerableState: {0}\n{1}",
                    (ex.Message == null ? "no message" : ex.Message),
                    (ex.StackTrace == null ? "no stack trace" : ex.StackTrace));
            }
        }

        /// <summary>
        /// A full JID (with a resource) resolves through JIDIndex to one entry; a bare JID resolves
        /// through BareJIDIndex to the first key in its list. Example: user@host/phone then
        /// user@host/desk added; looking up user@host returns the phone entry, and re-adding phone
        /// moves its key to the end of the list. An empty list or a listed key missing from the
        /// base cache returns a new empty ActiveUser, while a bare JID with no list returns null,
        /// so callers must handle both. Unlike the socket-id indexer, exceptions are not caught
        /// here.
        /// </summary>
        public ActiveUser this[JabberID jid]
        {
            get
            {
                ActiveUser user = null;

                this.RWLock.AcquireReaderLock(-1);

                try
                {
                    if (jid.HasResource == true)
                    {
                        if (this._socketIndex == null || !this.JIDIndex.ContainsKey(jid))
                        {
                            return new ActiveUser();
                        }
                        string key = this.JIDIndex[jid];
                        user = this[key];
                    }
                    else
                    {
                        List<string> users;
                        if (this.BareJIDIndex.TryGetValue(jid.BareJID, out users))
                        {
                            if (users == null || users.Count == 0)
                            {
                                return new ActiveUser();
                            }
                            string key = users[0];
                            if (!Contains(key))
                            {
                                return new ActiveUser();
                            }
                            user = this[key];
                        }
                    }
                }
                finally
                {
                    this.RWLock.ReleaseReaderLock();
                }

                return user;
            }
        }

        /// <summary>
        /// Returns false without taking the lock while the socket index has never been created or
        /// is empty; otherwise the check runs under the reader lock.
        /// </summary>
        public bool Contains(long socketId)
        {
            if (this._socketIndex == null || this._socketIndex.Count == 0)
            {
                return false;
            }

            bool contains = false;
            this.RWLock.AcquireReaderLock(-1);

            try
            {
                contains = this.SocketIndex.ContainsKey(socketId);
            }
            finally
            {
                this.RWLock.ReleaseReaderLock();
            }

            return contains;

        }

        /// <summary>
        /// With a resource, the exact full JID must be indexed; without one, the bare JID matches
        /// if any entry under it exists. Returns false without locking until the JID index has been
        /// created.
        /// </summary>
        public bool Contains(JabberID jid)
        {
            if (this._jidIndex == null)
            {
                return false;
            }
            bool contains = false;
            this.RWLock.AcquireReaderLock(-1);

            try
            {
                if (jid.HasResource == true)
                {
                    contains = this.JIDIndex.ContainsKey(jid);
                }
                else
                {
                    contains = this.BareJIDIndex.ContainsKey(jid);
                }
            }
            finally
            {
                this.RWLock.ReleaseReaderLock();
            }
            return contains;
        }

        /// <summary>
        /// Builds an ActiveUser from the connection facts and stores it under the key the user
        /// computes for itself, replacing any entry already stored under that key.
        /// </summary>
        public ActiveUser Add(JabberID jid, long socketId, IPrincipal principal, bool isAuthenticated, bool isResourceBound, bool isAnonymous, bool isExternallyAuthenticated)
        {
            ActiveUser retVal = null;
            ActiveUser user = new ActiveUser(jid);
            user.SocketId = socketId;
            user.UserPrincipal = principal;
            user.IsAuthenticated = isAuthenticated;
            user.IsResourceBound = isResourceBound;
            user.IsAnonymous = isAnonymous;
            user.IsExternallyAuthenticated = isExternallyAuthenticated;
            retVal = Add(user.Key, user);
            return retVal;

        }

        /// <summary>
        /// A duplicate key replaces rather than fails: the old entry is first removed through
        /// Remove(string), which disposes it and clears its index entries. That call, like
        /// Contains(key), runs while this method already holds the writer lock, so the lock is
        /// taken again on the same thread. Socket and JID index entries are overwritten when
        /// another key already owns them, so the newest entry wins those lookups.
        /// </summary>
        public override ActiveUser Add(string key, ActiveUser value)
        {
            ActiveUser retVal = null;
            this.RWLock.AcquireWriterLock(-1);

            try
            {
                if (this.Contains(key) == true)
                {
                    this.Remove(key);
                }


                #region Bare JID
                List<string> users;
                if (this.BareJIDIndex.TryGetValue(value.JID.BareJID, out users))
                {
                    if (!users.Contains(key))
                    {
                        users.Add(key);
                    }
                }
                else
                {
                    users = new List<string>();
                    users.Add(key);
                    this.BareJIDIndex.Add(value.JID.BareJID, users);
                }
                #endregion Bare JID

                retVal = base.Add(key, value);

                if (!this.SocketIndex.ContainsKey(value.SocketId))
                {
                    this.SocketIndex.Add(value.SocketId, key);
                }
                else
                {
                    this.SocketIndex[value.SocketId] = key;
                }

                if (!this.JIDIndex.ContainsKey(value.JID))
                {
                    this.JIDIndex.Add(value.JID, key);
                }
                else
                {
                    this.JIDIndex[value.JID] = key;
                }
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                this.RWLock.ReleaseWriterLock();
            }


            return retVal;

        }

        /// <summary>
        /// Finds the cache key for the JID and removes that whole entry through Remove(string), so
        /// every index is updated; returns false with nothing changed when the JID is not in
        /// JIDIndex.
        /// </summary>
        public bool Remove(JabberID jid)
        {
            this.RWLock.AcquireWriterLock(-1);

            try
            {
                if (this._jidIndex == null || this.JIDIndex.Count == 0 || !this.JIDIndex.ContainsKey(jid))
                {
                    return false;
                }
                return this.Remove(this.JIDIndex[jid]);
            }
            finally
            {
                this.RWLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// The first Contains check skips the writer lock for absent keys; the checks are repeated
        /// once the lock is held because another thread may remove the key in between.
        /// </summary>
        public override bool Remove(string key)
        {

            bool retVal = false;

            if (this.Contains(key))
            {

                this.RWLock.AcquireWriterLock(-1);

                try
                {
                    // The socket entry is removed only while it still points to this key. Example:
                    // key A on socket 7, then key B added on socket 7 makes SocketIndex[7] = B, so
                    // removing A keeps 7 mapped to B.
                    if (this.Contains(key) && this.SocketIndex.ContainsKey(this[key].SocketId) && this.SocketIndex[this[key].SocketId] == key)
                    {
                        this.SocketIndex.Remove(this[key].SocketId);
                    }
                    if (this.Contains(key) && this.JIDIndex.ContainsKey(this[key].JID))
                    {
                        this.JIDIndex.Remove(this[key].JID);
                    }

                    if (!this.Contains(key))
                    {
                        return false;
                    }

                    ActiveUser value = this[key];

                    // BareJIDIndex is indexed directly, so a missing list would throw
                    // KeyNotFoundException; Add creates the list before storing an entry, so it is
                    // present for entries added through this class.
                    List<string> users = this.BareJIDIndex[value.JID.BareJID];

                    if (users.Contains(key))
                    {
                        users.Remove(key);
                    }

                    // Dropping the empty list keeps Contains false for a bare JID once its last
                    // entry is gone.
                    if (users.Count == 0)
                    {
                        this.BareJIDIndex.Remove(value.JID.BareJID);
                    }

                    ((IDisposable)value).Dispose();
                    retVal = base.Remove(key);
                }
                finally
                {
                    this.RWLock.ReleaseWriterLock();
                }
            }

            return retVal;
        }

    }
}
