/*
 * Handles stream-level packets on server-to-server sockets: close requests, stream opens and their
 * responses, dialback opens, stream errors and feature responses. Each negotiation handler
 * converts the transaction's packet to its concrete type and validates the socket ID with the
 * gateway. It then looks the socket up in the S2S socket manager as incoming or outgoing and
 * passes it to DefaultS2SNegotiator for incoming sockets or OutgoingDialbackNegotiator for
 * outgoing ones. Failures are traced when tracing is on and sent to the server's HandleException.
 * XMPP exceptions go unchanged and all others become an internal-server-error stream exception for
 * the socket. Gateway configuration picks between the SASL and dialback paths.
 */
using System;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.Handlers
{
    /// <summary>
    /// Handles packets relating to managing XML streaming over the PCP.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class ServerStreamHandler : PacketHandlerBase
    {
        /// <summary>
        /// Same gateway object passed to the base constructor, kept with its concrete type so
        /// handlers reach the S2S socket manager and ValidateSocket without casting.
        /// </summary>
        private S2SGateway _s2sGateway;
        /// <summary>
        /// Cached runtime type of this handler, passed as the source of the stream-error warning.
        /// </summary>
        private Type _myType;
        /// <summary>
        /// Trace category read once from the server at construction, used for the stream-error
        /// warning.
        /// </summary>
        private string _traceCategory;

        /// <summary>
        /// Constructs a new PacketHandler.
        /// </summary>
        /// <param name="g">The Gateway it handles for.</param>
        public ServerStreamHandler(S2SGateway g)
            : base(g)
        {
            _s2sGateway = g;
            // The gateway's session manager and its server must already be set when this handler
            // is constructed, because their trace category is read here.
            _traceCategory = _s2sGateway.SessionManager.Server.TraceCategory;
            _myType = GetType();
        }

        /// <summary>
        /// Returns the <see cref="S2SGateway"/> this handler is registered with.
        /// </summary>
        public S2SGateway Gateway
        {
            get
            {
                // The cast holds because the only constructor takes an S2SGateway and hands it to
                // the base; handlers use this property to read Configuration.
                return (S2SGateway)base.Gateway;
            }
        }

        #region Close-down stream packets
        /// <summary>
        /// Handles packets of the type <see cref="CloseStreamRequest"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(CloseStreamRequest),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void CloseStreamRequestHandler(PacketTransaction pt)
        {
            // The handled state follows the close result: a successful close marks the transaction
            // handled, and a failed one gets the opposite setting.
            if (_s2sGateway.S2SSocketManager.TryClose(
                XMPPSocket.NullSafeSocketID(pt.Socket), true, false))
            {
                pt.SetHandledTrueAllowFalse();
            }
            else
            {
                pt.SetHandledFalseAllowTrue();
            }
        }

        #endregion

        #region Negotiation packets

        /// <summary>
        /// Handles packets of the type <see cref="OpenStreamRequest"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(OpenStreamRequest),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void OpenStreamRequestHandler(PacketTransaction pt)
        {
            // The conversion runs outside the try, so a failure here bypasses the catch and
            // finally blocks and leaves the handled state untouched; each handler below has the
            // same layout.
            OpenStreamRequest p =
                WConvert.ToOpenStreamRequest(pt.Packet);

            // Only opens in the server stream namespace are handled; any other stream type skips
            // all negotiation and the transaction gets the not-handled setting.
            if (p.StreamType == StreamNamespaceEnum.Server)
            {
                try
                {
                    // Set before validation, so the socket keeps the server namespace even if
                    // ValidateSocket throws.
                    pt.Socket.StreamNamespace = StreamNamespaceEnum.Server;
                    _s2sGateway.ValidateSocket(p.SocketID);
                    // SASL is checked first, so it wins when both SASL and dialback are enabled.
                    // This branch returns without calling a negotiator, and the finally block
                    // still marks the transaction handled.
                    if (Gateway.Configuration.SASL.Enabled)
                    {
                        return;
                    }
                    else if (Gateway.Configuration.Dialback.Enabled)
                    {
                        IncomingS2SSocket s;
                        // An ID that is not a known incoming socket becomes an
                        // InvalidSocketIDException, which the catch blocks below report.
                        if (!_s2sGateway.S2SSocketManager.TryGetIncomingSocket(p.SocketID, out s))
                        {
                            throw new InvalidSocketIDException(p.SocketID);
                        }

                        // Checking StreamNegotiationAllowed and running the negotiator under the
                        // socket's SyncRoot keeps both steps together against other code that
                        // locks the same object. When negotiation is not allowed the open is
                        // dropped but still marked handled.
                        lock (s.SyncRoot)
                        {
                            if (s.StreamNegotiationAllowed)
                            {
                                DefaultS2SNegotiator.ProcessPacket(s, p, pt);
                            }
                        }
                    }
                    else
                    {
                        // With neither SASL nor dialback enabled no negotiation is possible, so an
                        // internal-server-error stream exception is reported for the socket
                        // instead of being thrown.
                        _s2sGateway.SessionManager.Server.HandleException(
                            new InternalServerErrorStreamException(p.SocketID,
                            "Server misconfigured. S2S not available."));
                    }
                }
                catch (XMPPException x)
                {
                    // XMPP exceptions are traced and then passed unchanged to the server's
                    // exception handling; the trace source here is the S2SGateway type, not this
                    // handler.
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError(typeof(S2SGateway),
                            "Error handling negotiation packet on socket {0}: {1}",
                            p.SocketID, x);
                    }
                    SessionManager.Server.HandleException(x);
                }
                catch (Exception x)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError(typeof(S2SGateway),
                            "Error handling negotiation packet on socket {0}: {1}",
                            p.SocketID, x);
                    }
                    // Any other exception is replaced by a generic internal-server-error for the
                    // socket, so its details appear only in the trace output.
                    SessionManager.Server.HandleException(
                        new InternalServerErrorStreamException(p.SocketID));
                }
                finally
                {
                    // Runs after success, the SASL early return and either catch, so every
                    // server-namespace open ends marked handled.
                    pt.SetHandledTrueAllowFalse();
                }
            }
            else
            {
                pt.SetHandledFalseAllowTrue();
            }
        }

        /// <summary>
        /// Handles packets of the type <see cref="OpenStreamResponse"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(OpenStreamResponse),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void OpenStreamResponseHandler(PacketTransaction pt)
        {
            // Open-stream responses are looked up only among outgoing sockets, and the outgoing
            // dialback negotiator receives them whatever the configuration says.
            OpenStreamResponse p =
                WConvert.ToOpenStreamResponse(pt.Packet);

            try
            {
                // Validation comes before the lookup in every handler below; a failure in either
                // step reaches the catch blocks, and the finally block marks the transaction
                // handled in all cases.
                _s2sGateway.ValidateSocket(p.SocketID);
                OutgoingS2SSocket s;
                if (_s2sGateway.S2SSocketManager.TryGetOutgoingSocket(p.SocketID, out s))
                {
                    OutgoingDialbackNegotiator.ProcessPacket(s, p, pt);
                }
                else
                {
                    throw new InvalidSocketIDException(p.SocketID);
                }
            }
            catch (XMPPException x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(x);
            }
            catch (Exception x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(
                    new InternalServerErrorStreamException(p.SocketID));
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handles packets of the type <see cref="StreamErrorResponse"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(StreamErrorResponse),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void StreamErrorResponseHandler(PacketTransaction pt)
        {
            StreamErrorResponse p =
                WConvert.ToStreamErrorResponse(pt.Packet);

            try
            {
                _s2sGateway.ValidateSocket(p.SocketID);
                S2SXmppSocket s;
                // Any S2S socket is accepted here, whether incoming or outgoing.
                if (_s2sGateway.S2SSocketManager.TryGetSocket(p.SocketID, out s))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(_traceCategory, _myType,
                            "Stream Error Received on socket \'{0}\'.", p.SocketID);
                    }

                    // Only outgoing sockets have their queued packets' senders told of a
                    // remote-server-not-found failure, returned to sender. An error on an incoming
                    // socket is only traced, and this handler closes neither kind.
                    if (s is OutgoingS2SSocket)
                    {
                        ((OutgoingS2SSocket)s).NotifySendersOfQueuedPacketsOfConnectionFailure(
                            PacketExceptionTypeEnum.RemoteServerNotFound,
                            PacketExceptionActionTypeEnum.ReturnToSender);
                    }
                }
                else
                {
                    throw new InvalidSocketIDException(p.SocketID);
                }
            }
            catch (XMPPException x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(x);
            }
            catch (Exception x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(
                    new InternalServerErrorStreamException(p.SocketID));
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handles packets of the type <see cref="DialbackOpenStreamRequest"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(DialbackOpenStreamRequest),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void DialbackOpenStreamRequestHandler(PacketTransaction pt)
        {
            DialbackOpenStreamRequest p =
                WConvert.ToDialbackOpenStreamRequest(pt.Packet);

            try
            {
                _s2sGateway.ValidateSocket(p.SocketID);
                IncomingS2SSocket s;
                // Dialback open requests are accepted only on incoming sockets and go to the
                // default negotiator.
                if (_s2sGateway.S2SSocketManager.TryGetIncomingSocket(
                    p.SocketID, out s))
                {
                    DefaultS2SNegotiator.ProcessPacket(s, p, pt);
                }
                else
                {
                    throw new InvalidSocketIDException(p.SocketID);
                }
            }
            catch (XMPPException x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(x);
            }
            catch (Exception x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(
                    new InternalServerErrorStreamException(p.SocketID));
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handles packets of the type <see cref="DialbackOpenStreamResponse"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(DialbackOpenStreamResponse),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void DialbackOpenStreamResponseHandler(PacketTransaction pt)
        {
            DialbackOpenStreamResponse p =
                WConvert.ToDialbackOpenStreamResponse(pt.Packet);

            try
            {
                _s2sGateway.ValidateSocket(p.SocketID);
                OutgoingS2SSocket s;
                // The socket is tried as outgoing first and as incoming second, because this
                // packet type is accepted in both directions.
                if (_s2sGateway.S2SSocketManager.TryGetOutgoingSocket(
                    p.SocketID, out s))
                {
                    // When dialback is disabled on an outgoing socket, a version 1.0
                    // server-namespace OpenStreamResponse is built from this packet's fields and
                    // fed to the negotiator. Negotiation then proceeds as for an ordinary
                    // open-stream response instead of through dialback.
                    if (Gateway.Configuration.Dialback.Enabled)
                    {
                        OutgoingDialbackNegotiator.ProcessPacket(s, p, pt);
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose("s2s",
                                GetType(),
                                "Ignoring dialback open stream request and using XMPP/SASL instead because dialback is not enabled.");
                        }
                        //Send feature request
                        OpenStreamResponse ret =
                            new OpenStreamResponse(p.SocketID,
                                                   p.From,
                                                   p.ID,
                                                   StreamNamespaceEnum.Server);
                        ret.SocketID = p.SocketID;
                        ret.Version = "1.0";
                        ret.To = p.To;
                        pt.Packet = p;

                        OutgoingDialbackNegotiator.ProcessPacket(s, ret, pt);
                    }
                }
                else
                {
                    IncomingS2SSocket i;
                    if (_s2sGateway.S2SSocketManager.TryGetIncomingSocket(p.SocketID, out i))
                    {
                        // On an incoming socket, disabled dialback is reported as an invalid
                        // socket ID, the same error as for an unknown socket.
                        if (Gateway.Configuration.Dialback.Enabled)
                        {
                            DefaultS2SNegotiator.ProcessPacket(i, p, pt);
                        }
                        else
                        {
                            throw new InvalidSocketIDException(p.SocketID);
                        }
                    }
                    else
                    {
                        throw new InvalidSocketIDException(p.SocketID);
                    }
                }
            }
            catch (XMPPException x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(x);
            }
            catch (Exception x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(
                    new InternalServerErrorStreamException(p.SocketID));
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handles packets of the type <see cref="StreamFeaturesResponse"/> received
        /// on a Server-to-Server connection.
        /// </summary>
        /// <param name="pt">The current <see cref="PacketTransaction"/></param>
        [HandlesPacketOfTypeAttribute(
            typeof(StreamFeaturesResponse),
            false, false, false,
            PacketMappingSocketCategoryEnum.Server)]
        protected void StreamFeaturesResponseHandler(PacketTransaction pt)
        {
            StreamFeaturesResponse p =
                WConvert.ToStreamFeaturesResponse(pt.Packet);

            try
            {
                _s2sGateway.ValidateSocket(p.SocketID);
                OutgoingS2SSocket s;
                // This handler only checks that the ID belongs to a known outgoing socket; the
                // features themselves are not passed to a negotiator here.
                if (!_s2sGateway.S2SSocketManager.TryGetOutgoingSocket(
                    p.SocketID, out s))
                {
                    throw new InvalidSocketIDException(p.SocketID);
                }
            }
            catch (XMPPException x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(x);
            }
            catch (Exception x)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError(typeof(S2SGateway),
                        "Error handling negotiation packet on socket {0}: {1}",
                        p.SocketID, x);
                }
                SessionManager.Server.HandleException(
                    new InternalServerErrorStreamException(p.SocketID));
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        #endregion
    }
}
