using System.Xml;
using Microsoft.ApplicationBlocks.ConfigurationManagement;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration {
    /// <summary>
    /// Configuration Section Handler for processing 
    /// the gateways configuration sections upon server startup.
    /// </summary>
    public class GatewaysConfigHandler : IConfigurationSectionHandlerWriter {

        /// <summary>
        /// Serialize a GatewaysConfig object into it's xml representation.
        /// </summary>
        /// <param name="value">the GatewaysConfig object.</param>
        /// <returns>Resulting xml document.</returns>
        public XmlNode Serialize(object value) {
            // Each gateway is serialized on its own and appended as XML text; the order follows
            // the hashtable, not the file.
            GatewaysConfig config = (GatewaysConfig)value;
            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement("gateways");
            GatewayConfigHandler gatewayHandler = new GatewayConfigHandler();
            
            foreach (GatewayConfig cfg in config.Values) {
                // Appending to InnerXml re-parses the whole accumulated text on each pass, so cost
                // grows with the number of gateways.
                e.InnerXml += gatewayHandler.Serialize(cfg).OuterXml;
            }
            return e;
        } //Serialize

        /// <summary>
        /// Create a gateway collection object from its configuration section xml.
        /// </summary>
        /// <param name="parent">The parent configuration section</param>
        /// <param name="configContext">The current configuration context</param>
        /// <param name="section">The configuration xml section</param>
        /// <returns>the Gateway Collection object</returns>
        public object Create(object parent, object configContext, XmlNode section) {
            GatewaysConfig self = new GatewaysConfig();
            XmlElement gatewaysSectionElement = (XmlElement)section;
            // Handle all the gateways in the file...
            GatewayConfigHandler handler = new GatewayConfigHandler();
            // This finds 'gateway' elements at any depth under the section, not only direct
            // children.
            foreach (XmlNode child in gatewaysSectionElement.GetElementsByTagName("gateway")) {
                XmlElement e = (XmlElement)child;
                GatewayConfig gwcfg = (GatewayConfig)handler.Create(child, configContext, child);
                // The key is the prefix, so two gateways with the same prefix throw when the
                // second is added.
                self.Add(gwcfg);
            }
            return self;
        }
    }
}
