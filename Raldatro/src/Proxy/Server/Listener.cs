using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Raldatro.Proxy.Server
{
	/// <summary>
	/// Accepts connections on one address and hands each to a new client; disposing it closes the listening
	/// socket and every client it made.
	/// </summary>
	public abstract class Listener : IDisposable
	{
		private readonly IPEndPoint _endPoint;
		private readonly List<Client> _clients = new List<Client>();
		private Socket _socket;

		protected Listener(IPAddress address, int port)
		{
			_endPoint = new IPEndPoint(address, port);
		}

		public IPEndPoint EndPoint
		{
			get { return _endPoint; }
		}

		public void Start()
		{
			_socket = new Socket(_endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			_socket.Bind(_endPoint);
			_socket.Listen(50);
			// The listening socket travels as state, so each callback re-arms on the socket that
			// began the accept.
			_socket.BeginAccept(OnAccept, _socket);
		}

		private void OnAccept(IAsyncResult ar)
		{
			Socket listening = (Socket)ar.AsyncState, accepted;
			try
			{
				accepted = listening.EndAccept(ar);
				// Re-arming before the new client is handled lets further connections be accepted
				// while this handshake runs.
				listening.BeginAccept(OnAccept, listening);
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			Client client = CreateClient(accepted);
			lock (_clients)
				_clients.Add(client);
			client.StartHandshake();
		}

		protected abstract Client CreateClient(Socket accepted);

		internal void RemoveClient(Client client)
		{
			lock (_clients)
				_clients.Remove(client);
		}

		public void Dispose()
		{
			if (_socket != null)
				_socket.Close();
			// The list is copied under the lock and clients are disposed outside it, so
			// RemoveClient can run meanwhile without altering the array being walked.
			Client[] clients;
			lock (_clients)
				clients = _clients.ToArray();
			foreach (Client client in clients)
				client.Dispose();
		}
	}
}
