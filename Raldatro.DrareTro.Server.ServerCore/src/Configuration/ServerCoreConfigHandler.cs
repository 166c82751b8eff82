/*
 * Reads the server core configuration section from XML into a ServerCoreConfig and writes one back
 * out in the same attribute form. Create copies the section element's attributes onto a new
 * config, substitutes defaults for zero thread and timeout counts and for unreadable cache spans
 * and trace level, builds the certificate, domain and StartTLS lists from child elements, and
 * passes the same element to the base and gateway handlers. Serialize starts from a freshly parsed
 * XML skeleton, sets the same attributes, appends domain and certificate elements, splices in the
 * base and gateway handlers' markup and then rewrites the StartTLS children.
 * ComponentDomainConfigBase lets pluggable settings be created by type name from an assembly path
 * and round-trip their own attributes.
 */
using System;
using System.Xml;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	[Trace.Traceable(Trace.TraceLevel.Info)]
    public class ServerCoreConfigHandler : Microsoft.ApplicationBlocks.ConfigurationManagement.IConfigurationSectionHandlerWriter
	{
        /// <summary>
        /// The skeleton text is fetched once per handler instance; XMLSkeleton parses it again on
        /// every read, so each Serialize call edits its own document.
        /// </summary>
        private String _xmlSkeleton = Raldatro.DrareTro.Base.Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Configuration.Configuration.xml", typeof(ServerCoreConfigHandler).Assembly);

        #region IConfigurationSectionHandler Members

        /// <summary>
        /// Builds a new ServerCoreConfig from the section element alone; parent is not consulted,
        /// and configContext is only passed on to the base and gateway handlers. configSection must
        /// be an XmlElement or the cast below throws InvalidCastException. Absent string attributes
        /// come through as empty strings, since XmlElement.GetAttribute returns String.Empty for
        /// them.
        /// </summary>
        public object Create(object parent, object configContext, System.Xml.XmlNode configSection)
        {
            // Changes the working directory of the whole process to the folder holding this
            // assembly, so any relative path resolved later in the process, such as an assembly
            // path given to Assembly.LoadFrom, is taken relative to that folder.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            ServerCoreConfig config = new ServerCoreConfig();

            System.Xml.XmlElement el = (XmlElement)configSection;

            config.ServerName = el.GetAttribute("name");
            config.ServerDescription = el.GetAttribute("description");
            config.ServerJabberID = Raldatro.DrareTro.Base.JabberID.Parse(el.GetAttribute("serverjid"));
            config.ClusterName = el.GetAttribute("cluster");
            config.AllowManagedRosters = Raldatro.DrareTro.Base.XMLNodeUtilities.GetBooleanAttribute(el, "allowmanagedrosters");
            config.AllowUnManagedRosters = Raldatro.DrareTro.Base.XMLNodeUtilities.GetBooleanAttribute(el, "allowunmanagedrosters");
            config.EnableServerKeepAlives = Raldatro.DrareTro.Base.XMLNodeUtilities.GetBooleanAttribute(el, "enableserverkeepalives");
			config.ConfigVersion = el.GetAttribute("configversion");
			config.ConnectionString = el.GetAttribute("connectionstring");
            config.AdminConnectionString = el.GetAttribute("adminconnectionstring");
			config.ArchiveConnectionString = el.GetAttribute("archiveconnectionstring");
			config.DataHelperAssembly = el.GetAttribute("datahelperassembly");
			config.DataHelperTypeName = el.GetAttribute("datahelpertypename");
			config.DataHelperTypeVersion = el.GetAttribute("datahelpertypeversion");
			config.MaxInboundConnections = Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "maxinboundconnections");
			config.MaxConnectedClients = Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "maxconnectedclients");
            config.MaxConnectedServers = Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "maxconnectedservers");

			config.ProcessingThreads = Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "processingthreads");
			// A value of 0 is treated as unset: processingthreads="0" gets its count from
			// GetDefaultProcessingThreads instead.
			if(config.ProcessingThreads == 0)
			{
				config.ProcessingThreads = ServerCoreConfig.GetDefaultProcessingThreads();
			}

            config.RequestTimeoutSeconds = Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "requesttimeoutseconds");
            // Same rule as for processing threads: 0 means take the default.
            if (config.RequestTimeoutSeconds == 0)
            {
                config.RequestTimeoutSeconds = ServerCoreConfig.DefaultRequestTimeoutSeconds; // 2 minutes
            }

			config.InboundConnectionsExceededBehavior = el.GetAttribute("inboundconnectionsexceededbehavior");
            config.MaxConnectedClientsExceededBehavior = el.GetAttribute("maxconnectedclientsexceededbehavior");
            config.MaxConnectedServersExceededBehavior = el.GetAttribute("maxconnectedserversexceededbehavior");
            config.InboundConnectionRedirectTarget = el.GetAttribute("inboundconnectionredirecttarget");
            config.ClientConnectionRedirectTarget = el.GetAttribute("clientconnectionredirecttarget");
            config.ServerConnectionRedirectTarget = el.GetAttribute("serverconnectionredirecttarget");

			config.RequiredDatabaseVersion = el.GetAttribute("requireddatabaseversion");

            config.Translator = el.GetAttribute("translator");

			try
			{
				// Both spans are parsed as TimeSpan text, for example "00:05:00" for five minutes.
				// If either attribute is missing or malformed, Parse throws and both spans,
				// including one that had already parsed, drop to one millisecond.
				config.UserCacheExpiration = TimeSpan.Parse(el.GetAttribute("usercachetimespan"));
				config.RoleCacheExpiration = TimeSpan.Parse(el.GetAttribute("rolecachetimespan"));
			}
			catch (Exception)
			{
				config.UserCacheExpiration = new TimeSpan(0,0,0,0,1);
				config.RoleCacheExpiration = new TimeSpan(0,0,0,0,1);
			}

			try
			{
				// The integer is cast to the trace level with no range check, so any number is
				// accepted; only an exception from reading the attribute selects the Info
				// fallback.
				config.TraceLogLevel = (Raldatro.Trace.FileTraceListener.FileTraceLevel)Raldatro.DrareTro.Base.XMLNodeUtilities.GetIntegerAttribute(el, "tracelevel");
			}
			catch (Exception)
			{
				config.TraceLogLevel = Raldatro.Trace.FileTraceListener.FileTraceLevel.Info;
			}
			config.TracePath = el.GetAttribute("tracepath");
			config.EnableTraceLog = Raldatro.DrareTro.Base.XMLNodeUtilities.GetBooleanAttribute(el, "enabletrace");

			// Certificates.
			XmlNode Certificates = el.SelectSingleNode("certificates");
			// Without a certificates element the certificate list is left as the new config has
			// it.
			if(Certificates != null)
			{
				XmlNodeList CertficateList = Certificates.SelectNodes(CertificateConfig.ElementName);
				if(Raldatro.Trace.WTrace.TraceEnabled)
				{
					Raldatro.Trace.WTrace.TraceInfo("Certificate Config", this.GetType(), "Found {0} certificates in the configuration", CertficateList.Count);
				}
				foreach(XmlNode nod in CertficateList)
				{
					XmlElement certele = (XmlElement)nod;
					// CustomConfiguration builds the object from the element; anything other than
					// a CertificateConfig makes the cast throw and aborts Create.
					CertificateConfig certconfig = (CertificateConfig)CustomConfiguration.CreateInstanceFromElement(certele);
					config.Certificates.Add(certconfig);
				}
			}

			// Domains.
			XmlNodeList domainNodes = el.SelectNodes("domain");
			if(Raldatro.Trace.WTrace.TraceEnabled)
			{
				Raldatro.Trace.WTrace.TraceInfo("Domain Config", this.GetType(), "Found {0} domains in the configuration", domainNodes.Count);
			}
								
			// SelectNodes("domain") matches only direct children, and the array is sized to that
			// count and filled in document order, so a section with no domain elements gets an
			// empty array, not null.
			DomainProperties[] domains = new DomainProperties[domainNodes.Count];
			int i = 0;
			foreach(XmlNode nd in domainNodes)
			{
				XmlElement ele = (XmlElement)nd;
				DomainProperties dp = new DomainProperties(); 
				dp.SetProperties(ele);

				domains[i] = dp;
				i++;
			}

			config.Domains = domains;

			// Base config.
			Raldatro.DrareTro.Base.Configuration.BaseConfigHandler handler = new Raldatro.DrareTro.Base.Configuration.BaseConfigHandler();
			// The base handler receives this same element as both parent and section, so base
			// settings are read from this element's attributes and children rather than from a
			// separate section; the gateway handler below is given the element the same way.
			config.BaseConfig = (Raldatro.DrareTro.Base.Configuration.BaseConfig)handler.Create(el, configContext, el);

			// Gateways
			GatewaysConfigHandler gwHandler = new GatewaysConfigHandler();
			config.GatewaysConfig = (GatewaysConfig)gwHandler.Create(el, configContext, el); 

            // Start TLS
            if (config.TLSConfigsByDomain.Count > 0)
            {
                // Clearing first means the map holds only the StartTLS entries found in this
                // section.
                config.TLSConfigsByDomain.Clear();
            }
            // GetElementsByTagName searches all descendants, not just direct children, so a
            // StartTLS element nested anywhere in the section is read.
            XmlNodeList startTLSConfigNodes = el.GetElementsByTagName("StartTLS");
            if (startTLSConfigNodes.Count>0)
            {
                foreach (XmlNode node in startTLSConfigNodes)
                {
                    if (node is XmlElement)
                    {
                        System.Xml.XmlElement startTLSelement = (XmlElement)node;
                        StartTLSConfig stc = new StartTLSConfig();
                        stc.SetProperties(startTLSelement);
                        // Entries are keyed by the domain that StartTLSConfig read from its
                        // element.
                        config.TLSConfigsByDomain.Add(stc.Domain, stc);
                    }
                }
            }

            // The indexer returns the first child element named packetvalidation, or null; with
            // none present, ValidationOptions keeps the values it had on the new config.
            XmlElement packetValidation = el["packetvalidation"];
            if (packetValidation != null)
            {
                config.ValidationOptions.StrictFromValidation = XMLNodeUtilities.GetBooleanAttribute(packetValidation, "strictfromvalidation");
                config.ValidationOptions.StrictToValidation = XMLNodeUtilities.GetBooleanAttribute(packetValidation, "stricttovalidation");
            }

            config.Compression.SetPropertes(el);

            return config;
		}

		/// <summary>
		/// Turns a ServerCoreConfig back into a section element that Create can read. A value of
		/// another type, like any other failure below, reaches the catch and is rethrown as
		/// ConfigurationErrorsException with the original as inner exception.
		/// </summary>
		public XmlNode Serialize(object value)
		{
			XmlNode toReturn;

			try
			{
				//Create the XML skeleton
				ServerCoreConfig scfg = (ServerCoreConfig)value;
				
				XmlDocument doc = this.XMLSkeleton;
				XmlElement root = doc.DocumentElement;

				//populate it
				root.SetAttribute("name",scfg.ServerName);
				// serverjid is written only when set; otherwise the skeleton's attribute stays as
				// it is.
				if (scfg.ServerJabberID != null)
				{
					root.SetAttribute("serverjid", scfg.ServerJabberID.ToString());
				}
				root.SetAttribute("description",scfg.ServerDescription);
				root.SetAttribute("cluster",scfg.ClusterName);
				root.SetAttribute("allowmanagedrosters", scfg.AllowManagedRosters.ToString());
				root.SetAttribute("allowunmanagedrosters", scfg.AllowUnManagedRosters.ToString());
                root.SetAttribute("enableserverkeepalives", scfg.EnableServerKeepAlives.ToString());
                root.SetAttribute("connectionstring", scfg.ConnectionString);
                root.SetAttribute("adminconnectionstring", scfg.AdminConnectionString);
				root.SetAttribute("archiveconnectionstring", scfg.ArchiveConnectionString);
				root.SetAttribute("datahelperassembly", scfg.DataHelperAssembly);
				root.SetAttribute("datahelpertypename", scfg.DataHelperTypeName);
				root.SetAttribute("datahelpertypeversion", scfg.DataHelperTypeVersion);
				root.SetAttribute("maxinboundconnections", scfg.MaxInboundConnections.ToString());
				root.SetAttribute("maxconnectedclients", scfg.MaxConnectedClients.ToString());
                root.SetAttribute("maxconnectedservers", scfg.MaxConnectedServers.ToString());
				root.SetAttribute("processingthreads", scfg.ProcessingThreads.ToString());
				root.SetAttribute("requesttimeoutseconds", scfg.RequestTimeoutSeconds.ToString());
                root.SetAttribute("inboundconnectionredirecttarget", scfg.InboundConnectionRedirectTarget);
                root.SetAttribute("clientconnectionredirecttarget", scfg.ClientConnectionRedirectTarget);
                root.SetAttribute("serverconnectionredirecttarget", scfg.ServerConnectionRedirectTarget);
				root.SetAttribute("inboundconnectionsexceededbehavior", scfg.InboundConnectionsExceededBehavior);
                root.SetAttribute("maxconnectedclientsexceededbehavior", scfg.MaxConnectedClientsExceededBehavior);
                root.SetAttribute("maxconnectedserversexceededbehavior", scfg.MaxConnectedServersExceededBehavior);
                root.SetAttribute("requireddatabaseversion", scfg.RequiredDatabaseVersion);

                // A null or empty translator leaves the attribute as the skeleton has it instead
                // of writing an empty value.
                if (scfg.Translator != null && !scfg.Translator.Equals(String.Empty))
                {
                    root.SetAttribute("translator", scfg.Translator);
                }
				
				root.SetAttribute("configversion", scfg.ConfigVersion.ToString());

				// TimeSpan.ToString writes a form TimeSpan.Parse reads back in Create; the
				// one-millisecond fallback, for example, becomes "00:00:00.0010000".
				root.SetAttribute("usercachetimespan", scfg.UserCacheExpiration.ToString());
				root.SetAttribute("rolecachetimespan", scfg.RoleCacheExpiration.ToString());

				root.SetAttribute("enabletrace", scfg.EnableTraceLog.ToString());
				// Stored as the enum's integer value, matching the integer read and cast in
				// Create.
				root.SetAttribute("tracelevel", ((int)scfg.TraceLogLevel).ToString());
				root.SetAttribute("tracepath", scfg.TracePath);

				foreach(DomainProperties dp in scfg.Domains)
				{
					// Domain elements become direct children of root, which is where Create's
					// SelectNodes("domain") looks for them.
					XmlElement domEle = root.OwnerDocument.CreateElement("domain");
					dp.GetProperties(domEle);
					root.AppendChild(domEle);
				}

				// Certificates, written in the form Create reads them.
				XmlElement certsEle = root.OwnerDocument.CreateElement("certificates");
				foreach(CertificateConfig certconfig in scfg.Certificates)
				{
					XmlElement certEle = root.OwnerDocument.CreateElement(CertificateConfig.ElementName);
					// Each entry records only the object's assembly-qualified type name and an
					// empty assembly path; none of its other properties are written here.
					certEle.SetAttribute("configurationtype", certconfig.GetType().AssemblyQualifiedName);
					certEle.SetAttribute("assemblypath", String.Empty);
					certsEle.AppendChild(certEle);
				}
				root.AppendChild(certsEle);

				// Base config.
				Raldatro.DrareTro.Base.Configuration.BaseConfigHandler handler = new Raldatro.DrareTro.Base.Configuration.BaseConfigHandler();
				XmlNode basecfgnode = handler.Serialize(scfg.BaseConfig);
				// Appending through InnerXml turns root's children into text, adds the base
				// handler's child markup and reparses it all, so attributes on the base handler's
				// own root are not carried over and earlier references to root's children, such as
				// certsEle, no longer point into the document.
				root.InnerXml = root.InnerXml + basecfgnode.InnerXml;

				// Gateways
				GatewaysConfigHandler gwHandler = new GatewaysConfigHandler();
				XmlNode gatewaysNode = gwHandler.Serialize(scfg.GatewaysConfig);
				root.InnerXml = root.InnerXml + gatewaysNode.InnerXml;

                // TLS
                XmlElement startTLSConfigElement = null;
                // Every direct StartTLS child, whether from the skeleton or from the spliced base
                // or gateway markup, is removed first so the elements written below are the only
                // ones; the indexer is read again after each removal to find the next.
                startTLSConfigElement = root["StartTLS"];
                while (startTLSConfigElement != null)
                {
                    root.RemoveChild(startTLSConfigElement);
                    startTLSConfigElement = root["StartTLS"];

                }
                foreach (StartTLSConfig stc in scfg.TLSConfigsByDomain.Values)
                {
                    XmlElement newele = root.OwnerDocument.CreateElement("StartTLS");
                    stc.GetProperties(newele);
                    root.AppendChild(newele);
                }

                // A packetvalidation child must already exist in the skeleton or spliced markup;
                // otherwise the indexer returns null, SetAttribute throws NullReferenceException
                // and the catch reports it as a ConfigurationErrorsException.
                XmlElement packetValidation = root["packetvalidation"];
                packetValidation.SetAttribute("strictfromvalidation", scfg.ValidationOptions.StrictFromValidation.ToString());
                packetValidation.SetAttribute("stricttovalidation", scfg.ValidationOptions.StrictToValidation.ToString());

                // Compression writes onto root, the same element Create hands to
                // Compression.SetPropertes.
                scfg.Compression.GetProperties(root);

				toReturn = root;
			}
			catch(Exception ex)
			{
				throw new ConfigurationErrorsException("The section handler can't be serialized",ex);
			}

			return toReturn;
		}

        /// <summary>
        /// Parses the stored skeleton text on every read; malformed text makes LoadXml throw
        /// XmlException here.
        /// </summary>
        public XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this._xmlSkeleton);

                return doc;
            }
        }

        #endregion
    }

    /// <summary>
    /// Options that control how strictly the addressing of received packets is validated.
    /// </summary>
    public class PacketValidationOptions
    {
        /// <summary>
        /// If true, when a packet is received, the from attribute (if present) is checked to ensure the 
        /// JID really is on the same domain as the server. If false, we let unknown domains send packets
        /// through to our server.
        /// </summary>
        public bool StrictFromValidation = true;

        /// <summary>
        /// When true, we perform the same check as <see cref="StrictFromValidation"/> but only for the to
        /// attribute.
        /// </summary>
        public bool StrictToValidation = true;
    }

    /// <summary>
    /// Used by ComponentDomainConfig entries to tell DrareTro what type of handler to use for special configuration entries.
    /// </summary>
    /// <remarks>
    /// <example>
    /// <ComponentDomain element="examplelement">
    ///    <configtypehandler configurationtype="NameSpace.OfConfigurationType, assemblyname" assemblypath="path to assembly"/>
    /// </ComponentDomain>
    /// </example>
    /// </remarks>
    public abstract class ComponentDomainConfigBase
    {
        private string _elementName;
        private string _assemblyPath = null;

        /// <summary>
        /// Child classes must implement this to store specific properties in the XML node.
        /// </summary>
        /// <param name="ele"></param>
        protected abstract void OnGetProperties(XmlElement ele);

        /// <summary>
        /// Child classes must implement this to read specific properties from the XML node.
        /// </summary>
        /// <param name="ele"></param>
        protected abstract void OnSetProperties(XmlElement ele);

        /// <summary>
        /// Creates a new configuration object for the given element name and assembly path.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="assemblyPath"></param>
        protected ComponentDomainConfigBase(string elementName, string assemblyPath)
        {
            this._elementName = elementName;
            this._assemblyPath = assemblyPath;
        }

        /// <summary>
        /// Gets the name of the element used in config file.
        /// </summary>
        public string Element
        {
            get
            {
                return this._elementName;
            }
        }

        /// <summary>
        /// Retrieves the config properties in XML format.
        /// </summary>
        /// <param name="ele"></param>
        public void GetProperties(XmlElement ele)
        {
            // configurationtype is written as the full type name without the assembly, because
            // CreateFromXML looks that name up inside the assembly loaded from assemblypath. The
            // subclass's own attributes follow through OnGetProperties.
            ele.SetAttribute("assemblypath", this._assemblyPath);
            ele.SetAttribute("configurationtype", this.GetType().FullName);
            this.OnGetProperties(ele);
        }

        /// <summary>
        /// Sets the config properties from XML.
        /// </summary>
        /// <param name="ele"></param>
        public void SetProperties(XmlElement ele)
        {
            // Only assemblypath is read here; the element name keeps its constructor value, and
            // every other attribute is left to OnSetProperties.
            this._assemblyPath = ele.GetAttribute("assemblypath");
            this.OnSetProperties(ele);
        }

        /// <summary>
        /// Static helper to check if the XML element is of the correct tag.
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public static bool CanCreateFromXML(XmlElement ele)
        {
            // Checks for the same two attributes CreateFromXML reads; a true result does not mean
            // the assembly or type can actually be found.
            return ele.HasAttribute("configurationtype") && ele.HasAttribute("assemblypath");
        }

        /// <summary>
        /// Static method that creates instance of the properties contained in the element.
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public static ComponentDomainConfigBase CreateFromXML(XmlElement ele)
        {
            string nameSpaceAndClassName = ele.GetAttribute("configurationtype");
            string assemblyPath = ele.GetAttribute("assemblypath");
            // A relative assemblypath resolves against the current directory, which Create sets to
            // this assembly's folder.
            Assembly assm = Assembly.LoadFrom(assemblyPath);
            // Assembly.GetType returns null for an unknown name, and Activator.CreateInstance then
            // throws ArgumentNullException.
            Type targetType = assm.GetType(nameSpaceAndClassName);
            // The type needs a public parameterless constructor, since the base constructor is
            // protected and takes arguments. The instance has not read the element yet; callers
            // still have to call SetProperties(ele) to load its values.
            object config = Activator.CreateInstance(targetType);
            // Throws InvalidCastException if the named type does not derive from
            // ComponentDomainConfigBase.
            return (ComponentDomainConfigBase)config;
        }
    }
}
