using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net;
using System.Net.Sockets;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;
using Raldatro.DrareTro.Core.IQ.Agent;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.AdministrationGateway.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Server.UserDirectory.Configuration;

using Raldatro.Server.Multicast.Configuration;
using Raldatro.Trace;
using Raldatro.Net.Security;

namespace ServerTestHarness
{

	/// <summary>
	/// Example of how to create a low level server configuration.
	/// </summary>
	[Traceable(TraceLevel.info)]
	public class ServerConfig
	{
			

		/// <summary>
		/// Used for the granular configuration of the TCP server connection
		/// </summary>
		public static BaseConfig GetTypicalBaseServerConfig(IPAddress ipAddr,  int clientPort, int sslPort, int s2sPort)
		{
			BaseConfig res = new BaseConfig();

			//serializable struct! do not specify defaults.
			res.BufferPoolConfig.BufferSize = 1024;
			res.BufferPoolConfig.GrowthCount = 25;
			res.BufferPoolConfig.InitialAllocationCount = 100;

			//setup the client connection settings
			XMPPSocketListenerConfig xmppConfig = new XMPPSocketListenerConfig();
			xmppConfig.SecurityType = SupportedSecureProtocol.None;
			xmppConfig.LocalEndPoint = new IPEndPoint(ipAddr, clientPort);
			xmppConfig.NewSocketCategory = SocketCategoryEnum.Client;
			xmppConfig.StreamTypes = (StreamTypesEnum.XMPP |
								   StreamTypesEnum.HTTPBinding |
								   StreamTypesEnum.AdobePolicy);
			xmppConfig.BoshSessionInactivityLimit = 10;
			xmppConfig.AdobePolicyFilename = "C:\\downloads\\crossdomain.xml";

			//serializable struct! do not specify defaults.
			xmppConfig.BufferPoolConfig.BufferSize = 1024;
			xmppConfig.BufferPoolConfig.GrowthCount = 25;
			xmppConfig.BufferPoolConfig.InitialAllocationCount = 100;

			//setup the TLS client connection settings
			XMPPSocketListenerConfig xmppConfigTLS = new XMPPSocketListenerConfig();
			xmppConfigTLS.SecurityType = SupportedSecureProtocol.Ssl3;
			xmppConfigTLS.CertificateFile = "socketpong.pfx";
			xmppConfigTLS.CertificatePassword = "mividor";
			xmppConfigTLS.LocalEndPoint = new IPEndPoint(ipAddr, sslPort);
			xmppConfigTLS.NewSocketCategory = SocketCategoryEnum.Client;
			xmppConfigTLS.StreamTypes = StreamTypesEnum.XMPP |
								   StreamTypesEnum.HTTPBinding;

			xmppConfigTLS.AdobePolicyFilename
				= "C:\\Users\\devuser\\Documents\\Visual Studio 2008\\Projects\\WindowsFormsApplication3\\WindowsFormsApplication3\\ExampleAdobePolicyFile.xml";

			//serializable struct! do not specify defaults.
			xmppConfigTLS.BufferPoolConfig.BufferSize = 1024;
			xmppConfigTLS.BufferPoolConfig.GrowthCount = 25;
			xmppConfigTLS.BufferPoolConfig.InitialAllocationCount = 100;

			//setup the s2s connection settings
			XMPPSocketListenerConfig xmppConfigS2S = new XMPPSocketListenerConfig();
			xmppConfigS2S.SecurityType = SupportedSecureProtocol.None;
			xmppConfigS2S.LocalEndPoint = new IPEndPoint(ipAddr, s2sPort);
			xmppConfigS2S.NewSocketCategory = SocketCategoryEnum.Server;
			xmppConfigS2S.StreamTypes = StreamTypesEnum.XMPP;

			//serializable struct! do not specify defaults.
			xmppConfigS2S.BufferPoolConfig.BufferSize = 1024;
			xmppConfigS2S.BufferPoolConfig.GrowthCount = 25;
			xmppConfigS2S.BufferPoolConfig.InitialAllocationCount = 25;

			//add all our newly created SocketListener configs to the servers config
			res.SocketListenerConfigs.Add(xmppConfig.LocalEndPoint.ToString(), xmppConfig);
			res.SocketListenerConfigs.Add(xmppConfigTLS.LocalEndPoint.ToString(), xmppConfigTLS);
			res.SocketListenerConfigs.Add(xmppConfigS2S.LocalEndPoint.ToString(), xmppConfigS2S);

			return res;
		}

