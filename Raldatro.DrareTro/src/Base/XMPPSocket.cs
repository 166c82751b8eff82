using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Raldatro.Caching;
using Raldatro.Compression;
using Raldatro.Net.Security;
using Raldatro.Proxy.Client;
using Raldatro.Threading;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base {
    /// <summary>
    /// Represents each TCP socket for both server to server and client to server communications
    /// </summary>
    [Traceable(TraceLevel.Error, "admin", "Represents each TCP socket for both server to server and client to server communications")]
    public class XMPPSocket : IDisposable {

        public const string ERROR_CLOSE_STRING = "<error/>";
        public const string INCOMPATABLE_VERSION_STRING = "<incompatbaleVersionString/>";
        public const long SocketIDNotAssignedValue = -1L;
        public const string ZERO_BYTES_STRING = "<zeroBytesReceived/>";
        private string _adobePolicyFilename = string.Empty;
        private int _boshSessionInactivityLimit = 10;

        private static SafePerformanceCounter _bytesReadPerformanceCounter;
        private static SafePerformanceCounter _bytesReadPerSecondPerformanceCounter;
        private static SafePerformanceCounter _bytesSentPerformanceCounter;
        private static SafePerformanceCounter _bytesSentPerSecondPerformanceCounter;
        private bool _certificateCheckFailed = false;

        // for measuring compression ratios
        private static SafePerformanceCounter _compressionRatioCounter;
        private static SafePerformanceCounter _compressionRatioCounterBase;

        // for tracking exeptions
        private static SafePerformanceCounter _exceptionCounter;
        // - Keep Alives
        // how often to send keep alive packets in milliseconds
        private volatile int _keepAliveFrequency = 30 * 1000;
        private static SafePerformanceCounter _keepAlives;
        // lets see whether we're sending keep alive packets or not.
        private volatile bool _keepAlivesEnabled = false;
        private static SafePerformanceCounter _keepAlivesPerSecond;
        private static Cache _keepaliveTimer = null;
        private DateTime _lastDataSentRecieved = DateTime.Now;
        private static Type _myType = typeof(XMPPSocket);
        #region performance counters
        private static string ADOBE_POLICY_REQUEST = "<policy-file-request/>";
        private static int ADOBE_POLICY_REQUEST_LENGTH = ADOBE_POLICY_REQUEST.Length;
        private static string HTTP_BINDING_STREAM = "post";
        private static int HTTP_BINDING_STREAM_LENGTH = HTTP_BINDING_STREAM.Length;
        private static readonly byte[] KeepAliveThread_ByteStream = System.Text.Encoding.UTF8.GetBytes(" ");
        private static string XMPP_STREAM = "<stream";
        private static int XMPP_STREAM_LENGTH = XMPP_STREAM.Length;

        private CompositeNetworkStream _networkStream;
        private PacketProcessor _packetProcessor;
        private static SafePerformanceCounter _receiveBufferLengthCounter;
        private BufferPool _receiveBufferPool;
        private XMPPBuffer _secondaryBuffer;
        private SupportedSecureProtocol _secureProtocolForBeginConnect = SupportedSecureProtocol.None;
        private Socket _socket;
        private SocketCategoryEnum _socketCategory;
        private SocketDirectionEnum _socketDirection;
        private long _socketID = SocketIDNotAssignedValue;
        private SocketStreamTypeEnum _socketStreamType = SocketStreamTypeEnum.XMPP;
        private volatile XmppSocketState _state;
        private object _stateLock = null;
        private bool _stopReading = false;
        // Namespace of the client stream (jabber:client, jabber:server), or unknown if it is not an XMPPStream
        private StreamNamespaceEnum _streamNamespace = StreamNamespaceEnum.Unknown;
        // whether the stream type has been detemined yet or not
        private bool _streamTypeDetermined = true;
        private StreamTypesEnum _streamTypes = StreamTypesEnum.None;
        #endregion
        #region IAsyncCallback functions
        static XMPPSocket() {
            try {
                _bytesReadPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Received");
                _bytesReadPerSecondPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Received / Sec");
                _receiveBufferLengthCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Unprocessed Socket Receive Buffer");
                _receiveBufferLengthCounter.RawValue = 0;
                _bytesSentPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Sent");
                _bytesSentPerSecondPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Sent / Sec");
                // for keeping track of exceptions....
                _exceptionCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Exception Counter");
                // for compression ratios.....
                _compressionRatioCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Average Stream Compression Ratio [10x]");
                _compressionRatioCounterBase = PerformanceMonitors.Instance.GetPerformanceCounter("Average Stream Compression Ratio Base");
                _keepAlives = PerformanceMonitors.Instance.GetPerformanceCounter("Keep alive packets received");
                _keepAlives.RawValue = 0L;
                _keepAlivesPerSecond = PerformanceMonitors.Instance.GetPerformanceCounter("Keep alive packets received / Sec");
            } catch (Exception) {
                // suppress this until deployment is figured out
            }
        }
        #endregion

        #region constructors
        // just for private call to set internal state
        private XMPPSocket(PacketProcessor packetProc, BufferPool poolOfBuffers) {
            _packetProcessor = packetProc;
            _receiveBufferPool = poolOfBuffers;
            _stateLock = new object();
        }

        /// <summary>
        /// Used to make new connections.  
        /// </summary>
        /// <param name="packetProc">PacketProcessor doing the asynchronous work</param>
        /// <param name="uniqueSocketID">unique socket ID in the packet processing set</param>
        /// <param name="category">The category of this socket for purposes of logging</param>
        /// <param name="direction">The direction of this socket</param>
        public XMPPSocket(PacketProcessor packetProc, long uniqueSocketID, SocketCategoryEnum category, SocketDirectionEnum direction)
            : this(packetProc, packetProc.SocketManager.BufferPool) {
            _socketID = uniqueSocketID;
            _secondaryBuffer = new XMPPBuffer();
            _socketCategory = category;
            _socketDirection = direction;
            _socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // disable nagle's algorithm by default
            _socket.NoDelay = true;
        }

        /// <summary>
        /// Used to make new connections with a set socket stream type.  
        /// </summary>
        /// <param name="packetProc">PacketProcessor doing the asynchronous work</param>
        /// <param name="uniqueSocketID">unique socket ID in the packet processing set</param>
        /// <param name="category">The category of this socket for purposes of logging</param>
        /// <param name="direction">The direction of this socket</param>
        /// <param name="socketStreamType">The type of stream this object will be dealing with</param>
        public XMPPSocket(PacketProcessor packetProc, long uniqueSocketID, SocketCategoryEnum category, SocketDirectionEnum direction, SocketStreamTypeEnum socketStreamType)
            : this(packetProc, packetProc.SocketManager.BufferPool) {
            _socketID = uniqueSocketID;
            _socketStreamType = socketStreamType;
            if (_socketStreamType == SocketStreamTypeEnum.RawBytes) {
                _secondaryBuffer = new XMPPBuffer(XMPPBufferType.RawBytes);
            } else {
                _secondaryBuffer = new XMPPBuffer(XMPPBufferType.UTF8String);
            }
            _socketCategory = category;
            _socketDirection = direction;
            _socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // disable nagle's algorithm by default
            _socket.NoDelay = true;
        }

        /// <summary>
        /// User to wrap accepted sockets in an xmpp wrapper.  NOTE: the constructor that calls this one will immediately begin asynchronously reading from the socket passed to it.
        /// </summary>
        /// <param name="packetProc">The packet processor being used.</param>
        /// <param name="uniqueSocketID">unique socket ID in the packet processing set</param>
        /// <param name="connectedSocket">The socket returned from accept.</param>
        /// <param name="minBufferSize">The minimum byte buffer for receives.</param>
        /// <param name="maxBufferSize">the maximum byte buffer for receives.</param>
        /// <param name="category">The category of this socket for purposes of logging</param>
        /// <param name="direction">The direction of this socket</param>
        /// <param name="socketStreamType">The type of stream this object will be dealing with</param>
        /// <param name="poolOfBuffers">The pool or buffers to use for receive buffers.</param>
        public
        XMPPSocket(
            PacketProcessor packetProc,
            long uniqueSocketID,
            Socket connectedSocket,
            int minBufferSize,
            int maxBufferSize,
            SocketCategoryEnum category,
            SocketDirectionEnum direction,
            SocketStreamTypeEnum socketStreamType,
            BufferPool poolOfBuffers
        )
            : this(packetProc, poolOfBuffers) {
            _socketID = uniqueSocketID;
            _socketStreamType = socketStreamType;
            if (_socketStreamType == SocketStreamTypeEnum.RawBytes) {
                _secondaryBuffer = new XMPPBuffer(minBufferSize, maxBufferSize, XMPPBufferType.RawBytes);
            } else {
                _secondaryBuffer = new XMPPBuffer(minBufferSize, maxBufferSize, XMPPBufferType.UTF8String);
            }
            _socketCategory = category;
            _socketDirection = direction;
            _socket = connectedSocket;
            _socket.NoDelay = true;
            _state = XmppSocketState.Active;
        }
        #endregion
        #region methods
        public IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, SupportedSecureProtocol securityProtocol, AsyncCallback cb, Object state) {
            return BeginConnect(remoteEndPoint, new IPEndPoint(IPAddress.Any, 0), securityProtocol, cb, state);
        }

        // does and initializes the states necessary prior to a network begin connect
        // implementers should call this method first in the BeginConnect overrides
        public virtual IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, IPEndPoint localEndPoint, SupportedSecureProtocol securityProtocol, AsyncCallback cb, Object state) {
            _secureProtocolForBeginConnect = securityProtocol;
            try {
                _socket.Bind(localEndPoint);
                if (_socket is ProxySocket)
                    return ((ProxySocket)_socket).BeginConnect(remoteEndPoint, cb, state);
                else
                    return _socket.BeginConnect(remoteEndPoint, cb, state);
            } catch (Exception e) {
                lock (_stateLock) {
                    _state = XmppSocketState.Inactive;
                }
                throw new XMPPSocketException(_socketID, "Exception occurred while making a connection.", e);
            }
        }
        /// <summary>
        /// Method called to enact another async read cycle.
        /// </summary>
        /// <param name="calledFromIOCPThread"></param>
        /// <param name="buffer">If null, obtains one from the buffer pool</param>
        /// <returns></returns>
        public bool BeginReadingAgain(bool calledFromIOCPThread, byte[] buffer) {
            try {
                /* the socket's disposed field always returns true since the disposed field is only managed if base.dispose has been called on the object that owns that field */
                if (!DisposedOrDisposing) {
                    bool bufferFromPool = false;
                    if (buffer == null) {
                        bufferFromPool = true;
                        buffer = _receiveBufferPool.CheckOut();
                    }
                    try {
                        NetworkStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(this.BeginReceiveSocketCallback), buffer);
                    } catch {
                        if (bufferFromPool) {
                            _receiveBufferPool.CheckIn(buffer);
                        }
                        throw;
                    }
                } else {
                    RaiseCloseStreamIfSocketClosedByOtherEndpoint(ZERO_BYTES_STRING, calledFromIOCPThread);
                    return false;
                }
            } catch (System.IO.IOException e) {
                RaiseCloseStreamIfNecessary(e, calledFromIOCPThread);
                return false;
            } catch (SocketException e) {
                RaiseCloseStreamIfNecessary(e, calledFromIOCPThread);
                return false;
            } catch (System.ObjectDisposedException) {
                // just catch this and return.  No worry if we couldn't read behinning again cause the endpoint 
                // has been closed already.
                return false;
            } catch (NullReferenceException) {
                // just catch this and return.  No worry if we couldn't read behinning again cause the endpoint 
                // has been closed already.
                return false;
            } catch (Exception e) {
                _exceptionCounter.Increment();
                _packetProcessor.OnAsynchronousException(e, SocketID);
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ERROR_CLOSE_STRING, calledFromIOCPThread);
                return false;
            }
            return true;
        }

        // AsyncCallback delegate... called from ReceiveCallback when new data is found
        // to be available
        private void BeginReceiveSocketCallback(IAsyncResult ar) {
            try {
                ProcessCallback(ar);
            } catch (ThreadAbortException) {
                Dispose();
            } catch (ObjectDisposedException) {
                Dispose();
            } catch (Exception e) {
                _exceptionCounter.Increment();
                _packetProcessor.OnAsynchronousException(e, SocketID);
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ERROR_CLOSE_STRING, true);
            }
        }

        /// <summary>
        /// Begins an asyncronous send.  NOTE: the caller is responsible for ending the IAsyncResult through calling EndSend.
        /// </summary>
        /// <param name="data">The data to be sent.</param>
        /// <param name="callback">The state to pass through with the the IAsyncResult.</param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginSend(byte[] data, AsyncCallback callback, Object state) {
            try {
                IAsyncResult ret = BeginStreamSend(data, callback, state);
                IncrementSendCounters(data.Length);
                _lastDataSentRecieved = DateTime.Now; //reset keep alive counter ONLY if sending data.
                if (Compressed && WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType,
                        "SocketID {0} outgoing: Compressed {1} bytes to {2}",
                        SocketID, data.Length, _networkStream.CompressedStream.LastCompressedWriteCount
                    );
                return ret;
            } catch (SocketException e) {
                // check for the connection closed by other endpoint exception
                if (e.ErrorCode == (int)SocketError.ConnectionReset) {
                    return null;
                } else {
                    throw;
                }
            } catch (System.ObjectDisposedException) {
                // this should only happen on a dispose.  Tell the client it is ok
                return null;
            }
        }
        protected virtual IAsyncResult BeginStreamSend(byte[] data, AsyncCallback callback, Object state) {
            return NetworkStream.BeginWrite(data, 0, data.Length, callback, state);
        }

        // private method to buffer the new data coming into the socket for parsing
        private void BufferLatestDataForParsing(IAsyncResult ar, int ByteCount) {
            byte[] buffer = (byte[])ar.AsyncState;
            _secondaryBuffer.Append(buffer, 0, ByteCount);
            _receiveBufferLengthCounter.RawValue = _secondaryBuffer.Length;
            if (WTrace.TraceEnabled && (_socket != null))
                WTrace.TraceVerbose(SocketCategory, _myType, "New data appended to XMPPBuffer from socket {0}, endpoint {1}, security {2}",
                                SocketID, _socket.RemoteEndPoint, _networkStream.SecureProtocol);
            if (Compressed) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "Socket {0}: decompressed {1} bytes to {2}", 
                                    SocketID, ByteCount, _networkStream.CompressedStream.LastCompressedReadCount);
                // only record for secure compressed connections
                _compressionRatioCounter.IncrementBy(Convert.ToInt64(_networkStream.CompressedStream.LastDecompressionRatio));
                _compressionRatioCounterBase.Increment();
            }
        }

        /// <summary>
        /// Changes the compression type of the stream.
        /// </summary>
        /// <param name="newCompressor">An instance of ISymmetricCompressor representing the new compressor.</param>
        public void ChangeCompression(ISymmetricBinaryCompressor newCompressor) {
            NetworkStream.ChangeCompression(newCompressor);
        }
        public void Close() {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Socket", _myType, "Closing Socket {0} through the close method.", this.SocketID);
            Dispose();
        }

        // closes the stream.  just calls closed delegate
        protected virtual void CloseSessionStream(string CloseType) {
            _packetProcessor.OnXMLStreamClose(CloseType, _socketID);
        }
        public void Connect(IPEndPoint remoteEndPoint, SupportedSecureProtocol securityProtocol, String targetHost) {
            Connect(remoteEndPoint, new IPEndPoint(IPAddress.Any, 0), securityProtocol, targetHost);
        }

        // does socket.connect and any initialization.  Implementers should call base.Connect when overriding
        public virtual void Connect(IPEndPoint remoteEndPoint, IPEndPoint localEndPoint, SupportedSecureProtocol securityProtocol, String targetHost) {
            try {
                _socket.Bind(localEndPoint);
                if (_socket is ProxySocket)
                    ((ProxySocket)_socket).Connect(remoteEndPoint);
                else
                    _socket.Connect(remoteEndPoint);
                InitAfterConnect(securityProtocol, targetHost);
                lock (_stateLock) {
                    _state = XmppSocketState.Active;
                }
            } catch (Exception e) {
                lock (_stateLock) {
                    _state = XmppSocketState.Inactive;
                }
                throw new XMPPSocketException(_socketID, "Exception occurred while making a connection.", e);
            }
        }
        private void CoverantThreadpoolCallback(IAsyncResult ar) {
            try {
                ParseLatestBufferData();
                if (!_stopReading) {
                    BeginReadingAgain(false, null);
                }
            } catch (ThreadAbortException) {
                Dispose();
            } catch (Exception e) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "Error reading data from socket {0}. Reading aborted: {1}", SocketID, e);
                /*hopefully, it just died during a write.... make a note of it and move on until it generates another exception */
            }
        }
        private void DisableKeepAlives() {
            _keepAlivesEnabled = false;
        }
        public void Dispose() {
            //Ensures this method is only called once
            //This could be called an extra time if the timer causes it to happen while
            //Dispose is still in progress
            //.: Disposed may not get set immediately
            if (!DisposedOrDisposing) {
                lock (_stateLock) {
                    if (DisposedOrDisposing) {
                        return;
                    }
                    _state = XmppSocketState.Disposing;
                }
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                try {
                    try {
                        if (_state != XmppSocketState.Disposed) {
                            if (WTrace.TraceEnabled)
                                WTrace.TraceVerbose(SocketCategory, _myType, "Disposing Socket {0}", SocketID);
                            if ((_packetProcessor != null) && (SocketID != SocketIDNotAssignedValue)) {
                                _packetProcessor.SocketManager.RemoveXMPPSocket(SocketID);
                            }
                            DisableKeepAlives();
                            try {
                                if (NetworkStream != null)
                                    NetworkStream.Close();
                                else if (_socket != null)
                                    _socket.Close();
                            } catch (Exception e) {
                                if (WTrace.TraceEnabled)
                                    WTrace.TraceVerbose(SocketCategory, _myType, "Non fatal error disposing socket {0}: {1}", SocketID, e);
                            }
                        }
                    } catch (Exception e) {
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose(SocketCategory, _myType, "Non fatal error disposing socket {0}: {1}", SocketID, e);
                    }
                } finally {
                    lock (_stateLock) {
                        _state = XmppSocketState.Disposed;
                    }
                }
            }
        }
        private void EnableKeepAlives() {
            try {
                KeepAliveTimer.Remove<XMPPSocket>(_socketID.ToString());
            } catch { }
            KeepAliveTimer.Add(
                    _socketID.ToString(),
                    this,
                    DateTime.Now.AddMilliseconds(_keepAliveFrequency),
                    Cache.NoSlidingExpiration,
                    new CacheItemRemovedCallback<XMPPSocket>(Keepalive_Tick)
                );
        }
        public virtual void EndConnect(System.IAsyncResult ar, String targetHost) {
            if (_socket is ProxySocket)
                ((ProxySocket)_socket).EndConnect(ar);
            else
                _socket.EndConnect(ar);
            InitAfterConnect(this._secureProtocolForBeginConnect, targetHost);
            lock (_stateLock) {
                _state = XmppSocketState.Active;
            }
        }

        // need a way to end the ReceiveCallback overlapped operation,.. 
        //empty call to handle the exceptions that are thrown
        [System.Diagnostics.DebuggerHidden()]
        private void EndReceiveOnDispose(IAsyncResult ar) {
            try {
                _socket.EndReceive(ar);
            } catch (Exception) { }
        }

        /// <summary>
        /// Ends an asynchronous send.
        /// </summary>
        /// <param name="ar">The IAsynResult representing the asyncnchronous send to be ended.</param>
        public void EndSend(IAsyncResult ar) {
            if (!DisposedOrDisposing) {
                try {
                    EndStreamSend(ar);
                } catch (System.IO.IOException) {
                    /* close the socket..... left as an exercise for the reader... I'm pretty sure it is already closed and cant do anything about */
                } catch (SocketException e) {
                    // local check just in case this error code was thrown
                    if (e.ErrorCode != (int)SocketError.ConnectionReset) {
                        throw;
                    }
                } catch (System.ObjectDisposedException) {
                    /* socket was closed, we dont want to send any more data over so just basically ignore this error. return */
                }
            }
        }

        protected virtual void EndStreamSend(System.IAsyncResult ar) {
            NetworkStream.EndWrite(ar);
        }

        ~XMPPSocket() {
            Dispose(false);
        }

        // overridable to add logic for other types of network streams.  if the overrider does
        // not wish to support them, just have this method throw a not supported exception and 
        // the knock out the NetworkStream property.....
        protected virtual CompositeNetworkStream GetNetworkStream() {
            return _networkStream;
        }
        private void IncrementSendCounters(int length) {
            _bytesSentPerformanceCounter.IncrementBy(length - 1);
            _bytesSentPerSecondPerformanceCounter.IncrementBy(length - 1);
            if (Compressed) {
                _compressionRatioCounter.IncrementBy(Convert.ToInt64(NetworkStream.CompressedStream.LastCompressionRatio));
                _compressionRatioCounterBase.Increment();
                _bytesSentPerformanceCounter.IncrementBy(NetworkStream.CompressedStream.LastCompressedWriteCount);
                _bytesSentPerSecondPerformanceCounter.IncrementBy(NetworkStream.CompressedStream.LastCompressedWriteCount);
            }
        }
        // add any extra initialization needs to be done here
        internal void InitAfterAccept(SupportedSecureProtocol securityProtocol, System.Security.Cryptography.X509Certificates.X509Certificate2 serverCertificate) {
            if (_socket != null && _socket.Connected && !DisposedOrDisposing) {
                if (_socketDirection == SocketDirectionEnum.BiDirectional || _socketDirection == SocketDirectionEnum.Inbound) {
                    _networkStream =
                        new CompositeNetworkStream(
                            _socket,
                            new GetBufferDelegate(this._packetProcessor.SocketManager.BufferPool.CheckOut),
                            new ReturnBufferDelegate(this._packetProcessor.SocketManager.BufferPool.CheckIn),
                            new GetBufferDelegate(this._receiveBufferPool.CheckOut),
                            new ReturnBufferDelegate(this._receiveBufferPool.CheckIn)
                        );
                    if (securityProtocol != SupportedSecureProtocol.None && serverCertificate != null) {
                        try {
                            _networkStream.ChangeSecurityAsServer(securityProtocol, serverCertificate);
                        } catch (IOException) {
                            _certificateCheckFailed = true;
                            securityProtocol = SupportedSecureProtocol.None;
                            serverCertificate = null;
                        }
                    } else {
                        _certificateCheckFailed = false;
                    }
                    byte[] buffer = _receiveBufferPool.CheckOut();
                    NetworkStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(this.BeginReceiveSocketCallback), buffer);
                }
            }
        }

        // initialization and configuration of a new socket created from a connect call.
        private void InitAfterConnect(SupportedSecureProtocol securityProtocol, string targetHost) {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(SocketCategory, _myType, "Initializing after connection on Socket ID {0}", SocketID);
            _networkStream =
              new CompositeNetworkStream(_socket,
                                            new GetBufferDelegate(_packetProcessor.SocketManager.BufferPool.CheckOut),
                                            new ReturnBufferDelegate(_packetProcessor.SocketManager.BufferPool.CheckIn),
                                            new GetBufferDelegate(_receiveBufferPool.CheckOut),
                                            new ReturnBufferDelegate(_receiveBufferPool.CheckIn)
                                        );
            if (securityProtocol != SupportedSecureProtocol.None)
                NetworkStream.ChangeSecurityAsClient(securityProtocol, targetHost);
            byte[] buffer = _receiveBufferPool.CheckOut();
            NetworkStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(this.BeginReceiveSocketCallback), buffer);
        }
        // determines if the socket is active or not
        protected virtual bool IsActive() {
            return (_state == XmppSocketState.Active);
        }

        // determines whether a packet found is simply a keep alive or not
        private bool IsAKeepAlive(String s) {
            if (s.Length != 1) {
                return false;
            } else if (!XMLNodeUtilities.IsAllXMLWhitespace(s) && !s.Equals(".", StringComparison.Ordinal)) {
                return false;
            }
            return true;
        }

        // determines if the socket stream is compressed or not
        protected virtual bool IsCompressed() {
            return NetworkStream.Compressed;
        }

        // will fire of every X seconds and check if a keep alive needs to be sent.  If so,
        // it will send one otherwise it will do nothing.
        private static void Keepalive_Tick(string key, XMPPSocket value, CacheItemRemovedReason removeReason) {
            try {
                if (removeReason == CacheItemRemovedReason.Expired
                    && value._keepAlivesEnabled
                    && !value.DisposedOrDisposing) {
                    //Take into account the KA frequency that has passed
                    if (value._lastDataSentRecieved.AddMilliseconds(value._keepAliveFrequency) <= DateTime.Now) {
                        value.Send(KeepAliveThread_ByteStream);
                    }
                    //Always re-add the item, regardless if the KA needed to be sent or not.  This way
                    //as long as we are enabled, the IP will register as active on the server and not timeout.
                    //Usefull for human user passive clients that are not sending any data.
                    KeepAliveTimer.Add(
                        value._socketID.ToString(),
                        value,
                        DateTime.Now.AddMilliseconds(value._keepAliveFrequency),
                        Cache.NoSlidingExpiration,
                        new CacheItemRemovedCallback<XMPPSocket>(Keepalive_Tick)
                    );
                }
            } catch (System.IO.IOException) {
                // just catch for now...
            }
        }
        public static long NullSafeSocketID(XMPPSocket sckt) {
            if (sckt == null) {
                return XMPPSocket.SocketIDNotAssignedValue;
            } else {
                return sckt.SocketID;
            }
        }

        // parses the latest data
        private void ParseLatestBufferData() {
            if (!_streamTypeDetermined) {
                StreamTypesEnum tempStreamTypes = StreamTypesEnum.None;
                if (ValidateInitialBuffer(_secondaryBuffer, out tempStreamTypes, true)) {
                    _streamTypes = tempStreamTypes;
                    _streamTypeDetermined = true;
                }
            }
            if (_streamTypeDetermined == true && _streamTypes == StreamTypesEnum.None) {
                switch (_socketStreamType) {
                    case SocketStreamTypeEnum.Jabber:
                    case SocketStreamTypeEnum.XMPP:
                        _packetProcessor.StreamReceiver.ParseData(_secondaryBuffer, _socketID);
                        break;
                    case SocketStreamTypeEnum.RawBytes:
                        _packetProcessor.ByteStreamReceiver.ParseData(_secondaryBuffer, _socketID);
                        break;
                };
            } else if (_streamTypeDetermined == true && _streamTypes != StreamTypesEnum.None) {
                if (_streamTypes == StreamTypesEnum.XMPP
                    || _streamTypes == StreamTypesEnum.Jabber) {
                    _packetProcessor.StreamReceiver.ParseData(_secondaryBuffer, _socketID);
                } else if (_streamTypes == StreamTypesEnum.HTTPBinding) {
                    _packetProcessor.BoshReceiver.ParseData(_secondaryBuffer, _socketID);
                } else if (_streamTypes == StreamTypesEnum.AdobePolicy) {
                    _packetProcessor.AdobePolicyReceiver.ParseData(_secondaryBuffer, _socketID, _adobePolicyFilename);
                } else if (_streamTypes == StreamTypesEnum.RawBytes) {
                    _packetProcessor.ByteStreamReceiver.ParseData(_secondaryBuffer, _socketID);
                }
            }
        }

        // generic
        private void ProcessCallback(IAsyncResult ar) {
            bool placeBufferBackInPool = true;
            try {
                if (DisposedOrDisposing) {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceVerbose(SocketCategory, _myType, "Socket {0} has been disposed.  Begin Receive procedure aborted.", SocketID);
                    EndReceiveOnDispose(ar);
                } else {
                    // now we can handle the data being read in

                    bool continueProcessing = false;
                    int dataRead = ReadSocketData(ar, out continueProcessing);
                    if (continueProcessing) {
                        BufferLatestDataForParsing(ar, dataRead);
                        bool pingProcessed = false; //special case for quick optimization of pings.
                        if (this._socketStreamType == SocketStreamTypeEnum.Jabber || this._socketStreamType == SocketStreamTypeEnum.None) {
                            if (dataRead == 1 && IsAKeepAlive(this._secondaryBuffer.ToString())) {
                                this._secondaryBuffer.Clear(); // we need to clear the buffer to get rid of keep alives
                                pingProcessed = true;
                                _keepAlives.Increment();
                                _keepAlivesPerSecond.Increment();
                            }
                        }
                        if (pingProcessed) {
                            //BeginReadingAgain does not need the data because it ignores the data and begins receiving again,
                            //putting this data back into the pool.(same thing we will do below if no longer reading in thread pool.)
                            if (BeginReadingAgain(true, ar.AsyncState as byte[])) {
                                placeBufferBackInPool = false;
                            } else {
                                placeBufferBackInPool = true;
                            }
                        } else {
                            RaldatroThreadPoolWorkItem workItem = new RaldatroThreadPoolWorkItem(ar, new AsyncCallback(CoverantThreadpoolCallback));
                            _packetProcessor.ProcessorPool.EnqueueWorkItem(workItem);
                        }
                    }
                }
                 /* so we get the following exception at various times dependent on network traffic and response times from the dependent systems [webservices]  1491 - Dynamic operation exception occurred. - perhaps a blocking call issue to webservices -  if this goes unnoticed and comes out unhandled, the packet processor will continue to read from the currently processing data out of the state buffer it is using to process and will probably start a new thread.  It also does not appear to call the abort read cycle if you catch the exception here on, so i just gave it a generic catch down at the endblock to cover the outside possiblities  */
            } catch (ThreadAbortException) {
                Dispose();
            } catch (Exception e) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "Error reading data from socket {0}. Reading aborted: {1}", SocketID, e);
                /*.. could do a Dispose() here, but we don't really know exactly what happen ... maybe it just heartbeated wrong..  who knows */
            }
            finally {
                if (placeBufferBackInPool) {
                    byte[] buffer = ar.AsyncState as byte[];
                    if (buffer != null && _receiveBufferPool != null)
                        _receiveBufferPool.CheckIn(buffer);
                }
            }
        }

        // rasies close streams for each type of exception that can ocurr.  this way we can 
        //keep the IOException from the same items to a minimum.
        private void RaiseCloseStreamIfNecessary(System.IO.IOException ex, bool currentlyOnIOCPThread) {
            if (currentlyOnIOCPThread) {
                RaldatroThreadPoolWorkItem workItem = new RaldatroThreadPoolWorkItem(new ExceptionAsyncResult(ex), new AsyncCallback(RaiseCloseStreamIfNecessaryCallback));
                _packetProcessor.ProcessorPool.EnqueueWorkItem(workItem);
            } else if (ex.InnerException != null && ex.InnerException is SocketException) {
                SocketException socketException = (SocketException)ex.InnerException;
                RaiseCloseStreamIfNecessary(socketException, false);
            } else if (ex.InnerException != null && ex.InnerException is ObjectDisposedException) {
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ZERO_BYTES_STRING, false);
            }
        }
        private void RaiseCloseStreamIfNecessary(System.Net.Sockets.SocketException ex, bool currentlyOnIOCPThread) {
            if (currentlyOnIOCPThread) {
                RaldatroThreadPoolWorkItem workItem = new RaldatroThreadPoolWorkItem(new ExceptionAsyncResult(ex), new AsyncCallback(RaiseCloseStreamIfNecessaryCallback));
                _packetProcessor.ProcessorPool.EnqueueWorkItem(workItem);
            } else if (ex.ErrorCode == (int)SocketError.ConnectionReset) {
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ZERO_BYTES_STRING, false);
            } else {
                _exceptionCounter.Increment();
                _packetProcessor.OnAsynchronousException(ex, SocketID);
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ERROR_CLOSE_STRING, false);
            }
        }
        private void RaiseCloseStreamIfNecessaryCallback(IAsyncResult ar) {
            Exception exception = ((ExceptionAsyncResult)ar).MyAsyncState;
            if (exception is System.Net.Sockets.SocketException) {
                RaiseCloseStreamIfNecessary((System.Net.Sockets.SocketException)exception, false);
            } else if (exception is System.IO.IOException) {
                RaiseCloseStreamIfNecessary((System.IO.IOException)exception, false);
            } else {
                if (WTrace.TraceEnabled)
                    WTrace.TraceError(SocketCategory, _myType, "Error raising Clost Stream on socket {0} due to Exception: {1}", SocketID, exception);
            }
        }
        private void RaiseCloseStreamIfSocketClosedByOtherEndpoint(String CloseType, bool currentlyOnIOCPThread) {
            if (currentlyOnIOCPThread) {
                RaldatroThreadPoolWorkItem workItem = new RaldatroThreadPoolWorkItem(new ObjectAsyncResult(CloseType), new AsyncCallback(RaiseCloseStreamIfSocketClosedByOtherEndpointCallback));
                _packetProcessor.ProcessorPool.EnqueueWorkItem(workItem);
            } else if (!DisposedOrDisposing) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "Socket {0} was closed by other side with a type of: {1}", SocketID, CloseType);
                CloseSessionStream(CloseType);
            } else {
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "Socket {0} was closed by us. Exiting Async Receive Algorithm", SocketID);
            }
        }
        private void RaiseCloseStreamIfSocketClosedByOtherEndpointCallback(IAsyncResult ar) {
            String closeType = ((ObjectAsyncResult)ar).MyAsyncState as String;
            RaiseCloseStreamIfSocketClosedByOtherEndpoint(closeType, false);
        }

        // Reads data from the stream and returns the number of bytes read
        private Int32 ReadSocketData(IAsyncResult ar, out bool continueProcessing) {
            int dataRead = 0;
            try {
                dataRead = _networkStream.EndRead(ar);
                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(SocketCategory, _myType, "{0} bytes read from socket {1}", dataRead, SocketID);
                continueProcessing = true;
            } catch (System.IO.IOException e) {
                continueProcessing = false;
                RaiseCloseStreamIfNecessary(e, true);
            } catch (System.Net.Sockets.SocketException e) {
                continueProcessing = false;
                RaiseCloseStreamIfNecessary(e, true);
            } catch (System.ObjectDisposedException) {
                continueProcessing = false;
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ZERO_BYTES_STRING, true);
            } catch (Exception e) {
                continueProcessing = false;
                _exceptionCounter.Increment();
                _packetProcessor.OnAsynchronousException(e, SocketID);
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(ERROR_CLOSE_STRING, true);
            }
            _bytesReadPerformanceCounter.IncrementBy(dataRead);
            _bytesReadPerSecondPerformanceCounter.IncrementBy(dataRead);
            if (dataRead <= 0) {
                continueProcessing = false;
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning(SocketCategory, _myType, "Socket {0} was closed and no data received", SocketID);
                // shouldnt try a read here but do it downstream.....
                RaiseCloseStreamIfSocketClosedByOtherEndpoint(INCOMPATABLE_VERSION_STRING, true);
            }
            // reset this just in case something blew up
            _lastDataSentRecieved = DateTime.Now;
            return dataRead;
        }

        // work horse receiver for everything not on the IOCP thread
        protected virtual void Receive(XMPPBuffer buffer) {
            _packetProcessor.StreamReceiver.ParseData(buffer, _socketID);
        }
        public void Send(String dataToSend) {
            Send(System.Text.Encoding.UTF8.GetBytes(dataToSend));
        }
        public void Send(byte[] dataToSend) {
            Send(dataToSend, dataToSend.Length);
        }
        public void Send(byte[] dataToSend, int length) {
            StreamSend(dataToSend, length);
            _lastDataSentRecieved = DateTime.Now;
            IncrementSendCounters(length);
        }

        // stops the reading of the socket
        public void StopReading() {
            _stopReading = true;
        }

        // sends data to the stream
        protected virtual void StreamSend(byte[] dataToSend, int length) {
            NetworkStream.Write(dataToSend, 0, length);
        }

        // validates the initial buffer
        protected bool ValidateInitialBuffer(XMPPBuffer buffer, out StreamTypesEnum foundStreamType, bool attemptFix) {
            String stringToValidate = buffer.ToString().ToLower();
            int index = -1;
            // See if this is an XMPP Stream
            try { // try to the the more rebust method first.
                index = stringToValidate.IndexOf("<stream:stream");
                if (index == 0) {
                    foundStreamType = StreamTypesEnum.XMPP;
                    return true;
                }
                if (_certificateCheckFailed == true) {
                    if (index == -1 && stringToValidate.StartsWith("am:")) {
                        foundStreamType = StreamTypesEnum.XMPP;
                        if (attemptFix)
                            buffer.StringBuilder.Insert(0, "<stre");
                        return true;
                    }
                    if (index != -1) {
                        foundStreamType = StreamTypesEnum.XMPP;
                        if (attemptFix)
                            buffer.StringBuilder.Remove(0, index);
                        return true;
                    }
                } else {
                    if (index != -1) {
                        foundStreamType = StreamTypesEnum.XMPP;
                        if (attemptFix)
                            buffer.StringBuilder.Remove(0, index);
                        return true;
                    }
                }
            } catch (Exception e) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Error while validating XMPP stream " + e.ToString(), GetType());
            }
            // See if this is an HTTP Binding Stream Opening
            try {
                if (stringToValidate.IndexOf("post") == 0) {
                    foundStreamType = StreamTypesEnum.HTTPBinding;
                    return true;
                }
                if (_certificateCheckFailed == true) {
                    if (stringToValidate.StartsWith("/") || stringToValidate.IndexOf("http") >= 0) {
                        foundStreamType = StreamTypesEnum.HTTPBinding;
                        if (attemptFix)
                            buffer.StringBuilder.Insert(0, "post ");
                        return true;
                    }
                }
            } catch (Exception e) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Error while validating HTTP stream " + e.ToString(), GetType());
            }
            // See if this is an Adobe Flash Policy Request
            try {
                index = stringToValidate.IndexOf("<policy");
                if (index == 0) {
                    foundStreamType = StreamTypesEnum.AdobePolicy;
                    return true;
                }
                if (index == -1 && _certificateCheckFailed == true && stringToValidate.StartsWith("cy")) {
                    foundStreamType = StreamTypesEnum.AdobePolicy;
                    if (attemptFix)
                        buffer.StringBuilder.Insert(0, "<poli");
                    return true;
                }
            } catch (Exception e) {
                if (WTrace.TraceEnabled)
                    WTrace.TraceWarning("Error while validating Adobe Policy Request" + e.ToString(), GetType());
            }
            foundStreamType = StreamTypesEnum.None;
            return false;
        }
        #endregion

        #region properties
        public bool Active {
            get {
                return this.IsActive();
            }
        }
        public string AdobePolicyFilename {
            get { return _adobePolicyFilename; }
            set { _adobePolicyFilename = value; }
        }
        public int BoshSessionInactivityLimit {
            get { return _boshSessionInactivityLimit; }
            set { _boshSessionInactivityLimit = value; }
        }
        /// <summary>
        /// The category of this socket
        /// </summary>
        public SocketCategoryEnum Category {
            get {
                return _socketCategory;
            }
        }
        public Socket Client {
            get {
                return this._socket;
            }
        }

        // determines if the underlying network stream is compressed
        public bool Compressed {
            get {
                return IsCompressed();
            }
        }

        // indicates whether we are being disposed off, or have been disposed already
        protected bool DisposedOrDisposing {
            get {
                return (_state == XmppSocketState.Disposed || _state == XmppSocketState.Disposing);
            }
        }
        /// <summary>
        /// Gets or sets the how often, in milliseconds, a keep alive packet will be sent across a connection
        /// </summary>
        public int KeepAliveFrequency {
            get { return _keepAliveFrequency; }
            set {
                if (value < 0) {
                    throw new ArgumentException("Value must be Greater than 0");
                }
                _keepAliveFrequency = value;
            }
        }

        /// <summary>
        /// Determins whether or not keep alive packets should be sent across a connection, preventing idle TCP circuit exeptions on client to server sockets
        /// </summary>
        public bool KeepAlives {
            get {
                return this._keepAlivesEnabled;
            }
            set {
                if (this._keepAlivesEnabled != value) {
                    this._keepAlivesEnabled = value;
                    if (this._keepAlivesEnabled) {
                        this.EnableKeepAlives();
                    } else {
                        this.DisableKeepAlives();
                    }
                }
            }
        }

        internal static Cache KeepAliveTimer {
            get {
                if (_keepaliveTimer == null) {
                    _keepaliveTimer = new Cache();
                }
                return _keepaliveTimer;
            }
        }
        public Raldatro.Net.Security.CompositeNetworkStream NetworkStream {
            get {
                return GetNetworkStream();
            }
        }
        public IPEndPoint ProxyEndpoint {
            get {
                if (_socket is ProxySocket)
                    return ((ProxySocket)_socket).ProxyEndPoint;
                else
                    return null;
            }
            set {
                if (!(_socket is ProxySocket))
                    throw new NotAProxySocketException();
                ((ProxySocket)_socket).ProxyEndPoint = value;
            }
        }
        public string ProxyPassword {
            get {
                if (_socket is ProxySocket)
                    return ((ProxySocket)_socket).ProxyPass;
                else
                    return string.Empty;
            }
            set {
                if (!(_socket is ProxySocket))
                    throw new NotAProxySocketException();
                ((ProxySocket)_socket).ProxyPass = value;
            }
        }
        public ProxyTypes ProxyType {
            get {
                if (_socket is ProxySocket)
                    return ((ProxySocket)_socket).ProxyType;
                else
                    return ProxyTypes.None;
            }
            set {
                if (!(_socket is ProxySocket))
                    throw new NotAProxySocketException();
                ((ProxySocket)_socket).ProxyType = value;
            }
        }
        public string ProxyUserName {
            get {
                if (_socket is ProxySocket)
                    return ((ProxySocket)_socket).ProxyUser;
                else
                    return string.Empty;
            }
            set {
                if (!(_socket is ProxySocket))
                    throw new NotAProxySocketException();
                ((ProxySocket)_socket).ProxyUser = value;
            }
        }
        /// <summary>
        /// The Socket category specified as a string
        /// </summary>
        public string SocketCategory {
            get {
                return _socketCategory.ToString();
            }
        }
        public string SocketDirectionAsString {
            get {
                return _socketDirection.ToString();
            }
        }

        // used externally to assign a socket ID. Every overrider should have a get AND a set because
        // this property is not virtual.  However, Overriders can and should blow the socket up 
        // if the setter is called more than once
        /// <summary>
        /// The unique socket ID of this socket
        /// </summary>
        public long SocketID {
            get {
                return _socketID;
            }
            set {
                if (_socketID != SocketIDNotAssignedValue) {
                    throw new SocketIDCannotBeReassignedException(_socketID);
                }
                _socketID = value;
            }
        }
        /// <summary>
        /// The Type of stream on this socket (XMPP, Raw Bytes, etc.)  If set, the packet processor will not attempt to autodetcet the stream, but instead expect the stream type to be as this indicates.
        /// </summary>
        public SocketStreamTypeEnum SocketStreamType {
            get {
                return this._socketStreamType;
            }
            set {
                this._socketStreamType = value;
            }
        }
        public XmppSocketState State { get { return _state; } }
        #region STREAM INFO

        /// <summary>
        /// Tracks the new namespace of the session (jabber:client, jabber:server) or
        /// unknown if it is not an XMPP Stream
        /// </summary>
        public StreamNamespaceEnum StreamNamespace {
            get {
                return _streamNamespace;
            }
            set {
                _streamNamespace = value;
            }
        }
        ///<summary>
        /// Flag that indicates whether the stream type has been detemined yet or not
        ///</summary>
        public bool StreamTypeDetermined {
            get { return _streamTypeDetermined; }
            set { _streamTypeDetermined = value; }
        }
        // This is how we keep track of what kind of streams are on what sockets, binding, policy, 
        //etc.  This can get complicated, ... pray that all the connections are vanilla XMPP....
        public StreamTypesEnum StreamTypes {
            get {
                return _streamTypes;
            }
            set {
                this._streamTypes = value;
                if (_streamTypes == StreamTypesEnum.XMPP
                    || _streamTypes == StreamTypesEnum.HTTPBinding
                    || _streamTypes == StreamTypesEnum.Jabber
                    || _streamTypes == StreamTypesEnum.None
                    || _streamTypes == StreamTypesEnum.RawBytes
                    || _streamTypes == StreamTypesEnum.AdobePolicy
                )
                    StreamTypeDetermined = true;
                else
                    StreamTypeDetermined = false;
            }
        }

        #endregion

        #endregion
    }
}
