using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Raldatro.Proxy.Server.Socks
{
	/// <summary>
	/// A SOCKS5 client of a bytestreams proxy: it accepts the no-authentication method and a CONNECT request,
	/// whose host is the stream's hash. When the connect handler returns true the proxy connects to the
	/// destination itself; otherwise the client is told it is connected and waits for CompleteConnection to join
	/// it to the other party.
	/// </summary>
	public class XMPPBytestreamsSocksClient : Client
	{
		private readonly ConnectReceivedDelegate _connectReceived;

		public XMPPBytestreamsSocksClient(Listener listener, Socket clientSocket, ConnectReceivedDelegate connectReceived, IByteBufferPool bufferPool, DestroyDelegate destroyer)
			: base(listener, clientSocket, bufferPool, destroyer)
		{
			_connectReceived = connectReceived;
		}

		internal override void StartHandshake()
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					Negotiate();
				}
				catch (Exception)
				{
					Dispose();
				}
			});
		}

		private void Negotiate()
		{
			byte[] greeting = ReceiveExactly(2);
			if (greeting[0] != 5 || Array.IndexOf(ReceiveExactly(greeting[1]), (byte)0) < 0)
			{
				ClientSocket.Send(new byte[] { 5, 0xFF });
				throw new IOException("The client offers no usable SOCKS5 method.");
			}
			ClientSocket.Send(new byte[] { 5, 0 });

			byte[] head = ReceiveExactly(4);
			byte[] address = ReceiveExactly(head[3] == 3 ? ReceiveExactly(1)[0] : head[3] == 4 ? 16 : 4);
			byte[] port = ReceiveExactly(2);
			if (head[1] != 1)
				throw new IOException("Only the SOCKS5 CONNECT command is served.");
			string host = head[3] == 3 ? Encoding.ASCII.GetString(address) : new System.Net.IPAddress(address).ToString();

			Socket destination = null;
			if (_connectReceived(this, host, port[0] << 8 | port[1]))
			{
				destination = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				destination.Connect(host, port[0] << 8 | port[1]);
			}

			byte[] reply = new byte[(head[3] == 3 ? 1 : 0) + address.Length + 6];
			reply[0] = 5;
			reply[3] = head[3];
			int offset = 4;
			if (head[3] == 3)
				reply[offset++] = (byte)address.Length;
			Buffer.BlockCopy(address, 0, reply, offset, address.Length);
			Buffer.BlockCopy(port, 0, reply, offset + address.Length, 2);
			ClientSocket.Send(reply);

			if (destination != null)
				StartRelay(destination);
		}

		/// <summary>
		/// Joins this client to the other party of the stream, or drops it when success is false.
		/// </summary>
		public void CompleteConnection(bool success, XMPPBytestreamsSocksClient remote)
		{
			if (success && remote != null)
				StartRelay(remote.ClientSocket);
			else
				Dispose();
		}

		private byte[] ReceiveExactly(int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = ClientSocket.Receive(buffer, read, count - read, SocketFlags.None)) == 0)
					throw new IOException("The client closed the connection.");
			return buffer;
		}
	}
}
