using System.Xml;
using Raldatro.DrareTro.Base;
using Microsoft.ApplicationBlocks.ConfigurationManagement;


namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	/// <summary>
	/// Section handler for the configuration block. Create reads a section into a
	/// JabberGatewayConfig, and Serialize writes one back onto the embedded XML skeleton.
	/// </summary>
	public class JabberGatewayConfigHandler : IConfigurationSectionHandlerWriter
	{
        
		/// <summary>
		/// The skeleton text is loaded once per handler instance from an embedded resource.
		/// XMLSkeleton parses a new document from it on every call.
		/// </summary>
		private string _XMLSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.JabberGatewayConfig.xml", typeof(JabberGatewayConfigHandler).Assembly);
        /// <summary>
        /// Returns section xml node containing config objects.
        /// </summary>
        /// <param name="value">Config object.</param>
        /// <returns>Xml node or nodes representing config objects.</returns>
        public XmlNode Serialize(object value)
        {
            // The cast throws InvalidCastException if value is not a JabberGatewayConfig.
            var config = (JabberGatewayConfig)value;

            // Each call gets its own parsed copy of the skeleton, so edits here never reach other
            // callers or the cached text.
            XmlDocument document = XMLSkeleton;
            XmlElement resultElement = document.DocumentElement;
            XmlNode gatewayElement;
            // Adds the container if the skeleton lacks it. The local gatewayElement is only
            // assigned on this path, so later code looks the container up by name instead of using
            // it.
            if (resultElement["jabbergateway"] == null)
            {
                gatewayElement = resultElement.OwnerDocument.CreateElement("jabbergateway");
                resultElement.AppendChild(gatewayElement);
            }

            // Only the extensions handled below are written. Any other element already in the
            // skeleton keeps whatever the skeleton holds.
            XmlElement trepElement2;
            trepElement2 = resultElement["jabbergateway"]["jep12"];
            if (trepElement2 == null)
            {
                trepElement2 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep12");
                resultElement["jabbergateway"].AppendChild(trepElement2);
            }
            trepElement2.SetAttribute("enabled", config.JEP12Enabled.ToString());
            trepElement2.SetAttribute("description", "iq:last handling");
            
            XmlElement trepElement3;
            trepElement3 = resultElement["jabbergateway"]["jep49"];
            if (trepElement3 == null)
            {
                trepElement3 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep49");
                resultElement["jabbergateway"].AppendChild(trepElement3);
            }
            trepElement3.SetAttribute("enabled", config.JEP49Enabled.ToString());
            trepElement3.SetAttribute("description", "private xml storage");

            XmlElement trepElement4;
            trepElement4 = resultElement["jabbergateway"]["jep50"];
            if (trepElement4 == null)
            {
                trepElement4 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep50");
                resultElement["jabbergateway"].AppendChild(trepElement4);
            }
            trepElement4.SetAttribute("enabled", config.JEP50Enabled.ToString());
            trepElement4.SetAttribute("description", "ad-hoc commands");

           XmlElement trepElement6;
            trepElement6 = resultElement["jabbergateway"]["jep77"];
            if (trepElement6 == null)
            {
                trepElement6 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep77");
                resultElement["jabbergateway"].AppendChild(trepElement6);
            }

            // RemoveAll clears the skeleton's attributes on this element, so the output holds
            // exactly the attributes set below.
            trepElement6.RemoveAll();
            trepElement6.SetAttribute("enabled", config.JEP77Enabled.ToString());
            trepElement6.SetAttribute("description", "in-band registration");
            trepElement6.SetAttribute("enablepasswordchange", config.JEP77EnablePasswordChange.ToString());
            trepElement6.SetAttribute("enableremove", config.JEP77EnableRemove.ToString());
            trepElement6.SetAttribute("streamencryptionrequired", config.JEP77StreamEncryptionRequired.ToString());
            trepElement6.SetAttribute("redirectonregister",config.JEP77RedirectOnRegister.ToString());
            trepElement6.SetAttribute("redirectonregistertarget",config.JEP77RedirectOnRegisterTarget);
                  
            XmlElement trepElement7;
            trepElement7 = resultElement["jabbergateway"]["jep78"];
              if (trepElement7 == null)
            {
                  trepElement7 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep78");
                  resultElement["jabbergateway"].AppendChild(trepElement7);
            }

             // RemoveAll clears this element before its two attributes are set again.
             trepElement7.RemoveAll();
            trepElement7.SetAttribute("enabled", config.JEP78Enabled.ToString());
            trepElement7.SetAttribute("description", "non-sasl authentication");
                    
            XmlElement trepElement8;
            trepElement8 = resultElement["jabbergateway"]["jep90"];
              if (trepElement8 == null)
            {
                  trepElement8 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep90");
                  resultElement["jabbergateway"].AppendChild(trepElement8);
            }
            trepElement8.SetAttribute("enabled", config.JEP90Enabled.ToString());
            trepElement8.SetAttribute("description", "iq:time handling");

          XmlElement trepElement9;
            trepElement9 = resultElement["jabbergateway"]["jep92"];
              if (trepElement9 == null)
            {
                  trepElement9 = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep92");
                  resultElement["jabbergateway"].AppendChild(trepElement9);
            }
            trepElement9.SetAttribute("enabled", config.JEP92Enabled.ToString());
            trepElement9.SetAttribute("description", "iq:version handling");

            // Returns the document element of the skeleton, which includes the "jabbergateway"
            // child, rather than the gateway element itself.
            return resultElement;
        }

        /// <summary>
        /// Deserializes section xml node into a config object.
        /// </summary>
        /// <param name="parent">Current config object (not for root sections).</param>
        /// <param name="configContext">Configuration context object.</param>
        /// <param name="section">Section XML node with config data.</param>
        /// <returns>Config object.</returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Starts from the class defaults, so any value not read below keeps its initial
            // setting.
            JabberGatewayConfig gatewayConfig = new JabberGatewayConfig();
            XmlElement resultElement = (XmlElement)section;
            // Without a "jabbergateway" element, every extension keeps its default rather than
            // being turned off.
            if(resultElement["jabbergateway"] == null)
                return gatewayConfig;

                XmlElement trepElement2;
            trepElement2 = resultElement["jabbergateway"]["jep12"];
              if (trepElement2 == null)
            {
                // Once the container exists, a missing extension element means the extension is
                // off.
                gatewayConfig.JEP12Enabled = false;
            }
            else
            {
               gatewayConfig.JEP12Enabled = XMLNodeUtilities.GetBooleanAttribute(trepElement2, "enabled");
            }
            XmlElement trepElement3;
            trepElement3 = resultElement["jabbergateway"]["jep49"];
              if (trepElement3 == null)
            {
                gatewayConfig.JEP49Enabled = false;
            }
            else
            {
                gatewayConfig.JEP49Enabled =XMLNodeUtilities.GetBooleanAttribute(trepElement3, "enabled");
            }
           XmlElement trepElement4;
            trepElement4 = resultElement["jabbergateway"]["jep50"];
              if (trepElement4 == null)
            {
                // Here a missing jep50 element means off, while JabberGatewayConfig.SetProperties
                // treats the same case as on.
                gatewayConfig.JEP50Enabled = false;
            }
            else
            {
                gatewayConfig.JEP50Enabled =XMLNodeUtilities.GetBooleanAttribute(trepElement4, "enabled");
            }

            XmlElement trepElement6;
            trepElement6 = resultElement["jabbergateway"]["jep77"];
              if (trepElement6 == null)
            {
                // When the jep77 element is absent, only the enabled flag is set; the registration
                // options stay at their defaults.
                gatewayConfig.JEP77Enabled = false;
            }
            else
            {
                gatewayConfig.JEP77Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(trepElement6, "enabled");
                gatewayConfig.JEP77EnablePasswordChange=XMLNodeUtilities.GetBooleanAttribute(trepElement6, "enablepasswordchange");
                  gatewayConfig.JEP77EnableRemove=XMLNodeUtilities.GetBooleanAttribute(trepElement6, "enableremove");
                  gatewayConfig.JEP77StreamEncryptionRequired=XMLNodeUtilities.GetBooleanAttribute(trepElement6, "streamencryptionrequired");
                  gatewayConfig.JEP77RedirectOnRegister=XMLNodeUtilities.GetBooleanAttribute(trepElement6, "redirectonregister");
                  gatewayConfig.JEP77RedirectOnRegisterTarget =trepElement6.GetAttribute("redirectonregistertarget");
            }

            XmlElement trepElement7;
            trepElement7 = resultElement["jabbergateway"]["jep78"];
              if (trepElement7 == null)
            {
                gatewayConfig.JEP78Enabled = false;
            }
            else
            {
                    gatewayConfig.JEP78Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(trepElement7, "enabled");
            }

            XmlElement trepElement8;
            trepElement8 = resultElement["jabbergateway"]["jep90"];
              if (trepElement8 == null)
            {
                gatewayConfig.JEP90Enabled = false;
            }
            else
            {
                  gatewayConfig.JEP90Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(trepElement8, "enabled");
            }

            XmlElement trepElement9;
            trepElement9 = resultElement["jabbergateway"]["jep92"];
              if (trepElement9 == null)
            {
                gatewayConfig.JEP92Enabled = false;
            }
            else
            {
                  gatewayConfig.JEP92Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(trepElement9, "enabled");
            }
          
            return gatewayConfig;
        }

		/// <summary>
		/// Returns a newly parsed document on every access, so a caller may modify it freely.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument Doc = new XmlDocument();
				Doc.LoadXml(_XMLSkeleton);
				return Doc;
			}
		}


	}
}
