namespace Raldatro.DrareTro.Core.SASL
{
	using System;
	using Raldatro.DrareTro.Base;
	using Raldatro.Trace;

	/// <summary>
	///		This is the class that is responsible for sending and receiving
	///		all SASL packets.
	/// </summary>
	[Traceable(TraceLevel.Verbose, "admin", "The class that is responsible for sending and receiving all SASL "+

	"(Simple Authentication and Security Layer) negotiation packets")]

	public class SASLPacketFactory : PacketFactory
	{
	
		//lock protecting the shared prototype packets
		private static object _prototypeLock = new object();
		
	
		#region Private Members

		//performance counters
		private Raldatro.DrareTro.Base.SafePerformanceCounter _SASLErrorPacketsReceivedCounter;
		/// <summary>
		/// Only the sent and received counters are fetched in the constructor; the two error
		/// counters are never assigned here.
		/// </summary>
		private Raldatro.DrareTro.Base.SafePerformanceCounter _SASLErrorPacketsSentCounter;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _SASLPacketsReceivedCounter;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _SASLPacketsSentCounter;
		
		//server sent/recieved callback
		private OnIncomingSASLPacketDelegate _serverCallback;
		
		/// <summary>
		///		The PacketPriorityTree shared among all instances of this class.
		/// </summary>
		private static PacketPriorityTree _prototypePackets;
		
		//packet type handled by this factory
		private Type _saslPacketType = typeof (SASLPacket);

		#endregion
		
		#region -- Constructors --

		/// <summary>
		///		Constructs the <c>SASLPacketFactory</c> for the SASL child elements
		///		that it will manage.
		/// </summary>
		public SASLPacketFactory() : base(new string[]{"auth", "challenge", "response", 
														 "success", "failure"}) 
		{
			//factory tracing
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose ("Initializing SASL Packet Factory", GetType());

			//performance counters
			_SASLPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("SASL Packets Received");
			_SASLPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("SASL Packets Sent");
			// Resetting RawValue zeroes the shared counters each time a factory is built, so the
			// counts restart from any earlier instance.
			_SASLPacketsReceivedCounter.RawValue = 0;
			_SASLPacketsSentCounter.RawValue = 0;
		}
	
		/// <summary>
		/// Constructs the <c>SASLPacketFactory</c> given just the child packets that it
		/// will manage and the server callback to be invoked when data is received.
		/// </summary>
		/// <param name="RunInServerMode"></param>
		/// <param name="callback"></param>
		public SASLPacketFactory(bool RunInServerMode, OnIncomingSASLPacketDelegate callback) : 
			this() 
		{
			// ServerMode decides whether OnPacketReceived invokes the callback, so a server-mode
			// factory needs a non-null callback.
			this.ServerMode = RunInServerMode;
			_serverCallback = callback;
		}

		#endregion
		
		#region --IBeginSend Implementation--

		/// <summary>
		///		Override the IBeginSend method in AbstractPacketFactory
		/// </summary>
		public override IAsyncResult BeginSend(Packet packet)
		{
			// Every BeginSend overload ends in the four-argument form, so each send is counted and
			// traced exactly once; 5000 is the default timeout.
			return BeginSend(packet, 5000, null);
		}

		/// <summary>
		///		Add-in a convenience method that uses the default response wait timeout.
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="CallBack"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, AsyncCallback CallBack)
		{
			return BeginSend(packet, 5000, CallBack);
		}

		/// <summary>
		///		Calls the BeginSend() method, but initializes it with the appropriate
		///		IPacketFactory object.
		/// </summary>
		public IAsyncResult BeginSend(Packet packet, System.Int32 Timeout, AsyncCallback CallBack)
		{
			return BeginSend(packet, Timeout, CallBack, null);
		}

