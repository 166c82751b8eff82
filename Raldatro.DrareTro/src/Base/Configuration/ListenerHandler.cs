/*
 * Converts between a listener XML configuration element and an XMPPSocketListenerConfig, in both
 * directions. Create reads the attributes of the section element. It parses the endpoint and
 * buffer sizes directly, lower-cases each enum attribute and matches it in a switch that falls
 * back to a default, and ORs the semicolon-separated streamtypes list into a flag set. Serialize
 * starts from the XMLSkeleton element, overwrites its attributes from the config object and
 * rebuilds the streamtypes list from the set flags. Both directions pass a BufferPool child
 * element to the buffer pool config, so nested pool settings travel with the listener.
 */
using System;
using System.Text;
using System.Xml;
using System.Configuration;
using System.Net;

using Microsoft.ApplicationBlocks.ConfigurationManagement;

using Raldatro.DrareTro.Core;
using Raldatro.Net.Security;

namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// Summary description for ListenerHandler.
	/// </summary>
	public class ListenerHandler: IConfigurationSectionHandlerWriter
	{
		/// <summary>
		/// The section must be an XmlElement, or the cast throws. GetAttribute returns an empty
		/// string for a missing attribute. A missing ip, port, minbuffer or maxbuffer therefore
		/// makes the Parse calls throw, while a missing enum attribute drops to its default case.
		/// </summary>
		public object Create(object parent, object configContext, System.Xml.XmlNode section)
		{
			XMPPSocketListenerConfig config = new XMPPSocketListenerConfig();
      XmlElement configNode = (XmlElement)section;

      // ip="127.0.0.1" port="5222" minbuffer="1024" maxbuffer="65536" securitytype="none" certificatefile=""
			config.LocalEndPoint = new IPEndPoint(IPAddress.Parse(configNode.GetAttribute("ip")) , Int32.Parse(configNode.GetAttribute("port")));
      config.MinimumSecondaryBufferSize = Int32.Parse(configNode.GetAttribute("minbuffer"));
      config.MaximumSecondaryBufferSize = Int32.Parse(configNode.GetAttribute("maxbuffer"));
      // Matching ignores case because of ToLower. Any value other than ssl3 or tls1, including an
      // empty or missing attribute, gives None.
      switch (configNode.GetAttribute("securitytype").ToLower())
      {
        case "ssl3": 
          config.SecurityType = SupportedSecureProtocol.Ssl3;
          break;
        case "tls1": 
          config.SecurityType = SupportedSecureProtocol.Tls1;
          break;
        default:
          config.SecurityType = SupportedSecureProtocol.None;
          break;
      }
      // The explicit undefined label shares the default branch, so any unknown or missing value
      // also gives Undefined.
      switch (configNode.GetAttribute("newsocketcategory").ToLower())
      {
        case "server":
          config.NewSocketCategory = SocketCategoryEnum.Server;
          break;
        case "client":
          config.NewSocketCategory = SocketCategoryEnum.Client;
          break;
        case "proxy":
          config.NewSocketCategory = SocketCategoryEnum.Proxy;
          break;
        case "undefined":
        default:
          config.NewSocketCategory = SocketCategoryEnum.Undefined;
          break;
      }
      // An unknown or missing direction gives Unknown, the same as the explicit unknown label.
      switch (configNode.GetAttribute("newsocketdirection").ToLower())
      {
        case "bidirectional":
          config.NewSocketDirection = SocketDirectionEnum.BiDirectional;
          break;
        case "inbound":
          config.NewSocketDirection = SocketDirectionEnum.Inbound;
          break;
        case "outbound":
          config.NewSocketDirection = SocketDirectionEnum.Outbound;
          break;
        case "unknown":
        default:
          config.NewSocketDirection = SocketDirectionEnum.Unknown;
          break;
      }
      // An unknown or missing stream type falls back to RawBytes.
      switch (configNode.GetAttribute("newsocketstreamtype").ToLower())
      {
        case "xmpp":
          config.NewSocketStreamType = SocketStreamTypeEnum.XMPP;
          break;
        case "jabber":
          config.NewSocketStreamType = SocketStreamTypeEnum.Jabber;
          break;
        case "rawbytes":
        default:
          config.NewSocketStreamType = SocketStreamTypeEnum.RawBytes;
          break;
      }
      // collect the supported stream types 
      if (configNode.HasAttribute("streamtypes"))
      {
        // Splitting "xmpp;jabber;" yields "xmpp", "jabber" and an empty piece. The empty piece and
        // any unrecognised name match no case and are skipped. A name repeated in the list ORs the
        // same flag again and changes nothing.
        foreach (string mt in configNode.GetAttribute("streamtypes").ToLower().Split(';'))
        {
          switch (mt)
          {
            case "xmpp":
              config.StreamTypes |= StreamTypesEnum.XMPP;
              break;
            case "jabber":
              config.StreamTypes |= StreamTypesEnum.Jabber;
              break;
            case "rawbytes":
              config.StreamTypes |= StreamTypesEnum.RawBytes;
              break;
            case "httpbinding":
              config.StreamTypes |= StreamTypesEnum.HTTPBinding;
              break;
            case "adobepolicy":
              config.StreamTypes |= StreamTypesEnum.AdobePolicy;
              break;
          }
        }
      }

      // These three attributes are optional: a missing one is stored as an empty string, not null.
      config.AdobePolicyFilename = configNode.GetAttribute("adobepolicyfilename");
      
      config.CertificateFile = configNode.GetAttribute("certificatefile");
      config.CertificatePassword = configNode.GetAttribute("certificatepassword");

			// With create set to false, reading does not add a BufferPool child to the
			// configuration section.
			config.BufferPoolConfig.SetProperties(XMLNodeUtilities.GetCreateElement(configNode, "BufferPool", string.Empty, false));
			return config;
		}

    /// <summary>
    /// Value must be an XMPPSocketListenerConfig, or the cast throws. Serialize fills the root
    /// element of a freshly built skeleton document and returns it.
    /// </summary>
    public System.Xml.XmlNode Serialize(object value)
    {
			XMPPSocketListenerConfig config = (XMPPSocketListenerConfig)value;

      // XMLSkeleton builds a new document on every get, so no element is shared between calls.
      XmlElement node = this.XMLSkeleton.DocumentElement;
      
      node.SetAttribute("ip" , config.LocalEndPoint.Address.ToString());
      node.SetAttribute("port" , config.LocalEndPoint.Port.ToString());
      node.SetAttribute("minbuffer" , config.MinimumSecondaryBufferSize.ToString());
      node.SetAttribute("maxbuffer" , config.MaximumSecondaryBufferSize.ToString());

      switch (config.SecurityType)
      {
        case SupportedSecureProtocol.Ssl3:
          node.SetAttribute("securitytype" , "ssl3");
          break;
        case SupportedSecureProtocol.Tls1:
          node.SetAttribute("securitytype" , "tls1");
          break;
        default:
          node.SetAttribute("securitytype" , "none");
          break;
      }
      node.SetAttribute("certificatefile" , config.CertificateFile);
      node.SetAttribute("certificatepassword" , config.CertificatePassword);

      // Enum names are lower-cased, so SocketDirectionEnum.BiDirectional becomes "bidirectional".
      // That matches the case labels Create accepts, so these values round-trip.
      node.SetAttribute("newsocketcategory" , config.NewSocketCategory.ToString().ToLower());
      node.SetAttribute("newsocketdirection" , config.NewSocketDirection.ToString().ToLower());
      node.SetAttribute("newsocketstreamtype" , config.NewSocketStreamType.ToString().ToLower());

      // serialize the supported stream types 
      if (config.StreamTypes != StreamTypesEnum.None)
      {
        // Flags are appended in a fixed order, each followed by a semicolon. For example,
        // XMPP|HTTPBinding gives "xmpp;httpbinding;", which Create splits back into the same two
        // flags.
        StringBuilder types = new StringBuilder();
        if ((config.StreamTypes & StreamTypesEnum.XMPP) == StreamTypesEnum.XMPP)
        {
          types.Append("xmpp;");
        }
        if ((config.StreamTypes & StreamTypesEnum.Jabber) == StreamTypesEnum.Jabber)
        {
          types.Append("jabber;");
        }
        if ((config.StreamTypes & StreamTypesEnum.RawBytes) == StreamTypesEnum.RawBytes)
        {
          types.Append("rawbytes;");
        }
        if ((config.StreamTypes & StreamTypesEnum.HTTPBinding) == StreamTypesEnum.HTTPBinding)
        {
          types.Append("httpbinding;");
        }
        if ((config.StreamTypes & StreamTypesEnum.AdobePolicy) == StreamTypesEnum.AdobePolicy)
        {
          types.Append("adobepolicy;");
        }
        string finalTypes = types.ToString();

        // A nonzero value made only of bits outside the five named flags produces an empty string,
        // and then no streamtypes attribute is written.
        if (!string.IsNullOrEmpty(finalTypes))
        {
          node.SetAttribute("streamtypes", finalTypes);
        }
      }

      node.SetAttribute("adobepolicyfilename" , config.AdobePolicyFilename);

			// Create is true here so the BufferPool child exists under the output element before
			// the pool config writes into it.
			config.BufferPoolConfig.GetProperties(XMLNodeUtilities.GetCreateElement(node, "BufferPool", string.Empty, true));
      return node;
    }

    /// <summary>
    /// Returns a new document each time. Its listener root has blank ip, port, buffer, security and
    /// certificate attributes that Serialize always overwrites, plus client, bidirectional and xmpp
    /// as the socket defaults.
    /// </summary>
    public XmlDocument XMLSkeleton
    {
      get
      {
        XmlDocument xml = new XmlDocument();
        XmlElement node = xml.CreateElement("listener");
        node.SetAttribute("ip" , string.Empty);
        node.SetAttribute("port" , string.Empty);
        node.SetAttribute("minbuffer" , string.Empty);
        node.SetAttribute("maxbuffer" , string.Empty);
        node.SetAttribute("securitytype" , string.Empty);
        node.SetAttribute("certificatefile" , string.Empty);
        node.SetAttribute("certificatepassword" , string.Empty);
        node.SetAttribute("newsocketcategory" , "client");
        node.SetAttribute("newsocketdirection", "bidirectional");
        node.SetAttribute("newsocketstreamtype" , "xmpp");
        
        xml.AppendChild(node);
        return xml;
      }
    }
	}
}
