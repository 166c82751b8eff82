namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary> 
    /// Constants for NodeAffiliations for PUBSUB
	/// </summary> 
	public class NodeAffiliationFields
	{
		/// <summary>
		/// Matches the size check on affiliateJID in NodeAffiliations.
		/// </summary>
		public const int AffiliateJID_MaxLen = 200;

		public const int NodeID_MaxLen = 200;

		public const int Domain_MaxLen = 100;

		#region Constants for the DrareTro.Server.Gateways.PublishSubscribe.Data.NodeAffiliations class
		/// <summary>
		/// Column names used to read rows from the affiliation readers; they must match the
		/// procedures' result set.
		/// </summary>
		public const string NodeAffiliationID		= "NodeAffiliationID";
		public const string BaseNodeID				= "BaseNodeID";
		public const string NodeID					= "NodeID";
		public const string Domain					= "Domain";
		public const string AffiliateID				= "AffiliateID";
		public const string AffiliateJID			= "AffiliateJID";
		public const string AffiliationTypeID		= "AffiliationTypeID";
		#endregion
		
		/// <summary>  
		///  Default Constructor - private so it cannot be instantiated
		/// </summary>
		private NodeAffiliationFields()
		{
		}
	}		// NodeAffiliationFields
}