		/// <summary>
		/// This sets up a default config
		/// </summary>
		/// <param name="userMgr">The type of user manager that should be configured on a given server</param>
		/// <param name="useStrictToChecking">Verify TO against JID on messages</param>
		/// <param name="useStrictFromChecking">Verify FROM against JID on messages</param>
		/// <param name="enableLogging">Turn on server side packet logging</param>
		/// <param name="enableTraceLog">Turn on server side trace logging</param>
		/// <param name="authDomain">The domain that users belong to</param>
		/// <param name="enableSPNEGO">Enable SPNEGO? (Negotiate authenticaion)</param>
		/// <param name="enableNTLM">Enable NTLM SASL Mechanism</param>
		/// <returns>A DrareTro Server</returns>
		public static Server CreateServer(UserManagerChoiceEnum userMgr,
										  bool useStrictToChecking,
										  bool useStrictFromChecking,
										  bool enableLogging,
										  bool enableTraceLog,
										  string authDomain,
										  bool enableSPNEGO,
										  bool enableNTLM,
			ArrayList domains)
		{
			return
				CreateServer(userMgr,
							 useStrictToChecking,
							 useStrictFromChecking,
							 enableLogging,
							 enableTraceLog,
							 authDomain,
							 enableSPNEGO,
							 enableNTLM,
							 IPAddress.Parse("0.0.0.0"),
							 5000, 5223, 5269, 1080, true, domains);
		}

