using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Microsoft.ApplicationBlocks.ConfigurationManagement;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration {
    /// <summary>
    /// Configuration section for Gateway Setup for the server.
    /// </summary>
    public class GatewayConfig {
        #region Private Members
        private JabberID _prefix;
        private string _gatewayPath = string.Empty;
        private string _typename = string.Empty;
        private string _configurationType = string.Empty;
        private string _xml = string.Empty;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the GatewayConfig class.
        /// </summary>
        /// <param name="defaultPrefix">The default JID prefix for this Gateway</param>
        /// <param name="defaultGatewayPath">The default DLL to load for this Gateway</param>
        /// <param name="defaultTypeName">The type of the Gateway</param>
        /// <param name="defaultConfigurationType">The type of the configuration input slot.</param>
        public GatewayConfig(
            string defaultPrefix,
            string defaultGatewayPath,
            string defaultTypeName, string defaultConfigurationType) {
            // Only the server part of the parsed JID is kept as the prefix name, so any node or
            // resource in the input is lost.
            _prefix = new JabberID(defaultPrefix);
            _gatewayPath = defaultGatewayPath;
            _typename = defaultTypeName;
            _configurationType = defaultConfigurationType;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// The JID prefix for this Gateway.
        /// </summary>
        public string PrefixName {
            get {
                return _prefix.Server;
            }
            set {
                // Setting the prefix re-parses the value as a JID, so reading it back returns only
                // its server part.
                _prefix = new JabberID(value);
            }
        }
        /// <summary>
        /// The DLL to load to workthis Gateway.
        /// </summary>
        public string GatewayPath {
            get {
                return _gatewayPath;
            }
            set {
                _gatewayPath = value;
            }
        }
        /// <summary>
        /// The type-name for the Gateway.
        /// </summary>
        public string TypeName {
            get {
                return _typename;
            }
            set {
                _typename = value;
            }
        }
        /// <summary>
        /// The Type of the configuration object.
        /// </summary>
        public string ConfigurationType {
            get {
                return _configurationType;
            }
            set {
                _configurationType = value;
            }
        }
        /// <summary>
        /// The XML Representation.
        /// </summary>
        public string XML {
            get {
                return _xml;
            }
            set {
                _xml = value;
            }
        }
        #endregion
        /// <summary>
        /// Overridable to append custom properties to the resulting
        /// XmlElement.
        /// </summary>
        /// <param name="element">the element to expand with custom properties.</param>
        public virtual void AppendProperties(XmlElement element) { }

        /// <summary>
        /// Overridable to parse out custom properties upon deserialization of the
        /// configuration section at startup.
        /// </summary>
        /// <param name="xml">The xml to parse.</param>
        public virtual void SetProperties(string xml) { }
    }
}
