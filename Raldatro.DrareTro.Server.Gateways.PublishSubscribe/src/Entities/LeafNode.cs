using System;
using System.Data;
using System.Data.SqlClient;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
    /// <summary>
    /// This class is the specific kind of node 'Leaf Node'
    /// </summary>
    [Serializable]
    [Traceable(TraceLevel.Verbose)]
    public class LeafNode : Node
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="createdOnDomain"></param>
        public LeafNode(string createdOnDomain)
            :
            base(createdOnDomain)
        {
        }

        /// <summary>
        /// The key of the leaf-specific row. It is loaded from the LeafNodeID column and is
        /// separate from the base node's own identifier.
        /// </summary>
        int _leafNodeRecId;
        /// <summary>
        /// The RecID of the record for the leaf node type in the database (ie the key to the join table)
        /// </summary>
        public int LeafNodeRecID
        {
            get { return _leafNodeRecId; }
            set { _leafNodeRecId = value; }
        }


        bool _deliverPayload;
        /// <summary>
        /// Items are persisted by default before any configuration is applied, and SetDefaults sets
        /// the same value again.
        /// </summary>
        bool _persistantItems = true;
        string _nodeDataType = string.Empty; // This must be valid MIME type or empty, from DrareTro.Core.IQ.MimeTypes
        string _payloadXSLT = string.Empty; // Filename of an XSLT


        /// <summary>
        /// Items published to this node are persisted
        /// </summary>
        public bool PersistItems
        {
            get { return _persistantItems; }
            set { _persistantItems = value; }
        }

        // This node will deliver payloads with notifications
        /// <summary>
        /// This node will deliver payloads with notifications
        /// </summary>
        public bool DeliverPayloads
        {
            get
            {
                return _deliverPayload;
            }
            set
            {
                _deliverPayload = value;
            }
        }

        /// <summary>
        /// The data mime type of the items and payloads on this node
        /// </summary>
        public string NodeDataType
        {
            get { return _nodeDataType; }
            set { _nodeDataType = value; }
        }

        /// <summary>
        /// The 'filename' of an XSL template to act on the payload before distribution
        /// </summary>
        public string PayloadXSLT
        {
            get { return _payloadXSLT; }
            set { _payloadXSLT = value; }
        }

        /// <summary>
        /// Configures all the settings of a node based on a submitted form from an owner
        /// called in response to a configure submit, and also on node create
        /// XEP-0060 v1.13, Section 8.2 & 8.5
        /// </summary>
        /// <param name="formFromOwner">The submitted form with all the settings</param>
        /// <param name="originalForm">The form that was 'sent' to the owner for configuration</param>
        /// <param name="instantNode">This node was instantiated without configuration</param>
        /// <returns>null if ok, otherwise a new exception</returns>
        internal override PacketException Configure(Packet p, PublishSubscribeGatewayConfig config, PublishSubscribeDomainConfig domainConfig, DataSubmit formFromOwner, DataForm originalForm, bool instantNode, SessionManager sm)
        {
            string genericErr;

            // Base settings are applied first. If the base rejects the form, no leaf setting is
            // touched.
            PacketException pe = base.Configure(p, config, domainConfig, formFromOwner, originalForm, instantNode, sm);
            if (pe != null)
                return pe;

            // clone the original form, because we need access to the correct types (Fields are strongly typed)
            DataForm newForm = originalForm.CloneAsDataForm();
            //then 'parse' it in with the real values
            newForm.ParseSubmitForm(formFromOwner);

            // OK, now we look at all the Form fields in our form and config                
            // pubsub#persist_items
            try
            {
                // A field left out of the submission keeps the node's current value. Fields
                // already applied stay set if a later field fails.
                if (newForm.Fields.Contains("pubsub#persist_items"))
                {
                    // A failed cast or failed value read on any field yields a bad request that
                    // closes the session.
                    PersistItems = ((BooleanField)newForm.Fields["pubsub#persist_items"]).BoolValue;
                }
            }
            catch (Exception)
            {
                genericErr = string.Format("The field '{0}' was not understood", "pubsub#persist_items");
                return new BadRequestPacketException(genericErr, p, PacketExceptionActionTypeEnum.CloseSession);
            }

            // pubsub#deliver_payloads
            try
            {
                if (newForm.Fields.Contains("pubsub#deliver_payloads"))
                    DeliverPayloads = ((BooleanField)newForm.Fields["pubsub#deliver_payloads"]).BoolValue;
            }
            catch (Exception)
            {
                genericErr = string.Format("The field '{0}' was not understood", "pubsub#deliver_payloads");
                return new BadRequestPacketException(genericErr, p, PacketExceptionActionTypeEnum.CloseSession);
            }

            // pubsub#type
            try
            {
                // No check against a list of MIME types is made here, so any text is accepted as
                // the data type.
                if (newForm.Fields.Contains("pubsub#type"))
                    NodeDataType = ((TextSingleField)newForm.Fields["pubsub#type"]).StringValue;
            }
            catch (Exception)
            {
                genericErr = string.Format("The field '{0}' was not understood", "pubsub#type");
                return new BadRequestPacketException(genericErr, p, PacketExceptionActionTypeEnum.CloseSession);
            }

            // pubsub#payload_xslt
            try
            {
                // The value is stored exactly as submitted, with no check that it names a real
                // template.
                if (newForm.Fields.Contains("pubsub#payload_xslt"))
                    PayloadXSLT = ((TextSingleField)newForm.Fields["pubsub#payload_xslt"]).StringValue;
            }
            catch (Exception)
            {
                genericErr = string.Format("The field '{0}' was not understood", "pubsub#payload_xslt");
                return new BadRequestPacketException(genericErr, p, PacketExceptionActionTypeEnum.CloseSession);
            }


            return null;

        }


        /// <summary>
        /// This configures the node (only the leaf type settings) based on an IDataReader from the DB
        /// </summary>
        /// <param name="dr"></param>
        internal void ConfigureLeafNodeFromDataReader(IDataReader dr)
        {
            // The reader must expose all five columns. Convert turns a DBNull into zero, false or
            // an empty string, but a missing column throws.
            LeafNodeRecID = Convert.ToInt32(dr["LeafNodeID"]);
            PersistItems = Convert.ToBoolean(dr["Persistent"]);
            DeliverPayloads = Convert.ToBoolean(dr["Notification"]);
            NodeDataType = Convert.ToString(dr["NodeDataType"]);
            PayloadXSLT = Convert.ToString(dr["PayloadXSLT"]);
        }


        /// <summary>
        /// Gets the configuration form that an owner may submit to configure the node
        /// XEP-0060 v1.13, Section 8.2
        /// </summary>
        /// <returns>The configuration form</returns>
        internal override DataForm GetOwnerConfigurationForm(PublishSubscribeGatewayConfig config, PublishSubscribeDomainConfig domainConfig)
        {
            DataForm form = base.GetOwnerConfigurationForm(config, domainConfig);

            // A field is only filled if the base form offers it, so the domain or gateway
            // configuration can hide any of these settings.
            if (form.Fields.Contains("pubsub#deliver_payloads"))
                form.Fields["pubsub#deliver_payloads"].Value = DeliverPayloads;

            if (form.Fields.Contains("pubsub#persist_items"))
                form.Fields["pubsub#persist_items"].Value = PersistItems;


            if (form.Fields.Contains("pubsub#type"))
                form.Fields["pubsub#type"].Value = NodeDataType;

            if (form.Fields.Contains("pubsub#payload_xslt"))
                form.Fields["pubsub#payload_xslt"].Value = PayloadXSLT;

            return form;
        }


        /// <summary>
        /// Gets a flag representing whether the node is a leaf node
        /// </summary>
        public override bool IsLeafNode
        {
            get { return true; }
        }

        /// <summary>
        /// Sets all defaults on the node configuration, called on construction
        /// </summary>
        public override void SetDefaults()
        {
            // The base defaults are applied first, then the leaf-specific defaults. The data type
            // and XSLT are not reset here.
            base.SetDefaults();
            PersistItems = true;
            DeliverPayloads = false;
        }

        /// <summary>
        /// Disco Identity
        /// </summary>
        public override Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoIdentity NodeDiscoIdentity
        {
            get
            {
                return new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoIdentity(Raldatro.DrareTro.Core.IQ.Disco.RegisteredDiscoCategories.PubSub_LeafNode);
            }
        }
    }
}