		/// <summary>
		/// This sets up a default config
		/// </summary>
		/// <param name="userMgr">The type of user manager that should be configured on a given server</param>
		/// <param name="useStrictToChecking">Verify TO against JID on messages</param>
		/// <param name="useStrictFromChecking">Verify FROM against JID on messages</param>
		/// <param name="enableLogging">Turn on server side packet logging</param>
		/// <param name="enableTraceLog">Turn on server side trace logging</param>
		/// <param name="authDomain">The domain that users belong to</param>
		/// <param name="enableSPNEGO">Enable SPNEGO? (Negotiate authenticaion)</param>
		/// <param name="enableNTLM">Enable NTLM SASL Mechanism</param>
		/// <param name="ipAddr">The IP Address that both ssl on and http clients will connect on</param>
		/// <param name="clientPort">The non ssl port, this is used to handle 5222 type Jabber connections</param>
		/// <param name="sslPort">The ssl port, this is used to handle 5223 type Jabber connections</param>
		/// <param name="s2sPort">The s2sPort, this signals the begining of new Server2Server connections</param>
		/// <param name="proxyPort">The proxyPort that the Socks5 Bytestreams Extension will reside on</param>
		/// <param name="useDialback">True if the server should use dialback for S2S authentication. Otherwise TLS.</param>
		/// <param name="domains">The domains to use.</param>
		/// <returns>A DrareTro Server</returns>
		public static Server CreateServer(UserManagerChoiceEnum userMgr,
										  bool useStrictToChecking,
										  bool useStrictFromChecking,
										  bool enableLogging,
										  bool enableTraceLog,
										  string authDomain,
										  bool enableSPNEGO,
										  bool enableNTLM,
										  IPAddress ipAddr,
										  int clientPort, int sslPort, int s2sPort, int proxyPort,
										  bool useDialback,
			ArrayList domains)
		{
			//serializable struct! do not specify defaults.
			ServerCoreConfig sc = GetTypicalServerConfig(ipAddr, clientPort, sslPort, s2sPort, domains);

			sc.ClusterName = "Test Harness Cluster";
			sc.ServerName = "ServerTestHarness";

			sc.ValidationOptions.StrictFromValidation = useStrictFromChecking;
			sc.ValidationOptions.StrictToValidation = useStrictToChecking;
			sc.EnableTraceLog = enableTraceLog;

			// Always enable at least Server Keep Alive's
			sc.EnableServerKeepAlives = true;
			sc.UserCacheExpiration = new TimeSpan(0, 30, 0);
			sc.RoleCacheExpiration = new TimeSpan(0, 30, 0);

			XMPPGatewayConfig gw = new Raldatro.DrareTro.Server.ServerCore.Configuration.XMPPGatewayConfig();

			AuthNegotiatorConfig config = new
				AuthNegotiatorConfig(PlainClientAuthNegotiator.Name,
									 typeof (PlainClientAuthNegotiator));
			gw.SASLConfig.Negotiators.Add(config.Name, config);

			AuthNegotiatorConfig spnegoconfig;
			if (enableSPNEGO)
			{
				spnegoconfig = new AuthNegotiatorConfig(SPNEGOClientAuthNegotiator.ConfigurationMechanismName,
													   typeof (SPNEGOClientAuthNegotiator));
				gw.SASLConfig.Negotiators.Add(spnegoconfig.Name, spnegoconfig);
			}

			AuthNegotiatorConfig ntlmConfig;
			if (enableNTLM)
			{
				ntlmConfig = new AuthNegotiatorConfig(NTLMClientAuthNegotiator.ConfigurationMechanismName,
													 typeof (NTLMClientAuthNegotiator));
				gw.SASLConfig.Negotiators.Add(ntlmConfig.Name, ntlmConfig);
			}

			if (userMgr == UserManagerChoiceEnum.DrareTro)
			{
				AuthNegotiatorConfig dgconfig = new
					AuthNegotiatorConfig(DigestMD5ClientAuthNegotiator.Name,
										 typeof (DigestMD5ClientAuthNegotiator));
				AuthNegotiatorConfig anonconfig = new
					AuthNegotiatorConfig(AnonymousClientAuthNegotiator.Name,
										 typeof (AnonymousClientAuthNegotiator));
				AuthNegotiatorConfig tlsconfig = new
					AuthNegotiatorConfig(ExternalAuthNegotiator.Name,
										 typeof (ExternalAuthNegotiator));

				gw.SASLConfig.Negotiators.Add(dgconfig.Name, dgconfig);
				gw.SASLConfig.Negotiators.Add(anonconfig.Name, anonconfig);
				gw.SASLConfig.Negotiators.Add(tlsconfig.Name, tlsconfig);
			}
			else if (userMgr == UserManagerChoiceEnum.Facebook)
			{
				AuthNegotiatorConfig config2 = new
					AuthNegotiatorConfig(FacebookClientAuthNegotiator.Name,
										 typeof (FacebookClientAuthNegotiator));
				gw.SASLConfig.Negotiators.Add(config2.Name, config2);
			}

			gw.SASLConfig.Enabled = true;

			AdminGatewayConfig agw = new AdminGatewayConfig();

			S2SGatewayConfig s2sGW = new Raldatro.DrareTro.Server.ServerCore.Configuration.S2SGatewayConfig();
			s2sGW.PrefixName = "s2s";
			s2sGW.ConfigurationType = "Raldatro.DrareTro.Server.ServerCore.Configuration.S2SGatewayConfig";
			s2sGW.GatewayPath = "Raldatro.DrareTro.Server.ServerCore.dll";
			s2sGW.TypeName = "Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.S2SGateway";
			s2sGW.Enabled = true;

			s2sGW.Dialback.Enabled = useDialback;
			s2sGW.Dialback.Secret = "DrareTroServerTests";

			s2sGW.SASL.Enabled = !useDialback;
			AuthNegotiatorConfig s2sExtcfg = new AuthNegotiatorConfig(ExternalAuthNegotiator.Name,
																	  typeof (ExternalAuthNegotiator));
			s2sGW.SASL.Negotiators.Add(s2sExtcfg.Name, s2sExtcfg);

			JabberGatewayConfig jbGW = new Raldatro.DrareTro.Server.ServerCore.Configuration.JabberGatewayConfig();
			jbGW.PrefixName = "jabber";
			jbGW.ConfigurationType = "Raldatro.DrareTro.Server.ServerCore.Configuration.JabberGatewayConfig";
			jbGW.GatewayPath = "Raldatro.DrareTro.Server.ServerCore.dll";
			jbGW.TypeName = "Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.JabberGateway";
			jbGW.JEP77Enabled = ((userMgr == UserManagerChoiceEnum.DrareTro) ||
								 (userMgr == UserManagerChoiceEnum.AspNet));
			jbGW.JEP171Enabled = true;

			MultiUserChatGatewayConfig mucGW =
				new Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration.MultiUserChatGatewayConfig();
			mucGW.PrefixName = "conference";
			mucGW.ConnectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");
			mucGW.DataHelperAssembly =
				ConfigurationSettings.AppSettings.Get("DataAccessAssemblyName");
			mucGW.DataHelperTypeName =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperType");
			mucGW.DataHelperTypeVersion =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperTypeVersion");

			PublishSubscribeGatewayConfig pubSubGW =
				new Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration.PublishSubscribeGatewayConfig();
			pubSubGW.PrefixName = "pubsub";
			pubSubGW.ConnectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");
			pubSubGW.DataHelperAssembly =
				ConfigurationSettings.AppSettings.Get("DataAccessAssemblyName");
			pubSubGW.DataHelperTypeName =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperType");
			pubSubGW.DataHelperTypeVersion =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperTypeVersion");
			pubSubGW.ServiceMessages = true;

			var extension = new MulticastExtensionConfig
								{
									PrefixName = "multicast",
									ArchiveMessages = false,
									ArchivePresence = false,
									StoreOfflineMessages = false
								};

			UserDirectoryConfig userDirectory = new UserDirectoryConfig();

			sc.GatewaysConfig.Add(agw);
			sc.GatewaysConfig.Add(gw);
			sc.GatewaysConfig.Add(jbGW);
			sc.GatewaysConfig.Add(s2sGW);
			sc.GatewaysConfig.Add(mucGW);
			sc.GatewaysConfig.Add(pubSubGW);
			sc.GatewaysConfig.Add(extension);
			sc.GatewaysConfig.Add(userDirectory);

			//setup some service discovery and encryption per domain

			foreach (DomainProperties domain in sc.Domains)
			{
				//create global agents in the 'Services' list
				//these are available to all clients (service discovery).

				//multichat global agent.
				domain.GlobalAgents.Add(
					new Agent("Multi-User Chat",
							  "A DrareTro Multi-User Chat Server",
							  "public",
							  JabberID.Parse("conference." + domain.ServerDomainName),
							  false,
							  true));

				//user directory global agent.
				domain.GlobalAgents.Add(
					new Agent("User Directory",
							  "Contains a directory of all users on this domain",
							  "jud",
							  JabberID.Parse("users." + domain.ServerDomainName),
							  true, false));

				if (enableLogging)
				{
					domain.PacketLogging.IQ = false;
					domain.PacketLogging.Message = true;
					domain.PacketLogging.Presence = false;
					domain.PacketLogging.HonorPerUserSettings = false;
					domain.PacketLogging.AddDomainExclusion(string.Format("administration.{0}", domain.ServerDomainName));
				}
				else
				{
					domain.PacketLogging.IQ = false;
					domain.PacketLogging.Message = false;
					domain.PacketLogging.Presence = false;
					domain.PacketLogging.HonorPerUserSettings = false;
					domain.PacketLogging.Components = false;
				}

				// Disable this feature
				domain.AllowCompression = false;

				// Disable the all users role, because we are using dynamic roles in the tests.
				domain.EnableAllUsersRole = false;

				//setup StartTLS configuration for this domain
				StartTLSConfig tls = new StartTLSConfig();
				tls.EnabledForC2S = true;
				tls.EnabledForS2S = true;
				tls.Domain = domain.ServerDomainName;
				tls.CertificateFile = "socketpong.pfx";
				tls.CertificatePassword = "mividor";
				sc.TLSConfigsByDomain.Add(tls.Domain, tls);

				//setup StartTLS options for every registered component domain
				//in this case we'll use jabber/conference/pubsub but this
				//will effect everything.
				foreach (GatewayConfig component in sc.GatewaysConfig.Values)
				{
					if (!component.PrefixName.Equals(string.Empty))
					{
						StartTLSConfig tlsType = new StartTLSConfig();
						tlsType.EnabledForC2S = true;
						tlsType.EnabledForS2S = true;
						tlsType.Domain = component.PrefixName + "." + domain.ServerDomainName;
						tlsType.CertificateFile = "socketpong.pfx";
						tlsType.CertificatePassword = "mividor";
						sc.TLSConfigsByDomain.Add(tlsType.Domain, tlsType);
					}
				}
                switch (userMgr)
				{
					case UserManagerChoiceEnum.AD:
						ActiveDirectoryUserManagerConfig ad = new ActiveDirectoryUserManagerConfig();
						ad.AuthDomain = authDomain;
						domain.UserManagerConfig = ad;
						break;
					case UserManagerChoiceEnum.NT:
						NTUserManagerConfig nt = new NTUserManagerConfig();
						nt.AuthDomain = authDomain;
						domain.UserManagerConfig = nt;
						break;
					case UserManagerChoiceEnum.DrareTro:
						DrareTroUserManagerConfig drareTro = new DrareTroUserManagerConfig();
						domain.UserManagerConfig.SupportsNonSASLPlainAuth = true;
						domain.UserManagerConfig.SupportsNonSASLDigestAuth = true;
						domain.UserManagerConfig = drareTro;
						domain.UserManagerConfig.AutoRegister = true;
						break;
					case UserManagerChoiceEnum.AspNet:
						MembershipProviderAdapterConfig memProvider = new MembershipProviderAdapterConfig();
						memProvider.MembershipProviderName = authDomain;
						domain.UserManagerConfig = memProvider;
						break;
					case UserManagerChoiceEnum.Facebook:
						FacebookUserManagerConfig facebook = new FacebookUserManagerConfig();
						domain.UserManagerConfig.SupportsNonSASLPlainAuth = false;
						domain.UserManagerConfig.SupportsNonSASLDigestAuth = false;
						domain.UserManagerConfig = facebook;
						break;
				}

				if (enableSPNEGO)
				{
					domain.UserManagerConfig.SupportedSASLMechanisms.Add(
						SPNEGOClientAuthNegotiator.ConfigurationMechanismName);
				}
				if (enableNTLM)
				{
					domain.UserManagerConfig.SupportedSASLMechanisms.Add(
						NTLMClientAuthNegotiator.ConfigurationMechanismName);
				}

				domain.ComponentDomainConfigurations.Add(
					MultiUserChatDomainConfig.GetDefaultConfig());

				domain.ComponentDomainConfigurations.Add(
					PublishSubscribeDomainConfig.GetDefaultConfig());

				domain.ComponentDomainConfigurations.Add(
					MulticastExtensionDomainConfig.GetDefaultConfig());
			}

            // Set up the connection strings in the DataaccessLibraryBase object.
            DataAccessLibraryBase.InvalidateCache();
            DataAccessLibraryBase.ConnectionString = sc.ConnectionString;
            PacketArchiveManager.ConnectionString = sc.ArchiveConnectionString;
            DataAccessLibraryBase.AdminConnectionString = sc.AdminConnectionString;
            DataAccessLibraryBase.DataHelperAssembly = sc.DataHelperAssembly;
            DataAccessLibraryBase.DataHelperTypeName = sc.DataHelperTypeName;
            DataAccessLibraryBase.DataHelperTypeVersion = DataAccessLibraryBase.ConvertToDataSourceVersionEnum(sc.DataHelperTypeVersion);

            // Finally, instantiate the server
            Server srv = null;
			srv = new Server(RegisterServer(sc.ServerName), sc);



			AddRoleToAllNonDefaultPolicies(srv, userMgr, authDomain);

			ServerCoreConfigHandler configHandler = new ServerCoreConfigHandler();
			System.Xml.XmlNode myNode = configHandler.Serialize(sc);
			try
			{
				if (System.IO.File.Exists(@"c:\myxml.xml"))
					System.IO.File.Delete(@"c:\myxml.xml");
				System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(@"c:\myxml.xml", null);
				xmlWriter.Formatting = System.Xml.Formatting.Indented;
				xmlWriter.Indentation = 4;
				myNode.OwnerDocument.Save(xmlWriter);
				xmlWriter.Flush();
				xmlWriter.Close();

			}
			catch
			{
			}

			return srv;
		}

