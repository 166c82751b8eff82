using System;
using System.Collections.Generic;
using System.Security.Principal;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Extensions;
using Raldatro.DrareTro.Base;
using System.Net.Security;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    /// Per-connection session state for one user, layered on the security user record; Init resets
    /// every flag so a new instance starts unauthenticated and unbound.
    /// </summary>
    public class ActiveUser : Security.User, IDisposable
    {
        public ActiveUser() : base() { Init(); }
        public ActiveUser(JabberID jid) : base(jid) { Init(); }

        /// <summary>
        /// Public lock object for callers that update several of these flags together; nothing in
        /// this class takes it itself.
        /// </summary>
        public object SyncRoot = new object();

        public long SocketId { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool IsExternallyAuthenticated { get; set; }
        public bool IsAnonymous { get; set; }
        public bool IsResourceBound { get; set; }
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Created lazily on first read, so Dispose only clears it if something ever asked for it.
        /// </summary>
        private List<JabberID> _directedPresenceEntries = null;
        /// <summary>
        /// List of JIDs that have been sent a directed presence
        /// </summary>
        public List<JabberID> DirectedPresenceEntries
        {
            get 
            {
                if (_directedPresenceEntries == null)
                {
                    _directedPresenceEntries = new List<JabberID>();
                }

                return _directedPresenceEntries;
            }
        }

        /// <summary>
        /// Stream Close Packets have been sent and received
        /// </summary>
        public bool IsStreamClosed { get; set; }
        /// <summary>
        /// A Session has been established
        /// </summary>
        public bool IsSessionEstablished { get; set; }

        /// <summary>
        /// Does this client qualify as a "translation service"
        /// </summary>
        public bool IsTranslationService { get; set; }
        /// <summary>
        /// A Roster has been requested by this user
        /// </summary>
        public bool HasRequestedRoster { get; set; }
        /// <summary>
        /// This users roster is now valid
        /// </summary>
        public bool IsRosterValid { get; set; }
        /// <summary>
        /// An initial presence packet has been received from this user
        /// </summary>
        public bool InitialPresencePacketReceived { get; set; }
        /// <summary>
        /// Stores the Principal class for this user after they have been authenticated.
        /// </summary>
        public IPrincipal UserPrincipal { get; set; }

        /// <summary>
        /// Lazily created like the directed-presence list; reading the property always yields a
        /// non-null list.
        /// </summary>
        private List<JabberID> _presenceErrorFromJID = null;
        public List<JabberID> PresenceErrorFromJID
        {
            get
            {
                if (_presenceErrorFromJID == null)
                {
                    _presenceErrorFromJID = new List<JabberID>();
                }

                return _presenceErrorFromJID;
            }
        }

        public bool IsLastPresenceUnavailable { get; set; }
        public bool IsLastPresenceAvailable { get; set; }
        #region init
        protected void Init()
        {
            // -1 marks "no socket yet"; real socket ids are assigned later by the connection
            // layer.
            SocketId = -1;
            IsAuthenticated = false;
            IsExternallyAuthenticated = false;
            IsAnonymous = false;
            IsResourceBound = false;
            IsAvailable = false;
            IsStreamClosed = false;
            IsSessionEstablished = false;
            IsTranslationService = false;
            HasRequestedRoster = false;
            IsRosterValid = false;
            InitialPresencePacketReceived = false;
            IsLastPresenceUnavailable = false;
            IsLastPresenceAvailable = false;
        }
        #endregion

        /// <summary>
        /// Keys on the lower-cased full JID, so the same address in different case maps to one
        /// active-user entry.
        /// </summary>
        protected override string GetKey()
        {
            return JID.ToString().ToLower();
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the principal when it wraps a disposable identity, such as the Windows token
        /// created at logon, then empties both lists without recreating them.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (UserPrincipal is IDisposable)
                ((IDisposable)UserPrincipal).Dispose();

            if (_directedPresenceEntries != null)
            {
                _directedPresenceEntries.Clear();
            }

            if (_presenceErrorFromJID != null)
            {
                _presenceErrorFromJID.Clear();
            }
        }

        #endregion
    }
}
