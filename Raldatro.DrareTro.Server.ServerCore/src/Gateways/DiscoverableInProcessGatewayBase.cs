/*
 * Serves as the base for in-process gateways that take a typed configuration of type T and answer
 * XMPP service discovery queries. The constructor registers the instance with the session manager
 * as a discovery entity, so queries can reach it before any configuration has been read.
 * ReadConfiguration(object) checks and stores the typed configuration, then calls the abstract
 * parameterless overload so the subclass can apply it. The discovery members return defaults: the
 * base feature list, empty identity and item lists, and null extensions and state. Subclasses
 * override these as needed, while Name and JIDPrefix draw on the stored configuration.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
    /// <summary>
    /// Defines a DrareTro component that can handle packets and be discovered via XMPP Service Discovery.
    /// </summary>
    public abstract class DiscoverableInProcessGatewayBase<T> : InProcessGatewayBase, IDiscoveryEntity where T : GatewayConfig
    {
        #region Construction
        public DiscoverableInProcessGatewayBase(Gateways gatewaysCollection, SessionManager sm)
            : base(gatewaysCollection, sm)
        {
            // Registration runs inside base construction, before the derived constructor body and
            // before ReadConfiguration. Configuration can therefore still be null when discovery
            // calls arrive, and Name falls back to FriendlyName in that case.
            SessionManager.RegisterDiscoveryEntity(this);
        }
        #endregion

        #region IConfigurable Members

        private T _configuration;

		public override void ReadConfiguration(object configuration)
		{
			// For a null argument the is test is false, so the GetType call on this throw path
			// raises a NullReferenceException instead.
			if (!(configuration is T))
                throw new InvalidConfigurationTypeException(configuration.GetType(), typeof(T));

            T config = configuration as T;
			_configuration = config;

			// The subclass hook runs only after the field is set, so its override can read
			// Configuration.
			ReadConfiguration();
		}

        public abstract void ReadConfiguration();

        public T Configuration
        {
            get { return _configuration; }
            protected set { _configuration = value; }
        }

        #endregion

        #region IDiscoveryEntity Members

        public virtual DiscoveryInfoFeatures FeatureList(DiscoveryInfoRequest p, Object o)
        {
            return base.DiscoveryFeatures;
        }

        public virtual DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, Object state)
        {
            return new DiscoveryInfoIdentities();
        }

        public virtual DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, Object state)
        {
            return new DiscoveryItems();
        }

        public virtual PacketExtensions InfoExtensions(DiscoveryInfoRequest p, Object state)
        {
            return null;
        }

        public virtual PacketExtensions ItemsExtensions(DiscoveryItemsRequest p, Object state)
        {
            return null;
        }

        public virtual Object BuildDiscoInfoState(DiscoveryInfoRequest p)
        {
            return null;
        }

        public virtual Object BuildDiscoItemsState(DiscoveryItemsRequest p)
        {
            return null;
        }

        public virtual bool CanHandleNode(string nodeName)
        {
            // The node name is compared with the ordinal, case-sensitive string Equals against
            // DiscoveryNodeName. That name is empty by default, so only an empty node matches
            // unless a subclass overrides it, and a null argument gives false.
            return this.NodeName.Equals(nodeName);
        }

        public virtual string JIDPrefix
        {
            get { return _configuration.PrefixName; }
        }

        public virtual string Name
        {
            get
            {
                if (this.Configuration == null)
                    return this.FriendlyName;

                // For example, PrefixName "chat" and FriendlyName "Rooms" give "chat - Rooms".
                return String.Format("{0} - {1}", this.Configuration.PrefixName, this.FriendlyName);
            }
        }

        public virtual string DiscoveryNodeName
        {
            get
            {
                return String.Empty;
            }
        }

        public string NodeName
        {
            get { return DiscoveryNodeName; }
        }

        #endregion
    }
}