		/// <summary>
		/// Installs the DrareTro server configuration
		/// </summary>
		/// <remarks>
		/// Without database or event log configuration (impersonation configuration)
		/// most of DrareTro will not work properly. It is recomended that this method
		/// be run at least once at the initial startup of the service.
		/// </remarks>
		public static void InstallServer()
		{
			Raldatro.DrareTro.Base.ProjectInstaller.RunInstall();
			Raldatro.DrareTro.Core.ProjectInstaller.RunInstall();
			Raldatro.DrareTro.Server.ServerCore.ProjectInstaller.RunInstall();
			Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.ProjectInstaller.RunInstall();
			SafePerformanceCounter.PerformanceCountersEnabled = true;

		}

		/// <summary>
		/// This is used to create a complete server configuration for the DrareTro server,
		/// this can be modified in all aspects for a given server.
		/// </summary>
		/// <param name="ipAddr">The IP Address that both ssl on and non ssl will connect on</param>
		/// <param name="clientPort">The non ssl port, this is used to handle 5222 type Jabber connections</param>
		/// <param name="sslPort">The ssl port, this is used to handle 5223 type Jabber connections</param>
		/// <param name="s2sPort">The s2sPort, this signals the begining of new Server2Server connections</param>
		/// <returns></returns>
		public static ServerCoreConfig GetTypicalServerConfig(IPAddress ipAddr, 
			int clientPort, int sslPort, int s2sPort, ArrayList domains)
		{
			ServerCoreConfig scc = GetTypicalServercoreConfig(ipAddr, clientPort, sslPort, s2sPort, domains);
			scc.ClusterName = string.Empty;
			scc.ServerName = "UnitTests";
			scc.ServerJabberID = new JabberID(scc.ServerName);
			return scc;
		}

