using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using Raldatro.Net.Security;
using Raldatro.Proxy.Client;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Dns;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.Anonymous;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.SASL.Plain;
using Raldatro.DrareTro.Core.SASL.SSPI;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.Threading;
using Raldatro.Trace;
using JidTimeout = Raldatro.DrareTro.Base.TimeoutException;

namespace Raldatro.DrareTro.Core
{
	[TraceableAttribute(TraceLevel.Info)]
	public class Session: PacketFactory
	{
		#region Private Variables

		/// <summary>
		/// The login and connect wait is static and shared by all sessions. It starts at 30000 ms,
		/// the same value as DEFAULT_LOGIN_TIMEOUT.
		/// </summary>
		private static int _loginTimeout = DEFAULT_LOGIN_TIMEOUT;
		private const int DEFAULT_LOGIN_TIMEOUT = 1000 * 30;
		private readonly List<string> _appliedStreamFeatures;
		private static Random _randomizer = new Random();
		private readonly StreamFeatureDictionary _supportedFeatures;
		private JabberID _clientJID;
		private CompressionPacketFactory _compressionFactory;
		private XMPPSocket _Connection;
		private int _defaultTimeoutMS;
		private DialbackPacketFactory _dialbackFactory;
		private string _domain;
		private IQPacketFactory _iqFactory;
		private bool _isAuthenticated;
		private MessagePacketFactory _messageFactory;
		private Type _myType;
		private PacketFactoryCollection _packetFactoryCollection;
		private PresencePacketFactory _presenceFactory;
		private static PacketPriorityTree _prototypePackets;
		private volatile bool _raisedStreamClosed;
		private SASLPacketFactory _saslFactory;
		private ConnectionOptions _ServerInfo;
		private string _SessionFrom;
		private string _SessionID;
		private StreamPacketFactory _streamFactory;
		private StreamFeaturesResponse _streamFeatures;
		private TLSPacketFactory _tlsFactory;
		private PacketProcessor _XMLPacketServer;
		private string CloseStream_CloseStreamPacket;
		private string StreamClose_CloseStreamFragment;

		#endregion

		#region Public Events

		public delegate void OnAsynchronousExceptionEventHandler(Exception ex);
		public delegate void OnAsynchronousExceptionWithSocketIDEventHandler(Exception ex, long socketID);
		public delegate void OnXMLReceivedEventHandler(string xml, long socketID);
		public delegate void OnXMLSentEventHandler(string xml, long socketID);

		public event OnAsynchronousExceptionEventHandler OnAsynchronousException;
		public event OnAsynchronousExceptionWithSocketIDEventHandler OnAsynchronousExceptionWithSocketID;
		public event OnXMLReceivedEventHandler OnXMLReceived;
		public event OnXMLSentEventHandler OnXMLSent;

		#endregion

		#region Constructors

		public Session()
			: base(new string[0])
		{
			_SessionID = string.Empty;
			_SessionFrom = string.Empty;
			_packetFactoryCollection = new PacketFactoryCollection();
			// 20000 ms is the default for sends, stream opens and non-SASL auth.
			_defaultTimeoutMS = 1000 * 20;
			_domain = string.Empty;
			_appliedStreamFeatures = new List<string>();
			_supportedFeatures = new StreamFeatureDictionary();
			// The same fragment is kept twice: one copy is sent by CloseStream and the other is
			// compared against in StreamClose.
			CloseStream_CloseStreamPacket = new CloseStreamRequest().GetXMLFragment();
			StreamClose_CloseStreamFragment = new CloseStreamRequest().GetXMLFragment();
			_myType = GetType();
			Init();
		}

		public Session(ConnectionOptions ServerInfo)
			: base(new string[0])
		{
			_SessionID = string.Empty;
			_SessionFrom = string.Empty;
			_packetFactoryCollection = new PacketFactoryCollection();
			_defaultTimeoutMS = 1000 * 20;
			_domain = string.Empty;
			_appliedStreamFeatures = new List<string>();
			_supportedFeatures = new StreamFeatureDictionary();
			CloseStream_CloseStreamPacket = new CloseStreamRequest().GetXMLFragment();
			StreamClose_CloseStreamFragment = new CloseStreamRequest().GetXMLFragment();
			_myType = GetType();
			_ServerInfo = ServerInfo;
			Init();
			// This constructor connects synchronously and throws if the server cannot be reached.
			Connect();
		}

		public Session(string ServerName)
			: base(new string[0])
		{
			_SessionID = string.Empty;
			_SessionFrom = string.Empty;
			_packetFactoryCollection = new PacketFactoryCollection();
			_defaultTimeoutMS = 1000 * 20;
			_domain = string.Empty;
			_appliedStreamFeatures = new List<string>();
			_supportedFeatures = new StreamFeatureDictionary();
			CloseStream_CloseStreamPacket = new CloseStreamRequest().GetXMLFragment();
			StreamClose_CloseStreamFragment = new CloseStreamRequest().GetXMLFragment();
			_myType = GetType();
			_ServerInfo = new ConnectionOptions(ServerName);
			Init();
			Connect();
		}

		public Session(string ServerName, int Port)
			: this(new ConnectionOptions(ServerName, Port))
		{
		}

		public Session(string ServerName, int Port, SupportedSecureProtocol Protocol)
			: this(new ConnectionOptions(ServerName, Port, Protocol))
		{
		}
		#endregion

		#region Public Properties

		public Collection<string> AppliedStreamFeatures
		{
			// Callers get a copy, so they cannot change the applied-feature list that negotiation
			// relies on.
			get { return new Collection<string>(_appliedStreamFeatures); }
		}

		public XMPPSocket ClientConnection
		{
			get { return _Connection; }
		}

		public JabberID ClientJID
		{
			get { return _clientJID; }
			set { _clientJID = value; }
		}

		public CompressionPacketFactory CompressionFactory
		{
			get { return _compressionFactory; }
		}

		public int DefaultTimeoutMS
		{
			get { return _defaultTimeoutMS; }
			set { _defaultTimeoutMS = value; }
		}

		public DialbackPacketFactory DialbackFactory
		{
			get { return _dialbackFactory; }
		}

		public string Domain
		{
			get { return _domain; }
		}

		public StreamFeatureDictionary Features
		{
			get { return _supportedFeatures; }
		}

		public IQPacketFactory IQFactory
		{
			get { return _iqFactory; }
		}

		public bool IsAuthenticated
		{
			get { return _isAuthenticated; }
			internal set { _isAuthenticated = value; }
		}

		public bool IsConnected
		{
			// A session counts as connected only while the underlying socket reports a live
			// connection.
			get { return _Connection != null && _Connection.Client != null && _Connection.Client.Connected; }
		}

		public bool IsSecureConnection
		{
			get
			{
				// Asking for the security state of a closed session throws instead of returning
				// false.
				if (IsConnected == false)
				{
					throw new InvalidOperationException("Not Connected");
				}
				if (ClientConnection == null)
				{
					throw new InvalidOperationException("Not Connected");
				}
				if (ClientConnection.NetworkStream == null)
				{
					throw new InvalidOperationException("Not Connected");
				}
				if (ClientConnection.NetworkStream.SecureProtocol == SupportedSecureProtocol.None)
				{
					return false;
				}
				return true;
			}
		}

		public static int LoginTimeoutMs
		{
			get { return _loginTimeout; }
			set { _loginTimeout = value; }
		}

		public MessagePacketFactory MessageFactory
		{
			get { return _messageFactory; }
		}

		public PacketFactoryCollection PacketFactories
		{
			get { return _packetFactoryCollection; }
		}

		public PresencePacketFactory PresenceFactory
		{
			get { return _presenceFactory; }
		}

		public override PacketPriorityTree PrototypePackets
		{
			get
			{
				if (_prototypePackets == null)
				{
					_prototypePackets = new PacketPriorityTree();
				}
				return _prototypePackets;
			}
		}

		public SASLPacketFactory SASLFactory
		{
			get { return _saslFactory; }
		}

		public ConnectionOptions ServerInformation
		{
			get { return _ServerInfo; }
		}

		public string SessionFrom
		{
			get { return _SessionFrom; }
		}

		public string SessionID
		{
			get { return _SessionID; }
		}

		public CultureInfo StreamCulture
		{
			get { return _ServerInfo.StreamCulture; }
		}

		public StreamPacketFactory StreamFactory
		{
			get { return _streamFactory; }
		}

		public TLSPacketFactory TLSFactory
		{
			get { return _tlsFactory; }
		}


		#endregion

		#region Adding and Removing Handlers

		/// <summary>
		/// Extensions belong to the individual factories, so the session refuses them.
		/// </summary>
		public override void AddExtension(PacketExtension extension)
		{
			throw new NotSupportedException("Cannot access extensions from Session.  Add your extension to the PacketFactories for the types of packets you'd like your extension to be applied to.");
		}

		public override void AddHandler(Type packetType, PacketReceivedDelegate handler)
		{
			AddHandler(null, packetType, handler, null, false, false);
		}

		public override void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler)
		{
			AddHandler(fromJID, packetType, handler, null, false, false);
		}

