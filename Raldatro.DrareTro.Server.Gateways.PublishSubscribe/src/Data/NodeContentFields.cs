/*
 * Holds the column names and string length limits for node content rows as constants, so
 * data-access code can refer to them without creating an instance.
 */
namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary>
	/// DataAccessLibrary Fields
	/// </summary>
	public class NodeContentFields
	{
		public const int ItemID_MaxLen					=	200;
		public const int PublishedByJID_MaxLen			=	200;

		public const string LeafNodeID					=	"LeafNodeID";
		public const string ItemID						=	"ItemID";
		public const string PublishedByNodeAffiliationID=	"PublishedByNodeAffiliationID";
		public const string PublishedByNodeSubscriptionID=	"PublishedByNodeSubscriptionID";
		public const string PublishedByJID				=	"PublishedByJID";
		public const string ItemSize					=	"ItemSize";
		public const string ItemXML						=	"ItemXML";


		/// <summary>
		/// Private constructor: the class carries only constants, so no instance is needed.
		/// </summary>
		private NodeContentFields()
		{
		}
	}

}
