/*
 * Runs a SOCKS-based bytestream proxy for file transfers as an in-process gateway and answers
 * service discovery for it. The constructor fixes the advertised features and identity and
 * registers the component for discovery. ReadConfiguration must run before Start: it installs the
 * packet handlers and builds the proxy with one listener per configured endpoint. Listener
 * callbacks record connecting clients in a shared stream dictionary keyed by host string, and
 * clean up on disconnect; Streams exposes that dictionary. Discovery replies are non-empty only
 * when the domain's file transfer ProxyEnabled flag is set.
 */
using Raldatro.Proxy.Server;
using Raldatro.Proxy.Server.Socks;
using Raldatro.DrareTro.Core.IQ.Disco;

using System;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy
{
	public class FileTransferProxyComponent : InProcessGatewayBase, IDiscoveryEntity
	{
		/// <summary>
		/// Returned only to queries aimed at the server JID with an empty node while the domain's
		/// proxy is enabled.
		/// </summary>
		private Core.IQ.Disco.DiscoveryInfoFeatures _discoFeatures;
		private Core.IQ.Disco.DiscoveryInfoIdentities _discoIdentities;
		private ServerCore.Configuration.FileTransferProxyConfig _config;
		private Proxy.Server.Proxy _proxy;
		private Type _myType = typeof(FileTransferProxyComponent);
		private ByteStreamInfoDictionary _streams = new ByteStreamInfoDictionary();

		#region Constructor(s)

        public FileTransferProxyComponent(Gateways gatewaysCollection, SessionManager sm)
            : base(gatewaysCollection, sm)
		{
            _discoFeatures = new Core.IQ.Disco.DiscoveryInfoFeatures();
            _discoFeatures.Add("http://jabber.org/protocol/disco#info");
            _discoFeatures.Add("jabber:iq:time");
            _discoFeatures.Add("jabber:iq:version");
            _discoFeatures.Add("http://jabber.org/protocol/bytestreams");
            _discoFeatures.Add("http://mividor.com/protocol/bytestreams-tls");

            _discoIdentities = new Core.IQ.Disco.DiscoveryInfoIdentities();
            _discoIdentities.Add("proxy","bytestreams","DrareTro File Transfer Proxy");

			// A default configuration, so Title, Description and PrefixName have values before
			// ReadConfiguration replaces it.
			_config = new ServerCore.Configuration.FileTransferProxyConfig();

            this.SessionManager.RegisterDiscoveryEntity(this);
		}

		#endregion

		public ServerCore.Configuration.FileTransferProxyConfig Configuration
		{
			get { return _config; }
		}

        public override string FriendlyDescription
        {
            get { return _config.Description; }
        }

        public override string FriendlyName
        {
            get { return _config.Title; }
        }

        public override bool IsDefaultPacketHandler
        {
            get { return false; }
        }

        public override string NamePrefix
        {
            get { return _config.PrefixName; }
        }

		#region IServerComponent Members

        public override void ReadConfiguration(object configuration)
		{
			if (!(configuration is ServerCore.Configuration.FileTransferProxyConfig))
				throw new Base.Configuration.InvalidConfigurationTypeException(configuration.GetType(), typeof(ServerCore.Configuration.FileTransferProxyConfig));

			_config = (ServerCore.Configuration.FileTransferProxyConfig)configuration;

			// Clearing first means a second ReadConfiguration call does not register every handler
			// twice.
			this.PacketHandlers.Clear();
			this.PacketHandlers.ScanClassForPacketHandlers(new Jabber.Handlers.IQDiscoInfoHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new Jabber.Handlers.IQDiscoItemsHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new Jabber.Handlers.IQTimeHandlers(this));
			this.PacketHandlers.ScanClassForPacketHandlers(new Jabber.Handlers.IQVersionHandlers(this));
            this.PacketHandlers.ScanClassForPacketHandlers(new ActivateBytestreamHandler(this));
            this.PacketHandlers.ScanClassForPacketHandlers(new StreamHostRequestHandler(this));

			// Any earlier proxy is stopped, and its exceptions are swallowed so that
			// reconfiguration always continues; the replacement proxy is not started here and
			// needs Start.
			if (null != _proxy)
			{
				try
				{
					_proxy.Stop();
				}
				catch { }
			}

			_proxy = new Proxy.Server.Proxy(String.Empty, false);

			foreach (ServerCore.Configuration.FileTransferListenerConfig socksConfig in _config.Listeners)
			{
				// Each listener gets its own buffer pool, built from that listener's
				// configuration.
				Base.BufferPool bufferPool = new Base.BufferPool(socksConfig.BufferPool);
				// Connects and disconnects on this listener are routed to ConnectReceived and
				// DisconnectReceived.
				XMPPBytestreamsSocksListener listener = new XMPPBytestreamsSocksListener(socksConfig.IP, socksConfig.Port, new ConnectReceivedDelegate(this.ConnectReceived), bufferPool, new DestroyDelegate(this.DisconnectReceived));

				_proxy.AddListener(listener);
			}
		}

        public ByteStreamInfoDictionary Streams
        {
            get { return _streams; }
        }

		/// <summary>
		/// The stream dictionary does the lookup and cleanup for the departing client.
		/// </summary>
		private void DisconnectReceived(Proxy.Server.Client client)
		{
			_streams.FindShutdownAndRemoveIfExists(client);
		}

		/// <summary>
		/// The first connect for a host string adds a new Connected entry holding this client. A
		/// later connect with the same host replaces that entry's InitiatorStatus, so two clients
		/// sending host "h" leave one entry whose initiator is the second client. The cast throws
		/// InvalidCastException for any other sender type.
		/// </summary>
		private bool ConnectReceived(object sender, string host, int port)
		{
			Proxy.Server.Socks.XMPPBytestreamsSocksClient client = (Proxy.Server.Socks.XMPPBytestreamsSocksClient)sender;

			if (_streams.Contains(host))
				_streams[host].InitiatorStatus = new ByteStreamStatus(client, ByteStreamStatusEnum.Connected);
			else
				_streams.Add(new ByteStreamInfo(host, client, ByteStreamStatusEnum.Connected));

			//returns a negative to disconnect them.
			return false;
		}
		#endregion

		#region IDiscoveryEntity Members

		public bool CanHandleNode(string nodeName)
		{
			// NodeName is always empty, so only an empty node name matches.
			return nodeName.Equals(this.NodeName);
		}

		public Core.IQ.Disco.DiscoveryInfoFeatures FeatureList(Core.IQ.Disco.DiscoveryInfoRequest p, object o)
		{
			Core.IQ.Disco.DiscoveryInfoFeatures ret = null;
			// Domain settings are looked up by the root domain of the recipient's server part.
			ServerCore.Configuration.DomainProperties domainConfig = this.SessionManager.GetDomainProperties(this.SessionManager.GetRootDomainName(p.To.Server));

            // All three conditions are required; a query to a non-server JID, to a non-empty node,
            // or for a domain with the proxy disabled gets the shared empty list.
            if (p.To.IsServerJID() && p.Node.Equals(string.Empty) && domainConfig.FileTransferConfiguration.ProxyEnabled)
				ret = _discoFeatures;
			else
				ret = _emptyFeatures;
            
			return ret;
		}

		/// <summary>
		/// Shared empty instances are returned in place of null when the proxy is not advertised.
		/// </summary>
		private Core.IQ.Disco.DiscoveryInfoFeatures _emptyFeatures = new DiscoveryInfoFeatures();

        public Core.IQ.Disco.DiscoveryInfoIdentities IdentityList(Core.IQ.Disco.DiscoveryInfoRequest p, object o)
		{
			Core.IQ.Disco.DiscoveryInfoIdentities ret = null;
			ServerCore.Configuration.DomainProperties domainConfig = this.SessionManager.GetDomainProperties(this.SessionManager.GetRootDomainName(p.To.Server));

            if (p.To.IsServerJID() && p.Node.Equals(string.Empty) && domainConfig.FileTransferConfiguration.ProxyEnabled)
				ret = _discoIdentities;
			else
				ret = _emptyIdentities;
            
			return ret;
		}

		private Core.IQ.Disco.DiscoveryInfoIdentities _emptyIdentities = new DiscoveryInfoIdentities();

		/// <summary>
		/// No extra extensions are added to discovery info or items replies.
		/// </summary>
		public Base.PacketExtensions InfoExtensions(Core.IQ.Disco.DiscoveryInfoRequest p, object o)
		{
			return null;
		}

		public Base.PacketExtensions ItemsExtensions(Core.IQ.Disco.DiscoveryItemsRequest p, object o)
		{
			return null;
		}

		public DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object o)
		{
			// No child items are ever listed.
			return _emptyItems;
		}

		#region Old Serverless Code

		private DiscoveryItems _emptyItems = new DiscoveryItems();

		public string JIDPrefix
		{
			get { return _config.PrefixName; }
		}

		public string Name
		{
			get { return _config.Title; }
		}

		public string NodeName
		{
			get { return String.Empty; }
		}

		#endregion

		#endregion

		#region IReloadingEntity Members

		public object BuildDiscoInfoState(Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest p)
		{
			return null;
		}

		public object BuildDiscoItemsState(Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsRequest p)
		{
			return null;
		}

		#endregion

		/// <summary>
		/// The proxy listeners start before the base gateway, so _proxy must already exist from
		/// ReadConfiguration.
		/// </summary>
		public override void Start()
		{
			_proxy.Start();
			base.Start();
		}

		public override void Stop()
		{
			// Errors from the proxy are swallowed so that base.Stop always runs.
			try
			{
				_proxy.Stop();
			}
			catch { }
			base.Stop();
		}
	}
}
