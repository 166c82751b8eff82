/*
 * Wraps each create, update, delete and read of pub-sub node content rows in one stored procedure
 * call through the inherited static daHelper. Every public method follows the same path: an
 * optional verbose trace, size checks on some string arguments, a parameter list that starts with
 * a return-value parameter, and a procedure name resolved by GetStoredProcName for the current
 * daHelperType. Write methods return the ExecuteNonQuery result and throw
 * StoredProcedureArgumentException when it is 0. Read methods hand back the IDataReader from
 * ExecuteReader without checking or disposing it. The only state is static: the inherited helper
 * and its type, plus the cached _myType.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary>
	/// NodeContents Data Access Methods
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class NodeContents : DataAccessLibraryBase
	{
		/// <summary>
		/// Type passed to every WTrace call so that trace output is attributed to this class.
		/// </summary>
		private static Type	_myType = typeof(NodeContents);
		#region Trace Category
		/// <summary>
		/// Category string shared by every trace message in this class.
		/// </summary>
		const string TRACE_CATEGORY_PUBSUB_NodeContents = "PUBSUB_Data_NodeContents";
		#endregion

		#region Create, Update, Delete

		#region Create

		#region CreateNodeContent
		/// <summary>
		/// Inserts one content item for a leaf node. A publisher affiliation or subscription ID of
		/// -1 and an empty publishedByJID are sent as DBNull, so callers use -1 and String.Empty to
		/// mean "absent". Returns the ExecuteNonQuery result; 0 raises
		/// StoredProcedureArgumentException.
		/// </summary>
		static public int CreateNodeContent( int		leafNodeID,
														String	itemID,
														int		publishedByNodeAffiliationID,
														int		publishedByNodeSubscriptionID,
														String	publishedByJID,
														int		itemSize,
														String	itemXML
														)
		{
			// Checking TraceEnabled first means string.Format only runs when tracing is on.
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Creating new Database PUBSUB Node Content on LeafNodeID: {0}", leafNodeID));
			}
			// The limit 200 here equals NodeContentFields.ItemID_MaxLen and PublishedByJID_MaxLen,
			// and both calls run before any parameter is built.
			DataAccessHelper.ValidateParameterSize ("itemID", itemID, 200);
			DataAccessHelper.ValidateParameterSize ("publishedByJID", publishedByJID, 200);
			#region Query

			IDataParameter	pReturn							= daHelper.GetReturnValueParameter() ;
			IDataParameter	pLeafNodeID						= daHelper.GetInputParameter("@pLeafNodeID",						DbType.Int32,	leafNodeID);
			IDataParameter pItemID							= daHelper.GetInputParameter("@pItemID",						DbType.String,	itemID);
			// Example: an ID of -1 becomes DBNull.Value, while 42 is boxed to object so that both
			// branches of the conditional share one type.
			IDataParameter pPublishedByNodeAffiliationID	= daHelper.GetInputParameter("@pPublishedByNodeAffiliationID",	DbType.Int32,	(publishedByNodeAffiliationID.Equals(-1))? DBNull.Value : (object)publishedByNodeAffiliationID);
			IDataParameter pPublishedByNodeSubscriptionID	= daHelper.GetInputParameter("@pPublishedByNodeSubscriptionID",	DbType.Int32,	(publishedByNodeSubscriptionID.Equals(-1))? DBNull.Value : (object)publishedByNodeSubscriptionID);
			// An empty JID is stored as DBNull. A null publishedByJID that reaches Equals here
			// throws NullReferenceException rather than mapping to DBNull.
			IDataParameter pPublishedByJID					= daHelper.GetInputParameter("@pPublishedByJID",				DbType.String,	(!publishedByJID.Equals(String.Empty)) ? (object)publishedByJID : DBNull.Value);
			IDataParameter pItemSize						= daHelper.GetInputParameter("@pItemSize",						DbType.Int32,	itemSize);
			IDataParameter pItemXML							= daHelper.GetInputParameter("@pItemXML",						DbType.String,	itemXML, true);

			IDataParameter pNodeContentID					= daHelper.GetOutputParameter("@pNodeContentID",				DbType.Int32);


			// GetStoredProcName supplies the provider-specific name, for example
			// dbo.PRC_PSB_InsertNodeContent on SQL Server. The parameters follow the return-value
			// parameter in the order they were built above.
			int results = daHelper.ExecuteNonQuery(GetStoredProcName("CreateNodeContent"), 
				pReturn,
				pLeafNodeID,
				pItemID,
				pPublishedByNodeAffiliationID,
				pPublishedByNodeSubscriptionID,
				pPublishedByJID,
				pItemSize,
				pItemXML,
				pNodeContentID);

			#endregion
			// Only a zero result is treated as failure; any other value, including a negative one,
			// is returned unchanged.
			if (results == 0)
				throw new StoredProcedureArgumentException ("CreateNodeContent");
			return results;
		}
		#endregion
		#endregion
		#region Update

		#region UpdateNodeContent
		/// <summary>
		/// Rewrites every column of the row identified by nodeContentID. It uses the same -1 and
		/// String.Empty to DBNull mapping and the same size limits as CreateNodeContent.
		/// </summary>
		static public int UpdateNodeContent(	int		nodeContentID,
														int		leafNodeID,
														String	itemID,
														int		publishedByNodeAffiliationID,
														int		publishedByNodeSubscriptionID,
														String	publishedByJID,
														int		itemSize,
														String	itemXML
														)
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Updating Database PUBSUB Node Content: {0}", nodeContentID));
			}
			DataAccessHelper.ValidateParameterSize ("itemID", itemID, 200);
			DataAccessHelper.ValidateParameterSize ("publishedByJID", publishedByJID, 200);
			#region Query

			IDataParameter pReturn							= daHelper.GetReturnValueParameter() ;
			// Unlike the create path, the row ID is an input here, and no output parameter is
			// added.
			IDataParameter pNodeContentID					= daHelper.GetInputParameter("@pNodeContentID",					DbType.Int32,	nodeContentID);
			IDataParameter pLeafNodeID						= daHelper.GetInputParameter("@pLeafNodeID",					DbType.Int32,	leafNodeID);
			IDataParameter pItemID							= daHelper.GetInputParameter("@pItemID",						DbType.String,	itemID);
			IDataParameter pPublishedByNodeAffiliationID	= daHelper.GetInputParameter("@pPublishedByNodeAffiliationID",	DbType.Int32,	(publishedByNodeAffiliationID.Equals(-1))? DBNull.Value : (object)publishedByNodeAffiliationID);
			IDataParameter pPublishedByNodeSubscriptionID	= daHelper.GetInputParameter("@pPublishedByNodeSubscriptionID",	DbType.Int32,	(publishedByNodeSubscriptionID.Equals(-1))? DBNull.Value : (object)publishedByNodeSubscriptionID);
			IDataParameter pPublishedByJID					= daHelper.GetInputParameter("@pPublishedByJID",				DbType.String,	(!publishedByJID.Equals(String.Empty)) ? (object)publishedByJID : DBNull.Value);
			IDataParameter pItemSize						= daHelper.GetInputParameter("@pItemSize",						DbType.Int32,	itemSize);
			IDataParameter pItemXML							= daHelper.GetInputParameter("@pItemXML",						DbType.String,	itemXML, true);


			int results = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateNodeContent"), 
				pReturn,
				pNodeContentID,
				pLeafNodeID,
				pItemID,
				pPublishedByNodeAffiliationID,
				pPublishedByNodeSubscriptionID,
				pPublishedByJID,
				pItemSize,
				pItemXML);

			#endregion
			// Same rule as the create path: a result of 0 throws, and anything else goes back to
			// the caller.
			if (results == 0)
				throw new StoredProcedureArgumentException ("UpdateNodeContent");
			return results;
		}
		#endregion
		#endregion
		#region Delete

		#region DeleteNodeContent
		/// <summary>
		/// Removes one content row by its ID. If the procedure call yields 0, the method throws
		/// instead of returning, so callers see that case as an exception.
		/// </summary>
		static public int DeleteNodeContent( int nodeContentID )
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Deleting Database PUBSUB Node Content: {0}", nodeContentID));
			}
			#region Query
			IDataParameter	pReturn			= daHelper.GetReturnValueParameter() ;
			IDataParameter	pNodeContentID	= daHelper.GetInputParameter("@pNodeContentID", DbType.Int32, nodeContentID);

			int results = daHelper.ExecuteNonQuery
				(GetStoredProcName("DeleteNodeContent"), 
				pReturn,
				pNodeContentID);
			#endregion
			if (results == 0)
				throw new StoredProcedureArgumentException ("DeleteNodeContent");
			return results;
		}
		#endregion


		#region DeleteNodeContentByLeafNodeItemID
		/// <summary>
		/// Deletes by the pair of leaf node and item ID. Only itemID is size-checked because
		/// leafNodeID is an integer.
		/// </summary>
		static public int DeleteNodeContentByLeafNodeItemID(	int		leafNodeID,
														string	itemID
															)
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Deleting Database PUBSUB Node Content for Leaf Node: {0} & ItemID: {1}", leafNodeID, itemID));
			}
			DataAccessHelper.ValidateParameterSize ("itemID", itemID, 200);
			#region Query

			IDataParameter pReturn		= daHelper.GetReturnValueParameter() ;
			IDataParameter pLeafNodeID	= daHelper.GetInputParameter("@pLeafNodeID",	DbType.Int32,	leafNodeID);
			IDataParameter pItemID		= daHelper.GetInputParameter("@pItemID",		DbType.String, 	itemID);

			int results = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteNodeContentByLeafNodeItemID"), 
				pReturn,
				pLeafNodeID,
				pItemID);

			#endregion
			if (results == 0)
				throw new StoredProcedureArgumentException ("DeleteNodeContentByLeafNodeItemID");
			return results;
		}
		#endregion


		#region DeleteNodeContentsByLeafNode
		/// <summary>
		/// Deletes every content row of a leaf node in one procedure call. A result of 0 throws
		/// here too, so every caller must be prepared for StoredProcedureArgumentException.
		/// </summary>
		static public int DeleteNodeContentsByLeafNode(	int		leafNodeID )
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Deleting Database PUBSUB Node Contents for Leaf Node: {0}", leafNodeID));
			}
			#region Query

			IDataParameter pReturn		= daHelper.GetReturnValueParameter() ;
			IDataParameter pLeafNodeID	= daHelper.GetInputParameter("@pLeafNodeID",	DbType.Int32,	leafNodeID);

			int results = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteNodeContentsByLeafNode"), 
				pReturn,
				pLeafNodeID);

			#endregion
			if (results == 0)
				throw new StoredProcedureArgumentException ("DeleteNodeContentsByLeafNode");
			return results;
		}
		#endregion
		#endregion

		#endregion Create, Update, Delete





		#region Read


		#region ReadNodeContentByID
		static public IDataReader ReadNodeContentByID( int nodeContentID )
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Reading Database PUBSUB Node Content by ID: {0}", nodeContentID));
			}
			#region Query
			IDataParameter	pReturn			= daHelper.GetReturnValueParameter() ;
			IDataParameter	pNodeContentID	= daHelper.GetInputParameter( "@pNodeContentID", DbType.Int32, nodeContentID );
			IDataParameter	pDataset		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");


			IDataReader results = daHelper.ExecuteReader
				(GetStoredProcName("ReadNodeContentByID"), 
				pReturn,
				pNodeContentID,
				pDataset );

			#endregion
			return results;
		}
		#endregion


		#region ReadNodeContentByLeafNodeItemID
		/// <summary>
		/// Looks up by leaf node and item ID. Unlike the delete that uses the same key, itemID is
		/// not size-checked here.
		/// </summary>
		static public IDataReader ReadNodeContentByLeafNodeItemID(	int				leafNodeID,
														string	itemID )
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Reading Database PUBSUB Node Contents by LeafNodeID: {0} and ItemID: {1}", leafNodeID, itemID));
			}
			#region Query

			IDataParameter pReturn		= daHelper.GetReturnValueParameter() ;
			IDataParameter pLeafNodeID	= daHelper.GetInputParameter("@pLeafNodeID",	DbType.Int32,	leafNodeID);
			IDataParameter pItemID		= daHelper.GetInputParameter("@pItemID",		DbType.String, 	itemID);
			IDataParameter pDataset		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader results = daHelper.ExecuteReader(GetStoredProcName("ReadNodeContentByLeafNodeItemID"), 
				pReturn,
				pLeafNodeID,
				pItemID,
				pDataset );

			#endregion
			return results;			
		}
		#endregion


		#region ReadNodeContentsByLeafNodeID
		/// <summary>
		/// numberOfItems is passed as a plain Int32 with no DBNull mapping, so any value, including
		/// -1, reaches the procedure as it is.
		/// </summary>
		static public IDataReader ReadNodeContentsByLeafNodeID(	int leafNodeID, 
															int numberOfItems)
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Reading Database PUBSUB Node Contents by LeafNodeID: {0}", leafNodeID));
			}
			#region Query

			IDataParameter pReturn			= daHelper.GetReturnValueParameter() ;
			IDataParameter pLeafNodeID		= daHelper.GetInputParameter("@pLeafNodeID",		DbType.Int32,		leafNodeID);
			IDataParameter pNumberOfItems	= daHelper.GetInputParameter("@pNumberOfItems",		DbType.Int32,		numberOfItems);
			IDataParameter pDataset			= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader results = daHelper.ExecuteReader(GetStoredProcName("ReadNodeContentsByLeafNodeID"), 
				pReturn,
				pLeafNodeID,
				pNumberOfItems,
				pDataset );

			#endregion
			return results;
		}
		#endregion


		/// <summary>
		/// Convenience overload that passes -1 as numberOfItems to the two-argument version, which
		/// forwards it unchanged.
		/// </summary>
		static public IDataReader ReadNodeContentsByLeafNodeID(	int leafNodeID ) 
		{ 
			return ReadNodeContentsByLeafNodeID(leafNodeID, -1);
		}







		#region ReadAllNodeContents
		/// <summary>
		/// Reads every content row across all leaf nodes; only the return-value and dataset
		/// parameters are sent.
		/// </summary>
		static public IDataReader ReadAllNodeContents()
		{
			if  ( WTrace.TraceEnabled ) {
				WTrace.TraceVerbose (TRACE_CATEGORY_PUBSUB_NodeContents, _myType, string.Format("Reading All Database PUBSUB Node Contents"));
			}
			#region Query
			IDataParameter	pReturn		= daHelper.GetReturnValueParameter() ;
			IDataParameter	pDataset	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			IDataReader results = daHelper.ExecuteReader
				(GetStoredProcName("ReadAllNodeContents"), 
				pReturn,
				pDataset );

			#endregion
			return results;
		}
		#endregion
		#endregion Read


		#region Internal Utility Methods functions

		#region GetStoredProcName
		/// <summary>
		/// Maps a method name to the stored procedure name for the data source in daHelperType: the
		/// first switch picks a schema prefix and the second picks the name. Example: MSSQLServer
		/// with ReadAllNodeContents gives dbo.PRC_PSB_ReadNodeContents, while Oracle gives
		/// PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_ReadAllNodeContents. An unlisted method name on a
		/// listed source falls through to String.Empty, and an unlisted source throws
		/// InvalidDataSourceException.
		/// </summary>
		private static string GetStoredProcName(string methodName) 
		{
			DataSourcesEnum dbType = daHelperType;
			// This variable holds only the schema prefix, not a connection string.
			string connectionString = string.Empty;
			
			switch ( dbType )
			{
				case DataSourcesEnum.MSSQLServer:
				{
					// Only SQL Server gets the dbo. prefix; every other source keeps the empty
					// prefix.
					connectionString = "dbo.";
					break;
				}
				default: 
				{
					connectionString = string.Empty;
					break;
				}
			}

			switch ( dbType )
			{
				case DataSourcesEnum.MSSQLServer:
				// These three sources share one name table, and only the prefix from the first
				// switch differs between them.
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					switch ( methodName )
					{
						case "CreateNodeContent":
							return connectionString + "PRC_PSB_InsertNodeContent";

						case "UpdateNodeContent":
							return connectionString + "PRC_PSB_UpdateNodeContent";

						case "DeleteNodeContent":
							return connectionString + "PRC_PSB_DeleteNodeContent";

						case "DeleteNodeContentByLeafNodeItemID":
							return connectionString + "PRC_PSB_DeleteNodeContentByLeafNodeItemID";

						case "DeleteNodeContentsByLeafNode":
							return connectionString + "PRC_PSB_DeleteNodeContentsByLeafNode";






						case "ReadNodeContentByID":
							return connectionString + "PRC_PSB_ReadNodeContentByID";

						case "ReadNodeContentByLeafNodeItemID":
							return connectionString + "PRC_PSB_ReadNodeContentByLeafNodeItemID";

						case "ReadNodeContentsByLeafNodeID":
							return connectionString + "PRC_PSB_ReadNodeContentsByLeafNodeID";

						case "ReadAllNodeContents":
							// The procedure name here has no "All" in it, unlike the method name
							// that maps to it.
							return connectionString + "PRC_PSB_ReadNodeContents";
					}
					break;
				// Oracle names are package-qualified and do not use the prefix; several are
				// abbreviated, for example PRC_PSB_DelNodeContntByLeafItm.
				case DataSourcesEnum.Oracle:
					switch ( methodName )
					{
						case "CreateNodeContent":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_InsNodeContent";

						case "UpdateNodeContent":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_UpdNodeContent";

						case "DeleteNodeContent":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_DelNodeContent";

						case "DeleteNodeContentByLeafNodeItemID":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_DelNodeContntByLeafItm";

						case "DeleteNodeContentsByLeafNode":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_DelNodeContentsByLeaf";





						case "ReadNodeContentByID":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_ReadNodeContentByID";

						case "ReadNodeContentByLeafNodeItemID":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_ReadNdeContntByLeafItm";

						case "ReadNodeContentsByLeafNodeID":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_ReadNodeContentsByLeaf";

						case "ReadAllNodeContents":
							return "PKG_PSB_NODE_CONTENT_PROCS.PRC_PSB_ReadAllNodeContents";
					}
					break;
				// Any data source not listed above throws before the method name is looked at.
				default:
					throw new InvalidDataSourceException(methodName);
			}
			// Reached only when a listed source gets a method name with no case. The public
			// methods pass the result straight to daHelper.
			return String.Empty;
		}
		#endregion


		#endregion //Internal Utility Methods functions
	}
}
