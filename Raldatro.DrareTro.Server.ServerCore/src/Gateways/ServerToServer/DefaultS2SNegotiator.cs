/*
 * Routes incoming server-to-server negotiation packets by runtime type to private ProcessPacket
 * overloads. Stream-open packets are answered with a DialbackOpenStreamResponse carrying a fresh
 * GUID, which also becomes the socket's StreamId, when dialback is enabled. Dialback key packets
 * set the socket's Mode to Dialback and are handed to IncomingDialbackNegotiator. The two
 * stream-open request overloads hold the socket's SyncRoot and act only while
 * StreamNegotiationAllowed is true. The class is static-only, and a packet of any other type is
 * ignored.
 */
using System;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
	[Traceable(TraceLevel.High, "admin", "Default S2S Auth Negotiator")]
	public sealed class DefaultS2SNegotiator
	{
        private DefaultS2SNegotiator()
        {
        }


        /// <summary>
        /// The first matching type test wins. Each WConvert call yields a statically typed value,
        /// so overload resolution binds to the specific private overload; passing p as a Packet
        /// would call this method again endlessly.
        /// </summary>
        static public void ProcessPacket(IncomingS2SSocket incomingSocket, Packet p, PacketTransaction pt)
        {
            if (p is DialbackOpenStreamRequest)
            {
                ProcessPacket(incomingSocket, Raldatro.DrareTro.Core.WConvert.ToDialbackOpenStreamRequest(p), pt);
                return;
            }   
            
            if (p is DialbackOpenStreamResponse)
            {
                ProcessPacket(incomingSocket, Raldatro.DrareTro.Core.WConvert.ToDialbackOpenStreamResponse(p), pt);
                return;
            }
            
            if (p is InitiateDialbackRequest)
            {
                ProcessPacket(incomingSocket, Raldatro.DrareTro.Core.WConvert.ToInitiateDialbackRequest(p), pt);
                return;
            }

            if (p is VerifyDialbackKeyRequest)
            {
                ProcessPacket(incomingSocket, Raldatro.DrareTro.Core.WConvert.ToVerifyDialbackKeyRequest(p), pt);
                return;
            }  
            
            if (p is OpenStreamRequest)
            {
                ProcessPacket(incomingSocket, Raldatro.DrareTro.Core.WConvert.ToOpenStreamRequest(p), pt);
                return;
            }

        }


        static private void ProcessPacket(IncomingS2SSocket incomingSocket, DialbackOpenStreamRequest p, PacketTransaction pt)
        {
            // The lock is reentrant, so the disabled branch below can call the OpenStreamRequest
            // overload, which takes the same SyncRoot, without deadlocking.
            lock(incomingSocket.SyncRoot)
            {
                if (incomingSocket.StreamNegotiationAllowed)
                {
                    if (incomingSocket.Configuration.Dialback.Enabled)
                    {
                        //-- send a stream response with an id
                        DialbackOpenStreamResponse osResponse = 
                            new DialbackOpenStreamResponse(p.SocketID, Guid.NewGuid().ToString());


                        //-- assign the new stream ID to the socket

                        incomingSocket.StreamId = osResponse.ID;

                        // StreamId is assigned before sending, so the socket already holds the ID
                        // when the peer's reply comes back.
                        incomingSocket.TrySendStream(osResponse, true);
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose("s2s", _myType, "Ignoring dialback open stream request and using XMPP/SASL instead because dialback is not enabled.");
                        }

                        // The request is rewritten as an XMPP 1.0 server-namespace stream open
                        // with the same socket, To and From. With dialback disabled, that overload
                        // reaches its own disabled branch, traces again and sends nothing.
                        OpenStreamRequest openStreamRequest = new OpenStreamRequest(p.SocketID, p.To, StreamNamespaceEnum.Server, "1.0");
                        openStreamRequest.SocketID = p.SocketID;
                        openStreamRequest.From = p.From;

                        pt.Packet = p;

                        ProcessPacket(incomingSocket, openStreamRequest, pt);
                    }
                }
            }
        }


        /// <summary>
        /// Unlike the request overloads, this one takes no lock and checks neither
        /// StreamNegotiationAllowed nor the dialback setting; it always issues a new ID and sends
        /// it.
        /// </summary>
        static private void ProcessPacket(IncomingS2SSocket incomingSocket, DialbackOpenStreamResponse p, PacketTransaction pt)
        {
            //-- send a stream response with an id
            DialbackOpenStreamResponse osResponse = new DialbackOpenStreamResponse(p.SocketID, Guid.NewGuid().ToString());

            //-- assign the new stream ID to the socket
            incomingSocket.StreamId = osResponse.ID;

            incomingSocket.TrySendStream(osResponse, true);
        }


        static private void ProcessPacket(IncomingS2SSocket incomingSocket, InitiateDialbackRequest p, PacketTransaction pt)
        {
            // Mode is set first, so the socket is already in dialback mode when
            // IncomingDialbackNegotiator processes the packet.
            incomingSocket.Mode = S2SAuthenticationMode.Dialback;
            IncomingDialbackNegotiator.ProcessPacket(incomingSocket, (Packet)p, pt);
        }

        static private void ProcessPacket(IncomingS2SSocket incomingSocket, VerifyDialbackKeyRequest p, PacketTransaction pt)
        {
            incomingSocket.Mode = S2SAuthenticationMode.Dialback;
            IncomingDialbackNegotiator.ProcessPacket(incomingSocket, (Packet)p, pt);
        }


        static private void ProcessPacket(IncomingS2SSocket incomingSocket, OpenStreamRequest p, PacketTransaction pt)
        {
            lock (incomingSocket.SyncRoot)
            {
                if (incomingSocket.StreamNegotiationAllowed)
                {
                    // With dialback enabled, even a plain XMPP stream open is answered with a
                    // dialback stream response.
                    if (incomingSocket.Configuration.Dialback.Enabled)
                    {
                        //-- send a stream response with an id
                        DialbackOpenStreamResponse osResponse =
                            new DialbackOpenStreamResponse(p.SocketID, Guid.NewGuid().ToString());

                        //-- assign the new stream ID to the socket
                        incomingSocket.StreamId = osResponse.ID;

                        incomingSocket.TrySendStream(osResponse, true);
                    }
                    else
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose("s2s", _myType, "Ignoring dialback open stream request and using XMPP/SASL instead because dialback is not enabled.");
                        }
                        // Nothing is sent here; as in ServerStreamHandler with SASL enabled, the
                        // stream is left to XMPP/SASL.
                    }
                }
            }
        }

    
		static private Type _myType = typeof(DefaultS2SNegotiator);

    }
}
