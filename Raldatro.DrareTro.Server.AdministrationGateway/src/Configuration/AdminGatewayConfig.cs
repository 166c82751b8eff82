using Raldatro.DrareTro;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using System.Xml;
using System.Configuration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Configuration
{
    /// <summary>
    /// This gateway configuration indicates that the gateway is an
    /// administrative gateway.  There are no properties to save in
    /// this version of Draretro.
    /// </summary>
    [Traceable(TraceLevel.ERROR)]
    public class AdminGatewayConfig : GatewayConfig
    {

        /// <summary>
        /// The name of the gateway.
        /// </summary>
        private const string GatewayName = "administration";

        /// <summary>
        /// This is the relative path and assembly name of the gateway.
        /// </summary>
        private const string AssemblyName = "Raldatro.DrareTro.Server.AdministrationGateway.dll";



        /// <summary>
        /// This constructor does not take any arguments, it specifies all information from the
        /// constants above and the gateway and configuration types.
        /// </summary>
        public AdminGatewayConfig()
            :
            base(GatewayName, AssemblyName, typeof(AdminGateway).FullName, typeof(AdminGatewayConfig).FullName)
        {
        }

        /// <summary>
        /// This method indicates that there are no properties for this gateway configuration.
        /// It is unimplemented as a result.
        /// </summary>
        /// <param name="element">An XML element reference.</param>
        public override void AppendProperties(XmlElement element)
        {
        }
      
        /// <summary>
        /// This method indicates that there are no properties for this gateway configuration.
        /// It is unimplemented as a result.
        /// </summary>
        /// <param name="xml">Some XML.</param>
        public override void SetProperties(string xml)
        {
        }
    }


    /// <summary>
    /// Summary description for Listener.
    /// </summary>
    public class ListenerHandler : IConfigurationSectionHandlerWriter
    {
        public ListenerHandler()
        {
        }
        /// <summary>
        /// Returns an empty XML skeleton.
        /// </summary>
        /// <param name="value">An XML node reference.</param>
        /// <returns>An XML Node.</returns>
        public XmlNode Serialize(object value)
        {
            // The cast fails with an InvalidCastException if the value is not an
            // AdminGatewayConfig; the object itself is otherwise unused because there are no
            // properties to write.
            AdminGatewayConfig o = (AdminGatewayConfig)value;


            // Each read of XMLSkeleton builds a new document, so the returned element belongs to a
            // fresh document and never to a shared one.
            return XMLSkeleton.DocumentElement;
        }

        /// <summary>
        /// This creates a new administrative gateway configuration object.
        /// It reads no properties for the object.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section"></param>
        /// <returns>A configuration object reference for the administrative gateway.</returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // The section XML is ignored, so every call yields an identical configuration built
            // only from the class constants.
            return new AdminGatewayConfig();
        }

        /// <summary>
        /// The skeleton XML for this object.
        /// </summary>
        public XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                // The root element is named "AdministrativeGateway", which is the whole serialized
                // form of this configuration.
                doc.AppendChild(doc.CreateElement("AdministrativeGateway"));
                return doc;
            }
        }
    }
}
