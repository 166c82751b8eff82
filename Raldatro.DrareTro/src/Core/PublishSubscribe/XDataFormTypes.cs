/*
 * Groups string constants for pub-sub data forms into nested classes, one per form: node
 * configuration, node meta-data, subscription authorization and subscription options. Each class
 * gives the form's namespace URI, a FORM_TYPE value, and field variable names that all start with
 * "pubsub#". Forms are built and read by these exact strings, so changing one changes which field
 * is sent or matched.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public class XDataFormTypes
    {
        public class NodeConfigForm
        {
            public const string FORM_Namespace = "http://jabber.org/protocol/pubsub#node_config";
            public const string FORM_TYPE = "pubsub#node_config";
            public const string AllowSubscriptions = "pubsub#subscribe";
            public const string CurrentApprover = "pubsub#current_approver";
            public const string DeliverPayloads = "pubsub#deliver_payloads";
            public const string MaxItems = "pubsub#max_items";
            public const string MaxPayloadSize = "pubsub#max_payload_size";
            /// <summary>
            /// Distinct from NodeType below: this is the "pubsub#type" field, not
            /// "pubsub#node_type".
            /// </summary>
            public const string NodeDataType = "pubsub#type";
            public const string NodeType = "pubsub#node_type";
            /// <summary>
            /// Field naming the collection a node belongs to.
            /// </summary>
            public const string PubSubCollection = "pubsub#collection";
            public const string NotifyConfig = "pubsub#notify_config";
            public const string NotifyDelete = "pubsub#notify_delete";
            public const string NotifyRetract = "pubsub#notify_retract";
            public const string PayloadXSLT = "pubsub#payload_xslt";
            public const string PersistItems = "pubsub#persist_items";
            public const string PresenceBasedDelivery = "pubsub#presence_based_delivery";
            public const string PublishModel = "pubsub#publish_model";
            public const string SendItemSubscribe = "pubsub#send_item_subscribe";
            public const string SubscriptionModel = "pubsub#subscription_model";
        }

        public class NodeMetaDataFieldNames
        {
            public const string FORM_Namespace = "http://jabber.org/protocol/pubsub#meta-data";
            /// <summary>
            /// Uses a hyphen in "meta-data", unlike the underscores in the node_config names.
            /// </summary>
            public const string FORM_TYPE = "pubsub#meta-data";
            public const string CreationDate = "pubsub#creation_date";
            public const string Creator = "pubsub#creator";
            public const string Description = "pubsub#description";
            public const string Language = "pubsub#language";
            /// <summary>
            /// Member name is lowercase as it stands; its value is "pubsub#publisher".
            /// </summary>
            public const string publisher = "pubsub#publisher";
            public const string Title = "pubsub#title";
        }

        /// <summary>
        /// Provides list of field names for form used while approving authorizations.
        /// </summary>
        public class AuthorizeForm
        {
            public const string FORM_Namespace = "http://jabber.org/protocol/pubsub#subscribe_authorization";
            public const string FORM_TYPE = "pubsub#subscribe_authorization";
            public const string SubscriberJID = "pubsub#subscriber_jid";
            /// <summary>
            /// Member SubscriptinID holds the "pubsub#subid" field name.
            /// </summary>
            public const string SubscriptinID = "pubsub#subid";
            public const string NodeID = "pubsub#node";
            public const string Allow = "pubsub#allow";
        }

        public class SubscriptionForm
        {
            public const string FORM_Namespace = "http://jabber.org/protocol/pubsub#subscribe_options";
            public const string FORM_TYPE = "pubsub#subscribe_options";
            public const string SubscriptionDepth = "pubsub#subscription_depth";
            public const string Digest = "pubsub#digest";
            /// <summary>
            /// Another hyphenated name, "pubsub#show-values".
            /// </summary>
            public const string ShowValue = "pubsub#show-values";
            public const string SubscriptionType = "pubsub#subscription_type";
        }
    }
}
