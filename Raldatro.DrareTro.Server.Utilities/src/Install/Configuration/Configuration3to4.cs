using System;
using System.Xml;

using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
	/// <summary>
	/// Changes to version 4.0.0 of the configuration file.
	/// </summary>
	public class Configuration3to4 : ConfigurationUpdateStep
	{
		/// <summary>
		/// Easy constructor excepts parameters.
		/// </summary>
		public Configuration3to4() : base( new Version(3,0,0,0), new Version(4,0,0,0))
		{}

		/// <summary>
		/// Update the configuration from 3.0 to 4.0
		/// </summary>
		/// <param name="root"></param>
		protected override void UpdateApplyDefaults(XmlElement root)
		{
			//The config version must now be set to 4.0.0.0
			root.SetAttribute( "configversion","4.0.0.0");

			//The databaseversion must now be set to 24.0.0.0
			root.SetAttribute("requireddatabaseversion", "24.0.0.0");

			//
			// Setup the connection pooling that's needed by SqlClient
			// Changes are necessary to all the connection strings named:
			// connectionstring AND archiveconnectionstring
			string connStr = root.GetAttribute("connectionstring");
			//need to remove the min and max pool sizes as the now cause SqlClient to crash and burn
			connStr = connStr.Replace("min pool size=5;", String.Empty);
			// The forms with a trailing ";" are removed first, so the bare forms only catch a
			// setting at the end of the string. For example, "a=1;min pool size=5;max pool
			// size=5;b=2" becomes "a=1;b=2". Only the value 5 is matched.
			connStr = connStr.Replace("min pool size=5", String.Empty);
			connStr = connStr.Replace("max pool size=5;", String.Empty);
			connStr = connStr.Replace("max pool size=5", String.Empty);
			// The three-semicolon run is collapsed first, then the double. A run of four becomes
			// ";;" and then ";".
			connStr = connStr.Replace(";;;",";");
			connStr = connStr.Replace(";;",";");
			root.SetAttribute("connectionstring", connStr );

			CompressionConfig compConfig = CompressionConfig.GetDefaultConfig();

			compConfig.GetProperties(root);

			// The cleaned main connection string is reused for the archive database, and a
			// separator is added before the appended text when one is missing.
			string archiveConnStr = connStr;
			if (archiveConnStr.Length > 0 && !archiveConnStr.EndsWith(";"))
				archiveConnStr += ";";
			root.SetAttribute("archiveconnectionstring", archiveConnStr + "MultipleActiveResultSets=True");

			//
			// Update the gateways
			// Both Pub/Sub and MUC gateways need the connection 
			// string updated AND the "requireddatabaseversion" set
			// to 24.0.0.0
			// 
			XmlNodeList gatewayNodes = root.SelectNodes("gateway[@type='Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PubSubGateway']");

			// Only gateways whose type attribute matches this exact full type name are changed.
			foreach(XmlElement gateway in gatewayNodes)
			{
				//set the database version
				gateway.SetAttribute("requireddatabaseversion", "24.0.0.0");
                
				string strgConn = gateway.GetAttribute("connectionstring");
				//need to remove the min and max pool sizes as the now cause SqlClient to crash and burn
				strgConn = strgConn.Replace("min pool size=5;", String.Empty);
				strgConn = strgConn.Replace("min pool size=5", String.Empty);
				strgConn = strgConn.Replace("max pool size=5;", String.Empty);
				strgConn = strgConn.Replace("max pool size=5", String.Empty);
				// Three passes of ";;" reduce a run of up to nine semicolons to one.
				strgConn = strgConn.Replace(";;",";");
				strgConn = strgConn.Replace(";;",";");
				strgConn = strgConn.Replace(";;",";");

				//set the connection string
				gateway.SetAttribute("connectionstring", strgConn );

				//set the database version
				gateway.SetAttribute("requireddatabaseversion", "24.0.0.0");
			}
			
			// MUC gateways get the same pool-size cleanup and the same required database version
			// as the Pub/Sub gateways.
			XmlNodeList mucGwNodes = root.SelectNodes("gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway']");

			foreach(XmlElement gateway in mucGwNodes)
			{
				//set the database version
				gateway.SetAttribute("requireddatabaseversion", "24.0.0.0");

				string strgConn = gateway.GetAttribute("connectionstring");
				//need to remove the min and max pool sizes as the now cause SqlClient to crash and burn
				strgConn = strgConn.Replace("min pool size=5;", String.Empty);
				strgConn = strgConn.Replace("min pool size=5", String.Empty);
				strgConn = strgConn.Replace("max pool size=5;", String.Empty);
				strgConn = strgConn.Replace("max pool size=5", String.Empty);
				strgConn = strgConn.Replace(";;",";");
				strgConn = strgConn.Replace(";;",";");
				strgConn = strgConn.Replace(";;",";");

				//set the connection string
				gateway.SetAttribute("connectionstring", strgConn );

				//set the database version
				gateway.SetAttribute("requireddatabaseversion", "24.0.0.0");
			}
			
			
			// Pub/Sub Domain Specific
			// 
			XmlNodeList domainsNodes = root.SelectNodes("domain");
			
			// One default config is shared and written into every domain.
			PublishSubscribeDomainConfig pConfig = PublishSubscribeDomainConfig.GetDefaultConfig();
			foreach(XmlElement domainNode in domainsNodes)
			{
				// The element is appended without checking for an existing one, so applying this
				// step twice gives a domain two PublishSubscribe children.
				XmlElement pElem = domainNode.OwnerDocument.CreateElement( "PublishSubscribe" );
				domainNode.AppendChild( pElem );
				
				pConfig.GetProperties(pElem);
				
				// Compression is switched off on every domain, whatever value it had before.
				domainNode.SetAttribute( "allowcompression", bool.FalseString);
				
			}
			
		}

	}
}
