/*
 * Upgrades a version 2 configuration tree to version 3. When the legacy prefix appears anywhere in
 * the root's XML, in any casing, ReplaceTextInXMLElement first walks the tree and renames it in
 * attribute values and in text and CDATA nodes, with ReplacedTextInString choosing which casing to
 * swap. The step then restamps versions, trims old pool-size clauses from connection strings,
 * writes default compression settings onto the root, and adds a publish/subscribe gateway that
 * copies the root's database settings. It raises the multi-user chat gateways' database version
 * and gives each domain a default PublishSubscribe section and allowcompression.
 */
using System;
using System.Data.Common;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using System.Xml;

namespace Raldatro.DrareTro.Server.Utilities.Install.Configuration
{
    public class Configuration2to3 : ConfigurationUpdateStep
    {
        //For conversion purposes only
        private const string SEARCH_FOR_TEXT_UPPER = "MIVIDOR.DRARETRO";
        private const string OLD_TEXT_UPPER = "MIVIDOR.";
        private const string OLD_TEXT_LOWER = "mividor.";
        private const string OLD_TEXT_MIXED = "Mividor.";
        /// <summary>
        /// Each NEW constant replaces the OLD constant of the same casing, and both keep the
        /// trailing dot.
        /// </summary>
        private const string NEW_TEXT_UPPER = "RALDATRO.";
        private const string NEW_TEXT_LOWER = "raldatro.";
        private const string NEW_TEXT_MIXED = "Raldatro.";

        public Configuration2to3() : base(new Version(2, 0, 0, 0), new Version(3, 0, 0, 0)){}

        protected override void UpdateApplyDefaults(XmlElement root)
        {
            //Replace legacy namespace text
            if (root.OuterXml.ToUpper().Contains(SEARCH_FOR_TEXT_UPPER)) 
                ReplaceTextInXMLElement(root);

            #region Root Attribute updates
            root.SetAttribute("configversion", "3.0.0.0");
            root.SetAttribute("requireddatabaseversion", "23.1.0.0");

            string connectionString = root.GetAttribute("connectionstring");
            //remove older min/max pool size settings
            connectionString = connectionString.Replace("min pool size=5;", string.Empty);
            connectionString = connectionString.Replace("min pool size=5", string.Empty);
            connectionString = connectionString.Replace("max pool size=5;", string.Empty);
            connectionString = connectionString.Replace("max pool size=5", string.Empty);
            // Runs of semicolons left behind are collapsed, ';;;' first and then ';;'; for
            // example, ';;;;' becomes ';;' and then ';'.
            connectionString = connectionString.Replace(";;;", ";");
            connectionString = connectionString.Replace(";;", ";");
            root.SetAttribute("connectionstring", connectionString);

            CompressionConfig cConfig = CompressionConfig.GetDefaultConfig();
            // The default compression settings from CompressionConfig are written onto the root
            // element itself.
            cConfig.GetProperties(root);

            #endregion

            #region Add new Pub Sub Gateway

            // The gateway is created here, but its connection string and data helper attributes
            // are copied from the root. The copy happens after the root string was cleaned above,
            // so the gateway inherits the trimmed value. A missing root attribute is copied as an
            // empty string.
            XmlElement pubSubGateway = root.OwnerDocument.CreateElement("gateway");
            pubSubGateway.SetAttribute("prefix", "pubsub");
            pubSubGateway.SetAttribute("path", "Raldatro.DrareTro.Server.Gateways.PublishSubscribe.dll");
            pubSubGateway.SetAttribute("type", "Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PubSubGateway");
            pubSubGateway.SetAttribute("configurationtype", "Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration.PublishSubscribeGatewayConfig");
            pubSubGateway.SetAttribute("servicemessages", "True");
            pubSubGateway.SetAttribute("servicename", "DrareTro Publish Subscribe");
            pubSubGateway.SetAttribute("requireddatabaseversion", "24.0.0.0");
            pubSubGateway.SetAttribute("connectionstring", root.GetAttribute("connectionstring"));
            pubSubGateway.SetAttribute("datahelperassembly", root.GetAttribute("datahelperassembly"));
            pubSubGateway.SetAttribute("datahelpertypename", root.GetAttribute("datahelpertypename"));
            pubSubGateway.SetAttribute("datahelpertypeversion", root.GetAttribute("datahelpertypeversion"));
            
            root.AppendChild(pubSubGateway);
            #endregion

            #region MUC Updates
            //Edit existing MUC ELement
            XmlNodeList mucGateways = root.SelectNodes("gateway[@type='Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.MultiUserChatGateway']");
            foreach (XmlElement mucGateway in mucGateways)
            {
                mucGateway.SetAttribute("requireddatabaseversion", "24.0.0.0");

                #region ConnectionString Manipulation
                string mucConnectionString = mucGateway.GetAttribute("connectionstring");

                //remove older min/max pool size settings
                mucConnectionString = mucConnectionString.Replace("min pool size=5;", string.Empty);
                mucConnectionString = mucConnectionString.Replace("min pool size=5", string.Empty);
                mucConnectionString = mucConnectionString.Replace("max pool size=5;", string.Empty);
                mucConnectionString = mucConnectionString.Replace("max pool size=5", string.Empty);
                // Each of these three calls collapses double semicolons once more; for example,
                // ';;;;' goes to ';;' and then ';'. Unlike the root string, there is no ';;;' pass
                // here.
                mucConnectionString = mucConnectionString.Replace(";;", ";");
                mucConnectionString = mucConnectionString.Replace(";;", ";");
                mucConnectionString = mucConnectionString.Replace(";;", ";");

                mucGateway.SetAttribute("connectionstring", mucConnectionString);
                #endregion
                mucGateway.SetAttribute("requireddatabaseversion", "24.0.0.0");
            }
            #endregion

            // Each domain gets a PublishSubscribe child filled from one shared default config,
            // plus allowcompression set to True.
            XmlNodeList domainNodes = root.SelectNodes("domain");
            PublishSubscribeDomainConfig defPubSubConfig =
                PublishSubscribeDomainConfig.GetDefaultConfig();
            foreach (XmlElement domainEle in domainNodes)
            {
                //add PubSub Component
                XmlElement pubSubCompEle = domainEle.OwnerDocument.CreateElement("PublishSubscribe");
                domainEle.AppendChild(pubSubCompEle);
                defPubSubConfig.GetProperties(pubSubCompEle);

                //add allowcompression attribute to domain element
                domainEle.SetAttribute("allowcompression", bool.TrueString);
            }
        }


