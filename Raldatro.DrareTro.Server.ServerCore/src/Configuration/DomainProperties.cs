/*
 * Holds the settings for one server domain and moves them to and from an XML configuration
 * element. SetProperties reads the element: attributes first, then s2s filters, policy-to-role
 * mappings, the user manager, packet logging, disco items and agents. Any remaining child element
 * that ComponentDomainConfigBase accepts becomes a component config. GetProperties writes the same
 * layout back into an element it first empties. Several collections and the packet logging object
 * are held by reference and refilled in place, but SetProperties replaces the s2s filter
 * collection and the user manager config with new objects.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Security;
using System.Xml;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Agents;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Search;
using Raldatro.DrareTro.Core.IQ.Version;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.Threading;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    /// <summary>
    /// Settings for one domain; set ServerDomainName and a user manager config, through the string
    /// constructor or SetProperties, before reading ServerDomainName, UserManager or calling
    /// GetProperties.
    /// </summary>
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Warning)]
    public class DomainProperties
    {
        /// <summary>
        /// Starting value of _maxAuthRetries before any configuration is read.
        /// </summary>
        public const int DEFAULT_MAX_AUTH_RETRIES = 3;

        #region Private Members

        /// <summary>
        /// Policy name to role list pairs; SetProperties clears and refills this same instance
        /// rather than replacing it.
        /// </summary>
        private PolicyMappingCollection _policyToRoleMapping =
            new PolicyMappingCollection();

        /// <summary>
        /// Stays null under the parameterless constructor until ServerDomainName, ServerDomainJID
        /// or SetProperties assigns it, and ServerDomainName reads it without a null check.
        /// </summary>
        private JabberID _serverDomainName;
        /// <summary>
        /// Created once and reused; SetProperties resets or reloads it in place, so references
        /// handed out by PacketLogging stay current.
        /// </summary>
        private PacketLoggingConfig _packetLogging = new PacketLoggingConfig();
        /// <summary>
        /// Null until a setter, the string constructor or SetProperties supplies one; UserManager
        /// and GetProperties dereference it.
        /// </summary>
        private UserManagerConfig _userManagerConfig = null;
        private int _maxAuthRetries = DEFAULT_MAX_AUTH_RETRIES;
        /// <summary>
        /// Both roster flags start true and fall back to true when their attributes are absent in
        /// SetProperties.
        /// </summary>
        private bool _allowManagedRosters = true;
        private bool _allowUnManagedRosters = true;
        private bool _allowCompression = false;
        /// <summary>
        /// Same text SetProperties uses when the allusersrole attribute is missing or empty.
        /// </summary>
        private string _allUsersRole = "All DrareTro Users";
        private bool _enableAllUsers = false;

        /// <summary>
        /// SetProperties replaces this with a new collection, so a reference obtained earlier from
        /// S2SFilters will not see later reloads.
        /// </summary>
        private FilterCollection _s2sFilters = new FilterCollection();
        /// <summary>
        /// Holds the enum's zero value until SetProperties sets Deny, or the parsed action.
        /// </summary>
        private FilterAction _s2sFilterAction;

        /// <summary>
        /// Disco items written under the disco#items namespace and cleared when the element is
        /// absent.
        /// </summary>
        private Core.IQ.Disco.DiscoveryItems _globalDiscoItems =
            new DiscoveryItems();

        /// <summary>
        /// Agent list written under the jabber:iq:agents namespace and cleared when the element is
        /// absent.
        /// </summary>
        private Agents _globalAgents = new Agents();

        /// <summary>
        /// Component configs found among unrecognised child elements; SetProperties clears it and
        /// rebuilds it from the XML.
        /// </summary>
        private ComponentDomainConfigDictionary _componentDomainConfigs =
            new ComponentDomainConfigDictionary();

        #endregion

        #region Public Properties

        /// <summary>
        /// Live dictionary; additions made through it are written out by GetProperties.
        /// </summary>
        public ComponentDomainConfigDictionary ComponentDomainConfigurations
        {
            get { return _componentDomainConfigs; }
        }

        /// <summary>
        /// This is a collection of [server to server] filters
        /// </summary>
        public FilterCollection S2SFilters
        {
            get { return _s2sFilters; }
        }

        /// <summary>
        /// This indicates how we treat the s2s filter (accept or deny)
        /// </summary>
        public FilterAction S2SFilterAction
        {
            get { return _s2sFilterAction; }
            set { _s2sFilterAction = value; }
        }

        public FileTransferDomainConfig FileTransferConfiguration
        {
            get
            {
                // the file transfer configuration is reloaded whenever 
                // the values are read from the string. so we can't just
                // reference it the way we normally would since a new object
                // would be created. instead we'll make sure we have a configuration
                // assigned for readonly sake and then we'll cast that one into 
                // a file transfer configuration and return it
                if (!_componentDomainConfigs.Contains("FileTransfer"))
                    _componentDomainConfigs.Add(new FileTransferDomainConfig());
                // The cast throws InvalidCastException if an entry of another type is stored under
                // "FileTransfer"; after SetProperties clears the dictionary, the next read adds a
                // fresh default instance.
                return (FileTransferDomainConfig)_componentDomainConfigs["FileTransfer"];
            }
        }

        public DiscoveryItems GlobalDiscoItems
        {
            get { return _globalDiscoItems; }
        }

        public Agents GlobalAgents
        {
            get { return _globalAgents; }
        }

        public int MaxAuthRetries
        {
            get { return _maxAuthRetries; }
            set { _maxAuthRetries = value; }
        }

        public PacketLoggingConfig PacketLogging
        {
            get { return _packetLogging; }
        }

        /// <summary>
        /// The setter wraps the text in a new JabberID, but the getter returns only its Server
        /// part, so what is read back may differ from what was set.
        /// </summary>
        public string ServerDomainName
        {
            // Throws NullReferenceException if no domain has been assigned yet.
            get { return _serverDomainName.Server; }
            set { _serverDomainName = new JabberID(value); }
        }

        /// <summary>
        /// Shares the same field as ServerDomainName, so setting either one changes both.
        /// </summary>
        public JabberID ServerDomainJID
        {
            get { return _serverDomainName; }
            set { _serverDomainName = value; }
        }

        /// <summary>
        /// A null value throws on the next line; the config always takes the current
        /// ServerDomainName as its XMPP domain, so set the domain first.
        /// </summary>
        public UserManagerConfig UserManagerConfig
        {
            get { return _userManagerConfig; }
            set
            {
                _userManagerConfig = value;
                _userManagerConfig.XMPPDomain = ServerDomainName;
            }
        }

        /// <summary>
        /// Reads the instance from the current config; throws NullReferenceException while no
        /// config is assigned.
        /// </summary>
        public UserManager UserManager
        {
            get { return _userManagerConfig.UserManagerInstance; }
        }

        /// <summary>
        /// Replacing the collection is allowed, but SetProperties calls Clear on whatever is
        /// assigned here.
        /// </summary>
        public PolicyMappingCollection PolicyToRoleMapping
        {
            get { return _policyToRoleMapping; }
            set
            {
                _policyToRoleMapping = value;
            }
        }

        /// <summary>
        /// Determines whether or not to allow managed roster items
        /// </summary>
        public bool AllowManagedRosters
        {
            get { return _allowManagedRosters; }
            set { _allowManagedRosters = value; }
        }

        /// <summary>
        /// Determines whether or not to allow unmanaged roster items
        /// </summary>
        public bool AllowUnManagedRosters
        {
            get { return _allowUnManagedRosters; }
            set { _allowUnManagedRosters = value; }
        }

        /// <summary>
        /// Determines whether or not to allow compression
        /// </summary>
        public bool AllowCompression
        {
            get { return _allowCompression; }
            set { _allowCompression = value; }
        }

        /// <summary>
        /// Get/Set the role to give all DrareTro users
        /// </summary>
        public string AllUsersRole
        {
            get { return _allUsersRole; }
            set { _allUsersRole = value; }
        }

        /// <summary>
        /// Determines whether or not to supply the AllDrareTroUsers role to all users
        /// </summary>
        public bool EnableAllUsersRole
        {
            get { return _enableAllUsers; }
            set { _enableAllUsers = value; }
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Leaves the domain and user manager config null; SetProperties or the setters must run
        /// before serialising.
        /// </summary>
        public DomainProperties()
        {
        }

        /// <summary>
        /// The host name goes through the ServerDomainName setter, then a default user manager
        /// config is assigned to the field directly, bypassing the UserManagerConfig setter.
        /// </summary>
        public DomainProperties(string ServerHostName)
        {
            ServerDomainName = ServerHostName;
            _userManagerConfig = new DrareTroUserManagerConfig();
            _userManagerConfig.XMPPDomain = ServerHostName;
        }

        #endregion

        /// <summary>
        /// Serialises the domain into ele, which becomes the counterpart of the element
        /// SetProperties reads, attributes first and then child elements.
        /// </summary>
        public void GetProperties(XmlElement ele)
        {
            // XmlElement.RemoveAll drops every attribute and child, so output never mixes with
            // earlier content.
            ele.RemoveAll();

            ele.SetAttribute("name", ServerDomainName);
            ele.SetAttribute("maxauthretries", MaxAuthRetries.ToString());
            ele.SetAttribute("allowmanagedrosters",
                             AllowManagedRosters.ToString());
            ele.SetAttribute("allowunmanagedrosters",
                             AllowUnManagedRosters.ToString());
            ele.SetAttribute("allowcompression",
                             AllowCompression.ToString());
            ele.SetAttribute("allusersrole", AllUsersRole);
            ele.SetAttribute("enableallusersrole",
                             EnableAllUsersRole.ToString());

            // The s2sfilters element is written even when the collection is null, so the action
            // attribute is always present.
            XmlElement elefilt = ele.OwnerDocument.CreateElement("s2sfilters");
            ele.AppendChild(elefilt);
            if (_s2sFilters != null)
                _s2sFilters.WriteXml(elefilt);
            // Enum ToString writes the member name, which SetProperties parses back
            // case-insensitively.
            elefilt.SetAttribute("action", _s2sFilterAction.ToString());

            XmlElement policyMapping;
            XmlElement role;
            // Each mapping becomes <policy name="..."> with one <role name="..."/> child per role,
            // the same shape SetProperties reads.
            foreach (PolicyMapping pm in PolicyToRoleMapping)
            {
                policyMapping = ele.OwnerDocument.CreateElement("policy");
                ele.AppendChild(policyMapping);
                policyMapping.SetAttribute("name", pm.PolicyName);
                foreach (String roleName in pm.Roles)
                {
                    role = ele.OwnerDocument.CreateElement("role");
                    role.SetAttribute("name", roleName);
                    policyMapping.AppendChild(role);
                }
            }

            // Each sub-config writes into its own named child; disco items and agents carry their
            // protocol namespaces, while component configs use the parent's namespace.
            XmlElement childElement = XMLNodeUtilities.GetCreateElement(ele,
                                                                "UserManager",
                                                                string.Empty,
                                                                true);
            _userManagerConfig.GetProperties(childElement);

            childElement = XMLNodeUtilities.GetCreateElement(ele,
                                                     "PacketLogging",
                                                     string.Empty,
                                                     true);
            _packetLogging.GetProperties(childElement);

            childElement = XMLNodeUtilities.GetCreateElement(ele,
                                                     "DiscoItems",
                                                     "http://jabber.org/protocol/disco#items",
                                                     true);
            _globalDiscoItems.GetProperties(childElement);

            childElement = XMLNodeUtilities.GetCreateElement(ele,
                                                     "Agents",
                                                     "jabber:iq:agents",
                                                     true);
            _globalAgents.GetProperties(childElement);

            //build this up from data in the component configurations
            foreach (ComponentDomainConfigBase config in _componentDomainConfigs.Values)
            {
                // The element name comes from each config's Element property, and SetProperties
                // later reads it back by handing that element to ComponentDomainConfigBase.
                childElement = XMLNodeUtilities.GetCreateElement(
                    ele,
                    config.Element,
                    ele.NamespaceURI,
                    true);
                config.GetProperties(childElement);
            }
        }

        /// <summary>
        /// Reloads every setting from ele; sections that are missing are reset to defaults or
        /// cleared instead of keeping their earlier values.
        /// </summary>
        public void SetProperties(XmlElement ele)
        {
            // retrieve the domain. this will be used to replay any exception messages.
            ServerDomainName = ele.GetAttribute("name");

            // A missing name attribute gives an empty string from GetAttribute, so the trace shows
            // an empty domain.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(
                    "Domain Config",
                    GetType(),
                    "Setting properties for domain '{0}'",
                    string.IsNullOrEmpty(ServerDomainName)
                        ? string.Empty
                        : ServerDomainName);

            // No fallback is passed here, unlike the boolean attributes below, so the helper
            // decides what a missing value yields.
            MaxAuthRetries =
                XMLNodeUtilities.GetIntegerAttribute(ele, "maxauthretries");
            AllowManagedRosters =
                XMLNodeUtilities.GetBooleanAttribute(
                    ele,
                    "allowmanagedrosters",
                    true);
            AllowUnManagedRosters =
                XMLNodeUtilities.GetBooleanAttribute(
                    ele,
                    "allowunmanagedrosters",
                    true);
            // A missing attribute falls back to true here, whereas a newly built instance starts
            // with compression false.
            AllowCompression =
                XMLNodeUtilities.GetBooleanAttribute(
                    ele,
                    "allowcompression",
                    true);
            // Missing and empty both map to the default role name, so a blank role cannot be
            // configured.
            var attributeValue = ele.GetAttribute("allusersrole");
            if (String.IsNullOrEmpty(attributeValue))
                attributeValue = "All DrareTro Users";
            AllUsersRole = attributeValue;
            EnableAllUsersRole =
                XMLNodeUtilities.GetBooleanAttribute(
                    ele,
                    "enableallusersrole",
                    true);

            // The action defaults to Deny and keeps it when the element or its action attribute is
            // absent.
            _s2sFilters = new FilterCollection();
            _s2sFilterAction = FilterAction.Deny;
            XmlElement elefilt = ele["s2sfilters"];
            if (elefilt != null)
            {
                _s2sFilters.ReadXml(elefilt);
                attributeValue = elefilt.GetAttribute("action");
                if (!string.IsNullOrEmpty(attributeValue))
                    try
                    {
                        // ignoreCase is true, so "deny" and "DENY" both parse; an unknown value
                        // throws ArgumentException, which is swallowed, leaving Deny.
                        _s2sFilterAction =
                            (FilterAction)
                            Enum.Parse(typeof (FilterAction), attributeValue, true);
                    }
                    catch (ArgumentException)
                    {
                    }
            }

            //
            // policy to role mapping
            //
            PolicyToRoleMapping.Clear();
            // SelectNodes("policy") matches direct children only, while GetElementsByTagName below
            // matches role elements at any depth inside each policy.
            XmlNodeList policyMappingNodes = ele.SelectNodes("policy");
            foreach (XmlNode node in policyMappingNodes)
            {
                XmlElement policyMappingEle = (XmlElement)node;
                String policyMappingName = policyMappingEle.GetAttribute("name");
                PolicyMapping mapping = new PolicyMapping();
                mapping.PolicyName = policyMappingName;

                // A role without a name attribute is added as an empty string.
                XmlNodeList roleNodes = policyMappingEle.
                    GetElementsByTagName("role");
                foreach (XmlNode roleNode in roleNodes)
                {
                    String rolename = ((XmlElement)roleNode).GetAttribute("name");
                    mapping.Roles.Add(rolename);
                }

                PolicyToRoleMapping.add(mapping);
            }

            //
            // configure user manager
            //
            var childElement = ele["UserManager"];
            // Without a UserManager element a default config is used; otherwise CreateConfig
            // builds one from the element.
            if (childElement == null)
            {
                _userManagerConfig = new DrareTroUserManagerConfig();
            }
            else
            {
                _userManagerConfig = UserManagerConfig.CreateConfig(childElement);
            }
            // Runs after the domain name was read at the top, so the config receives this file's
            // domain.
            _userManagerConfig.XMPPDomain = ServerDomainName;

            //
            // packet logging config
            //
            childElement = ele["PacketLogging"];
            // A missing element sets all logging flags false and empties the exclusion list.
            if (childElement == null)
                _packetLogging.SetDefaults();
            else
                _packetLogging.SetProperties(childElement);

            //
            // global disco items config
            //
            childElement = ele["DiscoItems"];
            if (childElement == null)
                _globalDiscoItems.Clear();
            else
                _globalDiscoItems.SetProperties(childElement);

            //
            // global agent config
            //
            childElement = ele["Agents"];
            if (childElement == null)
                _globalAgents.Clear();
            else
                _globalAgents.SetProperties(childElement);

            //
            // component configurations
            //
            _componentDomainConfigs.Clear();
            XmlElement componentElement;
            ComponentDomainConfigBase componentConfig;
            // Walks direct children only; non-element nodes such as comments and text are skipped.
            foreach (XmlNode node in ele.ChildNodes)
            {
                // Name comparisons are exact and case-sensitive; every other element, s2sfilters
                // included, is offered to ComponentDomainConfigBase.
                if (node.NodeType == XmlNodeType.Element &&
                    !node.Name.Equals("policy") &&
                    !node.Name.Equals("UserManager") &&
                    !node.Name.Equals("PacketLogging") &&
                    !node.Name.Equals("DiscoItems") &&
                    !node.Name.Equals("Agents"))
                {
                    componentElement = (XmlElement)node;
                    // Elements the factory does not recognise are ignored silently.
                    if (ComponentDomainConfigBase.CanCreateFromXML(componentElement))
                    {
                        componentConfig =
                            ComponentDomainConfigBase.CreateFromXML(componentElement);
                        componentConfig.SetProperties(componentElement);
                        _componentDomainConfigs.Add(componentConfig);
                    }
                }
            }
        }
    }
}
