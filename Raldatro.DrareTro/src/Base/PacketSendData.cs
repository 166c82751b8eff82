using System;
using System.Text;
using System.Net.Sockets;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Holds one outgoing send: the UTF-8 bytes, the destination, the caller's callback and state,
	/// and the socket IAsyncResult.
	/// </summary>
	internal class PacketSendData
	{
		private System.IAsyncResult _socketAr;
		private byte[]				_ByteStream;
		private int					_ByteCount;
		
		/// <summary>
		/// Shared by all instances and advanced with Interlocked, so concurrent senders get
		/// distinct IDs. The counter wraps to negative after int.MaxValue.
		/// </summary>
		private static int			 _outgoingPacketIdIndex;
		private OutgoingPacket		 _OutoingPacket;
		private object				_state;
		private bool				_closePacket;
		private AsyncCallback		_callback;

		public PacketSendData(string StringToSend, XMPPSocket destSocket, AsyncCallback cb, object userState)
		{
			_OutoingPacket	= new OutgoingPacket(GetNextOutgoingPacketID(), StringToSend, destSocket);
			// Length counts UTF-8 bytes, not characters. For example, "é" is one character but two
			// bytes.
			_ByteStream		= Encoding.UTF8.GetBytes(_OutoingPacket.Data);
			_ByteCount		= _ByteStream.Length;
			_callback		= cb;
			_state			= userState;
		}

		public PacketSendData(string StringToSend, bool ClosePacket, XMPPSocket destSocket, AsyncCallback cb, object userState):this(StringToSend, destSocket, cb, userState)
		{
			_closePacket	= ClosePacket;
		}

		internal void SetSocketAsyncResult(System.IAsyncResult ar)
		{
			// A send must be tied to a real async result. The null check keeps SocketAsyncResult
			// from being cleared by mistake.
			if(ar == null)
				throw new ArgumentNullException("Invalid IAsyncResult");
			_socketAr = ar;
		}

		private static int GetNextOutgoingPacketID()
		{
			return System.Threading.Interlocked.Increment(ref _outgoingPacketIdIndex);
		}

		/// <summary>
		/// Return the ByteStream
		/// </summary>
		public byte[] ByteStreamToSend{get{return _ByteStream;}}

		/// <summary>
		/// Returns the async callback that was specified by original sender
		/// </summary>
		public AsyncCallback Callback{get{return _callback;}}

		/// <summary>
		/// Returns the destination socket
		/// </summary>
		public XMPPSocket DestinationSocket{get{return _OutoingPacket.DestinationSocket;}}

		/// <summary>
		/// Returns whether this is a closing packet or message
		/// </summary>
		public bool IsCloseStreamPacket{get{return _closePacket;}}

		/// <summary>
		/// Return how many bytes are there in the ByteStream
		/// </summary>
		public int Length{get{return _ByteCount;}}

		/// <summary>
		/// Return the PacketID associated with this outgoing packet
		/// </summary>
		public int PacketID{get{return _OutoingPacket.ID;}}

		/// <summary>
		/// Returns the first IAsyncResult objec
		/// </summary>
		public IAsyncResult SocketAsyncResult{get{return _socketAr;}}

		/// <summary>
		/// Returns the userState object
		/// </summary>
		public object State{get{return _state;}}

		/// <summary>
		/// Returns the encapsulated string data
		/// </summary>
		public string StringData{get{return _OutoingPacket.Data;}}
	}
}
