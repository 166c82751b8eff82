using System;
using System.Xml;
using System.Collections;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	/// <summary>
	/// Provides configuration settings for the server's XMPPGateway
	/// </summary>
	[Traceable(TraceLevel.High)]
	public class XMPPGatewayConfig : GatewayConfig
	{
		/// <summary>
		/// These defaults apply only until SetProperties or the handler's Create overwrites them
		/// from XML.
		/// </summary>
		private bool _enabled = true;
		private bool _rosterSupportEnabled = true;
		private bool _basicMessageSupportEnabled = true;
		private bool _IQVersionSupportEnabled = true;
		private bool _IQTimeSupportEnabled = true;
		private bool _privateStorageEnabled = true;
		private bool _storeOfflineMessages = true;
		private string _broadcastResource = "all resources";
		private C2SSASLConfig _saslConfig = new C2SSASLConfig();

		/// <summary>
		/// constructor
		/// </summary>
		public XMPPGatewayConfig() : base(String.Empty, "Raldatro.DrareTro.Server.ServerCore.dll", typeof(Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.XMPPGateway).FullName, typeof(XMPPGatewayConfig).FullName)
		{
		}

		#region Properties

		/// <summary>
		/// Set or get whether the server should store offline messages and send them utilizing the XEP-0160 protocol
		/// </summary>
		public bool StoreOfflineMessages
		{
			get
			{
				return _storeOfflineMessages;
			}
			set
			{
				_storeOfflineMessages = value;
			}
		}

		/// <summary>
		/// Get the client-2-server SASL configuration
		/// </summary>
		public C2SSASLConfig SASLConfig
		{
			get
			{
				return _saslConfig;
			}
		}

		/// <summary>
		/// Check or set the resource to use when sending broadcast messages. The default is "all resources".
		/// Intended to match the value in config.xml.
		/// </summary>
		public string BroadcastResource
		{
			get
			{
				return _broadcastResource;
			}
			set
			{
				// Null is refused because the value is written as an XML attribute; an empty
				// string is still allowed.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				_broadcastResource = value;
			}
		}

		/// <summary>
		/// Get or set whether basic message support is enabled on this server or not.
		/// </summary>
		public bool BasicMessageSupportEnabled
		{
			get
			{
				return _basicMessageSupportEnabled;
			}
			set
			{
				_basicMessageSupportEnabled = value;
			}
		}

		/// <summary>
		/// Get or set whether the TIME XMPP extension is enabled or not.
		/// </summary>
		public bool IQTimeSupportEnabled
		{
			get
			{
				return _IQTimeSupportEnabled;
			}
			set
			{
				_IQTimeSupportEnabled = value;
			}
		}

		/// <summary>
		/// Get or set wheter the VERSION XMPP extension is enabled or not.
		/// </summary>
		public bool IQVersionSupportEnabled
		{
			get
			{
				return _IQVersionSupportEnabled;
			}
			set
			{
				_IQVersionSupportEnabled = value;
			}
		}

		/// <summary>
		/// Get or set whether the ROSTER XMPP extension is enabled or not.
		/// </summary>
		public bool RosterSupportEnabled
		{
			get
			{
				return _rosterSupportEnabled;
			}
			set
			{
				_rosterSupportEnabled = value;
			}
		}

		/// <summary>
		/// Get or set whether the PRIVATE STORAGE XMPP extension is enabled or not.
		/// </summary>
		public bool PrivateStorageEnabled
		{
			get
			{
				return _privateStorageEnabled;
			}
			set
			{
				_privateStorageEnabled = value;
			}
		}
		#endregion

		/// <summary>
		/// Appends the configuration properties of this object to an XMLElement for serialization.
		/// </summary>
		/// <param name="element">The element to append the configuration settings to.</param>
		public override void AppendProperties(XmlElement element)
		{
			element.SetAttribute("basicmessageenabled", BasicMessageSupportEnabled.ToString());
			element.SetAttribute("timeenabled", IQTimeSupportEnabled.ToString());
			element.SetAttribute("versionenabled", IQVersionSupportEnabled.ToString());
			element.SetAttribute("privatestorageenabled", PrivateStorageEnabled.ToString());
			element.SetAttribute("rosterenabled", RosterSupportEnabled.ToString());
			element.SetAttribute("storeofflinemessages", _storeOfflineMessages.ToString());
			element.SetAttribute("broadcastresource", _broadcastResource);
			// The existing sasl child is reused and cleared, so repeated calls replace the
			// negotiator list instead of appending to it.
			XmlElement saslElement = element["sasl"];
			if (saslElement == null)
			{
				saslElement = element.OwnerDocument.CreateElement("sasl");
				element.AppendChild(saslElement);
			}
			saslElement.RemoveAll();
			saslElement.SetAttribute("enabled", _saslConfig.Enabled.ToString());
			// When SASL is disabled only the enabled flag is written and the negotiator list is
			// left out, so it is empty after reloading.
			if (_saslConfig.Enabled)
			{
				foreach (AuthNegotiatorConfig nc in _saslConfig.Negotiators.Values)
				{
					XmlElement proxyElement = element.OwnerDocument.CreateElement("negotiator");
					// Stored as an assembly-qualified name so Type.GetType can resolve it on load
					// from any assembly.
					proxyElement.SetAttribute("type", nc.Type.AssemblyQualifiedName);
					proxyElement.SetAttribute("name", nc.Name);
					saslElement.AppendChild(proxyElement);
				}
			}
		}

		/// <summary>
		/// Sets configuration properties of this object from the passed XML string.
		/// </summary>
		/// <param name="xml">The XML string containing the configuration properties.</param>
		public override void SetProperties(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			BasicMessageSupportEnabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "basicmessageenabled");
			IQTimeSupportEnabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "timeenabled");
			IQVersionSupportEnabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "versionenabled");
			PrivateStorageEnabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "privatestorageenabled");
			RosterSupportEnabled = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "rosterenabled");
			StoreOfflineMessages = XMLNodeUtilities.GetBooleanAttribute(doc.DocumentElement, "storeofflinemessages");
			// A missing attribute yields an empty string, not null, so the setter's null check
			// never fires here.
			BroadcastResource = doc.DocumentElement.GetAttribute("broadcastresource");

			// Negotiators are cleared before reading, so loading replaces them rather than
			// merging.
			if (_saslConfig.Negotiators.Count > 0)
			{
				_saslConfig.Negotiators.Clear();
			}

			XmlElement saslElement = doc.DocumentElement["sasl"];
			// Without a sasl element SASL is turned off, even though a new config defaults to
			// enabled.
			if (saslElement == null)
			{
				// XML does not contain elements specifying SASL configuration, so disable
				_saslConfig.Enabled = false;
				return;
			}

			_saslConfig.Enabled = XMLNodeUtilities.GetBooleanAttribute(saslElement, "enabled");
			// GetElementsByTagName searches all descendants, so nested negotiator elements are
			// read as well.
			XmlNodeList nodeList = saslElement.GetElementsByTagName("negotiator");
			if (nodeList.Count > 0)
			{
				foreach (XmlNode n in nodeList)
				{
					if (n is XmlElement)
					{
						XmlElement proxyElement = (XmlElement)n;
						string name = proxyElement.GetAttribute("name");
						Type type = Type.GetType(proxyElement.GetAttribute("type"));
						// Entries whose type cannot be resolved are skipped silently; a duplicate
						// name makes Hashtable.Add throw.
						if (type != null)
						{
							AuthNegotiatorConfig negotiator = new AuthNegotiatorConfig(name, type);
							_saslConfig.Negotiators.Add(name, negotiator);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Provides methods for serializing and deserializing the XMPPGatewayConfig to xml for server persistance.
	/// </summary>
	public class XMPPGatewayConfigHandler : IConfigurationSectionHandlerWriter
	{
		/// <summary>
		/// Loaded once per process; XMLSkeleton parses a fresh document on each access, so callers
		/// never share a mutable document.
		/// </summary>
		private static string _XMLSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.XMPPGatewayConfig.xml", typeof(XMPPGatewayConfig).Assembly);

		/// <summary>
		/// Serializes an XMPPGatewayConfig object to xml.
		/// </summary>
		/// <param name="value">The XMPPGatewayConfig object to serialize.</param>
		/// <returns>XmlNode representing the serialized value.</returns>
		public System.Xml.XmlNode Serialize(object value)
		{
			XMPPGatewayConfig config = (XMPPGatewayConfig)value;
			// Each call starts from a new skeleton copy, so the returned node belongs to its own
			// document.
			XmlDocument doc = XMLSkeleton;
			XmlElement root = doc.DocumentElement;
			root.SetAttribute("basicmessageenabled", config.BasicMessageSupportEnabled.ToString());
			root.SetAttribute("timeenabled", config.IQTimeSupportEnabled.ToString());
			root.SetAttribute("versionenabled", config.IQVersionSupportEnabled.ToString());
			root.SetAttribute("privatestorageenabled", config.PrivateStorageEnabled.ToString());
			root.SetAttribute("rosterenabled", config.RosterSupportEnabled.ToString());
			root.SetAttribute("storeofflinemessages", config.StoreOfflineMessages.ToString());
			root.SetAttribute("broadcastresource", config.BroadcastResource);
			XmlElement saslElement = root["sasl"];
			if (saslElement == null)
			{
				saslElement = root.OwnerDocument.CreateElement("sasl");
				root.AppendChild(saslElement);
			}
			saslElement.RemoveAll();
			saslElement.SetAttribute("enabled", config.SASLConfig.Enabled.ToString());
			if (config.SASLConfig.Enabled)
			{
				foreach (AuthNegotiatorConfig nc in config.SASLConfig.Negotiators.Values)
				{
					XmlElement proxyElement = root.OwnerDocument.CreateElement("negotiator");
					proxyElement.SetAttribute("type", nc.Type.AssemblyQualifiedName);
					proxyElement.SetAttribute("name", nc.Name);
					saslElement.AppendChild(proxyElement);
				}
			}
			return root;
		}

		/// <summary>
		/// Create method without the writer code.  Creates object and deserializes into it.
		/// </summary>
		/// <param name="parent">The parent object of this configuration section handler.</param>
		/// <param name="configContext">Unused, always null.</param>
		/// <param name="section">The XmlNode containing the configuration options.</param>
		/// <returns>A populated XMPPGatewayConfig object.</returns>
		public object Create(object parent, object configContext, XmlNode section)
		{
			XMPPGatewayConfig config = new XMPPGatewayConfig();
			XmlElement el = (XmlElement)section;
			// bool.Parse throws on a missing or empty attribute, so these five must be present,
			// while storeofflinemessages goes through GetBooleanAttribute.
			config.BasicMessageSupportEnabled = bool.Parse(el.GetAttribute("basicmessageenabled"));
			config.IQTimeSupportEnabled = bool.Parse(el.GetAttribute("timeenabled"));
			config.IQVersionSupportEnabled = bool.Parse(el.GetAttribute("versionenabled"));
			config.PrivateStorageEnabled = bool.Parse(el.GetAttribute("privatestorageenabled"));
			config.RosterSupportEnabled = bool.Parse(el.GetAttribute("rosterenabled"));
			config.StoreOfflineMessages = XMLNodeUtilities.GetBooleanAttribute(el, "storeofflinemessages");
			config.BroadcastResource = el.GetAttribute("broadcastresource");

			// A freshly built config has no negotiators, so this clear never has anything to
			// remove.
			if (config.SASLConfig.Negotiators.Count > 0)
			{
				config.SASLConfig.Negotiators.Clear();
			}

			XmlElement saslElement = el["sasl"];
			if (saslElement == null)
			{
				// XML does not contain elements specifying SASL configuration, so disable
				config.SASLConfig.Enabled = false;
				return config;
			}

			config.SASLConfig.Enabled = XMLNodeUtilities.GetBooleanAttribute(saslElement, "enabled");
			XmlNodeList nodeList = saslElement.GetElementsByTagName("negotiator");
			if (nodeList.Count > 0)
			{
				foreach (XmlNode n in nodeList)
				{
					if (n is XmlElement)
					{
						XmlElement proxyElement = (XmlElement)n;
						string name = proxyElement.GetAttribute("name");
						Type type = Type.GetType(proxyElement.GetAttribute("type"));
						if (type != null)
						{
							AuthNegotiatorConfig negotiator = new AuthNegotiatorConfig(name, type);
							config.SASLConfig.Negotiators.Add(name, negotiator);
						}
					}
				}
			}
			return config;
		}

		/// <summary>
		/// XML Skeleton of the options section.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(_XMLSkeleton);
				return doc;
			}
		}
	}

	/// <summary>
	/// Negotiators maps negotiator name to AuthNegotiatorConfig; the loaders key by the name
	/// attribute.
	/// </summary>
	public class C2SSASLConfig
	{
		private bool _enabled = true;
		private Hashtable _negotiators = new Hashtable();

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

	}

	/// <summary>
	/// Name is the negotiator's key in C2SSASLConfig.Negotiators; Type is resolved from its
	/// assembly-qualified name on load.
	/// </summary>
	public class AuthNegotiatorConfig
	{
		public string Name;
		public Type Type;

		public AuthNegotiatorConfig(string nameIn, Type typeIn)
		{
			Name = nameIn;
			Type = typeIn;
		}
	}
}
