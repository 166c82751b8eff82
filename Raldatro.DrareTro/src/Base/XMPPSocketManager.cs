using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.Net.Security;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Owns the packet processor's sockets, socket listeners and receive buffer pool.
	/// </summary>
	public class XMPPSocketManager : IDisposable, IManageable, IConfigurable
	{
		/// <summary>
		/// Shared by all managers. Interlocked.Increment keeps IDs unique across threads, and the
		/// first ID is 1.
		/// </summary>
		private static long _lastSocketID = 0;
		/// <summary>
		/// ReadConfiguration replaces this pool. Sockets created earlier keep the pool they were
		/// given.
		/// </summary>
		private BufferPool _bufferPool = new BufferPool();
		private PacketProcessor _packetProc;
		private XMPPSocketListeners _socketListeners = new XMPPSocketListeners();
		private XMPPSockets _sockets = new XMPPSockets();

		public delegate void NewSocketAcceptedEventHandler(XMPPSocket sckt, XMPPSocketListener originatingListener);

		public event NewSocketAcceptedEventHandler NewSocketAccepted;

		public XMPPSocketManager(PacketProcessor packetProc)
		{
			_packetProc = packetProc;
			// Accept events from every listener are raised again as this manager's
			// NewSocketAccepted.
			_socketListeners.NewSocketAccepted += OnNewSocketAccepted;
		}

		private void OnNewSocketAccepted(XMPPSocket sckt, XMPPSocketListener originatingListener)
		{
			if (NewSocketAccepted != null)
				NewSocketAccepted(sckt, originatingListener);
		}

		public XMPPSocket CreateXMPPSocket(long socketID, SocketCategoryEnum category, SocketDirectionEnum direction)
		{
			return AddSocket(new XMPPSocket(_packetProc, socketID, category, direction));
		}

		public XMPPSocket CreateXMPPSocket(long socketID, SocketCategoryEnum category, SocketDirectionEnum direction, SocketStreamTypeEnum socketStreamType)
		{
			return AddSocket(new XMPPSocket(_packetProc, socketID, category, direction, socketStreamType));
		}

		public XMPPSocket CreateXMPPSocket(long socketID, Socket connectedSocket, int minBufferSize, int maxBufferSize, SocketCategoryEnum category,
			SocketDirectionEnum direction, SocketStreamTypeEnum socketStreamType, BufferPool poolOfBuffers)
		{
			// A null pool falls back to the manager's current pool.
			return AddSocket(new XMPPSocket(_packetProc, socketID, connectedSocket, minBufferSize, maxBufferSize, category, direction, socketStreamType,
				poolOfBuffers ?? _bufferPool));
		}

		/// <summary>
		/// Every created socket is tracked so RemoveXMPPSocket and Dispose can reach it.
		/// </summary>
		private XMPPSocket AddSocket(XMPPSocket socket)
		{
			_sockets.Add(socket);
			return socket;
		}

		public XMPPSocketListener CreateXMPPSocketListener(SupportedSecureProtocol protocol, IPEndPoint localEP, SocketCategoryEnum newSocketCategory,
			SocketDirectionEnum newSocketDirection, SocketStreamTypeEnum newSocketStreamType)
		{
			XMPPSocketListener listener = new XMPPSocketListener(_packetProc, _socketListeners.NextListenerID, protocol, localEP, newSocketCategory,
				newSocketDirection, newSocketStreamType);
			_socketListeners.Add(listener);
			return listener;
		}

		public void RemoveXMPPSocket(long socketID)
		{
			_sockets.Remove(socketID);
		}

		/// <summary>
		/// Takes a BaseConfig: the buffer pool, and a listener for each configured endpoint.
		/// </summary>
		public void ReadConfiguration(object configuration)
		{
			BaseConfig config = (BaseConfig)configuration;
			_bufferPool = new BufferPool(config.BufferPoolConfig);
			foreach (XMPPSocketListenerConfig listenerConfig in config.SocketListenerConfigs.Values)
			{
				// A listener on the same endpoint is reconfigured in place instead of being added
				// twice.
				XMPPSocketListener listener = _socketListeners[listenerConfig.LocalEndPoint];
				if (listener != null)
				{
					listener.ReadConfiguration(listenerConfig);
					continue;
				}
				listener = new XMPPSocketListener(_packetProc, _socketListeners.NextListenerID);
				listener.ReadConfiguration(listenerConfig);
				_socketListeners.Add(listener);
				// A listener added while the collection is Started starts at once. Otherwise it
				// waits for the next Start.
				if (_socketListeners.ManageableState == ManageableState.Started)
					listener.Start();
			}
		}

		public void Start()
		{
			_socketListeners.Start();
		}

		public void Stop()
		{
			_socketListeners.Stop();
		}

		public void Pause()
		{
			_socketListeners.Pause();
		}

		public void Resume()
		{
			_socketListeners.Resume();
		}

		public void Dispose()
		{
			// Listeners stop first so no new sockets are accepted while the sockets and the pool
			// are disposed.
			_socketListeners.Stop();
			_sockets.Dispose();
			_bufferPool.Dispose();
		}

		public static long NextSocketID
		{
			get { return Interlocked.Increment(ref _lastSocketID); }
		}

		public BufferPool BufferPool
		{
			get { return _bufferPool; }
		}

		/// <summary>
		/// Reflects the listeners only, not the sockets.
		/// </summary>
		public ManageableState ManageableState
		{
			get { return _socketListeners.ManageableState; }
		}

		public XMPPSocketListeners SocketListeners
		{
			get { return _socketListeners; }
		}

		public XMPPSockets Sockets
		{
			get { return _sockets; }
		}
	}
}