		public override void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, null, matchSubclass, false);
		}

		public override void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state)
		{
			AddHandler(fromJID, packetType, handler, state, false, false);
		}

		public override void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, state, matchSubclass, false);
		}

		public override void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass, bool oneTime)
		{
			// A handler for the base Packet type with subclass matching is added to every factory,
			// because no single factory owns all packet types.
			if (packetType.Equals(typeof (Packet)) && matchSubclass)
			{
				foreach (PacketFactory factory in PacketFactories)
				{
					factory.AddHandler(fromJID, packetType, handler, state, matchSubclass, oneTime);
				}
			}
			else
			{
				// Any other type goes to the one factory that handles it. A type no factory
				// handles fails at this call.
				PacketFactory factory = GetFactoryByPacketType(packetType);
				factory.AddHandler(fromJID, packetType, handler, state, matchSubclass, oneTime);
			}
		}

		public override void AddOneTimeHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, state, matchSubclass, true);
		}

		protected override void AsynchronousException(Exception ex)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceError(_myType, "Asynchronous Exception: {0}", ex);
			}
			if (OnAsynchronousException != null)
			{
				OnAsynchronousException(ex);
			}
		}

		protected override void AsynchronousException(Exception ex, long socketID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceError(_myType, "Asynchronous Exception on Socket {0}: {1}", socketID, ex);
			}
			if (OnAsynchronousExceptionWithSocketID != null)
			{
				OnAsynchronousExceptionWithSocketID(ex, socketID);
			}
		}

		private void AttemptNextConnect(ConnectAsyncResult ar)
		{
			try
			{
				// SRV results are only used when some exist and SkipSRV is off. Otherwise the
				// single configured EndPoint is retried.
				if (_ServerInfo.HasDnsSRVResults == true && _ServerInfo.SkipSRV == false)
				{
					AttemptNextSrvResultConnect(ar);
				}
				else
				{
					AttemptNextNoSrvConnect(ar);
				}
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceWarning("Client Connection", _myType, "An error occurred trying to connect to a server for domain {0}: {1}.",
					                    _ServerInfo.XMPPDomain, ex);
				}
				ar.SetComplete(ex);
				return;
			}
		}

		private void AttemptNextNoSrvConnect(ConnectAsyncResult ar)
		{
			try
			{
				try
				{
					ar.MyAsyncState.Sckt = GetSocket();

					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("Client Connection", _myType,
						                    "Attempting to connect to server at '{0}' for domain '{1}' on retry {2} of {3}.",
						                    _ServerInfo.EndPoint, _ServerInfo.XMPPDomain, ar.MyAsyncState.Retry, _ServerInfo.ConnectionRetries);
					}

					ar.MyAsyncState.CurrentHost = _ServerInfo.EndPoint;

					IPEndPoint localEndpoint = ChooseLocalEndpoint();

					ar.MyAsyncState.Sckt.BeginConnect(_ServerInfo.EndPoint, localEndpoint, _ServerInfo.SecureProtocol, NoSrvConnectCallback, ar);
				}
				catch (Exception ex)
				{
					HandleNoSrvConnectException(ar, ex);
				}
			}
			catch (Exception ex)
			{
				ar.SetComplete(ex);
				return;
			}
		}

		private void AttemptNextSrvHostConnect(ConnectAsyncResult ar)
		{
			try
			{
				CombinedDnsResult result = _ServerInfo.DNSResults[ar.MyAsyncState.SrvResult];
				IPAddress hostIp = result.HostIPAddresses[ar.MyAsyncState.HostIp];
				ar.MyAsyncState.Sckt = GetSocket();
				int port = _ServerInfo.Port;
				// The SRV record's port takes precedence over the configured port. A result
				// without an SRV record (for example a plain host lookup) uses ServerInfo.Port.
				if (result.SRVRecord != null)
				{
					port = result.SRVRecord.Port;
				}
				ar.MyAsyncState.CurrentHost = new IPEndPoint(hostIp, port);
				try
				{
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose("Client Connection", _myType,
						                    "Attempting to connect to server at '{0}' for domain '{1}' on retry {2} of {3}.",
						                    ar.MyAsyncState.CurrentHost, _ServerInfo.XMPPDomain, ar.MyAsyncState.Retry,
						                    _ServerInfo.ConnectionRetries);
					}
					IPEndPoint localEndpoint = ChooseLocalEndpoint();
					ar.MyAsyncState.Sckt.BeginConnect(ar.MyAsyncState.CurrentHost, localEndpoint, _ServerInfo.SecureProtocol, SrvBasedConnectCallback, ar);
				}
				catch (Exception ex)
				{
					HandleSrvHostConnectException(ar, ex);
				}
			}
			catch (Exception ex)
			{
				ar.SetComplete(ex);
				return;
			}
		}

		private void AttemptNextSrvResultConnect(ConnectAsyncResult ar)
		{
			try
			{
				CombinedDnsResult result = _ServerInfo.DNSResults[ar.MyAsyncState.SrvResult];
				// Every SRV result starts again at its first host IP.
				ar.MyAsyncState.HostIp = 0;
				// An SRV result with no resolved addresses is skipped by recursing to the next
				// result. Running past the end of DNSResults throws, and the outer catch then
				// completes the connect with that exception.
				if (result.HostIPAddresses == null)
				{
					ar.MyAsyncState.SrvResult++;
					AttemptNextSrvResultConnect(ar);
				}
				else
				{
					AttemptNextSrvHostConnect(ar);
				}
			}
			catch (Exception ex)
			{
				ar.SetComplete(ex);
				return;
			}
		}

		private static void AuthDiscoveryRequestCallback(IAsyncResult ar)
		{
			// These callbacks are static, so all state travels in the async result.
			NonSASLAuthAsyncResult myAr = ar.AsyncState as NonSASLAuthAsyncResult;
			try
			{
				AuthDiscoveryResponse response = myAr.MyAsyncState.Connection.EndSend(ar) as AuthDiscoveryResponse;

				if (response == null)
				{
					throw new AuthenticationException("The server does not support plain text or digest authentication.  Unable to proceed.");
				}

				// Digest is preferred whenever the server offers it. Plain text is used only when
				// digest is missing and plain text is offered; with neither, authentication fails.
				if (!response.SupportDigest)
				{
					if (!response.SupportPlainText)
					{
						throw new AuthenticationException("The server does not support plain text or digest authentication.  Unable to proceed.");
					}

					AuthPlainTextPasswordRequest plainTextRequest = new AuthPlainTextPasswordRequest(
						myAr.MyAsyncState.UserJID.UserName, myAr.MyAsyncState.Password, myAr.MyAsyncState.UserJID.Resource);
					// send the request with the new one
					myAr.MyAsyncState.Connection.BeginSend(plainTextRequest, myAr.MyAsyncState.Connection.DefaultTimeoutMS, AuthRequestCallback, myAr);
				}
				else
				{
					// The digest request includes the stream SessionID, so this must run on the
					// stream whose ID was recorded from the open-stream response.
					AuthDigestPasswordRequest digestRequest = new AuthDigestPasswordRequest(
						myAr.MyAsyncState.UserJID.UserName, myAr.MyAsyncState.Password,
						myAr.MyAsyncState.UserJID.Resource, myAr.MyAsyncState.Connection.SessionID);
					// send the request with the new one
					myAr.MyAsyncState.Connection.BeginSend(digestRequest, myAr.MyAsyncState.Connection.DefaultTimeoutMS, AuthRequestCallback, myAr);
				}
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void AuthRequestCallback(IAsyncResult ar)
		{
			NonSASLAuthAsyncResult myAr = ar.AsyncState as NonSASLAuthAsyncResult;
			try
			{
				IQResultResponse response = myAr.MyAsyncState.Connection.EndSend(ar) as IQResultResponse;

				if (response == null)
				{
					throw new AuthenticationException("Invalid response received.");
				}
				// ClientJID and IsAuthenticated are set only after the server answers with an IQ
				// result. Any other reply type counts as a failed login.
				myAr.MyAsyncState.Connection.ClientJID = myAr.MyAsyncState.UserJID;
				myAr.MyAsyncState.Connection.IsAuthenticated = true;
				myAr.SetComplete();
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		public IAsyncResult BeginConnect(AsyncCallback callback, object state)
		{
			if (IsConnected == true)
			{
				throw new InvalidOperationException("Already Connected.");
			}
			if (_ServerInfo == null)
			{
				throw new ArgumentException("The ConnectionOptions for this session have not yet been set.");
			}
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Client Connection", _myType, "Connecting to XMPP Domain: {0}", _ServerInfo.XMPPDomain);
			}
			ConnectAsyncResult myAr = new ConnectAsyncResult(callback, state);
			AttemptNextConnect(myAr);
			return myAr;
		}

		public IAsyncResult BeginConnect(ConnectionOptions serverInfo, AsyncCallback callback, object state)
		{
			// The supplied options replace any earlier ones, even if the connect then fails.
			_ServerInfo = serverInfo;
			return BeginConnect(callback, state);
		}

		public static IAsyncResult BeginDoNonSASLAuth(Session connectedSession, JabberID user, string password, AsyncCallback callback, object state)
		{
			// The async result is created before the argument checks, but those checks throw
			// synchronously to the caller rather than completing the result.
			NonSASLAuthAsyncResult myAr = new NonSASLAuthAsyncResult(connectedSession, user, password, callback, state);

			JabberID.AssertNotEmpty(user);
			if (user.IsServerJID())
			{
				throw new ArgumentException("user must be a bare or full JID");
			}
			// A bare JID gets a random resource made of 32 hex digits. This changes the JabberID
			// object the caller passed in.
			if (user.IsBareJID())
			{
				user.Resource = Guid.NewGuid().ToString("n");
			}

			AuthDiscoveryRequest discoveryRequest = new AuthDiscoveryRequest(user);
			connectedSession.BeginSend(discoveryRequest, myAr.MyAsyncState.Connection.DefaultTimeoutMS, AuthDiscoveryRequestCallback, myAr);

			return myAr;
		}

		/// <summary>
		/// Begins to login a new Session to the server specified by the options.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="enableNonSASLAuth">
		/// If true and the server returns no stream features at all or returns a NonSASL stream express then Non-SASL authentication will be attempted.
		/// This should only be turned on if the application is certain that only NonSASL authentication will be possible.
		/// </param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <returns>The async result to pass to EndLogin.</returns>
		public static IAsyncResult BeginLogin(string username, string password, string resource, bool enableNonSASLAuth,
		                                      ConnectionOptions options, AsyncCallback callback, object state)
		{
			Session newSession = new Session();
			LoginAsyncResult myAr = new LoginAsyncResult(username, password, resource, enableNonSASLAuth, options, newSession, callback, state);
			InitializeLoginStreamFeatures(myAr.MyAsyncState);
			// A new Session is created for each login. Connect, stream open and authentication run
			// in a chain of callbacks, each finishing the shared result on error.
			newSession.BeginConnect(options, ConnectionCompleteCallback, myAr);
			return myAr;
		}

		public static IAsyncResult BeginLogin(AuthMechanisms mechanisms, ConnectionOptions options, string resource, CultureInfo culture, AsyncCallback callback, object state)
		{
			if (options == null)
			{
				throw new ArgumentNullException("ConnectionOptions are required.");
			}

			Session newSession = new Session();

			// The culture is written into the caller's options object.
			options.StreamCulture = culture;

			LoginAsyncResult myAr = new LoginAsyncResult(mechanisms, resource, false, options, newSession, callback, state);
			InitializeLoginStreamFeatures(myAr.MyAsyncState);
			newSession.BeginConnect(options, ConnectionCompleteCallback, myAr);
			return myAr;
		}

		public static IAsyncResult BeginLoginAnonymous(ConnectionOptions options, string resource, CultureInfo culture, AsyncCallback callback, object state)
		{
			// The culture is set on the options and then read back from them, so both login paths
			// use the same value.
			options.StreamCulture = culture;
			AuthMechanisms mechanisms = new AuthMechanisms { new AnonymousAuthMechanism() };
			return BeginLogin(mechanisms, options, resource, options.StreamCulture, callback, state);
		}

		public static IAsyncResult BeginLoginSSPI(ConnectionOptions options, string resource)
		{
			return BeginLoginSSPI(options, resource, null, null);
		}

		public static IAsyncResult BeginLoginSSPI(ConnectionOptions options, string resource, AsyncCallback callback, object state)
		{
			// SPNEGO is offered ahead of NTLM through their order arguments 0 and 1.
			AuthMechanisms mechanisms = new AuthMechanisms { new SPNEGOAuthMechanism(0), new NTLMAuthMechanism(1) };
			return BeginLogin(mechanisms, options, resource, options.StreamCulture, callback, state);
		}

		public IAsyncResult BeginOpenStream(string domainName, int msTimeout, AsyncCallback callback, object state)
		{
			// Connection options created from the domain name alone exist only so that the stream
			// culture can be read.
			if (_ServerInfo == null)
			{
				_ServerInfo = new ConnectionOptions(domainName);
			}
			return BeginOpenStream(domainName, msTimeout, _ServerInfo.StreamCulture, callback, state);
		}

		public IAsyncResult BeginOpenStream(string domainName, int msTimeout, CultureInfo culture, AsyncCallback callback, object state)
		{
			return BeginOpenStream2(domainName, msTimeout, culture, callback, state);
		}

		private IAsyncResult BeginOpenStream2(string domainName, int msTimeout, CultureInfo culture, AsyncCallback callback, object state)
		{
			return BeginOpenStream2(domainName, msTimeout, culture, _ServerInfo, this, callback, state);
		}

		private static IAsyncResult BeginOpenStream2(string domainName, int msTimeout, CultureInfo culture, ConnectionOptions options, Session connection, AsyncCallback callback, object state)
		{
			if (connection.IsConnected == false)
			{
				throw new InvalidOperationException("Not Connected");
			}

			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(typeof(Session), "Opening Stream with timeout of {0}.", msTimeout);
			}

			// The stream culture and domain are stored on the session, so later sends are stamped
			// with this culture.
			connection._ServerInfo.StreamCulture = culture;
			connection._domain = domainName;

			OpenStreamAsyncResult myAr = new OpenStreamAsyncResult(msTimeout, options, connection, callback, state);

			InitializeStreamFeatures(myAr.MyAsyncState);

			OpenStreamRequest openRequest = new OpenStreamRequest(StreamNamespaceEnum.Client);
			openRequest.To = JabberID.Parse(domainName);
			openRequest.Culture = culture;
			// A Jabber-type stream sends no version attribute, while an XMPP stream declares
			// version 1.0. The server's reply version then decides whether stream features are
			// awaited.
			if (options.StreamType == StreamTypeEnum.Jabber)
			{
				openRequest.Version = string.Empty;
			}
			else
			{
				openRequest.Version = "1.0";
			}
			string openStream = openRequest.GetXMLFragment();
			byte[] openStreamBytes = Encoding.UTF8.GetBytes(openStream);

			// Handlers are registered before the stream header is sent so that a fast server reply
			// cannot arrive before anyone is listening.
			connection.AddOneTimeHandler(null, typeof(OpenStreamResponse), IncomingOpenStreamHandler, myAr, false);
			// Any stream-error handler left over from an earlier open (such as before a restart)
			// is removed first. Otherwise it would fire for the previous async result instead of
			// this one.
			connection.RemoveHandler(null, typeof(StreamErrorResponse), IncomingStreamErrorDuringOpenStreamHandler);
			connection.AddOneTimeHandler(null, typeof(StreamErrorResponse), IncomingStreamErrorDuringOpenStreamHandler, myAr, false);

			// The header is sent as raw UTF-8 bytes straight on the socket, bypassing the packet
			// factories.
			connection.ClientConnection.BeginSend(openStreamBytes, OpenStreamRequestSentCallback, myAr);
			// The XML-sent notification is raised by hand because the raw send does not go through
			// a factory that would report it.
			PacketProcessor.OnSocketXmlSent(openStream, myAr.MyAsyncState.Connection.ClientConnection.SocketID);
			return myAr;
		}

		public override IAsyncResult BeginSend(Packet packet)
		{
			return BeginSend(packet, DefaultTimeoutMS, null);
		}

		public override IAsyncResult BeginSend(Packet packet, AsyncCallback callback)
		{
			return BeginSend(packet, DefaultTimeoutMS, callback);
		}

		public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback)
		{
			return BeginSend(packet, Timeout, callback, null);
		}

		public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback, object state)
		{
			IAsyncResult retVal;
			PacketFactory tgtFactory = GetFactoryByPacketType(packet);
			// Every outgoing packet is stamped with the current socket ID, which requires a
			// connected session.
			packet.SocketID = _Connection.SocketID;
			try
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_myType, "BeginSending Packet {0} Via {1}", packet.GetType().Name, tgtFactory.GetType().Name);
				}

				// A packet without its own xml:lang gets the stream culture. An explicit language
				// is left as is.
				if (packet.HasXMLLangAttribute() == false)
				{
					packet.Culture = StreamCulture;
				}

				retVal = tgtFactory.BeginSend(packet, Timeout, callback, state);
			}
			catch (Exception)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Send of packet type {" + packet.GetType().Name + "} failed.", GetType());
				}
				throw;
			}
			return retVal;
		}

		public override bool CanHandlePacketType(Packet p)
		{
			return _packetFactoryCollection.CanHandlePacketType(p);
		}

		public override bool CanHandlePacketType(Type packetType)
		{
			return _packetFactoryCollection.CanHandlePacketType(packetType);
		}

		private IPEndPoint ChooseLocalEndpoint()
		{
			if (_ServerInfo.ClientIPs != null && _ServerInfo.ClientIPs.Length > 0)
			{
				int randomIpAddressIndex = 0;
				lock (_randomizer)
				{
					// Random is not thread-safe, and the shared instance may be called by connect
					// attempts from several sessions at once, hence the lock. Port 0 lets the
					// operating system pick the local port.
					randomIpAddressIndex = _randomizer.Next(0, _ServerInfo.ClientIPs.Length);
				}
				return new IPEndPoint(_ServerInfo.ClientIPs[randomIpAddressIndex], 0);
			}
			// With no client IPs configured, the operating system chooses both the local address
			// and the port.
			return new IPEndPoint(IPAddress.Any, 0);
		}

		public void CloseStream()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(_myType, "Closing Packet Stream");
			}
			_XMLPacketServer.CloseStream(CloseStream_CloseStreamPacket, _Connection.SocketID);
		}

		public void Connect()
		{
			this.EndConnect(this.BeginConnect(null, null));
		}

		public void Connect(ConnectionOptions serverInfo)
		{
			_ServerInfo = serverInfo;
			Connect();
		}

		public void Connect(string serverName, int port)
		{
			Connect(new ConnectionOptions(serverName, port));
		}

		private static void ConnectionCompleteCallback(IAsyncResult ar)
		{
			LoginAsyncResult myAr = ar.AsyncState as LoginAsyncResult;
			try
			{
				myAr.MyAsyncState.Connection.EndConnect(ar);

				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Client", typeof(Session), "Connection Complete: {0}", myAr.MyAsyncState.Options.XMPPDomain);
				}
				// The stream is opened only after the connection is confirmed, using the domain
				// and culture from the login options.
				myAr.MyAsyncState.Connection.BeginOpenStream(myAr.MyAsyncState.Options.XMPPDomain, myAr.MyAsyncState.Connection.DefaultTimeoutMS, myAr.MyAsyncState.Options.StreamCulture, OpenStreamCompleteCallback, myAr);
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		public override void Dispose()
		{
			try
			{
				// Disposal is guarded by the connection field, which is nulled, so a second
				// Dispose does nothing. Errors during disposal are only traced, never thrown.
				if (_Connection != null)
				{
					_Connection.Dispose();
					_Connection = null;
					_packetFactoryCollection.Dispose();
					_packetFactoryCollection.Clear();
					_XMLPacketServer.Dispose();
					base.Dispose();
				}
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Session", _myType, "Error while disposing session: {0}", ex);
				}
			}
		}

		public static bool DoNonSASLAuth(Session connectedSession, JabberID user, string password)
		{
			IAsyncResult nonSaslAuthResult = Session.BeginDoNonSASLAuth(connectedSession, user, password, null, null);
			return Session.EndDoNonSASLAuth(nonSaslAuthResult);
		}

		public void EndConnect(IAsyncResult ar)
		{
			ConnectAsyncResult myAr = ar as ConnectAsyncResult;
			if (myAr == null)
			{
				throw new ArgumentException();
			}
			// Connecting is bounded by the static LoginTimeoutMs, not by DefaultTimeoutMS. On
			// timeout the attempt may still finish later in the background.
			if (myAr.IsCompleted == false && myAr.AsyncWaitHandle.WaitOne(Session.LoginTimeoutMs, false) == false)
			{
				throw new JidTimeout("Timeout waiting for connection to complete.");
			}
			if (myAr.AsyncException != null)
			{
				throw myAr.AsyncException;
			}
			// The session adopts the socket of whichever attempt succeeded. A socket that closed
			// in the meantime is reported as closed by the remote host.
			_Connection = myAr.MyAsyncState.Sckt;
			if (_Connection == null || _Connection.Client == null)
			{
				throw new RemoteConnectionFailedStreamException("Connection closed by remote host.");
			}

			myAr.MyAsyncState.Successful = true;

			// EndPoint is overwritten with the address actually connected to, which may be an SRV
			// target rather than the configured one.
			_ServerInfo.EndPoint = (IPEndPoint)_Connection.Client.RemoteEndPoint;
		}

		public static bool EndDoNonSASLAuth(IAsyncResult ar)
		{
			NonSASLAuthAsyncResult myAr = ar as NonSASLAuthAsyncResult;

			// The non-SASL wait uses the session's DefaultTimeoutMS, 20000 ms by default, not the
			// login timeout. This method assumes ar is a NonSASLAuthAsyncResult.
			if (myAr.IsCompleted == false && myAr.AsyncWaitHandle.WaitOne(myAr.MyAsyncState.Connection.DefaultTimeoutMS, false) == false)
			{
				throw new JidTimeout("Timeout waiting for auth to complete");
			}
			if (myAr.AsyncException != null)
			{
				throw myAr.AsyncException;
			}
			return true;
		}

		public static Session EndLogin(IAsyncResult ar)
		{
			LoginAsyncResult myAr = ar as LoginAsyncResult;

			if (myAr == null)
			{
				throw new ArgumentException("Invalid async result");
			}
			// The whole login (connect, stream open, every negotiation step) shares one
			// LoginTimeoutMs budget, 30000 ms unless changed.
			if (myAr.IsCompleted == false && myAr.AsyncWaitHandle.WaitOne(Session.LoginTimeoutMs, false) == false)
			{
				throw new JidTimeout("Timeout waiting for login to complete.");
			}
			if (myAr.AsyncException != null)
			{
				// On a failed login the half-built session is disposed, so callers get either a
				// connected session or an exception.
				if (myAr.MyAsyncState.Connection != null)
				{
					myAr.MyAsyncState.Connection.Dispose();
				}
				throw myAr.AsyncException;
			}
			if (myAr.MyAsyncState.Connection.IsConnected == false)
			{
				myAr.MyAsyncState.Connection.Dispose();
				throw new StreamClosedDuringOpenStreamException("Connection was closed during the login process.");
			}

			// Keep-alive settings are applied only after a login succeeds, taking their values
			// from the connection options.
			myAr.MyAsyncState.Connection.ClientConnection.KeepAliveFrequency = myAr.MyAsyncState.Connection.ServerInformation.KeepAliveFrequencyMilliseconds;
			myAr.MyAsyncState.Connection.ClientConnection.KeepAlives = myAr.MyAsyncState.Connection.ServerInformation.EnableKeepAlives;
			return myAr.MyAsyncState.Connection;
		}

		public static Session EndLoginAnonymous(IAsyncResult ar)
		{
			return EndLogin(ar);
		}

		public static Session EndLoginSSPI(IAsyncResult ar)
		{
			return EndLogin(ar);
		}

		public StreamFeaturesResponse EndOpenStream(IAsyncResult ar)
		{
			return EndOpenStream2(ar);
		}

		private StreamFeaturesResponse EndOpenStream2(IAsyncResult ar)
		{
			OpenStreamAsyncResult myAr = ar as OpenStreamAsyncResult;

			if (myAr == null)
			{
				throw new ArgumentException("Invalid async result");
			}
			// The wait uses the timeout given when the stream was opened. The result is the latest
			// features packet, which is null for a Jabber stream.
			if (ar.IsCompleted == false && ar.AsyncWaitHandle.WaitOne(myAr.MyAsyncState.MsTimeout, false) == false)
			{
				throw new OpenStreamTimeoutException(myAr.MyAsyncState.Options.XMPPDomain);
			}
			if (myAr.AsyncException != null)
			{
				throw myAr.AsyncException;
			}
			return _streamFeatures;
		}

		protected virtual PacketFactory GetFactoryByPacketType(Packet p)
		{
			return _packetFactoryCollection.FindByPacketType(p);
		}

		protected virtual PacketFactory GetFactoryByPacketType(Type packetType)
		{
			return _packetFactoryCollection.FindByPacketType(packetType);
		}

		private static IStreamFeatureNegotiator GetNextFeatureNegotiator(Session connection)
		{
			StreamFeatureDictionary dict = connection.Features;

			ReadOnlyCollection<string> supportedFeatures = new ReadOnlyCollection<string>(connection._appliedStreamFeatures);
			// The applied-feature list is passed in so that features already negotiated on an
			// earlier stream in this session are not chosen again.
			StreamFeature csf = dict.GetNextAvailableFeature(supportedFeatures, connection._streamFeatures);
			if (csf == null)
			{
				return null;
			}

			IStreamFeatureNegotiator negotiator = StreamFeatureNegotiatorFactory.GetNegotiator(csf);

			//if we can't find a default negotiator for the requested/supported feature because the implementor didn't provide one we need to remove
			//it from the available supported feature list and look for another
			for (;
			 negotiator == null && csf != null;
			 negotiator = StreamFeatureNegotiatorFactory.GetNegotiator(csf))
			{
				connection.Features.Remove(csf);
				csf = dict.GetNextAvailableFeature(supportedFeatures, connection._streamFeatures);
				if (csf == null)
				{
					return negotiator;
				}
			}

			return negotiator;
		}

		private XMPPSocket GetSocket()
		{
			XMPPSocket socket = null;
			socket = _XMLPacketServer.SocketManager.CreateXMPPSocket(XMPPSocketManager.NextSocketID, SocketCategoryEnum.Client, SocketDirectionEnum.BiDirectional);
			socket.StreamNamespace = StreamNamespaceEnum.Client;
			socket.SocketStreamType = SocketStreamTypeEnum.XMPP;

			if (_ServerInfo.ProxyType != ProxyTypes.None)
			{
				socket.ProxyType = _ServerInfo.ProxyType;
				socket.ProxyEndpoint = _ServerInfo.ProxyEndpoint;
				socket.ProxyUserName = _ServerInfo.ProxyUserName;
				socket.ProxyPassword = _ServerInfo.ProxyPassword;
			}
			return socket;
		}

		private void HandleNoSrvConnectException(ConnectAsyncResult ar, Exception ex)
		{
			if (WTrace.TraceEnabled)
			{
				if (ar.MyAsyncState.CurrentHost != null)
				{
					WTrace.TraceWarning(
						"Client Connection", _myType,
						"The following exception occurred while trying to connect to server at '{0}' for domain '{1}' on retry {2} of {3}: {4}", ar.MyAsyncState.CurrentHost,
						_ServerInfo.XMPPDomain, ar.MyAsyncState.Retry, _ServerInfo.ConnectionRetries, ex);
				}
				else
				{
					WTrace.TraceWarning(
						"Client Connection", _myType,
						"The following exception occurred while trying to connect to server for domain '{0}' on retry {1} of {2}: {3}",
						_ServerInfo.XMPPDomain, ar.MyAsyncState.Retry, _ServerInfo.ConnectionRetries, ex);
				}
			}
			if (ar.MyAsyncState.Sckt != null)
			{
				ar.MyAsyncState.Sckt.Dispose();
			}
			// The no-SRV path simply retries the same EndPoint until Retry reaches
			// ConnectionRetries, and then completes with the last exception.
			if (ar.MyAsyncState.Retry == _ServerInfo.ConnectionRetries)
			{
				ar.SetComplete(ex);
				return;
			}
			ConnectAsyncState state = ar.MyAsyncState;
			state.Retry++;

			AttemptNextNoSrvConnect(ar);
		}

		private void HandleSrvHostConnectException(ConnectAsyncResult ar, Exception ex)
		{
			if (WTrace.TraceEnabled)
			{
				if (ar.MyAsyncState.CurrentHost != null)
				{
					WTrace.TraceWarning(
						"Client Connection", _myType,
						"The following exception occurred while trying to connect to server at '{0}' for domain '{1}' on retry {2} of {3}: {4}", ar.MyAsyncState.CurrentHost,
						_ServerInfo.XMPPDomain, ar.MyAsyncState.Retry, _ServerInfo.ConnectionRetries, ex);
				}
				else
				{
					WTrace.TraceWarning(
						"Client Connection", _myType,
						"The following exception occurred while trying to connect to server for domain '{0}' on retry {1} of {2}: {3}",
						_ServerInfo.XMPPDomain, ar.MyAsyncState.Retry, _ServerInfo.ConnectionRetries, ex);
				}
			}
			// Each attempt gets a fresh socket from GetSocket, so the failed socket is disposed
			// here before the next attempt runs.
			if (ar.MyAsyncState.Sckt != null)
			{
				ar.MyAsyncState.Sckt.Dispose();
			}
			// Connection attempts walk three nested levels: each host IP of the current SRV
			// result, then the next SRV result, then a new retry round from the first result. For
			// example, with two SRV results of two IPs each, the order is (0,0), (0,1), (1,0),
			// (1,1), and then Retry is incremented and the walk restarts at (0,0).
			if (ar.MyAsyncState.HostIp == _ServerInfo.DNSResults[ar.MyAsyncState.SrvResult].HostIPAddresses.Length - 1)
			{
				// This is the last IP of the last SRV result, so a retry round is used up. The
				// whole attempt fails only once Retry has reached ConnectionRetries.
				if (ar.MyAsyncState.SrvResult == _ServerInfo.DNSResults.Length - 1)
				{
					if (ar.MyAsyncState.Retry == _ServerInfo.ConnectionRetries)
					{
						ar.SetComplete(ex);
						return;
					}
					// A new round starts again from the first SRV result and its first host IP.
					ConnectAsyncState retryState = ar.MyAsyncState;
					retryState.Retry++;
					ar.MyAsyncState.HostIp = 0;
					ar.MyAsyncState.SrvResult = 0;
					AttemptNextSrvHostConnect(ar);
				}
				else
				{
					// Moving to the next SRV result goes through AttemptNextSrvResultConnect, so
					// that result's HostIp is reset to 0 and a result with no addresses is
					// skipped.
					ConnectAsyncState retryState = ar.MyAsyncState;
					retryState.SrvResult++;
					AttemptNextSrvResultConnect(ar);
				}
			}
			else
			{
				// Try the next IP address of the same SRV result before moving to another result.
				ConnectAsyncState retryState = ar.MyAsyncState;
				retryState.HostIp++;
				AttemptNextSrvHostConnect(ar);
			}
		}

		private static void IncomingOpenStreamHandler(Packet p)
		{
			IOpenStreamAsyncResult myAr = p.AsyncState as IOpenStreamAsyncResult;

			try
			{
				OpenStreamResponse Response = p as OpenStreamResponse;
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose(typeof(Session), "Got StreamOpen Response. Session ID {0} From {1}",
					                    Response.ID, Response.From);
				}
				myAr.OpenStreamState.Connection._SessionID = Response.ID;
				myAr.OpenStreamState.Connection._SessionFrom = Response.From.ToString();

				// Only a version 1.0 reply on a stream opened as XMPP waits for a stream:features
				// packet. Any other reply marks the socket as Jabber and completes the open right
				// away with no features negotiated.
				if (Response.Version.Equals("1.0", StringComparison.OrdinalIgnoreCase) && myAr.OpenStreamState.Options.StreamType == StreamTypeEnum.XMPP)
				{
					myAr.OpenStreamState.Connection._Connection.SocketStreamType = SocketStreamTypeEnum.XMPP;
					// This one-time handler carries the same async result, so feature negotiation
					// continues on this open attempt.
					myAr.OpenStreamState.Connection.AddOneTimeHandler(null, typeof(StreamFeaturesResponse), IncomingStreamFeaturesHandler, myAr, false);
				}
				else
				{
					myAr.OpenStreamState.Connection._Connection.SocketStreamType = SocketStreamTypeEnum.Jabber;
					myAr.SetComplete();
				}
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void IncomingStreamErrorDuringOpenStreamHandler(Packet p)
		{
			IOpenStreamAsyncResult myAr = p.AsyncState as IOpenStreamAsyncResult;

			try
			{
				StreamErrorResponse error = p as StreamErrorResponse;

				// A stream error received while opening ends the open with the error's underlying
				// exception instead of waiting for a timeout.
				myAr.SetComplete(error.UnderlyingException);
				return;
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void IncomingStreamFeaturesHandler(Packet p)
		{
			IOpenStreamAsyncResult myAr = p.AsyncState as IOpenStreamAsyncResult;

			try
			{
				StreamFeaturesResponse Response = p as StreamFeaturesResponse;
				// The latest features packet replaces the previous one. Each stream restart brings
				// a new feature list that the negotiators read.
				myAr.OpenStreamState.Connection._streamFeatures = Response;
				KickOffNextNegotiator(myAr);
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private void Init()
		{
			_raisedStreamClosed = false;
			// Calling Init again on a live session first disposes the previous connection and
			// factories.
			if (_iqFactory != null)
			{
				Dispose();
			}

			_iqFactory = new IQPacketFactory();
			_messageFactory = new MessagePacketFactory();
			_presenceFactory = new PresencePacketFactory();
			_saslFactory = new SASLPacketFactory();
			_tlsFactory = new TLSPacketFactory();
			_dialbackFactory = new DialbackPacketFactory();
			_streamFactory = new StreamPacketFactory();
			_compressionFactory = new CompressionPacketFactory();

			_XMLPacketServer = new PacketProcessor();
			// The session registers itself as a connector before the factories, and each factory
			// is registered as a connector of its own.
			_XMLPacketServer.RegisterConnector(this);

			RegisterFactory(_iqFactory);
			RegisterFactory(_messageFactory);
			RegisterFactory(_presenceFactory);
			RegisterFactory(_saslFactory);
			RegisterFactory(_tlsFactory);
			RegisterFactory(_dialbackFactory);
			RegisterFactory(_streamFactory);
			RegisterFactory(_compressionFactory);
		}

		private static void InitializeLoginStreamFeatures(LoginAsyncState state)
		{
			InitializeStreamFeatures(state);
			AuthMechanismsStreamFeature saslStreamFeature = new AuthMechanismsStreamFeature();
			// SASL is marked required, so opening the stream fails unless a mechanism is
			// negotiated. Priorities 10, 1 and 2 order SASL, resource binding and session relative
			// to each other and to TLS at -1.
			saslStreamFeature.Required = true;
			saslStreamFeature.Priority = 10;

			if (state.Mechanisms == null)
			{
				// With no explicit mechanisms given, DIGEST-MD5 and PLAIN are offered, with the
				// numbers 0 and 1 passed as their order arguments.
				DigestMD5AuthMechanism digestMD5 = new DigestMD5AuthMechanism(state.GetUserJID(), state.Options.XMPPDomain, state.Password, 0);
				saslStreamFeature.ClientMechanisms.Add(digestMD5);
				PlainAuthMechanism plain = new PlainAuthMechanism(state.GetUserJID(), state.Password, 1);
				saslStreamFeature.ClientMechanisms.Add(plain);
			}
			else
			{
				saslStreamFeature.ClientMechanisms.Add(state.Mechanisms);
			}

			state.Connection.Features[AuthMechanismsStreamFeature.Name] = saslStreamFeature;
			ResourceBindStreamFeature bindFeature = new ResourceBindStreamFeature(state.Resource);
			bindFeature.Priority = 1;
			state.Connection.Features[ResourceBindStreamFeature.Name] = bindFeature;

			// A session feature that is already configured is kept, including its priority. A
			// default one is added only when none is present.
			if ((state.Connection.Features[SessionStreamFeature.Name] as SessionStreamFeature) == null)
			{
				SessionStreamFeature sessionFeature = new SessionStreamFeature();
				sessionFeature.Priority = 2;
				state.Connection.Features[SessionStreamFeature.Name] = sessionFeature;
			}
		}

		public override void InitializePacketPriorityTree()
		{
			//do nothing...PacketFactorys are able to add their packet types themselves
		}

		private static void InitializeStreamFeatures(OpenStreamAsyncState state)
		{
			// Features are only added here, never removed. If StartTLS or compression is disabled
			// on a later open, a feature left from an earlier open stays in Features.
			if (state.Options.EnableStartTLS)
			{
				// An existing StartTLS feature object is reused, but its priority and Required
				// flag are always overwritten from the options.
				StartTLSStreamFeature tlsStreamFeature = state.Connection.Features[StartTLSStreamFeature.Name] as StartTLSStreamFeature;
				if (tlsStreamFeature == null)
				{
					tlsStreamFeature = new StartTLSStreamFeature();
					state.Connection.Features[StartTLSStreamFeature.Name] = tlsStreamFeature;
				}

				tlsStreamFeature.Priority = -1;

				tlsStreamFeature.Required = state.Options.RequireStartTLS;
			}

			if (state.Options.EnableCompression)
			{
				CompressionStreamFeature compressionStreamFeature = state.Connection.Features[CompressionStreamFeature.Name] as CompressionStreamFeature;
				// An existing compression feature is reused; only its Required flag is refreshed
				// from the options.
				if (compressionStreamFeature == null)
				{
					compressionStreamFeature = new CompressionStreamFeature(true);
					state.Connection.Features[CompressionStreamFeature.Name] = compressionStreamFeature;
				}

				compressionStreamFeature.Required = state.Options.RequireCompression;
			}
		}

		private static void KickOffNextNegotiator(IOpenStreamAsyncResult myAr)
		{
			myAr.OpenStreamState.CurrentNegotiator = Session.GetNextFeatureNegotiator(myAr.OpenStreamState.Connection);
			if (myAr.OpenStreamState.CurrentNegotiator == null)
			{
				// The async result is completed before StreamOpenEvent is raised, so an event
				// handler that waits on the open will not block.
				myAr.SetComplete();
				myAr.OpenStreamState.Connection.OnStreamOpen(new StreamOpenEventArgs(StreamOpenEventArgs.StreamStatus.StreamOpen,
				                                                                     myAr.OpenStreamState.Connection.SessionID, myAr.OpenStreamState.Connection.SessionFrom,
				                                                                     myAr.OpenStreamState.Connection._streamFeatures));
			}
			else
			{
				myAr.OpenStreamState.CurrentNegotiator.BeginNegotiate(myAr.OpenStreamState.Connection,
				                                                      myAr.OpenStreamState.MsTimeout, myAr.OpenStreamState.Connection._streamFeatures,
				                                                      new AsyncCallback(NegotiatorCompleteCallback), myAr);
			}
		}

		public JabberID Login(JabberID userJID, string password)
		{
			return Login(userJID, password, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Tries to login a new Session to the server specified by the options using the given SASL mechanisms.
		/// </summary>
		/// <param name="mechanisms">The SASL mechanisms to offer for authentication.</param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(AuthMechanisms mechanisms, ConnectionOptions options)
		{
			return Login(mechanisms, options, string.Empty);
		}

		public JabberID Login(JabberID userJID, string password, CultureInfo culture)
		{
			// The stream must be opened, and the features known, before login features are added
			// and negotiation starts.
			OpenStreamSynchronous(userJID.Server, culture);
			ServerInformation.StreamCulture = culture;
			LoginAsyncResult asyncResult = new LoginAsyncResult(userJID.UserName, password, userJID.Resource, true, ServerInformation, this, null, null);

			InitializeLoginStreamFeatures(asyncResult.MyAsyncState);
			KickOffNextNegotiator(asyncResult);

			// This instance login runs negotiation on the already opened stream of this session.
			// It uses LoginTimeoutMs and allows non-SASL fallback.
			if (asyncResult.IsCompleted == false && asyncResult.AsyncWaitHandle.WaitOne(LoginTimeoutMs, false) == false)
			{
				throw new JidTimeout("Timeout waiting for login to complete.");
			}
			if (asyncResult.AsyncException != null)
			{
				throw asyncResult.AsyncException;
			}

			if (IsConnected == false)
			{
				Dispose();
				throw new StreamClosedDuringOpenStreamException("Connection was closed during the login process.");
			}

			return ClientJID;
		}

		/// <summary>
		/// Tries to login a new Session to the server specified by the options using the given SASL mechanisms.
		/// </summary>
		/// <param name="mechanisms">The SASL mechanisms to offer for authentication.</param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(AuthMechanisms mechanisms, ConnectionOptions options, string resource)
		{
			// Default culture is the current culture.
			return Login(mechanisms, options, resource, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Tries to login a new Session to the specified server on port 5222.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="server">The server name or IP address on which to authenticate.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(string username, string password, string server)
		{
			// With only a server name, the client port 5222 is used and the resource is a fixed
			// default string.
			ConnectionOptions options = new ConnectionOptions(server, 5222);
			return Login(username, password, "DrareTro Framework", true, options);
		}

		/// <summary>
		/// Tries to login a new Session to the server specified by the options using the given SASL mechanisms.
		/// </summary>
		/// <param name="mechanisms">The SASL mechanisms to offer for authentication.</param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="culture">The culture to use for the stream.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(AuthMechanisms mechanisms, ConnectionOptions options, string resource, CultureInfo culture)
		{
			return EndLogin(BeginLogin(mechanisms, options, resource, culture, null, null));
		}

		/// <summary>
		/// Tries to login a new Session to the specified server on port 5222.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="server">The server name or IP address on which to authenticate.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(string username, string password, string resource, string server)
		{
			return Login(username, password, resource, server, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Tries to login a new Session to the server specified by the options.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="enableNonSASLAuth">
		/// If true and the server returns no stream features at all or returns a NonSASL stream express then Non-SASL authentication will be attempted.
		/// This should only be turned on if the application is certain that only NonSASL authentication will be possible.
		/// </param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(string username, string password, string resource, bool enableNonSASLAuth, ConnectionOptions options)
		{
			return EndLogin(BeginLogin(username, password, resource, enableNonSASLAuth, options, null, null));
		}

		/// <summary>
		/// Tries to login a new Session to the specified server on port 5222.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="server">The server name or IP address on which to authenticate.</param>
		/// <param name="culture">The culture to use for the stream.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(string username, string password, string resource, string server, CultureInfo culture)
		{
			ConnectionOptions options = new ConnectionOptions(server, 5222);
			options.StreamCulture = culture;
			return Login(username, password, resource, true, options);
		}

		/// <summary>
		/// Tries to login a new Session to the server specified by the options.
		/// </summary>
		/// <param name="username">The username to use for authenticaiton with the remote server.</param>
		/// <param name="password">The password to use for authentication with the remote server.</param>
		/// <param name="resource">The resource for authentication with the remote server this session will be bound to.</param>
		/// <param name="enableNonSASLAuth">
		/// If true and the server returns no stream features at all or returns a NonSASL stream express then Non-SASL authentication will be attempted.
		/// This should only be turned on if the application is certain that only NonSASL authentication will be possible.
		/// </param>
		/// <param name="options">Specifies the ServerName and Port to connect to along with any TLS, SSL, etc options to apply to the connection.</param>
		/// <param name="culture">The culture to use for the stream.</param>
		/// <returns>The connected and authenticated client session.</returns>
		public static Session Login(string username, string password, string resource, bool enableNonSASLAuth, ConnectionOptions options, CultureInfo culture)
		{
			options.StreamCulture = culture;
			return Login(username, password, resource, enableNonSASLAuth, options);
		}

		public static Session LoginAnonymous(ConnectionOptions options, string resource)
		{
			return LoginAnonymous(options, resource, CultureInfo.CurrentCulture);
		}

		public static Session LoginAnonymous(ConnectionOptions options, string resource, CultureInfo culture)
		{
			return EndLoginAnonymous(BeginLoginAnonymous(options, resource, culture, null, null));
		}

		public static Session LoginSSPI(ConnectionOptions options)
		{
			return LoginSSPI(options, string.Empty);
		}

		public static Session LoginSSPI(ConnectionOptions options, string resource)
		{
			AuthMechanisms mechanisms = new AuthMechanisms { new SPNEGOAuthMechanism(0), new NTLMAuthMechanism(1) };
			return Login(mechanisms, options, resource);
		}

		private static void NegotiatorCompleteCallback(IAsyncResult ar)
		{
			IOpenStreamAsyncResult myAr = ar.AsyncState as IOpenStreamAsyncResult;
			try
			{
				// The feature is recorded as applied before EndNegotiate runs. It is therefore in
				// the list even when EndNegotiate throws; in that case the open-stream result
				// completes with that exception.
				myAr.OpenStreamState.Connection._appliedStreamFeatures.Add(myAr.OpenStreamState.CurrentNegotiator.Feature.Name);
				myAr.OpenStreamState.CurrentNegotiator.EndNegotiate(ar);
				// Some features (those flagged NewStreamRequiredAfterFeature) need a fresh stream
				// header after they succeed. The new stream's features handler then continues
				// negotiation on a new open-stream result. This outer result completes only when
				// that one does and every required feature has been applied.
				if (myAr.OpenStreamState.CurrentNegotiator.Feature.NewStreamRequiredAfterFeature)
				{
					myAr.OpenStreamState.Connection.BeginOpenStream2(myAr.OpenStreamState.Options.XMPPDomain,
					                                                    myAr.OpenStreamState.MsTimeout, myAr.OpenStreamState.Culture,
					                                                    OpenStreamCompleteDuringFeatureNegotiationCallback, myAr);
				}
				else
				{
					KickOffNextNegotiator(myAr);
				}
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void NonSASLAuthCompleteCallback(IAsyncResult ar)
		{
			LoginAsyncResult myAr = ar.AsyncState as LoginAsyncResult;
			try
			{
				EndDoNonSASLAuth(ar);
				// The login completes only after the non-SASL exchange has finished.
				myAr.SetComplete();
				return;
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private void NoSrvConnectCallback(IAsyncResult scktAr)
		{
			ConnectAsyncResult myAr = scktAr.AsyncState as ConnectAsyncResult;
			try
			{
				try
				{
					// The XMPP domain is passed so the socket can use it while connecting, for
					// example to check the server certificate when TLS is used.
					myAr.MyAsyncState.Sckt.EndConnect(scktAr, _ServerInfo.XMPPDomain);
					if (WTrace.TraceEnabled)
					{
						WTrace.TraceInfo("Client", _myType, "NO SRV Connect Callback for domain: {0}", _ServerInfo.XMPPDomain);
					}
					// Success completes the connect. Failures go to the retry logic, and only a
					// failure inside that logic ends the attempt at once.
					myAr.SetComplete();
				}
				catch (Exception ex)
				{
					HandleNoSrvConnectException(myAr, ex);
				}
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
			}
		}

		/// <summary>
		/// Raise the connection open event
		/// </summary>
		/// <param name="e">The event args</param>
		protected virtual void OnStreamOpen(StreamOpenEventArgs e)
		{
			if (StreamOpenEvent != null)
			{
				StreamOpenEvent(e);
			}
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain using the DefaultTimeout for the Session.
		/// </summary>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStream()
		{
			OpenStream(_defaultTimeoutMS);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="Timeout">The number of milliseconds to wait to complete the operation.</param>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStream(int Timeout)
		{
			OpenStream(Timeout, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="Timeout">The number of milliseconds to wait to complete the operation.</param>
		/// <param name="culture">The culture to use when stamping all packets sent over the stream.</param>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStream(int Timeout, CultureInfo culture)
		{
			// An empty domain falls back to the XMPP domain from the connection options.
			if (_domain.Equals(string.Empty))
			{
				_domain = _ServerInfo.XMPPDomain;
			}
			BeginOpenStream(_domain, Timeout, culture, null, null);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain using the DefaultTimeout for the Session.
		/// </summary>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStreamAsync()
		{
			OpenStreamAsync(_defaultTimeoutMS);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="Timeout">The number of milliseconds to wait to complete the operation.</param>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStreamAsync(int Timeout)
		{
			OpenStreamAsync(Timeout, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="Timeout">The number of milliseconds to wait to complete the operation.</param>
		/// <param name="culture">The culture to use when stamping all packets sent over the stream.</param>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public void OpenStreamAsync(int Timeout, CultureInfo culture)
		{
			if (_domain.Equals(string.Empty))
			{
				_domain = _ServerInfo.XMPPDomain;
			}

			BeginOpenStream(_domain, Timeout, culture, null, null);
		}

		private static void OpenStreamCompleteCallback(IAsyncResult ar)
		{
			LoginAsyncResult myAr = ar.AsyncState as LoginAsyncResult;
			try
			{
				myAr.MyAsyncState.Connection.EndOpenStream(ar);
				// If the stream is not XMPP, or feature negotiation ended without authenticating
				// (for example because the server offered no SASL), the only remaining route is
				// non-SASL auth. That route is taken only when it was enabled and the socket is
				// still connected.
				if (myAr.MyAsyncState.Connection.ClientConnection.SocketStreamType != SocketStreamTypeEnum.XMPP || myAr.MyAsyncState.Connection.IsAuthenticated == false)
				{
					if (myAr.MyAsyncState.EnableNonSASLAuth == false || myAr.MyAsyncState.Connection.IsConnected == false)
					{
						throw new AuthenticationException(
							"The stream is a Jabber stream or no stream features were returned and Non SASL Auth is disabled.  Unable to proceed.");
					}
					BeginDoNonSASLAuth(myAr.MyAsyncState.Connection, myAr.MyAsyncState.GetUserJID(), myAr.MyAsyncState.Password, NonSASLAuthCompleteCallback, myAr);
				}
				else
				{
					myAr.SetComplete();
				}
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void OpenStreamCompleteDuringFeatureNegotiationCallback(IAsyncResult ar)
		{
			IOpenStreamAsyncResult myAr = ar.AsyncState as IOpenStreamAsyncResult;

			try
			{
				myAr.OpenStreamState.Connection.EndOpenStream2(ar);
				// After a stream restart, negotiation fails here if a feature marked Required was
				// never applied, for example a required StartTLS the server did not offer.
				myAr.OpenStreamState.Connection.Features.AssertRequiredFeaturesApplied(new Collection<string>(myAr.OpenStreamState.Connection._appliedStreamFeatures));
				myAr.SetComplete();
				return;
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		private static void OpenStreamRequestSentCallback(IAsyncResult ar)
		{
			IOpenStreamAsyncResult myAr = ar.AsyncState as IOpenStreamAsyncResult;

			try
			{
				// A successful send completes nothing here. Completion comes from the stream
				// response or stream error handlers; only a send failure ends the open at this
				// point.
				myAr.OpenStreamState.Connection.ClientConnection.EndSend(ar);
			}
			catch (Exception ex)
			{
				myAr.SetComplete(ex);
				return;
			}
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain using the DefaultTimeout for the Session.
		/// </summary>
		/// <returns>The Stream Reply</returns>
		public StreamFeaturesResponse OpenStreamSynchronous()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(_myType, "Opening Stream with default timeout of {0}.", _defaultTimeoutMS);
			}

			return OpenStreamSynchronous(_defaultTimeoutMS);
		}

		public StreamFeaturesResponse OpenStreamSynchronous(StreamTypeEnum streamType)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(_myType, "Opening Stream with default timeout of {0}.", _defaultTimeoutMS);
			}

			// The stream type is written into the connection options before opening, so it also
			// applies to later opens.
			ServerInformation.StreamType = streamType;
			return OpenStreamSynchronous(_defaultTimeoutMS);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="Timeout">The number of milliseconds to wait to complete the operation.</param>
		/// <returns>The Stream Reply</returns>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public StreamFeaturesResponse OpenStreamSynchronous(int Timeout)
		{
			return OpenStreamSynchronous(_ServerInfo.XMPPDomain, Timeout);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain using the DefaultTimeout for the Session.
		/// </summary>
		/// <param name="hostName">The XMPP Domain to connect to.</param>
		/// <returns>The Stream Reply</returns>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public StreamFeaturesResponse OpenStreamSynchronous(string hostName)
		{
			return OpenStreamSynchronous(hostName, _defaultTimeoutMS);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain using the DefaultTimeout for the Session.
		/// </summary>
		/// <param name="hostName">The XMPP Domain to connect to.</param>
		/// <param name="streamCulture">The culture to use for stream validation packets sent over the stream.</param>
		/// <returns>The Stream Reply</returns>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public StreamFeaturesResponse OpenStreamSynchronous(string hostName, CultureInfo streamCulture)
		{
			return OpenStreamSynchronous(hostName, streamCulture, _defaultTimeoutMS);
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="hostName">The XMPP Domain to connect to.</param>
		/// <param name="Timeout">The amount of time to wait.</param>
		/// <returns>The Stream Reply</returns>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public StreamFeaturesResponse OpenStreamSynchronous(string hostName, int Timeout)
		{
			return EndOpenStream(this.BeginOpenStream(hostName, Timeout, null, null));
		}

		/// <summary>
		/// Open an XML Stream to the XMPPDomain.
		/// </summary>
		/// <param name="hostName">The XMPP Domain to connect to.</param>
		/// <param name="Timeout">The amount of time to wait.</param>
		/// <param name="streamCulture">The culture to use for stream validation packets sent over the stream.</param>
		/// <returns>The Stream Reply</returns>
		/// <remarks>This function is obsolete since the useage of XML Stream is not mancached anymore</remarks>
		[System.Obsolete("This method should no longer be used. Instead use Session.Login.")]
		public StreamFeaturesResponse OpenStreamSynchronous(string hostName, CultureInfo streamCulture, int Timeout)
		{
			return EndOpenStream(this.BeginOpenStream(hostName, Timeout, streamCulture, null, null));
		}

		public void RegisterFactory(PacketFactory factory)
		{
			// The factory builds its prototype packet tree before it is added, so it can match
			// packets as soon as it receives them.
			factory.InitializePacketPriorityTree();
			_packetFactoryCollection.Add(factory);
			_XMLPacketServer.RegisterConnector(factory);
			// Factory errors are routed to the session's exception events, and UnRegisterFactory
			// clears these callbacks again.
			factory.AsyncExceptionCallback = AsynchronousException;
			factory.AsyncExceptionWithSocketIDCallback = AsynchronousException;
		}

		public override void RemoveExtension(PacketExtension extension)
		{
			throw new NotSupportedException("Cannot access extensions from Session.");
		}

		public override void RemoveHandler(Type packetType)
		{
			// The Packet base type is removed from every factory, mirroring how AddHandler fans
			// out.
			if (packetType.Equals(typeof (Packet)))
			{
				foreach (PacketFactory factory in PacketFactories)
				{
					factory.RemoveHandler(packetType);
				}
			}
			else
			{
				PacketFactory Target = GetFactoryByPacketType(packetType);
				Target.RemoveHandler(packetType);
			}
		}

		public override void RemoveHandler(Type packetType, PacketReceivedDelegate handler)
		{
			if (packetType.Equals(typeof (Packet)))
			{
				foreach (PacketFactory factory in PacketFactories)
				{
					factory.RemoveHandler(packetType, handler);
				}
			}
			else
			{
				PacketFactory Target = GetFactoryByPacketType(packetType);
				Target.RemoveHandler(packetType, handler);
			}
		}

		public override void RemoveHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler)
		{
			if (packetType.Equals(typeof (Packet)))
			{
				foreach (PacketFactory factory in PacketFactories)
				{
					factory.RemoveHandler(fromJID, packetType, handler);
				}
			}
			else
			{
				PacketFactory Target = GetFactoryByPacketType(packetType);
				Target.RemoveHandler(fromJID, packetType, handler);
			}
		}

		public override Packet Send(Packet packet)
		{
			return Send(packet, DefaultTimeoutMS);
		}

		public override Packet Send(Packet packet, int maxMSWaitTime)
		{
			PacketFactory tgtFactory = GetFactoryByPacketType(packet.GetType());
			packet.SocketID = _Connection.SocketID;
			if (tgtFactory == null)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError("Request to Send unknown packet type {" + packet.GetType().Name + "}.", GetType());
				}
				throw new ArgumentException("Request to Send unknown packet type {" + packet.GetType().Name + "}.  Unable to send packet through any factory.");
			}
			try
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_myType, "Sending Packet {0} Via {1}", packet.GetType().Name, tgtFactory.GetType().Name);
				}

				if (packet.HasXMLLangAttribute() == false)
				{
					packet.Culture = StreamCulture;
				}

				return tgtFactory.Send(packet, maxMSWaitTime);
			}
			catch (JidTimeout)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_myType, "Send of packet type {0} failed with a timeout.", packet.GetType().Name);
				}
				return null;
			}
			catch (Exception)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_myType, "Send of packet type {0} failed.", packet.GetType().Name);
				}
				return null;
			}
		}

		public override void SendAndForget(Packet p)
		{
			PacketFactory tgtFactory = GetFactoryByPacketType(p.GetType());
			p.SocketID = _Connection.SocketID;
			if (tgtFactory == null)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_myType, "Request to Send unknown packet type {0}", p.GetType().Name);
				}
				throw new ArgumentException("Request to Send unknown packet type {" + p.GetType().Name + "}.  Unable to send packet through any factory.");
			}
			try
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceInfo(_myType, "Sending Packet {0} Via {1}", p.GetType().Name, tgtFactory.GetType().Name);
				}

				if (p.HasXMLLangAttribute() == false)
				{
					p.Culture = StreamCulture;
				}

				tgtFactory.SendAndForget(p);
			}
			catch (Exception)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_myType, "Send of packet type {0} failed", p.GetType().Name);
				}
				throw;
			}
		}

		public virtual void SendAndForget(string xmlToSend)
		{
			SendAndForget(xmlToSend, _Connection.SocketID);
		}

		private void SrvBasedConnectCallback(IAsyncResult scktAr)
		{
			ConnectAsyncResult myAr = scktAr.AsyncState as ConnectAsyncResult;
			try
			{
				// Any failure here, including one thrown while completing, moves on to the next
				// host, result or retry.
				myAr.MyAsyncState.Sckt.EndConnect(scktAr, _ServerInfo.XMPPDomain);
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose("Client", _myType, "SRV Connect Callback for domain: {0}", _ServerInfo.XMPPDomain);
				}
				myAr.SetComplete();
			}
			catch (Exception ex)
			{
				HandleSrvHostConnectException(myAr, ex);
			}
		}

		protected override void StreamClose(string XMLStream, long socketID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(_myType, "Stream Close : {0}", XMLStream);
			}
			// StreamCloseEvent fires at most once per session. Init resets the flag, and later
			// close notifications are ignored.
			if (_raisedStreamClosed == false)
			{
				_raisedStreamClosed = true;
				// Ordinal comparison against the exact close fragment separates a normal close
				// from the marker strings the packet processor reports for errors, zero-byte reads
				// and version mismatch.
				if (XMLStream.Equals(StreamClose_CloseStreamFragment, StringComparison.Ordinal))
				{
					if (StreamCloseEvent != null)
					{
						StreamCloseEvent(ConnectionCloseReason.SessionStreamClosed);
					}
				}
				else
				{
					if (XMLStream.Equals("<error/>", StringComparison.Ordinal))
					{
						if (StreamCloseEvent != null)
						{
							StreamCloseEvent(ConnectionCloseReason.UnexpectedDisconnect);
						}
					}
					else if (XMLStream.Equals("<zeroBytesReceived/>", StringComparison.Ordinal))
					{
						if (StreamCloseEvent != null)
						{
							StreamCloseEvent(ConnectionCloseReason.ConnectionTerminated);
						}
					}
					else if (XMLStream.Equals("<incompatbaleVersionString/>", StringComparison.Ordinal))
					{
						if (StreamCloseEvent != null)
						{
							StreamCloseEvent(ConnectionCloseReason.IncompatableClientVersion);
						}
					}
					else if (StreamCloseEvent != null)
					{
						StreamCloseEvent(ConnectionCloseReason.UnknownClose);
					}
				}
			}
		}

		public void UnRegisterFactory(PacketFactory factory)
		{
			// Unregistering reverses RegisterFactory, so the factory receives no more packets and
			// reports no more errors through this session.
			_XMLPacketServer.RemoveConnector(factory);
			_packetFactoryCollection.Remove(factory);
			factory.AsyncExceptionCallback = null;
			factory.AsyncExceptionWithSocketIDCallback = null;
		}

		protected override void XMLReceived(string xml, long socketID)
		{
			if (OnXMLReceived != null)
			{
				OnXMLReceived(xml, socketID);
			}
		}

		protected override void XMLSent(string xml, long socketID)
		{
			if (OnXMLSent != null)
			{
				OnXMLSent(xml, socketID);
			}
		}
		#endregion

		#region Stream Close Event

		/// <summary>
		/// To be raised when the XML protocol server has closed the underlying
		/// XMPP TCP connection.  This is the normal expected flow as it could
		/// be a close in response to the users requesting to close the stream
		/// or a result of a dropped connection etc..
		/// </summary>
		public event StreamCloseEventEventHandler StreamCloseEvent;

		/// <summary>
		/// Delegate for the events defined above.  Essentially any consumer who
		/// wishes to be notified of the XMPP Stream closing should attach 
		/// a delegate with a signature identical to this method to that event.
		/// </summary>
		public delegate void StreamCloseEventEventHandler(ConnectionCloseReason Reason);

		#endregion

		#region Stream Open Event

		/// <summary>
		/// Raised when the XML stream has been opened and all stream features
		/// have been negotiated.
		/// </summary>
		public event StreamOpenEventEventHandler StreamOpenEvent;

		/// <summary>
		/// Delegate for the events defined above.  Essentially any consumer who
		/// wishes to be notified of the XMPP Stream opening should attach 
		/// a delegate with a signature identical to this method to that event.
		/// </summary>
		public delegate void StreamOpenEventEventHandler(StreamOpenEventArgs EventArgs);

		#endregion
	}
}
