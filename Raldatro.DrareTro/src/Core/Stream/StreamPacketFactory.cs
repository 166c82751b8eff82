namespace Raldatro.DrareTro.Core.Stream {
   using System;
   using System.Threading;
   using Raldatro.Trace;
   using Raldatro.DrareTro.Base;

   #pragma warning disable 1591
   /// <summary>
   /// The class that is responsible for sending and receiving all stream packets
   /// </summary>
   [Traceable(TraceLevel.Error, "admin", "The class that is responsible for sending and receiving all stream packets")]
   public class StreamPacketFactory : PacketFactory {
      private Type _myType;

      private static object _prototypeLock = new object();
      private static PacketPriorityTree _prototypePackets;
      private OnIncomingStreamPacketDelegate _serverCallback;
      private SafePerformanceCounter _StreamErrorPacketsReceivedCounter;
      private SafePerformanceCounter _StreamErrorPacketsSentCounter;
      private SafePerformanceCounter _StreamPacketsReceivedCounter;
      private SafePerformanceCounter _StreamPacketsSentCounter;
      private Type _streamPacketType;

      /// <summary>
      /// These names are the stream-level elements this factory is registered for besides stream
      /// open and close.
      /// </summary>
      public StreamPacketFactory() : base(new[] { "stream:error", "stream:features" }) {
         _streamPacketType = typeof(StreamPacket);
         _myType = GetType();
         Init();
      }

      /// <summary>
      /// In server mode every received packet is passed to the callback. That callback must not be
      /// null and is invoked before the base class processes the packet.
      /// </summary>
      public StreamPacketFactory(bool RunInServerMode, OnIncomingStreamPacketDelegate callback)
         : base(new[] { "stream:error", "stream:features" }) {
         _streamPacketType = typeof(StreamPacket);
         ServerMode = RunInServerMode;
         _myType = GetType();
         Init();
         _serverCallback = callback;
      }

      /// <summary>
      /// Prefixed stream elements arriving alone lack the xmlns:stream declaration and would fail
      /// to parse. The declaration is inserted before whichever comes first, "/&gt;" or "&gt;", so
      /// that for example "&lt;stream:error/&gt;" becomes "&lt;stream:error
      /// xmlns:stream='...'/&gt;".
      /// </summary>
      private void AddStreamNamespaceDeclaration(ref string XML) {
         if (XML.IndexOf("xmlns:stream=") == -1) {
            int firstClose = XML.IndexOf(">");
            int selfClose = XML.IndexOf("/>");
            int position = 0;
            if (selfClose != -1 && selfClose < firstClose) {
               position = selfClose;
            } else {
               position = firstClose;
            }
            XML = XML.Insert(position, " xmlns:stream='http://etherx.jabber.org/streams'");
         }
      }

      /// <summary>
      /// sends the given packet async
      /// </summary>
      /// <param name="packet">packet to send</param>
      /// <returns>asyncresult for the send operation</returns>
      public override IAsyncResult BeginSend(Packet packet) {
         // The default timeout is 5000, which base.BeginSend receives unchanged.
         return (BeginSend(packet, 5000, null));
      }

      /// <summary>
      /// sends the given packet async
      /// </summary>
      /// <param name="packet">packet to send</param>
      /// <param name="Callback">user provided callback to invoke after the send operation completes</param>
      /// <returns>asyncresult for the send operation</returns>
      public IAsyncResult BeginSend(Packet packet, AsyncCallback Callback) {
         return (BeginSend(packet, 5000, Callback));
      }

      /// <summary>
      /// sends the given packet async
      /// </summary>
      /// <param name="packet">packet to send</param>
      /// <param name="Timeout">timeout length for the packet</param>
      /// <param name="Callback">user provided callback to invoke after the send operation completes</param>
      /// <returns>asyncresult for the send operation</returns>
      public IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback Callback) {
         return (BeginSend(packet, Timeout, Callback, null));
      }

      /// <summary>
      /// sends the given packet async
      /// </summary>
      /// <param name="packet">packet to send</param>
      /// <param name="Timeout">timeout length for the packet</param>
      /// <param name="Callback">user provided callback to invoke after the send operation completes</param>
      /// <param name="State">user provided parameters for the callback</param>
      /// <returns>asyncresult for the send operation</returns>
      public IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback Callback, object State) {
         // perf counters for uptime
         _StreamPacketsSentCounter.Increment();
         if (WTrace.TraceEnabled) {
            WTrace.TraceInfo(Category, _myType, "Sending Stream Packet of Type {0}", packet.GetType().Name);
         }

         if (packet is StreamErrorResponse) {
            _StreamErrorPacketsSentCounter.Increment();
         }
         return (base.BeginSend(packet, Timeout, Callback, State));
      }

      /// <summary>
      /// Overrides PacketFactory.CanHandlePacketType
      /// </summary>
      /// <param name="p">packet instance to check</param>
      /// <returns>true if this type can handle the packet otherwise false</returns>
      public override bool CanHandlePacketType(Packet p) {
         return CanHandlePacketType(p.GetType());
      }


      /// <summary>
      /// Overrides PacketFactory.CanHandlePacketType
      /// </summary>
      /// <param name="packetType">packet type to check</param>
      /// <returns>true if this type can handle the packet otherwise false</returns>
      public override bool CanHandlePacketType(Type packetType) {
         if (!((packetType.IsSubclassOf(_streamPacketType)) || packetType == _streamPacketType)) {
            return (false);
         }
         return (true);
      }

      private void Init() {
         if (WTrace.TraceEnabled) {
            WTrace.TraceVerbose(Category, _myType, "Initializing Stream Packet Factory");
         }

         _StreamPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Stream Packets Received");
         _StreamPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Stream Packets Sent");
         _StreamErrorPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Stream Error Packets Received");
         _StreamErrorPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Stream Error Packets Sent");

         // Every new factory zeroes the shared counters, so counts restart whenever a factory is
         // constructed.
         _StreamPacketsReceivedCounter.RawValue = 0;
         _StreamPacketsSentCounter.RawValue = 0;
         _StreamErrorPacketsReceivedCounter.RawValue = 0;
         _StreamErrorPacketsSentCounter.RawValue = 0;
      }

      /// <summary>
      ///	Populate this packet factory's prototype tree with all of the prototype packets for this factory
      ///	Note that each session that is managed by the session manager has its own prototype tree.  This
      ///	method is actually calling Prototypes.AddRelationship, and Prototypes.AddRootNode
      /// </summary>
      public override void InitializePacketPriorityTree() {
         // The tree is static and shared, so only the first factory fills it. The HasRootPackets
         // check stops the roots being added twice.
         if (!PrototypePackets.HasRootPackets) {
            StreamErrorResponse errorResponse = new StreamErrorResponse();
            PrototypePackets.AddRoot(errorResponse.ToPacket);

            StreamFeaturesResponse featuresResponse = new StreamFeaturesResponse();
            PrototypePackets.AddRoot(featuresResponse.ToPacket);

            // create the base packet which is used for 90% of stream packets
            CloseStreamRequest closeStreamPacket = new CloseStreamRequest();
            PrototypePackets.AddRoot(closeStreamPacket.ToPacket);

            // associate the stream open packets with it
            OpenStreamRequest openStreamRequest = new OpenStreamRequest();
            // Open request and response are registered as children of the close packet, so they
            // are tried after it. The dialback packets are in turn children of open request and
            // response.
            PrototypePackets.AddRelationship(closeStreamPacket.ToPacket, openStreamRequest.ToPacket);

            OpenStreamResponse openStreamResponse = new OpenStreamResponse();
            PrototypePackets.AddRelationship(closeStreamPacket.ToPacket, openStreamResponse.ToPacket);

            // dialback stuff
            DialbackOpenStreamRequest dialbackRequest = new DialbackOpenStreamRequest();
            DialbackOpenStreamResponse dialbackResponse = new DialbackOpenStreamResponse();
            PrototypePackets.AddRelationship(openStreamRequest.ToPacket, dialbackRequest.ToPacket);
            PrototypePackets.AddRelationship(openStreamResponse.ToPacket, dialbackResponse.ToPacket);

         }
      }

      /// <summary>
      /// Overrides PacketFactory.OnPacketRecieved
      /// </summary>
      protected override void OnPacketReceived(Packet receivedPacket) {
         // perf counters for uptime
         _StreamPacketsReceivedCounter.Increment();
         if (WTrace.TraceEnabled) {
            WTrace.TraceInfo(Category, _myType, "Received Stream Packet of Type {0}", receivedPacket.GetType().Name);
         }

         if (receivedPacket is StreamErrorResponse) {
            _StreamErrorPacketsReceivedCounter.Increment();
         }

         if (ServerMode) {
            _serverCallback((StreamPacket)receivedPacket);
         }
         base.OnPacketReceived(receivedPacket);
      }

      // called when the complete stream close tag is received - not when a partial packet is recieved.
      /// <summary>
      /// Overrides PacketFactory.StreamClose
      /// </summary>
      protected override void StreamClose(string XMLStream, long socketID) {
         string PacketXML = null;

         // Each special marker string maps to one close reason; any other text becomes
         // UnknownClose. In every case a CloseStreamRequest is passed on as if it had been
         // received.
         if (XMLStream.Equals("</stream:stream>")) {
            PacketXML = new CloseStreamRequest(ConnectionCloseReason.SessionStreamClosed).GetXML();
            base.XMLPacketReceived(PacketXML, socketID);
            return;
         }

         if (XMLStream.Equals("<error/>")) {
            PacketXML = new CloseStreamRequest(ConnectionCloseReason.UnexpectedDisconnect).GetXML();
            base.XMLPacketReceived(PacketXML, socketID);
            return;
         }

         if (XMLStream.Equals("<zeroBytesReceived/>")) {
            PacketXML = new CloseStreamRequest(ConnectionCloseReason.ConnectionTerminated).GetXML();
            base.XMLPacketReceived(PacketXML, socketID);
            return;
         }

         PacketXML = new CloseStreamRequest(ConnectionCloseReason.UnknownClose).GetXML();
         base.XMLPacketReceived(PacketXML, socketID);
      }

      /// <summary>
      /// Overrides PacketFactory.StreamOpen
      /// </summary>
      protected override void StreamOpen(string XMLStream, long socketID) {
         //hack
         AddStreamNamespaceDeclaration(ref XMLStream);

         // hack
         string streamClose = XMLStream + "</stream:stream>";
         base.XMLPacketReceived(streamClose, socketID);
      }


      /// <summary>
      /// Overrides PacketFactory.XMLPacketReceived
      /// </summary>
      protected override void XMLPacketReceived(string XMLPacket, long socketID) {
         //hack
         AddStreamNamespaceDeclaration(ref XMLPacket);
         base.XMLPacketReceived(XMLPacket, socketID);
      }

      /// <summary>
      /// Use of prototype packets in this factory, forces a prototype factory object to be instantiated for each of the classes extending this one.
      /// The net effect is that the Load() method is then called multiple times given a single iteration of the process nomal execution - resulting
      /// in large initialization time. By extending this virtual property, subclasses are open to override this property, and return their own static
      /// reference, so only one instance is utilized across all child classes
      /// </summary>
      /// <returns>packet priority tree of prototype packets, arranged in a priority order based on matching</returns>
      public override PacketPriorityTree PrototypePackets {
         get {
            // Double-checked creation under a lock gives one shared tree across all instances and
            // subclasses that don't override this property.
            if (null == _prototypePackets) {
               lock (_prototypeLock) {
                  if (null == _prototypePackets) {
                     _prototypePackets = new PacketPriorityTree();
                  }
               }
            }

            return (_prototypePackets);
         }
      }

      public delegate void OnIncomingStreamPacketDelegate(StreamPacket p);
   }
   #pragma warning restore 1591
}
