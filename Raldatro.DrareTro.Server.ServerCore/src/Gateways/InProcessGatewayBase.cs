/*
 * Base class for gateways that run inside the server process. A subclass supplies its names, its
 * default-handler flag and its configuration reading. The base holds the gateway collection, the
 * session manager, handler mappings built from that session manager and an ad hoc command
 * processor. ProcessTransaction checks the processing flag that Start, Stop, Pause and Resume set,
 * then dispatches to the matching handlers. The SendAndForget overloads hand outgoing data to the
 * session manager. Sockets accepted by the server's socket manager are re-raised through a
 * protected event for subclasses.
 */
using System;
using System.Diagnostics;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;

using Packet = Raldatro.DrareTro.Base.Packet;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
    public abstract class InProcessGatewayBase : IConfigurable, IManageable
    {
        #region Protected/Private Memebers
        private Gateways _gateways;
        private SessionManager _sessionManager;
        private XMPPSocketManager _xmppSocketManager;
        /// <summary>
        /// The getter hands out this same instance, so anything a caller adds to it changes the
        /// domains this gateway reports.
        /// </summary>
        private JabberIDCollection _normalizedDomainJabberIDs = new JabberIDCollection();
        private System.Threading.ReaderWriterLock _domainRWLock = new System.Threading.ReaderWriterLock();
        private PacketHandlerMappings _packetHandlers;
        private ManageableState _currentState = ManageableState.Stopped;
        private MasterCommand _adHocCommands;
        /// <summary>
        /// Starts true, so ProcessTransaction accepts packets before Start is called even though
        /// the state reads Stopped; volatile so that a Pause or Stop on one thread is seen by
        /// threads processing packets.
        /// </summary>
        private volatile bool _canProcess = true;
        #endregion
        #region Construction
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="gatewaysCollection"></param>
        /// <param name="sm"></param>
        public InProcessGatewayBase(Gateways gatewaysCollection, SessionManager sm)
        {
            _gateways = gatewaysCollection;
            _sessionManager = sm;
            // Subscribing here starts event forwarding as soon as the object is built, regardless
            // of the Start/Stop state.
            _xmppSocketManager = sm.Server.PacketProcessor.SocketManager;
            _xmppSocketManager.NewSocketAccepted += new XMPPSocketManager.NewSocketAcceptedEventHandler(_xmppSocketManager_NewSocketAccepted);

            _packetHandlers = new PacketHandlerMappings(sm);
            _adHocCommands = new MasterCommand(this);
        }
        #endregion
        #region Public Properties
        public MasterCommand AdHocCommandProcessor
        {
            get { return _adHocCommands; }
        }
        /// <summary>
        /// .NET 2.0 "State Machine"
        /// </summary>
        public ManageableState CurrentState
        {
            get { return _currentState; }
            // Setting this changes only the reported state; it does not touch the processing flag,
            // so the two can disagree.
            set { _currentState = value; }
        }

        /// <summary>
        /// Can be overriden for features that can't be discovered by packet handler interrogation.
        /// </summary>
        public virtual DiscoveryInfoFeatures DiscoveryFeatures
        {
            get
            {
                // By default the features come from whatever the registered packet handlers
                // report.
                return PacketHandlers.DiscoveryFeatures;
            }
        }

        protected PacketHandlerMappings PacketHandlers { get { return _packetHandlers; } } 

        protected event NewSocketAcceptedEventHandler NewSocketAccepted;

        /// <summary>
        /// Returns an array of normalized JabberIDs (lowercase as per XMPP 5.2.3 (http://www.ietf.org/internet-drafts/draft-ietf-xmpp-core-20.txt)) that specify the configured domain names for this SERVER.
        /// </summary>
        public JabberIDCollection NormalizedRoutingDomains
        {
            [DebuggerStepThrough]
            get
            {
                return _normalizedDomainJabberIDs;
            }
        }

        public Gateways Gateways
        {
            [DebuggerStepThrough]
            get { return _gateways; }
        }

        public SessionManager SessionManager
        {
            [DebuggerStepThrough]
            get { return _sessionManager; }
        }

        /// <summary>
        /// Will only process packet:
        /// 1) Directed to one configured domain (AIM, MSN, etc...)
        /// </summary>
        /// <param name="pt"></param>
        public virtual PacketTransaction ProcessTransaction(PacketTransaction pt)
        {
            // Rejects transactions while paused or stopped, but only after Pause or Stop has
            // cleared the flag.
            if (!_canProcess) throw new ObjectNotStartedException();

            // Matching handlers run one after another on the same transaction; either way the same
            // pt object is returned to the caller.
            if (PacketHandlers.CanHandlePacket(pt.Packet))
                PacketHandlers.InvokePacketHandlersSerial(pt);
            else
                pt.SetHandledFalseAllowTrue();

            return pt;
        }

        public virtual bool HandlesDirectlyAddressedFullyQualifiedJIDSWithoutRouting
        {
            get { return false; }
        }

        /// <summary>
        /// The default leaves the packet unchanged and reports success; subclasses override this to
        /// rewrite addresses.
        /// </summary>
        protected virtual bool OnTranslatePacketToFromAddress(Packet p)
        {
            return true;
        }

        public bool TranslatePacketToFromAddresses(Packet p)
        {
            return OnTranslatePacketToFromAddress(p);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// The null check skips forwarding when no subclass has subscribed, which avoids a
        /// NullReferenceException on the event.
        /// </summary>
        private void _xmppSocketManager_NewSocketAccepted(XMPPSocket sckt, XMPPSocketListener originatingListener)
        {
            if (NewSocketAccepted != null)
                NewSocketAccepted(sckt, originatingListener);
        }
        #endregion

        #region Abstract
        public abstract string NamePrefix
        {
            get;
        }
        public abstract string FriendlyName
        {
            get;
        }
        public abstract string FriendlyDescription
        {
            get;
        }
        public abstract bool IsDefaultPacketHandler
        {
            get;
        }
        #endregion

        #region IManageable Members
        public ManageableState ManageableState
        {
            get { return _currentState; }
        }

        protected bool CanProcessPackets
        {
            get { return _canProcess; }
            set { _canProcess = value; }
        }

        public virtual void Pause()
        {
            // The flag is cleared before the state changes, so ProcessTransaction refuses work
            // from this point on.
            _canProcess = false;
            _currentState = ManageableState.PausePending;
        }

        public virtual void Resume()
        {
            // The state passes through Resuming before Started, so another thread may briefly
            // observe Resuming.
            _currentState = ManageableState.Resuming;
            _canProcess = true;
            _currentState = ManageableState.Started;
        }

        public virtual void Start()
        {
            _canProcess = true;
            _currentState = ManageableState.Started;
        }

        public virtual void Stop()
        {
            _canProcess = false;
            _currentState = ManageableState.Stopped;
        }
        #endregion

        #region IConfigurable Members

        public abstract void ReadConfiguration(object configuration);

        #endregion

        protected delegate void NewSocketAcceptedEventHandler(XMPPSocket sckt, XMPPSocketListener originatingListener);

        public void SendAndForget(Packet PacketToSend)
        {
            // A non-default gateway sending a packet whose To server, lowercased, is a domain the
            // session manager supports uses RouteAndForget. A default handler, a packet with no
            // To, or an unsupported domain falls through to plain SendAndForget.
            if (!IsDefaultPacketHandler && PacketToSend.HasToAttribute() && _sessionManager.IsDomainSupported(PacketToSend.To.Server.ToLower()))
                SessionManager.RouteAndForget(PacketToSend);
            else
                SessionManager.SendAndForget(PacketToSend);
        }

        /// <summary>
        /// These overloads skip the routing check and send straight to the given socket id.
        /// </summary>
        public void SendAndForget(Packet PacketToSend, long socketID)
        {
            SessionManager.SendAndForget(PacketToSend, socketID);
        }

        public void SendAndForget(byte[] dataToSend, long socketID)
        {
            SessionManager.SendAndForget(dataToSend, socketID);
        }

        public void SendAndForget(string dataToSend, long socketID)
        {
            SessionManager.SendAndForget(dataToSend, socketID);
        }
    }
}
