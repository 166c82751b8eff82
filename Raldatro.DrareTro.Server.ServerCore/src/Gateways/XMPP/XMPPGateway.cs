using System;
using System.Collections;
using System.Threading;
using Raldatro.Licensing;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP
{
	/// <summary>
	/// An in process packet handler class for all XMPP packets. Handles core and XEP messages, iqs, and presences.
	/// </summary>
	[Traceable(TraceLevel.Low)]
	public class XMPPGateway : InProcessGatewayBase
	{
		/// <summary>
		/// Member value that holds the instance of the object that controls all 
		/// configuration settings.
		/// </summary>
		XMPPGatewayConfig _configuration = null;

		PresenceHandlers _presenceHandler;

		/// <summary>
		/// Key:   domain name
		/// Value: StreamFeatureDictionary
		/// </summary>
		Hashtable _streamFeaturesByDomain = new Hashtable();

		/// <summary>
		/// Collection with instances of all the registered <see cref="IAuthNegotiator" />
		/// </summary>
		AuthNegotiators      _authNegotiators      = new AuthNegotiators();

		/// <summary>
		/// Constructs a new XMPPPacketHandler object
		/// </summary>
		/// <param name="gatewaysCollection">A reference to the collection of gateways</param>
		/// <param name="sm">The web server's SessionManager</param>
		public XMPPGateway(Gateways gatewaysCollection, SessionManager sm) : base(gatewaysCollection, sm)
		{
		}


		public XMPPGatewayConfig Configuration
		{
			get
			{
				return _configuration;
			}
		}


		public AuthNegotiators Negotiators
		{
			get
			{
				return _authNegotiators;
			}
		}


		public Hashtable FeaturesByDomain
		{
			get
			{
				return _streamFeaturesByDomain;
			}
		}


		public PresenceHandlers PresenceHandler
		{
			get
			{
				return _presenceHandler;
			}
		}


        /// <summary>
        /// Friendly description of this gateway
        /// </summary>
        public override string FriendlyDescription
        {
            get
            {
                return "Packet handler for all incoming XMPP packets";
            }
        }


        /// <summary>
        /// Friendly description of this gateway.
        /// </summary>
        public override string FriendlyName
        {
            get
            {
                return "XMPP Packet Handler";
            }
        }


        /// <summary>
        /// Go's true if this gateway is a default packet handler.  This means that this gateway does not
        /// have a name prefix, as it handles packets that do not contain the any Prefix
        /// </summary>
        public override bool IsDefaultPacketHandler
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// The packet name prefix of this packet handler.  We return an empty string here because the XMPP Packet Handler
        /// doesn't handle a specific set of packets -- it's a default packet handler.
        /// </summary>
        public override string NamePrefix
        {
            get
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Builds one empty feature dictionary per supported domain, keyed by the lowercased domain
        /// name. Every later step in ReadConfiguration looks domains up in this table, so it has to
        /// run first.
        /// </summary>
        private void InitializeStreamFeatures()
        {
            _streamFeaturesByDomain.Clear();

            // The reader lock keeps the supported domain set from changing during enumeration.
            // Timeout.Infinite means this call waits as long as it takes to get the lock.
            SessionManager.SupportedDomainLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                foreach (string domain in SessionManager.SupportedDomains.Keys)
                {
                    StreamFeatureDictionary features = new StreamFeatureDictionary();
                    // Hashtable.Add throws ArgumentException when two supported domains differ
                    // only by case, because both map to the same lowercase key.
                    _streamFeaturesByDomain.Add(domain.ToLower(), features);
                }
            }
            finally
            {
                SessionManager.SupportedDomainLock.ReleaseReaderLock();
            }
        }


        /// <summary>
        /// Accepts an object representing the XMPP packet handler configuration, and loads it into this
        /// object for future use.  This method should be called after the packet handler has been created,
        /// but before it has been started.
        /// </summary>
        /// <param name="config">An XMPPPacketHandlerConfig object containing our configuration options.</param>
        public override void ReadConfiguration(object config)
        {
            // A null config reaches config.GetType() and throws NullReferenceException instead of
            // the configuration type exception.
            if (!(config is XMPPGatewayConfig))
            {
                throw new InvalidConfigurationTypeException(config.GetType(), typeof(GatewayConfig));
            }

            _configuration = (XMPPGatewayConfig)config;

            // This clears and recreates every per-domain dictionary, so all features below must be
            // added after it.
            InitializeStreamFeatures();
            
            // A repeated call starts from an empty handler set, so each handler below is
            // registered only once.
            PacketHandlers.Clear();


            //==== Initialize Client Stream Features (same for all mechanisms)

            /*
             * Begin JEP77: In-band registration
             */
            
            if (SessionManager.Server.Configuration.GatewaysConfig.Contains("jabber"))
            {
                // The "jabber" entry must be a JabberGatewayConfig, otherwise this cast throws
                // InvalidCastException.
                JabberGatewayConfig jgwconfig = (JabberGatewayConfig)SessionManager.Server.Configuration.GatewaysConfig["jabber"];

                if (jgwconfig.JEP77Enabled)
                {
                    // A single feature instance is shared by every domain's dictionary.
                    OpenRegistrationStreamFeature feature = new OpenRegistrationStreamFeature();

                    if (jgwconfig.JEP77StreamEncryptionRequired)
                    {
                        // When encryption is required for registration, registration is offered
                        // only after StartTLS has been applied.
                        feature.Dependencies.Add(StartTLSStreamFeature.Name);
                    }

                    foreach (StreamFeatureDictionary features in _streamFeaturesByDomain.Values)
                    {
                        features.Add(feature);
                    }
                }
            }

            /*
             * Jabber-iq: SAS-less legacy authentication 
             */
       
            foreach (DomainProperties props in SessionManager.Server.Configuration.Domains)
            {
                // ServerDomainName is lowercased to match the keys from InitializeStreamFeatures.
                StreamFeatureDictionary features = (StreamFeatureDictionary)_streamFeaturesByDomain[props.ServerDomainName.ToLower()];
                
                if (props.UserManagerConfig.SupportsNonSASLDigestAuth || props.UserManagerConfig.SupportsNonSASLPlainAuth)
                {
                    NonSASLAuthStreamFeature jabberIQfeature = new NonSASLAuthStreamFeature();
                
                    features.Add(jabberIQfeature);
                }
            }


            /*
             * Check and initialize SASL. 
             */
    
            if(_configuration.SASLConfig.Enabled)
            {
                // Resource binding is handled only when SASL is enabled.
                PacketHandlers.ScanClassForPacketHandlers(new ResourceBindingHandler(this));

                //---- Load registered SASL Negotiators
                foreach (AuthNegotiatorConfig agwConfig in _configuration.SASLConfig.Negotiators.Values)
                {
                    // Each negotiator type needs a public constructor that takes this gateway, or
                    // Activator throws MissingMethodException. Objects that are not AuthNegotiator
                    // are dropped without registration.
                    Object o = Activator.CreateInstance(agwConfig.Type, new Object[]{this});

                    if (o is AuthNegotiator)
                    {
                        AuthNegotiator aNeg = (AuthNegotiator)o;
                        _authNegotiators.Add(aNeg);

                        PacketHandlers.ScanClassForPacketHandlers(o);
                    }
                }


                foreach (DomainProperties props in SessionManager.Server.Configuration.Domains)
                {
                    StreamFeatureDictionary features = 
                        (StreamFeatureDictionary)_streamFeaturesByDomain[props.ServerDomainName.ToLower()];

                    AuthMechanismsStreamFeature mechanismsFeature = new AuthMechanismsStreamFeature();

                    // A mechanism is advertised only if the domain lists it and a negotiator for
                    // it was loaded. For example, if a domain lists PLAIN and DIGEST-MD5 but only
                    // a PLAIN negotiator loaded, only PLAIN is offered.
                    foreach (string mechanism in props.UserManagerConfig.SupportedSASLMechanisms)
                    {
                        if (_authNegotiators.Contains(mechanism))
                            mechanismsFeature.Mechanisms.Add(mechanism);
                    }
                    
                    // With no usable mechanism the mechanisms feature is left out, but bind and
                    // session are still added below.
                    if (mechanismsFeature.Mechanisms.Count > 0)
                    {
                        features.Add((StreamFeature)mechanismsFeature.Clone());
                    }

                    features.Add(new ResourceBindStreamFeature());
				    features.Add(new SessionStreamFeature());

                    // Compression is offered only on Enterprise or Professional editions, and only
                    // for domains that allow it.
                    if (LicenseInfo.Edition == ProductEdition.Enterprise || LicenseInfo.Edition == ProductEdition.Professional)
                    {
                        if (props.AllowCompression)
                        {
                            features.Add(new CompressionStreamFeature(true));
                        }
                    }
                }
                
                PacketHandlers.ScanClassForPacketHandlers(new ClientSASLHandler(this));
            }


            /*
             * Check and initialize TLS/SSL. 
             * This must be done after client Sasl is initialized
             */
            foreach (StartTLSConfig serverTLS in SessionManager.Server.Configuration.TLSConfigsByDomain.Values)
            {
                // TLS configs for domains that have no feature dictionary are skipped. When TLS is
                // required, StartTLS becomes a global dependency, so the other features of that
                // domain wait for it.
                if (serverTLS.EnabledForC2S && _streamFeaturesByDomain.Contains(serverTLS.Domain.ToLower()))
                {
                    StreamFeatureDictionary features = (StreamFeatureDictionary)_streamFeaturesByDomain[serverTLS.Domain.ToLower()];
                    
                    StartTLSStreamFeature starttlsFeature = new StartTLSStreamFeature();
                    starttlsFeature.Required = serverTLS.RequiredForC2S;
                    if (serverTLS.RequiredForC2S)
                    {
                        features.AddGlobalDependency(StartTLSStreamFeature.Name);
                    }
                    features.Add(starttlsFeature);
                }
            }

            this.PacketHandlers.ScanClassForPacketHandlers(new CompressionHandler(this));

            this.PacketHandlers.ScanClassForPacketHandlers(new GenericIQHandlers(this));

            if (_configuration.RosterSupportEnabled)
            {
                // Add the handler for the JabberRosterUpdateRequest, and JabberRosterRequest
                this.PacketHandlers.ScanClassForPacketHandlers(new RosterHandlers(this));
            }

            if (_configuration.BasicMessageSupportEnabled)
            {
                // Add the packet handler for the basic XMPP Message type!
                this.PacketHandlers.ScanClassForPacketHandlers(new MessageHandler(this));
            }

            this.PacketHandlers.ScanClassForPacketHandlers(new ClientTLSHandler(this, SessionManager.Server.Configuration.TLSConfigsByDomain));

            ClientStreamHandler handler = new ClientStreamHandler(this);
            SessionManager.Server.SocketClosed += new Server.SocketClosedEventHandler(handler.SocketClosedHandler);

            this.PacketHandlers.ScanClassForPacketHandlers(handler); //this will scan the stream handler

			//----	Accepts Session Requests and advets XEP-0053 Session Feature for that domain.
            this.PacketHandlers.ScanClassForPacketHandlers(new SessionRequestHandler (this));
            
    		//----	Handles presence stanzas
            this._presenceHandler = new PresenceHandlers(this);
            // The same instance is stored and registered, so the PresenceHandler property exposes
            // the handler that actually receives presence stanzas.
            this.PacketHandlers.ScanClassForPacketHandlers(_presenceHandler);
        }


	}
}
