/*
 * Sends and receives presence stanzas, counting each one in performance counters and building the
 * prototype tree the base factory uses to recognise incoming presence packets. Outgoing packets go
 * through the BeginSend overloads, which all end in the four-argument one; incoming packets arrive
 * in OnPacketReceived, which counts them, hands them to the server callback in server mode and
 * then to the base class. The prototype tree is static, created once under a lock and shared by
 * every instance.
 */
namespace Raldatro.DrareTro.Core.Presence
{
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core;
    using Raldatro.DrareTro.Core.Extensions;
    using Raldatro.DrareTro.Core.Extensions.Data.Forms;
    using Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing;
    using Raldatro.DrareTro.Core.MultiUserChat.Presence;
    using Raldatro.Trace;
    using System;
    using System.Threading;

    [TraceableAttribute(TraceLevel.Off, "admin", "The class that is responsible for sending and receiving all presence packets")]
    public class PresencePacketFactory : PacketFactory
    {
        /// <summary>
        /// The four counters are fetched by name from CorePerformanceMonitors and zeroed in the
        /// constructor, so each new factory starts the counts from zero.
        /// </summary>
        private SafePerformanceCounter _PresenceErrorPacketsReceivedCounter;
        private SafePerformanceCounter _PresenceErrorPacketsSentCounter;
        private SafePerformanceCounter _PresencePacketsReceivedCounter;
        private SafePerformanceCounter _PresencePacketsSentCounter;
        /// <summary>
        /// Guards the first creation of the shared prototype tree.
        /// </summary>
        private static object _prototypeLock = new object();
        private static PacketPriorityTree _prototypePackets;
        /// <summary>
        /// Set only by the two-argument constructor; it must be non-null when server mode is on,
        /// since OnPacketReceived calls it without a check.
        /// </summary>
        private OnIncomingPresencePacketDelegate _serverCallback;
        /// <summary>
        /// Fixed to PresencePacket; CanHandlePacketType accepts this type and its subclasses.
        /// </summary>
        private Type _presencePacketType;

        public PresencePacketFactory() : base(new string[] { "presence" })
        {
            this._presencePacketType = typeof(PresencePacket);
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Initializing Presence Packet Factory", base.GetType());
            }
            this._PresencePacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Presence Packets Received");
            this._PresencePacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Presence Packets Sent");
            this._PresenceErrorPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Presence Error Packets Received");
            this._PresenceErrorPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Presence Error Packets Sent");
            this._PresencePacketsReceivedCounter.RawValue = 0;
            this._PresencePacketsSentCounter.RawValue = 0;
            this._PresenceErrorPacketsReceivedCounter.RawValue = 0;
            this._PresenceErrorPacketsSentCounter.RawValue = 0;
        }

        public PresencePacketFactory(bool RunInServerMode, OnIncomingPresencePacketDelegate callback) : this()
        {
            base.ServerMode = RunInServerMode;
            this._serverCallback = callback;
        }

        /// <summary>
        /// Sends with a timeout of 5000 and no callback; the two-argument form adds only the
        /// callback.
        /// </summary>
        public override IAsyncResult BeginSend(Packet packet)
        {
            return this.BeginSend(packet, 5000, null);
        }

        public override IAsyncResult BeginSend(Packet packet, AsyncCallback callback)
        {
            return this.BeginSend(packet, 5000, callback);
        }

