namespace Raldatro.DrareTro.Base.BOSH
{
    using System.Threading;

    /// <summary>
    /// Containing object for all session information about connected BOSH client.
    /// </summary>
    /// <remarks>
    /// Collects all of the pertinent information that is generated at stream creation and 
    /// is associated with the session established between the client and server.  
    /// This object stores the results of that initial session creation for the length of the session.
    /// </remarks>
    public class BOSHSessionInformation
    {
        #region Fields
        /// <summary>
        /// Exposed through SessionLock for callers to coordinate access to the session; nothing
        /// here takes this lock.
        /// </summary>
        private object _sessionLock;
        /// <summary>
        /// Guards only the lazy creation of the response event.
        /// </summary>
        private object _responseLock;
        
        private BOSHSessionState    _sessionState;
        private int                 _maxQueuedResponses;
        private int                 _maxWaitTime;
        private string              _maxClientBoshVersion;
        private string              _language;
        private string              _authId;
        private string              _SID;
        private int                 _maxInactivity;
        private bool                _boshStreamOpenResponseSent;
        private long                _boundXmppSocketId;
        private long                _currentXmppSocketId;
        /// <summary>
        /// Never created here, so it is null unless other code assigns it.
        /// </summary>
        private ReaderWriterLock    _rwLock;
        /// <summary>
        /// Marked volatile so that reads from other threads see the latest value; this does not
        /// make read-modify-write updates atomic.
        /// </summary>
        private volatile int        _queuedResponses;
        /// <summary>
        /// Created on first use by ResponseEvent, and starts in the unsignalled state.
        /// </summary>
        private ManualResetEvent    _responseEvent;
        #endregion

        #region ctor
        /// <summary>
        /// Default constructor
        /// </summary>
        public BOSHSessionInformation()
        {
            // The default constructor sets only the locks, so the state stays at the enum default
            // and the SID stays null.
            _sessionLock = new object();
            _responseLock = new object();
        }

        /// <summary>
        /// Creates an instance of a BOSH session object that encapsulates all information and tracking data associated with a BOSH based XML Stream.
        /// </summary>
        /// <param name="sid">The Session ID (SID) for the BOSH session</param>
        /// <param name="maxQueuedResponses">The maximum number of queued responses</param>
        /// <param name="maxWaitTime">The maximum wait time for a response</param>
        /// <param name="maxClientBoshVersion">The maximum version of the BOSH protocol supported by the client</param>
        /// <param name="language">The language that the entity would like to receive localized streams, errors etc. in</param>
        public
        BOSHSessionInformation(string sid, int maxQueuedResponses, int maxWaitTime, 
            string maxClientBoshVersion, string language)
        {
            _sessionLock = new object();
            _responseLock = new object();
            this._SID = sid;
            this._maxQueuedResponses = maxQueuedResponses;
            this._maxWaitTime = maxWaitTime;
            this._maxClientBoshVersion = maxClientBoshVersion;
            this._language = language;
            // Only the constructors that take parameters start the session as Initialized.
            _sessionState = BOSHSessionState.Initialized;
            _queuedResponses = 0;
        }

        /// <summary>
        /// Creates an instance of a BOSH session object that is bound to an XMPP socket.
        /// </summary>
        /// <param name="sid">The Session ID (SID) for the BOSH session</param>
        /// <param name="maxQueuedResponses">The maximum number of queued responses</param>
        /// <param name="maxWaitTime">The maximum wait time for a response</param>
        /// <param name="maxClientBoshVersion">The maximum version of the BOSH protocol supported by the client</param>
        /// <param name="language">The language that the entity would like to receive localized streams, errors etc. in</param>
        /// <param name="boundXmppSocketId">The XMPP socket id that this BOSH session is bound to</param>
        public
        BOSHSessionInformation(string sid, int maxQueuedResponses, int maxWaitTime, 
            string maxClientBoshVersion, string language, long boundXmppSocketId) : 
            this(sid, maxQueuedResponses, maxWaitTime, maxClientBoshVersion, language)
        {
            // Runs after the chained constructor, so every other field is already set when the
            // socket id is stored.
            _boundXmppSocketId = boundXmppSocketId;
        }

        #endregion

        #region read/write properties

        /// <summary>
        /// Authentication ID for a BOSH session.
        /// </summary>
        public string AuthId
        {
            get { return _authId; }
            set { _authId = value; }
        }

        /// <summary>
        /// Whether or not the response for the creation of the
        /// BOSH session has been sent.
        /// </summary>
        public bool BoshStreamOpenResponseSent
        {
            get { return _boshStreamOpenResponseSent; }
            set { _boshStreamOpenResponseSent = value; }
        }

        /// <summary>
        /// Gets or sets the bound XMPP socket id.
        /// </summary>
        public long BoundXmppSocketId
        {
            get { return _boundXmppSocketId; }
            set { _boundXmppSocketId = value; }
        }
        
        /// <summary>
        /// Language of the session.
        /// </summary>
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        
        /// <summary>
        /// Gets or sets the last-connected XMPP socket id.
        /// </summary>
        public long LastSocketId
        {
            // Backed by the current socket field, which is separate from BoundXmppSocketId; the
            // two can differ.
            get { return _currentXmppSocketId; }
            set { _currentXmppSocketId = value; }
        }
        
        /// <summary>
        /// The latest version of BOSH supported by the client.
        /// </summary>
        public string MaxClientBoshVersion
        {
            get { return _maxClientBoshVersion; }
            set { _maxClientBoshVersion = value; }
        }
  		
        /// <summary>
        /// Starts at 0 and is not given a value by any constructor here.
        /// </summary>
        public int MaxInactivity
        {
            get { return _maxInactivity; }
            set { _maxInactivity = value; }
        }
        
        /// <summary>
        /// The maximum number of queued responses for the client.
        /// </summary>
        public int MaxQueuedResponses
        {
            get { return _maxQueuedResponses; }
            set { _maxQueuedResponses = value; }
        }

        /// <summary>
        /// Maximum time a response can be queued.
        /// </summary>
        public int MaxWaitTime
        {
            get { return _maxWaitTime; }
            set { _maxWaitTime = value; }
        }
 
        /// <summary>
        /// Number of responses that are queued for the client.
        /// </summary>
        public int QueuedResponses
        {
            // The setter is not atomic with reads, so callers that increment the count need their
            // own lock.
            get { return _queuedResponses; }
            set { _queuedResponses = value; }
        }

        /// <summary>
        /// <see cref="ManualResetEvent"/> that can be used to restrict traffic from 
        /// being sent to a client.
        /// </summary>
        /// <remarks>
        /// This is first created when requested.
        /// </remarks>
        public ManualResetEvent ResponseEvent
        {
            get
            {
                // Only the check and the creation are under the lock. The return sits outside it,
                // which is fine because the field is never reset once set.
                lock (_responseLock)
                    if (_responseEvent == null)
                        _responseEvent = new ManualResetEvent(false);
                
                return _responseEvent;
            }
        }

        /// <summary>
        /// Read only accessor to the session lock object
        /// </summary>
        public object SessionLock
        {
            // The same object for the life of the instance, so every caller locks the same
            // monitor.
            get { return _sessionLock; }
        }
        
        /// <summary>
        /// Accessor that sets the currently active state of the BOSH session
        /// </summary>
        public BOSHSessionState SessionState
        {
            get { return _sessionState; }
            set { _sessionState = value; }
        }

        /// <summary>
        /// Accessor that exposes a unique string identifier for a BOSH entity. 
        /// </summary>
        public string SID
        {
            get { return _SID; }
            set { _SID = value; }
        }
        #endregion
    }
}
