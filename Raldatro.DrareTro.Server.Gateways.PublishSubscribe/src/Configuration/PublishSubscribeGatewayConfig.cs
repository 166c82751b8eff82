/*
 * Supplies the publish-subscribe gateway's configuration. The constructor passes a fixed prefix,
 * an assembly file name, the gateway and config type names, a service name and a required database
 * version to the database-enabled base configuration.
 */
using System.Xml.Serialization;

using Raldatro.Trace;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration
{
    public class PublishSubscribeGatewayConfig : DatabaseEnabledGatewayConfig
    {
        // *********************************
        // Constant variables and Properties
        // *********************************

        public const string DEFAULT_PREFIX = "pubsub";
        public const string DEFAULT_ServiceName = "DrareTro Publish Subscribe";
        /// <summary>
        /// Passed to the base constructor as the database version this gateway requires.
        /// </summary>
        public const string DEFAULT_requiredDatabaseVersion = "24.0.0.0";

        // ******
        // Contructor
        public PublishSubscribeGatewayConfig()
            : base(DEFAULT_PREFIX, "Raldatro.DrareTro.Server.Gateways.PublishSubscribe.dll", typeof(PubSubGateway).FullName, typeof(PublishSubscribeGatewayConfig).FullName, DEFAULT_ServiceName, DEFAULT_requiredDatabaseVersion)
        {
        }
    }
}
