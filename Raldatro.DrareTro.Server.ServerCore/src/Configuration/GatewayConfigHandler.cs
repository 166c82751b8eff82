using System;
using System.Reflection;
using System.Xml;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Server.ServerCore.Configuration {
    /// <summary>
    /// The ConfigurationSectionHandler for processing 
    /// the configuration section for each gateway
    /// </summary>
    public class GatewayConfigHandler : IConfigurationSectionHandlerWriter {
        /// <summary>
        /// The skeleton xml representation of a gateway configuration section.
        /// </summary>
        public XmlDocument XMLSkeleton {
            get {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_XMLSkeleton);
                return doc;
            }
        }
        string _XMLSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.GatewayConfig.xml",
                    typeof(GatewayConfig).Assembly);

        /// <summary>
        /// Serialize into it XML representation.
        /// </summary>
        /// <param name="value">the gateway configuration object</param>
        /// <returns>resulting XML node.</returns>
        public XmlNode Serialize(object value) {
            GatewayConfig config = (GatewayConfig)value;
            XmlDocument doc = XMLSkeleton;
            XmlElement e = doc.DocumentElement;
            // "gateway" element
            // attributes
            e.SetAttribute("prefix", config.PrefixName);
            e.SetAttribute("path", config.GatewayPath);
            e.SetAttribute("type", config.TypeName);
            e.SetAttribute("configurationtype", config.ConfigurationType);
            // Subclasses add their own settings after the common attributes are written.
            config.AppendProperties(e);
            // The serialized form is cached on the config so it matches what was written.
            config.XML = e.OuterXml;
            return e;
        }

        /// <summary>
        /// Creates a gateway configuration object from its configuration section xml.
        /// </summary>
        /// <param name="parent">The parent configuration section</param>
        /// <param name="configContext">The current configuration context</param>
        /// <param name="section">The xml section to parse this gateway from</param>
        /// <returns>the resulting GatewayConfig object</returns>
        public object Create(object parent, object configContext, XmlNode section) {
            XmlElement gatewayElement = (XmlElement)section;
            string prefix = gatewayElement.GetAttribute("prefix");
            string gatewayPath = gatewayElement.GetAttribute("path");
            string typename = gatewayElement.GetAttribute("type");
            string configurationType = gatewayElement.GetAttribute("configurationtype");
            GatewayConfig defaultGatewayInit = new GatewayConfig(prefix,
                gatewayPath, typename, configurationType);
            // The concrete config type is loaded from the gateway assembly by reflection; a wrong
            // path or type name throws here.
            GatewayConfig newConfig = LoadConcreteGatewayConfig(defaultGatewayInit);
            // The common attributes are set again because the concrete instance is made by its
            // parameterless constructor and does not have them.
            newConfig.PrefixName = gatewayElement.GetAttribute("prefix");
            newConfig.GatewayPath = gatewayElement.GetAttribute("path");
            newConfig.TypeName = gatewayElement.GetAttribute("type");
            newConfig.ConfigurationType = gatewayElement.GetAttribute("configurationtype");
            // Subclasses get the raw element XML to read their own settings.
            newConfig.SetProperties(section.OuterXml);
            newConfig.XML = section.OuterXml;
            return newConfig;
        }

        private GatewayConfig LoadConcreteGatewayConfig(GatewayConfig config) {
            GatewayConfig newConfig = null;
            Assembly assm = Assembly.LoadFrom(config.GatewayPath);
            Type t = assm.GetType(config.ConfigurationType);
            // The configuration type needs a public parameterless constructor and must derive from
            // GatewayConfig, or the cast below throws.
            object o = Activator.CreateInstance(t);
            newConfig = (GatewayConfig)o;
            return newConfig;
        }

    }
}
