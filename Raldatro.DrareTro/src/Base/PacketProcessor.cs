using System;
using System.Collections.Generic;
using Raldatro.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Base.BOSH;
using Raldatro.DrareTro.Base.Configuration;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for PacketProcessor.
	/// </summary>
	[Traceable(TraceLevel.Exception)]
	public sealed class PacketProcessor : IDisposable, IConfigurable, IManageable
	{
		private AdobePolicyReceiver _adobePolicyReceiver;
		private BOSHReceiver _boshReceiver;
		private BOSHSender   _boshSender;
		private Dictionary<string, BOSHSessionInformation> _boshSessions;
		private ByteStreamReceiver _byteStreamReceiver;
		private ConnectorCollection _connectorCollection;
		private bool _disposed = false;
		private Type _myType;
		private RaldatroThreadPool _processorPool;
		private bool _runningAsServer = false;
		private XMPPSocketManager _socketManager;
		private ManageableState _state = ManageableState.Stopped;
		private XMLStreamReceiver _streamReceiver;
		private XMLStreamSender _streamSender;
		private string _traceCategory = "Client";
		public static event SocketXmlDataEventHandler SocketXmlReceived;
		public static event SocketXmlDataEventHandler SocketXmlSent;

		/// <summary>
		/// Constructor, sets up the PacketProcessor
		/// </summary>
		public PacketProcessor() : this(false)
		{
			// Only the parameterless constructor calls StartPool, so a default client processor
			// has a running pool before Start is ever called.
			this.StartPool();
		}

		/// <summary>
		/// Constructor. Creates and initializes the PacketProcessor object in
		/// client or server mode. You may not change modes after creation.
		/// </summary>
		/// <param name="runAsServer">If you plan on using the PacketProcessor in
		/// a server scenario, pass true here.</param>
		public PacketProcessor(bool runAsServer)
		{
			// The trace category is fixed here; it cannot follow a later change of mode because
			// the mode is set only in the constructor.
			if(runAsServer)
			{
				_traceCategory = "Server";
			}
			this._runningAsServer = runAsServer;
			_myType = this.GetType();
			this._socketManager = new XMPPSocketManager(this);
			this._connectorCollection = new ConnectorCollection();
			
			this._streamSender = new XMLStreamSender(this, runAsServer);
			this._streamReceiver = new XMLStreamReceiver(this, runAsServer);
			this._adobePolicyReceiver = new AdobePolicyReceiver(this, runAsServer);
			this._boshReceiver = new BOSHReceiver(this, runAsServer);
			this._boshSender	= new BOSHSender(this, runAsServer);
			this._boshSessions	= new Dictionary<string,BOSHSessionInformation>();
			this._byteStreamReceiver = new ByteStreamReceiver(this);
			this._processorPool = new RaldatroThreadPool();
		}

		/// <summary>
		/// Exceptions are sent to every registered connector, with no socket subscription filter.
		/// </summary>
		private void AsynchronousExceptionHandler(Exception ex)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceError(
					TraceCategory,
					_myType,
					"Asynchronous Exception of type {0} received: {1}",
					ex.GetType(),
					ex );
			}

			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				connector.OnAsynchronousException(ex);
			}
		}

		/// <summary>
		/// The socket ID is passed on, but every connector is still notified, subscribed to that
		/// socket or not.
		/// </summary>
		private void AsynchronousExceptionHandler(Exception ex, long socketID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceError(
					TraceCategory,
					_myType,
					"Asynchronous Exception of type {0} received: {1}",
					ex.GetType(),
					ex );
			}

			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				connector.OnAsynchronousException(ex, socketID);
			}
		}

		/// <summary>
		/// Sends an xmpp packet
		/// </summary>
		/// <param name="XML"></param>
		/// <param name="socketID"></param>
		public IAsyncResult BeginSendPacket(string XML, long socketID, AsyncCallback cb, Object state)
		{
			if(XML == null)
			{
				throw new ArgumentNullException();
			}

			return _streamSender.BeginSendPacket(XML, socketID, cb, state);
		}

		/// <summary>
		/// Closes an open XMPP Stream
		/// </summary>
		public void CloseStream(string xml, long socketID)
		{
			if(xml == null)
			{
				throw new ArgumentNullException();
			}

			_streamSender.SendPacket(xml, true, socketID);
		}

		/// <summary>
		/// Dispose implementation
		/// </summary>
		public void Dispose()
		{	
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// This guard makes repeated Dispose calls do nothing.
			if(!_disposed)
			{
				// On the finalizer path (disposing false) the member objects are left alone, since
				// they may already have been finalized themselves.
				if(disposing)
				{
					// Clean Up Stuff
					if(this._state != ManageableState.Stopped)
					{
						// Threads are stopped before their owners are disposed, so none keeps
						// running against a disposed component.
						Stop();
					}
					this._streamSender.Dispose();
					this._streamReceiver.Dispose();
					this._socketManager.Dispose();
					this._byteStreamReceiver.Dispose();
					this._processorPool.Stop();
				}
			}
			// The flag is set on both paths, so a finalizer that runs after Dispose also does
			// nothing.
			this._disposed = true;
		}

		/// <summary>
		/// Async: Ends a send once it has completed
		/// </summary>
		/// <param name="ar"></param>
		public  void EndSendPacket(IAsyncResult ar)
		{
			_streamSender.EndSendPacket(ar);
		}
		
		/// <summary>
		/// Class Finalizer
		/// </summary>
		~PacketProcessor()
		{
			Dispose(false);
		}

		/// <summary>
		/// Routes the data received on a socket to the byte stream connectors
		/// </summary>
		/// <param name="data">The Received Data</param>
		private void IncomingData(ref byte[] data, long socketID)
		{
			// Here we route to only those connectors
			// that accept byte streams AND ... are subscribed
			// to the correct sockets (when applicable)
			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				// The cast relies on every connector that reports IsByteStreamBased being a
				// ByteStreamConnector.
				if(connector.IsByteStreamBased && this.ShouldRouteToConnector(connector, socketID))
				{
					((ByteStreamConnector)connector).OnIncomingData(ref data, socketID);
				}
			}
			
		}

		private void IncomingXML(string XML, long socketID)
		{
			// In server mode raw received XML goes nowhere: neither the static event nor
			// OnXMLReceived fires.
			if(!this._runningAsServer)
			{
				// A throwing event subscriber is reported as an asynchronous exception, so the
				// connectors below still receive the XML.
				try
				{
					OnSocketXmlReceived(XML, socketID);
				}
				catch(Exception ex)
				{
					this.AsynchronousExceptionHandler(ex, socketID);
				}

				foreach(IncomingDataConnector connector in this._connectorCollection)
				{
					if(connector.IsXMPPPacketBased && this.ShouldRouteToConnector(connector, socketID))
					{
						((XMLPacketConnector)connector).OnXMLReceived(XML, socketID);
					}
				}
			}
		}

		private void IncomingXMLPacket(string XML, long socketID)
		{
            _ = XML ?? throw new ArgumentNullException("XML");

			string nodeName = XMLNodeUtilities.GetNodeName(XML);

			
			// Only connectors registered for the packet's root node name are considered, and then
			// filtered by socket subscription.
			foreach(IncomingDataConnector connector in this._connectorCollection.BuildSubsetCollectionByPacketType(nodeName))
			{
				if(connector.IsXMPPPacketBased && this.ShouldRouteToConnector(connector, socketID))
				{
					((XMLPacketConnector)connector).OnXMLPacket(XML, socketID);
				}
			}
		}

		/// <summary>
		/// Indirectly Called By ReceiverThread
		/// </summary>
		/// <param name="ex"></param>
		internal void OnAsynchronousException(Exception ex)
		{
			this.AsynchronousExceptionHandler(ex);
		}

		/// <summary>
		/// Indirectly Called By ReceiverThread
		/// </summary>
		/// <param name="ex"></param>
		internal void OnAsynchronousException(Exception ex, long socketID)
		{
			this.AsynchronousExceptionHandler(ex, socketID);
		}
		
		internal void OnIncomingData(ref byte[] data, long socketID)
		{
			this.IncomingData(ref data, socketID);
		}

		/// <summary>
		/// Indirectly Called By ReceiverThread
		/// </summary>
		/// <param name="xmlData"></param>
		internal void OnIncomingXML(string xmlData, long socketID)
		{
			this.IncomingXML(xmlData, socketID);
		}

		/// <summary>
		/// Indirectly Called By ReceiverThread
		/// </summary>
		/// <param name="xmlData"></param>
		internal void OnOutgoingXML(string xmlData, long socketID)
		{
			this.OutgoingXML(xmlData, socketID);
		}

		/// <summary>
		/// The event is static, so a subscriber sees traffic from every PacketProcessor in the
		/// process.
		/// </summary>
		internal static void OnSocketXmlReceived(string xml, long socketID)
		{
			if(SocketXmlReceived != null)
				SocketXmlReceived(xml, socketID);
		}

		internal static void OnSocketXmlSent(string xml, long socketID)
		{
			if(SocketXmlSent != null)
				SocketXmlSent(xml, socketID);
		}
		/// <summary>
		/// Indirectly Called By ReceiverThread
		/// </summary>
		/// <param name="xmlData"></param>
		internal void OnXMLPacket(string xmlData, long socketID)
		{
			this.IncomingXMLPacket(xmlData, socketID);
		}

		internal void OnXMLPreProcessor(string xmlData, long socketID)
		{
			this.PreProcessorCommand(xmlData, socketID);
		}

		internal void OnXMLStreamClose(string xmlData, long socketID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Socket", _myType, "Closing SocketID {0}", socketID);
			}

			// Connectors are told about the close while the socket is still registered; it is
			// removed and disposed only afterwards.
			StreamClose(xmlData, socketID);
			// The socket may already have been removed, so a missing ID is skipped without error.
			if(this.SocketManager.Sockets.Contains(socketID))
			{
				XMPPSocket sk = this.SocketManager.Sockets[socketID];
				this.SocketManager.RemoveXMPPSocket(socketID);
				sk.Dispose();
			}
		}

		internal void OnXMLStreamOpen(string xmlData, long socketID)
		{
			StreamOpen(xmlData, socketID);
		}

		/// <summary>
		/// Sends an xmpp packet
		/// </summary>
		/// <param name="XML"></param>
		/// <param name="socketID"></param>
		public void OpenStream(string XML, long socketID)
		{
			if(XML == null)
			{
				throw new ArgumentNullException();
			}
			_streamSender.SendPacket(XML, socketID);
		}
		
		/// <summary>
		/// This mirrors IncomingXML for sent data and is likewise skipped entirely in server mode.
		/// </summary>
		private void OutgoingXML(string XML, long socketID)
		{
			if(!this._runningAsServer)
			{
				try
				{
					OnSocketXmlSent(XML, socketID);
				}
				catch(Exception ex)
				{
					this.AsynchronousExceptionHandler(ex, socketID);
				}

				foreach(IncomingDataConnector connector in this._connectorCollection)
				{
					if(connector.IsXMPPPacketBased && this.ShouldRouteToConnector(connector, socketID))
					{
						((XMLPacketConnector)connector).OnXMLSent(XML, socketID);
					}
				}
			}
		}

		/// <summary>
		/// Pauses all the threads in the processor
		/// </summary>
		public void Pause() 
		{
			this._socketManager.Pause();
			this._streamReceiver.Pause();
			this._streamSender.Pause();
			this._byteStreamReceiver.Pause();
			// The state becomes Paused only after every component has been paused.
			this._state = ManageableState.Paused;
		}

		/// <summary>
		/// Routes a processor command to the XML packet connectors
		/// </summary>
		/// <param name="XML"></param>
		private void PreProcessorCommand(string XML, long socketID)
		{
            _ = XML ?? throw new ArgumentNullException();

			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				// The type test is used here, not IsXMPPPacketBased, so any XMLPacketConnector
				// subscribed to the socket gets processor commands.
				if(connector is XMLPacketConnector && this.ShouldRouteToConnector(connector, socketID))
				{
					((XMLPacketConnector)connector).OnProcessorCommand(XML, socketID);
				}
			}
		}
		
		/// <summary>
		/// Reads a supplied configuration object
		/// </summary>
		/// <param name="config"></param>
		public void ReadConfiguration(Object config)
		{
			// Only a BaseConfig is accepted, and only the socket manager reads it.
			if(!(config is BaseConfig))
			{
				throw new InvalidConfigurationTypeException(config.GetType(), typeof(BaseConfig));
			}
			this._socketManager.ReadConfiguration(config);
		}

		/// <summary>
		/// Registers a connector with the packet processor
		/// </summary>
		/// <param name="Connector"></param>
		public void RegisterConnector(IncomingDataConnector Connector)
		{
            _ = Connector ?? throw new ArgumentNullException();

			this._connectorCollection.Add(Connector);
			// The connector keeps a back reference to this processor; RemoveConnector sets it to
			// null again.
			Connector.PacketProcessor = this;
		}

		/// <summary>
		/// Removes a connector from the packet processor
		/// </summary>
		/// <param name="Connector"></param>
		public void RemoveConnector(IncomingDataConnector Connector)
		{
            _ = Connector ?? throw new ArgumentNullException();

			this._connectorCollection.Remove(Connector);
			Connector.PacketProcessor = null;
		}

		/// <summary>
		/// Resumes all threads in the processor
		/// </summary>
		public void Resume() 
		{
			// Resuming is reported while components restart, and Started only once all have
			// resumed.
			this._state = ManageableState.Resuming;
			this._socketManager.Resume();
			this._streamReceiver.Resume();
			this._streamSender.Resume();
			this._byteStreamReceiver.Resume();
			this._state = ManageableState.Started;
		}

		public void SendAndForget(byte[] data, long socketID)
		{
			this._streamSender.SendAndForget(data, socketID);
		}

		public void SendAndForget(string  XML, long socketID)
		{
			this._streamSender.SendAndForget(XML, socketID);
		}

		/// <summary>
		/// Sends an xmpp packet
		/// </summary>
		/// <param name="XML"></param>
		/// <param name="socketID"></param>
		public void SendPacket(string XML, long socketID)
		{
			if(XML == null)
			{
				throw new ArgumentNullException();
			}
			_streamSender.SendPacket(XML, socketID);
		}
		
		private bool ShouldRouteToConnector(IncomingDataConnector connector, long socketID)
		{
			// A connector receives data if it subscribes to all sockets, or to this socket ID in
			// particular.
			return(connector.SubscribedToAllSockets || connector.IsSubscribedToSocketID(socketID));
		}

		/// <summary>
		/// Starts the processor
		/// </summary>
		public void Start() 
		{
			// Components start in this order, and the state is set to Started only after all of
			// them succeed.
			this._socketManager.Start();
			this._streamReceiver.Start();
			this._streamSender.Start();
			this._byteStreamReceiver.Start();
			this._processorPool.Start();
			this._state = ManageableState.Started;
		}

		private void StartPool()
		{
			// Server-mode processors never start the pool here; Start must be called for that.
			if(!this._runningAsServer)
			{
				this._processorPool.SetOptions(1, 0);
				this._processorPool.Start();
			}
		}

		/// <summary>
		/// Stops all threads in the processor
		/// </summary>
		public void Stop()	
		{
			this._socketManager.Stop();
			this._streamReceiver.Stop();
			this._streamSender.Stop();
			this._byteStreamReceiver.Stop();
			this._processorPool.Stop();
			this._state = ManageableState.Stopped;
		}

		private void StreamClose(string XML, long socketID)
		{
			if(XML == null)
			{
				throw new ArgumentNullException();
			}
			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				// Unlike StreamOpen, stream close reaches every subscribed connector, whatever its
				// type.
				if(this.ShouldRouteToConnector(connector, socketID))
				{
					connector.OnStreamClose(XML, socketID);
				}
			}
		}

		private void StreamOpen(string XML, long socketID)
		{
			if(XML == null)
			{
				throw new ArgumentNullException();
			}
			foreach(IncomingDataConnector connector in this._connectorCollection)
			{
				if(connector is XMLPacketConnector && this.ShouldRouteToConnector(connector, socketID))
				{
					((XMLPacketConnector)connector).OnStreamOpen(XML, socketID);
				}
			}
		}

		#region Properties

		public AdobePolicyReceiver AdobePolicyReceiver
		{
			get{return this._adobePolicyReceiver;}
		}

		public BOSHReceiver BoshReceiver
		{
			get{return _boshReceiver;}
		}
		public BOSHSender BoshSender
		{
			get{return _boshSender;}
		}

		/// <summary>
		/// The live dictionary is returned, so callers add and remove sessions directly on it.
		/// </summary>
		public Dictionary<string, BOSHSessionInformation> BoshSessions
		{
			get{return _boshSessions;}
		}

		/// <summary>
		/// Exposes the ByteStreamReceiver
		/// </summary>
		public ByteStreamReceiver ByteStreamReceiver
		{
			get
			{
				return this._byteStreamReceiver;
			}
		}

		/// <summary>
		/// Gets the current manageable state
		/// </summary>
		public ManageableState ManageableState
		{
			get {return _state;}
		}
		/// <summary>
		/// Provides access to the processor thread pool
		/// </summary>
		public RaldatroThreadPool ProcessorPool
		{
			get
			{
				return this._processorPool;
			}
		}
		/// <summary>
		/// Provides access to the Socket Manager
		/// </summary>
		public XMPPSocketManager SocketManager
		{
			get
			{
				return this._socketManager;
			}
		}

		/// <summary>
		/// Provides access to the XMLStreamReceiver object
		/// </summary>
		public XMLStreamReceiver StreamReceiver
		{
			get
			{
				return this._streamReceiver;
			}
		}
		/// <summary>
		/// Provides access to the XMLStreamSender object
		/// </summary>
		public XMLStreamSender StreamSender
		{
			get
			{
				return this._streamSender;
			}
		}
		#endregion

		internal string TraceCategory
		{
			get {return this._traceCategory;}
		}
	}
}
