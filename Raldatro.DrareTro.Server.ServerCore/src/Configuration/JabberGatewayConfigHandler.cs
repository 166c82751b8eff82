/*
 * Reads and writes the Jabber gateway's configuration section as an
 * IConfigurationSectionHandlerWriter, converting between JabberGatewayConfig and XML. Serialize
 * takes a freshly parsed copy of a skeleton document, makes sure its root holds a jabbergateway
 * element, and writes the config's values into feature children there. Create goes the other way,
 * filling a new JabberGatewayConfig from a section element. Both handle only jep12, jep49, jep50,
 * jep77, jep78, jep90 and jep92. On write the other features stay as the skeleton has them, and on
 * read they keep the constructor defaults.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Microsoft.ApplicationBlocks.ConfigurationManagement;


namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class JabberGatewayConfigHandler : IConfigurationSectionHandlerWriter
	{
        
		/// <summary>
		/// Loaded once per handler by Tools.GetXMLSkeleton from this assembly under the given name.
		/// The text itself is never modified, because XMLSkeleton parses a new document from it on
		/// each access.
		/// </summary>
		private string _XMLSkeleton = Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration.JabberGatewayConfig.xml", typeof(JabberGatewayConfigHandler).Assembly);
        /// <summary>
        /// Returns section xml node containing config objects.
        /// </summary>
        /// <param name="value">Config object.</param>
        /// <returns>Xml node or nodes representing config objects.</returns>
        public XmlNode Serialize(object value)
        {
            // The cast throws InvalidCastException for any other type. A null value passes the
            // cast and then throws at the first property read.
            var config = (JabberGatewayConfig)value;

            // Each call works on its own freshly parsed copy, so edits made here never carry into
            // a later call.
            XmlDocument document = XMLSkeleton;
            XmlElement resultElement = document.DocumentElement;
            XmlNode gatewayElement;
            // The container is added only if the skeleton lacks one; later steps look it up again
            // through the indexer rather than using gatewayElement.
            if (resultElement["jabbergateway"] == null)
            {
                gatewayElement = resultElement.OwnerDocument.CreateElement("jabbergateway");
                resultElement.AppendChild(gatewayElement);
            }

            // Features use find-or-create and then overwrite enabled and description. jep08 and
            // jep54 are not written, so they come out exactly as the skeleton has them, or not at
            // all.
            XmlElement jep12Element;
            jep12Element = resultElement["jabbergateway"]["jep12"];
            if (jep12Element == null)
            {
                jep12Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep12");
                resultElement["jabbergateway"].AppendChild(jep12Element);
            }
            // A default config writes enabled="True" here, from bool.ToString.
            jep12Element.SetAttribute("enabled", config.JEP12Enabled.ToString());
            jep12Element.SetAttribute("description", "iq:last handling");
            
            XmlElement jep49Element;
            jep49Element = resultElement["jabbergateway"]["jep49"];
            if (jep49Element == null)
            {
                jep49Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep49");
                resultElement["jabbergateway"].AppendChild(jep49Element);
            }
            jep49Element.SetAttribute("enabled", config.JEP49Enabled.ToString());
            jep49Element.SetAttribute("description", "private xml storage");

            XmlElement jep50Element;
            jep50Element = resultElement["jabbergateway"]["jep50"];
            if (jep50Element == null)
            {
                jep50Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep50");
                resultElement["jabbergateway"].AppendChild(jep50Element);
            }
            jep50Element.SetAttribute("enabled", config.JEP50Enabled.ToString());
            jep50Element.SetAttribute("description", "ad-hoc commands");

           XmlElement jep77Element;
            jep77Element = resultElement["jabbergateway"]["jep77"];
            if (jep77Element == null)
            {
                jep77Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep77");
                resultElement["jabbergateway"].AppendChild(jep77Element);
            }

            // RemoveAll drops every attribute and child the skeleton gave jep77, so exactly the
            // seven attributes set below remain.
            jep77Element.RemoveAll();
            jep77Element.SetAttribute("enabled", config.JEP77Enabled.ToString());
            jep77Element.SetAttribute("description", "in-band registration");
            jep77Element.SetAttribute("enablepasswordchange", config.JEP77EnablePasswordChange.ToString());
            jep77Element.SetAttribute("enableremove", config.JEP77EnableRemove.ToString());
            jep77Element.SetAttribute("streamencryptionrequired", config.JEP77StreamEncryptionRequired.ToString());
            jep77Element.SetAttribute("redirectonregister",config.JEP77RedirectOnRegister.ToString());
            jep77Element.SetAttribute("redirectonregistertarget",config.JEP77RedirectOnRegisterTarget);
                  
            XmlElement jep78Element;
            jep78Element = resultElement["jabbergateway"]["jep78"];
              if (jep78Element == null)
            {
                  jep78Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep78");
                  resultElement["jabbergateway"].AppendChild(jep78Element);
            }

             // jep78 is cleared the same way and ends with only enabled and description.
             jep78Element.RemoveAll();
            jep78Element.SetAttribute("enabled", config.JEP78Enabled.ToString());
            jep78Element.SetAttribute("description", "non-sasl authentication");
                    
            XmlElement jep90Element;
            jep90Element = resultElement["jabbergateway"]["jep90"];
              if (jep90Element == null)
            {
                  jep90Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep90");
                  resultElement["jabbergateway"].AppendChild(jep90Element);
            }
            jep90Element.SetAttribute("enabled", config.JEP90Enabled.ToString());
            jep90Element.SetAttribute("description", "iq:time handling");

          XmlElement jep92Element;
            jep92Element = resultElement["jabbergateway"]["jep92"];
              if (jep92Element == null)
            {
                  jep92Element = resultElement["jabbergateway"].OwnerDocument.CreateElement("jep92");
                  resultElement["jabbergateway"].AppendChild(jep92Element);
            }
            jep92Element.SetAttribute("enabled", config.JEP92Enabled.ToString());
            jep92Element.SetAttribute("description", "iq:version handling");

            // Returns the skeleton's root element, not the jabbergateway element, still attached
            // to the document parsed for this call.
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
            // Starts from the constructor defaults, so features this method never reads keep them:
            // jep08, jep54 and jep199 on, jep171 off.
            JabberGatewayConfig gatewayConfig = new JabberGatewayConfig();
            // Throws InvalidCastException when section is not an element.
            XmlElement resultElement = (XmlElement)section;
            // A section with no jabbergateway child returns those defaults untouched, so most
            // features end up on. Once the child exists, each missing feature element below turns
            // that feature off.
            if(resultElement["jabbergateway"] == null)
                return gatewayConfig;

                XmlElement jep12Element;
            jep12Element = resultElement["jabbergateway"]["jep12"];
              // Absence means off for every feature read here, including jep50, which
              // SetProperties in JabberGatewayConfig treats as on when its element is missing.
              if (jep12Element == null)
            {
                gatewayConfig.JEP12Enabled = false;
            }
            else
            {
               gatewayConfig.JEP12Enabled = XMLNodeUtilities.GetBooleanAttribute(jep12Element, "enabled");
            }
            XmlElement jep49Element;
            jep49Element = resultElement["jabbergateway"]["jep49"];
              if (jep49Element == null)
            {
                gatewayConfig.JEP49Enabled = false;
            }
            else
            {
                gatewayConfig.JEP49Enabled =XMLNodeUtilities.GetBooleanAttribute(jep49Element, "enabled");
            }
           XmlElement jep50Element;
            jep50Element = resultElement["jabbergateway"]["jep50"];
              if (jep50Element == null)
            {
                gatewayConfig.JEP50Enabled = false;
            }
            else
            {
                gatewayConfig.JEP50Enabled =XMLNodeUtilities.GetBooleanAttribute(jep50Element, "enabled");
            }

            XmlElement jep77Element;
            jep77Element = resultElement["jabbergateway"]["jep77"];
              // Only JEP77Enabled is cleared when jep77 is missing. The sub-options keep the
              // constructor defaults, with password change and remove on and encryption and
              // redirect off.
              if (jep77Element == null)
            {
                gatewayConfig.JEP77Enabled = false;
            }
            else
            {
                gatewayConfig.JEP77Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enabled");
                gatewayConfig.JEP77EnablePasswordChange=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enablepasswordchange");
                  gatewayConfig.JEP77EnableRemove=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enableremove");
                  gatewayConfig.JEP77StreamEncryptionRequired=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "streamencryptionrequired");
                  gatewayConfig.JEP77RedirectOnRegister=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "redirectonregister");
                  // GetAttribute gives an empty string for an absent attribute, so the target is
                  // never null here.
                  gatewayConfig.JEP77RedirectOnRegisterTarget =jep77Element.GetAttribute("redirectonregistertarget");
            }

            XmlElement jep78Element;
            jep78Element = resultElement["jabbergateway"]["jep78"];
              if (jep78Element == null)
            {
                gatewayConfig.JEP78Enabled = false;
            }
            else
            {
                    gatewayConfig.JEP78Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(jep78Element, "enabled");
            }

            XmlElement jep90Element;
            jep90Element = resultElement["jabbergateway"]["jep90"];
              if (jep90Element == null)
            {
                gatewayConfig.JEP90Enabled = false;
            }
            else
            {
                  gatewayConfig.JEP90Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(jep90Element, "enabled");
            }

            XmlElement jep92Element;
            jep92Element = resultElement["jabbergateway"]["jep92"];
              if (jep92Element == null)
            {
                gatewayConfig.JEP92Enabled = false;
            }
            else
            {
                  gatewayConfig.JEP92Enabled = 
                XMLNodeUtilities.GetBooleanAttribute(jep92Element, "enabled");
            }
          
            return gatewayConfig;
        }

		/// <summary>
		/// Parses _XMLSkeleton on every get and returns a new document each time; LoadXml throws
		/// XmlException if the skeleton text is not well-formed.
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
