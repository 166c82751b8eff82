/*
 * Keeps the per-connection state of one server-to-server XMPP link and sends packets over it. The
 * state covers the link's direction, whether it is authenticated, close-stream flags, stream id
 * and the negotiation mode. Each send takes SyncRoot, checks IsOpen, passes the packet to the
 * gateway's session manager and then calls one of two virtual hooks. Derived classes override
 * those hooks to react to success or failure. Setting StreamId registers the object with the
 * gateway's socket manager, and setting IsAuthenticated to true turns on keep-alives for the
 * underlying socket.
 */
using Raldatro.Net.Security;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.Trace;
using System;
using System.Net;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{

    public abstract class S2SXmppSocket
    {
        private S2SConnectionDirection _direction;
        private XMPPSocket _xmppSocket;
        private bool _streamNegotiationAllowed;
        private bool _isAuthenticated;
        private S2SGateway _gateway;
        private Type _myType;
        private string _traceCategory;
        /// <summary>
        /// Lock held for the whole check-and-send in both TrySend methods, so two sends on one link
        /// never overlap.
        /// </summary>
        private object _syncRoot = new object();
        private bool _sentCloseStreamRequest;
        private bool _receivedCloseStreamRequest;
        private bool _isExternallyAuthenticated;
        /// <summary>
        /// Starts as SecureSocketLayer until someone assigns Mode.
        /// </summary>
        private S2SAuthenticationMode _mode = S2SAuthenticationMode.SecureSocketLayer;
        private string _streamId;


        protected S2SXmppSocket(S2SConnectionDirection direction, S2SGateway gateway)
        {
            // Gateway must be assigned before TraceCategory, because TraceCategory is read through
            // Gateway.SessionManager.Server.
            Direction = direction;
            Gateway = gateway;
            MyType = this.GetType();
            TraceCategory = Gateway.SessionManager.Server.TraceCategory;
            // This is the only place StreamNegotiationAllowed becomes true, so once a send clears
            // it, it stays false for the life of the object.
            StreamNegotiationAllowed = true;
            IsAuthenticated = false;
        }

        public bool IsExternallyAuthenticated
        {
            get { return _isExternallyAuthenticated; }
            set { _isExternallyAuthenticated = value; }
        }

        public bool SentCloseStreamRequest
        {
            get { return _sentCloseStreamRequest; }
            set { _sentCloseStreamRequest = value; }
        }

        public bool ReceivedCloseStreamRequest
        {
            get { return _receivedCloseStreamRequest; }
            set { _receivedCloseStreamRequest = value; }
        }


        public EndPoint LocalEndPoint
        {
            get
            {
                // Returns null unless the wrapper, its client and a live connection all exist, so
                // callers get null for a closed or not-yet-attached socket.
                if ( this.XmppSocket != null && XmppSocket.Client != null && XmppSocket.Client.Connected )
                {
                    return this.XmppSocket.Client.LocalEndPoint;
                }
                else
                {
                    return null;
                }
            }
        }
        public EndPoint RemoteEndPoint
        {
            get
            {
                if ( this.XmppSocket != null && XmppSocket.Client != null && XmppSocket.Client.Connected )
                {
                    return this.XmppSocket.Client.RemoteEndPoint;
                }
                else
                {
                    return null;
                }
            }
        }


        public string StreamId
        {
            get { return _streamId; }
            // Each assignment adds a lookup entry in the socket manager under the new id, so the
            // manager can find this object by stream id.
            set
            {
                _streamId = value;
                SocketManager.AddStreamIdLookUp ( _streamId, this );
            }
        }

        protected S2SGateway Gateway
        {
            get { return _gateway; }
            private set { _gateway = value; }
        }

        public S2SGatewayConfig Configuration
        {
            get { return Gateway.Configuration; }
        }

        public S2SSocketManager SocketManager
        {
            get { return Gateway.S2SSocketManager; }
        }

        /// <summary>
        /// Passes the exception to the server-wide handler reached through the gateway's session
        /// manager.
        /// </summary>
        public void HandleException(XMPPException ex)
        {
            this.Gateway.SessionManager.Server.HandleException(ex);

        }

        protected Type MyType
        {
            get { return _myType; }
            private set { _myType = value; }
        }

        protected string TraceCategory
        {
            get { return _traceCategory; }
            private set { _traceCategory = value; }
        }

        protected XMPPSocket XmppSocket
        {
            get { return _xmppSocket; }
            set { _xmppSocket = value; }
        }

        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        public bool StreamNegotiationAllowed
        {
            get { return _streamNegotiationAllowed; }
            private set { _streamNegotiationAllowed = value; }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            // Only a true value changes the socket: it sets keep-alive frequency to 120000 and
            // turns keep-alives on. Setting false leaves the keep-alive settings unchanged, and
            // nothing happens to the socket if XmppSocket is still null.
            protected set
            {
                _isAuthenticated = value;
                if ( XmppSocket != null )
                {
                    if ( value )
                    {
                        this.XmppSocket.KeepAliveFrequency = 120000;
                        XmppSocket.KeepAlives = true;
                    }
                }
            }
        }

        public long SocketId
        {
            // Reads the id through a static XMPPSocket helper on the backing field, instead of
            // dereferencing XmppSocket.
            get { return XMPPSocket.NullSafeSocketID ( _xmppSocket ); }
        }


        public bool IsOpen
        {
            get
            {
                // A link counts as open only when the wrapper exists and is active, and its client
                // exists and is connected.
                return ( _xmppSocket != null && _xmppSocket.Active && _xmppSocket.Client != null && _xmppSocket.Client.Connected );
            }
        }

        public SupportedSecureProtocol SecureProtocol
        {
            get
            {
                // Reports None when there is no socket or no network stream yet.
                if ( XmppSocket == null || XmppSocket.NetworkStream == null )
                {
                    return SupportedSecureProtocol.None;
                }
                return XmppSocket.NetworkStream.SecureProtocol;
            }
        }


        public S2SConnectionDirection Direction
        {
            get { return _direction; }
            private set { _direction = value; }
        }

        public S2SAuthenticationMode Mode
        {
            get { return this._mode; }
            set { _mode = value; }
        }


        /// <summary>
        /// Same as the two-argument overload with endStreamNegotiation false; the bool result is
        /// discarded.
        /// </summary>
        public void TrySendStream(StreamPacket packet)
        {
            this.TrySendStream(packet, false);
        }

        /// <summary>
        /// Sends the stream packet's XML fragment to this link's socket id. The success hook runs
        /// while the lock is held. A closed link, or any exception, falls through to the failure
        /// hook after the lock is released, and the method returns false.
        /// </summary>
        public bool TrySendStream(StreamPacket packet, bool endStreamNegotiation)
        {
            lock (this.SyncRoot)
            {
                try
                {
                    if (this.IsOpen)
                    {
                        Gateway.SessionManager.SendAndForget(packet.GetXMLFragment(), this.SocketId);
                        if (endStreamNegotiation)
                        {
                            // Clearing this after a successful send marks the end of stream
                            // negotiation on this link.
                            this.StreamNegotiationAllowed = false;
                        }
                        OnSuccessfulSendStream();
                        return true;
                    }
                }
                catch
                {
                }
            }

            OnFailedSendStream();
            return false;
        }

        public bool TrySend(Packet packet)
        {
            return TrySend(packet, false);
        }

        /// <summary>
        /// Passing authenticate true marks the link authenticated after a successful send, which
        /// also starts keep-alives.
        /// </summary>
        public bool TrySend(Packet packet, bool authenticate)
        {
            lock (this.SyncRoot)
            {
                try
                {
                    if (packet is StreamPacket)
                    {
                        // This throw happens inside the try, so the empty catch swallows it:
                        // passing a StreamPacket ends as a false return and a call to
                        // OnFailedSendStream, not as a propagated exception.
                        throw new ArgumentException("Cannot send a stream packet using this method");
                    }
                    if (this.IsOpen)
                    {
                        // Unlike TrySendStream, this send is not addressed by this link's
                        // SocketId.
                        Gateway.SessionManager.SendAndForget(packet, false);
                        if (authenticate)
                        {
                            IsAuthenticated = true;
                        }
                        OnSuccessfulSendStream();
                        return true;
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                            WTrace.TraceVerbose("S2S Send", MyType, "Send failed because socket not open for packet with XML '{0}'.", packet);
                    }
                }
                catch
                {
                }
            }

            // Both a closed link and a caught exception reach this trace and the failure hook,
            // which runs outside the lock.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("S2S Send", MyType, "Send failed for packet of type '{0}' to domain '{1}' from domain '{2}' with XML '{3}'.",
                    packet.GetType(), packet.To, packet.From, packet);
            OnFailedSendStream();
            return false;
        }

        protected virtual void OnFailedSendStream()
        {
        }

        protected virtual void OnSuccessfulSendStream()
        {
        }

    }
}