		/// <summary>
		/// This is used to create a complete server configuration for the DrareTro server,
		/// this can be modified in all aspects for a given server.
		/// </summary>
		/// <param name="ipAddr">The IP Address that both ssl on and non ssl will connect on</param>
		/// <param name="clientPort">The non ssl port, this is used to handle 5222 type Jabber connections</param>
		/// <param name="sslPort">The ssl port, this is used to handle 5223 type Jabber connections</param>
		/// <param name="s2sPort">The s2sPort, this signals the begining of new Server2Server connections</param>
		/// <param name="domains">The domains to include.</param>
		/// <returns></returns>
		public static ServerCoreConfig GetTypicalServercoreConfig(IPAddress ipAddr,
			int clientPort, int sslPort, int s2sPort, ArrayList domains)
		{
			ServerCoreConfig config = new ServerCoreConfig();
			DomainProperties[] domainProperties = new DomainProperties[domains.Count];
			int i = 0;

			foreach (string domain in domains)
			{
				domainProperties[i] = new DomainProperties(domain.ToLower());
				i++;
			}
			config.Domains = domainProperties;

			//because we are setting multiple configuration things that should
			//be available to all instances of the server is best to load server
			//component configurations here, such as database connections.

			//make sure we store the authentication credentials
			config.AdminConnectionString =
				ConfigurationSettings.AppSettings.Get("AdminConnectionString");
			config.ArchiveConnectionString =
				ConfigurationSettings.AppSettings.Get("ArchiveConnectionString");

			//shared data storage:
			config.ConnectionString = ConfigurationSettings.AppSettings.Get("ConnectionString");
			config.DataHelperAssembly =
				ConfigurationSettings.AppSettings.Get("DataAccessAssemblyName");
			config.DataHelperTypeName =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperType");
			config.DataHelperTypeVersion =
				ConfigurationSettings.AppSettings.Get("DataAccessHelperTypeVersion");

			config.BaseConfig = GetTypicalBaseServerConfig(ipAddr, clientPort, sslPort, s2sPort);

			//number of threads = # of processors * 2
			config.ProcessingThreads = (Environment.ProcessorCount * 2);

			return config;
		}