		/// <summary>
		///		Calls the BeginSend() method, but initializes it with the appropriate
		///		IPacketFactory object.
		/// </summary>
		public IAsyncResult BeginSend(Packet packet, System.Int32 Timeout, AsyncCallback CallBack, 
										System.Object State)
		{
			//send the packet
			this._SASLPacketsSentCounter.Increment();
			// The packet is dereferenced for its type name only when tracing is on, so tracing
			// adds no cost otherwise.
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Sending SASL Packet of Type " + packet.GetType().Name, GetType());
	
			return base.BeginSend(packet, Timeout, CallBack, State);
		}
		

	
		#endregion

		#region -- CanHandlePacketType --

		/// <summary>
		///		Determines if the <see cref="PacketFactory"/> can handle the <see cref="Type"/>
		///		of the <see cref="Packet"/>.
		/// </summary>
		/// <param name="p">the <c>Packet</c> to check handling properties for</param>
		/// <returns><c>true</c> if registered packet type</returns>
		public override bool CanHandlePacketType(Packet p)
		{
			return CanHandlePacketType(p.GetType());
		}
		
		/// <summary>
		///		Determines if the <see cref="PacketFactory"/> can handle the <see cref="Type"/>.
		/// </summary>
		/// <param name="packetType">packet type to check</param>
		/// <returns><c>true</c> if registered packet type</returns>
		public override bool CanHandlePacketType(System.Type packetType)
		{
			// Accepts SASLPacket itself or any subclass; IsSubclassOf alone would reject the exact
			// base type.
			if (!packetType.IsSubclassOf(_saslPacketType) &&
					packetType != _saslPacketType)
				return false;
			else 
				return true;
		}

		#endregion
	
		#region -- InitializePacketPriorityTree --

		/// <summary>
		///		Creates the shared prototype packets used by the <see cref="SASLPacketFactory"/>.
		/// </summary>
		public override void InitializePacketPriorityTree()
		{
			// The tree is static and shared by all instances, so this check keeps a second factory
			// from adding duplicate roots.
			if (!this.PrototypePackets.HasRootPackets) {
				//add SASL prototype packets
				PrototypePackets.AddRoot( new SASLMechanismRequest());
				PrototypePackets.AddRoot( new SASLChallengeResponse());
				PrototypePackets.AddRoot( new SASLResponse());
				PrototypePackets.AddRoot( new SASLSuccessResponse());
				PrototypePackets.AddRoot( new SASLFailureResponse());
				PrototypePackets.AddRoot( new SASLAbortRequest());
			}
		}

		#endregion

		#region -- OnPacketReceived --

		/// <summary>
		///		On packet received override
		/// </summary>
		/// <param name="receivedPacket"></param>
		protected override void OnPacketReceived(Packet receivedPacket)
		{
			this._SASLPacketsReceivedCounter.Increment();

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Received SASL Packet of Type " + receivedPacket.GetType().Name, 
						GetType());

			//invoke server callbacks (if in server mode)
			if (ServerMode) {
				// The cast assumes only SASL packets reach this factory, which CanHandlePacketType
				// enforces; the callback runs before the base class dispatch.
				_serverCallback((SASLPacket)receivedPacket);
			}

			base.OnPacketReceived(receivedPacket);
		}
		#endregion

		#region -- PacketPriorityTree Implementation --

		/// <summary>
		///		Overrides the base class's behaviour, which is to use a single shared
		///		packet priority tree among all instances of this class, rather than
		///		using instance specific packet priority trees.
		/// </summary>
		/// <returns>The shared packet priority tree.</returns>
		public override PacketPriorityTree PrototypePackets
		{
			get 
			{
				// Double-checked creation: the unlocked test skips the lock once the tree exists,
				// and the inner test stops two racing threads from each creating a tree.
				if (_prototypePackets==null)
				{
					lock (_prototypeLock)
					{
						if (_prototypePackets==null) _prototypePackets = new PacketPriorityTree();
					}
				}
	
				return _prototypePackets;
			}
		}

		#endregion

		
		#region Callback Method Definition

		/// <summary>
		///		A delegate that is invoked when new information is received. Packets
		///		are passed to this method depending on the running mode of the <see cref="SASLPacketFactory"/>
		///		class.
		/// </summary>
		public delegate void OnIncomingSASLPacketDelegate(SASLPacket p);

		#endregion


	}
}
