/*
 * Upgrades a configuration XML tree from version 0 to version 1. The constructor passes both
 * versions to the ConfigurationUpdateStep base, and UpdateApplyDefaults edits the root element's
 * document in place. It stamps fixed root attributes, retypes SASL negotiators by name, adds a
 * global buffer pool and one per listener, and adds a file transfer proxy gateway. Then, for each
 * domain, it trims the auth domain out of role names, inserts roster policies for the first named
 * role and appends a file transfer section that points at the proxy. Nothing is saved here.
 */
using System;
using System.Data.Common;
using System.Xml;
using Raldatro.DrareTro.Server.Utilities;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Base.Configuration;
using System.Net;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	//	Updates a version 0 configuration file to a version 1 configuration file.  
	//	This is the first version that had the concept of different configuration versions
	public class Configuration0To1 : ConfigurationUpdateStep
	{
		public Configuration0To1() : base(new Version(0, 0, 0, 0), new Version(1, 0, 0, 0)){}

		/// <summary>
		/// Every SetAttribute here replaces the value already on the root rather than merging with
		/// it, so trace and cache settings from a version 0 file are reset to these defaults.
		/// </summary>
		protected override void UpdateApplyDefaults(XmlElement root)
		{
			// The configversion written here matches the to-version passed in the constructor.
			root.SetAttribute("configversion", "1.0.0.0");
			root.SetAttribute("requireddatabaseversion", "21.0.0.0");	//	this version was introduced prior to specifying the required database version
			root.SetAttribute("datahelperassembly", "Raldatro.DrareTro.Server.ServerCore.dll");
			root.SetAttribute("datahelpertypename", "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper");
			// Both cache spans use the hh:mm:ss form, so 00:00:30 is thirty seconds.
			root.SetAttribute("usercachetimespan", "00:00:30");
			root.SetAttribute("rolecachetimespan", "00:00:30");
			root.SetAttribute("enabletrace", bool.FalseString);
			root.SetAttribute("tracelevel", "10");
			root.SetAttribute("tracepath", "trace.log");
			root.SetAttribute("allowmanagedrosters", bool.TrueString);
			root.SetAttribute("allowunmanagedrosters", bool.TrueString);

			// The XPath matches direct gateway children of the root whose type is the XMPP
			// gateway, and SelectSingleNode takes the first match, so a second such gateway would
			// not be updated.
			XmlElement xmppGatewayEle = (XmlElement)root.SelectSingleNode("gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.XMPPGateway']");
			// gccollectionfrequency is kept when it is already present, but storeofflinemessages
			// and broadcastresource below are always overwritten.
			if (xmppGatewayEle.Attributes["gccollectionfrequency"] == null)
				xmppGatewayEle.SetAttribute("gccollectionfrequency", "100");
			xmppGatewayEle.SetAttribute("storeofflinemessages", "True");
			xmppGatewayEle.SetAttribute("broadcastresource", "all resources");

			//	Replace unsupported negotiator types to supported types
			#region SASL negotiator type updates
			XmlNodeList gatewaySASLNegotiators = root.GetElementsByTagName("negotiator");
			// GetElementsByTagName searches all descendants, so negotiators under any gateway are
			// retyped, not only those under the XMPP gateway.
			foreach (XmlElement gatewaySASLNegotiator in gatewaySASLNegotiators)
			{
				string negotiatorName = gatewaySASLNegotiator.GetAttribute("name");
				// Names are compared upper-cased, so 'plain' and 'Plain' both match; a negotiator
				// whose name is none of these four keeps its existing type.
				switch (negotiatorName.ToUpper())
				{
					case "EXTERNAL":
						gatewaySASLNegotiator.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.SASL.ExternalAuthNegotiator");
						break;
					case "PLAIN":
						gatewaySASLNegotiator.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.PlainClientAuthNegotiator");
						break;
					case "DIGEST-MD5":
						gatewaySASLNegotiator.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.DigestMD5ClientAuthNegotiator");
						break;
					case "ANONYMOUS":
						gatewaySASLNegotiator.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.AnonymousClientAuthNegotiator");
						break;
				}
			}
			#endregion

			#region Explicitly add and Initialize Global Buffer Pool
			// Only a direct BufferPool child of the root is looked for. If there is none, one is
			// created and appended, and in either case its sizes are set to 100 initial, 4096
			// bytes and growth of 100.
			XmlElement gBufferPoolEle = (XmlElement)root.SelectSingleNode("BufferPool");
			if (gBufferPoolEle == null)
			{
				gBufferPoolEle = root.OwnerDocument.CreateElement("BufferPool");
				root.AppendChild(gBufferPoolEle);
			}
			gBufferPoolEle.SetAttribute("initialcount", "100");
			gBufferPoolEle.SetAttribute("buffersize", "4096");
			gBufferPoolEle.SetAttribute("growthcount", "100");

			#endregion


			XmlNodeList listenerEles = root.SelectNodes("listener");
			foreach (XmlElement listenerEle in listenerEles)
			{
				// The port is compared as exact text, so only '5222' gets the pool of 1000 initial
				// buffers growing by 1000; any other value, including a missing port, gets 100 and
				// 100, all with 4096-byte buffers.
				XmlElement bufferPoolEle = root.OwnerDocument.CreateElement("BufferPool");
				if (listenerEle.GetAttribute("port").Equals("5222"))
				{
					bufferPoolEle.SetAttribute("initialcount", "1000");
					bufferPoolEle.SetAttribute("buffersize", "4096");
					bufferPoolEle.SetAttribute("growthcount", "1000");
				}
				else
				{
					bufferPoolEle.SetAttribute("initialcount", "100");
					bufferPoolEle.SetAttribute("buffersize", "4096");
					bufferPoolEle.SetAttribute("growthcount", "100");
				}
				listenerEle.AppendChild(bufferPoolEle);
			}

			#region File Transfer Gateway using the Default Configuration

            // The proxy settings are built as a typed config object and written onto the XML
            // gateway element further down, rather than being set as attributes by hand.
            FileTransferProxyConfig config = new FileTransferProxyConfig();
            BufferPoolConfig defaultPoolConfig = new BufferPoolConfig();
            // The listener pool uses 65536-byte buffers, starting with 10 and growing by 10.
            defaultPoolConfig.BufferSize = 65536;
            defaultPoolConfig.GrowthCount = 10;
            defaultPoolConfig.InitialAllocationCount = 10;
            // IPAddress.Any listens on every local address; each domain's streamhost below
            // advertises the same port 1080.
            config.Listeners.Add(new FileTransferListenerConfig(IPAddress.Any, 1080, defaultPoolConfig));

			XmlElement gatewayEle = root.OwnerDocument.CreateElement("gateway");
			// The 'proxy' prefix matches the 'proxy.' host name that each domain's streamhost uses
			// below.
			gatewayEle.SetAttribute("prefix", "proxy");
			gatewayEle.SetAttribute("path", "Raldatro.DrareTro.Server.ServerCore.dll");
			gatewayEle.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy.FileTransferProxyComponent");
			gatewayEle.SetAttribute("configurationtype", "Raldatro.DrareTro.Server.ServerCore.Configuration.FileTransferProxyConfig");

			// GetProperties is given gatewayEle to fill from config, so the listener has to be
			// added to config.Listeners before this call.
			config.GetProperties(gatewayEle);
			root.AppendChild(gatewayEle);
			#endregion

			// Each domain that is a direct child of the root is handled on its own by the steps
			// below.
			XmlNodeList domainNodes = root.SelectNodes("domain");
			foreach (XmlElement domainEle in domainNodes)
			{
				#region Roster Defaults, requires policy node as first child

				// These domain-level roster flags match the root-level ones set above.
				domainEle.SetAttribute("allowmanagedrosters", bool.TrueString);
				domainEle.SetAttribute("allowunmanagedrosters", bool.TrueString);

				#endregion


				// Only domains whose UserManager uses the Active Directory config type have their
				// role names trimmed; other domains go straight to policy creation.
				XmlNode userMgrEle = domainEle.SelectSingleNode("UserManager[@configurationtypename='Raldatro.DrareTro.Server.ServerCore.Security.ActiveDirectoryUserManagerConfig']");
				if (userMgrEle != null)
				{
					string authDomain = ((XmlElement)userMgrEle).GetAttribute("authdomain");
					// Both patterns are lower-cased so they can be found in lower-cased role
					// names; for example, authdomain 'CORP' gives the prefix 'corp\' and the
					// suffix '@corp'.
					string authDomainText = string.Format("{0}\\", authDomain.ToLower());
					string domainNameText = string.Format("@{0}", authDomain.ToLower());

					#region Update existing role names

					// The roles are trimmed against the old authdomain value, which is replaced
					// with ConfigurationInstallOptions.GetActiveDirectoryDomain() only after this
					// loop.
					XmlNodeList roleNodes = domainEle.SelectNodes("policy/role");

					foreach (XmlElement roleEle in roleNodes)
					{
						string existingRoleName = roleEle.GetAttribute("name");
                        if (!existingRoleName.Equals(string.Empty))
                        {
                            string existingRoleNameLower = existingRoleName.ToLower();
                            // Trace: 'CORP\Admins' lower-cases to 'corp\admins', which contains
                            // 'corp\', so its first 5 characters are dropped, giving 'Admins';
                            // 'Admins@corp' contains '@corp', so its last 5 characters are
                            // dropped.
                            if (existingRoleNameLower.IndexOf(authDomainText) > -1)
                                existingRoleName = existingRoleName.Substring(authDomainText.Length);
                            else if (existingRoleNameLower.IndexOf(domainNameText) > -1)
                                existingRoleName = existingRoleName.Substring(0, existingRoleName.Length - domainNameText.Length);
                            // A role that matches neither pattern is written back unchanged.
                            roleEle.SetAttribute("name", existingRoleName);
                        }
					}

					((XmlElement)userMgrEle).SetAttribute("authdomain", ConfigurationInstallOptions.GetActiveDirectoryDomain());


					#endregion
				}

				#region create roster Policies
				//	make sure the HOST gets all roster permissions initially
				string topLevelRoleName = string.Empty;
				// The first role with a non-empty name under any policy of this domain receives
				// every roster permission; roles with empty names are skipped. This runs after the
				// trimming above, so it sees the trimmed name.
				XmlNodeList initialRoleNode = domainEle.SelectNodes("policy/role");
				foreach (XmlElement ele in initialRoleNode)
				{
					topLevelRoleName = ele.GetAttribute("name");
					if (!topLevelRoleName.Equals(string.Empty))
						break;
				}
				// If no policy role has a name, no roster policies are added for this domain.
				if (!topLevelRoleName.Equals(string.Empty))
				{
					AppendPolicyNode("register_change_passwords", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_create", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_delete", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_modify_global", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_modify_members", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_modify_owners", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_modify", topLevelRoleName, domainEle);
					AppendPolicyNode("retrieve_managed_groups", topLevelRoleName, domainEle);
					AppendPolicyNode("rostergroup_enumerate", topLevelRoleName, domainEle);
				}
				#endregion

				#region Setup Domain File Transfer
				// Each domain gets a FileTransfer section with the proxy enabled, pointing at the
				// proxy gateway added above.
				XmlElement fileTransferEle = domainEle.OwnerDocument.CreateElement("FileTransfer");
				fileTransferEle.SetAttribute("assemblypath", "Raldatro.DrareTro.Server.ServerCore.dll");
				fileTransferEle.SetAttribute("configurationtype", "Raldatro.DrareTro.Server.ServerCore.Configuration.FileTransferDomainConfig");
				fileTransferEle.SetAttribute("enabled", "True");
				fileTransferEle.SetAttribute("proxyenabled", "True");

				// Both elements are created in the bytestreams namespace, so they serialize with
				// that xmlns instead of the document's default namespace.
				XmlElement streamHostsEle = fileTransferEle.OwnerDocument.CreateElement("ProxyStreamHosts", "http://jabber.org/protocol/bytestreams");
				XmlElement streamHostEle = fileTransferEle.OwnerDocument.CreateElement("streamhost", "http://jabber.org/protocol/bytestreams");

				// For example, a domain named 'd' gives host and jid 'proxy.d', and a domain with
				// no name attribute gives 'proxy.'.
				string hostName = string.Format("proxy.{0}", domainEle.GetAttribute("name"));			
				streamHostEle.SetAttribute("host", hostName);
				streamHostEle.SetAttribute("port", "1080");
				streamHostEle.SetAttribute("jid", hostName);

				streamHostsEle.AppendChild(streamHostEle);
				fileTransferEle.AppendChild(streamHostsEle);

				domainEle.AppendChild(fileTransferEle);
				#endregion
			}



		}

		/// <summary>
		/// Builds a policy element holding a single named role child and inserts it before the
		/// domain's first UserManager child. InsertBefore with a null reference node appends at the
		/// end, so a domain without a UserManager still gets the policy.
		/// </summary>
		private void AppendPolicyNode(string policyName, string roleName, XmlElement domainEle)
		{
			XmlElement policyEle = domainEle.OwnerDocument.CreateElement("policy");
			policyEle.SetAttribute("name", policyName);
			policyEle.AppendChild(domainEle.OwnerDocument.CreateElement("role"));

			// The indexer returns the first child element named role, which is the one just
			// appended.
			policyEle["role"].SetAttribute("name", roleName);

			XmlNode refNode = domainEle.SelectSingleNode("UserManager");
			domainEle.InsertBefore(policyEle, refNode);
		}

	}
}