		/// <summary>
		/// Registers the server with the appropriate configuration information
		/// </summary>
		/// <param name="serverName">The servername of the server</param>
		public static int RegisterServer(string serverName)
		{
			DataSet serverInfoDataSet = Servers.ReadServerByName(serverName);
			if (serverInfoDataSet.Tables[0].Rows.Count == 0)
			{
				return Servers.CreateServer(serverName, Guid.NewGuid().ToString(), Environment.UserDomainName, 101, "Default Description", 1, "<test/>");
                }
            else
            {
                foreach (DataRow r in serverInfoDataSet.Tables[0].Rows)
                {
                    if (Convert.ToString(r["ServerName"]).Equals(serverName))
                    {
                        return Convert.ToInt32(r["ServerID"]);
                    }
                }
            }
            throw new Exception("Unknown Server Name");
        }

		/// <summary>
		/// Helper function to set all the policies to allow the default relevant for the type of user manager
		/// </summary>
		/// <param name="s">The server to refactor.</param>
		/// <param name="usrMgr">The user manager type</param>
		/// <param name="authdomain">The authentication domaiN</param>
		public static void AddRoleToAllNonDefaultPolicies(Server s, UserManagerChoiceEnum usrMgr, string authdomain)
		{
			if (usrMgr == UserManagerChoiceEnum.DrareTro)
			{
				AddRoleToAllNonDefaultPolicies(s, "Administrator");
			}
			else if (usrMgr == UserManagerChoiceEnum.AD)
			{
				AddRoleToAllNonDefaultPolicies(s, "Domain Admins");
				AddRoleToAllNonDefaultPolicies(s, "Domain Users");
			}
			else if (usrMgr == UserManagerChoiceEnum.NT)
			{
				if (authdomain.Equals("."))
				{
					AddRoleToAllNonDefaultPolicies(s, @"BUILTIN\Administrators");
					AddRoleToAllNonDefaultPolicies(s, @"BUILTIN\Power Users");
					AddRoleToAllNonDefaultPolicies(s, @"BUILTIN\Users");
				}
				else
				{
					AddRoleToAllNonDefaultPolicies(s, authdomain + @"\Domain Admins");
				}
			}
		}