        /// <summary>
        /// Works recursively. It rewrites the element's Value and every attribute value that
        /// contains the key. It descends only into child elements whose OuterXml contains the key,
        /// and rewrites matching text and CDATA children directly. Comments and other node types
        /// are left as they are.
        /// </summary>
        private void ReplaceTextInXMLElement(XmlElement element)
        {
            //Edit Element's Value
            if (element.Value != null && element.Value.ToUpper().Contains(SEARCH_FOR_TEXT_UPPER))
                element.Value = ReplacedTextInString(element.Value);

            //edit Element's Attributes
            foreach (XmlAttribute att in element.Attributes)
            {
                // Setting an attribute's Value does not change the Attributes collection, so the
                // foreach can keep enumerating.
                if (att.Value != null && att.Value.ToUpper().Contains(SEARCH_FOR_TEXT_UPPER))
                    att.Value = ReplacedTextInString(att.Value);
            }

            //Search Element Children
            XmlElement childElement = null;
            foreach (XmlNode childNode in element.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    childElement = (XmlElement)childNode;
                    // The OuterXml check skips subtrees that lack the key, so unrelated branches
                    // are not walked.
                    if (childElement.OuterXml.ToUpper().Contains(SEARCH_FOR_TEXT_UPPER))
                        ReplaceTextInXMLElement(childElement);
                }
                else if ((childNode.NodeType == XmlNodeType.Text || childNode.NodeType == XmlNodeType.CDATA)
                    && childNode.Value != null && childNode.Value.ToUpper().Contains(SEARCH_FOR_TEXT_UPPER))
                {
                    // Text and CDATA nodes have no children of their own, so they are rewritten
                    // here instead of through recursion.
                    childNode.Value = ReplacedTextInString(childNode.Value);
                }
            }
        }

        /// <summary>
        /// Checks the exact-case forms in the order upper, lower, mixed, and replaces only the
        /// first form found. A value holding both the upper and mixed forms therefore has only its
        /// upper-case occurrences renamed.
        /// </summary>
        private string ReplacedTextInString(string value)
        {
            //determines what type of text we need to replace and replaces.
            if (value.Contains(OLD_TEXT_UPPER)) return value.Replace(OLD_TEXT_UPPER, NEW_TEXT_UPPER);
            if (value.Contains(OLD_TEXT_LOWER)) return value.Replace(OLD_TEXT_LOWER, NEW_TEXT_LOWER);
            if (value.Contains(OLD_TEXT_MIXED)) return value.Replace(OLD_TEXT_MIXED, NEW_TEXT_MIXED);

            // This is reached when the key matched case-insensitively but none of the three
            // exact-case forms occurs.
            return value;
        }
    }
}
