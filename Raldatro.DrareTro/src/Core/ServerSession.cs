using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.TLS;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Represents a general XMPP server.  This object handles the general session infrastructure whereas derived
	/// classes deal with the actual results of those layers.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public partial class ServerSession : PacketFactory, IManageable
	{
		private PacketFactoryCollection _factories;
		private IQPacketFactory _iqFactory;
		private PresencePacketFactory _presenceFactory;
		private MessagePacketFactory _messageFactory;
		private PacketProcessor _XMLPacketServer;
		private SASLPacketFactory _saslFactory;
		private TLSPacketFactory _tlsFactory;
		private CompressionPacketFactory _compressionFactory;
		private DialbackPacketFactory _dialbackFactory;
		private StreamPacketFactory _streamFactory;
		/// <summary>
		/// The prototype tree is static, so every ServerSession in the process shares one.
		/// </summary>
		private static PacketPriorityTree _prototypePackets;

		private ManageableState _state;

		/// <summary>
		/// Default constructor which creates an XMPP Server.
		/// </summary>
		public ServerSession() : base(new string[0])
		{
			_factories = new PacketFactoryCollection();
			_state = ManageableState.Stopped;

			// initialize server mode
			ServerMode = true;

			// initialize session
			_XMLPacketServer = new PacketProcessor(true);
			// The session registers itself as a connector before any factory does.
			_XMLPacketServer.RegisterConnector(this);

			// create IQ factory
            _iqFactory = new IQPacketFactory(true, new IQPacketFactory.OnIncomingIQPacketDelegate(IncomingIQPacket));
			
			// create presence factory
			_presenceFactory = new PresencePacketFactory(true, new PresencePacketFactory.OnIncomingPresencePacketDelegate(IncomingPresencePacket));

			// create message factory
			_messageFactory = new MessagePacketFactory(true, new MessagePacketFactory.OnIncomingMessagePacketDelegate(IncomingMessagePacket));

			// create sasl factory
			_saslFactory = new SASLPacketFactory(true, new SASLPacketFactory.OnIncomingSASLPacketDelegate(IncomingSASLPacket));

			// create tls factory
			_tlsFactory = new TLSPacketFactory(true, new TLSPacketFactory.OnIncomingTLSPacketDelegate(IncomingTLSPacket));

            // create dialback factory
            _dialbackFactory = new DialbackPacketFactory(true, new DialbackPacketFactory.OnIncomingDialbackPacketDelegate(IncomingDialbackPacket));

			// create stream factory
			_streamFactory = new StreamPacketFactory(true, new StreamPacketFactory.OnIncomingStreamPacketDelegate(IncomingStreamPacket));

            //create compression factory
            _compressionFactory = new CompressionPacketFactory(true, new CompressionPacketFactory.OnIncomingCompressionPacketDelegate(IncomingCompressionPacket));

			// register the default factories with the server by default
			RegisterFactory(_iqFactory);
			// Registration order is also the order in which factories are added to the collection
			// and the processor.
			RegisterFactory(_presenceFactory);
			RegisterFactory(_messageFactory);
			RegisterFactory(_saslFactory);
			RegisterFactory(_tlsFactory);
            RegisterFactory(_dialbackFactory);
            RegisterFactory(_streamFactory);
            RegisterFactory(_compressionFactory);
		}

		/// <summary>
		/// Enumerator for our packet factories
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public override bool CanHandlePacketType(Packet p)
		{
			return _factories.CanHandlePacketType(p);
		}

		/// <summary>
		/// Enumerator for our packet factory types
		/// </summary>
		/// <param name="packetType">Type of the potential packet</param>
		/// <returns>Boolean on whether this factory can handle this packet type</returns>
		public override bool CanHandlePacketType(Type packetType)
		{
			return _factories.CanHandlePacketType(packetType);
		}

		/// <summary>
		/// Performs a close stream operation.
		/// </summary>
		/// <param name="streamCloseFragment"></param>
		/// <param name="socketID"></param>
		public virtual void CloseStream(string streamCloseFragment, long socketID)
		{
			this._XMLPacketServer.CloseStream(streamCloseFragment, socketID);
		}

		/// <summary>
		/// Dispose of the object and it's held resources.
		/// </summary>
		public override void Dispose()
		{
			// Stops first if needed, so a paused or started server is never disposed while
			// processing.
			if(_state != ManageableState.Stopped)
				Stop();

			// The factories are disposed before the processor that still holds them as connectors.
			this._factories.Dispose();
			this._XMLPacketServer.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Handle an exception in server mode.
		/// </summary>
		/// <param name="ex"></param>
		public virtual void HandleException(XMPPException ex)
		{
			// The one-argument overload always closes the socket on stream errors.
			HandleException(ex, true);
		}

		/// <summary>
		/// Handle an exception in server mode.
		/// </summary>
		/// <param name="ex"></param>
		public virtual void HandleException(XMPPException ex, bool closeSocket)
		{
			Packet response;

			// Every failure while handling is caught and only traced, so HandleException never
			// throws to its caller.
			try
			{
				// send error in response to packet error
				if( ex is PacketException)
				{
					PacketException pEx = WConvert.ToPacketException(ex);

					// The error reply is built from the packet that failed; a null result means
					// that packet has no error form and nothing is sent.
					response = pEx.OriginalPacket.CreateErrorResponsePacket(ex);

					// create an error packet
					if(response != null)
					{
						// The reply goes back on the same socket the failing packet arrived on.
						response.SocketID = pEx.OriginalPacket.SocketID;

						// attempt to send error response
						PacketProcessor.StreamSender.SendPacket(response);

						if(WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(
								TraceCategory,
								GetType(),
								"Handled an exception of type {0} and sent the following packet in response: {1}",
								ex.GetType(),
								response);
						}
					}
					else
					{
						if(WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(
								TraceCategory,
								GetType(),
								"Unable to send an error packet in response to the exception, no packet generated by the original packet: {0}", 
								ex);
						}
					}
				}

				// if stream exception then send error code and close the stream
				else if(ex is StreamException)
				{
					StreamException sEx = WConvert.ToStreamException(ex);

					// create the appropriate stream error response
					StreamErrorResponse streamResponse = new StreamErrorResponse(sEx);

					// see if there is a valid socket
					XMPPSocket socket = this.XMLPacketServer.SocketManager.Sockets[sEx.SocketID];

					// The error and the closing stream tag are sent only while the socket is still
					// known, and failures while sending are ignored so the socket can still be
					// closed.
					if(socket != null)
					{
						// attempt to send error response followed by closing stream and then the socket
						try
						{
							PacketProcessor.StreamSender.SendPacket(streamResponse);

							this.CloseStream(new CloseStreamRequest().GetXMLFragment(), sEx.SocketID);
						}
						catch{}
					}

					// about the connection to avoid endless loops
					if(closeSocket)
					{
						// Disposing the socket ends the connection even when sending the error
						// failed.
						if(socket != null)
						{
							socket.Dispose();
						}

						if(WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(
								TraceCategory,
								GetType(),
								"Closed stream on SocketID {0} due to the following exception: {1}", 
								sEx.SocketID, 
								sEx);
						}
					}
				}
				else if(ex is SASLException)
				{
					SASLException saslEx = (SASLException) ex;

					// A SASL error without its packet has no socket to answer on, so it is only
					// traced.
					if(saslEx.OriginalPacket == null)
					{
						if(WTrace.TraceEnabled)
						{
							WTrace.TraceError(
								TraceCategory,
								GetType(),
								"The following sasl exception of type occurred on the server but didn't have a packet associated with it: {0}",
								ex);
						}
						return;
					}

					SASLFailureResponse saslResponse = new SASLFailureResponse(saslEx.OriginalPacket.SocketID, saslEx);

					try
					{
						// send the error response
						PacketProcessor.StreamSender.SendPacket(saslResponse);
					}
					catch{}
				}
				else
				{
					// Any other exception type is traced only; nothing is sent and no socket is
					// closed.
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceError(
							TraceCategory,
							GetType(),
							"The following unknown exception of type {0} occurred on the server: {1}",
							ex.GetType().Name,
							ex);
					}
				}
            }
            catch (Exception x)
			{
				if(WTrace.TraceEnabled)
				{
					WTrace.TraceError(TraceCategory, GetType(), "The following exception occurred on the server while trying to handle an exception: {0}", x);
				}
			}
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a compression packet.
		/// </summary>
        /// <param name="p"></param>
		protected virtual void IncomingCompressionPacket(CompressionPacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a dialback packet.
		/// </summary>
        /// <param name="p"></param>
		protected virtual void IncomingDialbackPacket(DialbackPacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives an IQ packet.
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingIQPacket(IQPacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a message packet
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingMessagePacket(AbstractMessagePacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a presence packet.
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingPresencePacket(PresencePacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives an SASL packet.
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingSASLPacket(SASLPacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a stream packet.
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingStreamPacket(StreamPacket p)
		{
		}

		/// <summary>
		/// Callback method that is called when the server layer receives a TLS packet.
		/// </summary>
		/// <param name="p"></param>
		protected virtual void IncomingTLSPacket(TLS.TLSPacket p)
		{
		}

		/// <summary>
		/// Initializes the master prototype table in this participant.
		/// </summary>
		public override void InitializePacketPriorityTree()
		{
		}

		/// <summary>
		/// Performs an open stream operation.
		/// </summary>
		/// <param name="streamOpenFragment">The XML fragment to send initiating the stream</param>
		/// <param name="socketID">The Socket ID we wish to open the stream on</param>
		public virtual void OpenStream(string streamOpenFragment, long socketID)
		{
			// The stream is opened on the socket that matches this ID.
			this._XMLPacketServer.OpenStream(streamOpenFragment, socketID);
		}

		/// <summary>
		/// Pause processing of any incoming or outgoing data in this server.
		/// </summary>
		public virtual void Pause()
		{
			this._XMLPacketServer.Pause();

			// The state changes only after the processor call returns, so a call that throws
			// leaves the earlier state.
			_state = ManageableState.Paused;
		}

		/// <summary>
		/// Used for register a new custom XEP factory with this server.
		/// </summary>
		/// <param name="factory">The factory to register.</param>
		public void RegisterFactory(PacketFactory factory)
		{
			// initialize the master prototype pool inside of each factory
			factory.InitializePacketPriorityTree();

			// add the factory to the factories collection
			this._factories.Add(factory);
			
			// register the factory with the packet processing layer
			this._XMLPacketServer.RegisterConnector(factory);

			// set the ASYNC exception callbacks
			factory.AsyncExceptionCallback = new AsynchronousExceptionDelegate(AsynchronousException);
			factory.AsyncExceptionWithSocketIDCallback = new AsynchronousExceptionWithSocketIDDelegate(AsynchronousException);
		}

		/// <summary>
		/// Resume the processing of incoming and outgoing data in this server.
		/// </summary>
		public virtual void Resume()
		{
			// Resuming is visible while the processor resumes; if Resume throws, the state stays
			// Resuming.
			this._state = ManageableState.Resuming;
			this._XMLPacketServer.Resume();
			this._state = ManageableState.Started;
		}

		/// <summary>
		/// Start the server.
		/// </summary>
		public virtual void Start()
		{
			this._XMLPacketServer.Start();
			_state = ManageableState.Started;
		}

		/// <summary>
		/// Stop the server from processing any incoming or outgoing data.
		/// </summary>
		public virtual void Stop()
		{
			this._XMLPacketServer.Stop();

			_state = ManageableState.Stopped;
		}

		/// <summary>
		/// Used for removing a custom XEP factory with this server.
		/// </summary>
		/// <param name="factory">The factory to unregister</param>
		public void UnRegisterFactory(PacketFactory factory)
		{
			// remove it from the packet processing layer
			this._XMLPacketServer.RemoveConnector(factory);

			// remove the factory from the collection
			this._factories.Remove(factory);

			// remove the asynchronous callbacks
			factory.AsyncExceptionCallback = null;
			// The callbacks are cleared so a detached factory no longer reports errors to this
			// session.
			factory.AsyncExceptionWithSocketIDCallback = null;
		}
		
		/// <summary>
		/// Gets the compression packet factory object.
		/// </summary>
		public CompressionPacketFactory CompressionFactory
		{
			get{return this._compressionFactory;}
		}

		/// <summary>
		/// Gets the dialback packet factory object.
		/// </summary>
		public DialbackPacketFactory DialbackFactory
		{
			get{return this._dialbackFactory;}
		}

		/// <summary>
		/// Gets the IQ packets factory object.
		/// </summary>
		public IQPacketFactory IQFactory
		{
			get{return this._iqFactory;}
		}

		/// <summary>
		/// Gets the state of this server.
		/// </summary>
		public ManageableState ManageableState
		{
			get{return this._state;}
		}

		/// <summary>
		/// Gets the message packet factory object.
		/// </summary>
		public MessagePacketFactory MessageFactory
		{
			get{return this._messageFactory;}
		}

		/// <summary>
		/// Gets the collection of packet factories this server instance is built around.
		/// </summary>
		public PacketFactoryCollection PacketFactories
		{
			get{return this._factories;}
		}

		/// <summary>
		/// Gets the list of packet data we can process.
		/// </summary>
		public override PacketPriorityTree PrototypePackets
		{
			get
			{
				// This lazy creation is not locked, so two threads calling it at the same time may
				// each create a tree.
				if(_prototypePackets == null)
					_prototypePackets = new PacketPriorityTree();

				return _prototypePackets;
			}
		}

		/// <summary>
		/// Gets the presence packets factory object.
		/// </summary>
		public PresencePacketFactory PresenceFactory
		{
			get{return this._presenceFactory;}
		}

		/// <summary>
		/// Gets the SASL packet factory object.
		/// </summary>
		public SASLPacketFactory SASLFactory
		{
			get{return this._saslFactory;}
		}

		/// <summary>
		/// Gets the stream packet factory object.
		/// </summary>
		public StreamPacketFactory StreamFactory
		{
			get{return this._streamFactory;}
		}

		/// <summary>
		/// Gets the TLS packet factory object.
		/// </summary>
		public TLSPacketFactory TLSFactory
		{
			get{return this._tlsFactory;}
		}

		/// <summary>
		/// Gets the XML packet server that is processing the incoming and outgoing XML data.
		/// </summary>
		public PacketProcessor XMLPacketServer
		{
			get{return this._XMLPacketServer;}
		}
	}
}