		/// <summary>
		/// For all root domains, this will add the given role to the set applicable policies.
		/// </summary>
		/// <param name="s">The server to refactor.</param>
		/// <param name="roleName">The rolename to add</param>
		private static void AddRoleToAllNonDefaultPolicies(Server s, string roleName)
		{
			ArrayList done = new ArrayList();
			ICollection<string> col = s.SessionManager.GetAllDomains();
			foreach (string domain in col)
			{

			    string rootDomain = s.SessionManager.GetRootDomainName(domain);

				if (!done.Contains(rootDomain))
				{
					done.Add(rootDomain);
					var policySet = s.SessionManager.PoliciySet(rootDomain);
					foreach (Policy policy in policySet.ActualPolicies().Values)
					{
						if (!policy.ApplyByDefault && policy.PolicyType == Raldatro.DrareTro.Administration.Policies.PolicyTypes.JID)
						{
							try
							{
								s.SessionManager.AppendRoleToPolicyForDomain(rootDomain, policy, roleName);
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This creates a user by writing directly to the configured database
		/// </summary>
		/// <param name="userJID">The user to create</param>
        public static void CreateUser(JabberID userJID)
        {
            DataSet userinf = GatewayXMPPUsers.ReadGatewayXMPPUserByID(userJID.ToString());
            if (userinf.Tables[0].Rows.Count == 1)
            {
                return;
            }

            string dighash = Raldatro.DrareTro.Core.SASL.DigestMD5.DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(userJID.UserName, userJID.Server, "password");
            GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(userJID.ToString(), userJID.Server, userJID.UserName, userJID.UserName, "password", dighash, string.Empty, Constants.NullDateValue, Constants.NullDateValue);
        }

        /// <summary>
		/// Adds a specific role to a user via the database
		/// </summary>
		/// <param name="fullUserJID">The user to give the role to</param>
		/// <param name="roleName">The name of the role to add</param>
		public static void AddRoleToUserViaDatabase(JabberID fullUserJID, string roleName)
		{
			DataSet roles = Types.ReadRoleTypeByName(roleName, fullUserJID.Server);
			int roletypeid = 0;
			bool done = false;
			foreach (DataRow r in roles.Tables[0].Rows)
			{
				if (Convert.ToString(r["RoleTypeName"]).Equals(roleName))
				{
					roletypeid = Convert.ToInt32(r["RoleTypeID"]);
					done = true;
					break;
				}
			}
			if (!done)
			{
				//create it
				Types.CreateRoleType(roleName, fullUserJID.Server, true);
				roles = Types.ReadRoleTypeByName(roleName, fullUserJID.Server);
				foreach (DataRow r in roles.Tables[0].Rows)
				{
					if (Convert.ToString(r["RoleTypeName"]).Equals(roleName))
					{
						roletypeid = Convert.ToInt32(r["RoleTypeID"]);
						done = true;
						break;
					}
				}
				if (!done)
				{
					throw new Exception("Added role was not found on user");
				}
			}

			//create the user role if it does not exist yet
			bool userRoleExist = false;
			roles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(fullUserJID.ToString());
			foreach (DataRow r in roles.Tables[0].Rows)
			{
				if (Convert.ToInt32(r["RoleTypeID"]) == roletypeid)
				{
					userRoleExist = true;
					break;
				}
			}
			if (!userRoleExist)
			{
				XMPPUserRoles.CreateXMPPUserRole(fullUserJID.ToString(), roletypeid, DateTime.Now);
				done = false;
				roles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(fullUserJID.ToString());
				foreach (DataRow r in roles.Tables[0].Rows)
				{
					if (Convert.ToInt32(r["RoleTypeID"]) == roletypeid)
					{
						done = true;
						break;
					}
				}
				if (!done)
				{
					throw new Exception("Added role was not found on user");
				}

			}


		}
	}
}
