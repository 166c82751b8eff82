/*
 * Validates client stream-open requests and either refuses them through a stream exception or
 * registers a session and writes the stream header, and it tears sessions down on client close
 * requests or socket closure. An open request passes through ordered gates: the socket must exist,
 * the server must be Running, the client limit must not be reached, the target domain must be
 * supported, and the socket must not already carry a session. Passing all of them marks the
 * socket's namespace and stream type, adds the session through SessionManager, and sends the
 * opening header followed, for version 1.0 streams, by the stream features still available. Three
 * performance counters shared through ServerPerformanceMonitors track accepted and refused
 * connections.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using Raldatro.Net;
using Raldatro.Net.Security;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Stream;
using System.Collections.ObjectModel;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// Handles the opening and closing of Stream:Stream packets.
	/// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class ClientStreamHandler : PacketHandlerBase
	{
        /// <summary>
        /// Counts accepted streams; it is incremented on acceptance, and decrementing it is left to
        /// code outside this class.
        /// </summary>
        private SafePerformanceCounter _xmppConnections;
        private SafePerformanceCounter _xmppConnectionsPerSecond;
        /// <summary>
        /// Incremented once on every refusal path below, with one exception: a second open on a
        /// socket that already has a session is refused without touching it.
        /// </summary>
        private SafePerformanceCounter _xmppConnectionsRefusedPerSecond;

        /// <summary>
        /// Kept as the concrete gateway type so the per-domain stream feature table can be read
        /// when a 1.0 stream opens.
        /// </summary>
        private XMPPGateway _gw;

        public ClientStreamHandler(XMPPGateway g)
            : base(g)
        {
            _gw = g;
            _xmppConnections = ServerPerformanceMonitors.Instance.GetPerformanceCounter("XMPP Connections");
            _xmppConnectionsPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("XMPP Connections / Sec");
            // Only the connection total is reset when a handler is built; the per-second counters
            // keep their values.
            _xmppConnections.RawValue = 0;
            _xmppConnectionsRefusedPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("XMPP Connections Refused / Sec");
        }

		#region Open stream

		/// <summary>
		/// This handler is used to process incoming Stream:Open packets.
		/// It is responsible for ensuring that a new connection is valid, and
		/// that a stream will be opened for it.
		/// </summary>
		[HandlesPacketOfType(typeof(OpenStreamRequest), false, false, false, PacketMappingSocketCategoryEnum.Client)]
        protected void OpenStreamRequestHandler(PacketTransaction pt) {
			OpenStreamRequest request = WConvert.ToOpenStreamRequest(pt.Packet);
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose("Stream Open", MyType, "Received a stream open request from Socket ID {0}", request.SocketID);
            }

            // A socket ID with no live socket is marked handled and then thrown as
            // InvalidSocketIDException, so the caller sees the failure.
            XMPPSocket socket = SessionManager.Server.PacketProcessor.SocketManager.Sockets[request.SocketID];
            if (socket == null) {
                pt.SetHandledTrueAllowFalse();
                _xmppConnectionsRefusedPerSecond.Increment();
                throw new InvalidSocketIDException(request.SocketID);
            }

			//seems to be opening stream
			//but don't accept the stream open if the server isn't running
            if (SessionManager.Server.CurrentServerStatus != ServerCore.Server.ServerStatus.Running) {
                // Draining redirects the client to DrainRedirectTarget through see-other-host,
                // while Starting, Stopping and Stopped refuse with a system-shutdown error. This
                // return and the limit and domain returns below happen outside the try/finally, so
                // they leave the transaction's handled state unchanged.
                StreamException rejectException = null;
                switch (SessionManager.Server.CurrentServerStatus) {
                    case ServerCore.Server.ServerStatus.Draining:
                        if (WTrace.TraceEnabled) {
                            WTrace.TraceWarning(MyType, "Draining: Server redirected Stream connection on SocketID {1} from IPEndpoint {2} to '{3}'", request.To, request.SocketID, socket.Client.RemoteEndPoint, SessionManager.Server.DrainRedirectTarget);
                        }
                        rejectException = new SeeOtherHostStreamException(request.SocketID);
                        ((SeeOtherHostStreamException)rejectException).OtherHostName = SessionManager.Server.DrainRedirectTarget;
                        break;
                    case ServerCore.Server.ServerStatus.Starting:
                    case ServerCore.Server.ServerStatus.Stopping:
                    case ServerCore.Server.ServerStatus.Stopped:
                        if (WTrace.TraceEnabled) {
                            WTrace.TraceWarning(MyType, "Stopped: Server rejected Stream connection to {0} on SocketID {1} from IPEndpoint {2}", request.To, request.SocketID, socket.Client.RemoteEndPoint);
                        }
                        rejectException = new SystemShutdownStreamException(request.SocketID);
                        break;
                }
                _xmppConnectionsRefusedPerSecond.Increment();
                SessionManager.Server.HandleException(rejectException);
                return;
            }
            //or when the max connections are reached and we're configured to reject
            if (SessionManager.Server.Configuration.MaxConnectedClients != -1 &&
                    SessionManager.ActiveClientSessionCount >= SessionManager.Server.Configuration.MaxConnectedClients) {
                // The comparison is exact and case-sensitive, so only the string "redirect"
                // redirects to ClientConnectionRedirectTarget; any other value refuses with a
                // resource-constraint error.
                if ( SessionManager.Server.Configuration.MaxConnectedClientsExceededBehavior.Equals( "redirect" ) ) {
                    if ( WTrace.TraceEnabled ) {
                        WTrace.TraceWarning("Stream Open", MyType, "Exceeded Client Connection Limitations: Server redirected Stream connection on SocketID {1} from IPEndpoint {2} to {3}", request.To, request.SocketID, socket.Client.RemoteEndPoint, SessionManager.Server.Configuration.ClientConnectionRedirectTarget );
                    }
                    SeeOtherHostStreamException rejectionException = new SeeOtherHostStreamException( request.SocketID, "Connection Limitations Exceeded On Server" );
                    rejectionException.OtherHostName = SessionManager.Server.Configuration.ClientConnectionRedirectTarget;
                    SessionManager.Server.HandleException( rejectionException );
                    _xmppConnectionsRefusedPerSecond.Increment();
                    return;
                } else {
                    if (WTrace.TraceEnabled) {
                        WTrace.TraceWarning("Stream Open", MyType, "Exceeded Client Connection Limitations: Server rejected Stream connection to '{0}' on SocketID {1} from IPEndpoint {2}", request.To, request.SocketID, socket.Client.RemoteEndPoint);
                    }
                    SessionManager.Server.HandleException( new ResourceConstraintStreamException( request.SocketID, "Connection Limitations Exceeded On Server" ) );
                    _xmppConnectionsRefusedPerSecond.Increment();
                    return;
                }
            }

			//now make sure that the domain is correct
            try {
                string serverName = request.To.ToString();

                // An unsupported domain is refused with host-unknown; the finally block below
                // still marks the transaction handled.
                if ( !SessionManager.IsDomainSupported( serverName ) ) {
                    if (WTrace.TraceEnabled) {
                        WTrace.TraceWarning(MyType, "Server refused Stream connection to '{0}' on SocketID {1} from IPEndpoint {2}", request.To, request.SocketID, socket.Client.RemoteEndPoint);
                    }
                    SessionManager.Server.HandleException(new HostUnknownStreamException(request.SocketID));
                    _xmppConnectionsRefusedPerSecond.Increment();
                    return;
                }
                socket.StreamNamespace = StreamNamespaceEnum.Client;
                // Only a version of exactly "1.0" makes the stream XMPP and gets stream features;
                // an empty or any other version is treated as a legacy Jabber stream.
                if (request.Version.Equals("1.0")) {
                    socket.SocketStreamType = SocketStreamTypeEnum.XMPP;
                } else {
                    socket.SocketStreamType = SocketStreamTypeEnum.Jabber;
                }

                // These counters are bumped before the duplicate-session check, so an open
                // rejected at that check has still been counted as a connection.
                _xmppConnections.Increment();
                _xmppConnectionsPerSecond.Increment();

                if (WTrace.TraceEnabled) {
                    WTrace.TraceInfo(MyType, "Server accepted Stream connection to '{0}' on SocketID {1} from IPEndpoint {2}", request.To, request.SocketID, socket.Client.RemoteEndPoint);
                }

                //generate a stream id
                string streamId = Guid.NewGuid().ToString();
                string domain = request.To.ToString();
                // TLS is required only when the full domain string has an entry in
                // TLSConfigsByDomain whose RequiredForC2S is set; with no entry it stays false.
                bool requireTLS = false;
                //get TLS to determine if it's required
                if (SessionManager.Server.Configuration.TLSConfigsByDomain.ContainsKey(domain)) {
                    ServerCore.Configuration.StartTLSConfig tlsConfig = (ServerCore.Configuration.StartTLSConfig)SessionManager.Server.Configuration.TLSConfigsByDomain[domain];
                    requireTLS = tlsConfig.RequiredForC2S;
                }

                // An open on a socket that already has a session is answered with bad-format and
                // no new session is added.
                if (SessionManager.SessionExists(request.SocketID)) {
                    if (WTrace.TraceEnabled) {
                        WTrace.TraceWarning("Stream Open", MyType, "Rejecting Stream Open on an already Open Stream on Socket ID '{0}' from IP Address '{1}'", request.SocketID, socket.Client.RemoteEndPoint);
                    }
                    SessionManager.Server.HandleException(new BadFormatStreamException(request.SocketID, "Unable to open a Stream within a Stream"));
                    return;
                }

                //add the session
                SessionManager.AddSession(request.SocketID, streamId, domain, request.Culture, requireTLS);

                //if 1.0 stream, send the stream features along with the stream open
                if (socket.SocketStreamType == SocketStreamTypeEnum.XMPP) {
                    // Features are looked up by the bare form of the target address, while the
                    // session and TLS settings use its full string form.
                    StreamFeatureDictionary streamFeatures = (StreamFeatureDictionary)_gw.FeaturesByDomain[request.To.ToBareString()];
                    ReadOnlyCollection<string> appliedStreamFeatures = SessionManager.GetAppliedStreamFeatures(pt.Socket.SocketID);
                    StreamFeatureDictionary availableStreamFeatures = streamFeatures.GetAvailableFeatures( appliedStreamFeatures );
                    // A socket whose network stream already uses a secure protocol is not offered
                    // StartTLS again, since it cannot be negotiated twice.
                    if ( availableStreamFeatures.Contains( StartTLSStreamFeature.Name ) &&
                            ( socket.NetworkStream.SecureProtocol != SupportedSecureProtocol.None ) ) {
                        availableStreamFeatures.Remove( StartTLSStreamFeature.Name );
                    }
                    //build a response stream features packet
                    StreamFeaturesResponse response = new StreamFeaturesResponse( availableStreamFeatures );
                    // The features packet is serialized before the open-stream call so the bytes
                    // are ready to follow the header immediately.
                    byte[] features = Encoding.UTF8.GetBytes(response.GetXML());

                    //build and queue (to ensure this response is sent first) a response back to the client which holds the stream id
                    OpenStreamResponse wrapperResponse = new OpenStreamResponse(request.SocketID, request.To, streamId);
                    wrapperResponse.Culture = request.Culture;
                    // OpenStream writes the stream header before SendAndForget queues the
                    // features, so the client receives the header with the stream ID first.
                    SessionManager.Server.PacketProcessor.OpenStream(wrapperResponse.GetXMLFragment(), request.SocketID);
                    SendAndForget(features, socket.SocketID);
                } else {
                //else if legacy stream, queue (to ensure this response is sent first) back the response and continue
                    OpenStreamResponse response = new OpenStreamResponse(request.SocketID, request.To, streamId);
                    response.Culture = request.Culture;
                    // Legacy streams get an empty version so the header carries no 1.0 version,
                    // and no features follow it.
                    response.Version = string.Empty;
                    SessionManager.Server.PacketProcessor.OpenStream(response.GetXMLFragment(), request.SocketID);
                }
            } finally {
                // Runs on every path inside the try, including exceptions and the
                // duplicate-session and unsupported-domain returns, so the transaction is marked
                // handled there.
                pt.SetHandledTrueAllowFalse();
            }
		}
		#endregion

        #region Socket closed event handler
        /// <summary>
        /// Called when the packet processor indicates that a socket has been closed.
        /// </summary>
        /// <param name="socketID">The ID of the closed socket.</param>
        /// <param name="reason">The reason the socket was closed.</param>
        public void SocketClosedHandler(long socketID, ConnectionCloseReason reason) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose(MyType, "Socket ID {0} has closed.  Cleaning up if necessary.", socketID);
            }
            //if the socket is still open or the client hasn't closed a stream
            //and the server closed the TCP socket without doing a proper
            //shut-down of the XMPP stream we need to do some cleaning up
            if (SessionManager.CloseClientStream(socketID)) {
                if (WTrace.TraceEnabled) {
                    WTrace.TraceVerbose(MyType, "Server shutdown socket {0}", socketID);
                }
            }
        }


        #endregion

        #region Close stream

        /// <summary>
        /// This handles the closing of a stream when it is requested by the client
        /// </summary>
        [HandlesPacketOfType(typeof(CloseStreamRequest), false, false, false, PacketMappingSocketCategoryEnum.Client)]
        protected void CloseStreamRequestHandler(PacketTransaction pt)
        {
            CloseStreamRequest request = WConvert.ToCloseStreamRequest(pt.Packet);
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose(MyType, "Received a stream close request from Socket ID {0}", request.SocketID);
            }
            // A successful close marks the transaction handled; when no client stream was closed
            // it stays unhandled but may still be marked handled later.
            if (SessionManager.CloseClientStream(request.SocketID)) {
                if (WTrace.TraceEnabled) {
                    WTrace.TraceVerbose(MyType, "Server closed down stream on socket {0}", request.SocketID);
                }
                pt.SetHandledTrueAllowFalse();
            }
            else {
                pt.SetHandledFalseAllowTrue();
            }

        }

        #endregion
	}
}
