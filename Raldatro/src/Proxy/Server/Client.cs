using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Raldatro.Proxy.Server
{
	/// <summary>
	/// One accepted connection. Once joined to a destination it relays the bytes both ways until either side
	/// closes; disposing it closes both sockets and calls the destroyer.
	/// </summary>
	public abstract class Client : IDisposable
	{
		private readonly Socket _clientSocket;
		private readonly IByteBufferPool _bufferPool;
		private readonly DestroyDelegate _destroyer;
		private readonly Listener _listener;
		private Socket _destinationSocket;
		private int _disposed;

		protected Client(Listener listener, Socket clientSocket, IByteBufferPool bufferPool, DestroyDelegate destroyer)
		{
			_listener = listener;
			_clientSocket = clientSocket;
			_bufferPool = bufferPool;
			_destroyer = destroyer;
		}

		public Socket ClientSocket
		{
			get { return _clientSocket; }
		}

		internal abstract void StartHandshake();

		/// <summary>
		/// Starts relaying between the client and the destination socket.
		/// </summary>
		protected void StartRelay(Socket destination)
		{
			_destinationSocket = destination;
			Task.Factory.StartNew(() => Relay(_clientSocket, destination), TaskCreationOptions.LongRunning);
			Task.Factory.StartNew(() => Relay(destination, _clientSocket), TaskCreationOptions.LongRunning);
		}

		private void Relay(Socket from, Socket to)
		{
			byte[] buffer = _bufferPool.CheckOut();
			try
			{
				for (int n; (n = from.Receive(buffer)) > 0; )
					to.Send(buffer, n, SocketFlags.None);
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			finally
			{
				_bufferPool.CheckIn(buffer);
				Dispose();
			}
		}

		public void Dispose()
		{
			if (Interlocked.Exchange(ref _disposed, 1) == 1)
				return;
			_clientSocket.Close();
			if (_destinationSocket != null)
				_destinationSocket.Close();
			_listener.RemoveClient(this);
			if (_destroyer != null)
				_destroyer(this);
		}
	}
}
