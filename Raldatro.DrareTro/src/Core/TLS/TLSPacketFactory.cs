using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using System;

namespace Raldatro.DrareTro.Core.TLS
{
    /// <summary>
    /// Sends and receives the starttls, proceed and failure negotiation packets, counting each
    /// direction in performance counters.
    /// </summary>
    [Traceable(TraceLevel.Verbose, "admin", "The class that is responsible for sending and receiving all TLS (Transport Layer Security) negotiation packets")]
    public class TLSPacketFactory : PacketFactory
    {
        public delegate void OnIncomingTLSPacketDelegate( TLSPacket p );
        static PacketPriorityTree _prototypePackets;
        static Object _prototypeLock = new Object();

        private OnIncomingTLSPacketDelegate _serverCallback;

        private SafePerformanceCounter _TLSPacketsReceivedCounter;
        private SafePerformanceCounter _TLSPacketsSentCounter;

        public TLSPacketFactory()
            : base(new string[] { "starttls", "proceed", "failure" })
        {
            if (WTrace.TraceEnabled) WTrace.TraceVerbose("Initializing TLS Packet Factory", this.GetType());

            this._TLSPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("TLS Packets Received");
            this._TLSPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("TLS Packets Sent");

            // Both counters are reset to zero every time a factory is created.
            this._TLSPacketsReceivedCounter.RawValue = 0;
            this._TLSPacketsSentCounter.RawValue = 0;
        }

        /// <summary>
        /// In server mode each received packet is passed to the callback before base handling. A
        /// null callback then throws on the first packet.
        /// </summary>
        public TLSPacketFactory( Boolean RunInServerMode, OnIncomingTLSPacketDelegate callback )
            : this()
        {
            ServerMode = RunInServerMode;
            this._serverCallback = callback;
        }

        private System.Type _tlsPacketType = typeof(TLSPacket);

        public override System.IAsyncResult BeginSend(Packet packet)
        {
            // Defaults to a 5000 timeout when none is given.
            return BeginSend(packet, 5000, null);
        }

        public override System.IAsyncResult BeginSend(Packet packet, System.AsyncCallback CallBack)
        {
            return BeginSend(packet, 5000, CallBack);
        }

        public override System.IAsyncResult BeginSend(Packet packet, int Timeout, System.AsyncCallback CallBack)
        {
            return BeginSend(packet, Timeout, CallBack, null);
        }

        public override System.IAsyncResult BeginSend(Packet packet, int Timeout, System.AsyncCallback CallBack, object State)
        {
            // The sent counter is incremented before the base send, so sends that later fail are
            // still counted.
            this._TLSPacketsSentCounter.Increment();
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo(string.Format("Sending TLS Packet of Type {0}", packet.GetType().Name), this.GetType());
            }

            return base.BeginSend(packet, Timeout, CallBack, State);
        }

        /// <summary>
        /// Returns whether or not the given packet can be handled by this packet factory
        /// </summary>
        /// <param name="p">The packe to test for handling</param>
        /// <returns>Whether or not the packet can be handled by this factory</returns>
        public override Boolean CanHandlePacketType(Packet p)
        {
            return CanHandlePacketType(p.GetType());
        }
        
        /// <summary>
        /// Returns whether or not the given packet can be handled by this packet factory
        /// </summary>
        /// <param name="packetType">The type of packet to test for handling</param>
        /// <returns>Whether or not the packet type can be handled by this factory</returns>
        public override Boolean CanHandlePacketType(Type packetType)
        {
            // Accepts TLSPacket itself and any subclass of it.
            if (!packetType.IsSubclassOf(_tlsPacketType) &&
                packetType != _tlsPacketType)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets up the PrototypePackets object to handle waiting for incoming TLS Packet(s)
        /// </summary>
        public override void InitializePacketPriorityTree()
        {
            // The tree is static and shared by all instances, so the three prototypes are added
            // only when it has no roots yet. This check is not locked.
            if (!PrototypePackets.HasRootPackets)
            {
                Packet startTlsRequest = new StartTLSRequest();
                Packet proceedResponse = new StartTLSProceedResponse();
                Packet abortResponse = new StartTLSAbortResponse();

                PrototypePackets.AddRoot(startTlsRequest);
                PrototypePackets.AddRoot(proceedResponse);
                PrototypePackets.AddRoot(abortResponse);
            }
        }

        protected override void OnPacketReceived(Packet receivedPacket)
        {
            this._TLSPacketsReceivedCounter.Increment();
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo(string.Format("Received TLS Packet of Type {0}", receivedPacket.GetType().Name), this.GetType());
            }

            if (ServerMode)
            {
                // Server mode casts to TLSPacket. Any packet delivered here is assumed to be one.
                _serverCallback((TLSPacket)receivedPacket);
            }

            base.OnPacketReceived(receivedPacket);
        }
        /// <summary>
        /// The Root node of the PrototypePackets has the TLSPacket Request packet as a child
        /// </summary>
        public override PacketPriorityTree PrototypePackets
        {
            get
            {
                // Double-checked creation under a static lock, so only one shared tree is ever
                // assigned.
                if (_prototypePackets == null)
                {
                    lock (_prototypeLock)
                    {
                        if (_prototypePackets == null)
                        {
                            _prototypePackets = new PacketPriorityTree();
                        }
                    }
                }
                return _prototypePackets;
            }
        }
    }
}
