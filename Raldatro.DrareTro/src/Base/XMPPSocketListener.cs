/*
 * Accepts TCP connections on one configured local IPv4 endpoint and hands each accepted connection
 * to the packet processor's socket manager as an XMPPSocket. Start binds and listens, then posts
 * one asynchronous accept; each completion callback waits while paused, posts the next accept,
 * wraps the new connection with this listener's settings, lets AllowSocketToBeProcessed veto it,
 * raises NewSocketAccepted and runs InitAfterAccept with the listener's protocol and certificate.
 * Two ManualResetEvents coordinate the threads: _shutdown is signalled by Stop and Dispose, and
 * _unpaused is reset by Pause and set by Resume and Start. The instance monitor guards the
 * listening socket and lifecycle fields, while a separate lock guards the Errored flag that accept
 * failures raise. Unless a constructor supplied an endpoint, ReadConfiguration must run before
 * Start, since Start refuses a null endpoint.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Represents each of the listening sockets at their configured local endpoints.
	/// </summary>
	[Traceable(TraceLevel.Error, "admin",
		 "Represents each of the listening sockets at their configured local endpoints")]
	public class XMPPSocketListener : IDisposable, IManageable, IConfigurable
	{
		#region Attributes

		/// <summary>
		/// Sentinel for "no ID yet"; the ListenerID setter allows an assignment only while the
		/// field still holds this value.
		/// </summary>
		public const long ListenerIDNotAssignedValue = -1;
		private string _adobePolicyFilename = string.Empty;
		/// <summary>
		/// Copied onto every accepted socket; per the property's documentation the unit is seconds,
		/// so the default is 10 seconds.
		/// </summary>
		private int _boshSessionInactivityLimit = 10;
		/// <summary>
		/// Passed to every CreateXMPPSocket call; ReadConfiguration sets it, and Start creates a
		/// default one only if it is still null.
		/// </summary>
		private BufferPool _bufferPool;
		/// <summary>
		/// Null when no certificate file is configured; handed to InitAfterAccept for each new
		/// socket.
		/// </summary>
		private X509Certificate2 _certificate;
		private bool _disposed;

		/// <summary>
		/// Raised before Dispose(true) does its work so accept callbacks checking
		/// DisposedOrDisposing stop touching the socket while it is being closed.
		/// </summary>
		private bool _disposeInProgress;
		private bool _errored = false;
		/// <summary>
		/// Kept apart from the instance monitor so Errored can be read or written without waiting
		/// on Start, Stop or the accept paths that lock this.
		/// </summary>
		private object _erroredLock = new object();
		private long _listenerID = ListenerIDNotAssignedValue;
		private Socket _listeningSocket;
		private IPEndPoint _localEndpoint;
		private Type _myType;
		private SocketCategoryEnum _newSocketCategory = SocketCategoryEnum.Client;
		private SocketDirectionEnum _newSocketDirection = SocketDirectionEnum.BiDirectional;
		/// <summary>
		/// Default secondary buffer bounds for accepted sockets: 16*1024 = 16384 bytes minimum and
		/// 10*1024*1024 = 10485760 bytes maximum, both replaced by ReadConfiguration.
		/// </summary>
		private int _newSocketSecondaryBufferMaxSize = 10*1024*1024;
		private int _newSocketSecondaryBufferMinSize = 16*1024;
		private SocketStreamTypeEnum _newSocketStreamType;
		private PacketProcessor _packetProc;
		private Net.Security.SupportedSecureProtocol _secureProtocol;
		/// <summary>
		/// Signalled means stopping; the accept paths test it with a zero timeout, so they never
		/// block on it.
		/// </summary>
		private ManualResetEvent _shutdown;
		private ManageableState _state = ManageableState.Stopped;
		private StreamTypesEnum _streamTypes;
		/// <summary>
		/// Created signalled so a new listener is not paused; when reset, the accept callback holds
		/// each newly accepted connection until it is set again.
		/// </summary>
		private ManualResetEvent _unpaused;

		#endregion

		/// <summary>
		/// Leaves the endpoint null, so ReadConfiguration must supply one before Start can succeed.
		/// </summary>
		public XMPPSocketListener(PacketProcessor packetProc, long uniqueListenerID)
		{
			_shutdown = new ManualResetEvent(false);
			_unpaused = new ManualResetEvent(true);

			if (null == packetProc) throw new ArgumentNullException("packetProc");

			_myType = GetType();

			_packetProc = packetProc;
			_listenerID = uniqueListenerID;
		}

		/// <summary>
		/// Like the two-argument overload but records the security protocol; the endpoint still has
		/// to come from ReadConfiguration.
		/// </summary>
		public XMPPSocketListener(PacketProcessor packetProc, long uniqueListenerID, Net.Security.SupportedSecureProtocol protocol)
		{
			_shutdown = new ManualResetEvent(false);
			_unpaused = new ManualResetEvent(true);
			if (null == packetProc) throw new ArgumentNullException("packetProc");

			_myType = GetType();
			_secureProtocol = protocol;

			_packetProc = packetProc;
			_listenerID = uniqueListenerID;
		}

		/// <summary>
		/// Requires an endpoint, so Start can run without ReadConfiguration; socket category,
		/// direction and stream type keep the field defaults.
		/// </summary>
		public XMPPSocketListener(PacketProcessor packetProc, long uniqueListenerID, Net.Security.SupportedSecureProtocol protocol, IPEndPoint localEP)
		{
			_shutdown = new ManualResetEvent(false);
			_unpaused = new ManualResetEvent(true);

			if (null == packetProc) throw new ArgumentNullException("packetProc");
			if (null == localEP) throw new ArgumentNullException("localEP");

			_myType = GetType();
			_secureProtocol = protocol;

			_packetProc = packetProc;
			_localEndpoint = localEP;
			_listenerID = uniqueListenerID;
		}

		/// <summary>
		/// Even with every socket option given, the certificate stays null and the buffer pool is
		/// created by Start unless ReadConfiguration runs first.
		/// </summary>
		public XMPPSocketListener(PacketProcessor packetProc, long uniqueListenerID, Net.Security.SupportedSecureProtocol protocol, IPEndPoint localEP, SocketCategoryEnum newSocketCategory, SocketDirectionEnum newSocketDirection, SocketStreamTypeEnum newSocketStreamType)
		{
			_shutdown = new ManualResetEvent(false);
			_unpaused = new ManualResetEvent(true);

			if (null == packetProc) throw new ArgumentNullException("packetProc");
			if (null == localEP) throw new ArgumentNullException("localEP");

			_myType = GetType();
			_secureProtocol = protocol;

			_packetProc = packetProc;
			_localEndpoint = localEP;
			_listenerID = uniqueListenerID;
			_newSocketCategory = newSocketCategory;
			_newSocketDirection = newSocketDirection;
			_newSocketStreamType = newSocketStreamType;
		}

		#region Local Method Definitions

		/// <summary>
		/// Re-posts the single pending accept unless stopping or disposing; the lock keeps
		/// closeSocket from nulling the socket between the null check and BeginAccept, and a
		/// failure sets Errored instead of retrying here.
		/// </summary>
		private void AsyncAcceptSocket()
		{
			try
			{
				if (!_shutdown.WaitOne(0, false) && !DisposedOrDisposing)
				{
					lock (this)
					{
						if (null != _listeningSocket)
							_listeningSocket.BeginAccept(BeginAcceptCallback, null);
					}
				}
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_packetProc.TraceCategory, _myType,
							"Exception occurred during BeginAccept on listener id {0} at endpoint {1}.  Listener will be restarted: {2}", _listenerID,
							_localEndpoint, ex);
				}
				// A failure while shutting down is expected because the socket is being closed, so
				// it does not mark the listener as errored.
				if (!_shutdown.WaitOne(0, false))
				{
					Errored = true;
				}
			}
		}

		private void BeginAcceptCallback(IAsyncResult ar)
		{
			// While paused, polls every 100 ms for resume and leaves early if shutdown is
			// signalled, so a connection accepted during a pause waits here before it is handled.
			bool paused = !_unpaused.WaitOne(0, false);
			while (paused)
			{
				if (_shutdown.WaitOne(0, false))
				{
					break;
				}
				paused = !_unpaused.WaitOne(100, false);
			}

			// The next accept is posted before this connection is set up, so slow per-socket work
			// does not hold back further connections.
			AsyncAcceptSocket();

			long socketID = XMPPSocketManager.NextSocketID;
			// When stopping but not disposing, the pending accept is completed only to release it
			// and the resulting socket is not used; ObjectDisposedException is ignored because the
			// socket may already be closed.
			if (_shutdown.WaitOne(0, false) && !DisposedOrDisposing)
			{
				try
				{
					lock (this)
					{
						if (null != _listeningSocket)
							_listeningSocket.EndAccept(ar);
					}
				}
				catch (ObjectDisposedException)
				{
				}
				catch (Exception ex)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError("Socket Accept Exceptions", _myType,
								"Error occurred while socket listener was shutting down: {0}", ex);
					}
				}
			}
			else
			{
				try
				{
					Socket newSocket = null;
					try
					{
						// Returns without EndAccept once disposal has begun, because closeSocket
						// may already have set _listeningSocket to null.
						if (DisposedOrDisposing)
						{
							return;
						}
						newSocket = _listeningSocket.EndAccept(ar);
					}
					catch (Exception ex)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceError("Socket Accept Exceptions", _myType,
									"Error occurred while performing 'EndAccept' on listener id {0} at endpoint {1}.  Listener will be restarted: {2}",
									_listenerID, _localEndpoint, ex);
						}
						// A failure during normal running flags Errored; during shutdown or
						// disposal it is only traced.
						if (!_shutdown.WaitOne(0, false) && !DisposedOrDisposing)
							Errored = true;
						else
						{
							if (WTrace.TraceEnabled)
							{
								WTrace.TraceInfo("Socket Accept Exceptions", _myType, "Not Restarting Listener, we're shutting down.");
							}
						}
						return;
					}

					// Listener-wide settings are copied onto the socket right after creation, so
					// each socket gets the values current at its accept time.
					XMPPSocket currentSocket = _packetProc.SocketManager.CreateXMPPSocket(socketID, newSocket, _newSocketSecondaryBufferMinSize,
							_newSocketSecondaryBufferMaxSize, _newSocketCategory, _newSocketDirection, _newSocketStreamType, _bufferPool);
					currentSocket.StreamTypes = StreamTypes;
					currentSocket.AdobePolicyFilename = AdobePolicyFilename;
					currentSocket.BoshSessionInactivityLimit = BoshSessionInactivityLimit;

					try
					{
						// Defaults to true, so with no handler, or a handler that leaves it alone,
						// the socket proceeds; setting it false removes the socket from the
						// manager and disposes it before NewSocketAccepted. If a handler throws,
						// the error is reported and the socket still proceeds.
						bool AllowProcessing = true;
						if (null != AllowSocketToBeProcessed)
							AllowSocketToBeProcessed(currentSocket, this, ref AllowProcessing);
						if (!AllowProcessing)
						{
							_packetProc.SocketManager.RemoveXMPPSocket(currentSocket.SocketID);
							currentSocket.Dispose();
							return;
						}
					}
					catch (Exception eAllowing)
					{
						_packetProc.OnAsynchronousException(
								new XMPPSocketListenerException(_listenerID, "Exception occurred while raising the NewSocketAccepted Event.", eAllowing));
					}

					try
					{
						// Handler exceptions are reported through OnAsynchronousException and do
						// not stop InitAfterAccept from running.
						if (null != NewSocketAccepted)
							this.NewSocketAccepted(currentSocket, this);
					}
					catch (Exception eAccepted)
					{
						_packetProc.OnAsynchronousException(
								new XMPPSocketListenerException(_listenerID, "Exception occurred while raising the NewSocketAccepted Event.", eAccepted));
					}

					try
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(_packetProc.TraceCategory, _myType,
									"New socket accepted on IP: '{0}', Port: '{1}', Security: '{2}', SocketID '{3}'",
									_localEndpoint.Address, _localEndpoint.Port, _secureProtocol, socketID);
						}

						// Failures here are only traced; the socket is not removed from the
						// manager at this point.
						currentSocket.InitAfterAccept(_secureProtocol, _certificate);
					}
					catch (Exception ex)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceError(_packetProc.TraceCategory, _myType,
									"Exception occurred during XMPPSocketInit at endpoint '{0}' Error: {1}.", _localEndpoint, ex);
						}
					}
				}
				catch (Exception ex)
				{
					// Catches failures from socket creation or the property copies and reports
					// them to the packet processor as a listener exception.
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError(_packetProc.TraceCategory, _myType,
								"Exception occurred during BeginAcceptCallback on listener id {0} at endpoint {1}: {2}", _listenerID,
								_localEndpoint, ex);
					}
					_packetProc.OnAsynchronousException(
							new XMPPSocketListenerException(_listenerID, "Exception occurred during BeginAccept.", ex));
				}
			}
		}

		/// <summary>
		/// Runs under the caller's lock from Stop and Dispose; shutdown is tried only on a
		/// connected socket, every failure is traced and swallowed, and the field is always nulled
		/// so a later Start does not throw SocketAlreadyInstantiatedException.
		/// </summary>
		private void closeSocket()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Socket Config", _myType, "Beginning Shutting and Close of Socket Listener");
			}
			try
			{
				if (null != _listeningSocket && _listeningSocket.Connected)
				{
					_listeningSocket.Shutdown(SocketShutdown.Both);
				}
			}
			catch (SocketException e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Socket Config", _myType, "Unable to Shutdown XMPP Socket Listener. Error Code {0} Error: {1}", e.ErrorCode,
							e);
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Socket Config", _myType, "Unable to Shutdown XMPP Socket Listener. Error: {0}", e);
				}
			}
			try
			{
				if (null != _listeningSocket)
				{
					_listeningSocket.Close();
				}
			}
			catch (SocketException e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Socket Config", _myType, "Unable to Close XMPP Socket Listener. Error Code {0} Error: {1}", e.ErrorCode, e);
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Socket Config", _myType, "Unable to Close XMPP Socket Listener. Error: {0}", e);
				}
			}
			finally
			{
				_listeningSocket = null;
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Socket Config", _myType, "Shutting and Close of Socket Listener Complete");
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The in-progress flag is raised under the lock before the real work so concurrent
			// callbacks see DisposedOrDisposing as true; a second call does nothing.
			if (!DisposedOrDisposing)
			{
				lock (this)
				{
					_disposeInProgress = true;
				}
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		#endregion		

		public delegate void AllowSocketToBeProcessedEventHandler(XMPPSocket sckt, XMPPSocketListener originatingListener, ref bool AllowProcessing);

		public event AllowSocketToBeProcessedEventHandler AllowSocketToBeProcessed;
		public delegate void NewSocketAcceptedEventHandler(XMPPSocket sckt, XMPPSocketListener originatingListener);

		public event NewSocketAcceptedEventHandler NewSocketAccepted;

		/// <summary>
		/// Used to call <see cref="XMPPSocketListener.Dispose"/> during garbage collection.
		/// </summary>
		~XMPPSocketListener()
		{
			// Dispose(false) skips all work, so finalization itself releases nothing.
			Dispose(false);
		}

		/// <summary>
		/// Releases allocated resources by this instance.
		/// </summary>
		/// <param name="disposing">
		/// True if this <see cref="XMPPSocketListener"/> is being disposed by code instead of
		/// during garbage collection.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// Only explicit disposal acts: under the lock it signals shutdown, closes the pause
			// gate and closes the socket, and the finally block marks the listener Stopped and
			// disposed even if closing threw.
			if (disposing)
			{
				if (!_disposed)
				{
					lock (this)
					{
						try
						{
							if (!_disposeInProgress)
							{
								_disposeInProgress = true;
							}
							_shutdown.Set();
							_unpaused.Reset();
							closeSocket();
						}
						catch (Exception ex)
						{
							if (WTrace.TraceEnabled)
							{
								WTrace.TraceVerbose("Socket Listener Dispose", _myType, "Error disposing socket listener {0}: {1}", _listenerID, ex);
							}
						}
						finally
						{
							_state = ManageableState.Stopped;
							_disposed = true;
						}
					}
				}
				if (_state != ManageableState.Stopped)
				{
					Stop();
				}
			}
		}

		/// <summary>
		/// Compares only endpoint and security protocol; other settings are ignored, and this
		/// listener must already have an endpoint.
		/// </summary>
		public bool Equals(XMPPSocketListenerConfig listenerConfig)
		{
			return (_localEndpoint.Equals(listenerConfig.LocalEndPoint)
					&& listenerConfig.SecurityType == _secureProtocol);
		}

		/// <summary>
		/// Two listeners match on endpoint and security protocol alone, the same pair the config
		/// overload checks.
		/// </summary>
		public bool Equals(XMPPSocketListener listener)
		{
			return (_localEndpoint.Equals(listener.LocalEndPoint)
					&& listener.SecureProtocol == _secureProtocol);
		}

		/// <summary>
		/// Puts this instance in the paused state.  Some processing will continue
		/// until the Resume method is called
		/// </summary>
		public void Pause()
		{
			lock (this)
			{
				// After shutdown the gate is already reset by Stop or Dispose, so it is left
				// alone; the state still becomes Paused.
				if (!_shutdown.WaitOne(0, false))
				{
					_unpaused.Reset();
				}
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_packetProc.TraceCategory, _myType, "Pausing XMPP Socket Listener ", _listenerID);
				}
				_state = ManageableState.Paused;
			}
		}

		/// <summary>
		/// ReadConfiguration specifies a method that will accept an extensible element which will be parsed to extract 
		/// configuration information for the implementers.
		/// </summary>
		/// <param name="config"></param>
		public void ReadConfiguration(object config)
		{
			// Any other config type throws InvalidConfigurationTypeException; a null config fails
			// at the GetType call instead.
			if (!(config is XMPPSocketListenerConfig))
			{
				throw new InvalidConfigurationTypeException(config.GetType(), typeof(XMPPSocketListenerConfig));
			}

			XMPPSocketListenerConfig listenerConfig = (XMPPSocketListenerConfig)config;
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(_packetProc.TraceCategory, _myType, "XMPP Socket Listener configuration update started.");
			}
			// A null or empty certificate path clears the certificate; otherwise it is loaded from
			// the file with the configured password.
			if (null == listenerConfig.CertificateFile || listenerConfig.CertificateFile.Length == 0)
			{
				_certificate = null;
			}
			else
			{
				_certificate = CertificateHelper.CreateCertificateFromFile(listenerConfig.CertificateFile, listenerConfig.CertificatePassword);
			}
			// These values affect only sockets accepted afterwards; a new endpoint is used at the
			// next Start because an already bound socket is kept.
			_secureProtocol = listenerConfig.SecurityType;
			_localEndpoint = listenerConfig.LocalEndPoint;
			_newSocketSecondaryBufferMaxSize = listenerConfig.MaximumSecondaryBufferSize;
			_newSocketSecondaryBufferMinSize = listenerConfig.MinimumSecondaryBufferSize;
			_newSocketCategory = listenerConfig.NewSocketCategory;
			_newSocketDirection = listenerConfig.NewSocketDirection;
			_newSocketStreamType = listenerConfig.NewSocketStreamType;
			_streamTypes = listenerConfig.StreamTypes;
			_adobePolicyFilename = listenerConfig.AdobePolicyFilename;
			// Each call builds a fresh pool, so sockets created earlier were given the previous
			// one.
			_bufferPool = new BufferPool(listenerConfig.BufferPoolConfig);
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(_packetProc.TraceCategory, _myType, "XMPP Socket Listener configuration update complete.");
			}
		}

		private void Restart()
		{
			try
			{
				Stop();
			}
			catch (Exception)
			{
			}
			Start();
		}

		/// <summary>
		/// Resumes the packet processing of a paused or stopped instance
		/// </summary>
		public void Resume()
		{
			// Opens the pause gate so waiting accept callbacks continue; it creates no listening
			// socket, so a stopped listener still needs Start to accept again.
			lock (this)
			{
				_state = ManageableState.Resuming;
				_unpaused.Set();
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_packetProc.TraceCategory, _myType, "Resuming XMLStreamSender");
				}
				_state = ManageableState.Started;
			}
		}

		/// <summary>
		/// Starts the BeginAccept Method to begin accepting new Sockets
		/// </summary>
		public void Start()
		{
			// Start requires no existing listening socket and an endpoint with an address;
			// shutdown is reset and the gate opened before the first accept so the callback does
			// not take the shutdown path.
			lock (this)
			{
				if (null != _listeningSocket)
				{
					throw new SocketAlreadyInstantiatedException(_listenerID);
				}
				if (_localEndpoint == null || _localEndpoint.Address == null)
					throw new NullReferenceException("Local endpoint must not be Null.  Unable to start listener.");
				_shutdown.Reset();
				_unpaused.Set();
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_packetProc.TraceCategory, _myType, "XMPP Socket listener starting. Endpoint: '{0}', Security: {1}", _localEndpoint,
							_secureProtocol);
				}
				try
				{
					// IPv4 only; the backlog of Int32.MaxValue asks for the largest queue and
					// leaves the operating system to apply its own limit.
					_listeningSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					_listeningSocket.Bind(_localEndpoint);
					_listeningSocket.Listen(Int32.MaxValue);
					_listeningSocket.BeginAccept(BeginAcceptCallback, null);
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceInfo(_packetProc.TraceCategory, _myType,
								"XMPP Socket listener started and ready to accept connections. IP: '{0}', Port: '{1}', Security: {2}",
								_localEndpoint.Address, _localEndpoint.Port, _secureProtocol);
					}
				}
				catch (SocketException seException)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError(_packetProc.TraceCategory, _myType,
								"XMPP Socket listener is unable to start IP: '{0}', Port: '{1}', Security: {2}, Error Code {3}, Error: {4}",
								_localEndpoint.Address, _localEndpoint.Port, _secureProtocol, seException.ErrorCode, seException);
					}
					// If the socket was created, Stop closes it and nulls the field so Start can
					// be retried; the exception is rethrown and the state is not set to Started.
					if (null != _listeningSocket)
					{
						Stop();
					}
					throw;
				}
				catch (Exception e)
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError(_packetProc.TraceCategory, _myType,
								"XMPP Socket listener is unable to start IP: '{0}', Port: '{1}', Security: {2}, Error: {3}", _localEndpoint.Address,
								_localEndpoint.Port, _secureProtocol, e);
					}
					if (null != _listeningSocket)
					{
						Stop();
					}
					throw;
				}
				// A default pool is made only when ReadConfiguration never supplied one.
				if (_bufferPool == null)
					_bufferPool = new BufferPool();
				_state = ManageableState.Started;
			}
		}

		/// <summary>
		/// Puts this instance in a Stopped state.  Use the Start method to resume processing.
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				// Tracing is wrapped because the endpoint may be null; on failure the ID is traced
				// instead, then the same shutdown sequence as Dispose runs, but Start can be
				// called again afterwards.
				try
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceInfo(_packetProc.TraceCategory, _myType,
								"Stopping XMPP Socket Listener. IP: '{0}', Port: '{1}', Security: {2}", _localEndpoint.Address, _localEndpoint.Port,
								_secureProtocol);
					}
				}
				catch
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceError(_packetProc.TraceCategory, _myType, "Stopping XMPP Socket Listener {0}", _listenerID);
					}
				}

				_shutdown.Set();
				_unpaused.Reset();
				closeSocket();
				_state = ManageableState.Stopped;
			}
		}

		/// <summary>
		/// Gets or sets the flash policy filename which is served over the connection and configured
		/// via the XMPP listener configuration.
		/// </summary>
		public string AdobePolicyFilename
		{
			get
			{
				return _adobePolicyFilename;
			}
			set
			{
				_adobePolicyFilename = value;
			}
		}

		/// <summary>
		/// Gets/Sets the inactivity timeout (in seconds) for HTTP-Polling BOSH
		/// sessions.
		/// </summary>
		public int BoshSessionInactivityLimit
		{
			get
			{
				return _boshSessionInactivityLimit;
			}
			set
			{
				_boshSessionInactivityLimit = value;
			}
		}

		/// <summary>
		/// Gets the new sockets accepted by this listener's TLS certificate when
		/// configured for TLS using a shared certificate.
		/// </summary>
		public X509Certificate Certificate
		{
			get
			{
				return _certificate;
			}
		}

		protected bool DisposedOrDisposing
		{
			get
			{
				// Locking this from a thread already inside a lock(this) block is allowed, since
				// monitors are reentrant.
				lock (this)
				{
					return (_disposed || _disposeInProgress);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether an error occurred in the listening process.
		/// </summary>
		public bool Errored
		{
			get
			{
				lock (_erroredLock)
				{
					return _errored;
				}
			}
			// Only accept failures set it, and nothing in this class clears it.
			private set
			{
				lock (_erroredLock)
				{
					_errored = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the unique numeric identifer of this listener.
		/// </summary>
		public long ListenerID
		{
			get
			{
				return _listenerID;
			}
			set
			{
				// Write-once: every constructor stores the given ID, so this setter succeeds only
				// if -1 was passed; any other held value throws
				// ListenerIDCannotBeReassignedException.
				if (_listenerID != ListenerIDNotAssignedValue)
				{
					throw new ListenerIDCannotBeReassignedException(_listenerID);
				}
				_listenerID = value;
			}
		}

		/// <summary>
		/// Gets the local endpoint this listener is configured to listen for new sockets.
		/// </summary>
		public IPEndPoint LocalEndPoint
		{
			get
			{
				return _localEndpoint;
			}
		}

		/// <summary>
		/// Gets the current state of this listener instance.
		/// </summary>
		public ManageableState ManageableState
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Gets the default secure protocol of any sockets accepted by this listener.
		/// </summary>
		public Net.Security.SupportedSecureProtocol SecureProtocol
		{
			get
			{
				return _secureProtocol;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="XMPPSocketListenerConfig">XMPP streams supported via Bidirectional sockets.</see>
		/// </summary>
		public StreamTypesEnum StreamTypes
		{
			get
			{
				return _streamTypes;
			}
			set
			{
				_streamTypes = value;
			}
		}
	}
}
