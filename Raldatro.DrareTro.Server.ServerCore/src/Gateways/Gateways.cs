/*
 * Keeps the server's in-process gateways, loads them by reflection from configuration, and routes
 * packet transactions through them. Gateways with IsDefaultPacketHandler set go into an ordered
 * list that sees any packet without a specialized target. The others are registered in a
 * dictionary under their prefix plus each supported domain. ProcessTransaction runs the
 * BeforeTransaction checks, then dispatches either to one specialized gateway or down the default
 * chain, then runs AfterTransaction. AfterTransaction forwards to the S2S gateway, re-dispatches
 * subclassed packets as their generic base type, or hands packets to a local session. A
 * reader-writer lock guards both collections, and ReadConfiguration stops the collection, loads
 * gateways not yet present and then restores the prior state.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;

using Timer=System.Threading.Timer;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
    /// <summary>
    /// Provides necessary methods and properties to configure, load, and access server extensions ("gateways").
    /// </summary>
    [Traceable(TraceLevel.Information)]
    public class Gateways : IManageable, IConfigurable, IDisposable
    {
        /// <summary>
        /// Set by ReadConfiguration. BuildDomainList and LoadMissingGateways read its GatewayConfig
        /// values, so both must run after it is assigned.
        /// </summary>
        private GatewaysConfig _configuration;
        /// <summary>
        /// Guards _defaultPacketHandlers and _specializedGateways. Lookups and iteration take the
        /// reader lock, while Clear, Remove and AddConfiguredGateways take the writer lock; a
        /// timeout of -1 waits without limit.
        /// </summary>
        private ReaderWriterLock _rwLock = new ReaderWriterLock();
        private SessionManager _sessionManager;
        /// <summary>
        /// Remove refuses to run unless this is Stopped, and ReadConfiguration reads it to restore
        /// the same state after reloading.
        /// </summary>
        private ManageableState _currentState = ManageableState.Stopped;
        /// <summary>
        /// Ordered chain that ProcessTransaction uses for packets with no specialized target.
        /// Insertion order from LoadGateway decides which handler sees a packet first, and a
        /// handler that clears AllowOtherGatewaysToProcess ends the chain.
        /// </summary>
        private List<InProcessGatewayBase> _defaultPacketHandlers = new List<InProcessGatewayBase>();
        /// <summary>
        /// Keyed by full domain name, which is the prefix plus "." plus a supported domain. One
        /// gateway instance appears under one key per supported domain: prefix "conf" with domains
        /// a.org and b.org gives keys conf.a.org and conf.b.org, both pointing to the same
        /// instance.
        /// </summary>
        private Dictionary<string, InProcessGatewayBase> _specializedGateways = new Dictionary<string, InProcessGatewayBase>();
        /// <summary>
        /// A separate lock object for _canProcess, so the CanProcess check made on each transaction
        /// does not contend with _rwLock.
        /// </summary>
        private object _canProcessSync = new object();
        /// <summary>
        /// Maps each name this server answers for to its base supported domain. A supported domain
        /// maps to itself, and each configured prefix adds prefix.domain, so "conf.example.com"
        /// maps to "example.com". BuildDomainList rebuilds it on each configuration read.
        /// </summary>
        private Dictionary<string, string> _allDomains = new Dictionary<string, string>();
        /// <summary>
        /// Exact generic packet types used by AfterTransaction. A packet whose runtime type is
        /// exactly one of these is not re-dispatched, so a generic packet is never rebuilt as
        /// itself.
        /// </summary>
        private readonly Type _availPresenceType = typeof (AvailableRequest);
        private readonly Type _unavailPresenceType = typeof (UnavailableRequest);
        private readonly Type _msgType = typeof (MessagePacket);
        private readonly Type _headlineMsgType = typeof (HeadlineMessagePacket);
        private readonly Type _iqSetType = typeof (GenericIQSetPacket);
        private readonly Type _iqGetType = typeof (GenericIQGetPacket);
        private readonly Type _iqResultType = typeof (IQResultResponse);
        /// <summary>
        /// Set by LoadGateway when the loaded gateway has that type; a later load of the same type
        /// replaces the reference. While it is null, AfterTransaction skips all S2S forwarding.
        /// </summary>
        private S2SGateway _s2sGateway;
        private XMPPGateway _xmppGateway;
        /// <summary>
        /// False until Start or Resume, and false again after Pause or Stop. While it is false,
        /// ProcessTransaction throws ObjectNotStartedException.
        /// </summary>
        private bool _canProcess = false;
        /// <summary>
        /// Cached runtime type, passed to each trace call as the source type.
        /// </summary>
        private Type _myType;
        /// <summary>
        /// ProcessTransaction raises four hooks in this order: before pre-processing, after
        /// BeforeTransaction, before post-processing, and after AfterTransaction. They return
        /// nothing, so processing continues with the same pt reference.
        /// </summary>
        public delegate void OnBeforePreProcessTransactionEventHandler(PacketTransaction pt);
        public event OnBeforePreProcessTransactionEventHandler OnBeforePreProcessTransaction;
        public delegate void OnAfterPreProcessTransactionEventHandler(PacketTransaction pt);
        public event OnAfterPreProcessTransactionEventHandler OnAfterPreProcessTransaction;
        public delegate void OnBeforePostProcessTransactionEventHandler(PacketTransaction pt);
        public event OnBeforePostProcessTransactionEventHandler OnBeforePostProcessTransaction;
        public delegate void OnAfterPostProcessTransactionEventHandler(PacketTransaction pt);
        public event OnAfterPostProcessTransactionEventHandler OnAfterPostProcessTransaction;

    
        /// <summary>
        /// The session manager supplies supported domains, session JIDs, sockets and the server.
        /// The collections start empty and CanProcess stays false until ReadConfiguration loads
        /// gateways and Start runs.
        /// </summary>
        public Gateways(SessionManager sm)
        {
            _sessionManager = sm;
            _myType = this.GetType();
        }

        /// <summary>
        /// True if the gateway is currently accepting packets and processing them.
        /// </summary>
        public bool CanProcess
        {
            get
            {
                lock (_canProcessSync)
                {
                    return _canProcess;
                }
            }
            set
            {
                lock (_canProcessSync)
                {
                    _canProcess = value;
                }
            }
        }

        /// <summary>
        /// Empties both collections under the writer lock. The nested Clear call takes the same
        /// writer lock again, which ReaderWriterLock allows for the thread that already holds it.
        /// </summary>
        private void AddConfiguredGateways()
        {
            _rwLock.AcquireWriterLock(-1);
            try
            {
                Clear(); // Clear gateways first
                _defaultPacketHandlers.Clear();
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Removes all gateways from this collection.
        /// </summary>
        public void Clear()
        {
            // Only drops references; the gateways are neither stopped nor disposed here.
            _rwLock.AcquireWriterLock(-1);
            try
            {
                _defaultPacketHandlers.Clear();
                _specializedGateways.Clear();
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Must run after _configuration is set. It holds the session manager's domain reader lock
        /// so the set of supported domains cannot change during the scan. Dictionary.Add throws on
        /// a duplicate key, so two configurations with the same prefix, or a prefixed name equal to
        /// a supported domain, make this throw.
        /// </summary>
        private void BuildDomainList()
        {
            _allDomains.Clear();
            _sessionManager.SupportedDomainLock.AcquireReaderLock(-1);
            try
            {
                foreach (KeyValuePair<string, DomainProperties> kvp in _sessionManager.SupportedDomains)
                {
                    _allDomains.Add(kvp.Key, kvp.Key);
                    foreach (
                        GatewayConfig g in _configuration.Values)
                    {
                        // An empty prefix means the gateway serves the bare domain, which is
                        // already added above, so only prefixed gateways add names.
                        if (!g.PrefixName.Equals(string.Empty))
                            _allDomains.Add(g.PrefixName + "." + kvp.Key, kvp.Key);
                    }
                }
            }
            finally
            {
                _sessionManager.SupportedDomainLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// A shortcut to the Server.SupportedDomains function, but includes the names of all subdomain gateways.
        /// </summary>
        public Dictionary<string, string> SupportedDomains
        {
            get
            {
                // Returns the live dictionary rather than a copy, so callers see the changes made
                // by the next BuildDomainList.
                return _allDomains;
            }
        }

        /// <summary>
        /// A shortcut to the Server.GetAllDomains function, but includes the names of all subdomain gateways.
        /// </summary>
        /// <returns>An iteratable list of domain names.</returns>
        public ICollection<string> GetAllDomains()
        {
            // Returns the live key collection of the same dictionary.
            return _allDomains.Keys;
        }


        /// <summary>
        /// Returns a reference to the S2SGateway if one has been loaded.
        /// </summary>
        public S2SGateway S2SGateway
        {
            get
            {
                return _s2sGateway;
            }
        }


        /// <summary>
        /// Returns a reference to the XMPPGateway if one has been loaded.
        /// </summary>
        public XMPPGateway XMPPGateway
        {
            get
            {
                return _xmppGateway;
            }
        }

        /// <summary>
        /// Removes a gateway from the collection. This will destroy the gateway and prepare it
        /// for garbage collection.
        /// </summary>
        /// <remarks>The gateways will be unlinked from all resources about to be removed so that it can be disposed.
        /// This means that an exception may be thrown unexpectedly by the gateway.</remarks>
        /// <param name="gateway"> </param>
        public void Remove(InProcessGatewayBase gateway)
        {
            // Removal changes the routing tables, so it is allowed only while packet processing is
            // off.
            if (_currentState != ManageableState.Stopped)
            {
                throw new ArgumentException("Gateways may only be removed from the Gateways Collection while it is in the STOPPED state");
            }
            
            if (WTrace.TraceEnabled) WTrace.TraceInfo("Server", _myType, "Removing extension {0}",gateway.FriendlyName);

            _rwLock.AcquireWriterLock(-1);
            try
            {
                // Default handlers live only in the list. Specialized ones are found by rebuilding
                // each domain key the same way a prefix is joined to a domain.
                if (gateway.IsDefaultPacketHandler)
                {
                    _defaultPacketHandlers.Remove(gateway);
                }
                else
                {
                    _sessionManager.SupportedDomainLock.AcquireReaderLock(-1);
                    try
                    {
                        string domain;
                        string fullDomain;
                        foreach (KeyValuePair<string, DomainProperties> kvp in _sessionManager.SupportedDomains)
                        {
                            domain = kvp.Key;
                            // For prefix "conf" and domain "a.org" this yields "conf.a.org"; an
                            // empty prefix yields "a.org". Dictionary.Remove returns false for an
                            // absent key, so domains the gateway was never registered under are
                            // skipped silently.
                            fullDomain =
                                Convert.ToString(gateway.NamePrefix.Equals(String.Empty)
                                                     ? domain
                                                     : gateway.NamePrefix + "." + domain);
                            _specializedGateways.Remove(fullDomain);
                        }
                    }
                    finally
                    {
                        _sessionManager.SupportedDomainLock.ReleaseReaderLock();
                    }
                }

            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }


        /// <summary>
        /// Fetches a gateway based upon the name of the gateway.
        /// </summary>
        /// <param name="fullDomainName">The name of the gateway to get.</param>
        /// <returns>Returns the gateway as an item of type InProcessGatewayBase</returns>
        public InProcessGatewayBase GetSpecializedGateway(string fullDomainName)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown name, so callers
            // check ContainsSpecializedGateway first, as ProcessTransaction does.
            if (WTrace.TraceEnabled) WTrace.TraceVerbose("Server", _myType, "Finding extension {0}", fullDomainName);

            _rwLock.AcquireReaderLock(-1);
            try
            {
                return _specializedGateways[fullDomainName];
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Checks if this collection contains a gateway with the passed in name.
        /// </summary>
        /// <param name="fullDomainName">The full name of the gateway (including any prefix) to look for.</param>
        /// <returns>True if the server is specialized gateway</returns>
        public bool ContainsSpecializedGateway(string fullDomainName)
        {
            _rwLock.AcquireReaderLock(-1);
            try
            {
                return _specializedGateways.ContainsKey(fullDomainName);
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Outbound Packets Will Be Routed First By Domain To Pipeline & Finally To Transport
        /// </summary>
        public PacketTransaction ProcessTransaction(PacketTransaction pt)
        {
            if (!CanProcess)
                throw new ObjectNotStartedException();

            // A transaction that is already handled, or that a handler has closed to others, is
            // passed back unchanged, without touching its depth or raising events.
            if (pt.Handled || !pt.AllowOtherGatewaysToProcess)
                return pt;

            // HandlerDepth counts entries into this method for one transaction, including the
            // re-dispatch from AfterTransaction. On the eleventh entry (depth 11 > 10) the packet
            // is dropped with Handled false and returned before any event or handler runs.
            pt.HandlerDepth += 1;
            if (pt.HandlerDepth > 10)
            {
                pt.Handled = false;
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("server", _myType,
                                        "Packet reached max handler depth of {0}. Packet dropped: {1}",
                                        10, pt.Packet);
                return pt;
            }

            // Only the destination's ServerJID, not the full address, is matched against the
            // specialized gateway keys below.
            JabberID ToAddress = pt.Packet.To.ServerJID;

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("PreProcessing", _myType, "Preprocessing {0}", pt.Packet.GetType().Name);

            if (OnBeforePreProcessTransaction != null)
                OnBeforePreProcessTransaction(pt);
            // BeforeTransaction can close the transaction, for example on failed TLS or From
            // checks, and that is what the check after the next event looks at.
            pt = BeforeTransaction(pt);

            if (OnAfterPreProcessTransaction != null)
                OnAfterPreProcessTransaction(pt);
            // Stops only when pre-processing has both handled the transaction and closed it to
            // other gateways. A handled transaction that is still open continues to dispatch.
            if (pt.Handled && !pt.AllowOtherGatewaysToProcess)
                return pt;
            Packet.TypeOfPacketEnum packetType = pt.Packet.TypeOfPacket;
            // Only IQ, Message and Presence packets may go to a specialized gateway; any other
            // packet type takes the default chain.
            bool isRequestPacket = packetType == Packet.TypeOfPacketEnum.IQ ||
                                   packetType == Packet.TypeOfPacketEnum.Message ||
                                   packetType == Packet.TypeOfPacketEnum.Presence;

            string toAddrStr = ToAddress.ToString();
            if (isRequestPacket && ContainsSpecializedGateway(toAddrStr))
            {
                InProcessGatewayBase igb = GetSpecializedGateway(toAddrStr);
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("PreProcessing", _myType, "Handing {0} to specialized extension {1}",
                                        pt.Packet.GetType().Name, igb.FriendlyName);
                pt = igb.ProcessTransaction(pt);
                // If the specialized gateway leaves the packet unhandled and
                // TranslatePacketToFromAddresses returns false, the transaction is closed as
                // handled. If translation succeeds, the packet stays unhandled and goes on to
                // AfterTransaction for forwarding.
                if (!pt.Handled && !igb.TranslatePacketToFromAddresses(pt.Packet))
                {
                    pt.SetHandledTrueAllowFalse();
                }
            }
            else
            {
                // The default chain runs under the reader lock. Each handler receives the
                // transaction returned by the previous one, and the loop stops at the first
                // handler that clears AllowOtherGatewaysToProcess.
                _rwLock.AcquireReaderLock(-1);
                try
                {
                    foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                    {
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose("PreProcessing", _myType, "Handing {0} to default extension {1}",
                                                pt.Packet.GetType().Name, igb.FriendlyName);
                        pt = igb.ProcessTransaction(pt);
                        if (!pt.AllowOtherGatewaysToProcess)
                            break;
                    }
                }
                finally
                {
                    _rwLock.ReleaseReaderLock();
                }
            }

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("PostProcessing", _myType, "PostProcessing {0}", pt.Packet.GetType().Name);

            if (OnBeforePostProcessTransaction != null)
                OnBeforePostProcessTransaction(pt);
            // Post-processing runs whether or not a handler took the packet; AfterTransaction
            // decides whether it is forwarded.
            pt = AfterTransaction(pt);
            if (OnAfterPostProcessTransaction != null)
                OnAfterPostProcessTransaction(pt);

            return pt;
        }

        /// <summary>
        /// Called before any post processing on packet occurs.
        /// </summary>
        /// <param name="pt">.</param>
        public PacketTransaction BeforeTransaction(PacketTransaction pt)
        {
            //Packet sent locally from console, server extension, etc will have wasRouted = true, socketID = 0;
            if (pt.WasRouted)
            {
                // Routed packets must carry both addresses. If either is missing, a
                // BadRequestPacketException goes to the server and the transaction is closed.
                if (!pt.Packet.HasToAttribute() || !pt.Packet.HasFromAttribute())
                {
                    _sessionManager.Server.HandleException(new BadRequestPacketException(
                        "Routed packets must have a 'TO' and 'FROM' address", pt.Packet));
                    pt.SetHandledTrueAllowFalse();
                    return pt;
                }
            }
            else if (!ReferenceEquals(pt.Socket, null))
            {
                // TLS is enforced only on client sockets and only for IQ, Message and Presence;
                // other packet types are not checked here.
                if (pt.Socket.Category == SocketCategoryEnum.Client)
                {
                    if (pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.IQ ||
                        pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.Message ||
                        pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.Presence)
                    {
                        // Rejects a stanza on a session that requires TLS when its network stream
                        // negotiated no secure protocol. The PolicyViolationStreamException is
                        // handed to the server and the transaction is closed.
                        if (_sessionManager.IsTLSRequired(pt.Packet.SocketID) &&
                            pt.Socket.NetworkStream.SecureProtocol == Net.Security.SupportedSecureProtocol.None)
                        {
                            _sessionManager.Server.HandleException(
                                new PolicyViolationStreamException(pt.Packet.SocketID,
                                                                   "TLS is required for this stream."));
                            pt.SetHandledTrueAllowFalse();
                            return pt;
                        }
                    }
                }

                PacketValidationOptions options = _sessionManager.Server.Configuration.ValidationOptions;

                if (pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.IQ ||
                    pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.Message ||
                    pt.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.Presence)
                {
                    // The JID bound to the arriving socket's session, used both to check the
                    // sender and to fill it in.
                    JabberID jidInSession = _sessionManager.GetJID(pt.Packet.SocketID);
                    if (options.StrictFromValidation)
                    {
                        if (pt.Packet.HasFromAttribute())
                        {
                            if (pt.Socket.Category == SocketCategoryEnum.Client &&
                                !pt.Packet.From.Equals(jidInSession,
                                                       JabberID.JabberIDCompareEnum.JabberIDCompareWithResource))
                            {
                                _sessionManager.Server.HandleException(new ImproperAddressingStreamException(
                                    pt.Socket.SocketID, "Invalid From Address"));
                                pt.SetHandledTrueAllowFalse();
                                return pt;
                            }
                        }
                        else
                        {
                            if (pt.Socket.Category == SocketCategoryEnum.Client)
                            {
                                pt.Packet.From = jidInSession;
                            }
                            else if (WTrace.TraceEnabled)
                                WTrace.TraceWarning("Server", _myType, "Received S2S packet with no from address");
                        }
                    }
                    else if (pt.Socket.Category == SocketCategoryEnum.Client)
                    {
                        // In non-strict mode, whatever From a client sent is replaced by its
                        // session JID.
                        pt.Packet.From = jidInSession;
                    }

                    // In non-strict To mode, a To that is present but empty is replaced with a JID
                    // for the socket's domain.
                    if (!options.StrictToValidation && pt.Packet.HasToAttribute() && pt.Packet.To.IsEmpty)
                        pt.Packet.To = new JabberID(_sessionManager.GetDomain(pt.Packet.SocketID));
                }
            }

            // Process packets from S2S connections with S2S gateway
            if (!pt.WasRouted && S2SGateway != null && S2SGateway.IsPacketFromS2SConnection(pt.Packet, _sessionManager))
            {
                // Only packets that arrived on an S2S connection, rather than being routed
                // internally, get the S2S gateway's pre-processing.
                pt = S2SGateway.PreProcessTransaction(pt);
            }

            //Log packet if logging is on
            if (PacketLogger.ShouldLogPacket(pt, _sessionManager))
                PacketLogger.LogPacket(pt, _sessionManager);

            return pt;
        }


        /// <summary>
        /// Called after packet processing has occurred.
        /// </summary>
        /// <param name="pt">.</param>
        public PacketTransaction AfterTransaction(PacketTransaction pt)
        {
            // Without an S2S gateway nothing is forwarded off-server, and control falls through to
            // the local fallbacks below.
            if (S2SGateway != null)
            {
                if (pt.Handled)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceVerbose("Post Processing", _myType, "Checking {0} packet of type {1} for forwarding",
                                            pt.Packet.TypeOfPacket, pt.Packet.GetType().Name);

                    // For a handled transaction, the handler's ForwardPacketTo decides what
                    // happens. ForwardToForeignServer rewrites From to the socket's session JID,
                    // sends the packet through S2S and closes the transaction. DoNotForward
                    // returns at once. Any other value falls through to the fallbacks, which act
                    // only on unhandled packets, so the packet is merely traced as thrown away.
                    switch (pt.ForwardPacketTo)
                    {
                        case PacketTransaction.ForwardTo.ForwardToForeignServer:
                            if (WTrace.TraceEnabled)
                                WTrace.TraceVerbose("Server", _myType, "Forwarding packet to foreign server {0}", pt.Packet.To.Server);
                            pt.Packet.From = _sessionManager.GetJID(pt.Packet.SocketID);
                            _s2sGateway.SendPacket(pt.Packet);
                            pt.SetHandledTrueAllowFalse();
                            return pt;
                        case PacketTransaction.ForwardTo.DoNotForward:
                            return pt;

                    }
                }
                else if (!pt.Packet.To.ServerJID.IsEmpty && !_sessionManager.IsDomainSupported(pt.Packet.To.Server))
                {
                    // An unhandled packet addressed to a domain this server does not host goes to
                    // the S2S engine.
                    if (WTrace.TraceEnabled)
                        WTrace.TraceVerbose("Post Processing", _myType, "Forwarding {0} packet of type {1} to s2s engine",
                                            pt.Packet.TypeOfPacket, pt.Packet.GetType().Name);
                    // Packets already coming from an S2S connection keep their foreign From;
                    // locally originated packets get the sender's session JID.
                    if (!S2SGateway.IsPacketFromS2SConnection(pt.Packet, _sessionManager))
                        pt.Packet.From = _sessionManager.GetJID(pt.Packet.SocketID);
                    try
                    {
                        _s2sGateway.SendPacket(pt.Packet);
                    }
                    catch (S2SDisabledException)
                    {
                        // When S2S is disabled, the sender gets a service-unavailable forwarding
                        // error instead. In either case the transaction is closed below.
                        _sessionManager.Server.HandleException(new ServiceUnavailablePacketException(
                                                                   string.Format(
                                                                       "The server at {0} is not available because server to server communications is disabled on this system.",
                                                                       pt.Packet.To.Server), pt.Packet,
                                                                   PacketExceptionActionTypeEnum.ForwardingError));
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose("Post Processing", _myType,
                                                "{0} packet of type {1} couldn't be sent via S2S because it is disabled. Returning error to sender.", pt.Packet.TypeOfPacket, pt.Packet.GetType().Name);
                    }
                    pt.SetHandledTrueAllowFalse();
                    return pt;
                }
                else if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Post Processing", _myType,
                                        "Not forwarding {0} packet of type {1} to s2s engine",
                                        pt.Packet.TypeOfPacket, pt.Packet.GetType().Name);

            }
            //Last ditch places to send out unhandled packets

            //Return abstract packet types to router again
            if (!pt.Handled && !pt.Packet.To.IsFullJID())
            {
                // Fallback: an unhandled packet whose To is not a full JID, and whose runtime type
                // is a subclass of a generic type, is rebuilt as that generic type and routed
                // again. For example, a subclass of IQGetPacket that no handler took becomes a
                // GenericIQGetPacket. The tests run top to bottom and the first match wins.
                Packet retPacket = null;
                Type ptType = pt.Packet.GetType();
                if (pt.Packet is AvailableRequest &&
                    !ptType.Equals(_availPresenceType))
                    retPacket = new AvailableRequest();
                else if (pt.Packet is UnavailableRequest &&
                         !ptType.Equals(_unavailPresenceType))
                    retPacket = new UnavailableRequest();
                else if ((pt.Packet is MessagePacket || pt.Packet is AbstractMessagePacket) &&
                        !ptType.Equals(_msgType))
                    retPacket = new MessagePacket();
                else if (pt.Packet is HeadlineMessagePacket &&
                        !ptType.Equals(_headlineMsgType))
                    retPacket = new HeadlineMessagePacket();
                else if (pt.Packet is IQGetPacket &&
                        !ptType.Equals(_iqGetType))
                    retPacket = new GenericIQGetPacket();
                else if (pt.Packet is IQSetPacket &&
                        !ptType.Equals(_iqSetType))
                    retPacket = new GenericIQSetPacket();
                else if (pt.Packet is IQResultPacket &&
                        !ptType.Equals(_iqResultType))
                    retPacket = new IQResultResponse();
                else if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Post Processing", _myType,
                                        "Not forwarding {0} packet of type {1} to s2s engine or back into router as different packet type. Didn't find subclass.",
                                        pt.Packet.TypeOfPacket,
                                        pt.Packet.GetType().Name);
                if (!ReferenceEquals(retPacket, null))
                {
                    // The generic type must accept the serialized XML; only then is it loaded,
                    // keeping the original SocketID so replies reach the same connection.
                    XmlDocument xml = pt.Packet.GetXMLAsDomDocument();
                    if (retPacket.MatchesXML(xml))
                    {
                        retPacket.LoadXML(xml);
                        retPacket.SocketID = pt.Packet.SocketID;
                        pt.Packet = retPacket;
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose("Post Processing", _myType,
                                                "Packet of type {0} not handled. Sending back through handlers as packet type {1}",
                                                ptType.Name, retPacket.GetType().Name);
                        // The re-dispatch goes through ProcessTransaction again, which raises
                        // HandlerDepth, so chained re-dispatches end at the depth limit. Its
                        // return value is not used, and this method returns pt.
                        ProcessTransaction(pt);
                        return pt;
                    }

                    if (WTrace.TraceEnabled)
                        WTrace.TraceVerbose("Post Processing", _myType,
                                            "Not forwarding {0} packet of type {1} to s2s engine or back into router as different packet type. Subclass can't handle the XML.",
                                            pt.Packet.TypeOfPacket,
                                            pt.Packet.GetType().Name);
                }

            }

            // Send unhandled packets to other sessions
            if (!pt.Handled && pt.Packet != null && pt.Packet.To != null && pt.Packet.To.IsFullJID() &&
                _sessionManager.IsDomainSupported(pt.Packet.To.Server) &&
                _sessionManager.IsJIDLocallyOnline(pt.Packet.To))
            {
                // Fallback: an unhandled packet for a full JID on a hosted domain is delivered
                // straight to the recipient when that recipient is online on this server.
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose("Post Processing", _myType,
                                        "Forwarding unhandled packet: {0}", pt.Packet);

                // SocketID is switched from the sender's connection to the recipient's before
                // sending.
                pt.Packet.SocketID = _sessionManager.GetSocketID(pt.Packet.To);

                _sessionManager.SendAndForget(pt.Packet);
                pt.SetHandledTrueAllowFalse();
                return pt;
            }
            
            // Throw away unknown packets
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Post Processing", _myType,
                                    "Throwing away unhandled packet: {0}", pt.Packet);
        // A packet that reaches this point is returned with whatever Handled state it has, and
        // nothing is sent.
        return pt;
        }

        /// <summary>
        /// Given a packet, returns an iteratable list of features the server supports on that domain.
        /// </summary>
        /// <param name="p">A packet to match to a specialized gateway with.</param>
        /// <returns>The complete list of DiscoFeatures to return to the p.From address.</returns>
        public DiscoveryInfoFeatures GetDiscoveryFeatures(DiscoveryInfoRequest p)
        {
            string domain = p.To.Server;
            DiscoveryInfoFeatures features = new DiscoveryInfoFeatures();
            _rwLock.AcquireReaderLock(-1);
            try
            {
                string toJIDString;
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    toJIDString = null;
                    if (igb.NamePrefix.Equals(string.Empty))
                        toJIDString = domain;
                    else
                        toJIDString = string.Format("{0}.{1}", igb.NamePrefix, domain);
                    if (toJIDString.Equals(p.To.ToString()))
                    {
                        // Features from every matching handler are merged, each added as a clone.
                        // The cast assumes every DiscoveryFeatures value is a
                        // DiscoveryInfoFeature.
                        foreach (DictionaryEntry de in igb.DiscoveryFeatures)
                        {
                            DiscoveryInfoFeature dif = (DiscoveryInfoFeature)de.Value;
                            features.Add((DiscoveryInfoFeature)dif.Clone());
                        }
                    }
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
            return features;
        }

        #region IManageable Members

        /// <summary>
        /// The current state of this collection: STOPPED, PAUSED, STARTED
        /// </summary>
        public ManageableState ManageableState
        {
            get
            {
                return _currentState;
            }
        }

        /// <summary>
        /// Temporarily pauses this gateway - all extensions within this gateway will also be paused.
        /// </summary>
        public void Pause()
        {
            // Processing is turned off before the gateways are paused, so new transactions are
            // rejected while pausing runs.
            _currentState = ManageableState.Paused;
            CanProcess = false;
            _rwLock.AcquireReaderLock(-1);
            try
            {
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    if (igb != null)
                    {
                        IManageable m = igb;
                        m.Pause();
                    }
                }
                foreach (KeyValuePair<string, InProcessGatewayBase> kvp in _specializedGateways)
                {
                    if (kvp.Value != null)
                    {
                        IManageable m = kvp.Value;
                        m.Pause();
                    }
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Resumes this gateway once it has been paused. All extensions within this gateway will also be resumed.
        /// </summary>
        public void Resume()
        {
            // The reverse of Pause: the gateways resume first, and only then are CanProcess and
            // the state set.
            _rwLock.AcquireReaderLock(-1);
            try
            {
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    if (igb != null)
                    {
                        IManageable m = igb;
                        m.Resume();
                    }
                }
                foreach (KeyValuePair<string, InProcessGatewayBase> kvp in _specializedGateways)
                {
                    if (kvp.Value != null)
                    {
                        IManageable m = kvp.Value;
                        m.Resume();
                    }
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
            CanProcess = true;
            _currentState = ManageableState.Started;
        }

        /// <summary>
        /// Called to start the gateway. All extensions within this gateway will also be started.
        /// </summary>
        public void Start()
        {
            _rwLock.AcquireReaderLock(-1);
            // Tracks gateways already started, so an instance registered under several domain keys
            // is started once. With prefix "conf" and two domains, the single instance gets one
            // Start call, not two.
            List<IManageable> started = new List<IManageable>();
            try
            {
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    if (igb != null)
                    {
                        IManageable m = igb;
                        if (!started.Contains(m))
                        {
                            m.Start();
                            started.Add(m);
                        }
                    }
                }
                foreach (KeyValuePair<string, InProcessGatewayBase> kvp in _specializedGateways)
                {
                    if (kvp.Value != null)
                    {
                        IManageable m = kvp.Value;
                        if (!started.Contains(m))
                        {
                            m.Start();
                            started.Add(m);
                        }
                    }
                }
            }
            finally
            {
                started.Clear();
                _rwLock.ReleaseReaderLock();
            }
            // Packets are accepted only after each gateway's Start has returned. If one throws,
            // the lock is still released and CanProcess and the state stay unchanged.
            CanProcess = true;
            _currentState = ManageableState.Started;
        }

        /// <summary>
        /// Stops this gateway. All extensions within this gateway will also be stopped.
        /// </summary>
        public void Stop()
        {
            _rwLock.AcquireReaderLock(-1);
            // Same de-duplication as Start, so a shared instance gets a single Stop call.
            List<IManageable> stopped = new List<IManageable>();
            try
            {
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    if (igb != null)
                    {
                        IManageable m = igb;
                        if (!stopped.Contains(m))
                        {
                            m.Stop();
                            stopped.Add(m);
                        }
                    }
                }
                foreach (KeyValuePair<string, InProcessGatewayBase> kvp in _specializedGateways)
                {
                    if (kvp.Value != null)
                    {
                        IManageable m = kvp.Value;
                        if (!stopped.Contains(m))
                        {
                            m.Stop();
                            stopped.Add(m);
                        }
                    }
                }
            }
            finally
            {
                stopped.Clear();
                _rwLock.ReleaseReaderLock();
            }
            // CanProcess goes false only after the gateways have been stopped.
            CanProcess = false;
            _currentState = ManageableState.Stopped;
        }

        #endregion

        #region IConfigurable Members

        /// <summary>
        /// The method used to pass in the configuration of this object at start up or on a reload.
        /// </summary>
        /// <param name="config">The object containing all the configuration information for this gateway.</param>
        public void ReadConfiguration(object config)
        {
            if (!(config is GatewaysConfig))
                throw new InvalidConfigurationTypeException(config.GetType(), typeof(GatewaysConfig));


            // The packet logger's per-domain settings cache is dropped so its later logging
            // decisions are recomputed.
            PacketLogger.InvalidateDomainSettingsCache();

            // The previous state is remembered so the collection can return to it after the
            // reload. A collection that is not stopped is stopped first, so no packet is routed
            // while gateways are added.
            ManageableState curState = _currentState;
            if (curState != ManageableState.Stopped)
            {
                Stop();
            }
            _configuration = (GatewaysConfig)config;
            // The domain list is rebuilt from the new configuration. Gateways already loaded are
            // kept, not reloaded.
            BuildDomainList();

            LoadMissingGateways();

            // Paused calls Pause, so gateways that were stopped above are now paused rather than
            // started; Resuming calls Resume; Started calls Start; Stopped does nothing.
            switch (curState)
            {
                case ManageableState.Paused:
                    Pause();
                    break;
                case ManageableState.Resuming:
                    Resume();
                    break;
                case ManageableState.Started:
                    Start();
                    break;
                case ManageableState.Stopped:
                    break;
            }
        }

        /// <summary>
        /// This will only load new gateways and shoudln't affect the server in any way
        /// This is to decrease startup time.
        /// </summary>
        private void LoadMissingGateways()
        {
            bool gatewayMissing;
            string domain, fullDomain;
            foreach (GatewayConfig g in _configuration.Values)
            {
                // A prefixed gateway counts as loaded if any supported domain already has its
                // prefixed key. An unprefixed one is always treated as missing here, and the check
                // below skips it when a default handler with the same type name is already
                // present.
                gatewayMissing = true;
                if (g.PrefixName.Equals(string.Empty))
                {
                    gatewayMissing = true;
                }
                else
                {
                    _sessionManager.SupportedDomainLock.AcquireReaderLock(-1);
                    try
                    {
                        foreach (KeyValuePair<string, DomainProperties> kvp in _sessionManager.SupportedDomains)
                        {
                            domain = kvp.Key;
                            fullDomain = g.PrefixName + "." + domain;
                            if (ContainsSpecializedGateway(fullDomain))
                            {
                                gatewayMissing = false;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        _sessionManager.SupportedDomainLock.ReleaseReaderLock();
                    }
                }
                if (gatewayMissing && !_defaultPacketHandlers.Exists(h => h.GetType().FullName == g.TypeName))
                    LoadGateway(g);
            }
        }

        /// <summary>
        /// Full names of assemblies already scanned for policies, so an assembly hosting several
        /// gateways adds its policies only once.
        /// </summary>
        private readonly List<string> LoadMissingGateways_ScannedAssemblies = new List<string>();
        
        /// <summary>
        /// Loads a gateway up given the configuration file. Any policies in the assembly will also be added.
        /// Also registers the gateway for each supported domain.
        /// </summary>
        /// <param name="config"></param>
        internal void LoadGateway(GatewayConfig config)
        {
            InProcessGatewayBase unManagedGateway = null;
            // GetType returns null for an unknown type name, which makes CreateInstance throw. The
            // gateway type needs a constructor taking this collection and the session manager.
            Assembly gwAssembly = Assembly.LoadFrom(config.GatewayPath);
            Type gwType = gwAssembly.GetType(config.TypeName);
            object[] constructorParams = new object[] { this, _sessionManager };
            unManagedGateway = (InProcessGatewayBase)Activator.CreateInstance(gwType, constructorParams);

            // Keeps direct references for S2S forwarding and for the XMPPGateway property.
            if (unManagedGateway is S2SGateway)
                _s2sGateway = (S2SGateway)unManagedGateway;
            if (unManagedGateway is XMPPGateway)
                _xmppGateway = (XMPPGateway)unManagedGateway;

            if (unManagedGateway != null)
            {
                // The gateway reads its own GatewayConfig before it is registered below.
                IConfigurable c = unManagedGateway;
                c.ReadConfiguration(config);
            }

            if (!LoadMissingGateways_ScannedAssemblies.Contains(gwAssembly.FullName))
            {
                Policies mp = Policies.ScanAssembly(gwAssembly);
                _sessionManager.Server.AddPoliciesToServer(mp);
                LoadMissingGateways_ScannedAssemblies.Add(gwAssembly.FullName);
            }

            // Default handlers are appended, so the order of the configuration values sets their
            // order in the chain.
            if (unManagedGateway.IsDefaultPacketHandler)
            {
                _defaultPacketHandlers.Add(unManagedGateway);
            }
            else
            {
                _sessionManager.SupportedDomainLock.AcquireReaderLock(-1);
                try
                {
                    string domain, fullDomain;
                    foreach (KeyValuePair<string, DomainProperties> kvp in _sessionManager.SupportedDomains)
                    {
                        domain = kvp.Key;
                        // A key already taken is left to the gateway that holds it, so the first
                        // gateway loaded for a full domain keeps it.
                        fullDomain = unManagedGateway.NamePrefix + "." + domain;
                        if (!ContainsSpecializedGateway(fullDomain))
                            _specializedGateways.Add(fullDomain, unManagedGateway);
                    }
                }
                finally
                {
                    _sessionManager.SupportedDomainLock.ReleaseReaderLock();
                }

            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops all extensions.
        /// </summary>
        public void Dispose()
        {
            // Gateways are stopped before disposal, which also sets CanProcess false so no new
            // transaction starts.
            Stop();
            _rwLock.AcquireReaderLock(-1);
            try
            {
                foreach (InProcessGatewayBase igb in _defaultPacketHandlers)
                {
                    if (igb is IDisposable)
                    {
                        IDisposable id = (IDisposable)igb;
                        id.Dispose();
                    }
                }
                foreach (KeyValuePair<string, InProcessGatewayBase> kvp in _specializedGateways)
                {
                    if (kvp.Value is IDisposable)
                    {
                        IDisposable id = (IDisposable)kvp.Value;
                        id.Dispose();
                    }
                }
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
        #endregion

    }

}
