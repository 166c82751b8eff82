/*
 * Manages server-to-server traffic for the session manager. PreProcessTransaction screens message,
 * presence and IQ packets arriving on server sockets for proper addressing, an authenticated
 * domain pair, and a pair bound to that socket. SendPacket checks that S2S is enabled and the
 * remote domain passes the filters, then queues the packet on the lazily created S2SSocketManager.
 * ReadConfiguration rebuilds the per-domain stream features (STARTTLS and SASL mechanisms), the
 * SASL negotiators and the packet handlers. Start and Resume run a timer that closes idle or
 * never-authenticated outgoing sockets and dead incoming ones. The disco overrides list open
 * connections to callers allowed the enumerate policy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Raldatro.Net;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;



namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
	
	[Traceable(TraceLevel.Verbose, "admin", "Gateway for all S2S connections")]
	public class S2SGateway : DiscoverableInProcessGatewayBase<S2SGatewayConfig>
	{
    
        //Declarations and Constants
		public const string Prefix = "s2s";
        /// <summary>
        /// Keepalive sweep period in milliseconds: 120000 ms is one sweep every two minutes.
        /// </summary>
        private const int OUTGOING_KEEPALIVE_INTERVAL = 120000;
        /// <summary>
        /// Idle limit in seconds, added to an outgoing socket's last successful send time; 3600 s
        /// is one hour.
        /// </summary>
        private const int S2SConnectionInactivityTimeout = 3600;
		private S2SSocketManager _s2sSocketManager;
		/// <summary>
		/// SASL negotiators created by ReadConfiguration from configuration, exposed through
		/// Negotiators.
		/// </summary>
		private AuthNegotiators _authNegotiators = new AuthNegotiators();
		/// <summary>
		/// Stream features keyed by domain name. ReadConfiguration clears and refills them, and
		/// FeaturesByDomain hands out this same dictionary rather than a copy.
		/// </summary>
		private Dictionary<string,StreamFeatureDictionary> _streamFeaturesByDomain = new Dictionary<string,StreamFeatureDictionary>();
		/// <summary>
		/// Cached runtime type, used as the trace source in the trace calls below.
		/// </summary>
		private Type _mytype;
        private System.Threading.Timer _outgoingKeepaliveTimer;
        private byte[] _outgoingKeepaliveTimer_Elapsed_DATATOSEND = System.Text.Encoding.UTF8.GetBytes(" ");
				
		
		public S2SGateway(Gateways gatewaysCollection, SessionManager sm)
            : base(gatewaysCollection, sm)
		{	
			// Subscribing in the constructor means accepted server-category sockets reach the
			// socket manager as soon as listeners deliver them.
			NewSocketAccepted += new NewSocketAcceptedEventHandler(S2SGateway_NewSocketAccepted);
			_mytype = GetType();
		}

        //static Functions

        public static bool IsPacketFromS2SConnection(long socketID, SessionManager sm)
        {
            // A socket ID with no live socket counts as not S2S and returns false rather than
            // raising an error.
            XMPPSocket xs = sm.GetXMPPSocket(socketID);

            if(xs == null)
            {
                return false;
            }

            // Only the socket's category decides this; the packet's addresses are not looked at.
            return (xs.Category == SocketCategoryEnum.Server);
        }

        public static bool IsPacketFromS2SConnection(Packet p, SessionManager sm)
        {
            return IsPacketFromS2SConnection(p.SocketID, sm);
        }

        public static bool ValidateToFromOnS2SPacket(Packet p, SessionManager sm)
        {
            // Both addresses must be present and non-empty. Otherwise an improper-addressing
            // stream error is raised on the packet's socket and false is returned.
            if(p.To == null || p.From == null || p.To.IsEmpty || p.From.IsEmpty)
            {
                sm.Server.HandleException(new ImproperAddressingStreamException(p.SocketID));
                return false;
            }

            return true;
        }
       
        public bool ValidateS2SConnectionIsAuthenticated(Packet p, SessionManager sm)
        {
            IncomingS2SSocket sckt;

            // The incoming socket is looked up by socket ID plus the (To, From) domain pair. If
            // the manager yields nothing, false is returned with no error. A socket that is found
            // but not authenticated raises a not-authorized stream error.
            if(S2SSocketManager.TryGetOrCreateIncomingSocket(p.SocketID, new S2SDomainPair(p.To, p.From), out sckt))
            {
                if(sckt.IsAuthenticated)
                {
                    return true;
                }

                sm.Server.HandleException(new NotAuthorizedStreamException(p.SocketID, "S2S Connection not yet authorized."));
                return false;
            }
            
            return false;
        }

        /// <summary>
        /// Short-circuits, so addressing is only validated, and its error only raised, for packets
        /// that really arrived on server-category sockets.
        /// </summary>
        public static bool IsPacketFromS2SConnectionForceValidation(Packet p, SessionManager sm)
        {
            return IsPacketFromS2SConnection(p, sm) && ValidateToFromOnS2SPacket(p, sm);
        }

        //Properties
		
		public S2SSocketManager S2SSocketManager
		{
			get
			{
				// Built on first access instead of in the constructor, with this gateway passed
				// in; later reads reuse the same instance.
				if(_s2sSocketManager == null)
				{
					_s2sSocketManager = new S2SSocketManager(this);
				}
				return _s2sSocketManager;
			}
		}


        public Dictionary<string, StreamFeatureDictionary> FeaturesByDomain
        {
            get
            {
                return _streamFeaturesByDomain;
            }
        }

        public AuthNegotiators Negotiators
		{
			get{return _authNegotiators;}
		}

        //Member functions
		
		public bool IsExternallyAuthenticated (long socketID)
		{
			return false;
		}

        /// <summary>
        /// Both domain lookups search only outgoing sockets, so an incoming socket's ID or an
        /// unknown ID gives null.
        /// </summary>
        public JabberIDDomain GetLocalDomain(long socketId)
        {
            OutgoingS2SSocket o;

            if (S2SSocketManager.TryGetOutgoingSocket(socketId, out o))
            {
                return o.DomainPair.LocalDomain;
            }
            else
            {
                return null;
            }
        }

        public JabberIDDomain GetRemoteDomain(long socketId)
        {
            OutgoingS2SSocket o;

            if (S2SSocketManager.TryGetOutgoingSocket(socketId, out o))
            {
                return o.DomainPair.RemoteDomain;
            }
            else
            {
                return null;
            }
        }

        public void ApplyFilters(JabberID localDomainJID)
        {
            try
            {
                // Every S2S socket, incoming or outgoing, is checked again against the local
                // domain's current filters, and each one no longer permitted is closed.
                foreach (S2SXmppSocket so in S2SSocketManager.GetSockets())
                {
                    if (!CanCommunicate(localDomainJID, so))
                    {
                        S2SSocketManager.TryClose(so.SocketId, false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Validates and queues an outbound packet. Each failure is reported to the caller as an
        /// exception, not as a stream error.
        /// </summary>
        public void SendPacket(Packet p)
		{
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("S2S Send", _mytype, "Sending packet to domain '{0}', from domain '{1}'. Packet is: {2}", p.To.Server, p.From.Server, p);
            }

			// Only the server parts of the addresses are used; an empty server part on either side
			// is rejected with ArgumentNullException.
			string strTo = p.To.Server;
            string strFrom = p.From.Server;


            //Make no checks if its from or to != self. we can only know when we dial out.
            if (string.IsNullOrEmpty(strTo))
			{
				throw new ArgumentNullException("toDomain", "You must specify a value for toDomain");
			}

			if (string.IsNullOrEmpty(strFrom))
			{
				throw new ArgumentNullException("fromDomain", "You must specify a value for fromDomain");
			}

            // Sending needs the gateway enabled and at least one of dialback or SASL. With both
            // off, no connection could authenticate, so S2SDisabledException is thrown.
            if (Configuration.Enabled == false || (Configuration.Dialback.Enabled == false && Configuration.SASL.Enabled == false))
            {
                throw new S2SDisabledException();
            }

            // The from server is the local side and the to server is the remote side of the filter
            // check. A refusal reaches the caller as SecurityException.
            if (this.AssertNotBlackListed(p.From.Server, p.To.Server) == false)
            {
                throw new System.Security.SecurityException("Delivery forbidden due to server filtering policies.");
            }

            // This call only queues the packet; opening and negotiating connections are left to
            // the socket manager.
            this.S2SSocketManager.EnQueuePacketForSend(p);

		}

        /// <summary>
        /// Returns true when the remote domain may be contacted from the local domain. Filters come
        /// from the local domain's root-domain properties, so a subdomain uses its root's list. An
        /// unsupported or unrecognized local domain throws ArgumentException.
        /// </summary>
        internal bool AssertNotBlackListed(string localDomain, string remoteDomain)
        {
            if (localDomain == null)
            {
                throw new ArgumentNullException("localDomain");
            }

            if (remoteDomain == null)
            {
                throw new ArgumentNullException("remoteDomain");
            }

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("security", _mytype, "Determining if remote domain '{0}' is blacklisted", remoteDomain);
            }

            if (SessionManager.IsDomainSupported(localDomain) == false)
            {
                throw new ArgumentException("localDomain is not supported by this server.");
            }

            string rootDomain = SessionManager.GetRootDomainName(localDomain);

            DomainProperties dp = SessionManager.GetDomainProperties(rootDomain);

            if (dp == null)
            {
                throw new ArgumentException("localDomain was not recognized.");
            }

            // With FilterAction.Off no filter is consulted and every remote domain is allowed.
            if (dp.S2SFilterAction == FilterAction.Off)
            {
                return true;
            }

            bool isAllowed = false;

            // A timeout of -1 waits for the reader lock as long as needed. The finally block
            // releases it even if the filter check throws.
            dp.S2SFilters.Lock.AcquireReaderLock(-1);

            try
            {
                isAllowed = dp.S2SFilters.IsAllowed<DomainNameFilter>(dp.S2SFilterAction, remoteDomain);
            }
            finally
            {
                dp.S2SFilters.Lock.ReleaseReaderLock();
            }

            return isAllowed;

        }

        /// <summary>
        /// Decides whether a socket may stay connected under the local root domain's filters.
        /// Remote domain names are checked first. The IP filter and then the subnet filter are
        /// consulted only while the result still equals the mode's default.
        /// </summary>
        internal bool CanCommunicate(JabberID localDomainJID, S2SXmppSocket socket)
        {

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("security", _mytype, "Determining if socket ({0}) can can communicate.", socket.SocketId);
            }

            if (SessionManager.IsDomainSupported(localDomainJID.Server) == false)
            {
                throw new ArgumentException("Local Domain is not supported by this server.");
            }

            string rootDomain = SessionManager.GetRootDomainName(localDomainJID.Server);

            DomainProperties dp = SessionManager.GetDomainProperties(rootDomain);

            if (dp == null)
            {
                throw new ArgumentException("Local Domain was not recognized.");
            }

            if (dp.S2SFilterAction == FilterAction.Off)
            {
                return true;
            }

            bool isAllowed = false;

            dp.S2SFilters.Lock.AcquireReaderLock(-1);

            try
            {
                // In allow-list mode the default is to refuse (initial false). In any other active
                // mode the default is to permit (initial true).
                bool isAllowMode = dp.S2SFilterAction == FilterAction.AllowList;
                bool initial = !isAllowMode;
                System.Collections.ObjectModel.ReadOnlyCollection<JabberIDDomain> domains = this.S2SSocketManager.GetRemoteDomainsForSocket(localDomainJID, socket);

                // When the socket has no known remote domains, the result starts at the mode's
                // default and goes on to the address checks.
                if (domains.Count > 0)
                {
                    bool per_domain_allowed = false;
                    // The loop stops at the first disallowed domain. So with domains A and B, if
                    // either is refused the socket is refused, whatever the other's result.
                    foreach (JabberIDDomain remote_domain in domains)
                    {
                        per_domain_allowed = dp.S2SFilters.IsAllowed<DomainNameFilter>(dp.S2SFilterAction, remote_domain);

                        if (!per_domain_allowed)
                            break;
                    }

                    isAllowed = per_domain_allowed;
                }
                else
                {
                    isAllowed = initial;
                }

                // Only check IP filter if we don't know if it is allowed.
                if (isAllowed == !isAllowMode)
                {
                    // Example: in a non-allow-list mode, a domain that passes leaves isAllowed
                    // true, equal to !isAllowMode, so the address is checked; a blocked IP turns
                    // it false and the subnet check is skipped. A socket with no remote endpoint
                    // keeps the default.
                    if (socket.RemoteEndPoint == null)
                    {
                        isAllowed = initial;
                    }
                    else
                    {
                        isAllowed = dp.S2SFilters.IsAllowed<IPFilter>(dp.S2SFilterAction, socket.RemoteEndPoint);
                    }

                    // The subnet filter runs only when the single-IP filter also left the default
                    // result.
                    if (isAllowed == !isAllowMode)
                    {
                        if (socket.RemoteEndPoint == null)
                        {
                            isAllowed = initial;
                        }
                        else
                        {
                            isAllowed = dp.S2SFilters.IsAllowed<IPSubnetFilter>(dp.S2SFilterAction, socket.RemoteEndPoint);
                        }
                    }
                }
            }
            finally
            {
                dp.S2SFilters.Lock.ReleaseReaderLock();
            }

            return isAllowed;

        }

        /// <summary>
        /// On refusal, a policy-violation stream error is raised on the outgoing socket and
        /// SecurityException is then thrown to the caller.
        /// </summary>
        internal void AssertCanCommunicate(JabberID localDomainJID, OutgoingS2SSocket outgoingSocket)
        {
            if (CanCommunicate(localDomainJID, outgoingSocket) == false)
            {
                SessionManager.Server.HandleException(new PolicyViolationStreamException(outgoingSocket.SocketId, "Delivery forbidden due to server filtering policies."));

                throw new System.Security.SecurityException("Delivery forbidden due to server filtering policies.");
            }
        }
        
		internal void ConnectionAuthenticated(long socketID)
		{
		}
		
		/// <summary>
		/// Throws InvalidSocketIDException for an unknown socket ID and
		/// InvalidNamespaceStreamException when the socket is not server-category.
		/// </summary>
		internal void ValidateSocket(long socketID)
		{
            XMPPSocket fromSocket = SessionManager.GetXMPPSocket(socketID);

            if (fromSocket == null)
            {
                throw new InvalidSocketIDException(socketID);
            }

            if (fromSocket.Category != SocketCategoryEnum.Server)
            {
                throw new InvalidNamespaceStreamException(socketID);
            }

		}
		
		//Handle all state events
		public override void Pause()
		{
			// Processing is switched off before the timer is disposed. The keepalive callback
			// checks CanProcessPackets first, so a callback that starts after this line does
			// nothing.
			CanProcessPackets = false;
            if (_outgoingKeepaliveTimer != null)
            {
                _outgoingKeepaliveTimer.Dispose();
            }

			CurrentState = Base.ManageableState.Paused;

		}

		public override void Resume()
		{
			CurrentState = Base.ManageableState.Resuming;
			CanProcessPackets = true;
            // A due time of 0 runs the first sweep at once, then one every
            // OUTGOING_KEEPALIVE_INTERVAL milliseconds; Start creates the same timer.
            _outgoingKeepaliveTimer = new System.Threading.Timer(new System.Threading.TimerCallback(_outgoingKeepaliveTimer_Elapsed), null, 0, OUTGOING_KEEPALIVE_INTERVAL);
			CurrentState = Base.ManageableState.Started;
		}

		public override void Start()
		{
			CanProcessPackets = true;
            CurrentState = Base.ManageableState.Started;
            _outgoingKeepaliveTimer = new System.Threading.Timer(new System.Threading.TimerCallback(_outgoingKeepaliveTimer_Elapsed), null, 0, OUTGOING_KEEPALIVE_INTERVAL);
		}

		public override void Stop()
		{
			CanProcessPackets = false;
			CurrentState = Base.ManageableState.Stopped;
            if (_outgoingKeepaliveTimer != null)
            {
                _outgoingKeepaliveTimer.Dispose();
            }
			// After the timer is disposed, every socket the manager holds is closed.
			S2SSocketManager.CloseAllSockets();

		}
		
		void InitializeStreamFeatures()
		{
			// Clearing first drops entries for domains that are no longer hosted. Each current
			// domain gets a fresh empty dictionary, which ReadConfiguration then fills.
			_streamFeaturesByDomain.Clear();
			
			
			ICollection<string> allDomains = SessionManager.GetAllDomains();
			StreamFeatureDictionary sfd;
			// for each domain make sure _streamFeaturesByDomain
			// is instantiated..
			foreach(string domain in allDomains)
			{
				sfd = new StreamFeatureDictionary();
				_streamFeaturesByDomain[domain] = sfd;
			}
		}
		
		public override void ReadConfiguration()
		{
			// Cleared so that repeated configuration reads do not pile up negotiators from earlier
			// reads.
			_authNegotiators.Clear();
		
			
			// A pseudo client handler that advertises our tls for s2s
			// note that the actual ServerTLS handler is not the same
			// handler.
			InitializeStreamFeatures();
			
			StreamFeatureDictionary sfd;
			foreach(StartTLSConfig c in SessionManager.Server.Configuration.TLSConfigsByDomain.Values)
			{
				// TLS settings for domains without a feature dictionary, meaning domains the
				// session manager does not list, are skipped.
				if(c.EnabledForS2S && _streamFeaturesByDomain.ContainsKey(c.Domain))
				{
					sfd = _streamFeaturesByDomain[c.Domain];
					StartTLSStreamFeature sf = new StartTLSStreamFeature();
					sf.Required = c.RequiredForS2S;
					sfd.Add(sf);
				}
			}
			
			
            // Handlers are rebuilt from scratch; while the gateway is disabled the handler set
            // stays empty.
            PacketHandlers.Clear();
			
            object o;
            AuthNegotiator ano;
            if (Configuration.Enabled)
            {
				// add this gateway as a handler 
				PacketHandlers.ScanClassForPacketHandlers(new ServerStreamHandler(this));
				// The TLS handler gets the full per-domain TLS configuration, separate from the
				// STARTTLS features advertised above.
				PacketHandlers.ScanClassForPacketHandlers(new ServerTLSHandler(this, SessionManager.Server.Configuration.TLSConfigsByDomain));
				
                //Needed for disco.
                PacketHandlers.ScanClassForPacketHandlers(new IQDiscoInfoHandlers(this));
                PacketHandlers.ScanClassForPacketHandlers(new IQDiscoItemsHandlers(this));
				
				
				if(Configuration.Dialback.Enabled)
				{
					PacketHandlers.ScanClassForPacketHandlers(new DialbackPacketHandler(this));
				}
				
				if(Configuration.SASL.Enabled)
				{
	                // add sasl feature as stream features
	                AuthMechanismsStreamFeature htf = new AuthMechanismsStreamFeature();	
					
	                foreach (AuthNegotiatorConfig sasl in Configuration.SASL.Negotiators.Values)
	                {
	                    // Each configured negotiator type is created with this gateway as its only
	                    // constructor argument. Objects that are not AuthNegotiator are created
	                    // but then not registered or advertised.
	                    o = Activator.CreateInstance(sasl.Type, new object[]{this});
					
	                    if (o is AuthNegotiator)
	                    {
	                        ano = (AuthNegotiator)o;
					
	                        _authNegotiators.Add(ano);
						
	                        PacketHandlers.ScanClassForPacketHandlers(o);
							
	                        htf.Mechanisms.Add(ano.MechanismName);
	                    }
	                }
	
	                // The SASL feature is advertised only when at least one mechanism was
	                // registered. Each domain gets its own clone, so the dictionaries do not share
	                // one feature object.
	                if (htf.Mechanisms.Count > 0)
	                {
						foreach(StreamFeatureDictionary sf in _streamFeaturesByDomain.Values)
						{
	                    sf.Add((StreamFeature)htf.Clone());
						}
	                }
				}
            }
        }
		
        public override string FriendlyDescription
        {
            get { return "Server to Server gateway that manages connections with other XMPP/Jabber servers."; }
        }

        public override string FriendlyName
        {
            get { return "Server to Server Gateway"; }
        }

        public override bool IsDefaultPacketHandler
        {
            get
            {
                return true;
            }
        }
		
        public override string NamePrefix
        {
            get { return Prefix; }
        }
		
        void S2SGateway_NewSocketAccepted(XMPPSocket sckt, XMPPSocketListener originatingListener)
        {
            


            // Only server-category sockets are handled. An enabled gateway with SASL or dialback
            // on hands the socket to the manager. Otherwise an internal-server-error stream error
            // is raised, with the same message whether the gateway is disabled or both methods are
            // off.
            if (sckt.Category == SocketCategoryEnum.Server)
            {
                if(Configuration.Enabled)
                {
                    if(Configuration.SASL.Enabled || Configuration.Dialback.Enabled)
                    {
                        this.S2SSocketManager.AddNewIncomingSocket(sckt);
                    }
                    else
                    {
                        this.SessionManager.Server.HandleException(new InternalServerErrorStreamException(sckt.SocketID, "Server misconfigured. S2S not available."));
                    }
                }
                else
                {
                    this.SessionManager.Server.HandleException(new InternalServerErrorStreamException(sckt.SocketID, "Server misconfigured. S2S not available."));
                }

            }
        }
        
		//We need the classes to be pretty smart now.  This is a bit brittle, but appears to work.
        public PacketTransaction PreProcessTransaction(PacketTransaction pt)
		{
            // Packets from non-server sockets, and server packets other than message, presence and
            // IQ, pass through untouched. The checks run in order: addressing, authenticated pair,
            // pair bound to this socket. The first failing check raises its own stream error, and
            // the transaction is then marked through SetHandledTrueAllowFalse.
            if (IsPacketFromS2SConnection(pt.Packet, SessionManager))
		    {
                //Only pay attention to message, presence, iqs
                if((pt.Packet is AbstractMessagePacket) || 
                    (pt.Packet is Core.Presence.PresencePacket) ||
                    (pt.Packet is IQPacket))
                {
                    //Don't process if bad addressing
                    if(ValidateToFromOnS2SPacket(pt.Packet, SessionManager) == false)
                    {
                        if(WTrace.TraceEnabled)
                        {
                            WTrace.TraceWarning("S2S PreProcessing", _mytype, "Invalid To/From Address on packet {0}", pt.Packet);
                        }
                        
                        pt.SetHandledTrueAllowFalse();
                    }

                    //Don't process if connection is unauthenticated
                    else if(ValidateS2SConnectionIsAuthenticated(pt.Packet, SessionManager) == false)
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceWarning("S2S PreProcessing", _mytype, "No s2s connection on file for packet {0}", pt.Packet);
                        }

                        pt.SetHandledTrueAllowFalse();
                    }
                    //Don't process if to/from arent the right socket
                    else if (ValidatePacketIsForCorrectConnection(pt.Packet) == false)
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceWarning("S2S PreProcessing", _mytype, "Possible Domain Spoof for packet for packet {0}", pt.Packet);
                        }

                        pt.SetHandledTrueAllowFalse();
                    }
                }
								
		    }
			
			// The same transaction object is returned in every case; only its handled state may
			// have changed.
			return pt;
		}

        bool ValidatePacketIsForCorrectConnection(Packet p)
        {
            IncomingS2SSocket sckt;

            // Uses TryGetIncomingSocket rather than the get-or-create call from the authentication
            // check. A domain pair not on record for this socket raises an invalid-from stream
            // error naming both domains.
            if(S2SSocketManager.TryGetIncomingSocket(p.SocketID, new S2SDomainPair(p.To, p.From), out sckt))
            {
                return true;
            }

            SessionManager.Server.HandleException(new InvalidFromStreamException(p.SocketID, string.Format("To/From domain {0}/{1} not valid on this connection", p.To.Server, p.From.Server)));

            return false;
        }

        void _outgoingKeepaliveTimer_Elapsed(object sender)
        {
            try
            {
                // Sweeps run only while the gateway processes packets. Each socket has its own try
                // block, so one failing socket does not end the sweep, and the outer catch only
                // traces errors.
                if (CanProcessPackets)
                {
                    foreach (S2SXmppSocket theBaseSocket in S2SSocketManager.GetSockets())
                    {
                        if (theBaseSocket is OutgoingS2SSocket)
                        {
                            OutgoingS2SSocket theSocket = (OutgoingS2SSocket)theBaseSocket;
                            try
                            {
                            // A socket whose last successful send was 3600 or more seconds ago and
                            // whose queue is empty gets a connection-timeout stream error and is
                            // closed. A socket with queued packets is never closed by this branch.
                            if (DateTime.Compare(theSocket.LastSuccessfulPacketSend.AddSeconds(S2SConnectionInactivityTimeout), DateTime.Now) <= 0
                                && !theSocket.HasQueuedPackets)
                            {
                                SessionManager.Server.HandleException(new ConnectionTimeoutStreamException(theSocket.SocketId));
                                theSocket.Close(true);
                            }
                            //If unauthenticated and has packets, timeout connection
                            else if (theSocket.IsAuthenticated == false && theSocket.HasQueuedPackets)
                            {
                                // An unauthenticated socket that still holds packets is closed
                                // once Configuration.ConnectTimeoutSeconds have passed since its
                                // last outgoing attempt.
                                if (DateTime.Compare(theSocket.LastOutgoingAttempt.AddSeconds(Configuration.ConnectTimeoutSeconds), DateTime.Now) <= 0)
                                {
                                    theSocket.Close(true);
                                    if (WTrace.TraceEnabled)
                                    {
                                        WTrace.TraceVerbose("S2S Keepalive", _mytype, "Connection failed to {0}.  Notifting queued packets.", theSocket.DomainPair.RemoteDomain);
                                    }
                                }
                            }
                            }
                            catch (Exception e)
                            {
                                   
                                if (WTrace.TraceEnabled)
                                {
                                    WTrace.TraceWarning("S2S Keepalive", _mytype, "Error occurred sending keepalive to {0}.  Shutting down the outgoing connection.  Error is as follows: {1}", theSocket.DomainPair.RemoteDomain, e);
                                }
                               // Any exception while checking an outgoing socket also closes that
                               // socket.
                               theSocket.Close(true);   
                            }
                        }
                        else if(theBaseSocket is IncomingS2SSocket)
                        {
                            IncomingS2SSocket theSocket = (IncomingS2SSocket)theBaseSocket;
                            try
                            {
                                // Incoming sockets have no idle limit here; they are only removed
                                // from the manager once they are no longer open.
                                if (theSocket.IsOpen == false)
                                {
                                    S2SSocketManager.TryClose(theSocket);
                                }
                            }
                            catch (Exception e)
                            {

                                if (WTrace.TraceEnabled)
                                {
                                    WTrace.TraceWarning("S2S Keepalive", _mytype, "Error occurred closing dead incoming socket. Error is as follows: {0}", e);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("S2S Keepalive", _mytype, "Error occurred sending keepalives.  Error is as follows: {0}", e);
                }
            }

           
        }

        void S2SKeepaliveSendCallback(IAsyncResult ar)
        {
        }

        

        //Disco
        public override DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object o)
        {
            return new DiscoveryInfoFeatures() { "http://xmpp-vendor.example/protocol/administration/s2s/gateway" };
        }

        public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object o)
        {
                DiscoveryInfoIdentities idents = new DiscoveryInfoIdentities();
                
                // With no node, a single S2S directory identity carrying this gateway's Name is
                // returned. With a node, the caller must pass the s2sconnections_enumerate policy
                // for its domain, or an empty list is returned.
                if(p.Node == null ||
                    p.Node.Equals(String.Empty))
                {
                    DiscoveryInfoIdentity ident = new DiscoveryInfoIdentity(RegisteredDiscoCategories.Directory_S2S, Name);
                    idents.Add(ident);
                }
                else
                {
                    
                    
                    if(SessionManager.CanUserPerformPolicy(SessionManager.GetDomain(p.SocketID), "s2sconnections_enumerate", p.SocketID) == false)
                    {
                        return new DiscoveryInfoIdentities();
                    }
                    
                    p.Node.ToLower().Trim();
                    
                    string myDomain = SessionManager.GetDomain(p.SocketID);
                    // One identity per domain-pair connection group of the caller's domain, named
                    // as remote domain, mode and category joined by " - ".
                    foreach(Raldatro.DrareTro.Administration.ServerToServer.ConnectionInfoFields.S2SDomainPairConnectionGroupInformation sci in S2SSocketManager.GetDomainPairConnectionGroupInfo(new JabberIDDomain(myDomain)))
                    {
                        DiscoveryInfoIdentity ident = new DiscoveryInfoIdentity();
                        ident.Type = "connection";
                        ident.Category = S2SGateway.Prefix;
                        ident.Name = String.Format("{0} - {1} - {2}", sci.DomainPair.RemoteDomain.DomainName, sci.Mode.ToString(), sci.Category.ToString());
                        idents.Add(ident);
                    }
                   
                }
                
                return idents;
            
        }

        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object o)
        {
            // The policy check comes before either branch, so a caller without the policy gets an
            // empty item list even for the root node.
            if(SessionManager.CanUserPerformPolicy(SessionManager.GetDomain(p.SocketID), "s2sconnections_enumerate", p.SocketID)==false)
            {
                return new DiscoveryItems();
            }
                    
            DiscoveryItems di = new DiscoveryItems();
            
            if(p.Node == null ||
                p.Node.Equals(String.Empty))
            {
                
                // Each item's JID is JIDPrefix, a dot, then the caller's domain. The remote domain
                // name is put in the item's description and name.
                JabberID theOptionalParent = JabberID.Parse(SessionManager.GetDomain(p.SocketID));
                
                foreach(Raldatro.DrareTro.Administration.ServerToServer.ConnectionInfoFields.S2SDomainPairConnectionGroupInformation sci in S2SSocketManager.GetDomainPairConnectionGroupInfo(theOptionalParent))
                {
                    JabberID nodeName = new JabberID(JIDPrefix + "." + theOptionalParent);
                    DiscoveryItem item = new DiscoveryItem(nodeName, String.Format("{0} to {1}", theOptionalParent, sci.DomainPair.RemoteDomain.DomainName), sci.DomainPair.RemoteDomain.DomainName);
                    di.Add(item);
                }
            }
            else
            {
                
                p.Node.ToLower().Trim();
                
                string myDomain = SessionManager.GetDomain(p.SocketID);
                foreach(Raldatro.DrareTro.Administration.ServerToServer.ConnectionInfoFields.S2SDomainPairConnectionGroupInformation sci in S2SSocketManager.GetDomainPairConnectionGroupInfo(new JabberIDDomain(myDomain)))
                {
                    JabberID nodeName = new JabberID(JIDPrefix + "." + myDomain);
                    // Items under a node put the connection state after "s2s connection/" in the
                    // description, and remote domain, mode and category in the name.
                    string desc = String.Format("{0}/{1}", "s2s connection", sci.State.ToString());
                    string name = String.Format("{0} - {1} - {2}", sci.DomainPair.RemoteDomain.DomainName, sci.Mode.ToString(), sci.Category.ToString());
                    DiscoveryItem item = new DiscoveryItem(nodeName, desc, name);
                    di.Add(item);
                }
            }
                
            return di;
        }

        public override string Name
        {
            get { return "Open S2S Sessions"; }
        }

        public override Base.PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object o)
        {
            // The root domain is taken from the requester's server. An empty node or an unresolved
            // root domain returns null, so no extensions are added.
            string rootDomain = this.SessionManager.GetRootDomainName(p.From.Server);

            if (string.IsNullOrEmpty(p.Node) || string.IsNullOrEmpty(rootDomain))
            {
                return null;
            }

            return S2SSocketManager.GetDiscoInfoExtensions(rootDomain, p.Node);
        }

        /// <summary>
        /// Since this is the default packet handler it needs to 
        /// return true so it always gets a shot to handle events
        /// </summary>
        public override bool CanHandleNode(string nodeName)
        {
            return true;
        }
		
    }
}
