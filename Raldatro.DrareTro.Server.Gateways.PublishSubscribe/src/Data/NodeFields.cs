/*
 * Gives the Node table's field names and maximum text lengths as shared constants, so code that
 * builds or reads Node rows uses one name and size for each field instead of repeating literals.
 * The class holds no state and cannot be created; its members are reached only through the type
 * name.
 */
using System;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary>
	/// The fields of the Node table.
	/// </summary>
	public class NodeFields
	{
		// Field lengths		
		public const int NodeID_MaxLen                      = 200;    
		/// <summary>
		/// These limits are counts of characters. Fields without a matching _MaxLen constant have
		/// no length defined in this class.
		/// </summary>
		public const int Domain_MaxLen                      = 100;    
		public const int OwnerJID_MaxLen                    = 200; 	
		public const int NodeName_MaxLen                    = 100;    
		public const int Language_MaxLen                    = 100;    
		public const int NodeDescription_MaxLen             = 500; 
		public const int NodeDataType_MaxLen                = 255;
		public const int PayloadXSLT_MaxLen                 = 255;

		// Field names
		public const String BaseNodeID								= "BaseNodeID";
		public const String NodeID                                  = "NodeID";
		public const String Domain                                  = "Domain";
		public const String PublishModelID                          = "PublishModelID";
		public const String SubscriptionModelID                     = "SubscriptionModelID";
		public const String OwnerJID                                = "OwnerJID";
        /// <summary>
        /// For these two fields the string value differs in spelling from the constant's name. Code
        /// that looks up these fields must use the constant, not a literal typed from the member
        /// name, or the lookup will not match.
        /// </summary>
        public const String SubscriptionApproverAffiliateID			= "SubscrptionApproveAffiliateID";
		public const String SubscriptionApproverAffiliateJID	    = "SubscrptionApproveAffiliateJID";
		public const String NodeName                                = "NodeName";
		public const String Language                                = "Language";
		public const String NodeDescription                         = "NodeDescription";
		/// <summary>
		/// Because these are const, their values are copied into any calling assembly at build
		/// time. Changing one therefore means rebuilding those callers too.
		/// </summary>
		public const String NotifyConfig                           	= "NotifyConfig"; 
		public const String NotifyDelete                          	= "NotifyDelete"; 
		public const String NotifyRetract                          	= "NotifyRetract"; 
		public const String PresenceBasedDelivery                   = "PresenceBasedDelivery"; 
		public const String SendItemsSubscribe                      = "SendItemsSubscribe"; 
		public const String Subscribe                               = "Subscribe";
		public const String MaxItems                                = "MaxItems";
		public const String MaxPayloadSize                          = "MaxPayloadSize";
		public const String CollectionNodeID                        = "CollectionNodeID";
        public const String ParentCollectionNodeID					= "ParentCollectionNodeID";
        public const String ChildCollectionNodeID					= "ChildCollectionNodeID";
		public const String LeafNodeID					            = "LeafNodeID";
		public const String Persistent                              = "Persistent";
        public const String Notification                            = "Notification";
        public const String NodeDataType                            = "NodeDataType";
        public const String PayloadXSLT                             = "PayloadXSLT";
		public const String CollectionLeafNodeID                    = "CollectionLeafNodeID";

		/// <summary>
		/// The private constructor stops callers from creating instances or deriving from the
		/// class, leaving it as a holder of constants only.
		/// </summary>
		private NodeFields()
		{
		}
	}
}
