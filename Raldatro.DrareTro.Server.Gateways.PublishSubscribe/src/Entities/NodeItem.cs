/*
 * Builds a publish-subscribe item from a database row and converts the item's payload collection
 * to and from an XML string rooted at an "items" element. CreateFromDataReader copies the row's
 * columns into private fields, maps the three nullable publisher columns to -1 or an empty
 * JabberID, and then passes the ItemXML column to ConvertFromString to fill the inherited payload
 * collection. ConvertToString writes the same "items"-rooted shape that ConvertFromString reads.
 */
namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	using System;
	using System.Data;
	using System.Xml;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core.PublishSubscribe;

	public class NodeItem : PubSubItem
	{
		#region Fields

		private int			_nodeContentRecID;
		private int			_leafNodeID;
		private int			_publishedByAffiliationID;
		private int			_publishedBySubscriptionID;
		private JabberID	_publishedByJID;
		private int			_itemSize;
		private DateTime	_created;
		private DateTime	_lastModified;

		#endregion
		#region Construction

		/// <summary>
		/// Private, so instances come only from CreateFromDataReader, which sets every field
		/// directly.
		/// </summary>
		private NodeItem() {}

		#endregion
		#region Properties

		public int NodeContentRecID { get { return this._nodeContentRecID; } set { this._nodeContentRecID = value; } }
		public int LeafNodeId { get { return this._leafNodeID; } set { this._leafNodeID = value; } }
		public DateTime CreatedOn { get { return this._created; } }
		public DateTime LastModified { get { return this._lastModified; } }

		#endregion
		#region Methods

		/// <summary>
		/// The reader must be positioned on a row holding every column named below; GetOrdinal
		/// throws if one is absent.
		/// </summary>
		public static NodeItem CreateFromDataReader( IDataReader dr)
		{
			NodeItem ni = new NodeItem();
			// Ordinals are looked up first because IsDBNull takes an index, and only these three
			// columns may be NULL.
			int PubAffIDOrd = dr.GetOrdinal("PublishedByNodeAffiliationID");
			int PubSubIDOrd = dr.GetOrdinal("PublishedByNodeSubscriptionID");
			int PubJIDOrd = dr.GetOrdinal("PublishedByJID");

			ni._nodeContentRecID = Convert.ToInt32( dr["NodeContentID"]);
			ni._leafNodeID = Convert.ToInt32( dr["LeafNodeID"]);
			if( dr.IsDBNull( PubAffIDOrd))
			{
				// -1 stands in for a NULL affiliation; the subscription column below follows the
				// same rule.
				ni._publishedByAffiliationID = -1;
			}
			else
			{
				ni._publishedByAffiliationID = Convert.ToInt32( dr[PubAffIDOrd]);
			}
			if( dr.IsDBNull( PubSubIDOrd))
			{
				ni._publishedBySubscriptionID = -1;
			}
			else
			{
				ni._publishedBySubscriptionID = Convert.ToInt32( dr[PubSubIDOrd]);
			}
			if( dr.IsDBNull( PubJIDOrd))
			{
				// A NULL publisher gives a default-constructed JabberID, never a null reference.
				ni._publishedByJID = new JabberID();
			}
			else
			{
				ni._publishedByJID = JabberID.Parse( Convert.ToString(dr[PubJIDOrd]));
			}

			ni.ItemID = Convert.ToString( dr["ItemID"]);
			ni._itemSize = Convert.ToInt32( dr["ItemSize"]);
			ni._created = Convert.ToDateTime( dr["CreatedDate"]);
			ni._lastModified = Convert.ToDateTime( dr["LastModifiedDate"]);

			string pPayloadCollectionXml = Convert.ToString( dr["ItemXML"]);
			// Parsing the payload last fills the inherited payload collection on the fully
			// populated item.
			NodeItem.ConvertFromString( pPayloadCollectionXml, ni);

			return ni;
		}

		/// <summary>
		/// Creates an "items" root, lets the payload collection write its content into it, and
		/// returns only that element's markup.
		/// </summary>
		public static string ConvertToString( PubSubItem item)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xe = xmlDoc.CreateElement("items");
			xmlDoc.AppendChild(xe);

			item.EventItemPayloadCollection.GetProperties( xe);

			return xe.OuterXml;
		}

		public static void ConvertFromString( string x, PubSubItem itemToPopulate)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the stored XML are not
			// fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(x);

			// Takes the first child named "items", which is the root written by ConvertToString;
			// another root name yields null here.
			XmlElement xe = xmlDoc["items"];

			// Set the properties
			itemToPopulate.EventItemPayloadCollection.SetProperties( xe);
		}

		#endregion
	}
}
