using System.Net;
using System.Net.Sockets;

namespace Raldatro.Proxy.Server.Socks
{
	/// <summary>
	/// The SOCKS5 listener of a bytestreams (XEP-0065) proxy.
	/// </summary>
	public class XMPPBytestreamsSocksListener : Listener
	{
		private readonly ConnectReceivedDelegate _connectReceived;
		private readonly IByteBufferPool _bufferPool;
		private readonly DestroyDelegate _destroyer;

		public XMPPBytestreamsSocksListener(IPAddress address, int port, ConnectReceivedDelegate connectReceived, IByteBufferPool bufferPool, DestroyDelegate destroyer)
			: base(address, port)
		{
			_connectReceived = connectReceived;
			_bufferPool = bufferPool;
			_destroyer = destroyer;
		}

		/// <summary>
		/// Every accepted socket gets its own client. All clients share this listener's callback,
		/// buffer pool and destroyer, and each gets the listener itself.
		/// </summary>
		protected override Client CreateClient(Socket accepted)
		{
			return new XMPPBytestreamsSocksClient(this, accepted, _connectReceived, _bufferPool, _destroyer);
		}
	}
}
