using System;
using System.Collections.Generic;
using Raldatro.Trace;
using System.IO;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Dialback;
using System.Collections.ObjectModel;
using Raldatro.DrareTro.Core.IQ.Auth;
using System.Net.Sockets;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
    [Traceable(TraceLevel.Debug,
               "admin",
               "Manages all S2S sockets")]
    public class S2SSocketManager
    {
        #region private variables

        S2SGateway _gateway;
        Type _myType;
        string _traceCategory;

        #region all sockets dictionaries

        /// <summary>
        /// Holds sockets that already have an id. Incoming sockets are added on creation, outgoing
        /// ones when SetOutgoingSocketId runs.
        /// </summary>
        Dictionary<long, S2SXmppSocket> _allSocketsBySocketId = new Dictionary<long, S2SXmppSocket>(10);
        Dictionary<string, S2SXmppSocket> _allSocketsByStreamId = new Dictionary<string, S2SXmppSocket>(10);
        /// <summary>
        /// Two levels keyed by the pair's LocalDomain, so per-local-domain queries touch only that
        /// domain's pairs. A list can hold both incoming and outgoing sockets for the same pair.
        /// </summary>
        Dictionary<JabberIDDomain, Dictionary<S2SDomainPair, List<S2SXmppSocket>>> _allSocketsByDomainPair = new Dictionary<JabberIDDomain, Dictionary<S2SDomainPair, List<S2SXmppSocket>>>(10);

        #endregion

        /// <summary>
        /// Collection of sockets which are trying to close their connections
        /// </summary>
        Dictionary<long, S2SXmppSocket> _closingSocketsBySocketId = new Dictionary<long, S2SXmppSocket>();
        // Dialback keys by socket ids and domain pair.  Needed for incoming sockets to look up generated keys
        Dictionary<string, Dictionary<S2SDomainPair, string>> _dialbackKeysByStreamIds = new Dictionary<string, Dictionary<S2SDomainPair, string>>(10);

        // Object to syncronize thread safety
        object _syncRoot = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the S2SSocketManager
        /// </summary>
        /// <param name="gateway">S2GateWay object</param>
        public S2SSocketManager(S2SGateway gateway)
        {
            _gateway = gateway;
            _myType = this.GetType();
            _traceCategory = _gateway.SessionManager.Server.TraceCategory;
        }

        #endregion

        #region Public Methods

        #region Get the sockets

        /// <summary>
        /// Gets the list of sockets
        /// </summary>
        /// <returns>list of sockets</returns>
        public ReadOnlyCollection<S2SXmppSocket> GetSockets()
        {
            lock (_syncRoot)
            {
                // Starts from the id index, then adds sockets known only by domain pair, such as
                // outgoing sockets still waiting for an id. The Contains check stops a socket in
                // both indexes from being listed twice.
                List<S2SXmppSocket> sockets;
                sockets = new List<S2SXmppSocket>(_allSocketsBySocketId.Count);
                sockets.AddRange(_allSocketsBySocketId.Values);

                foreach (KeyValuePair<JabberIDDomain,Dictionary<S2SDomainPair,List<S2SXmppSocket>>> pairBy in _allSocketsByDomainPair)
                {
                    foreach (KeyValuePair<S2SDomainPair,List<S2SXmppSocket>> pairPair in pairBy.Value)
                    {
                        foreach (S2SXmppSocket socket in pairPair.Value)
                        {
                            if (!sockets.Contains(socket))
                            {
                                sockets.Add(socket);
                            }
                        }
                    }
                }

                // Returns a snapshot, so callers can walk it while sockets are added or removed.
                return sockets.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the list of sockets for a given domain pair
        /// </summary>
        /// <param name="domainPair"></param>
        /// <returns></returns>
        public ReadOnlyCollection<S2SXmppSocket> GetSockets(S2SDomainPair domainPair)
        {
            lock (_syncRoot)
            {
                List<S2SXmppSocket> sockets = new List<S2SXmppSocket>();
                // Unknown local domains and pairs give an empty list rather than an exception.
                if (_allSocketsByDomainPair.ContainsKey(domainPair.LocalDomain) && _allSocketsByDomainPair[domainPair.LocalDomain].ContainsKey(domainPair))
                {
                    // Copied so the returned view does not follow later changes to the live list.
                    sockets = new List<S2SXmppSocket>(_allSocketsByDomainPair[domainPair.LocalDomain][domainPair]);
                }
                return sockets.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the list of sockets of outgoing connections only
        /// </summary>
        /// <returns>List of sockets</returns>
        public ReadOnlyCollection<OutgoingS2SSocket> GetOutgoingSockets()
        {
            lock (_syncRoot)
            {
                List<OutgoingS2SSocket> sockets = new List<OutgoingS2SSocket>();

                foreach (KeyValuePair<JabberIDDomain, Dictionary<S2SDomainPair, List<S2SXmppSocket>>> pairBy in _allSocketsByDomainPair)
                {
                    foreach (KeyValuePair<S2SDomainPair, List<S2SXmppSocket>> pairPair in pairBy.Value)
                    {
                        foreach (S2SXmppSocket socket in pairPair.Value)
                        {
                            // The Contains check is needed because one socket may be listed under
                            // several domain pairs.
                            if (socket is OutgoingS2SSocket && !sockets.Contains((OutgoingS2SSocket)socket))
                            {
                                sockets.Add((OutgoingS2SSocket)socket);
                            }
                        }
                    }
                }

                return sockets.AsReadOnly();
            }
        }

        /// <summary>
        /// Checks if a socket is part of the passed in domain pair
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="domainPair"></param>
        /// <returns></returns>
        public bool SocketUsedByDomainPair(S2SXmppSocket socket, S2SDomainPair domainPair)
        {
            // Any failure is reported as "not used".
            try
            {
                ReadOnlyCollection<S2SXmppSocket> sockets = GetSockets(domainPair);
                return sockets.Contains(socket);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Gets the list of remote domains which the socket handles
        /// </summary>
        /// <param name="localDomainJID"></param>
        /// <param name="socket"></param>
        /// <returns></returns>
        public ReadOnlyCollection<JabberIDDomain> GetRemoteDomainsForSocket(JabberID localDomainJID, S2SXmppSocket socket)
        {
            List<JabberIDDomain> remoteDomains = new List<JabberIDDomain>();
            // Runs without the lock. It throws KeyNotFoundException when the local domain has
            // never had a socket.
            foreach (KeyValuePair<S2SDomainPair, List<S2SXmppSocket>> pair in _allSocketsByDomainPair[new JabberIDDomain(localDomainJID)])
            {
                if (pair.Value.Contains(socket))
                {
                    remoteDomains.Add(pair.Key.RemoteDomain);
                }
            }
            return remoteDomains.AsReadOnly();
        }

        #endregion

        #region Closing sockets
        /// <summary>
        /// Tries to close a s2s socket by its socket ID
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="forceClose"></param>
        public void TryClose(long socketId, bool forceClose)
        {
            // The close is treated as locally started, so the remote server is sent a close-stream
            // request if none went out yet.
            TryClose(socketId, false, forceClose);
        }

        /// <summary>
        /// Tries to close an opened S2S socket.  This is mostly called from the timer after the reconnection limit is hit or
        /// a socket was able to close itself (not by the remote server).
        /// </summary>
        /// <param name="socket">S2S Socket to close</param>
        public void TryClose(S2SXmppSocket socket)
        {
            if (socket == null)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning(_myType, "Cannot close null socket");
                }
                return;
            }

            // An open socket goes through the close handshake. A socket that is already closed is
            // only dropped from the indexes.
            if (socket.IsOpen)
            {
                TryClose(socket.SocketId, false);
            }
            else
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(_myType, "Socket '{0}' is already closed.  Removing from managed sockets list.", socket.SocketId);
                }
                lock (_syncRoot)
                {
                    InternalRemoveSocket(socket);
                    // The closing list is keyed by id but is searched here by reference, because
                    // the socket's current id may differ from the key it was stored under. A found
                    // key of 0 is never removed.
                    if (_closingSocketsBySocketId.ContainsValue(socket))
                    {
                        long socketId = 0;
                        foreach (KeyValuePair<long, S2SXmppSocket> pair in _closingSocketsBySocketId)
                        {
                            if (Object.ReferenceEquals(pair.Value, socket))
                            {
                                socketId = pair.Key;
                                break;
                            }
                        }
                        if (socketId != 0)
                        {
                            _closingSocketsBySocketId.Remove(socketId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to close an opened S2S socket.
        /// </summary>
        /// <param name="socketId">Socket id</param>
        /// <param name="receivedCloseStreamRequest">True it the close was initialized by the remote server</param>
        /// <param name="forceClose">True to force close of the socket</param>
        /// <returns>True if close could be initiated. false otherwise</returns>
        public bool TryClose(long socketId, bool receivedCloseStreamRequest, bool forceClose)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Returns false for ids in neither the id index nor the closing list. That
                    // includes outgoing sockets that have no id yet.
                    if (_allSocketsBySocketId.ContainsKey(socketId) || _closingSocketsBySocketId.ContainsKey(socketId))
                    {
                        S2SXmppSocket socketToClose = _allSocketsBySocketId.ContainsKey(socketId) ? _allSocketsBySocketId[socketId] : _closingSocketsBySocketId[socketId];

                        // Make sure the socket exists
                        if (socketToClose == null)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceWarning(_myType, "Cannot close null socket.");
                            }
                            return false;
                        }

                        // Add the socket to the closing queue
                        if (!_closingSocketsBySocketId.ContainsKey(socketId))
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose(_myType, "Adding socket '{0}' closing sockets list.", socketId);
                            }
                            _closingSocketsBySocketId.Add(socketId, socketToClose);
                        }

                        // Remove the socket from the managed sockets
                        InternalRemoveSocket(socketId);

                        // Setup the close indicators
                        socketToClose.ReceivedCloseStreamRequest = receivedCloseStreamRequest;

                        // Both sides have closed, so the socket is disposed now.
                        if (socketToClose.ReceivedCloseStreamRequest && socketToClose.SentCloseStreamRequest)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose(_myType, "Sent and recieved closed stream request for socket '{0}'. Closing, removing, and disposing.", socketId);
                            }
                            _closingSocketsBySocketId.Remove(socketId);
                            DisposeXmppSocket(socketId);
                        }
                        else if (socketToClose.ReceivedCloseStreamRequest && !socketToClose.SentCloseStreamRequest)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose(_myType, "Has recieved closed stream request for socket '{0}'. Sending back a close stream request, then closing, removing, and disposing.", socketId);
                            }

                            // Answers the remote close before disposing, which completes the
                            // stream-close exchange.
                            _gateway.SessionManager.Server.CloseStream(socketId);
                            socketToClose.SentCloseStreamRequest = true;

                            _closingSocketsBySocketId.Remove(socketId);
                            DisposeXmppSocket(socketId);

                        }
                        else if (!socketToClose.ReceivedCloseStreamRequest && socketToClose.SentCloseStreamRequest)
                        {
                            // Without force, the socket waits in the closing list for the remote
                            // close. A later call with receivedCloseStreamRequest true finishes
                            // it.
                            if (forceClose)
                            {
                                if (WTrace.TraceEnabled)
                                {
                                    WTrace.TraceVerbose(_myType, "Has sent closed stream request for socket '{0}'. None recieved, but closing, removing, and disposing socket anyway.", socketId);
                                }
                                _closingSocketsBySocketId.Remove(socketId);
                                DisposeXmppSocket(socketId);
                            }
                            else
                            {
                                // Do nothing - GotStreamClose() should get socketed shortly and will close down this socket
                            }
                        }
                        else if (!socketToClose.ReceivedCloseStreamRequest && !socketToClose.SentCloseStreamRequest)
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose(_myType, "Sending closed stream request for socket '{0}'. None recieved yet.", socketId);
                            }
                            // First step of a locally started close. The socket stays open until
                            // the remote side answers.
                            _gateway.SessionManager.Server.CloseStream(socketId);
                            socketToClose.SentCloseStreamRequest = true;
                        }

                        // True means the close was started or finished. It does not mean the
                        // socket has been disposed.
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Removes the socket from the packet processor's socket table and disposes it. A socket
        /// that was already disposed is ignored, and other errors are only traced.
        /// </summary>
        private void DisposeXmppSocket(long socketId)
        {
            XMPPSocket xmppSocket = _gateway.SessionManager.Server.PacketProcessor.SocketManager.Sockets.Remove(socketId);
            try
            {
                if (xmppSocket != null)
                {
                    xmppSocket.Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(typeof(S2SConnectionManager), "Error while closing down stream on socket {0}: {1}", socketId, e);
                }
            }
        }

        /// <summary>
        /// Force closes all active sockets
        /// This is used when the server is being shutdown
        /// </summary>
        public void CloseAllSockets()
        {
            // The lock is re-entrant, so the calls to GetSockets and TryClose below can take it
            // again on this thread.
            lock (_syncRoot)
            {
                ReadOnlyCollection<S2SXmppSocket> sockets = GetSockets();
                // Iterates a copy, because TryClose and InternalRemoveSocket change the indexes.
                S2SXmppSocket[] socketArray = new S2SXmppSocket[sockets.Count];
                sockets.CopyTo(socketArray, 0);

                foreach (S2SXmppSocket socket in socketArray)
                {
                    if (socket != null)
                    {
                        if (socket.IsOpen)
                        {
                            // Only sends the close request. Open sockets are not disposed here and
                            // wait for the remote close.
                            TryClose(socket.SocketId, false);
                            continue;
                        }
                        else
                        {
                            InternalRemoveSocket(socket);
                        }
                    }
                }
            }
        }

        #endregion

        #region Removing sockets
        /// <summary>
        /// Removes a socket from all lists.  Usually called by the connection timer
        /// </summary>
        /// <param name="socketId"></param>
        private void InternalRemoveSocket(long socketId)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(_myType, "Internal removing of s2s socket '{0}' for socket manager.", socketId);
            }
            // Removes the id entry first. The overload that takes a socket then clears the other
            // indexes by reference.
            if (_allSocketsBySocketId.ContainsKey(socketId))
            {
                S2SXmppSocket s2sSocket = _allSocketsBySocketId[socketId];
                _allSocketsBySocketId.Remove(socketId);
                InternalRemoveSocket(s2sSocket);
            }
        }

        /// <summary>
        /// Removes a socket from all lists
        /// </summary>
        /// <param name="socket"></param>
        private void InternalRemoveSocket(S2SXmppSocket socket)
        {
            // Remove from the ID list
            long socketId = 0;
            // Searches by reference so that a mapping left under another id is cleared as well.
            // The mutual recursion ends because each pass removes an entry first, and an id of 0
            // is never looked up.
            foreach (KeyValuePair<long, S2SXmppSocket> pair in _allSocketsBySocketId)
            {
                if (Object.ReferenceEquals(pair.Value, socket))
                {
                    socketId = pair.Key;
                    break;
                }
            }
            if (socketId != 0 )
            {
                _allSocketsBySocketId.Remove(socketId);
                InternalRemoveSocket(socketId);
            }

            // Loop through all domain pairs, to remove from the other lists
            foreach (KeyValuePair<JabberIDDomain, Dictionary<S2SDomainPair, List<S2SXmppSocket>>> pairBy in _allSocketsByDomainPair)
            {
                foreach (KeyValuePair<S2SDomainPair, List<S2SXmppSocket>> pairPair in pairBy.Value)
                {
                    // The list may be left empty. The domain-pair keys themselves are never
                    // removed.
                    if (pairPair.Value.Contains(socket))
                    {
                        pairPair.Value.Remove(socket);
                    }
                }
            }

            // Remove from the stream id list
            string streamId = null;
            foreach (KeyValuePair<string, S2SXmppSocket> pair in _allSocketsByStreamId)
            {
                if (Object.ReferenceEquals(pair.Value, socket))
                {
                    streamId = pair.Key;
                    break;
                }
            }

            if (streamId != null)
            {
                _allSocketsByStreamId.Remove(streamId);
            }

            // Remove the domain pair from the dialback keys
            if (socket != null && !string.IsNullOrEmpty(socket.StreamId) && _dialbackKeysByStreamIds.ContainsKey(socket.StreamId))
            {
                _dialbackKeysByStreamIds.Remove(socket.StreamId);
            }
        }
        #endregion

        #region Dialback related methods

        /// <summary>
        /// Generates the dialback key creation string, in the format of ({local_domain}/{remote_domain}/{stream_id}/{secret})
        /// </summary>
        /// <param name="outgoingSocket">Outgoing socket that the key needs to be created for</param>
        /// <returns>key</returns>
        public string GenerateDialbackKey(OutgoingS2SSocket outgoingSocket)
        {
            try
            {
                // Example: local a.example, remote b.example, stream s1 and secret k give the
                // string "a.example/b.example/s1/k" before it is digested. Both peers must build
                // the same string, so the order of the parts must not change.
                string s = String.Format("{0}/{1}/{2}/{3}", new object[] { outgoingSocket.DomainPair.LocalDomain, outgoingSocket.DomainPair.RemoteDomain, outgoingSocket.StreamId, _gateway.Configuration.Dialback.Secret });
                return Digest.CreateDigest(s);
            }
            catch { }
            return null;
        }

        #endregion

        /// <summary>
        /// Attempts to enque a packet to a socket handling the packet's domain pair
        /// </summary>
        /// <param name="packet">Packet to enqueue</param>
        public void EnQueuePacketForSend(Packet packet)
        {
            lock (_syncRoot)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(_myType, "Attempting enqueue for packet '{0}'", packet);
                }

                OutgoingS2SSocket socket = null;
                // The pair is built from the domains of the packet's From and To, so the sender's
                // side is taken as the local domain.
                S2SDomainPair domainPair = new S2SDomainPair(packet.From.ServerJIDDomain, packet.To.ServerJIDDomain);

                // If it doesn't exist, create a new socket
                if (!TryGetOutgoingSocket(domainPair, out socket))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(_myType, "No existing outgoing socket found for domain pair '{0}'.  Creating a new one.", domainPair);
                    }

                    // The new socket is registered by domain pair only. It has no id until
                    // SetOutgoingSocketId is called.
                    socket = AddNewOutgoingSocket(domainPair);
                }
                else
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(_myType, "Existing outgoing socket found for domain pair '{0}'. Using existing socket.", domainPair);
                    }
                }
                socket.EnQueuePacketForSend(packet);
            }
        }



        /// <summary>
        /// Starts the authority of a domain pair, meaning that it sends out the VerifyDialbackKey request to the remote server
        /// </summary>
        /// <param name="incomingSocket">Socket which needs to be authorized (needs the stream id)</param>
        /// <param name="domainPair">Domain pair which to start the authority on</param>
        public void StartAuthority(IncomingS2SSocket incomingSocket, S2SDomainPair domainPair, string dialbackKey)
        {
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(_myType, "Starting outgoing authority for incoming socket '{0}' for domain pair: '{1}'.", incomingSocket.SocketId, domainPair);

            lock (_syncRoot)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(_myType, "Creating outgoing authority socket for domain pair: '{0}'.", domainPair);
                }

                OutgoingS2SSocket socket = null;

                // See if the outgoing socket exists already, if not, create one
                if (!TryGetOutgoingSocket(domainPair, out socket))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(_myType, "No existing outgoing socket available for domain pair: '{0}'. Creating one.", domainPair);
                    }
                    socket = AddNewOutgoingSocket(domainPair);
                }
                else
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(_myType, "Existing outgoing socket found for domain pair: '{0}'. Using existing socket.", domainPair);
                    }
                }

                // Set the outgoing socket authorized, and send the socket a dialback key request
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(_myType, "Enqueuing VerifyDialbackKeyRequest on outgoing socket '{0}' for domain pair '{1}' is open.", socket.SocketId, socket.DomainPair);
                }
                // The request carries the incoming stream's id and key, so the remote server can
                // check the key it generated for that stream.
                VerifyDialbackKeyRequest request = new VerifyDialbackKeyRequest(socket.SocketId, socket.DomainPair.LocalDomainJID, socket.DomainPair.RemoteDomainJID, incomingSocket.StreamId, dialbackKey);
                // Queued as a negotiation packet, not as ordinary traffic.
                socket.EnQueueNegotiationPacketForSend(request);
            }
        }

        #region Adding dialback keys
        /// <summary>
        /// Adds a stream id to socket mapping
        /// </summary>
        /// <param name="streamId">Stream id to map</param>
        /// <param name="socket">Socket to map the stream id to</param>
        public void AddStreamIdLookUp(string streamId, S2SXmppSocket socket)
        {
            // A repeated stream id replaces the old mapping instead of throwing.
            lock (_syncRoot)
            {
                if (_allSocketsByStreamId.ContainsKey(streamId))
                {
                    _allSocketsByStreamId.Remove(streamId);
                }
                _allSocketsByStreamId.Add(streamId, socket);
            }
        }

        /// <summary>
        /// Adds a dialback key to the dialback mapping
        /// </summary>
        /// <param name="dialbackKey">Key to add</param>
        /// <param name="socketId">Socket Id to map the key to</param>
        /// <param name="domainPair">Domain pair to map the key to</param>
        public void AddDialbackKey(string dialbackKey, long socketId, S2SDomainPair domainPair)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(_myType, "Adding Dialback Key for domain pair '{0}' on socket '{1}'", domainPair, socketId);
            }

            lock (_syncRoot)
            {
                // Throws KeyNotFoundException when the socket id is not registered.
                string streamId = _allSocketsBySocketId[socketId].StreamId;

                if (!_dialbackKeysByStreamIds.ContainsKey(streamId))
                {
                    _dialbackKeysByStreamIds.Add(streamId, new Dictionary<S2SDomainPair, string>(10));
                }

                if (!_dialbackKeysByStreamIds[streamId].ContainsKey(domainPair))
                {
                    _dialbackKeysByStreamIds[streamId].Add(domainPair, dialbackKey);
                }
                else
                {
                    _dialbackKeysByStreamIds[streamId][domainPair] = dialbackKey;
                }
            }
        }

        /// <summary>
        /// Tries to get a generated dialback key for a domain pair and stream id
        /// </summary>
        /// <param name="dialbackKey">Out parameter what the located key is copied to</param>        
        /// <param name="domainPair">Domain pair to look for the key under</param>
        /// <param name="streamId">Stream Id to to look for the key under</param>
        /// <returns>True if the key is found, false otherwise</returns>
        public bool TryGetDialbackKey(string streamId, S2SDomainPair domainPair, out string dialbackKey)
        {
            lock (_syncRoot)
            {
                try
                {
                    // A missing stream id or pair throws inside the try, and is reported as false
                    // with a null key.
                    dialbackKey = _dialbackKeysByStreamIds[streamId][domainPair];
                    return true;
                }
                catch { }

                dialbackKey = null;
                return false;
            }
        }
        #endregion

        #region Finding/Creating Sockets

        /// <summary>
        /// Attempts to get an incoming socket for a given domain pair
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="domainPair"></param>
        /// <param name="incomingSocket"></param>
        /// <returns></returns>
        public bool TryGetIncomingSocket(long socketId, S2SDomainPair domainPair, out IncomingS2SSocket incomingSocket)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Any cast or lookup failure gives false. It never creates a pair.
                    incomingSocket = (IncomingS2SSocket)_allSocketsBySocketId[socketId];
                    if (_allSocketsByDomainPair[domainPair.LocalDomain][domainPair].Contains(incomingSocket))
                    {
                        return true;
                    }
                }
            }
            catch { }
            incomingSocket = null;
            return false;
        }

        /// <summary>
        /// Attempts to get an incoming socket for a given domain pair
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="domainPair"></param>
        /// <param name="incomingSocket"></param>
        /// <returns></returns>
        public bool TryGetOrCreateIncomingSocket(long socketId, S2SDomainPair domainPair, out IncomingS2SSocket incomingSocket)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Creates the two index levels when they are missing, then adds the incoming
                    // socket to the pair if it is not there yet. A missing id or a non-incoming
                    // socket gives false, but the empty pair entry created here is kept.
                    if (!_allSocketsByDomainPair.ContainsKey(domainPair.LocalDomain))
                    {
                        _allSocketsByDomainPair.Add(domainPair.LocalDomain, new Dictionary<S2SDomainPair, List<S2SXmppSocket>>(10));
                    }
                    if (!_allSocketsByDomainPair[domainPair.LocalDomain].ContainsKey(domainPair))
                    {
                        _allSocketsByDomainPair[domainPair.LocalDomain].Add(domainPair, new List<S2SXmppSocket>(10));
                    }

                    incomingSocket = (IncomingS2SSocket)_allSocketsBySocketId[socketId];

                    if (!_allSocketsByDomainPair[domainPair.LocalDomain][domainPair].Contains(incomingSocket))
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose(_myType, "Adding socket '{0}' to domain pair '{1}'", socketId, domainPair);
                        }

                        _allSocketsByDomainPair[domainPair.LocalDomain][domainPair].Add(incomingSocket);
                    }

                    return true;
                }
            }
            catch { }
            incomingSocket = null;
            return false;

        }

        /// <summary>
        /// Sets the socket id of an outgoing socket
        /// Socket ID is created onder OS control, so the package can only be sent back after it has already been created.
        /// </summary>
        /// <param name="domainPair">Domain pair of the outgoing socket to set the ID for</param>
        /// <param name="socketId">Socket ID the socket ID needs to be set to</param>
        public void SetOutgoingSocketId(S2SDomainPair domainPair, long socketId)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(_myType, "Setting the socket ID outgoing socket for domain pair '{0}' to '{1}'", domainPair, socketId);
            }

            lock (_syncRoot)
            {
                // Looks up the pair's first outgoing socket. If a pair has several outgoing
                // sockets, only that first one gets the id.
                OutgoingS2SSocket s2sSocket = GetOutgoingSocket(domainPair);

                // Remove any existing socket id dictionary mapping
                long socketIdOld = 0;
                // Drops any old id for this socket, so that it is indexed under exactly one id.
                if (_allSocketsBySocketId.ContainsValue(s2sSocket))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(_myType, "Removing any previous reference to outgoing socket '{0}' for domain pair by its old socket ID.", socketId, domainPair);
                    }
                    socketIdOld = 0;
                    foreach (KeyValuePair<long, S2SXmppSocket> pair in _allSocketsBySocketId)
                    {
                        if (Object.ReferenceEquals(pair.Value, s2sSocket))
                        {
                            socketIdOld = pair.Key;
                            break;
                        }
                    }
                    _allSocketsBySocketId.Remove(socketIdOld);
                }

                // Throws ArgumentException when another socket already holds socketId. That
                // exception is not caught here.
                _allSocketsBySocketId.Add(socketId, s2sSocket);
            }
        }

        /// <summary>
        /// Adds a new incoming S2S socket
        /// </summary>
        /// <param name="socket">XMPP Socket to create for</param>
        /// <returns></returns>
        public IncomingS2SSocket AddNewIncomingSocket(XMPPSocket socket)
        {
            lock (_syncRoot)
            {
                IncomingS2SSocket s2SSocket = new IncomingS2SSocket(socket, _gateway);
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(_myType, "Adding new incoming socket '{0}' to socket manager", s2SSocket.SocketId);
                }
                // Throws ArgumentException when the id is already registered.
                _allSocketsBySocketId.Add(s2SSocket.SocketId, s2SSocket);

                return s2SSocket;
            }
        }

        /// <summary>
        /// Adds a new outgoing S2S socket
        /// </summary>
        /// <param name="domainPair">Domain pair</param>
        /// <returns></returns>
        public OutgoingS2SSocket AddNewOutgoingSocket(S2SDomainPair domainPair)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(_myType, "Adding new outgoing socket for domain pair '{0}'", domainPair);
            }
            lock (_syncRoot)
            {

                // New outgoing sockets always start in TLS mode.
                OutgoingS2SSocket s2SSocket = new OutgoingS2SSocket(S2SAuthenticationMode.TLS, domainPair, _gateway);
                if (!_allSocketsByDomainPair.ContainsKey(domainPair.LocalDomain))
                {
                    _allSocketsByDomainPair.Add(domainPair.LocalDomain, new Dictionary<S2SDomainPair, List<S2SXmppSocket>>(10));
                }
                if (!_allSocketsByDomainPair[domainPair.LocalDomain].ContainsKey(domainPair))
                {
                    _allSocketsByDomainPair[domainPair.LocalDomain].Add(domainPair, new List<S2SXmppSocket>(10));
                }
                // It is appended, so GetOutgoingSocket keeps returning any older outgoing socket
                // in the list first.
                _allSocketsByDomainPair[domainPair.LocalDomain][domainPair].Add(s2SSocket);
                return s2SSocket;
            }
        }

        #endregion

        #region Getting all types of sockets

        #region Gets for out parameters

        /// <summary>
        /// Gets a generic S2SXmpp streaming socket
        /// </summary>
        /// <param name="socketId">ID of the socket needed</param>
        /// <param name="socket">Stored socket</param>
        /// <returns>Returns true if socket was found</returns>
        public bool TryGetSocket(long socketId, out S2SXmppSocket socket)
        {
            try
            {
                socket = GetSocket(socketId);
                if (socket != null)
                {
                    return true;
                }
            }
            catch { }
            socket = null;
            return false;
        }

        /// <summary>
        /// Gets an incoming S2S socket
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <param name="incomingSocket">Socket</param>
        /// <returns>Returns true if socket was found</returns>
        public bool TryGetIncomingSocket(long socketId, out IncomingS2SSocket incomingSocket)
        {
            try
            {
                incomingSocket = GetIncomingSocket(socketId);
                if (incomingSocket != null)
                {
                    return true;
                }
            }
            catch { }
            incomingSocket = null;
            return false;
        }

        /// <summary>
        /// Gets an incoming S2S socket
        /// </summary>
        /// <param name="streamId">Stream ID of the socket</param>
        /// <param name="incomingSocket">Socket</param>
        /// <returns>Returns true if socket was found</returns>
        public bool TryGetIncomingSocket(string streamId, out IncomingS2SSocket incomingSocket)
        {
            try
            {
                // A non-incoming socket under this stream id gives false, because the cast fails.
                incomingSocket = (IncomingS2SSocket)_allSocketsByStreamId[streamId];
                if (incomingSocket != null)
                {
                    return true;
                }
            }
            catch { }
            incomingSocket = null;
            return false;
        }

        /// <summary>
        /// Gets an outgoing S2S socket with a given S2SDomainPair
        /// </summary>
        /// <param name="domainPair">Domain pair details</param>
        /// <param name="outgoingSocket">Socket</param>
        /// <returns>Returns true if socket was found</returns>
        public bool TryGetOutgoingSocket(S2SDomainPair domainPair, out OutgoingS2SSocket outgoingSocket)
        {
            try
            {
                outgoingSocket = GetOutgoingSocket(domainPair);
                if (outgoingSocket != null)
                {
                    return true;
                }
            }
            catch { }
            outgoingSocket = null;
            return false;
        }

        /// <summary>
        /// Gets an outgoing S2S socket
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <param name="outgoingSocket">Socket</param>
        /// <returns>Returns true if socket was found</returns>
        public bool TryGetOutgoingSocket(long socketId, out OutgoingS2SSocket outgoingSocket)
        {
            try
            {
                outgoingSocket = GetOutgoingSocket(socketId);
                if (outgoingSocket != null)
                {
                    return true;
                }
            }
            catch { }
            outgoingSocket = null;
            return false;
        }
        #endregion

        #region Basic gets
        /// <summary>
        /// Gets an incoming S2S socket
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <returns>Socket</returns>
        public IncomingS2SSocket GetIncomingSocket(long socketId)
        {
            try
            {
                return (IncomingS2SSocket)GetSocket(socketId, S2SConnectionDirection.In);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets an outgoing S2S socket with a given S2SDomainPair
        /// </summary>
        /// <param name="domainPair">Domain pair information</param>
        /// <returns>Socket</returns>
        public OutgoingS2SSocket GetOutgoingSocket(S2SDomainPair domainPair)
        {
            try
            {
                lock (_syncRoot)
                {
                    if (_allSocketsByDomainPair.ContainsKey(domainPair.LocalDomain) && _allSocketsByDomainPair[domainPair.LocalDomain].ContainsKey(domainPair))
                    {
                        // Returns the first outgoing socket in list order, even when it is not
                        // authenticated.
                        foreach (S2SXmppSocket socket in _allSocketsByDomainPair[domainPair.LocalDomain][domainPair])
                        {
                            if (socket is OutgoingS2SSocket)
                            {
                                return (OutgoingS2SSocket)socket;
                            }
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets an outgoing S2S socket
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <returns>Socket</returns>
        public OutgoingS2SSocket GetOutgoingSocket(long socketId)
        {
            try
            {
                return (OutgoingS2SSocket)GetSocket(socketId, S2SConnectionDirection.Out);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets a generic S2S socket on a given ID
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <returns>Socket</returns>
        private S2SXmppSocket GetSocket(long socketId)
        {
            try
            {
                lock (_syncRoot)
                {
                    return _allSocketsBySocketId[socketId];
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets a generic S2S socket on a given ID and direction
        /// </summary>
        /// <param name="socketId">ID of the socket</param>
        /// <param name="direction">Direction</param>
        /// <returns>Socket</returns>
        private S2SXmppSocket GetSocket(long socketId, S2SConnectionDirection direction)
        {
            S2SXmppSocket socket = null;
            try
            {
                lock (_syncRoot)
                {
                    socket = _allSocketsBySocketId[socketId];
                    // A socket whose direction does not match gives null, not an exception.
                    if (socket.Direction == direction)
                    {
                        return socket;
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion

        #endregion

        /// <summary>
        /// Gets the domain pair connection group data
        /// </summary>
        /// <param name="localDomainJID">Local domain jid</param>
        /// <returns>List of connection group information packets</returns>
        public List<ConnectionInfoFields.S2SDomainPairConnectionGroupInformation> GetDomainPairConnectionGroupInfo(JabberID localDomainJID)
        {
            return GetDomainPairConnectionGroupInfo(new JabberIDDomain(localDomainJID));
        }

        /// <summary>
        ///  Gets the domain pair connection group data
        /// </summary>
        /// <param name="localDomain">Local domain</param>
        /// <returns>List of connection group information packets</returns>
        public List<ConnectionInfoFields.S2SDomainPairConnectionGroupInformation> GetDomainPairConnectionGroupInfo(JabberIDDomain localDomain)
        {
            // The capacity is a size hint only. The count is read before the lock is taken.
            List<ConnectionInfoFields.S2SDomainPairConnectionGroupInformation> infos = new List<ConnectionInfoFields.S2SDomainPairConnectionGroupInformation>(_allSocketsByDomainPair.Count);
            lock (_syncRoot)
            {
                if (_allSocketsByDomainPair.ContainsKey(localDomain))
                {
                    foreach (KeyValuePair<S2SDomainPair, List<S2SXmppSocket>> pair in _allSocketsByDomainPair[localDomain])
                    {
                        // Always true for entries found under localDomain. Kept as a guard.
                        if (pair.Key.LocalDomain == localDomain)
                        {
                            ConnectionInfoFields.S2SDomainPairConnectionGroupInformation info = new ConnectionInfoFields.S2SDomainPairConnectionGroupInformation();
                            info.DomainPair = pair.Key;
                            info.Category = S2SConnectionCategory.S2SRegularServer;

                            bool first = true;
                            bool authIn = false;
                            bool authOut = false;
                            bool notAuthenticatedConnection = false;
                            foreach (S2SXmppSocket conn in pair.Value)
                            {
                                if (first)
                                {
                                    first = false;
                                    // The first socket sets the mode. Any socket with a different
                                    // mode turns the mode to Both.
                                    info.Mode = conn.Mode;
                                }

                                if (info.Mode != conn.Mode) info.Mode = S2SAuthenticationMode.Both;

                                if (conn.IsAuthenticated && conn.Direction == S2SConnectionDirection.In) authIn = true;
                                if (conn.IsAuthenticated && conn.Direction == S2SConnectionDirection.Out) authOut = true;

                                if (!conn.IsAuthenticated)
                                {
                                    // If there is 1 authenticated incoming and authenticated outgoing, and then a non-authenticated connection, and then some more stuff, the total state should not be Connected.
                                    notAuthenticatedConnection = true;
                                }
                            }

                            // Priority order: both directions authenticated gives Connected, then
                            // one direction only, then Negotiating if any socket is
                            // unauthenticated, then Disconnected, which also covers an empty list.
                            // For example, an authenticated incoming socket plus an
                            // unauthenticated outgoing one gives IncomingConnection.
                            if (authIn && authOut != false)
                            {
                                info.State = S2SDomainPairConnectionGroupState.Connected;
                            }
                            else if (authIn && !authOut)
                            {
                                info.State = S2SDomainPairConnectionGroupState.IncomingConnection;
                            }
                            else if (!authIn && authOut != false)
                            {
                                info.State = S2SDomainPairConnectionGroupState.OutgoingConnection;
                            }
                            else if (notAuthenticatedConnection)
                            {
                                info.State = S2SDomainPairConnectionGroupState.Negotiating;
                            }
                            else
                            {
                                info.State = S2SDomainPairConnectionGroupState.Disconnected;
                            }
                            infos.Add(info);
                        }
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Builds the disco info packet extensions for a given domain pair
        /// </summary>
        /// <param name="localDomain">Local domain</param>
        /// <param name="remoteDomain">Remote domain</param>
        /// <returns>Packet extensions</returns>
        public PacketExtensions GetDiscoInfoExtensions(string localDomain, string remoteDomain)
        {
            return GetDiscoInfoExtensions(new S2SDomainPair(localDomain, remoteDomain));
        }

        /// <summary>
        /// Builds the disco info packet extensions for a given domain pair
        /// </summary>
        /// <param name="localDomain">Local domain</param>
        /// <param name="remoteDomain">Remote domain</param>
        /// <returns>Packet extensions</returns>
        public PacketExtensions GetDiscoInfoExtensions(JabberIDDomain localDomain, JabberIDDomain remoteDomain)
        {
            return GetDiscoInfoExtensions(new S2SDomainPair(localDomain, remoteDomain));
        }

        /// <summary>
        /// Builds the disco info packet extensions for a given domain pair
        /// </summary>
        /// <param name="domainPair">Domain pair</param>
        /// <returns>Packet extensions</returns>
        public PacketExtensions GetDiscoInfoExtensions(S2SDomainPair domainPair)
        {
            // Setup the domain pair information
            ConnectionInfoFields.S2SDomainPairConnectionGroupInformation domainPairInfo = new ConnectionInfoFields.S2SDomainPairConnectionGroupInformation();
            List<ConnectionInfoFields.S2SConnectionInformation> connectionsInfo;
            lock (_syncRoot)
            {
                // Throws KeyNotFoundException when the local domain or the pair is unknown.
                // Nothing here catches it.
                var sockets = _allSocketsByDomainPair[domainPair.LocalDomain];
                domainPairInfo.Category = S2SConnectionCategory.S2SRegularServer;
                domainPairInfo.DomainPair = domainPair;

                bool setMode = true;
                bool authIn = false;
                bool authOut = false;
                bool notAuthenticatedConnection = false;

                domainPairInfo.Category = S2SConnectionCategory.S2SRegularServer;
                List<S2SXmppSocket> connections = _allSocketsByDomainPair[domainPair.LocalDomain][domainPair];
                connectionsInfo = new List<ConnectionInfoFields.S2SConnectionInformation>(connections.Count);
                foreach (S2SXmppSocket conn in connections)
                {
                    ConnectionInfoFields.S2SConnectionInformation connInfo = new ConnectionInfoFields.S2SConnectionInformation();
                    connInfo.Direction = conn.Direction;
                    connInfo.LocalEndPoint = conn.LocalEndPoint;
                    connInfo.RemoteEndPoint = conn.RemoteEndPoint;
                    connInfo.SecureProtocol = conn.SecureProtocol;

                    if (setMode)
                    {
                        setMode = false;
                        domainPairInfo.Mode = conn.Mode;
                    }

                    if (domainPairInfo.Mode != conn.Mode) domainPairInfo.Mode = S2SAuthenticationMode.Both;

                    if (conn.IsAuthenticated && conn.Direction == S2SConnectionDirection.In) authIn = true;
                    if (conn.IsAuthenticated && conn.Direction == S2SConnectionDirection.Out) authOut = true;

                    if (!conn.IsAuthenticated)
                    {
                        // If there is 1 authenticated incoming and authenticated outgoing, and then a non-authenticated connection, and then some more stuff, the total state should not be Connected.
                        notAuthenticatedConnection = true;
                    }

                    connectionsInfo.Add(connInfo);
                }

                // Uses the same state priority as GetDomainPairConnectionGroupInfo. Keep the two
                // in step.
                if (authIn && authOut != false)
                {
                    domainPairInfo.State = S2SDomainPairConnectionGroupState.Connected;
                }
                else if (authIn && !authOut)
                {
                    domainPairInfo.State = S2SDomainPairConnectionGroupState.IncomingConnection;
                }
                else if (!authIn && authOut != false)
                {
                    domainPairInfo.State = S2SDomainPairConnectionGroupState.OutgoingConnection;
                }
                else if (notAuthenticatedConnection)
                {
                    domainPairInfo.State = S2SDomainPairConnectionGroupState.Negotiating;
                }
                else
                {
                    domainPairInfo.State = S2SDomainPairConnectionGroupState.Disconnected;
                }

            }

            // The form is built outside the lock, from the collected snapshot.
            DataResult fields = ConnectionInfoFields.BuildConnectionInfoForm(domainPairInfo, connectionsInfo);

            if (fields != null)
            {
                return new PacketExtensions() { fields };
            }
            return null;
        }

        /// <summary>
        /// Checks if a domain pair has an authenticated outgoing socket
        /// </summary>
        /// <param name="domainPair"></param>
        /// <returns></returns>
        public bool HasAuthenticatedOutgoingSocket(S2SDomainPair domainPair)
        {
            lock (_syncRoot)
            {
                Dictionary<S2SDomainPair, List<S2SXmppSocket>> domainPairSockets = null;
                if (_allSocketsByDomainPair.TryGetValue(domainPair.LocalDomain, out domainPairSockets))
                {
                    List<S2SXmppSocket> sockets = null;
                    if (domainPairSockets.TryGetValue(domainPair, out sockets))
                    {
                        foreach (S2SXmppSocket s2sSocket in sockets)
                        {
                            // Unlike GetOutgoingSocket, this looks at every outgoing socket for
                            // the pair, not only the first.
                            if ((s2sSocket is OutgoingS2SSocket) && s2sSocket.IsAuthenticated)
                                return true;
                        }
                    }
                }
                return false;
            }
        }
        #endregion
    }
}
