/*
 * Holds the column names and maximum string lengths of a node subscription row as constants; the
 * length values match the literal limits that NodeSubscriptions passes to ValidateParameterSize,
 * such as 200 for a JID.
 */
#region Using Directives
#endregion

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary>
	/// Contains constants that represent the fields in the NodeSubscription Table
	/// </summary>
	public class NodeSubscriptionFields
	{
		#region Constants

		//Fields
		public const int AffiliateJID_MaxLen = 200;
		public const int NodeID_MaxLen = 200;
		public const int Domain_MaxLen = 100;
		/// <summary>
		/// The create methods reject a subscription ID longer than 50 characters before calling a
		/// stored procedure.
		/// </summary>
		public const int SubscriptionID_MaxLen = 50;

		public const string NodeSubscriptionID = "NodeSubscriptionID";
		public const string BaseNodeID = "BaseNodeID";
		public const string NodeID = "NodeID";
		public const string Domain = "Domain";
		public const string AffiliateID = "AffiliateID";
		public const string AffiliateJID = "AffiliateJID";
		public const string SubscriptionTypeID = "SubscriptionTypeID";
		public const string SubscriptionID = "SubscriptionID";
		public const string SubscriptionDepth = "SubscriptionDepth";
		public const string CreatedDate = "CreatedDate";
		public const string LastModifiedDate = "LastModifiedDate";

		#endregion

		#region Constructor
		/// <summary>
		/// The private constructor stops the class from being instantiated, so its constants are
		/// read through the type name.
		/// </summary>
		private NodeSubscriptionFields(){}
		#endregion
	}
}