        public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback)
        {
            return this.BeginSend(packet, Timeout, callback, null);
        }

        /// <summary>
        /// The sent counter, and for an ErrorResponse also the error counter, are raised before the
        /// base send starts, so a send that later fails is still counted.
        /// </summary>
        public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback, object state)
        {
            this._PresencePacketsSentCounter.Increment();
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Sending Presence Packet of Type {" + packet.GetType().Name + "}", base.GetType());
            }
            if (packet is ErrorResponse)
            {
                this._PresenceErrorPacketsSentCounter.Increment();
            }
            return base.BeginSend(packet, Timeout, callback, state);
        }

        public override bool CanHandlePacketType(Packet p)
        {
            return this.CanHandlePacketType(p.GetType());
        }

        /// <summary>
        /// Accepts PresencePacket itself and any type derived from it; unrelated packet types
        /// return false.
        /// </summary>
        public override bool CanHandlePacketType(Type packetType)
        {
            if (!packetType.IsSubclassOf(this._presencePacketType) && (packetType != this._presencePacketType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers the data form, delay, expiration, paging and addressing extensions only when
        /// none are present, so a factory that already has extensions keeps its own set. The tree
        /// is filled only while it has no root packet, and since it is static the first factory to
        /// call this decides its contents for all.
        /// </summary>
        public override void InitializePacketPriorityTree()
        {
            if (base.Extensions.Count == 0)
            {
                base.AddExtension(new DataCancel());
                base.AddExtension(new DataForm());
                base.AddExtension(new DataResult());
                base.AddExtension(new DataSubmit());
                base.AddExtension(new PacketDelayProperties());
                base.AddExtension(new PacketExpirationProperties());
                base.AddExtension(new RecordLimitAndPagingExtension());
                base.AddExtension(new ExtendedStanzaAddressingExtension());
            }
            if (!this.PrototypePackets.HasRootPackets)
            {
                // GenericPresenceRequest is the single root; available and unavailable presence
                // get their own branches for the occupant, room join and translation service
                // forms, while probe, subscription and error packets hang directly off the root.
                Packet genericRequest = new GenericPresenceRequest();
                this.PrototypePackets.AddRoot(genericRequest);
                Packet availableRequest = new AvailableRequest();
                this.PrototypePackets.AddRelationship(genericRequest, availableRequest);
                this.PrototypePackets.AddRelationship(availableRequest, new OccupantAvailableResponse());
                this.PrototypePackets.AddRelationship(availableRequest, new JoinRoomRequest());
                this.PrototypePackets.AddRelationship(availableRequest, new TranslationServiceAvailableRequest());
                Packet unavailableRequest = new UnavailableRequest();
                this.PrototypePackets.AddRelationship(genericRequest, unavailableRequest);
                this.PrototypePackets.AddRelationship(unavailableRequest, new OccupantUnavailableResponse());
                this.PrototypePackets.AddRelationship(genericRequest, new ProbeRequest());
                this.PrototypePackets.AddRelationship(genericRequest, new SubscribeRequest());
                this.PrototypePackets.AddRelationship(genericRequest, new SubscribedResponse());
                this.PrototypePackets.AddRelationship(genericRequest, new UnsubscribeRequest());
                this.PrototypePackets.AddRelationship(genericRequest, new UnsubscribedResponse());
                this.PrototypePackets.AddRelationship(genericRequest, new ErrorResponse());
            }
        }

        /// <summary>
        /// The server callback runs before the base handling, so it sees each packet first; the
        /// cast requires every received packet to be a PresencePacket.
        /// </summary>
        protected override void OnPacketReceived(Packet receivedPacket)
        {
            this._PresencePacketsReceivedCounter.Increment();
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Received Presence Packet of Type {" + receivedPacket.GetType().Name + "}", base.GetType());
            }
            if (receivedPacket is ErrorResponse)
            {
                this._PresenceErrorPacketsReceivedCounter.Increment();
            }
            if (base.ServerMode)
            {
                this._serverCallback((PresencePacket)receivedPacket);
            }
            base.OnPacketReceived(receivedPacket);
        }

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the tree exists, and
        /// the inner one keeps two threads that both saw null from each creating a tree.
        /// </summary>
        public override PacketPriorityTree PrototypePackets
        {
            get
            {
                if (_prototypePackets == null)
                {
                    object obj2;
                    Monitor.Enter(obj2 = _prototypeLock);
                    try
                    {
                        if (_prototypePackets == null)
                        {
                            _prototypePackets = new PacketPriorityTree();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(obj2);
                    }
                }
                return _prototypePackets;
            }
        }

        public delegate void OnIncomingPresencePacketDelegate(PresencePacket p);
    }
}
