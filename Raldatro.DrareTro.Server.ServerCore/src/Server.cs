/*
 * Receives parsed XMPP packets from the ServerSession base class, counts them, and passes each one
 * to the Gateways controller as a PacketTransaction; failures are turned into stream or packet
 * errors through HandleException. Every constructor calls SessionManager.CreateInstance and
 * creates the Karma object before Init. Init reads SessionManager through the property that
 * returns SessionManager.Instance, pushes the configuration into static data-access settings,
 * checks the database version, and then calls ReadConfiguration, which configures the processor
 * pool, the supported domains and the gateways. Outgoing sends choose between the base session
 * send, local rerouting through ProcessPacketHandler, and the server-to-server gateway, depending
 * on the destination domain. Start, Stop, Pause and Resume are passed on to each domain's user
 * manager and to the gateways, and the status is recorded in the database.
 */
#region Using Directives
using System;
using System.Threading;
using System.Reflection;
using System.Net.Sockets;
using System.Net.Mail;
using System.Xml;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.IQ.Translation;

using Raldatro.DrareTro.Administration.Exceptions;

using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Configuration;


using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;

using Raldatro.Trace;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// The Server Core
	/// </summary>
	[Traceable(Raldatro.Trace.TraceLevel.Verbose, "admin", "The core of the DrareTro Server")] 
	public class Server : ServerSession, IDiscoveryEntity
	{		
		#region Events

		/// <summary>
		/// Raised by StreamClose. The reason is chosen by matching the closing XML fragment against
		/// a few known strings.
		/// </summary>
		public event SocketClosedEventHandler SocketClosed;

		public delegate void SocketClosedEventHandler(long socketID, ConnectionCloseReason reason);

		/// <summary>
		/// Raised first inside Start, before any user manager or gateway starts. A handler that
		/// throws makes Start dispose the server and rethrow.
		/// </summary>
		public event BeforeStartEventHandler BeforeStart;
		
		public delegate void BeforeStartEventHandler();

		/// <summary>
		/// Raised at the end of Start, only after the status has been set to Running.
		/// </summary>
		public event AfterStartEventHandler AfterStart;
		
		public delegate void AfterStartEventHandler();


		/// <summary>
		/// Raised at the very beginning of Stop, before the status changes to Stopping and before
		/// sockets are forced closed.
		/// </summary>
		public event BeforeStopEventHandler BeforeStop;
		
		public delegate void BeforeStopEventHandler();
		
		/// <summary>
		/// Raised last in Stop, after the gateways have stopped and the trace listener has been
		/// stopped.
		/// </summary>
		public event AfterStopEventHandler AfterStop;
		
		public delegate void AfterStopEventHandler();
        

		/// <summary>
		/// Handlers receive the new configuration after it has been stored in _configuration but
		/// before any of it is applied, so changes they make to that object are what gets applied.
		/// </summary>
		public event BeforeReadConfigurationEventHandler BeforeReadConfiguration;
		
		public delegate void BeforeReadConfigurationEventHandler(ServerCoreConfig config);
		
		/// <summary>
		/// Raised after the processor pool, the domains, the base settings, the gateways and the
		/// translator have all been reconfigured.
		/// </summary>
		public event AfterReadConfigurationEventHandler AfterReadConfiguration;
		
		public delegate void AfterReadConfigurationEventHandler();		
		#endregion
		
		#region Public Enums
		/// <summary>
		/// The Possible Status Types for the Server
		/// </summary>
		public enum ServerStatus
		{
			/// <summary>
			/// The Server is Starting
			/// </summary>
			Starting	= 0,
			/// <summary>
			/// The Server is Running
			/// </summary>
			Running		= 1,
			/// <summary>
			/// The Server is Draining
			/// </summary>
			Draining	= 2,
			/// <summary>
			/// The Server is Stopping
			/// </summary>
			Stopping	= 3,
			/// <summary>
			/// The Server is Stopped
			/// </summary>
			Stopped		= 4
		}

		#endregion
		
		#region Instance Data
		
		/// <summary>
		/// Starts as Stopped. Start sets Running, Drain sets Draining, and Stop sets Stopping and
		/// then Stopped.
		/// </summary>
		private Server.ServerStatus				_serverStatus = ServerStatus.Stopped;

		private ServerCoreConfig					_configuration;								//The Configuration
		/// <summary>
		/// Decides which packet types ProcessPacketHandler still processes after their socket can
		/// no longer be written to.
		/// </summary>
		private ServerStorablePackets			_serverStorablePackets = new ServerStorablePackets(); 
		
		/// <summary>
		/// Created in every constructor and disposed in Dispose.
		/// </summary>
		private Karma							_karma;

		/// <summary>
		/// Stays -1 unless a constructor supplies it. The configuration-only constructor reads it
		/// from, or creates it in, the Servers table.
		/// </summary>
		private int								_serverID = -1;	//The Server ID 
		
	
		/// <summary>
		/// Set only by Drain. The empty default means no redirect target was supplied.
		/// </summary>
		private string							_redirectServer = string.Empty;

		private Gateways.Gateways			_gateways;

		/// <summary>
		/// Set by the two constructors that take a cluster ID, and by the configuration constructor
		/// when it is given a cluster name.
		/// </summary>
		private bool							_isClustered;								//Flag indicating whether this server is currently part of a cluster	

		/// <summary>
		/// Stays -1 when the server is not clustered. The configuration-only constructor resolves
		/// it by cluster name.
		/// </summary>
		private int								_clusterID = -1;

		/// <summary>
		/// Starts unsignalled and is set in Dispose once Stop has returned.
		/// </summary>
		ManualResetEvent						_shutdown = new ManualResetEvent(false);

		/// <summary>
		/// Stays null until LoadTranslator successfully creates the configured type.
		/// </summary>
		private ITranslator _translator			= null;							///The class that translates errors.

		/// <summary>
		/// Number of ProcessPacketHandler calls currently in progress. It is raised on entry and
		/// lowered in the finally block.
		/// </summary>
		private int						simultaniousPackets = 0;
		/// <summary>
		/// Highest value seen so far of the in-progress count. Its gauge is reset to zero in Init.
		/// </summary>
		private int						simultaniousPacketsPeak = 0;

		/// <summary>
		/// These counters are static, so every Server instance writes to the same gauges. They are
		/// fetched once in the static constructor.
		/// </summary>
		private static SafePerformanceCounter simultaniousPacketsCounter;
		private static SafePerformanceCounter simultaniousPacketsPeakCounter;
		private static SafePerformanceCounter packetsPerSecondCounter;
		private static SafePerformanceCounter workerThreads;
		private static SafePerformanceCounter iocpThreads;

		#endregion
		
		#region Static Data

		/// <summary>
		/// Returned by PacketSendPriorityComparer and used to order packets by send priority.
		/// </summary>
		IComparer<Packet> 
			_packetSendPriorityComparer = new DefaultPacketSendPriorityComparer();

		/// <summary>
		/// The runtime type, cached so that every trace call can pass it without calling GetType
		/// again.
		/// </summary>
		private Type _myType; // save for performance

		/// <summary>
		/// The serialized form of a default CloseStreamRequest, built once. StreamClose compares
		/// incoming close text against it to recognise an orderly stream close.
		/// </summary>
		string StreamClose_CloseStreamFragment = (new CloseStreamRequest()).GetXMLFragment();
		
		/// <summary>
		/// Starts above the threshold of 100, so the first SetThreadPerfCounters call in the
		/// process refreshes the thread gauges immediately.
		/// </summary>
		static int _perfCallCount = 101;

		#endregion

		#region Constructors
		
		/// <summary>
		/// Uses the given server ID with a fresh default configuration and leaves the server
		/// unclustered.
		/// </summary>
		public Server(int serverID) 
		{
			SessionManager.CreateInstance(this);
			_karma =  new Karma(this);
			
			_serverID = serverID;
			Init(new ServerCoreConfig());
		}

		/// <summary>
		/// Like the single-ID constructor, but also records the cluster ID and marks the server as
		/// clustered before Init runs.
		/// </summary>
		public Server(int serverID, int clusterID) 
		{
			SessionManager.CreateInstance(this);
			_karma =  new Karma(this);
			
			_serverID = serverID;
			_clusterID = clusterID;
			_isClustered = true;
			Init(new ServerCoreConfig());
		}

		/// <summary>
		/// Uses a caller-supplied configuration and server ID. The server is not clustered and no
		/// database lookup by name is done.
		/// </summary>
		public Server(int serverID, ServerCoreConfig config) 
		{
			SessionManager.CreateInstance(this);
			_karma =  new Karma(this);
			_serverID = serverID;
			Init(config);
		}

		/// <summary>
		/// Takes the server ID, the cluster ID and the configuration from the caller, so no
		/// database lookup by name is done.
		/// </summary>
		public Server(int serverID, int clusterID, ServerCoreConfig config) 
		{
			SessionManager.CreateInstance(this);
			_karma =  new Karma(this);
			_serverID = serverID;
			_clusterID = clusterID;
			_isClustered = true;
			Init(config);
		}

		/// <summary>
		/// Resolves both the cluster ID and the server ID from the database by the names in the
		/// configuration, creating rows that do not exist yet, before running the common Init.
		/// </summary>
		public Server(ServerCoreConfig config) 
		{
			SessionManager.CreateInstance(this);
			_karma =  new Karma(this);
			ServerCoreConfigHandler configHandler = new ServerCoreConfigHandler();
			
			// The serialized configuration and its length are stored with the server row, whether
			// that row is updated or newly created below.
			string configXML = configHandler.Serialize(config).OuterXml;

			
			// These static data-access settings are assigned here, ahead of the Clusters and
			// Servers calls below. Init then repeats the same assignments.
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.InvalidateCache();
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.ConnectionString = config.ConnectionString;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.AdminConnectionString = config.AdminConnectionString;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperAssembly = config.DataHelperAssembly;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperTypeName = config.DataHelperTypeName;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperTypeVersion =
				Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.ConvertToDataSourceVersionEnum(config.DataHelperTypeVersion);
			Raldatro.DrareTro.Server.ServerCore.Data.PacketArchiveManager.ConnectionString = config.ArchiveConnectionString;

			Raldatro.DrareTro.Server.ServerCore.Data.PacketArchiveManager.Intialize(new Raldatro.DrareTro.Base.PacketExtensions() { new Raldatro.DrareTro.Core.Extensions.PacketDelayProperties(), new BroadcastExtension(), new UltimateEmoticonsExtension() });
			
			//	Next, if a cluster name was supplied, lookup this cluster name in the database.
			//	If found, use it, otherwise create it and store it
			if(config.ClusterName.Length > 0)
			{
				//See whether the cluster name is in the database
				DataSet ds = Clusters.ReadClusterByName(config.ClusterName);
				// An existing cluster row with this name supplies the ID from its first row.
				// Otherwise a new cluster is created and its returned ID is used.
				if(ds.Tables[0].Rows.Count > 0)
				{
					_clusterID = Convert.ToInt32(ds.Tables[0].Rows[0]["ClusterID"]);
				}
				else
				{
					_clusterID = Clusters.CreateCluster(config.ClusterName, string.Empty, 1, string.Empty);
				}

				_isClustered = true;
			}
			else
			{
				_isClustered = false;
			}

				//	Next, lookup the server name in the database
			DataSet dsServers = Raldatro.DrareTro.Server.ServerCore.Data.Servers.ReadServerByName(config.ServerName);
			// An existing server row keeps its current ServerStatusID while its machine, domain,
			// cluster, description and configuration are rewritten. A missing row is created with
			// the online status.
			if(dsServers.Tables[0].Rows.Count > 0)
			{
				_serverID = Convert.ToInt32(dsServers.Tables[0].Rows[0]["ServerID"]);
				Raldatro.DrareTro.Server.ServerCore.Data.Servers.UpdateServer(	_serverID, config.ServerName, 
					Environment.MachineName, Environment.UserDomainName, 
					Convert.ToInt32(dsServers.Tables[0].Rows[0]["ServerStatusID"]),
					_clusterID, DateTime.Now, config.ServerDescription,
					configXML.Length, configXML);
			}
			else
			{
				_serverID = Raldatro.DrareTro.Server.ServerCore.Data.Servers.CreateServer(	config.ServerName, Environment.MachineName, Environment.UserDomainName, Data.Servers.ServerOnlineRecID, 
					config.ServerDescription, configXML.Length, configXML);
			}
			
			// Init runs last, so the IDs resolved above are already in place when it starts.
			Init(config);
			
		}

		/// <summary>
		/// Runs once for the type. Every instance shares these counters, and Init and
		/// ProcessPacketHandler update them.
		/// </summary>
		static Server()            
		{
			simultaniousPacketsCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Simultaneous Packets Being Processed (Instantaneous)");
			simultaniousPacketsPeakCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Simultaneous Packets Being Processed (Peak)");
			packetsPerSecondCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Packets Processed / Sec");

			workerThreads = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Available Worker Threads");
			iocpThreads =  ServerPerformanceMonitors.Instance.GetPerformanceCounter("Available Completion Port Threads");
		}

		/// <summary>
		/// Performs common initialization
		/// </summary>
		private void Init(ServerCoreConfig config)
		{
			// Cached before anything else because the error traces below use it.
			_myType = this.GetType(); // save for performance

			_configuration = config;

			// The trace listener is started only when tracing is enabled and the listener is not
			// already running. Stop later stops it under a matching condition.
			if (_configuration.EnableTraceLog &&
				(_configuration.TraceLogListener.State != TraceState.Started))
				_configuration.TraceLogListener.Start();

			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.InvalidateCache();
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.ConnectionString = config.ConnectionString;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.AdminConnectionString = config.AdminConnectionString;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperAssembly = config.DataHelperAssembly;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperTypeName = config.DataHelperTypeName;
			Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.DataHelperTypeVersion =
				Raldatro.DrareTro.Server.ServerCore.Data.DataAccessLibraryBase.ConvertToDataSourceVersionEnum(
				config.DataHelperTypeVersion);
			Raldatro.DrareTro.Server.ServerCore.Data.PacketArchiveManager.ConnectionString = config.ArchiveConnectionString;

			Raldatro.DrareTro.Server.ServerCore.Data.PacketArchiveManager.Intialize(new Raldatro.DrareTro.Base.PacketExtensions() { new Raldatro.DrareTro.Core.Extensions.PacketDelayProperties(), new BroadcastExtension(), new UltimateEmoticonsExtension() });

			// Reading the required version can itself throw. That failure is wrapped in an
			// ApplicationException, so the caller sees a startup failure with the original
			// exception inside it.
			string requiredDatabaseVersion = null;
			try
			{
				requiredDatabaseVersion = config.RequiredDatabaseVersion;
			}
			catch(Exception ex)
			{
				if (WTrace.TraceEnabled) 
					WTrace.TraceError("Server", _myType,
									"Unable to read DrareTro Database Version, aborting Server startup.");
				throw new ApplicationException("Unable to read DrareTro Database Version, aborting Server startup.", ex);
			}

			// An empty result aborts construction in the same way as a version mismatch.
			DataSet versionData = DBVersions.ReadLatestDraretroDatabaseVersion();
			if(versionData.Tables[0].Rows.Count == 0)
			{
				if (WTrace.TraceEnabled) 
					WTrace.TraceError("Server", _myType,
									"No database version was returned from the database, aborting Server startup.");
				throw new ApplicationException("No database version was returned from the database, aborting Server startup.");
			}

			// string.Equals compares exactly. For example, a required value of "3.1" against an
			// actual value of "3.10" aborts startup, as does any difference in case or spacing.
			string actualDatabaseVersion = Convert.ToString(versionData.Tables[0].Rows[0]["MaxDatabaseVersion"]);
			if(!string.Equals(requiredDatabaseVersion, actualDatabaseVersion))
			{
				string errorString = String.Format("Incorrect Database Version - Required Version '{0}', Actual Version '{1}', aborting Server startup. ", requiredDatabaseVersion, actualDatabaseVersion);
				if (WTrace.TraceEnabled) 
					WTrace.TraceError("Server", _myType, errorString);
				throw new ApplicationException(errorString);
			}

			// The thread-pool gauges are seeded here. SetThreadPerfCounters then refreshes them
			// about once every 100 calls.
			int availWorkerThreads = 0, availIocpThreads = 0;
			ThreadPool.GetAvailableThreads(out availWorkerThreads, out availIocpThreads);
			workerThreads.RawValue = availWorkerThreads;
			iocpThreads.RawValue = availIocpThreads;

			// Both gauges are static, so creating another Server resets the counts that earlier
			// instances reported.
			simultaniousPacketsCounter.RawValue = 0;
			simultaniousPacketsPeakCounter.RawValue = 0;

			// The gateways must exist before ReadConfiguration, because it calls
			// _gateways.ReadConfiguration.
			_gateways = new Raldatro.DrareTro.Server.ServerCore.Gateways.Gateways(this.SessionManager);
			
			ReadConfiguration(config);

			// Registering here lets the session manager answer discovery requests with
			// FeatureList, IdentityList and ItemsQuery.
			this.SessionManager.RegisterDiscoveryEntity(this);
		}
		#endregion

		#region Interface Properties

		/// <summary>
		/// Sends a packet through the server-to-server gateway. When the gateway is missing or
		/// reports that it is disabled, the sender gets a service-unavailable error unless the
		/// packet is itself an error, so an error is never answered with another error. Any other
		/// send failure is only traced and the packet is dropped.
		/// </summary>
		void SendPacketS2S(Packet p)
		{
			if(_gateways.S2SGateway != null)
			{
				if (WTrace.TraceEnabled) 
					WTrace.TraceVerbose("Server", _myType,
					"Sending packet via S2S Gateway with prefix {0}",
					S2SGateway.Prefix);

				// The gateway is read once into a local, so the try block below uses the same
				// instance that passed the null check.
				S2SGateway s2s = _gateways.S2SGateway;

				try
				{
					s2s.SendPacket(p);
				}
				catch(S2SDisabledException)
				{
					if(!(p is IErrorPacket))
					{
						SessionManager.Instance.Server.HandleException(
							new ServiceUnavailablePacketException(
							string.Format("The server at {0} is not available because server to server communications is disabled on this system.", p.To.Server),
							p, PacketExceptionActionTypeEnum.StreamError));
					}

					if (WTrace.TraceEnabled) 
						WTrace.TraceVerbose("Post Processing", _myType,
						"{0} packet of type {1} could not be sent via S2S because S2S is disabled.  Returning an error to the sender.",
						p.TypeOfPacket, p.GetType().Name);
				}
				catch(Exception ex)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError(TraceCategory, _myType, "Unable to send packet to destination due to '{0}'. Packet: '{1}'", ex, p);
				}
			}
			else
			{
				if(!(p is IErrorPacket))
				{
					SessionManager.Instance.Server.HandleException(
						new ServiceUnavailablePacketException(
						string.Format("The server at {0} is not available because server to server communications is disabled on this system.", p.To.Server),
						p, PacketExceptionActionTypeEnum.StreamError));
				}
				
				if (WTrace.TraceEnabled) 
					WTrace.TraceWarning("Server", _myType,
					"Failed to find a S2S Gateway with prefix '{0}'",
					S2SGateway.Prefix);
			}
		}

		/// <summary>
		/// The <see cref="PacketSendPriorityComparer" /> is used to compare the send priority of packets.
		/// </summary>
		public IComparer<Packet> PacketSendPriorityComparer
		{
			// Defaults to a DefaultPacketSendPriorityComparer created with the instance. No setter
			// exists.
			get { return _packetSendPriorityComparer; }
		}

		/// <summary>
		/// The Gateways Controller
		/// </summary>
		public Raldatro.DrareTro.Server.ServerCore.Gateways.Gateways Gateways
		{
			get { return _gateways; }
		}

		/// <summary>
		/// Gets the server storable packets for this Server
		/// </summary>
		public ServerStorablePackets ServerStorablePackets
		{
			get { return _serverStorablePackets; }
		}

		public ITranslator Translator
		{
			// Null until LoadTranslator succeeds. Callers must allow for a missing translator.
			get { return _translator; }
		}

		/// <summary>
		/// Throttles the thread-pool queries. Every call increments the shared count, and only a
		/// call that sees 100 or more resets it to zero and refreshes. For example, after a reset
		/// the next 99 calls return early and the 100th call refreshes.
		/// </summary>
		private void SetThreadPerfCounters()
		{
			if (Interlocked.Increment(ref _perfCallCount) < 100)
				return;

			_perfCallCount = 0;
			int availWorkerThreads = 0, availIocpThreads = 0;
			ThreadPool.GetAvailableThreads(out availWorkerThreads, out availIocpThreads);

			workerThreads.RawValue = availWorkerThreads;
			iocpThreads.RawValue = availIocpThreads;
		}


		/// <summary>
		/// Processes the Packet.  Stores the packet if the packet should be stored,
		/// and gets the gateways to route the packet to the correct gateway
		/// </summary>
		/// <param name="p">The packet to process.</param>
		public void ProcessPacketHandler(Packet p, bool isRouted)
		{   
			// Every packet, whether received or rerouted, passes through here. The concurrency
			// gauges are updated before routing, and the finally block always lowers them again
			// and counts the packet, even when routing throws.
			try {

				SetThreadPerfCounters();
				Interlocked.Increment(ref simultaniousPackets);
				simultaniousPacketsCounter.Increment();
				// The peak only rises. It is copied to its gauge whenever the current count goes
				// above it.
				if (simultaniousPackets > simultaniousPacketsPeak)
				{
					Interlocked.Exchange(ref simultaniousPacketsPeak, simultaniousPackets);
					simultaniousPacketsPeakCounter.RawValue = simultaniousPacketsPeak;
				}
			
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Packet Processing", _myType, "Processing {0} Stanza of type {1}", p.TypeOfPacket, p.GetType().Name);

			
				// Routed packets come from SendAndForget or RouteAndForget for local domains. The
				// transaction is flagged as routed, and the socket is looked up without checking
				// whether it can still be written to.
				if(isRouted)
				{
					PacketTransaction transaction = new PacketTransaction(p, PacketProcessor.SocketManager.Sockets[p.SocketID], true);
					transaction = _gateways.ProcessTransaction(transaction);

					// Only an unhandled IQ gets a feature-not-implemented error. Other packet
					// types that no gateway handles are silently dropped.
					if(!transaction.Handled && transaction.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.IQ)
					{
						if (WTrace.TraceEnabled)
							WTrace.TraceVerbose("Packet Processing", _myType, "Failed to process IQ Stanza of type {0}", p.GetType().Name);

						HandleException(new FeatureNotImplementedPacketException("IQ Packet was not Understood", p));
					}                   					
				}
                else
				{
					// Received packets are processed normally only while their socket can still be
					// written to.
					if(PacketProcessor.SocketManager.Sockets.IsSocketIDValidForWriting(p.SocketID))
					{
						PacketTransaction transaction = new PacketTransaction(p, PacketProcessor.SocketManager.Sockets[p.SocketID]);
						transaction = _gateways.ProcessTransaction(transaction);

						if(!transaction.Handled && transaction.Packet.TypeOfPacket == Packet.TypeOfPacketEnum.IQ)				
							HandleException(new FeatureNotImplementedPacketException("IQ Packet was not Understood", p));
					}
					else
					{
						//Store the packet if it is storable
						if (_serverStorablePackets.MustStore(p.GetType()))
						{
							if (WTrace.TraceEnabled)
								WTrace.TraceInfo("Server", _myType, "Processing Sever Storable Packet of type {0} on Socket ID {1} even though the socket is already closed.", p.GetType(), p.SocketID);

							PacketTransaction transaction = new PacketTransaction(p, PacketProcessor.SocketManager.Sockets[p.SocketID]);
							transaction = _gateways.ProcessTransaction(transaction);
				
						}
						else if (p is CloseStreamRequest)
						{
							if (WTrace.TraceEnabled)
								WTrace.TraceInfo("Server", _myType, "Processing the close stream request {0} on Socket ID {1} even though the socket is not valid for writing.", p.GetType(), p.SocketID);

							PacketTransaction transaction = new PacketTransaction(p, PacketProcessor.SocketManager.Sockets[p.SocketID]);
							transaction = _gateways.ProcessTransaction(transaction);
						}
						else
						{
							// Every other packet on a closed socket is dropped, and this is traced
							// only at verbose level.
							if (WTrace.TraceEnabled)
								WTrace.TraceVerbose("Server", _myType, "Discarding Packet of type {0} on Socket ID {1} due to the socket being closed.", p.GetType(), p.SocketID);
						}
					}
				}
				
				
			}
			catch(ObjectDisposedException ex)
			{
				// Disposed or not-started objects usually mean the socket or a component is
				// shutting down. No error response is sent, and the exception is traced only at
				// verbose level.
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Exception when processing packet: {0}", ex);
			}
			catch(ObjectNotStartedException ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Exception when processing packet: {0}", ex);
			}
			catch(PacketException ex)
			{
				// Packet and stream exceptions already describe the error to return, so they are
				// passed straight to HandleException.
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", ex);
				HandleException(ex);
			}
			catch (StreamException ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", ex);
				HandleException(ex);
			}
			catch (TargetInvocationException tie)
			{
				// Reflection-invoked handlers wrap their exceptions. The loop walks inward until
				// it reaches an XMPPException or the innermost exception. For example, a
				// TargetInvocationException wrapping an ApplicationException that wraps a
				// PacketException stops at the PacketException.
				Exception closestXMPPException = tie;
				while (closestXMPPException.InnerException != null && !(closestXMPPException is XMPPException))
					closestXMPPException = closestXMPPException.InnerException;
					
				if (closestXMPPException is XMPPException)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", tie);

					HandleException((XMPPException)closestXMPPException);
				}
				else if (closestXMPPException is ThreadAbortException)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", tie);

					// Message and stream packets get a stream-level internal error on their
					// socket. Every other packet type gets a packet error whose action is
					// StreamError.
					switch (p.TypeOfPacket)
					{
						case Packet.TypeOfPacketEnum.Message:
						case Packet.TypeOfPacketEnum.Stream:
						{							
							HandleException(new InternalServerErrorStreamException(p.SocketID, "Request timed out."));
						}
						break;
						default:
						{
							HandleException(new InternalServerErrorPacketException("Request timed out.", p, PacketExceptionActionTypeEnum.StreamError));
						}
						break;
					}
				}
				else
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", tie);

					switch(p.TypeOfPacket)
					{
						case Packet.TypeOfPacketEnum.Message:
						case Packet.TypeOfPacketEnum.Stream:
						{							
							HandleException(new InternalServerErrorStreamException(p.SocketID, "Unhandled error while processing packet."));
						}
						break;
						default:
						{
							HandleException(new InternalServerErrorPacketException("Error processing packet",p, PacketExceptionActionTypeEnum.StreamError));
						}
						break;
					}
				}


		
			}
			catch (ThreadAbortException tae)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", tae);

				switch(p.TypeOfPacket)
				{
					case Packet.TypeOfPacketEnum.Message:
					case Packet.TypeOfPacketEnum.Stream:
					{							
						HandleException(new InternalServerErrorStreamException(p.SocketID, "Request timed out."));
					}
					break;
					default:
					{
						HandleException(new InternalServerErrorPacketException("Request timed out.", p, PacketExceptionActionTypeEnum.StreamError));
					}
					break;
				}
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError("Server", _myType, "Exception when processing packet: {0}", e);

				switch(p.TypeOfPacket)
				{
					case Packet.TypeOfPacketEnum.Message:
					case Packet.TypeOfPacketEnum.Stream:
					{							
						HandleException(new InternalServerErrorStreamException(p.SocketID, "Unhandled error while processing packet."));
					}
					break;
					default:
					{
						HandleException(new InternalServerErrorPacketException("Error processing packet",p, PacketExceptionActionTypeEnum.StreamError));
					}
					break;
				}
			}
			finally 
			{
				// Runs on every path, so the instantaneous count and its gauge always return to
				// their earlier values.
				packetsPerSecondCounter.Increment();
				simultaniousPacketsCounter.Decrement();
				Interlocked.Decrement(ref simultaniousPackets);
				SetThreadPerfCounters();
			}
		}


		/// <summary>
		/// Represents the current server session
		/// </summary>
		public ServerSession Session
		{
			// Converts this instance to a ServerSession with WConvert.ToServerSession.
			[DebuggerStepThrough]
			get {return WConvert.ToServerSession(this);}
		}

		/// <summary>
		/// true indicates that this server resides in a cluster
		/// </summary>
		public bool IsClustered
		{
			[DebuggerStepThrough]
			get {return _isClustered;}
		}

		/// <summary>
		/// The <see cref="ClusterID"/> is the database identifier of the cluster
		/// the <see cref="Server"/> belongs to.
		/// </summary>
		public int ClusterID
		{
			[DebuggerStepThrough]
			get {return _clusterID;}
		}

		/// <summary>
		/// The <see cref="ServerID"/> is the database identifier for the configuration
		/// information referring to the <see cref="Server"/>.
		/// </summary>
		public int ServerID
		{
			[DebuggerStepThrough]
			get {return _serverID;}
		}

		

		/// <summary>
		/// Returns the current <see cref="SessionManager"/>
		/// </summary>
		public SessionManager SessionManager
		{
			[DebuggerStepThrough]
			get {return SessionManager.Instance;}
		}

		/// <summary>
		/// Returns the current <see cref="ServerCoreConfig"/>
		/// </summary>
		public ServerCoreConfig Configuration
		{
			[DebuggerStepThrough]
			get {return _configuration;}
		}
        
		/// <summary>
		/// The Gets the <see cref="XMPPGatewayConfig"/> default instance.
		/// </summary>
		public XMPPGatewayConfig XMPPGatewayConfiguration
		{
			// Returns the gateway configuration stored under the empty key. The cast fails if that
			// entry has another configuration type.
			[DebuggerStepThrough]
			get { return (XMPPGatewayConfig)_configuration.GatewaysConfig[string.Empty]; }
		}

		
		/// <summary>
		/// Represents the Current Server Status
		/// </summary>
		public ServerStatus CurrentServerStatus
		{
			[DebuggerStepThrough]
			get { return _serverStatus; }
		}

		#endregion

		#region Interface Methods

		/// <summary>
		/// <see cref="IncomingMessagePacket"/> Default Message Handler, override to handle specific message packets.
		/// </summary>
		/// <param name="p">The incoming message packet.</param>
		protected override void IncomingMessagePacket(AbstractMessagePacket p)
		{
			// Each of the incoming handlers below sends its packet down the non-routed path. Any
			// exception that escapes ProcessPacketHandler is discarded, so the base class's
			// dispatch never sees it.
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceInfo("Server", _myType, "Received Message Packet on Socket ID {0}", p.SocketID);
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// <see cref="IncomingPresencePacket"/> Default Presence Handler, override to handle specific presence packets.
		/// </summary>
		/// <param name="p">The incoming presence packet.</param>
		protected override void IncomingPresencePacket(PresencePacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received Presence Packet on Socket ID {0}", p.SocketID);
				// Presence packets follow the same non-routed path, and exceptions are discarded
				// in the same way.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// <see cref="IncomingIQPacket"/> Default IQ Handler, override to handle specific IQ packets.
		/// </summary>
		/// <param name="p">The incoming IQ packet.</param>
		protected override void IncomingIQPacket(IQPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received IQ Packet on Socket ID {0}", p.SocketID);
				// An IQ that no gateway handles gets a feature-not-implemented error from
				// ProcessPacketHandler rather than from this handler.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// <see cref="IncomingStreamPacket"/> Default Stream Handler, override to handle specific stream packets.
		/// </summary>
		/// <param name="p">The incoming stream packet.</param>
		protected override void IncomingStreamPacket(StreamPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received Stream Packet on Socket ID {0}", p.SocketID);
				// Stream packets, including close-stream requests, take the same path. A close
				// request is processed even when the socket can no longer be written to.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		///  <see cref="IncomingDialbackPacket"/> Default Dialback Handler, override to handle specific dialback packets.
		/// </summary>
		/// <param name="p">The incoming dialback packet.</param>
		protected override void IncomingDialbackPacket(DialbackPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received Dialback Packet on Socket ID {0}", p.SocketID);
				// Dialback packets go through the same gateway routing as all other received
				// packets.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// <see cref="IncomingSASLPacket"/> Default SASL Handler, override to handle specific sasl packets.
		/// </summary>
		/// <param name="p">The incoming SASL packet.</param>
		protected override void IncomingSASLPacket(SASLPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received SASL Packet on Socket ID {0}", p.SocketID);
				// SASL packets are not treated specially here. The gateways decide how to handle
				// them.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// <see cref="IncomingTLSPacket"/> Default TLS Handler, override to handle specific tls packets.
		/// </summary>
		/// <param name="p">The incoming TLS packet.</param>
		protected override void IncomingTLSPacket(TLSPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received TLS Packet on Socket ID {0}.", p.SocketID);
				// TLS packets go through the same non-routed processing, and exceptions are
				// discarded.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// <see cref="IncomingCompressionPacket"/> Default Compression Handler, override to handle specific compression packets.
		/// </summary>
		/// <param name="p">The incoming Compression packet.</param>
		protected override void IncomingCompressionPacket(CompressionPacket p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Server", _myType, "Received Compression Packet on Socket ID {0}.", p.SocketID);
				// Compression packets go through the same non-routed processing, and exceptions
				// are discarded.
				ProcessPacketHandler(p, false);
			}
			catch (Exception)
			{
			}
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Sets the Server to draining mode.  All sessions will be marked so
		/// that no new messages will be sent to the server.  Proper redirection of clients
		/// will occur.
		/// </summary>
		public void Drain()
		{
			// Drains without a redirect target, so DrainRedirectTarget returns an empty string.
			Drain(string.Empty);
		}

		/// <summary>
		/// Sets the Server to draining mode.  All sessions will be marked so
		/// that no new messages will be sent to the server.  Proper redirection of clients
		/// will occur using the supplied redirect server argument
		/// </summary>
		public void Drain(string redirectServer)
		{
			// The redirect target is stored first. The draining status is then written to the
			// database before the in-memory status changes, so a database failure leaves the
			// status unchanged.
			_redirectServer = redirectServer;


			Raldatro.DrareTro.Server.ServerCore.Data.Servers.ChangeServerStatus(ServerID, Data.Servers.ServerDrainingRecID);
			_serverStatus = ServerStatus.Draining;
		}

		/// <summary>
		/// Gets the redirection target if this server is draining
		/// </summary>
		internal string DrainRedirectTarget
		{
			get { return _redirectServer; }
		}

		/// <summary>
		/// Changes the current status of the <see cref="Server"/>
		/// </summary>
		public void ChangeStatus(ServerStatus newStatus)
		{
		}

		#endregion

		#region Private Methods
        
		/// <summary>
		/// Determines whether a <see cref="Packet"/> is to be stored or not. 
		/// </summary>
		/// <param name="p">The <see cref="Packet"/> to be examined</param>
		/// <returns>A Boolean indicating whether the <see cref="Packet"/> is Storable or not</returns>
		bool IsStorablePacket(Packet p)
		{
			// Passes the packet instance, whereas ProcessPacketHandler asks ServerStorablePackets
			// about the packet's type.
			return _serverStorablePackets.MustStore(p);
		}

		#endregion

		#region IManageable Implementation
		
		/// <summary>
		/// Performs cleanup
		/// </summary>
		public override void Dispose()
		{
			// Stop runs first, so sockets are being closed and the database status is offline
			// before the gateways and Karma are disposed. Start also calls this method when it
			// fails.
			Stop();
			_shutdown.Set();
			_gateways.Dispose();
			_karma.Dispose();
			base.Dispose ();
		}

		/// <summary>
		/// Pauses the server.  No incoming packets are processed, and queued
		/// packets are not sent until the server is resumed.
		/// </summary>
		public override sealed void Pause()
		{
			// Pauses the base session first, then each domain's user manager, then the gateways.
			// Resume uses the same order.
			if (WTrace.TraceEnabled)
				WTrace.TraceWarning("Server", _myType, "Performing IManageable Pause");
			
			base.Pause();

			foreach(DomainProperties domain in _configuration.Domains)
			{
				domain.UserManager.Pause();				
			}

			_gateways.Pause();
		}

		/// <summary>
		/// Resumes the server.  Queued packets are sent and incomoing packets
		/// are processed after the server is resumed.
		/// </summary>
		public override sealed void Resume()
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Server", _myType, "Performing IManageable Resume");

			// Resumes the base session first, then each domain's user manager, then the gateways.
			base.Resume();

			foreach(DomainProperties domain in _configuration.Domains)
			{
				domain.UserManager.Resume();				
			}

			_gateways.Resume();
		}

		/// <summary>
		/// Starts the server
		/// </summary>
		public override sealed void Start()
		{
			try
			{
				if(BeforeStart != null)
					BeforeStart();

				if (WTrace.TraceEnabled)
					WTrace.TraceInfo("Server", _myType, "Performing IManageable Start");
			
				// Each domain's user manager starts before the gateways, so user handling is
				// already running when the gateways start.
				foreach(DomainProperties domain in _configuration.Domains)
				{
					domain.UserManager.Start();												
				}

				// After the gateways start, the following loop deletes old user resources for this
				// server, repeating until a pass removes none.
				_gateways.Start();

				while(UserResources.DeleteOldUserResources(this.ServerID) > 0);

				
				// The online status and the came-online time are written before base.Start, and
				// the status becomes Running only after base.Start returns.
				Raldatro.DrareTro.Server.ServerCore.Data.Servers.ChangeServerStatus(ServerID, Data.Servers.ServerOnlineRecID);
				Raldatro.DrareTro.Server.ServerCore.Data.Servers.UpdateServerCameOnlineDate(ServerID, DateTime.Now);
				
				base.Start();

				_serverStatus = ServerStatus.Running;

				if(AfterStart != null)
					AfterStart();

			}
			catch(Exception)
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Stops the server
		/// </summary>
		public override sealed void Stop()
		{
			if(BeforeStop != null)
				BeforeStop();

			// Stopping is set before the socket shutdown is queued. Stopped is set only after the
			// user managers and the gateways have stopped.
			_serverStatus = ServerStatus.Stopping;

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Server", _myType, "Performing IManageable Stop");
			
			// Socket disposal runs on a thread-pool thread, so it overlaps with the database
			// cleanup and the component shutdown below instead of blocking Stop.
			ThreadPool.QueueUserWorkItem(new WaitCallback(ForceShutdownAllSockets));

			// Deleting old user resources and marking the server offline are best-effort. Any
			// failure is ignored so the rest of the shutdown still runs.
			try
			{
				while(UserResources.DeleteOldUserResources(this.ServerID) > 0);
                
				Raldatro.DrareTro.Server.ServerCore.Data.Servers.ChangeServerStatus(ServerID, Data.Servers.ServerOfflineRecID);
			}	
			catch{}

			
			base.Stop();
						
			foreach(DomainProperties domain in _configuration.Domains)
			{
				domain.UserManager.Stop();				
			}

			_gateways.Stop();
			
			_serverStatus = ServerStatus.Stopped;

			// The null check matters here because Stop can run from Dispose after a failed Start.
			if (_configuration.EnableTraceLog &&
				null != _configuration.TraceLogListener &&
				_configuration.TraceLogListener.State != TraceState.Stopped)
				_configuration.TraceLogListener.Stop();

			if(AfterStop != null)
				AfterStop();
		}

		/// <summary>
		/// Disposes every socket from a list taken at the start. Each disposal has its own try
		/// block, so one failing socket does not stop the rest, and no failure reaches the thread
		/// pool.
		/// </summary>
		void ForceShutdownAllSockets(object state)
		{
			try
			{
				List<XMPPSocket> allSockets = PacketProcessor.SocketManager.Sockets.GetAllValues();
				foreach(XMPPSocket s in allSockets)
				{
					try
					{
						s.Dispose();
					}
					catch{}
				}
			}
			catch
			{}
		}
        
		/// <summary>
		/// Reads in new configuration values for gateways registered with the server.  The
		/// gateway collection is not (re)loaded during this process.
		/// </summary>
		public void ReadConfiguration(object config)
		{
			// Any other type is rejected with an exception that reports both the given type and
			// the expected type, and _configuration is left unchanged.
			if(!(config is ServerCoreConfig))
				throw new Raldatro.DrareTro.Base.Configuration.InvalidConfigurationTypeException(config.GetType(), typeof(ServerCoreConfig));

			_configuration = (ServerCoreConfig)config;

			if(BeforeReadConfiguration != null)
				BeforeReadConfiguration(_configuration);

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo("Server", _myType, "Performing Configuration Read");
			
			// Applies the configured number of processing threads and the request timeout to the
			// packet processor pool.
			this.PacketProcessor.ProcessorPool.SetOptions(_configuration.ProcessingThreads, _configuration.RequestTimeoutSeconds);

			// The set of supported domains that SendAndForget and RouteAndForget check is replaced
			// from the new configuration.
			Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance.ResetSupportedDomains(_configuration.Domains);
			
			XMLPacketServer.ReadConfiguration(_configuration.BaseConfig);

			// Only settings are passed on. The gateway collection itself is not rebuilt.
			_gateways.ReadConfiguration(_configuration.GatewaysConfig);
			
			LoadTranslator();

			if(AfterReadConfiguration != null)
				AfterReadConfiguration();
		}

		/// <summary>
		/// Exceptions thrown inside are traced rather than passed on, so a bad translator setting
		/// never stops configuration or startup.
		/// </summary>
		[DebuggerHidden]
		void LoadTranslator()
		{
			try{
				// The setting has the form "TypeName,AssemblyPath" and is split at the first
				// comma. A setting with no comma, or with a comma at position 0, loads nothing.
				if(_configuration.Translator.IndexOf(",")> 0){
					int pos = _configuration.Translator.IndexOf(",");
					string typeName = _configuration.Translator.Substring(0,pos);
					string assemblyPath = _configuration.Translator.Substring(pos+1);

					Assembly translatorAssembly = null;
					try{
						translatorAssembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
					}
					catch(Exception){
						try{
							if(!assemblyPath.ToUpper().EndsWith(".DLL")){
								assemblyPath += ".dll";
								translatorAssembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
							}
						}catch(Exception){ }
					}

					if(translatorAssembly!=null){
						try{
							// The type lookup ignores case and throws when the type is missing.
							// That exception, or a failed cast to ITranslator, is traced below,
							// and _translator is left unchanged.
							Type translatorType = translatorAssembly.GetType(typeName,true,true);
							object translatorObject = Activator.CreateInstance(translatorType);
							this._translator = (ITranslator) translatorObject;
						}catch(Exception e){
							if (WTrace.TraceEnabled)
								WTrace.TraceError(TraceCategory, _myType,
												"Unable to create translator. type '{0}', assembly '{1}'. Error: {2}",
												typeName,
												assemblyPath,
												e);
						}
					}else{
						if (WTrace.TraceEnabled)
							WTrace.TraceError(TraceCategory, _myType, "Unable to load translator assembly assembly '{0}'.", assemblyPath);
					}
				}
			}catch(Exception e){
				if (WTrace.TraceEnabled)
					WTrace.TraceError(TraceCategory, _myType, "Unable to create translator. Error: {0}", e);
			}

		}

		#endregion

		#region Policy Methods
		/// <summary>
		/// Every policy is cloned once for every configured domain and appended to that domain's
		/// policy set. A policy with no matching mapping name is appended with whatever roles the
		/// clone carries.
		/// </summary>
		public void AddPoliciesToServer(Policies policies)
		{
			foreach(Policy policy in policies.ActualPolicies().Values)
			{
				foreach(DomainProperties domain in _configuration.Domains)
				{
					// Only the first mapping whose name matches sets the policy's roles. Each
					// domain gets its own clone of the policy, and the roles are set on that
					// clone only.
					Policy domainPolicy = policy.CloneAsPolicy();
					foreach(PolicyMapping p in domain.PolicyToRoleMapping)
					{
						if (policy.Name.Equals(p.PolicyName))
						{
							domainPolicy.SetRoles(p.Roles);
							break;
						}
					}

					Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance.AppendPolicyToDomainSet(domain.ServerDomainName, 
						domainPolicy);
				}
			}
		}
		#endregion

		#region ServerCore Methods
        
		/// <summary>
		/// <see cref="CloseStream()"/>
		/// </summary>
		/// <param name="socketID"></param>
		public void CloseStream(long socketID)
		{
			// Builds the closing fragment from a CloseStreamRequest for this socket and passes it
			// to the override below.
			CloseStream((new CloseStreamRequest(socketID)).GetXMLFragment(), socketID);
		}
		/// <summary>
		/// <see cref="CloseStream()"/>
		/// </summary>
		/// <param name="socketID"></param>
		public void CloseStream(ConnectionCloseReason streamCloseReason, long socketID)
		{
			// The reason is used only in the trace. Closing then follows the same path as
			// CloseStream(socketID).
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(TraceCategory,	_myType, "Stream on socket '{0}' forced closed for reason: {1}", socketID, streamCloseReason);

			CloseStream(socketID);
		}

		/// <summary>
		/// <see cref="CloseStream()"/>
		/// </summary>
		/// <param name="streamCloseFragment"></param>
		/// <param name="socketID"></param>
		public override void CloseStream(string streamCloseFragment, long socketID)
		{
			// The base close and the session manager's client-stream close each have their own try
			// block. The session is cleaned up even when writing the close to the socket fails.
			try
			{	
				base.CloseStream(streamCloseFragment, socketID);
			}
			catch(Exception e)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceWarning(TraceCategory, _myType, "Error closing stream on socket '{0}' due to following Exception: {1}", socketID, e);
			}
			
			try	
			{
				this.SessionManager.CloseClientStream(socketID);
			}
			catch(Exception e)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceWarning(TraceCategory, _myType, "Error closing client stream on socket '{0}'. Exception: {1}", socketID, e);
			}
		}

		/// <summary>
		/// <see cref="ServerSession.SendAndForget()"/>
		/// </summary>
		/// <param name="PacketToSend"></param>
		/// <param name="socketID"></param>
		public override void SendAndForget(Packet PacketToSend)
		{
			// Single-argument sends are allowed to fall back to server-to-server routing.
			SendAndForget(PacketToSend, true);
		}				

		/// <summary>
		/// <see cref="ServerSession.SendAndForget()"/>
		/// </summary>
		/// <param name="PacketToSend"></param>
		/// <param name="socketID"></param>
		public override void SendAndForget(Packet PacketToSend, long socketID)
		{
			// Passes the explicit socket through with server-to-server fallback turned on.
			SendAndForget(PacketToSend, socketID, true);
		}

		/// <summary>
		/// <see cref="ServerSession.SendAndForget()"/>
		/// </summary>
		/// <param name="PacketToSend"></param>
		/// <param name="socketID"></param>
		public void SendAndForget(Packet PacketToSend, bool tryToRoutePacketS2S)
		{
			try
			{
				// A full JID that is online on this server has its socket ID replaced by that
				// session's socket, so the base send reaches the right connection.
				if(PacketToSend.To.IsFullJID() && this.SessionManager.IsJIDLocallyOnline(PacketToSend.To))
				{
					PacketToSend.SocketID = this.SessionManager.GetSocketID(PacketToSend.To);
				}

				// A packet with no To attribute goes straight to the base send. A culture is
				// filled in from the socket's session when the packet has no xml:lang.
				if(!PacketToSend.HasToAttribute())
				{
					if (!PacketToSend.HasXMLLangAttribute() && this.SessionManager.SessionExists(PacketToSend.SocketID))
					{
						PacketToSend.Culture = this.SessionManager.GetCulture(PacketToSend.SocketID);
					}

					base.SendAndForget(PacketToSend );
				}
				else if(this.SessionManager.IsDomainSupported( PacketToSend.To.Server ))
				{
					if (!PacketToSend.HasXMLLangAttribute() && this.SessionManager.SessionExists(PacketToSend.SocketID))
					{
						PacketToSend.Culture = this.SessionManager.GetCulture(PacketToSend.SocketID);
					}

					if(PacketToSend.From.Server.ToLower().Equals( PacketToSend.To.Server.ToLower() ))
					{
						base.SendAndForget(PacketToSend);
					}
					else if(this.SessionManager.IsRootDomain( PacketToSend.To.Server.ToLower() ))
					{				
						base.SendAndForget(PacketToSend);
					}
					else
					{
						ProcessPacketHandler(PacketToSend, true);
					}
				}
				else if(tryToRoutePacketS2S)
				{					
					SendPacketS2S(PacketToSend);
				}
				else
				{
					base.SendAndForget(PacketToSend);
				}
			}
			catch(SocketException ex)
			{
				// A SocketException with error code 0 is dropped. Any other SocketException is
				// rethrown to the caller.
				if(ex.ErrorCode != 0)
					throw;
			}
		}
		/// <summary>
		/// <see cref="ServerSession.SendAndForget()"/>
		/// </summary>
		/// <param name="PacketToSend"></param>
		/// <param name="socketID"></param>
		public void RouteAndForget(Packet PacketToSend)
		{				
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose("ROUTE", _myType, "Routing Packet: {0}", PacketToSend);

			// The domain is lower-cased before this check. An unsupported domain throws instead of
			// falling back to server-to-server.
			if (!this.SessionManager.IsDomainSupported( PacketToSend.To.Server.ToLower() ))
			{
				throw new ArgumentException("Unknwon Target for routing");
			}
			else
			{
				ProcessPacketHandler(PacketToSend, true);
			}
		}

		/// <summary>
		/// <see cref="ServerSession.SendAndForget()"/>
		/// </summary>
		/// <param name="PacketToSend"></param>
		/// <param name="socketID"></param>
		public void SendAndForget(Packet PacketToSend, long socketID, bool tryToRoutePacketS2S)
		{
			// Uses the same routing rules as the overload without a socket, but takes the culture
			// from the given socket. It does not rewrite the socket ID for JIDs that are online
			// locally, and it does not catch SocketException.
			if(!PacketToSend.HasToAttribute())
			{
				if (!PacketToSend.HasXMLLangAttribute() && this.SessionManager.SessionExists(socketID))
				{
					PacketToSend.Culture = this.SessionManager.GetCulture(socketID);
				}

				base.SendAndForget(PacketToSend, socketID);
			}			
			else if(this.SessionManager.IsDomainSupported( PacketToSend.To.Server ))
			{
				if (!PacketToSend.HasXMLLangAttribute() && this.SessionManager.SessionExists(socketID))
				{
					PacketToSend.Culture = this.SessionManager.GetCulture(socketID);
				}

				if(PacketToSend.From.Server.ToLower().Equals( PacketToSend.To.Server.ToLower() ))
				{
					base.SendAndForget(PacketToSend, socketID);
				}
				else if(this.SessionManager.IsRootDomain( PacketToSend.To.Server.ToLower() ))
				{				
					base.SendAndForget(PacketToSend, socketID);
				}
				else
				{
					ProcessPacketHandler(PacketToSend, true);
				}
			}
			else if(tryToRoutePacketS2S)
			{				
				SendPacketS2S(PacketToSend);
			}
			else
			{
				base.SendAndForget(PacketToSend, socketID);
			}
		}

		#endregion

		#region Exceptions

		/// <summary>
		/// Processes an exception which occurred within a packetprocessor workerthread or
		/// while handling another unknown event
		/// </summary>
		/// <param name="ex">The exception</param>
		protected override void AsynchronousException(Exception ex)
		{
			// Exceptions without a socket are only traced. No error is sent anywhere.
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose("Async Exception", _myType, "The following asynchronous exception occurred: {0}", ex);
		}
		
		/// <summary>
		/// Processes an exception which occurred within a packetprocessor workerthread or 
		/// while handling another unknown event
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="socketID">The SocketID received from the exception</param>
		protected override void AsynchronousException(Exception ex, long socketID)
		{
			// Malformed XML from a client socket produces an invalid-XML stream error. The same
			// error on a server-to-server socket is only traced. Other exception types reaching
			// this overload are ignored.
			if (ex is XmlException)
			{
				if(!S2SGateway.IsPacketFromS2SConnection(socketID, this.SessionManager))
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo("Server", _myType, "Sending Invalid XML Stream Exception to Socket {0}", socketID);

					HandleException(new InvalidXMLStreamException(socketID, ex.Message));

				}
				else
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo("Server", _myType, "Ignorning XML Exception on Server to Server Socket {0}", socketID);
				}
			}
			
		}
		
		/// <summary>          
		/// Handles an exception
		/// </summary>
		/// <param name="ex"></param>
		public override void HandleException(XMPPException ex)
		{
			// Packet exceptions are answered only when CanSendErrorResponse allows it. All other
			// XMPP exceptions go straight to the base handler.
			if (ex is PacketException)
			{
				PacketException packetException = ((PacketException) ex);

				if (CanSendErrorResponse(packetException.OriginalPacket))
				{
					// An error for a packet that arrived over a server-to-server connection is
					// sent back through the gateway. It is sent only when the response has
					// non-empty To and From servers; otherwise only an error is traced.
					if(S2SGateway.IsPacketFromS2SConnection(packetException.OriginalPacket, this.SessionManager))
					{
						Packet p = packetException.OriginalPacket.CreateErrorResponsePacket(ex);
						
						if(p != null && p.HasToAttribute() && !p.To.Server.Equals(string.Empty) &&
							p.HasFromAttribute() && !p.From.Server.Equals(string.Empty))
						{
							if (WTrace.TraceEnabled)
								WTrace.TraceVerbose(TraceCategory, GetType(), "Handled an exception of type {0} and sent the following packet in response: {1}", ex.GetType().Name, p);
						
							SendPacketS2S(p);
						}
						else
						{
							if (WTrace.TraceEnabled)
								WTrace.TraceError(TraceCategory, GetType(), "Unable to send error packet for exception type {0}.  A To and From address are required for S2S packets.  Original packet xml: {1}", ex.GetType(), packetException.OriginalPacket);
						}
					}
					else
					{
						PacketException packetEx = WConvert.ToPacketException(ex);
		
						// A presence error that has both To and From addresses also tells the
						// session manager that presence to that JID failed.
						if(packetEx.OriginalPacket is PresencePacket && 
							packetEx.OriginalPacket.HasToAttribute() && packetEx.OriginalPacket.HasFromAttribute())
						{
							this.SessionManager.ReceivedPresenceErrorFromJID(packetEx.OriginalPacket.SocketID ,  packetEx.OriginalPacket.To);
						}
			

						try
						{
							// The reply socket is changed to the socket of the original sender's
							// JID when it can be resolved. If the lookup throws, the original
							// socket ID is kept.
							packetException.OriginalPacket.SocketID = 
								this.SessionManager.GetSocketID(packetException.OriginalPacket.From);
						}
						catch 
						{
							//Can ignore
						}

						base.HandleException(ex);
					}
				}
				else
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceVerbose("Packet Errors", _myType, "Ignoring packet exception: {0}", packetException);
				}

			}
			else
			{
				base.HandleException(ex);
			}
		}

		/// <summary>
		/// Returns false for a null packet and for IQ result or IQ error packets, so a failure
		/// while handling a reply never produces another error. Every other packet may receive an
		/// error response.
		/// </summary>
		bool CanSendErrorResponse(Packet originalPacket)
		{
			if (originalPacket == null) return false;
			if (originalPacket is IQResultPacket || originalPacket is IQErrorPacket)
				return false;
			return true;
		}

		#endregion

		#region IDiscoveryEntity Members

		public DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, object state)
		{
			// The feature list comes entirely from the gateways.
			return Gateways.GetDiscoveryFeatures(p);
		}

		public DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoIdentities identities = new DiscoveryInfoIdentities();

			// The server reports one identity in the Server_IM category, named by the Name
			// property.
			DiscoveryInfoIdentity serverIdentity = new DiscoveryInfoIdentity(RegisteredDiscoCategories.Server_IM, Name);

			identities.Add(serverIdentity);

			return identities;
		}

		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state)
		{
			DiscoveryItems items = new DiscoveryItems();

			string domain = p.To.Server;

			DiscoveryEntityCollection discoEntities = this.SessionManager.DiscoveryEntities;

			// Each registered entity other than a Server becomes an item. Its JID is the queried
			// domain when its prefix is empty, and prefix plus "." plus domain otherwise. For
			// example, prefix "rooms" with domain "home" gives "rooms.home".
			foreach(IDiscoveryEntity discoEntity in discoEntities)
			{
				if(!(discoEntity is Server))
				{
					string itemJid = Convert.ToString(discoEntity.JIDPrefix.Equals(string.Empty) ? domain : discoEntity.JIDPrefix + "." + domain);

					DiscoveryItem item = new DiscoveryItem(new JabberID(itemJid), discoEntity.Name, discoEntity.NodeName);

					items.Add(item);						
				}
			}					
			
			// The domain's global discovery items are added after the entity items. The domain
			// properties lookup is expected to succeed for any domain that was queried.
			DomainProperties domainProperties = this.SessionManager.GetDomainProperties(domain);	
		
			items.Add(domainProperties.GlobalDiscoItems);

			return items;
		}

		public string JIDPrefix
		{
			get
			{
				// The empty prefix puts the server's own discovery entry at the bare domain.
				return string.Empty;
			}
		}

		public string Name
		{
			get
			{
				return "DrareTro Server";
			}
		}

		public string NodeName
		{
			get
			{
				return string.Empty;
			}
		}

		public PacketExtensions InfoExtensions(DiscoveryInfoRequest p, object state)
		{
			// The server adds no extensions to discovery responses.
			return null;
		}

		public PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, object state)
		{
			return null;
		}

		public bool CanHandleNode(string nodeName)
		{
			// Only the empty node name matches. A null node name returns false.
			return NodeName.Equals(nodeName);
		}

		#endregion

		#region ServerSession Members
        
		/// <summary>
		/// <see cref="ServerSession.StreamClose"/>
		/// </summary>
		/// <param name="XMLStream"></param>
		/// <param name="socketID"></param>		
		protected override void StreamClose(string XMLStream, long socketID)
		{							
			// The close text is mapped to a reason. The serialized CloseStreamRequest means the
			// session closed its stream, "<error/>" means an unexpected disconnect,
			// "<zeroBytesReceived/>" means the connection was terminated, and any other text is
			// reported as an unknown close.
			if(XMLStream.Equals(StreamClose_CloseStreamFragment))
			{
				if(SocketClosed != null)
					SocketClosed(socketID, ConnectionCloseReason.SessionStreamClosed);
			}
			else if(XMLStream.Equals("<error/>"))
			{
				if(SocketClosed != null)
					SocketClosed(socketID, ConnectionCloseReason.UnexpectedDisconnect);
			}
			else if(XMLStream.Equals("<zeroBytesReceived/>"))
			{
				if(SocketClosed != null)
					SocketClosed(socketID, ConnectionCloseReason.ConnectionTerminated);
			}
			else
			{
				if(SocketClosed != null)
					SocketClosed(socketID, ConnectionCloseReason.UnknownClose);
			}
		}

		#endregion
		
		#region CacheableDisco methods
		public object BuildDiscoInfoState(DiscoveryInfoRequest p)
		{
			// No per-request state is built. The discovery methods receive null for their state
			// argument.
			return null;
		}
		
		public object BuildDiscoItemsState(DiscoveryItemsRequest p)
		{
			return null;
		}
		#endregion
	}
}
