using System;
using System.Collections;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// This class represents the set of open Administrative Trace Sessions.
    /// This is implemented as a singleton.
    /// </summary>
    public class AdminTraceSessions : DictionaryBase
    {
        /// <summary>
        /// Created eagerly when the type is first used, so every caller shares one table keyed by
        /// socket id.
        /// </summary>
        private static AdminTraceSessions _instance = new AdminTraceSessions();

        private AdminTraceSessions() { }

        /// <summary>
        /// Retrieves the singleton instance of open administrative trace sessions.
        /// </summary>
        public static AdminTraceSessions Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Retrieves the SyncRoot for use when synchronizing with this object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return Dictionary.SyncRoot;
            }
        }

        /// <summary>
        /// This method stops all of the listeners for the administrative trace
        /// sessions.
        /// </summary>
        public void ShutDownAll()
        {
            // Stopping and clearing under one lock means no session can be added or looked up
            // halfway through shutdown.
            lock (this.SyncRoot)
            {
                foreach (AdminTraceSession session in this.InnerHashtable.Values)
                {
                    session.Listener.Stop();
                    session.Listener.Dispose();
                }

                this.Clear();
            }
        }

        /// <summary>
        /// Adds an administrative trace session to this data structure.
        /// </summary>
        /// <param name="s">An AdminTraceSession reference.</param>
        public void Add(AdminTraceSession s)
        {

            if (s == null)
                throw new ArgumentNullException("s");

            lock (this.SyncRoot)
            {
                // Dictionary.Add throws if the socket already has a session, so one connection
                // holds at most one trace session.
                this.Dictionary.Add(s.SocketID, s);
            }
        }

        /// <summary>
        /// Removes an admintrace session from this data structure.
        /// </summary>
        /// <param name="socketID">The socket ID of the session to remove.</param>
        /// <returns>The admintrace session that was removed.</returns>
        public AdminTraceSession Remove(long socketID)
        {
            AdminTraceSession o;

            lock (this.SyncRoot)
            {
                // The indexer returns null for an unknown socket, so removing an absent id returns
                // null rather than throwing.
                o = this[socketID];
                Dictionary.Remove(socketID);
            }

            return o;
        }

        /// <summary>
        /// Checks to see if a given socket ID is managing a session
        /// in this data structure.
        /// </summary>
        /// <param name="socketID">The socket ID to check.</param>
        /// <returns>Whether the AdministrativeTraceSession is contained in this data structure.</returns>
        public bool Contains(long socketID)
        {
            bool answer;
            lock (this.SyncRoot)
            {
                answer = Dictionary.Contains(socketID);
            }

            return answer;
        }


        /// <summary>
        /// Checks to see if a given admintrace session is found
        /// in this data structure.
        /// </summary>
        /// <param name="s">The AdminTraceSession to check.</param>
        /// <returns>Whether the current AdministrativeTraceSession is contained in this data structure.</returns>
        public bool Contains(AdminTraceSession s)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            bool answer;
            lock (this.SyncRoot)
            {
                answer = Dictionary.Contains(s.SocketID);
            }

            return answer;
        }

        /// <summary>
        /// Retrieves an AdministrativeTraceSession based on its socket ID.
        /// </summary>
        public AdminTraceSession this[long socketID]
        {
            get
            {
                AdminTraceSession o;
                // The lock is reentrant, so Remove can call this indexer while already holding
                // SyncRoot.
                lock (SyncRoot)
                {
                    o = (AdminTraceSession)Dictionary[socketID];
                }
                return o;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Value");
                }
                lock (SyncRoot)
                {
                    // The key is taken from the session's own SocketID, so the indexer argument in
                    // a set is ignored.
                    Dictionary[value.SocketID] = value;
                }
            }
        }

    }
}
