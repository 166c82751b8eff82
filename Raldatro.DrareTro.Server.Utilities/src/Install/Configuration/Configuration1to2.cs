/*
 * Upgrades a version 1 configuration tree to version 2. It restamps the root's version and data
 * helper attributes and strips the OLE DB provider clause from the connection strings of the root
 * and of each multi-user chat gateway. It appends a default MultiUserChat section to every domain.
 * It adds SPNEGO and NTLM as negotiators under each XMPP gateway's sasl element and as mechanisms
 * under each Active Directory user manager's auth element. Those last additions are skipped when
 * an entry of the same type or text already exists.
 */
using System;
using System.Data.Common;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using System.Xml;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	public class Configuration1To2 : ConfigurationUpdateStep
	{
		public Configuration1To2() : base(new Version(1, 0, 0, 0), new Version(2, 0, 0, 0)){}

		protected override void UpdateApplyDefaults(XmlElement root)
		{
            #region Root Attribute updates
            root.SetAttribute("configversion", "2.0.0.0");
            root.SetAttribute("requireddatabaseversion", "22.0.0.0");

            root.SetAttribute("datahelperassembly", "Raldatro.DrareTro.Server.ServerCore.dll");
            root.SetAttribute("datahelpertypename", "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper");
            // The same data helper version is also written onto each multi-user chat gateway
            // below.
            root.SetAttribute("datahelpertypeversion", "MSSQLServer2000");

            string connectionString = root.GetAttribute("connectionstring");
            //remove provider=...
            connectionString = connectionString.Replace("Provider=SQLOLEDB;", string.Empty);
            // The form with the trailing semicolon is removed first, so its separator goes with
            // it, and the second call catches a clause at the end of the string; for example,
            // 'Provider=SQLOLEDB;Data Source=x' becomes 'Data Source=x'. Replace is
            // case-sensitive, so only this exact casing is removed.
            connectionString = connectionString.Replace("Provider=SQLOLEDB", string.Empty);
            root.SetAttribute("connectionstring", connectionString);

            #endregion

            #region MUC Updates
            //Edit existing MUC ELement
            XmlNodeList mucGateways = root.SelectNodes("gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway']");
            foreach (XmlElement mucGateway in mucGateways)
            {
                // Each multi-user chat gateway loses its public attribute and gets the same data
                // helper settings as the root, with required database version 22.0.0.0.
                if (mucGateway.HasAttribute("public")) mucGateway.RemoveAttribute("public");

                mucGateway.SetAttribute("datahelperassembly", "Raldatro.DrareTro.Server.ServerCore.dll");
                mucGateway.SetAttribute("datahelpertypename", "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper");
                mucGateway.SetAttribute("datahelpertypeversion", "MSSQLServer2000");
                mucGateway.SetAttribute("requireddatabaseversion", "22.0.0.0");

                #region ConnectionString Manipulation
                string mucConnectionString = mucGateway.GetAttribute("connectionstring");

                //remove provider=...
                mucConnectionString = mucConnectionString.Replace("Provider=SQLOLEDB;", string.Empty);
                // This is the same two-pass provider removal that is applied to the root
                // connection string.
                mucConnectionString = mucConnectionString.Replace("Provider=SQLOLEDB", string.Empty);

                mucGateway.SetAttribute("connectionstring", mucConnectionString);
                #endregion
            }
            #endregion

            XmlNodeList domainNodes = root.SelectNodes("domain");
            // One default config object is created once and written into a new MultiUserChat
            // element under each domain.
            MultiUserChatDomainConfig defMUCConfig = 
                MultiUserChatDomainConfig.GetDefaultConfig();
            foreach (XmlElement domainEle in domainNodes)
            {
                //add MUC Component
                XmlElement mucCompEle = domainEle.OwnerDocument.CreateElement("MultiUserChat");
                domainEle.AppendChild(mucCompEle);
                defMUCConfig.GetProperties(mucCompEle);
            }

			//	Add the SPNEGO and NTLM negotiators where missing
			#region SASL updates
			XmlNodeList saslGatewaySASLElements = root.SelectNodes("gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.XMPPGateway']/sasl");
			// The XPath selects sasl children of XMPP gateways that are direct children of the
			// root. Negotiators are found by type, so an existing SPNEGO or NTLM entry under a
			// different name still counts as present.
			foreach (XmlElement saslGatewaySASl in saslGatewaySASLElements)
			{
                //	SPNEGO
                if (saslGatewaySASl.SelectSingleNode("negotiator[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.SPNEGOClientAuthNegotiator']") == null)
                {
                    XmlElement negotiatorSPNEGOEle = saslGatewaySASl.OwnerDocument.CreateElement("negotiator");
                    negotiatorSPNEGOEle.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.SPNEGOClientAuthNegotiator");
                    negotiatorSPNEGOEle.SetAttribute("name", "SPNEGO");

                    saslGatewaySASl.AppendChild(negotiatorSPNEGOEle);
                }

				//	NTLM
				if (saslGatewaySASl.SelectSingleNode("negotiator[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.NTLMClientAuthNegotiator']") == null)
				{
					XmlElement negotiatorNTLMEle = saslGatewaySASl.OwnerDocument.CreateElement("negotiator");
					negotiatorNTLMEle.SetAttribute("type", "Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL.NTLMClientAuthNegotiator");
					negotiatorNTLMEle.SetAttribute("name", "NTLM");

					saslGatewaySASl.AppendChild(negotiatorNTLMEle);
				}
			}

			#endregion

			#region User Manager auth update

			XmlNodeList uAuths = root.SelectNodes("domain/UserManager[@configurationtypename='Raldatro.DrareTro.Server.ServerCore.Security.ActiveDirectoryUserManagerConfig']/auth");

			foreach (XmlElement uAuth in uAuths)
			{
				#region	Add NTLM Element
				// text() is compared exactly, so only a mechanism whose whole text is 'NTLM'
				// counts as already present.
				if (uAuth.SelectSingleNode("mechanism[text()='NTLM']") == null)
				{
					XmlElement ntlmMechanismEle = uAuth.OwnerDocument.CreateElement("mechanism");
					ntlmMechanismEle.InnerText = "NTLM";
					uAuth.AppendChild(ntlmMechanismEle);
				}
				#endregion

				#region	Add SPNEGO Element
				if (uAuth.SelectSingleNode("mechanism[text()='SPNEGO']") == null)
				{
					XmlElement spnegoMechanismEle = uAuth.OwnerDocument.CreateElement("mechanism");
					spnegoMechanismEle.InnerText = "SPNEGO";
					uAuth.AppendChild(spnegoMechanismEle);
				}
				#endregion
			}
			#endregion

        }
    }
}
