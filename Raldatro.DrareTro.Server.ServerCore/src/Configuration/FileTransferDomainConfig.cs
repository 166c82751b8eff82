/*
 * Holds per-domain file transfer settings: whether transfer is enabled, whether the proxy is
 * enabled, and a collection of stream hosts. The base configuration class calls the two override
 * hooks to serialize them. OnGetProperties writes the two flags as attributes and hands the hosts
 * to a child element in the bytestreams namespace. OnSetProperties reads the same attribute names
 * and the same child element back.
 */
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class FileTransferDomainConfig : ComponentDomainConfigBase
	{
		public const string ELEMENT_NAME = "FileTransfer";
		
		private StreamHostCollection _streamHosts = new StreamHostCollection();

        /// <summary>
        /// Both flags start true, but loading from XML overwrites them from the attributes.
        /// </summary>
        private bool _enabled = true;
        private bool _proxyEnabled = true;

        public FileTransferDomainConfig() : base("FileTransfer", "Raldatro.DrareTro.Server.ServerCore.dll")
		{
		}

		public StreamHostCollection StreamHosts
		{
			get {return _streamHosts;}
		}

        /// <summary>
        /// Enables or disables the use of file transfer for domain
        /// </summary>
        public bool Enabled
        {
            // Stored as the "enabled" attribute by OnGetProperties.
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Enables or disables the use of the file transfer proxy
        /// </summary>
        public bool ProxyEnabled
        {
            // Stored as the "proxyenabled" attribute; the proxy component's discovery replies are
            // gated on this flag.
            get { return _proxyEnabled; }
            set { _proxyEnabled = value; }
        }

        protected override void OnGetProperties(XmlElement ele)
		{
            ele.SetAttribute("enabled", _enabled.ToString());
            ele.SetAttribute("proxyenabled", _proxyEnabled.ToString());

			// The element name and namespace must be identical here and in OnSetProperties, or the
			// hosts written here are not found on read; only the final argument differs, true here
			// and false when reading.
			XmlElement streamHostsEle = XMLNodeUtilities.GetCreateElement(ele, "ProxyStreamHosts", "http://jabber.org/protocol/bytestreams", true);
			this._streamHosts.GetProperties(streamHostsEle);
		}

		protected override void OnSetProperties(XmlElement ele)
		{
            _enabled = XMLNodeUtilities.GetBooleanAttribute(ele, "enabled");
            _proxyEnabled = XMLNodeUtilities.GetBooleanAttribute(ele, "proxyenabled");

            XmlElement streamHostsEle = XMLNodeUtilities.GetCreateElement(ele, "ProxyStreamHosts", "http://jabber.org/protocol/bytestreams", false);
			// The host collection repopulates itself from the child element.
			this._streamHosts.SetProperties(streamHostsEle);
		}
	}
}
