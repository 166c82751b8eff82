using System;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <remarks>
	/// Summary description for DialbackPacketFactory.
	/// </remarks>
	[Traceable(TraceLevel.High, "admin" ,"The class that is responsible for sending and receiving all dialback packets")]
	public class DialbackPacketFactory : PacketFactory
	{
		#region Fields
		private SafePerformanceCounter _DialbackPacketsReceivedCounter;
		private SafePerformanceCounter _DialbackPacketsSentCounter;
		private static PacketPriorityTree _prototypePackets;			
		/// <summary>
		/// The prototype tree is static and shared by all factories, so its lazy creation is
		/// locked.
		/// </summary>
		private static object _prototypeLock = new object();
		private OnIncomingDialbackPacketDelegate _serverCallback;
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Public constructor.
		/// </summary>
		public DialbackPacketFactory() : 
			base( new string[] { "db:result", "db:verify"})
		{
			// Checking TraceEnabled first avoids building the trace string when tracing is off.
			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceVerbose("Initializing Dialback Packet Factory", this.GetType());
			}
			_DialbackPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Dialback Packets Received");
			_DialbackPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Dialback Packets Sent");
		}
	
		/// <summary>
		/// Public Constructor
		/// </summary>
		/// <param name="RunInServerMode">Run in server mode</param>
		/// <param name="callback">Callback for recieving Dialback packets</param>
		public DialbackPacketFactory(bool RunInServerMode, OnIncomingDialbackPacketDelegate callback) 
			: this()  
		{
			// In server mode the callback must be set, since OnPacketReceived invokes it without a
			// null check.
			this.ServerMode		= RunInServerMode;
			_serverCallback		= callback;
		}		
		#endregion

		#region Overrides

		/// <summary>
		/// Send packet with default timeout
		/// </summary>
		/// <param name="packet"></param>
		/// <returns></returns>
		public override IAsyncResult BeginSend(Packet packet)
		{
			// Default timeout of 5000, that is five seconds if the base reads it as milliseconds.
			return BeginSend(packet, 5000 , null );
		}
		
		/// <summary>
		/// Send with default timeout and a callback function
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="CallBack"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, System.AsyncCallback CallBack)
		{
			return BeginSend( packet, 5000, CallBack ) ;
		}

		/// <summary>
		/// specific timeout
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="CallBack"></param>
		/// <param name="Timeout"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, int Timeout, System.AsyncCallback CallBack)
		{
			return BeginSend( packet, Timeout, CallBack, null ) ;
		}

		/// <summary>
		/// Send with timeout and callback function
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="Timeout"></param>
		/// <param name="CallBack"></param>
		/// <param name="State"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, int Timeout, System.AsyncCallback CallBack, object State)
		{
			// Counted when the send starts, whether or not it later succeeds.
			_DialbackPacketsSentCounter.Increment();

			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceInfo(string.Format("Sending Dialback Packet of Type {0}", packet.GetType().Name), this.GetType());
			}

			return base.BeginSend(packet, Timeout, CallBack, State) ;
		}

		/// <summary>
		/// This method returns whether or not a client or server can properly handle
		/// a packet based on the stream features that have been negotiated upon.
		/// </summary>
		/// <param name="p">The packet that is being received</param>
		/// <returns>A bool</returns>
		public override bool CanHandlePacketType( Packet p )
		{
			return CanHandlePacketType( p.GetType() );
		}
		
		/// <summary>
		/// Whether or the packet being refined can be handled
		/// by the packet factory
		/// </summary>
		/// <returns>A bool indicating whether or not the packet can be handled</returns>
		public override bool CanHandlePacketType(Type packetType)
		{			
			// Accepts DialbackPacket itself and any subclass, and nothing else.
			if ( !packetType.IsSubclassOf(typeof(DialbackPacket)) &&  packetType != typeof(DialbackPacket) ) 
			{
				return false;
			}
			return(true) ;
		}

		/// <summary>
		/// Inititalize the packet priority tree
		/// </summary>
		public override void InitializePacketPriorityTree()
		{
			// The tree is static, so roots are added only by the first factory to initialise it.
			if (!PrototypePackets.HasRootPackets) 
			{
				PrototypePackets.AddRoot( new InitiateDialbackRequest() );
				PrototypePackets.AddRoot( new VerifyDialbackKeyRequest() );
				
				PrototypePackets.AddRoot( new ValidDialbackKeyResponse() );
				PrototypePackets.AddRoot( new InvalidDialbackKeyResponse() );

                PrototypePackets.AddRoot( new ValidDialbackConnectionResponse() );
                PrototypePackets.AddRoot( new InvalidDialbackConnectionResponse() );
                PrototypePackets.AddRoot( new ErrorDialbackConnectionResponse() );
			}
		}

		/// <summary>
		/// Notifies the DialbackPacket that a new Packet has been receieved
		/// </summary>
		/// <param name="receivedPacket">A Packet</param>
		protected override void OnPacketReceived( Packet receivedPacket )
		{
			_DialbackPacketsReceivedCounter.Increment();

			if ( WTrace.TraceEnabled )
			{
				WTrace.TraceInfo(string.Format("Received Dialback Packet of Type {0}", receivedPacket.GetType().Name), this.GetType());
			}
			if ( this.ServerMode ) 
			{
				// Server callback runs before base handling, so it sees the packet first and any
				// exception from it skips base processing.
				_serverCallback.Invoke( (DialbackPacket) receivedPacket );
			} 

			base.OnPacketReceived (receivedPacket);
		}
		
		/// <summary>
		/// Adds xmlns:db attribute to the protocol node (<db:verify or <db:result
		/// if the XMPP stream element doesn't already have it (eg older jabber servers
		/// like jabberd-1.47, openfire)
		/// </summary>
		/// <param name="XMLPacket">Packet</param>
		/// <param name="socketID">Socket ID the packet was received on</param>
		protected override void XMLPacketReceived( string XMLPacket, long socketID )
		{
			// Some peers declare the db prefix only on the stream element, so a standalone
			// db:result or db:verify would not parse without it.
			if (XMLPacket.IndexOf("xmlns:db=") == -1)
			{
				//ensure element is not self-closing
				int insertAt = XMLPacket.IndexOf("/>");
				if (insertAt == -1)
					insertAt = XMLPacket.IndexOf(">");
				// If neither marker is found insertAt is -1 and Insert throws.
				XMLPacket = XMLPacket.Insert(insertAt, " xmlns:db='jabber:server:dialback'");	
			}
			base.XMLPacketReceived (XMLPacket, socketID);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the prototypes that this factory supports.
		/// </summary>
		public override PacketPriorityTree PrototypePackets 
		{	
			get 
			{ 
				lock( _prototypeLock ) 
				{
					if ( _prototypePackets == null ) 
					{
						_prototypePackets = new PacketPriorityTree();
					}
					return _prototypePackets;
				}
			}
		}
		#endregion

		#region Delegates

		public delegate void OnIncomingDialbackPacketDelegate( DialbackPacket p );

		#endregion
	}
}
