using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Raldatro.Proxy.Client
{
	/// <summary>
	/// A socket that connects through a SOCKS4 or SOCKS5 proxy when ProxyType and ProxyEndPoint are set,
	/// and directly otherwise.
	/// </summary>
	public class ProxySocket : Socket
	{
		public ProxySocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
			: base(addressFamily, socketType, protocolType)
		{
			ProxyUser = string.Empty;
			ProxyPass = string.Empty;
		}

		public IPEndPoint ProxyEndPoint { get; set; }

		public ProxyTypes ProxyType { get; set; }

		public string ProxyUser { get; set; }

		public string ProxyPass { get; set; }

		/// <summary>
		/// Both settings are needed; if either is missing, Connect goes straight to the target.
		/// </summary>
		private bool UsesProxy
		{
			get { return ProxyType != ProxyTypes.None && ProxyEndPoint != null; }
		}

		public new void Connect(EndPoint remoteEP)
		{
			if (!UsesProxy)
			{
				base.Connect(remoteEP);
				return;
			}
			// Only IPEndPoint targets are accepted; any other EndPoint type throws
			// InvalidCastException. The proxy sees only the raw address, never a host name.
			IPEndPoint target = (IPEndPoint)remoteEP;
			base.Connect(ProxyEndPoint);
			if (ProxyType == ProxyTypes.Socks4)
				NegotiateSocks4(target);
			else
				NegotiateSocks5(target);
		}

		/// <summary>
		/// The proxy path runs the blocking Connect on a task. That Task is returned as the
		/// IAsyncResult, which is how EndConnect tells it apart from a base socket result.
		/// </summary>
		public new IAsyncResult BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state)
		{
			if (!UsesProxy)
				return base.BeginConnect(remoteEP, callback, state);
			Task task = Task.Factory.StartNew(s => Connect(remoteEP), state);
			if (callback != null)
				task.ContinueWith(t => callback(t));
			return task;
		}

		public new void EndConnect(IAsyncResult asyncResult)
		{
			Task task = asyncResult as Task;
			if (task == null)
			{
				base.EndConnect(asyncResult);
				return;
			}
			try
			{
				task.Wait();
			}
			catch (AggregateException e)
			{
				// The first inner exception is rethrown, so callers catch the same SocketException
				// or IOException that the synchronous Connect raises.
				throw e.InnerException;
			}
		}

		private void NegotiateSocks4(IPEndPoint target)
		{
			byte[] user = Encoding.ASCII.GetBytes(ProxyUser ?? string.Empty);
			// Layout is version 4, command 1 (connect), port, IPv4 address, user id and a zero
			// terminator left by array init. With user "bob" the request is 12 bytes.
			byte[] request = new byte[9 + user.Length];
			request[0] = 4;
			request[1] = 1;
			WritePort(request, 2, target.Port);
			// Exactly four address bytes are copied, so a SOCKS4 target must be IPv4.
			Buffer.BlockCopy(target.Address.GetAddressBytes(), 0, request, 4, 4);
			Buffer.BlockCopy(user, 0, request, 8, user.Length);
			Send(request);
			byte[] reply = ReceiveExactly(8);
			// Reply byte 1 is 90 when the request is granted.
			if (reply[1] != 90)
				throw new IOException("The SOCKS4 proxy refused the connection (code " + reply[1] + ").");
		}

		private void NegotiateSocks5(IPEndPoint target)
		{
			bool withPassword = !string.IsNullOrEmpty(ProxyUser);
			// The greeting is version 5, a method count, then method 0 (no auth) and, with a user
			// name, method 2 (user/password).
			Send(withPassword ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
			byte[] choice = ReceiveExactly(2);
			if (choice[1] == 2 && withPassword)
			{
				byte[] user = Encoding.ASCII.GetBytes(ProxyUser), pass = Encoding.ASCII.GetBytes(ProxyPass ?? string.Empty);
				byte[] auth = new byte[3 + user.Length + pass.Length];
				// Sub-negotiation version 1, with the user and the password each preceded by a
				// one-byte length.
				auth[0] = 1;
				auth[1] = (byte)user.Length;
				Buffer.BlockCopy(user, 0, auth, 2, user.Length);
				auth[2 + user.Length] = (byte)pass.Length;
				Buffer.BlockCopy(pass, 0, auth, 3 + user.Length, pass.Length);
				Send(auth);
				if (ReceiveExactly(2)[1] != 0)
					throw new IOException("The SOCKS5 proxy refused the user name or password.");
			}
			else if (choice[1] != 0)
				throw new IOException("The SOCKS5 proxy accepts none of the offered authentication methods.");

			byte[] address = target.Address.GetAddressBytes();
			byte[] request = new byte[6 + address.Length];
			request[0] = 5;
			request[1] = 1;
			// Byte 2 is reserved and stays 0. The address type is 1 for IPv4 and 4 for IPv6. An
			// IPv4 request is 6 + 4 = 10 bytes.
			request[3] = (byte)(address.Length == 4 ? 1 : 4);
			Buffer.BlockCopy(address, 0, request, 4, address.Length);
			WritePort(request, 4 + address.Length, target.Port);
			Send(request);
			byte[] reply = ReceiveExactly(4);
			if (reply[1] != 0)
				throw new IOException("The SOCKS5 proxy refused the connection (code " + reply[1] + ").");
			// The bound address in the reply is 4 or 16 bytes, or otherwise a length byte followed
			// by that many bytes. It and the 2 port bytes are read and discarded so the stream is
			// left at relayed data.
			int rest = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReceiveExactly(1)[0];
			ReceiveExactly(rest + 2);
		}

		private static void WritePort(byte[] buffer, int offset, int port)
		{
			// Big-endian, so port 1080 is written as 0x04, 0x38.
			buffer[offset] = (byte)(port >> 8);
			buffer[offset + 1] = (byte)port;
		}

		private byte[] ReceiveExactly(int count)
		{
			byte[] buffer = new byte[count];
			// Receive may return fewer bytes than asked for; 0 means the proxy closed the socket.
			for (int read = 0, n; read < count; read += n)
				if ((n = Receive(buffer, read, count - read, SocketFlags.None)) == 0)
					throw new IOException("The proxy closed the connection.");
			return buffer;
		}
	}
}
