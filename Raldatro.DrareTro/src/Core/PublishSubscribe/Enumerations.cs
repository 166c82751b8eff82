/*
 * Converts pub-sub enumeration values to lowercase wire strings and back. Each AsString method
 * maps the named members it handles to one fixed lowercase word, and each ParseAs method
 * lowercases and trims its input before matching, so " Owner " parses to Owner. Unmatched values
 * throw: the affiliation methods throw ArgumentException, the others ArgumentOutOfRangeException.
 * A null input to any ParseAs method throws NullReferenceException from ToLower. For each handled
 * member, parsing the string produced by the matching AsString method returns that member.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    using System;

    /// <summary>
    /// Enumerations used by the PubSub framework.
    /// </summary>
    public class Enumerations
    {
        /// <summary>
        /// The default branch catches any value outside the four cases, such as an integer cast to
        /// the enum type.
        /// </summary>
        public static string AffiliationAsString(PubSubNodeAffiliationsEnum affiliation)
        {
            switch (affiliation)
            {
                case PubSubNodeAffiliationsEnum.Owner:
                    return "owner";
                case PubSubNodeAffiliationsEnum.Publisher:
                    return "publisher";
                case PubSubNodeAffiliationsEnum.None:
                    return "none";
                case PubSubNodeAffiliationsEnum.OutCast:
                    return "outcast";
                default:
                    // The single string given to ArgumentException becomes the exception message.
                    throw new ArgumentException("affiliation");
            }
        }

        public static string NodeTypeAsString(PubSubNodeTypesEnum nodeType)
        {
            switch (nodeType)
            {
                case PubSubNodeTypesEnum.LeafNode:
                    return "leaf";
                case PubSubNodeTypesEnum.CollectionNode:
                    return "collection";
                default:
                    // The single string given to ArgumentOutOfRangeException becomes its parameter
                    // name.
                    throw new ArgumentOutOfRangeException("Unknown Node type");
            }
        }

        public static PubSubNodeAffiliationsEnum ParseAsAffiliation(string affiliation)
        {
            // "OUTCAST", "Outcast " and "outcast" all reach the outcast case after lowercasing and
            // trimming.
            switch (affiliation.ToLower().Trim())
            {
                case "none":
                    return PubSubNodeAffiliationsEnum.None;
                case "outcast":
                    return PubSubNodeAffiliationsEnum.OutCast;
                case "owner":
                    return PubSubNodeAffiliationsEnum.Owner;
                case "publisher":
                    return PubSubNodeAffiliationsEnum.Publisher;
                default:
                    throw new ArgumentException("affiliation");
            }
        }

        public static PubSubNodeTypesEnum ParseAsNodeType(string nodeType)
        {
            switch (nodeType.ToLower().Trim())
            {
                case "collection":
                    return PubSubNodeTypesEnum.CollectionNode;
                case "leaf":
                    return PubSubNodeTypesEnum.LeafNode;
                default:
                    throw new ArgumentOutOfRangeException("Unknown Node Type string");
            }
        }

        /// <summary>
        /// Example: "Publishers" becomes "publishers" and returns Publishers; "publisher" without
        /// the s is not matched and throws.
        /// </summary>
        public static PubSubNodePublicationModelEnum ParseAsPublicationModel(string m)
        {
            switch (m.ToLower().Trim())
            {
                case "open":
                    return PubSubNodePublicationModelEnum.Open;
                case "publishers":
                    return PubSubNodePublicationModelEnum.Publishers;
                case "subscribers":
                    return PubSubNodePublicationModelEnum.Subscribers;
                default:
                    throw new ArgumentOutOfRangeException("Unknown Publication Model");
            }
        }

        /// <summary>
        /// Example: "WhiteList" lowercases to "whitelist" and returns WhiteList.
        /// </summary>
        public static PubSubNodeSubscriptionModelEnum ParseAsSubscriptionModel(string m)
        {
            switch (m.ToLower().Trim())
            {
                case "authorize":
                    return PubSubNodeSubscriptionModelEnum.Authorize;
                case "open":
                    return PubSubNodeSubscriptionModelEnum.Open;
                case "whitelist":
                    return PubSubNodeSubscriptionModelEnum.WhiteList;
                default:
                    throw new ArgumentOutOfRangeException("Unknown Subscription Model");
            }
        }

        /// <summary>
        /// Example: " Pending" trims to "pending" and returns Pending; an empty string throws.
        /// </summary>
        public static PubSubSubscriptionStatesEnum ParseAsSubscriptionState(string subscriptionState)
        {
            switch (subscriptionState.ToLower().Trim())
            {
                case "none":
                    return PubSubSubscriptionStatesEnum.None;
                case "pending":
                    return PubSubSubscriptionStatesEnum.Pending;
                case "subscribed":
                    return PubSubSubscriptionStatesEnum.Subscribed;
                case "unconfigured":
                    return PubSubSubscriptionStatesEnum.Unconfigured;
                default:
                    throw new ArgumentOutOfRangeException("Unknown subscription state string");
            }
        }

        /// <summary>
        /// The strings are plural ("publishers", "subscribers"), matching what
        /// ParseAsPublicationModel accepts.
        /// </summary>
        public static string PublicationModelAsString(PubSubNodePublicationModelEnum m)
        {
            switch (m)
            {
                case PubSubNodePublicationModelEnum.Publishers:
                    return "publishers";
                case PubSubNodePublicationModelEnum.Subscribers:
                    return "subscribers";
                case PubSubNodePublicationModelEnum.Open:
                    return "open";
                default:
                    throw new ArgumentOutOfRangeException("Unknown Publication Model");
            }
        }

        public static string SubscriptionModelAsString(PubSubNodeSubscriptionModelEnum m)
        {
            switch (m)
            {
                case PubSubNodeSubscriptionModelEnum.WhiteList:
                    return "whitelist";
                case PubSubNodeSubscriptionModelEnum.Authorize:
                    return "authorize";
                case PubSubNodeSubscriptionModelEnum.Open:
                    return "open";
                default:
                    throw new ArgumentOutOfRangeException("Unknown Subscription Model");
            }
        }

        /// <summary>
        /// The four strings here are the same four that ParseAsSubscriptionState accepts.
        /// </summary>
        public static string SubscriptionStateAsString(PubSubSubscriptionStatesEnum subscriptionState)
        {
            switch (subscriptionState)
            {
                case PubSubSubscriptionStatesEnum.None:
                    return "none";
                case PubSubSubscriptionStatesEnum.Pending:
                    return "pending";
                case PubSubSubscriptionStatesEnum.Unconfigured:
                    return "unconfigured";
                case PubSubSubscriptionStatesEnum.Subscribed:
                    return "subscribed";
                default:
                    throw new ArgumentOutOfRangeException("Unknown subscription state");
            }
        }
    }
}
