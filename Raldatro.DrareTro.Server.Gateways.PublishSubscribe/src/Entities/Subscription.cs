/*
 * Holds one pubsub subscription, which can be built in two ways. CreateNew first inserts a row
 * through NodeSubscriptions.CreateNodeSubscription, then copies its own arguments into a new
 * object. CreateFromDatareader instead copies the columns of one reader row. The private
 * constructor leaves these two factories as the only way to get an instance. The database stores
 * subscription states as type IDs 101 to 104, and the two static converters translate in each
 * direction. Only SubscriptionType can change afterward, and its setter assigns the field only.
 */
using System;
using System.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.ServerCore.MessageRouting;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
    [Traceable(TraceLevel.Warning)]
    public class Subscription
    {
        /// <summary>
        /// The record ID either returned by CreateNodeSubscription or read from the
        /// NodeSubscriptionID column.
        /// </summary>
        private int _subscriptionRecID;
        private int _baseNodeRecID;
        private string _subscriptionID;
        private int _affiliateRecID;
        private JabberID _affiliateJID;
        private PubSubSubscriptionStatesEnum _subscriptionType;
        /// <summary>
        /// Set to -1 by CreateNew, and read from the SubscriptionDepth column by
        /// CreateFromDatareader.
        /// </summary>
        private int _subscriptionDepth;


        /// <summary>
        /// Both dates start at the local time the object was built. Only CreateFromDatareader
        /// replaces them with column values, so a subscription from CreateNew reports its
        /// construction time.
        /// </summary>
        private DateTime _createdDate = DateTime.Now;
        private DateTime _lastModified = DateTime.Now;


        private Subscription()
        {
        }

        public int SubscriptionDepth
        {
            get
            {
                return _subscriptionDepth;
            }
        }

        public PubSubSubscriptionStatesEnum SubscriptionType
        {
            get
            {
                return _subscriptionType;
            }
            set
            {
                // The setter changes only this field; nothing in this class writes the change to
                // the database.
                _subscriptionType = value;
            }
        }

        public string SubscriptionID
        {
            get
            {
                return _subscriptionID;
            }
        }

        public int BaseNodeRecID
        {
            get
            {
                return _baseNodeRecID;
            }
        }

        public int SubscriptionRecID
        {
            get
            {
                return _subscriptionRecID;
            }
        }

        public int AffiliateRecID
        {
            get
            {
                return _affiliateRecID;
            }
        }

        public DateTime CreationDate
        {
            get 
            {
                return _createdDate;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return _lastModified;
            }
        }

        public JabberID JID
        {
            get
            {
                return _affiliateJID;
            }
        }
        

        /// <summary>
        /// Inverse of ParseSubscriptionTypeRecIDToSubscriptionType. For example, subscribed maps to
        /// 104, and parsing 104 gives subscribed back. Any enum value without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int SubscriptionTypeToSubscriptionTypeRecID(PubSubSubscriptionStatesEnum subscriptionType)
        {
            //Translates from the PubSubSubscriptionStatesEnum type to the Database Type Id for the proper subscription type
            switch (subscriptionType)
            {
                case PubSubSubscriptionStatesEnum.subscribed:
                    return 104;
                case PubSubSubscriptionStatesEnum.none:
                    return 102;
                case PubSubSubscriptionStatesEnum.pending:
                    return 101;
                case PubSubSubscriptionStatesEnum.unconfigured:
                    return 103;
                default:
                    throw new ArgumentOutOfRangeException("subscriptionType");
            }
        }

        /// <summary>
        /// An ID outside 101 to 104, such as 100, throws. A row with an unmapped type ID therefore
        /// makes CreateFromDatareader fail.
        /// </summary>
        public static PubSubSubscriptionStatesEnum ParseSubscriptionTypeRecIDToSubscriptionType(int recID)
        {
            //Translates from the Database Type Id to the PubSubSubscriptionStatesEnum type for the proper subscription type
            switch (recID)
            {
                case 101:
                    return PubSubSubscriptionStatesEnum.pending;
                case 102:
                    return PubSubSubscriptionStatesEnum.none;
                case 103:
                    return PubSubSubscriptionStatesEnum.unconfigured;
                case 104:
                    return PubSubSubscriptionStatesEnum.subscribed;

                default:
                    throw new ArgumentOutOfRangeException("SubscriptionTypeRecID");
            }
        }

        internal static Subscription CreateNew(int baseNodeRecID, Affiliate a, string subscriptionID, PubSubSubscriptionStatesEnum subscriptionType)
        {
            //Create the new subscription in the Database
            int subscriptionTypeRecID = SubscriptionTypeToSubscriptionTypeRecID(subscriptionType);
            // The insert runs before the object is built, so if it throws, no Subscription is
            // returned. Depth -1 is sent to the database as well.
            int subscriptionRecID = NodeSubscriptions.CreateNodeSubscription(baseNodeRecID, a.AffiliateId, subscriptionTypeRecID, subscriptionID, -1);


            //Populate the new subscription object
            Subscription sub = new Subscription();
            // Only the record ID comes back from the insert. Every other field is copied from the
            // arguments, with depth fixed at -1 to match the value stored.
            sub._subscriptionRecID = subscriptionRecID;
            sub._baseNodeRecID = baseNodeRecID;
            sub._affiliateRecID = a.AffiliateId;
            sub._subscriptionType = subscriptionType;
            sub._subscriptionDepth = -1;
            sub._subscriptionID = subscriptionID;
            sub._affiliateJID = a.JID;


            return sub;
        }

        /// <summary>
        /// Int and date columns go through Convert, which throws on DBNull, while a null
        /// SubscriptionID becomes an empty string.
        /// </summary>
        internal static Subscription CreateFromDatareader(IDataReader dr)
        {
            Subscription sub = new Subscription();
            sub._subscriptionRecID = Convert.ToInt32(dr[NodeSubscriptionFields.NodeSubscriptionID]);
            sub._baseNodeRecID = Convert.ToInt32(dr[NodeSubscriptionFields.BaseNodeID]);
            sub._affiliateRecID = Convert.ToInt32(dr[NodeSubscriptionFields.AffiliateID]);
            sub._subscriptionType = ParseSubscriptionTypeRecIDToSubscriptionType((Convert.ToInt32(dr[NodeSubscriptionFields.SubscriptionTypeID])));
            sub._subscriptionDepth = Convert.ToInt32(dr[NodeSubscriptionFields.SubscriptionDepth]);
            sub._subscriptionID = Convert.ToString(dr[NodeSubscriptionFields.SubscriptionID]);
            sub._createdDate = Convert.ToDateTime(dr[NodeSubscriptionFields.CreatedDate]);
            sub._lastModified = Convert.ToDateTime(dr[NodeSubscriptionFields.LastModifiedDate]);

            // This column is read by the literal name "AffiliateJID" rather than a
            // NodeSubscriptionFields constant, and is parsed into a JabberID.
            sub._affiliateJID = JabberID.Parse(Convert.ToString(dr["AffiliateJID"]));

            return sub;
        }
    }
}
