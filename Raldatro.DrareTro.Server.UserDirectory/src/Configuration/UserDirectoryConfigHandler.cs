using System.Xml;
using System.Reflection;
using System.Configuration;

using Raldatro.DrareTro.Base;
using Microsoft.ApplicationBlocks.ConfigurationManagement;


namespace Raldatro.DrareTro.Server.UserDirectory.Configuration
{
    #region UserDirectoryConfigHandler

    /// <summary>
    /// The XML Configuration outside of the interface is handled by this Configuration Handler.
    /// </summary>
    public class UserDirectoryConfigHandler : IConfigurationSectionHandlerWriter
    {
        /// <summary>
        /// Loaded once per handler from an embedded resource and parsed again on every XMLSkeleton
        /// read.
        /// </summary>
        string _xmlSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.UserDirectory.UserDirectoryConfig.xml", typeof(UserDirectoryConfigHandler).Assembly);

        /// <summary>
        /// Returns an XML representation of the specified value.
        /// </summary>
        /// <param name="value" type="System.Object">
        ///   <para>
        ///      The value to serialize to XML.</para>
        /// </param>
        /// <returns>
        /// <para>
        ///  The serialized value.</para>
        /// </returns>
        public XmlNode Serialize(object value)
        {
            UserDirectoryConfig urlconfig = (UserDirectoryConfig)value;
            // Each call gets a new document from the skeleton, so values never carry over from an
            // earlier serialize.
            XmlDocument doc = XMLSkeleton;
            urlconfig.GetProperties(doc.DocumentElement);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Creates a configuration section handler.
        /// </summary>
        /// <param name="parent" type="System.Object">
        ///   <para>
        ///      Parent object.</para>
        /// </param>
        /// <param name="configContext" type="System.Object">
        ///   <para>
        ///      Configuration context object.</para>
        /// </param>
        /// <param name="section" type="System.Xml.XmlNode">
        ///   <para>
        ///      Section XML node.</para>
        /// </param>
        /// <returns>
        ///     <para>
        ///       The created section handler object.</para>
        /// </returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Starts from defaults, but SetProperties overwrites every read value, so a section
            // missing an attribute depends on what the utility returns for it.
            UserDirectoryConfig urlconfig = new UserDirectoryConfig();
            XmlElement element = (XmlElement)section;
            urlconfig.SetProperties(element);
            return urlconfig;
        }

        /// <summary>
        /// A skeleton XML file to build the XML configuration file automatically.
        /// </summary>
        public XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_xmlSkeleton);
                return doc;
            }
        }
    }

    #endregion UserDirectoryConfigHandler
}
