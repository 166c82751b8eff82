namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe
{
	/// <summary>
	/// Codes and database column names shared by the publish-subscribe gateway. Each group of codes
	/// starts at 101, so the same number means different things in different groups: 101 is Open
	/// for both models, Subscribed for subscription types and Owner for affiliations. Always
	/// compare a value against a constant from its own group.
	/// </summary>
	public class PubSubConstants
	{
		/// <summary>
		/// Node publish models are Open
		/// </summary>
		public const int PublishModel_Open = 101;		// "Open"
		
		/// <summary>
		/// Node publish models are Subscribers
		/// </summary>
		public const int PublishModel_Subscribers = 102;		// "Subscribers"
		
		/// <summary>
		/// Node publish models are Publishers
		/// </summary>
		public const int PublishModel_Publishers = 103;		// "Publishers"

		/// <summary>
		/// Node subscription models are open
		/// </summary>
		public const int SubscriptionModel_Open = 101;			// "Open"
		
		/// <summary>
		/// Node subscription models are to require authorization prior to subscribing
		/// </summary>
		public const int SubscriptionModel_Authorize = 102;		// "Authorize"
		
		/// <summary>
		/// Node subscription models are limited to a whitelist
		/// </summary>
		public const int SubscriptionModel_WhiteList = 103;		// "WhiteList"
		
		/// <summary>
		/// SUBSCRIPTION_TYPE Subscribed
		/// </summary>
		public const int SubscriptionType_Subscribed = 101;	// "Subscribed"
		
		/// <summary>
		/// SUBSCRIPTION_TYPE Pending
		/// </summary>
		public const int SubscriptionType_Pending = 102;		// "Pending"
		
		/// <summary>
		/// SUBSCRIPTION_TYPE is unconfigured
		/// </summary>
		public const int SubscriptionType_Unconfigured = 103;	// "Unconfigured"
		
		/// <summary>
		/// SUBSCRIPTION_TYPE is set to none
		/// </summary>
		public const int SubscriptionType_None = 104;			// "None"

		/// <summary>
		/// The AFFILIATION_TYPE is Owner.  Full configuration and cancellation rights.
		/// </summary>
		public const int AffiliationType_Owner = 101;			// "Owner"
		
		/// <summary>
		/// The AFFILIATION_TYPE is Publisher.   May change published nodes.   No further rights.
		/// </summary>
		public const int AffiliationType_Publisher = 102;		// "Publisher"
		
		/// <summary>
		/// The AFFILIATION_TYPE is Outcast.   These folks are booted off the system.
		/// </summary>
		public const int AffiliationType_Outcast = 103;		// "Outcast"
		
		/// <summary>
		/// The AFFILIATION_TYPE is None.  Meaning read only.
		/// </summary>
		public const int AffiliationType_None = 104;			// "None"
		
		/// <summary>
		/// The name in the NODE view for BaseNodeID column
		/// </summary>
		public const string NodeColumm_BaseNodeID = "BaseNodeID";
		/// <summary>
		/// The name in the NODE view for NodeID column
		/// </summary>
		public const string NodeColumm_NodeID = "NodeID";

		//
		// Some well named database table constants to make life easier
		//
		public const string NodeColumm_PublishModelID = "PublishModelID";
		public const string NodeColumm_SubscriptionModelID = "SubscriptionModelID";
		/// <summary>
		/// The stored column name is spelled "Subscrption", without the second i. Code that reads
		/// or writes this column must use this constant exactly as it stands, or lookups by name
		/// will fail.
		/// </summary>
		public const string NodeColumm_SubscriptionApproverAffiliateID = "SubscrptionApproveAffiliateID";
		public const string NodeColumm_SubscriptionApproverAffiliateJID = "SubscrptionApproveAffiliateJID";
		public const string NodeColumm_NotifyConfig = "NotifyConfig";
		public const string NodeColumm_NotifyDelete = "NotifyDelete";
		public const string NodeColumm_NotifyRetract = "NotifyRetract";
		public const string NodeColumm_PresenceBasedDelivery = "PresenceBasedDelivery";
		public const string NodeColumm_SendItemsSubscribe = "SendItemsSubscribe";
		public const string NodeColumm_Subscribe = "Subscribe";
		public const string NodeColumm_MaxItems = "MaxItems";
		public const string NodeColumm_MaxPayloadSize = "MaxPayloadSize";
		/// <summary>
		/// This constant is spelled NodeColumn, while the rest of this group use NodeColumm.
		/// Callers must use the name exactly as it is written.
		/// </summary>
		public const string NodeColumn_OwnerJID = "OwnerJID";
		public const string NodeColumm_CreatedDate = "CreatedDate";
		public const string NodeColumm_LastModifiedDate = "LastModifiedDate";
		
		public const string NodeItemColumn_NodeContentId = "NodeContentID";
		public const string NodeItemColumn_LeafNodeId = "LeafNodeID";
		public const string NodeItemColumn_ItemId = "ItemID";
		public const string NodeItemColumn_PublishedByAffiliationId = "PublishedByNodeAffiliationID";
		public const string NodeItemColumn_PublishedByNodeSubscriptionID = "PublishedByNodeSubscriptionID";
		public const string NodeItemColumn_PublishedByJID = "PublishedByJID";
		public const string NodeItemColumn_ItemSize = "ItemSize";
		public const string NodeItemColumn_ItemXml = "ItemXML";
		/// <summary>
		/// Several tables share the names CreatedDate and LastModifiedDate, so one string appears
		/// under more than one constant. Renaming the column in one table means changing only that
		/// table's constant.
		/// </summary>
		public const string NodeItemColumn_CreatedDate = "CreatedDate";
		public const string NodeItemColumn_LastModifiedDate = "LastModifiedDate";
		
		/// <summary>
		/// LeafNodeID and BaseNodeID are also used by the node item and subscription column groups.
		/// They link the views together, so a rename has to be matched everywhere the name is used.
		/// </summary>
		public const string LeafNodeColumn_LeafNodeID = "LeafNodeID";
		public const string LeafNodeColumn_BaseNodeID = "BaseNodeID";
		public const string LeafNodeColumn_Persistent = "Persistent";
		public const string LeafNodeColumn_Notification = "Notification";
		public const string LeafNodeColumn_NodeDataType = "NodeDataType";
		public const string LeafNodeColumn_PayloadXSLT = "PayloadXSLT";
		public const string LeafNodeColumn_CreatedDate = "CreatedDate";
		public const string LeafNodeColumn_LastModifiedDate = "LastModifiedDate";		
		
		public const string AffiliateColumn_ID = "AffiliateID";
		public const string AffiliateColumn_JID = "AffiliateJID";
		public const string AffiliateColumn_CreationDate = "CreatedDate";
		public const string AffiliateColumn_LastModifiedDate = "LastModifiedDate";
		
		public const string SubscriptionColumn_ID = "NodeSubscriptionID";
		public const string SubscriptionColumn_BaseNodeID = "BaseNodeID";
		public const string SubscriptionColumn_AffiliateID = "AffiliateID";
		public const string SubscriptionColumn_SubscriptionTypeID = "SubscriptionTypeID";
		public const string SubscriptionColumn_SubscriptionID = "SubscriptionID";
		public const string SubscriptionColumn_SubscriptionDepth = "SubscriptionDepth";
		public const string SubscriptionColumn_AffiliateJID = "AffiliateJID";
		public const string SubscriptionColumn_CreationDate = "CreatedDate";
		public const string SubscriptionColumn_LastModifiedDate = "LastModifiedDate";
		
		public const string NodeAffiliationColumn_ID = "NodeAffiliationID";
		public const string NodeAffiliationColumn_AffiliateID = "AffiliateID";
		public const string NodeAffiliationColumn_AffiliationTypeID = "AffiliationTypeID";
		public const string NodeAffiliationColumn_BaseNodeID = "BaseNodeID";
		public const string NodeAffiliationColumn_SubscriptionTypeID = "SubscriptionTypeID";
		public const string NodeAffiliationColumn_SubscriptionID = "SubscriptionID";
		public const string NodeAffiliationColumn_SubscriptionDepth = "SubscriptionDepth";
		public const string NodeAffiliationColumn_CreatedDate = "CreatedDate";
		public const string NodeAffiliationColumn_LastModifiedDate = "LastModifiedDate";

		public PubSubConstants()
		{
		}
	}
}
