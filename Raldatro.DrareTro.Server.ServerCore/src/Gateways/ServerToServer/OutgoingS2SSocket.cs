/*
 * Maintains one outgoing server-to-server connection for a domain pair and the packets waiting for
 * it. Queuing a packet triggers ConnectAsync until the socket is authenticated; the connect runs
 * on a thread pool thread that resolves the remote domain through DNS, tries the resolved
 * addresses and opens a dialback stream. After SetAuthenticated, queued packets go out one at a
 * time, each send's callback starting the next, with regular packets ahead of in-band bytestream
 * traffic. If connecting fails, queued packets become packet exceptions for the server unless
 * Close held them. SyncRoot guards the flags that keep connects and sends from overlapping.
 */
using System;
using System.Collections;
using System.Net;
using System.Threading;

using Raldatro.Net.Security;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Dns;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
    /// <summary>
    /// Outgoing socket for server-to-server connections.
    /// </summary>
    [Traceable(TraceLevel.Warning, TraceLogCategory.Admin, "outgoing socket for s2s connections")]
    public class OutgoingS2SSocket : S2SXmppSocket
    {
        #region Class Properties and Methods

        #region Fields

        /// <summary>
        /// Moved forward only by OnSuccessfulSendStream.
        /// </summary>
        private DateTime _lastSuccessfulPacketSend;
        /// <summary>
        /// Set by BeginConnect each time a connection attempt has been queued on the thread pool.
        /// </summary>
        private DateTime _lastOutgoingAttempt;

        private S2SDomainPair _domainPair;
        /// <summary>
        /// While true, NotifySendersOfQueuedPacketsOfConnectionFailure leaves queued packets in
        /// place instead of failing them. Close(false) sets it, and each BeginSendQueuedPackets
        /// pass clears it.
        /// </summary>
        private bool _holdQueuedPackets = false;
        /// <summary>
        /// True while a queued packet is in flight, so SendQueuedPacketsAsync starts at most one
        /// BeginSendQueuedPackets at a time. It is cleared by SendQueuedPacketsCallback, or by
        /// BeginSendQueuedPackets itself when no send began.
        /// </summary>
        private bool _isSendingQueuedPacket;
        /// <summary>
        /// Set under SyncRoot by ConnectAsync and cleared in ConnectCallback's finally block, so
        /// only one connection attempt runs at a time.
        /// </summary>
        private bool _isConnecting;

        /// <summary>
        /// Synchronized wrappers make single Enqueue and Dequeue calls thread-safe. A Count check
        /// followed by Dequeue is not atomic, so the dequeue sites catch InvalidOperationException
        /// from a queue emptied in between. The regular queue is always served before the
        /// low-priority one.
        /// </summary>
        private Queue _outgoingPacketQueue = Queue.Synchronized(new Queue());
        private Queue _lowPriorityQueue = Queue.Synchronized(new Queue());
        private Queue _negotiationPacketQueue = Queue.Synchronized(new Queue());

        #endregion

        #region Accessors

        /// <summary>
        /// Counts only the regular and low-priority queues, so negotiation packets alone never make
        /// SendQueuedPacketsAsync send.
        /// </summary>
        public bool HasQueuedPackets
        {
            get { return _outgoingPacketQueue.Count > 0 || _lowPriorityQueue.Count > 0; }
        }

        public bool HasQueuedNegotiationPackets
        {
            get { return _negotiationPacketQueue.Count > 0; }
        }

        public S2SDomainPair DomainPair
        {
            get
            {
                return _domainPair;
            }
            private set
            {
                _domainPair = value;
            }
        }

        #endregion
        #region Private Properties

        protected int ConnectRetries
        {
            get { return Gateway.Configuration.ConnectRetries; }
        }
        protected int DnsRetries
        {
            get { return Gateway.Configuration.DnsRetries; }
        }
        /// <summary>
        /// Read on every DNS lookup. The literal "default" selects the system's default name server
        /// from DnsQuery. Anything else must parse as an IP address; otherwise IPAddress.Parse
        /// throws a FormatException, which PrepareConnection's catch turns into a failed connect.
        /// </summary>
        protected IPAddress DnsServer
        {
            get
            {
                if (Gateway.Configuration.DnsServer == "default")
                    return IPAddress.Parse(DnsQuery.GetDefaultNS());
                else
                    return IPAddress.Parse(Gateway.Configuration.DnsServer);
            }
        }
        protected int DnsTimeout
        {
            get { return Gateway.Configuration.DnsTimeout; }
        }
        protected int S2SPort
        {
            get { return Gateway.Configuration.OutgoingPort; }
        }
        protected int DnsSrvTimeout
        {
            get { return Gateway.Configuration.DnsSRVTimeout; }
        }
        #endregion Accessors

        #region Const and dest

        /// <summary>
        /// The socket is always created as outgoing. The domain pair fixes which remote domain is
        /// resolved and which local JID is passed to the communication check before each connect.
        /// </summary>
        public OutgoingS2SSocket(S2SAuthenticationMode mode, S2SDomainPair domainPair, S2SGateway gateway)
            : base(S2SConnectionDirection.Outgoing, gateway)
        {
            Mode = mode;
            DomainPair = domainPair;
        }
        #endregion






        #endregion

        #region Public Methods
        public DateTime LastSuccessfulPacketSend
        {
            get
            {
                return this._lastSuccessfulPacketSend;
            }
            private set
            {
                this._lastSuccessfulPacketSend = value;
            }
        }

        public DateTime LastOutgoingAttempt
        {
            get
            {
                return _lastOutgoingAttempt;
            }
            private set
            {
                _lastOutgoingAttempt = value;
            }
        }

        /// <summary>
        /// With notifyQueuedPackets true, waiting regular and low-priority packets are failed as a
        /// remote-server timeout that is not retried before the socket manager is asked to close
        /// the socket. With false, the packets stay queued, and the hold flag makes failure
        /// notifications skip them until the next BeginSendQueuedPackets pass clears it.
        /// </summary>
        public void Close(bool notifyQueuedPackets)
        {
            _holdQueuedPackets = !notifyQueuedPackets;
            if (notifyQueuedPackets)
            {
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerTimeout, PacketExceptionActionTypeEnum.DoNotRetry);
            }

            Gateway.S2SSocketManager.TryClose(this);
        }

        /// <summary>
        /// Until IsAuthenticated is true, SendQueuedPacketsAsync only tries to connect, so this
        /// call is what starts draining the backlog.
        /// </summary>
        public void SetAuthenticated()
        {
            IsAuthenticated = true;
            SendQueuedPacketsAsync();
        }

        /// <summary>
        /// A failed stream send triggers a reconnect; ConnectAsync ignores the call if the socket
        /// is still open or already connecting.
        /// </summary>
        protected override void OnFailedSendStream()
        {
            base.OnFailedSendStream();
            ConnectAsync();
        }

        protected override void OnSuccessfulSendStream()
        {
            base.OnSuccessfulSendStream();
            LastSuccessfulPacketSend = DateTime.Now;
        }

        /// <summary>
        /// The check and the setting of _isConnecting happen in one lock, so two callers cannot
        /// both start a connect. BeginConnect runs outside the lock because it only queues work.
        /// </summary>
        public void ConnectAsync()
        {
            lock (SyncRoot)
            {
                if (_isConnecting || IsOpen)
                {
                    if (WTrace.TraceEnabled)
                    {
                        if (IsOpen)
                        {
                            WTrace.TraceVerbose(MyType, "Outgoing socket '{0}' is already open.  Skipping connect",
                                SocketId);
                        }
                        if (_isConnecting)
                        {
                            WTrace.TraceVerbose(MyType, "Outgoing socket is currently connecting.  Skipping connect");
                        }
                    }
                    return;
                }
                _isConnecting = true;
            }
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(MyType, "Beginning asyncrhonous connect for outgoing socket");
            }
            // ConnectCallback is handed to the async result that BeginConnect creates, and its
            // finally block clears _isConnecting again.
            BeginConnect(ConnectCallback, this);
        }

        /// <summary>
        /// Runs when a connection attempt completes and turns any failure stored on the async
        /// result into a notification of the queued packets. The error type and retry action are
        /// chosen by exception type. A successful connect does nothing here beyond clearing
        /// _isConnecting; sending waits for SetAuthenticated.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // EndConnect rethrows the exception recorded by HandleAsynchronousException, and
                // that rethrow feeds the typed catch blocks below.
                XMPPSocket socket = EndConnect(ar);

                if (socket == null)
                {
                    throw new NullReferenceException("Socket not returned from EndPrepareSocket");
                }
            }
            catch (S2SConnectionAttemptsFailedException e)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                // Exhausting every connect pass is reported as server not found with a delayed
                // retry, as is an empty DNS result in the next block.
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound, PacketExceptionActionTypeEnum.RetryDelayed);
            }
            catch (NoDnsResultsReceivedException e)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound, PacketExceptionActionTypeEnum.RetryDelayed);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                // Handle specific sockets exceptions differently
                switch (e.ErrorCode)
                {
                    // These socket error codes are reported as server not found with a delayed
                    // retry. 10060 is reported as a timeout that is not retried, and any other
                    // code as a timeout with a delayed retry.
                    case 10050: case 10051: case 10061: case 10064: case 10065: case 11001: case 11004:
                        NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound, PacketExceptionActionTypeEnum.RetryDelayed);
                        break;
                    case 10060:
                        NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerTimeout, PacketExceptionActionTypeEnum.DoNotRetry);
                        break;
                    default:
                        NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerTimeout, PacketExceptionActionTypeEnum.RetryDelayed);
                        break;
                }
            }
            catch (Raldatro.DrareTro.Base.TimeoutException e)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                // A timeout is reported as a remote timeout without retry. This includes the one
                // PrepareConnection raises after its DNS retries run out.
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerTimeout, PacketExceptionActionTypeEnum.DoNotRetry);
            }

            catch (XMPPException e)
            {
                // XMPP errors are first passed to the server's general exception handling. They
                // are then failed as server not found without retry, like any other unexpected
                // exception below.
                Gateway.SessionManager.Server.HandleException(e);

                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound, PacketExceptionActionTypeEnum.DoNotRetry);
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(MyType, "Error connecting to remote server {0}: {1}", DomainPair.RemoteDomain, e);
                NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound, PacketExceptionActionTypeEnum.DoNotRetry);
            }
            finally
            {
                // Cleared on every outcome so a later ConnectAsync can try again.
                lock (SyncRoot)
                {
                    _isConnecting = false;
                }
            }
        }

        /// <summary>
        /// Queues PrepareConnection on the thread pool with a new S2SConnectAsyncResult carrying
        /// the callback, so the DNS lookup and socket connects never block the caller.
        /// </summary>
        private IAsyncResult BeginConnect(AsyncCallback cb, object state)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, MyType, "Started preparing socket for '{0}' communication.",
                                    Direction);
            }
            var ar = new S2SConnectAsyncResult(state, cb);
            if (!ThreadPool.QueueUserWorkItem(PrepareConnection, ar))
            {
                throw new SystemException("Unable to queue request for preparing socket communication.");
            }
            // Recorded only after the work item was queued, so a failed queue call leaves
            // LastOutgoingAttempt unchanged.
            LastOutgoingAttempt = DateTime.Now;
            return ar;
        }

        /// <summary>
        /// Returns the connected socket. Otherwise it rethrows the exception stored on the async
        /// result, so the caller's catch blocks see the original failure type.
        /// </summary>
        private XMPPSocket EndConnect(IAsyncResult ar)
        {
            var s2sAr = (S2SConnectAsyncResult)ar;
            if (s2sAr.AsyncException == null)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TraceCategory, MyType,
                                        "Finished preparing socket '{0}' for '{1}' communication to the domain pair '{2}'."
                                        , SocketId, Direction, DomainPair);
                }
            }
            else
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(TraceCategory, MyType,
                                        "Finished preparing socket '{0}' for '{1}' communication to the domain pair '{2}' with the following exception: {3}."
                                        , SocketId, Direction, DomainPair, s2sAr.AsyncException);
                }
                throw s2sAr.AsyncException;
            }
            return s2sAr.Socket;
        }

        /// <summary>
        /// Resolves the remote domain, connects, registers this socket as the pair's outgoing
        /// socket and sends the dialback stream header, all on a thread pool thread. Failures are
        /// stored on the async result through HandleAsynchronousException rather than thrown, since
        /// an exception escaping a thread pool work item would not reach ConnectCallback.
        /// </summary>
        private void PrepareConnection(object state)
        {
            var s2sAr = (S2SConnectAsyncResult)state;
            // A result that is already completed, for example by an earlier failure, is not
            // prepared again. The recursive DNS retry below passes through this check too.
            if (s2sAr.IsCompleted)
            {
                return;
            }
            // If the socket is already open, nothing is resolved or connected.
            if (!IsOpen)
            {
                try
                {
                    var results = XMPPDnsResolver.Lookup(DomainPair.RemoteDomainName,
                                                         XMPPDnsLookupTypeEnum.ServerToServer, DnsSrvTimeout,
                                                         DnsTimeout, DnsServer);

                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(TraceCategory, MyType,
                            "XMPP Dns results received for '{0}'.  Performing connection.",
                            DomainPair.RemoteDomain
                            );
                    }

                    // ConnectToServer records failure on s2sAr instead of throwing. The exception
                    // must be checked here, before the socket is registered or a stream is opened.
                    ConnectToServer(results, s2sAr);
                    if (s2sAr.AsyncException != null)
                    {
                        return;
                    }
                    // Reached only after a socket connected, so the socket manager maps the domain
                    // pair to this SocketId before the dialback stream starts.
                    Gateway.S2SSocketManager.SetOutgoingSocketId(DomainPair, SocketId);

                    // Opens the stream with a dialback request addressed to the remote domain's
                    // JID under this socket's id.
                    TrySendStream(new DialbackOpenStreamRequest(SocketId, DomainPair.RemoteDomainJID));
                }
                catch (Raldatro.DrareTro.Base.TimeoutException)
                {
                    // The timeout count lives on the async result, so it accumulates across the
                    // recursive retries of one connect. With DnsRetries set to 3, the first two
                    // timeouts retry the lookup and the third fails the connect. With 1 or less,
                    // the first timeout fails it.
                    s2sAr.DnsTimeouts += 1;
                    if (s2sAr.DnsTimeouts >= DnsRetries)
                    {
                        if (
                            WTrace.TraceEnabled)
                        {
                            WTrace.TraceWarning(TraceCategory, MyType,
                                                "XMPP Dns lookup failed due to timeout for '{0}' on retry {1} of {2}.",
                                                DomainPair.RemoteDomain, s2sAr.DnsTimeouts,
                                                DnsRetries);
                        }
                        HandleAsynchronousException(s2sAr,
                                                    new Raldatro.DrareTro.Base.TimeoutException(
                                                        string.Format(
                                                            "The Dns lookup timed out {0} times while looking for {1}.  Either your Dns server is having problems or you should consider increasing the Dns timeout in the configuration.",
                                                            DnsRetries, DomainPair.RemoteDomain)));
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceWarning(TraceCategory, MyType,
                                                "A timeout occurred during the XMPP Dns lookup for '{0}' on retry {1} of {2}.",
                                                DomainPair.RemoteDomain, s2sAr.DnsTimeouts,
                                                DnsRetries);
                        }
                        // The retry runs synchronously on the same pool thread and starts over
                        // with a new DNS lookup.
                        PrepareConnection(s2sAr);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Any other failure, including a bad DnsServer setting, completes the connect
                    // with that exception.
                    HandleAsynchronousException(s2sAr, e);
                    return;
                }
            }
        }

        /// <summary>
        /// Makes up to ConnectRetries passes over the DNS results, trying every address of each
        /// result in order and stopping at the first successful connect. For example, with
        /// ConnectRetries 2 and two results of two addresses each, up to eight connects are
        /// attempted before S2SConnectionAttemptsFailedException is raised. Success and failure
        /// alike complete s2sAr instead of throwing to the caller.
        /// </summary>
        private void ConnectToServer(CombinedDnsResult[] combinedDnsResults, S2SConnectAsyncResult s2sAr)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, MyType,
                                    "Attempting to connect to server(s) received from DNS results.");
            }

            try
            {
                // A null result array fails at once with NoDnsResultsReceivedException, without
                // any connect passes.
                if (combinedDnsResults != null)
                {
                    var socketManager = Gateway.SessionManager.Server.PacketProcessor.SocketManager;
                    // With ConnectRetries at zero or below, the loop never runs and the connect
                    // fails straight away.
                    int totalServersToTry = ConnectRetries;
                    for (int i = 1; i <= totalServersToTry; i++)
                    {
                        try
                        {
                            int length = combinedDnsResults.Length;
                            for (int j = 0; j < length; j++)
                            {
                                CombinedDnsResult combinedDnsResult = combinedDnsResults[j];
                                // The port from a result's SRV record wins over the configured
                                // outgoing port. Results without host addresses are skipped.
                                int remotePort = S2SPort;
                                if (combinedDnsResult.SRVRecord != null)
                                {
                                    remotePort = combinedDnsResult.SRVRecord.Port;
                                }
                                if (combinedDnsResult.HostIPAddresses != null)
                                {
                                    // Failures against earlier results are only logged, and the
                                    // next result is tried. A failure on the last result is kept
                                    // and rethrown into the per-pass catch below, which logs it
                                    // before the next pass.
                                    Exception lastConnectException = null;
                                    foreach (IPAddress ipAddress in combinedDnsResult.HostIPAddresses)
                                    {
                                        // Checked before each address. If it throws, the remaining
                                        // results of this pass are skipped and the exception lands
                                        // in the per-pass catch.
                                        Gateway.AssertCanCommunicate(DomainPair.LocalDomainJID, this);
                                        XMPPSocket preparedSocket = socketManager.CreateXMPPSocket(XMPPSocketManager.NextSocketID
                                        , SocketCategoryEnum.Server
                                        , SocketDirectionEnum.Outbound
                                        , SocketStreamTypeEnum.XMPP);
                                        var ipEndPoint = new IPEndPoint(ipAddress, remotePort);
                                        try
                                        {
                                            if (WTrace.TraceEnabled)
                                            {
                                                WTrace.TraceVerbose(TraceCategory,
                                                                    MyType,
                                                                    "Attempting to connect to server at '{0}' for domain '{1}' on retry {2} of {3}.",
                                                                    ipEndPoint, DomainPair.RemoteDomain, i, ConnectRetries);
                                            }
                                            // Connects without transport security. On success the
                                            // socket is stored on both the async result and this
                                            // instance, and the result is completed before
                                            // returning.
                                            preparedSocket.Connect(ipEndPoint, SupportedSecureProtocol.None, DomainPair.RemoteDomainName);
                                            s2sAr.Socket = preparedSocket;
                                            XmppSocket = preparedSocket;
                                            s2sAr.SetComplete();
                                            return;
                                        }
                                        catch (Exception e)
                                        {
                                            if (WTrace.TraceEnabled)
                                            {
                                                WTrace.TraceError(TraceCategory,
                                                                  MyType,
                                                                  "The following exception occurred while trying to connect to server at '{0}' for domain '{1}' on retry {2} of {3}: {4}",
                                                                  ipEndPoint, DomainPair.RemoteDomain, i, ConnectRetries, e);
                                            }
                                            // A socket that failed to connect is disposed, and the
                                            // next address gets a new socket with the next socket
                                            // id.
                                            preparedSocket.Dispose();
                                            //If this is the last DNS result
                                            if (j == combinedDnsResults.Length - 1)
                                            {
                                                lastConnectException = e;
                                            }
                                        }
                                    }
                                    if (lastConnectException != null)
                                    {
                                        throw lastConnectException;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed pass is only logged, and the loop goes on to the next pass.
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceError(TraceCategory,
                                  MyType,
                                  "The following exception occurred while trying to connect to a servers for domain '{0}' on retry {1} of {2}: {3}",
                                  DomainPair.RemoteDomain, i, ConnectRetries, e);
                            }
                        }


                    }
                    // Reached only when no pass connected; the catch below stores it on s2sAr.
                    throw new S2SConnectionAttemptsFailedException(DomainPair.RemoteDomainName);
                }
                else
                {
                    throw new NoDnsResultsReceivedException(DomainPair.RemoteDomainName);
                }
            }
            catch (Exception e)
            {
                // Exhausted retries, missing DNS results and anything unexpected all end here and
                // complete s2sAr with the error.
                HandleAsynchronousException(s2sAr, e);
            }
        }
        /// <summary>
        /// Send Queued Negotiation packets
        /// </summary>
        public void SendQueuedNegotiationPackets()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("S2S Send", MyType,
                  "Trying to send queued negotiation packets to domain '{0}' from domain '{1}'.",
                  DomainPair.RemoteDomain, DomainPair.LocalDomain
                  );
            }
            // A closed socket with negotiation packets waiting starts a connect and leaves them
            // queued. On an open socket, packets are sent only once a stream id exists; without
            // one they stay queued for a later call.
            if (!IsOpen && HasQueuedNegotiationPackets)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("S2S Send", MyType,
                      "Not sending queued negotiation packets to domain '{0}' from domain '{1}' at this time.  The outgoing connection is not complete or there are no packets in the queue.",
                      DomainPair.RemoteDomain, DomainPair.LocalDomain
                      );
                }
                ConnectAsync();
            }
            else
            {
                if (HasQueuedNegotiationPackets && !string.IsNullOrEmpty(StreamId))
                {
                    // The whole negotiation queue is drained synchronously through TrySend.
                    // Regular packets differ: they go one at a time through asynchronous sends.
                    while (_negotiationPacketQueue.Count > 0)
                    {
                        Packet p = null;
                        try
                        {
                            // Count is checked again because another thread may have emptied the
                            // queue. A Dequeue that still finds it empty throws
                            // InvalidOperationException, which is treated as a null packet and
                            // skipped.
                            if (_negotiationPacketQueue.Count > 0)
                            {
                                p = WConvert.ToPacket(_negotiationPacketQueue.Dequeue());
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            p = null;
                        }
                        if (p != null)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose("S2S Send", MyType,
                                  "Sent queued negotiation packet of type '{0}' to domain '{1}' from domain '{2}' with XML '{3}'.",
                                  p.GetType(), DomainPair.RemoteDomain, DomainPair.LocalDomain,
                                  p
                                  );
                            }
                            // Each packet is stamped with this socket's id before sending.
                            p.SocketID = SocketId;
                            TrySend(p);
                        }
                        else
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose("S2S Send", MyType,
                                  "A negotiation packet in the queue to domain '{0}' from domain '{1}' is null.  Ignoring.",
                                  DomainPair.RemoteDomain, DomainPair.LocalDomain,
                                  p
                                  );
                            }
                        }
                    }
                }
                else
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose("S2S Send", MyType,
                          "No queued negotiation packets to domain '{0}' from domain '{1}' at this time."
                          , DomainPair.RemoteDomain, DomainPair.LocalDomain
                          );
                    }
                }
            }
        }

        /// <summary>
        /// Sends at most one queued packet per call and relies on SendQueuedPacketsCallback to call
        /// SendQueuedPacketsAsync for the next one. The caller must have set
        /// _isSendingQueuedPacket. This method clears the flag whenever no asynchronous send was
        /// started, so after a null packet or a failed start the remaining packets wait for the
        /// next SendQueuedPacketsAsync call.
        /// </summary>
        private void BeginSendQueuedPackets()
        {
            bool beganSend = false;
            lock (SyncRoot)
            {
                try
                {
                    if (HasQueuedPackets)
                    {

                        Packet p = null;
                        try
                        {
                            if (_outgoingPacketQueue.Count > 0)
                            {
                                p = WConvert.ToPacket(_outgoingPacketQueue.Dequeue());
                            }
                            else if (_lowPriorityQueue.Count > 0)
                            {
                                p = WConvert.ToPacket(_lowPriorityQueue.Dequeue());
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            p = null;
                        }
                        if (p != null)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose("S2S Send", MyType,
                                  "Sent queued packet of type '{0}' to domain '{1}' from domain '{2}' with XML '{3}'.",
                                  p.GetType(), DomainPair.RemoteDomain, DomainPair.LocalDomain,
                                  p
                                  );
                            }
                            p.SocketID = SocketId;

                            // The culture of the sender's session is applied only if the sender
                            // has a full JID, is online on this server and the packet has no
                            // xml:lang attribute.
                            if (p.From.IsFullJID() && Gateway.SessionManager.IsJIDLocallyOnline(p.From) && !p.HasXMLLangAttribute())
                            {
                                p.Culture = Gateway.SessionManager.GetCulture(p.From);
                            }

                            try
                            {
                                // The packet is passed as the async state, so
                                // SendQueuedPacketsCallback can log a failure with its addresses.
                                Gateway.SessionManager.Server.BeginSend(p, 5000, SendQueuedPacketsCallback, p);
                                beganSend = true;
                            }
                            catch (System.Net.Sockets.SocketException e)
                            {
                                // A socket exception with error code 0 is swallowed; the dequeued
                                // packet is then not sent and the flag is cleared. Any other code
                                // is rethrown to the outer catch, which closes the socket.
                                if (e.ErrorCode != 0)
                                {
                                    throw;
                                }
                            }
                            finally
                            {
                                if (!beganSend)
                                {
                                    _isSendingQueuedPacket = false;
                                }
                            }
                        }
                        else
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose("S2S Send", MyType,
                                  "A packet in the queue to domain '{0}' from domain '{1}' is null.  Ignoring.",
                                  DomainPair.RemoteDomain, DomainPair.LocalDomain,
                                  p
                                  );
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError("S2S Send", MyType,
                                          "A packet in the queue to domain '{0}' from domain '{1}' could not be sent.  Closing socket '{2}' due to the following exception: {3}.",
                                          DomainPair.RemoteDomain, DomainPair.LocalDomain, SocketId, e);
                    }
                    // Close(true) fails every packet still queued as a remote-server timeout that
                    // is not retried, and asks the socket manager to close this socket.
                    Close(true);
                }
                finally
                {
                    // Every pass, whether it succeeds or not, lifts the hold set by Close(false),
                    // so later connection failures notify senders again.
                    _holdQueuedPackets = false;
                    if (!beganSend)
                    {
                        _isSendingQueuedPacket = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends queued packets
        /// </summary>
        public void SendQueuedPacketsAsync()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("S2S Send", MyType,
                  "Attempting to send queued packets to domain '{0}' from domain '{1}'.",
                  DomainPair.RemoteDomain, DomainPair.LocalDomain
                  );
            }
            // Until the socket is authenticated, or when nothing is queued, the call only asks for
            // a connection. ConnectAsync ignores it if the socket is already open or connecting.
            if (!IsAuthenticated || !HasQueuedPackets)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose("S2S Send", MyType,
                      "Not sending queued packets to domain '{0}' from domain '{1}' at this time.  The outgoing connection is not complete or there are no packets in the queue.",
                      DomainPair.RemoteDomain, DomainPair.LocalDomain
                      );
                }
                ConnectAsync();
            }
            else
            {
                lock (SyncRoot)
                {
                    // Both conditions are checked again under the lock, so at most one queued
                    // packet is in flight and concurrent callers return here.
                    if (_isSendingQueuedPacket || !HasQueuedPackets)
                    {
                        if (_isSendingQueuedPacket && WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose(MyType, "Outgoing socket is currently sending a queued packet.  Skipping send.");
                        }
                        else if (!HasQueuedPackets && WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose(MyType, "No queued packets.  Skipping send.");
                        }
                        return;
                    }
                    _isSendingQueuedPacket = true;
                }
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(MyType, "Beginning asyncrhonous send of queued packets");
                }

                // Runs after the lock above has been released; BeginSendQueuedPackets takes
                // SyncRoot itself.
                BeginSendQueuedPackets();
            }
        }

        /// <summary>
        /// In-band bytestream messages and data go to the low-priority queue, which is served only
        /// when the regular queue is empty. Queuing always starts a send attempt, or a connect
        /// while the socket is not yet authenticated.
        /// </summary>
        public virtual void EnQueuePacketForSend(Packet p)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, MyType,
                  "Queueing packet of type '{0}' to domain '{1}' from domain '{2}'.",
                  p.GetType().Name, DomainPair.RemoteDomain, DomainPair.LocalDomain
                  );
            }

            if ((p is InbandBytestreamMessage) || (p is IInBandBytestreamData))
            {
                _lowPriorityQueue.Enqueue(p.Clone());
            }
            else
            {
                _outgoingPacketQueue.Enqueue(p.Clone());
            }
            SendQueuedPacketsAsync();
        }

        /// <summary>
        /// Negotiation packets bypass the regular queues and the authentication check. They go out
        /// as soon as SendQueuedNegotiationPackets finds an open socket with a stream id.
        /// </summary>
        public virtual void EnQueueNegotiationPacketForSend(Packet negotiationPacket)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, MyType,
                  "Queueing negotiation packet of type '{0}' to domain '{1}' from domain '{2}'.",
                  negotiationPacket.GetType().Name, DomainPair.RemoteDomain, DomainPair.LocalDomain
                  );
            }
            _negotiationPacketQueue.Enqueue(negotiationPacket.Clone());
            SendQueuedNegotiationPackets();
        }

        #endregion

        /// <summary>
        /// Drains the regular queue and then the low-priority queue. Each packet is wrapped in a
        /// PacketException with the given type and retry action and passed to the server's
        /// exception handling. Negotiation packets are not touched. While _holdQueuedPackets is set
        /// nothing is dequeued, and a null dequeue ends the drain, leaving anything still queued.
        /// </summary>
        public void NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum exceptionType, PacketExceptionActionTypeEnum action)
        {
            if (!_holdQueuedPackets)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(TraceCategory, MyType,
                      "Notifying queued packets of send failure.  Could not establish a connection from '{0}' to {1}'",
                      DomainPair.LocalDomain, DomainPair.RemoteDomain);
                    
                }
                while (_outgoingPacketQueue.Count > 0 || _lowPriorityQueue.Count > 0)
                {
                    Packet p = null;
                    try
                    {
                        if (_outgoingPacketQueue.Count > 0)
                        {
                            p = WConvert.ToPacket(_outgoingPacketQueue.Dequeue());
                        }
                        else if (_lowPriorityQueue.Count > 0)
                        {
                            p = WConvert.ToPacket(_lowPriorityQueue.Dequeue());
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        p = null;
                    }
                    if (p == null)
                    {
                        return;
                    }
                    var ex = PacketException.GetPacketException(string.Format("Unable to send packet to remote server."), exceptionType, action, p);
                    Gateway.SessionManager.Server.HandleException(ex);
                }
            }
            else
            {
                
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TraceCategory, MyType,
                                        "The outgoing connection was closed manually by the checkup thread.  Not notifying queued packets of send failure from '{0}' to {1}'.",
                                        DomainPair.LocalDomain, DomainPair.RemoteDomain);
                }
            }
        }


        #region Other Methods
        /// <summary>
        /// Records the failure on the async result and completes it, so EndConnect later rethrows
        /// ex into ConnectCallback.
        /// </summary>
        protected void HandleAsynchronousException(S2SConnectAsyncResult s2sAr, Exception ex)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceWarning(TraceCategory, MyType,
                                        "The following exception occurred during an asynchronous s2s operation to '{0}': {1}",
                                        DomainPair, ex
                                        );
            s2sAr.AsyncException = ex;
            s2sAr.SetComplete();
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Completes one queued send. A failed send is only traced: the packet is not requeued and
        /// its sender is not notified.
        /// </summary>
        private void SendQueuedPacketsCallback(IAsyncResult asyncResult)
        {
            try
            {
                Gateway.SessionManager.Server.EndSend(asyncResult);

            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    var p = asyncResult.AsyncState as Packet;
                    if (p != null)
                    {
                        WTrace.TraceError("S2S Send", MyType, "Send failed for packet of type '{0}' to domain '{1}' from domain '{2}' with XML '{3}'. Exception was: {4}", p.GetType(), p.To, p.From, p, e);
                    }
                    else
                    {
                        WTrace.TraceError("S2S Send", MyType, "Send failed for packet. Exception was: {0}", e);
                    }
                }
            }
            finally
            {
                // The flag is cleared on every outcome and the next send starts at once. This
                // chains sends until the queues are empty; when the socket is not authenticated
                // the call only asks for a connection.
                lock (SyncRoot)
                {
                    _isSendingQueuedPacket = false;
                }
                SendQueuedPacketsAsync();
            }
        }
        #endregion

    }
}
