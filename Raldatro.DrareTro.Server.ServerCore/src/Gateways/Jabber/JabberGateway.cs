using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber {
    /// <summary>
    /// Inherits from GatewayBase, providing the minimal
    /// set of implemented commands required to provide
    /// a Jabber Gateway component. Essentially, this
    /// implementation forms the default Gateway, which
    /// unprefixed packetss are routed to.
    /// </summary>
    public class JabberGateway : DiscoverableInProcessGatewayBase<JabberGatewayConfig> {
        /// <summary>
        /// Initializes a new instance of the JabberGateway class.
        /// </summary>
        /// <param name="gatewaysCollection"> The Collection of gateways of whom this gateway is a part of</param>
        /// <param name="sm">The Session Manager</param>
        public JabberGateway(Gateways gatewaysCollection, SessionManager sm)
            : base(gatewaysCollection, sm) {
        }

        /// <summary>
        /// Override of base class, returns information about the translation services provided
        /// by this gateway, based on the namespace.
        /// </summary>
        /// <param name="p">The queried agent</param>
        /// <param name="state">the transaction state</param>
        /// <returns>the XMPP Packet stating the extension provided by this agent</returns>
        public override DiscoveryItems ItemsQuery(DiscoveryItemsRequest p, object state) {
            // The queried domain comes from the server part of the 'to' address, so items are
            // listed per served domain rather than per gateway.
            JabberIDDomain qid = new JabberIDDomain(p.To.ServerJID);
            return SessionManager.GetTranslationDiscoveryItemsForDomain(qid);
        }

        /// <summary>
        /// Reads the configuration for this gateway and conses the appropriate
        /// handlers
        /// </summary>
        public override void ReadConfiguration() {
            // Clearing first makes this safe to call again after a configuration change; without
            // it every reload would register each handler a second time.
            PacketHandlers.Clear();

            if (Configuration.JEP08Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new IQAvatarHandlers(this));
            }
            if (Configuration.JEP12Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new IQLastHandlers(this));
            }
            if (Configuration.JEP49Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new PrivateStorageHandlers(this));
            }
            if (Configuration.JEP50Enabled) {
                // The ad hoc command processor is also added as a discovery entity, so the
                // commands can be found through disco as well as handled.
                SessionManager.DiscoveryEntities.Add(AdHocCommandProcessor);
                PacketHandlers.ScanClassForPacketHandlers(new IQCommandHandlers(this));
                PacketHandlers.ScanClassForPacketHandlers(new IQDatasetEnabledCommandHandlers(this));
            }
            if (Configuration.JEP54Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new vCardHandlers(this));
            }

            // Registration handlers are always registered, whatever the feature flags say.
            PacketHandlers.ScanClassForPacketHandlers(new IQRegisterHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQRegisterInfoHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQRegisterRemoveHandlers(this));

            // Legacy authentication handlers are only registered when their flag is set; with it
            // off those requests reach no handler from this gateway.
            if (Configuration.JEP78Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new JabberStyleAuthHandlers(this));
            }
            if (Configuration.JEP90Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new IQTimeHandlers(this));
            }
            if (Configuration.JEP92Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new IQVersionHandlers(this));
            }
            if (Configuration.JEP171Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new TranslationHandlers(this));
            }
            if (Configuration.JEP199Enabled) {
                PacketHandlers.ScanClassForPacketHandlers(new IQPingHandlers(this));
            }
            // Basic Handlers
            PacketHandlers.ScanClassForPacketHandlers(new IQAgentsHandlers(this));
            // The basic and advanced handlers below are always registered, so discovery, browse,
            // search and bytestream support cannot be switched off here.
            PacketHandlers.ScanClassForPacketHandlers(new IQBrowseHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQSearchHandlers(this));

            // Advanced handlers
            PacketHandlers.ScanClassForPacketHandlers(new IQDiscoInfoHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new IQDiscoItemsHandlers(this));
            PacketHandlers.ScanClassForPacketHandlers(new ActivateBytestreamHandler(this));
            PacketHandlers.ScanClassForPacketHandlers(new StreamHostRequestHandler(this));
        }

        /// <summary>
        /// The Friendly Name of this plugin component
        /// </summary>
        public override string FriendlyName {
            get {
                return "Default Jabber Gateway";
            }
        }
        /// <summary>
        /// The Friendly Description of this plugin component
        /// </summary>
        public override string FriendlyDescription {
            get {
                return "Default gateway for all non-XMPP packets";
            }
        }
        /// <summary>
        /// This gateway provides the the default packet handling
        /// capabilities
        /// </summary>
        public override bool IsDefaultPacketHandler {
            get {
                // Marks this gateway as the default handler; the IQ handlers check this flag to
                // deliver full JIDs to local sessions instead of translating and re-routing them.
                return true;
            }
        }
        /// <summary>
        /// The Name prefix for this gateway (denotes this component)
        /// </summary>
        public override string NamePrefix {
            get {
                // An empty prefix means no prefix is needed to reach this gateway, which is what
                // makes it the target for unprefixed packets.
                return string.Empty;
            }
        }
        /// <summary>
        /// Provides the JID site prefix for this gateway
        /// </summary>
        public override string JIDPrefix {
            get {
                return string.Empty;
            }
        }
    }
}
