using System;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Compression
{
	/// <summary>
	/// This class is a factory for Compression/Decompression packets. It can identify and automatically 
	/// initialize compression packets based on their xml form.	    
	/// </summary>
	public class CompressionPacketFactory : PacketFactory
    {

        #region Delegates

        public delegate void OnIncomingCompressionPacketDelegate( CompressionPacket p );

        #endregion

		#region Constructors

		/// <summary>
		/// Creates a new factory for the compress and compressed elements.
		/// </summary>
        public CompressionPacketFactory()
            : base(new string[] { "compress", "compressed" })
        {
            _compressionPacketType = typeof(CompressionPacket);
            _myType = GetType();
	    }

		/// <summary>
		/// This constructor takes in an event handler delegate for delegating incoming packets
		/// to client code. It also sets the server mode.
		/// </summary>
		public CompressionPacketFactory( bool RunInServerMode, OnIncomingCompressionPacketDelegate callback)
			:
			this()
		{
			ServerMode = RunInServerMode;
			_serverCallback = callback;
		}
		#endregion Constructors

		#region Public Methods

        public override bool CanHandlePacketType(Packet p)
        {
            return p is CompressionPacket;
        }

        public override bool CanHandlePacketType(Type packetType)
        {
            if (! packetType.IsSubclassOf(_compressionPacketType) && packetType != _compressionPacketType)
                return false;

            return true;
        }

        public override void InitializePacketPriorityTree()
        {
            if (!PrototypePackets.HasRootPackets)
            {
                //When we initialize, we need to add root packets that would be returned from the server.
                PrototypePackets.AddRoot(new CompressedResponse());
                PrototypePackets.AddRoot(new CompressRequest());
            }
        }

		/// <summary>
		/// <para>Called when a new packet is received by the packet factory.</para>
		/// </summary>
		/// <param name="receivedPacket">The packet received.</param>
	    protected override void OnPacketReceived(Packet receivedPacket)
	    {
		    if (ServerMode)
		    {
			    _serverCallback((CompressionPacket) receivedPacket);
		    }
		    base.OnPacketReceived(receivedPacket);	
        }

		#endregion Public methods

		#region Public properties

        private static readonly object _prototypeLock = new object();
        private static PacketPriorityTree _prototypePackets = null;
        public override PacketPriorityTree PrototypePackets
        {
            get
            {
                if (_prototypePackets == null)
                {
                    lock (_prototypeLock)
                        if (_prototypePackets == null)
                        {
                            _prototypePackets = new PacketPriorityTree();
                        }
                }
                return _prototypePackets;
            }
        }
		
        #endregion
		
        #region Private Fields

        private Type _compressionPacketType;

        private Type _myType;
		private OnIncomingCompressionPacketDelegate _serverCallback;

        #endregion
    }
}
