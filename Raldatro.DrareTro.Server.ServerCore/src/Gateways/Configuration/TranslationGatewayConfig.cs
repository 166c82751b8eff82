/*
 * Holds the path and type of an automated translation service for the translation gateway, and
 * moves them between XML and two string fields. SetProperties reads them from a service element
 * directly under the document element of an XML string, while AppendProperties writes them under a
 * translationgateway child of the given element. Both fields start empty, so a value never read is
 * written out as an empty attribute.
 */
using System.Xml;

using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Translation;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration
{    
    [Traceable(TraceLevel.Info)]
    public class TranslationGatewayConfig : GatewayConfig
    {
        public const string DEFAULT_PREFIX = "translation";

        private string _automatedTranslationPath = string.Empty;
        private string _automatedTranslationType = string.Empty;
                 
        /// <summary>
        /// The base receives the prefix, the assembly file name, and the full type names of the
        /// gateway and of this config class.
        /// </summary>
        public TranslationGatewayConfig() : base(DEFAULT_PREFIX, "Raldatro.DrareTro.Server.ServerCore.dll", typeof(Translation.TranslationGateway).FullName, typeof(TranslationGatewayConfig).FullName)
        {
        }

        public string AutomatedTranslationPath
        {
            get { return _automatedTranslationPath; }
            set { _automatedTranslationPath = value; }
        }
        public string AutomatedTranslationType
        {
            get { return _automatedTranslationType; }
            set { _automatedTranslationType = value; }
        }
                
        /// <summary>
        /// Reads only the path and type attributes of the service child. An attribute that is
        /// absent leaves the current value unchanged. Malformed XML throws from LoadXml.
        /// </summary>
        public override void SetProperties(string xml)
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(xml);
            XmlElement gatewayEle = d.DocumentElement;

            // The XmlElement indexer returns the first child element with that name, or null, so a
            // missing service element leaves both fields as they were.
            XmlElement serviceElem = gatewayEle["service"];

            if (serviceElem != null)
            {
                if(serviceElem.HasAttribute("path"))
                    _automatedTranslationPath = serviceElem.GetAttribute("path");               

                if (serviceElem.HasAttribute("type"))
                    _automatedTranslationType = serviceElem.GetAttribute("type");
            }
        }

        /// <summary>
        /// Creates the translationgateway and service elements if they are missing, then always
        /// writes both attributes. An empty value is written as an empty attribute.
        /// </summary>
        public override void AppendProperties(XmlElement element)
        {
            // Only the first translationgateway child is used, and it is looked up again through
            // the indexer each time, so one appended here is found by the next line.
            if (element["translationgateway"] == null)
                element.AppendChild(element.OwnerDocument.CreateElement("translationgateway"));

            XmlElement automatedTranslationConfigElem = element["translationgateway"]["service"];
            if (automatedTranslationConfigElem == null)
            {
                automatedTranslationConfigElem = element["translationgateway"].OwnerDocument.CreateElement("service");
                element["translationgateway"].AppendChild(automatedTranslationConfigElem);
            }
            automatedTranslationConfigElem.SetAttribute("type", _automatedTranslationType);
            automatedTranslationConfigElem.SetAttribute("path", _automatedTranslationPath);
        }        
    }
}
