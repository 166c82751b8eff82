/*
 * Builds and parses a publish-subscribe owner configure set request that names a node and may
 * carry a submitted data form. Serializing writes the base properties first, then adds an x
 * element in the jabber:x:data namespace, marks it as submit, and has the form write its fields
 * into it. Parsing reads the base properties and rebuilds the form only when that x element is
 * present.
 */
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Base;
using System.Xml;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
    public class ConfigureNodeRequest : PubsubIQSetPacketWithNodeBase
    {
        /// <summary>
        /// Null means no form is sent, and GetProperties then leaves the x element out.
        /// </summary>
        private DataSubmit _nodeConfigurationForm;


        public ConfigureNodeRequest() : base("configure", "http://jabber.org/protocol/pubsub#owner")
        {
        }

        public ConfigureNodeRequest(JabberID toJID, string nodeIdToConfigure) :
            base("configure", "http://jabber.org/protocol/pubsub#owner", toJID)
        {
            this.NodeID = nodeIdToConfigure;
        }

        public ConfigureNodeRequest(JabberID toJID, string nodeIdToConfigure, DataSubmit submitForm) :
            base("configure", "http://jabber.org/protocol/pubsub#owner", toJID)
        {
            this.NodeID = nodeIdToConfigure;
            this._nodeConfigurationForm = submitForm;
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement customNode = this.GetCustomNode(properties);

            if (this.NodeConfigurationForm != null)
            {
                XmlElement xDataElement =
                    XMLNodeUtilities.GetCreateElement(customNode, "x", "jabber:x:data", true);

                // Marks the form as a submission of filled-in values.
                xDataElement.SetAttribute("type", "submit");
                this.NodeConfigurationForm.WriteFormToXML(xDataElement);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            // The indexer yields null when no child x element in the jabber:x:data namespace
            // exists, so any earlier form is kept.
            XmlElement xDataElement = this.GetCustomNode(properties)["x", "jabber:x:data"];

            if (xDataElement != null)
            {
                // A fresh DataSubmit replaces the previous form rather than merging into it.
                this._nodeConfigurationForm = new DataSubmit();
                this._nodeConfigurationForm.ReadFormFromXML(xDataElement);
            }
        }

        public DataSubmit NodeConfigurationForm
        {
            get { return this._nodeConfigurationForm; }
            set { this._nodeConfigurationForm = value; }
        }
    }
}
