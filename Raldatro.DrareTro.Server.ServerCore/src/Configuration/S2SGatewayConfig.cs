/*
 * Holds the settings for the server-to-server gateway and converts them to and from XML.
 * S2SGatewayConfig sets its DNS, port, retry, timeout, dialback, SASL and certificate defaults in
 * field initialisers. AppendProperties writes these settings as attributes and child elements, and
 * SetProperties reads them back from an XML string. DialbackConfig and S2SSASLConfig are nested
 * holders, and each config instance owns one of each. S2SGatewayConfigHandler does the same
 * mapping for a configuration section: Create builds a config from a section node, and Serialize
 * writes one into a fresh copy of an XML skeleton. All four methods must use the same attribute
 * names, because a value written under one name is not read back under another.
 */
using System;
using System.Collections;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using System.Xml;
using Raldatro.Trace;
namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	[Traceable(TraceLevel.Off)]
	public class S2SGatewayConfig : GatewayConfig
	{

		/// <summary>
		/// Passes the short name "s2s", the assembly file name, and the full type names of the
		/// gateway and of this config class to the base class.
		/// </summary>
		public S2SGatewayConfig() : base("s2s", "Raldatro.DrareTro.Server.ServerCore.dll", typeof(S2SGateway).FullName, typeof(S2SGatewayConfig).FullName)
		{}

		/// <summary>
		/// These defaults stay in effect whenever a loader finds no usable attribute. The DNS
		/// timeouts are plain integers, and only the connect timeout carries its unit in its name.
		/// </summary>
		private bool _enabled = true;
		private int _dnsSRVTimeout = 2000;
		private int _dnsTimeout = 10000;
		private int _dnsRetries = 10;
		private string _dnsServer = "default";
		/// <summary>
		/// 5269 is the standard XMPP server-to-server port.
		/// </summary>
		private int _outgoingPort = 5269;
		private int _connectionRetries = 5;
		private bool _enableWin32Dns = true;
		/// <summary>
		/// The nested holders are created per instance and exposed only through read-only
		/// properties, so callers change them in place. SetProperties replaces these objects rather
		/// than updating them.
		/// </summary>
		private DialbackConfig _dialbackConfig = new DialbackConfig();
		private S2SSASLConfig _saslConfig = new S2SSASLConfig();
		private CertificateVerificationOptions _verificationOptions = new CertificateVerificationOptions();
		private int _connectTimeoutSeconds = 90; 

		public CertificateVerificationOptions CertificateVerification 
		{
			get
			{
				return _verificationOptions;
			}
		}

		public int ConnectTimeoutSeconds 
		{
			get
			{
				return _connectTimeoutSeconds;
			}
			set
			{
				if(_connectTimeoutSeconds < 1) 
					throw new ArgumentException("Connection Timeout cannot be less than 1");
				_connectTimeoutSeconds = value;
			}
		}

		public bool EnableWin32Dns 		
		{
			get
			{
				return _enableWin32Dns;
			}
			set
			{
				_enableWin32Dns = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		public int DnsTimeout
		{
			get
			{
				return _dnsTimeout;
			}
			set
			{				
				_dnsTimeout = value;
			}
		}

		public int DnsSRVTimeout
		{
			get
			{
				return _dnsSRVTimeout;
			}
			set
			{
				_dnsSRVTimeout = value;
			}
		}
	
		public int DnsRetries
		{
			get
			{
				return _dnsRetries;
			}
			set
			{
				_dnsRetries = value;
			}
		}	

		public string DnsServer
		{
			get
			{
				return _dnsServer;
			}
			set
			{
				_dnsServer = value;
			}
		}

		public int OutgoingPort
		{
			get
			{
				return _outgoingPort;
			}
			set
			{
				_outgoingPort = value;
			}
		}

		public int ConnectRetries
		{
			get
			{
				return _connectionRetries;
			}
			set
			{
				_connectionRetries = value;
			}
		}

		/// <summary>
		/// Returns the live object, so Create and Serialize work on the very instance this config
		/// holds.
		/// </summary>
		public DialbackConfig Dialback
		{
			get
			{
				return _dialbackConfig;
			}
		}

		public S2SSASLConfig SASL
		{
			get
			{
				return _saslConfig;
			}
		}

		#region implemented abstract methods

		/// <summary>
		/// Lets the base class write first, then sets each scalar as an attribute using bool and
		/// int ToString. That text parses back with bool.Parse and Int32.Parse.
		/// </summary>
		public override void AppendProperties(XmlElement element)
		{
			base.AppendProperties (element);
			element.SetAttribute("enabled", this.Enabled.ToString());
			element.SetAttribute("dnstimeout", _dnsTimeout.ToString());
			element.SetAttribute("dnssrvtimeout", _dnsSRVTimeout.ToString());
			element.SetAttribute("dnsretries", _dnsRetries.ToString());
			element.SetAttribute("dnsserver", _dnsServer);
			element.SetAttribute("outgoingport", _outgoingPort.ToString());
			element.SetAttribute("connectretries", _connectionRetries.ToString());
			element.SetAttribute("win32dns", _enableWin32Dns.ToString());
			element.SetAttribute("connecttimeoutseconds", _connectTimeoutSeconds.ToString());
			// Reuses an existing dialback child if one is present and overwrites only its two
			// attributes, so any other content on it is kept.
			XmlElement dialbackNode = element["dialback"];
			if(dialbackNode == null)
			{
				dialbackNode = element.OwnerDocument.CreateElement("dialback");
				element.AppendChild(dialbackNode);
			}
			dialbackNode.SetAttribute("enabled", _dialbackConfig.Enabled.ToString());
			dialbackNode.SetAttribute("secret", _dialbackConfig.Secret);
			XmlElement saslNode = element["sasl"];
			if(saslNode == null)
			{
				saslNode = element.OwnerDocument.CreateElement("sasl");
				element.AppendChild(saslNode);
			}
			// RemoveAll clears the old attributes and negotiator children, so a negotiator removed
			// from the config does not linger. For that reason the enabled attribute has to be set
			// after this call.
			saslNode.RemoveAll();
			saslNode.SetAttribute("enabled", _saslConfig.Enabled.ToString());
			// Negotiators are written only when SASL is enabled. Each one becomes a negotiator
			// element that stores the type's assembly-qualified name so Type.GetType can resolve
			// it on reload. For example, two table entries give two children, in the table's
			// unspecified enumeration order.
			if(_saslConfig.Enabled)
			{
				foreach(AuthNegotiatorConfig negotiatorConfig in _saslConfig.Negotiators.Values)
				{
					XmlElement negotiatorNode = element.OwnerDocument.CreateElement("negotiator");
					negotiatorNode.SetAttribute("type",negotiatorConfig.Type.AssemblyQualifiedName);
					negotiatorNode.SetAttribute("name",negotiatorConfig.Name);
					saslNode.AppendChild(negotiatorNode);
				}
			}

			_verificationOptions.GetProperties(element);

		}

		/// <summary>
		/// Parses the XML and overrides a scalar field only when its attribute is non-empty, so a
		/// missing attribute keeps the current value. A malformed value makes bool.Parse or
		/// Int32.Parse throw FormatException, and fields assigned before that point stay changed.
		/// </summary>
		public override void SetProperties(string xml)
		{
			base.SetProperties (xml);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			if(doc.DocumentElement.GetAttribute("enabled").Length > 0)
				this._enabled = bool.Parse(doc.DocumentElement.GetAttribute("enabled"));
			if(doc.DocumentElement.GetAttribute("dnstimeout").Length > 0)
				this._dnsTimeout = Int32.Parse(doc.DocumentElement.GetAttribute("dnstimeout"));
			if(doc.DocumentElement.GetAttribute("dnssrvtimeout").Length > 0)
				this._dnsSRVTimeout = Int32.Parse(doc.DocumentElement.GetAttribute("dnssrvtimeout"));
			if(doc.DocumentElement.GetAttribute("dnsretries").Length > 0)
				this._dnsRetries = Int32.Parse(doc.DocumentElement.GetAttribute("dnsretries"));
			if(doc.DocumentElement.GetAttribute("dnsserver").Length > 0)
				this._dnsServer = doc.DocumentElement.GetAttribute("dnsserver");
			if(doc.DocumentElement.GetAttribute("outgoingport").Length > 0)
				this._outgoingPort = Int32.Parse(doc.DocumentElement.GetAttribute("outgoingport"));
			if(doc.DocumentElement.GetAttribute("connectretries").Length > 0)
				this._connectionRetries = Int32.Parse(doc.DocumentElement.GetAttribute("connectretries"));
			// Unlike the attributes above, these two fields take whatever the helper returns, with
			// no check for an empty attribute first.
			_enableWin32Dns = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "win32dns");
			_connectTimeoutSeconds = XMLNodeUtilities.GetIntegerAttribute(doc.DocumentElement, "connecttimeoutseconds");
			// Fresh holders replace the old ones, so negotiators from an earlier load are dropped.
			// Code that kept the object returned earlier by Dialback or SASL still sees the old
			// instance.
			_dialbackConfig = new DialbackConfig();
			if(doc.DocumentElement["dialback"] != null)
			{
				if(doc.DocumentElement["dialback"].GetAttribute("secret").Length > 0)
					_dialbackConfig.Secret = doc.DocumentElement["dialback"].GetAttribute("secret");
				// When a dialback element exists but has no enabled attribute, dialback is turned
				// off. When there is no dialback element at all, the new holder's defaults stay in
				// place, including enabled.
				if(doc.DocumentElement["dialback"].GetAttribute("enabled").Length > 0)
					_dialbackConfig.Enabled = bool.Parse(doc.DocumentElement["dialback"].GetAttribute("enabled"));
				else
					_dialbackConfig.Enabled = false;
			}
			_saslConfig = new S2SSASLConfig();
			if(doc.DocumentElement["sasl"] != null)
			{
				_saslConfig.Enabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement["sasl"], "enabled");
				if(_saslConfig.Enabled)
				{
					// GetElementsByTagName matches negotiator elements at any depth under sasl,
					// not only direct children.
					XmlNodeList saslNodes = doc.DocumentElement["sasl"].GetElementsByTagName("negotiator");
					foreach(XmlNode node in saslNodes)
					{
						if(node is XmlElement)
						{
							XmlElement element = (XmlElement)node;
							string name = element.GetAttribute("name");
							// Type.GetType returns null when the named type cannot be found, and
							// such entries are skipped without notice. Hashtable.Add throws
							// ArgumentException if two negotiators share a name.
							Type type = Type.GetType(element.GetAttribute("type"));
							if(type != null)
							{
								AuthNegotiatorConfig negotiator = new AuthNegotiatorConfig(name, type);
								_saslConfig.Negotiators.Add(name, negotiator);
							}
						}
					}				
				}
			}

			_verificationOptions.SetProperties(doc.DocumentElement);
				
		}
		#endregion
	}

	/// <summary>
	/// Holds the dialback on/off switch and the shared secret. The defaults are enabled plus a
	/// built-in secret, and loaders replace the secret only when the secret attribute is non-empty.
	/// </summary>
	public class DialbackConfig
	{

		public bool Enabled 
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		public string Secret
		{
			get
			{
				return _secret;
			}
			set
			{
				_secret = value;
			}
		}

		private string _secret = "DrareTroServer";
		private bool _enabled = true;
	}

	/// <summary>
	/// Holds the SASL switch and the negotiator settings, keyed by name with AuthNegotiatorConfig
	/// values. It starts enabled with an empty table.
	/// </summary>
	public class S2SSASLConfig
	{
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		public Hashtable Negotiators
		{
			get
			{
				return _negotiators;
			}
		}

		private bool _enabled = true;
		private Hashtable _negotiators = new Hashtable();
	}

	/// <summary>
	/// Mirrors AppendProperties and SetProperties for the configuration section, but reads and
	/// writes through the config's public properties instead of its fields.
	/// </summary>
	public class S2SGatewayConfigHandler : IConfigurationSectionHandlerWriter
	{							

		public S2SGatewayConfigHandler() {}

		#region IConfigurationSectionHandlerWriter Members

		/// <summary>
		/// Casting value means anything other than an S2SGatewayConfig throws InvalidCastException.
		/// The method writes onto the root of a newly parsed skeleton and returns that root
		/// element.
		/// </summary>
		public XmlNode Serialize(object value)
		{
			S2SGatewayConfig config = (S2SGatewayConfig)value;
			XmlDocument xdoc = this.XMLSkeleton;
			XmlElement element = xdoc.DocumentElement;
			element.SetAttribute("enabled", config.Enabled.ToString());
			element.SetAttribute("dnstimeout", config.DnsTimeout.ToString());
			element.SetAttribute("dnssrvtimeout", config.DnsSRVTimeout.ToString());
			element.SetAttribute("dnsretries", config.DnsRetries.ToString());
			element.SetAttribute("dnsserver", config.DnsServer);
			element.SetAttribute("outgoingport", config.OutgoingPort.ToString());
			element.SetAttribute("connectretries", config.ConnectRetries.ToString());
			element.SetAttribute("win32dns", config.EnableWin32Dns.ToString());
			element.SetAttribute("connecttimeoutseconds", config.ConnectTimeoutSeconds.ToString());
			XmlElement dialbackNode = element["dialback"];
			if(dialbackNode == null)
			{
				dialbackNode = element.OwnerDocument.CreateElement("dialback");
				element.AppendChild(dialbackNode);
			}
			dialbackNode.SetAttribute("enabled", config.Dialback.Enabled.ToString());
			dialbackNode.SetAttribute("secret", config.Dialback.Secret);
			XmlElement saslNode = element["sasl"];
			if(saslNode == null)
			{
				saslNode = element.OwnerDocument.CreateElement("sasl");
				element.AppendChild(saslNode);
			}
			// Clears whatever the skeleton holds under sasl before the negotiators are rewritten.
			saslNode.RemoveAll();
			saslNode.SetAttribute("enabled", config.SASL.Enabled.ToString());
			if(config.SASL.Enabled)
			{
				foreach(AuthNegotiatorConfig negotiatorConfig in config.SASL.Negotiators.Values)
				{
					XmlElement negotiatorNode = element.OwnerDocument.CreateElement("negotiator");
					negotiatorNode.SetAttribute("type",negotiatorConfig.Type.AssemblyQualifiedName);
					negotiatorNode.SetAttribute("name",negotiatorConfig.Name);
					saslNode.AppendChild(negotiatorNode);
				}
			}

			config.CertificateVerification.GetProperties(element);
			
			return element;
		}

		/// <summary>
		/// Starts from a config with default values and applies each attribute only when it is
		/// non-empty. The section must be an XmlElement, or the cast throws.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section)
		{
			S2SGatewayConfig config = new S2SGatewayConfig();
			XmlElement element = (XmlElement)section;
			if(element.GetAttribute("enabled").Length > 0)
				config.Enabled = bool.Parse(element.GetAttribute("enabled"));
			if(element.GetAttribute("dnstimeout").Length > 0)
				config.DnsTimeout = Int32.Parse(element.GetAttribute("dnstimeout"));
			if(element.GetAttribute("dnssrvtimeout").Length > 0)
				config.DnsSRVTimeout = Int32.Parse(element.GetAttribute("dnssrvtimeout"));
			if(element.GetAttribute("dnsretries").Length > 0)
				config.DnsRetries = Int32.Parse(element.GetAttribute("dnsretries"));
			if(element.GetAttribute("dnsserver").Length > 0)
				config.DnsServer = element.GetAttribute("dnsserver");
			if(element.GetAttribute("outgoingport").Length > 0)
				config.OutgoingPort = Int32.Parse(element.GetAttribute("outgoingport"));
			if(element.GetAttribute("connectretries").Length > 0)
				config.ConnectRetries = Int32.Parse(element.GetAttribute("connectretries"));
			config.EnableWin32Dns = XMLNodeUtilities.GetBooleanAttribute(element, "win32dns");
			if(element.GetAttribute("connecttimeoutseconds").Length > 0)
				config.ConnectTimeoutSeconds = Int32.Parse(element.GetAttribute("connecttimeoutseconds"));
			// Here a missing enabled attribute is left to the helper, and the secret keeps its
			// default when its attribute is empty.
			if(element["dialback"] != null)
			{
				config.Dialback.Enabled = XMLNodeUtilities.GetBooleanAttribute(element["dialback"], "enabled");
				if(element["dialback"].GetAttribute("secret").Length > 0)
					config.Dialback.Secret = element["dialback"].GetAttribute("secret");
			}
			if(element["sasl"] != null)
			{
				config.SASL.Enabled = XMLNodeUtilities.GetBooleanAttribute(element["sasl"], "enabled");
				if(config.SASL.Enabled)
				{
					// Negotiators are collected the same way as in SetProperties, by name and
					// resolvable type.
					XmlNodeList saslNodes = element["sasl"].GetElementsByTagName("negotiator");
					if(saslNodes.Count > 0)
					{
						foreach(XmlNode node in saslNodes)
						{
							if(node is XmlElement)
							{
								XmlElement saslElement = (XmlElement)node;
								string name = saslElement.GetAttribute("name");
								Type type = Type.GetType(saslElement.GetAttribute("type"));
								if(type != null)
								{
									AuthNegotiatorConfig negotiator = new AuthNegotiatorConfig(name, type);
									config.SASL.Negotiators.Add(name, negotiator);
								}
							}
						}				
					}
				}
			}

			config.CertificateVerification.SetProperties(element);
			
			return config;
		}

		/// <summary>
		/// Parses a new document from the cached text on every get, so each Serialize call works on
		/// its own copy and earlier results are left unchanged.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this._XMLSkeleton);
				return doc;
			}
		}
   
		/// <summary>
		/// The text is fetched once per handler instance by Tools.GetXMLSkeleton, using the given
		/// name and the assembly that defines S2SGatewayConfig.
		/// </summary>
		private string _XMLSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.S2SGatewayConfig.xml", typeof(S2SGatewayConfig).Assembly);
		#endregion
	}
}
