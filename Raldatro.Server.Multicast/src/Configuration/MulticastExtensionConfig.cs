using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.Server.Multicast.Configuration
{
    public class MulticastExtensionConfig : DatabaseEnabledGatewayConfig
    {
        public const string DEFAULT_PREFIX = "multicast";
        public const string DEFAULT_ServiceName = "DrareTro Server Multicast Extension";
        public const string DEFAULT_requiredDatabaseVersion = "24.0.0.0";

        private bool _archiveMessages;
        private bool _archivePresence;

        /// <summary>
        /// Defaults to true, so a new config allows offline storage until SetProperties overwrites
        /// it.
        /// </summary>
        private bool _storeOfflineMessage = true;

        /// <summary>
        /// Initializes a default MulticastExtensionConfig
        /// </summary>
        public MulticastExtensionConfig()
            : base(DEFAULT_PREFIX, "Raldatro.Server.Multicast.dll", typeof(MulticastExtension).FullName, typeof(MulticastExtensionConfig).FullName, DEFAULT_ServiceName, DEFAULT_requiredDatabaseVersion)
        {
        }

        /// <summary>
        /// <para>A boolean with which to indicate how offline messages will be handled when a packet is routed</para>
        /// </summary>
        public bool StoreOfflineMessages
        {
            get
            {
                return _storeOfflineMessage;
            }
            set
            {
                _storeOfflineMessage = value;
            }
        }

        /// <summary>
        /// <para>A boolean with which to indicate whether delivered/sent messages will be archived</para>
        /// </summary>
        public bool ArchiveMessages
        {
            get
            {
                return _archiveMessages;
            }
            set
            {
                _archiveMessages = value;
            }
        }

        /// <summary>
        /// <para>A boolean with which to indicate whether delivered/sent presence will be archived</para>
        /// </summary>
        public bool ArchivePresence
        {
            get
            {
                return _archivePresence;
            }
            set
            {
                _archivePresence = value;
            }
        }

        /// <summary>
        /// Appends the multicast extension config data to an xml node
        /// </summary>
        public override void AppendProperties(XmlElement element)
        {
            // Booleans are written as "True" or "False" by bool.ToString; SetProperties must be
            // able to read that form back.
            element.SetAttribute("storeofflinemessages", StoreOfflineMessages.ToString());
            element.SetAttribute("archivemessages", ArchiveMessages.ToString());
            element.SetAttribute("archivepresence", ArchivePresence.ToString());
        }

        /// <summary>
        /// Sets the multicast extension configuration data from an xml string
        /// </summary>
        /// <param name="xml">The xml configuration data in a string</param>
        public override void SetProperties(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities named in the
            // configuration text.
            doc.XmlResolver = null;
            doc.LoadXml(xml);


            // Each attribute is read from the root element; what a missing attribute yields
            // depends on GetBooleanAttribute, which may then replace the default of true.
            StoreOfflineMessages = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "storeofflinemessages");
            ArchiveMessages = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "archivemessages");
            ArchivePresence = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "archivepresence");
        }
    }
}
