using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways {
    /// <summary>
    /// <p>
    /// Base class for IQ Packet Handlers.  Defines basic packet
    /// handler for simple IQ handlers.  Use for IQ packets that
    /// only need a simple response packet and response handling.
    /// </p>
    /// </summary>
    public abstract class IQPacketHandlerBase : PacketHandlerBase {
        /// <summary>
        /// Event defining an event that fires after ana
        /// IQ transaction has been handled.
        /// </summary>
        public event AfterHandledIQRequestEventHandler AfterHandledIQRequest;
        /// <summary>
        /// delegate definition typing the AfterHandledIQRequest event.
        /// </summary>
        /// <param name="sender">
        /// The PacketHandler object that sent this event 
        /// </param>
        /// <param name="args">
        /// The arguments from the event
        /// </param>
        public delegate void AfterHandledIQRequestEventHandler(IQPacketHandlerBase sender, IQHandledEventArgs args);

        /// <summary>
        /// Initializes a new instance of the IQPacketHandler class.
        /// </summary>
        /// <param name="owningGateway">The Gateway object to which this packet handler belongs</param>
        public IQPacketHandlerBase(InProcessGatewayBase owningGateway)
            : base(owningGateway) {
        }

        /// <summary>
        /// Provides the basic implementation
        /// that can either act as an inbound or
        /// outbound IQ Handler.
        /// An implementation of IQ handler
        /// that performs actions and responds
        /// to an IQ packet with just one response
        /// of the type <code>IQResultPacket</code>.
        ///
        /// This would server most use cases, except for a few cases like
        /// disco/info,disco/items and private storage 49.
        /// </summary>
        /// <param name="pt">The IQ Packet received</param>
        protected void BasicIQRequestHandler(PacketTransaction pt) {
            // The cast assumes handlers are only registered for IQ packet types; any other packet
            // type throws an invalid cast here.
            IQPacket p = (IQPacket)pt.Packet;

            try {
                // Invalid packets are answered with a bad-request error and go no further; the
                // finally block still marks the transaction handled.
                if (!p.IsValidIQPacket()) {
                    SessionManager.Server.
                        HandleException(new BadRequestPacketException("Invalid IQ Packet", p));
                    return;
                }
                // Packets from another server go straight to inbound handling with the S2S flag
                // set; local packets are first checked for a remote destination.
                if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager)) {
                    InboundBasicIQRequestHandler(p, true);
                } else {
                    OutboundBasicIQRequestHandler(p);
                }
            } catch (PacketException ex) {
                // Only packet and stream errors are caught here; any other exception passes
                // through the finally block and up to the caller.
                SessionManager.Server.HandleException(ex);
                if (WTrace.TraceEnabled) {
                    WTrace.TraceWarning("IQ Request Handling", MyType,
                        "Packet Error '{0}' occurred while processing IQ Packet: {1}",
                        ex, p);
                }
            } catch (StreamException ex) {
                SessionManager.Server.HandleException(ex);
                if (WTrace.TraceEnabled) {
                    WTrace.TraceWarning("IQ Request Handling", MyType,
                        "Stream Error '{0}'occurred while processing IQ Packet: {1}",
                        ex, p);
                }
            } finally {
                // This runs on every path, including the early return for invalid packets, so the
                // transaction is never left unhandled.
                pt.SetHandledTrueAllowFalse();
            }
        }
        /// <summary>
        /// Inbound requests destined for initial 'to' Gateway.
        /// </summary>
        protected virtual IQResultPacket InboundIQRequestToServer(IQPacket p) {
            // Default for handlers that do not answer server-addressed requests: an error is
            // raised and null is returned, so nothing is sent.
            SessionManager.
                Server.HandleException(
                    new FeatureNotImplementedPacketException("Not Implemented", p));
            return null;
        }

        /// <summary>
        /// Indicates an inbound IQ request to a non resource JID
        /// </summary>
        /// <param name="p">the IQ Packet</param>
        /// <returns>Implemented handler responds with Packet or not</returns>
        protected virtual IQResultPacket InboundIQRequestToLocalUserNoResource(IQPacket p) {
            SessionManager
                .Server.HandleException(
                    new FeatureNotImplementedPacketException("Not Implemented", p));
            return null;
        }

        /// <summary>
        /// Indicates an inbound IQ request to a JID with a resource on the local server cluster
        /// </summary>
        /// <param name="p">the IQ Packet</param>
        /// <returns>Implemented handler responds with Packet or not</returns>
        protected virtual IQResultPacket InboundIQRequestToLocalUserWithResource(IQPacket p) {
            SessionManager
                .Server.HandleException(
                    new FeatureNotImplementedPacketException("Not Implemented", p));
            return null;
        }

        /// <summary>
        /// An indication of an inbound IQ request to the server with a resource specified.
        /// </summary>
        /// <param name="p">The iq packet</param>
        /// <returns>the implemented handler returns a Result Packet or not</returns>
        protected virtual IQResultPacket InboundIQRequestToServerWithResource(IQPacket p) {
            // A resource-only address has no user to resolve, so the default answer is
            // item-not-found rather than not-implemented.
            SessionManager
                .Server.HandleException(
                    new ItemNotFoundPacketException("Unknown JID", p));
            return null;
        }

        /// <summary>
        /// Handles all inbound IQ  Base
        /// packets.  by determining 
        /// whether they are meant for routing or the gateway and 
        /// then sending them to the appropriate handler.
        /// </summary>
        /// <param name="p">The IQ Packet</param>
        /// <param name="isFromS2Sconnection">Is this packet from a S2SConnection</param>
        private void InboundBasicIQRequestHandler(IQPacket p, bool isFromS2Sconnection) {
            // This stays null when nothing is sent, and the after-handled event then reports a
            // null result.
            IQResultPacket iqr = null;
            // With no 'to', the request is treated as addressed to the server. The domain is taken
            // from the receiving socket so that handlers see a complete address.
            if (!p.HasToAttribute()) {
                // to the server, someone could have sent this to someone without knowing its' JID
                p.To.Server = SessionManager.GetDomain(p.SocketID);
                iqr = InboundIQRequestToServer(p);
                if (iqr != null) {
                    if (!isFromS2Sconnection) {
                        // A locally received request is answered on the socket it came in on. For
                        // S2S requests, -1 leaves the socket to be chosen by routing.
                        iqr.SocketID = p.SocketID;
                    }
                    else {
                        iqr.SocketID = -1;
                    }
                    // Copying the request ID lets the sender match the result to its request.
                    iqr.ID = p.ID;
                    SendAndForget(iqr);
                }
            } else if (p.To.IsBareJID()) {
                // To the server, via bare JID.  e.g. node@host
                iqr = InboundIQRequestToLocalUserNoResource(p);
                if (iqr != null) {
                    if (!isFromS2Sconnection) {
                        iqr.SocketID = p.SocketID;
                    }
                    else {
                        iqr.SocketID = -1;
                    }
                    iqr.ID = p.ID;
                    SendAndForget(iqr);
                }
            } else if (p.To.IsFullJID()) {
                // to a user and a resource
                // NOTE: We only route to the user
                /* we are dealing with a user
                 * Two possibilities exist:
                 * a) it a client sent this, in which case,
                 *    we should translate the To & From element
                 *    fully-qualify 'node@host(/resource)'
                 *    or
                 * b) it was sent from elsewhere already translated,
                 *    therefore the target is a local cluster
                 *    and we should send it on.
                 */
                if (Gateway.IsDefaultPacketHandler) {
                    //  b) 
                    if (SessionManager.IsJIDLocalToCluster(p.To)) {
                        // Only a local session that is online and available gets the packet. Any
                        // other case gets service-unavailable, and the request is not queued.
                        if (SessionManager.IsJIDOnlineAndAvailable(p.To)) {
                            p.SocketID = SessionManager.GetSocketID(p.To);
                            SendAndForget(p);
                        }
                        else {
                            SessionManager.Server.HandleException(new ServiceUnavailablePacketException(string.Empty, p));
                        }
                    }
                    else {
                        //  a)
                        // this doesn't belong to us, and nobody else handles it.
                        // error back saying the JID is not known
                        if (WTrace.TraceEnabled) {
                            WTrace.TraceWarning("IQ Routing", MyType, "Received request for unknown user.");
                        }
                        // An unknown user gets service-unavailable rather than item-not-found,
                        // matching the offline case above.
                        SessionManager.Server.HandleException(new ServiceUnavailablePacketException(string.Empty, p));
                    }
                }
                else {
                    // our SessionManager is acting as a packet switch.
                    if (!Gateway.HandlesDirectlyAddressedFullyQualifiedJIDSWithoutRouting) {
                        // our context is inbound packets intended to be translated as if they were done by jabber users.
                        TranslateJIDsAndRoute(p);
                    } else {
                        // we don't perform our own routing, and dealing with a user at this server or at some other server
                        iqr = InboundIQRequestToLocalUserWithResource(p);
                        if (iqr != null) {
                            if (!isFromS2Sconnection) {
                                iqr.SocketID = p.SocketID;
                            }
                            else {
                                iqr.SocketID = -1;
                            }
                            iqr.ID = p.ID;
                            SendAndForget(iqr);
                        }
                    }
                }
            } else if (p.To.IsServerJID()) {
                // to the node@host
                if (SessionManager.IsDomainSupported(p.To.Server)) {
                    // A server JID should never carry a resource, so one is rejected as malformed
                    // before any handler is called.
                    if (p.To.HasResource) {
                        SessionManager.Server.HandleException(new JIDMalformedPacketException("Resource Forbidden", p));
                    } else {
                        iqr = InboundIQRequestToServer(p);
                        if (iqr != null) {
                            if (!isFromS2Sconnection) {
                                iqr.SocketID = p.SocketID;
                            }
                            else {
                                iqr.SocketID = -1;
                            }
                            iqr.ID = p.ID;
                            SendAndForget(iqr);
                        }
                    }
                }
                else {
                    /* if we are handling inbound, and from another server
                     * the node@host should only specify the host in 'to'.
                     * a server hit directly with a JID results in the host being used in place of
                     * the 'to'.
                     * other domains should be ignored
                     */
                    if (WTrace.TraceEnabled) {
                        // Requests for domains this server does not host are dropped with only a
                        // trace and no error reply.
                        WTrace.TraceWarning("IQ Routing", MyType, "Received inappropriate S2S Request on Inbound handler");
                    }
                }
            } else if (p.To.HasResource && !p.To.HasNode) { //if TO==/resource
                // to the server directly, but addressed with a resource only
                iqr = InboundIQRequestToServerWithResource(p);
                if (iqr != null) {
                    if (!isFromS2Sconnection) {
                        iqr.SocketID = p.SocketID;
                    }
                    else {
                        iqr.SocketID = -1;
                    }
                    iqr.ID = p.ID;
                    SendAndForget(iqr);
                }
            } else {// Black book is the addressing scheme
                // Any address that matches none of the shapes above is rejected as malformed.
                SessionManager.
                    Server.HandleException(
                        new JIDMalformedPacketException("Unknown Addressing Scheme", p));
            }
            // This event fires on every path out of the addressing tests, including the error
            // paths, with the result or null.
            if (AfterHandledIQRequest != null) {
                AfterHandledIQRequest(this, new IQHandledEventArgs(p, iqr));
            }
        }

        private void OutboundBasicIQRequestHandler(IQPacket p) {
            // A 'to' address on a served domain is handled locally as if it were inbound, and any
            // other domain is sent on to the remote site unchanged.
            if (p.HasToAttribute()) {
                if (SessionManager.IsDomainSupported(p.To.Server)) {
                    InboundBasicIQRequestHandler(p, false);
                }
                else {
                    // Send to a remote site.
                    SendAndForget(p);
                    if (AfterHandledIQRequest != null) {
                        // For forwarded requests the event gets the packet itself as the result,
                        // since no reply exists yet.
                        AfterHandledIQRequest(this, new IQHandledEventArgs(p, p));
                    }
                }
            }
            else {
                // Sent from teh client
                InboundBasicIQRequestHandler(p, false);
            }
        }

        /// <summary>
        /// Provides the basic implementation
        /// that can either act as an inbound or
        /// outbound IQ Handler.
        /// An implementation of IQ handler
        /// that performs actions and responds
        /// to an IQ packet with just one response
        /// of the type <code>IQResultPacket</code>.
        ///
        /// This would server most use cases, except for a few cases like
        /// disco/info,disco/items and private storage 49.
        /// </summary>
        /// <param name="pt">The IQ Packet received</param>
        protected void BasicIQResponseHandler(PacketTransaction pt) {
            // Responses use the same validation, error trapping and handled marking as requests.
            IQPacket iq = (IQPacket)pt.Packet;

            try {
                if (!iq.IsValidIQPacket()) {
                    SessionManager.Server.
                        HandleException(new BadRequestPacketException("Invalid IQ Packet", iq));
                    return;
                }
                if (S2SGateway.IsPacketFromS2SConnection(iq, SessionManager)) {
                    InboundBasicIQResponseHandler(iq);
                }
                else {
                    OutboundBasicIQResponseHandler(iq);
                }
            } catch (PacketException ex) {
                SessionManager.Server.HandleException(ex);
                if (WTrace.TraceEnabled) {
                    WTrace.TraceWarning("IQ Request Handling", MyType,
                        "Packet Error '{0}' occurred while processing IQ Packet: {1}",
                        ex, iq);
                }
            } catch (StreamException ex) {
                SessionManager.Server.HandleException(ex);
                if (WTrace.TraceEnabled) {
                    WTrace.TraceWarning("IQ Request Handling", MyType,
                         "Stream Error '{0}' occurred while processing IQ Packet: {1}",
                         ex, iq);
                }
            } finally {
                pt.SetHandledTrueAllowFalse();
            }
        }
        private void InboundBasicIQResponseHandler(IQPacket p) {
            if (Gateway.IsDefaultPacketHandler) {
                // Responses only need the recipient to be online; they do not have to be available
                // as requests do.
                if (SessionManager.IsJIDLocallyOnline(p.To)) {
                    p.SocketID = SessionManager.GetSocketID(p.To);
                    SendAndForget(p);
                } else {
                    SessionManager
                        .Server.HandleException(
                            new ServiceUnavailablePacketException(string.Empty, p));
                }
            } else {
                TranslateJIDsAndRoute(p);
            }
        }

        private void OutboundBasicIQResponseHandler(IQPacket p) {
            // A response with no 'to' cannot be routed, so it is rejected.
            if (!p.HasToAttribute()) {
                // We need a TO attribute, for a response packet
                SessionManager
                        .Server.HandleException(
                            new BadRequestPacketException("'To' Address is required", p));
                return;
            }
            if (SessionManager.IsDomainSupported(p.To.Server)) {
                InboundBasicIQResponseHandler(p);
            }
            else {
                SendAndForget(p);
            } 
        }
        /// <summary>
        /// Translate JID's and then route.
        /// </summary>
        /// <param name="p">The Packet to send on</param>
        private void TranslateJIDsAndRoute(Packet p) {
            // The packet is only sent when the gateway reports that the address translation
            // succeeded; otherwise it is dropped here.
            if (Gateway.TranslatePacketToFromAddresses(p))
                SendAndForget(p);
        }
    }
}
