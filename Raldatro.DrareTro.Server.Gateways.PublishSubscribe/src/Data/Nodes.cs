/*
 * Maps publish-subscribe node operations onto stored procedures for base nodes, collection nodes,
 * parent-collection links, leaf nodes and collection-leaf links, plus a node-type lookup. Each
 * public method traces when enabled, size-checks its string inputs, builds IDataParameter objects
 * through daHelper, resolves the procedure name for the current daHelperType with
 * GetStoredProcName, and runs daHelper.ExecuteNonQuery or ExecuteReader. Writes and GetNodeType
 * throw StoredProcedureArgumentException when the helper returns 0 and otherwise return that
 * integer; reads hand back the IDataReader unread. Calls share no per-call state, only the static
 * trace fields and daHelper.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary>
	/// Data wrapper class for Node related database transactions.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class Nodes : DataAccessLibraryBase
	{
		/// <summary>
		/// Trace category shared by every trace call in this class, so all node data access can be
		/// filtered under one name.
		/// </summary>
		private const string TRACE_CATEGORY_PUBSUB_Nodes = "PUBSUB_Data_Nodes";

		/// <summary>
		/// Cached type passed to every trace call so that trace output is attributed to this class.
		/// </summary>
		private static Type _myType = typeof(Nodes);

		//------------------ PUBSUB_BaseNodes ---------------------- //
		public static int CreateBaseNode(
			string nodeID,
			string domain,
			int publishModelID,
			int subscriptionModelID,
			string ownerJID,
			int subscriptionApproverAffiliateID,
			string nodeName,
			string language,
			string nodeDescription,
			bool notifyConfig,
			bool notifyDelete,
			bool notifyRetract,
			bool presenceBasedDelivery,
			bool sendItemsSubscribe,
			bool subscribe,
			int maxItems,
			int maxPayloadSize)
		{
			// The message is built only when tracing is on, so String.Format costs nothing
			// otherwise. The same guard is used in every method.
			if (WTrace.TraceEnabled)
			{
				// Only nodeID goes into the trace message; the other sixteen arguments, the domain
				// and owner included, are not logged here.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType, String.Format("Creating new Database PUBSUB Base Node on NodeID: {0}", nodeID));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// The size limits below are checked before any parameter is built, so an oversized
			// value stops the call before the database is reached. They are the same limits used
			// in the update methods and should stay in step with the column sizes.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);
			// ownerJID has the same 200 limit as nodeID, while domain, nodeName and language are
			// held to 100. If a check throws, the checks after it never run, so only the first
			// oversized argument is reported.
			DataAccessHelper.ValidateParameterSize("ownerJID", ownerJID, 200);
			DataAccessHelper.ValidateParameterSize("nodeName", nodeName, 100);
			DataAccessHelper.ValidateParameterSize("language", language, 100);
			// nodeDescription has the widest limit in this class, 500. These checks run before any
			// parameter object is built, so a rejected call never reaches daHelper.
			DataAccessHelper.ValidateParameterSize("nodeDescription", nodeDescription, 500);


			// The return-value parameter is created first and passed first to ExecuteNonQuery,
			// ahead of the inputs and the output ID. Each method in this class keeps that order.
			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The quoted names such as "@pNodeID" are what the procedure sees, so they must change
			// together with the procedure's declaration. The C# variable names play no part in the
			// call.
			IDataParameter nodeIDParam				= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam				= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			// The model IDs get no range check. 0 and negative values reach the procedure
			// unchanged, and any meaning they have is up to the procedure.
			IDataParameter publishModelIDParam		= daHelper.GetInputParameter("@pPublishModelID", DbType.Int32, publishModelID);
			IDataParameter subscriptionModelIDParam	= daHelper.GetInputParameter("@pSubscriptionModelID", DbType.Int32, subscriptionModelID);
			// ownerJID is sent exactly as given after the size check. Nothing here parses it,
			// trims it or changes its case.
			IDataParameter ownerJIDParam			= daHelper.GetInputParameter("@pOwnerJID", DbType.String, ownerJID);
			// A caller passes -1 to mean no subscription approver; it is sent as DBNull so the
			// procedure receives a database NULL rather than the number -1. Any other value,
			// including 0, is sent unchanged.
			IDataParameter subscriptionApproverAffiliateIDParam = daHelper.GetInputParameter("@pSubscrptionApproveAffiliateID", DbType.Int32, 
								(subscriptionApproverAffiliateID.Equals(-1) ? System.DBNull.Value : (object)subscriptionApproverAffiliateID));
			// No empty-to-NULL conversion is done for the strings. The -1 rule applies only to the
			// approver ID, so an empty nodeName is sent as an empty string.
			IDataParameter nodeNameParam			= daHelper.GetInputParameter("@pNodeName", DbType.String, nodeName);
			IDataParameter languageParam			= daHelper.GetInputParameter("@pLanguage", DbType.String, language);
			IDataParameter nodeDescriptionParam		= daHelper.GetInputParameter("@pNodeDescription", DbType.String, nodeDescription);
			// The six flags below are all sent as DbType.Boolean. How each provider stores a
			// boolean is left to daHelper.
			IDataParameter notifyConfigParam		= daHelper.GetInputParameter("@pNotifyConfig", DbType.Boolean, notifyConfig);
			IDataParameter notifyDeleteParam		= daHelper.GetInputParameter("@pNotifyDelete", DbType.Boolean, notifyDelete);
			IDataParameter notifyRetractParam		= daHelper.GetInputParameter("@pNotifyRetract", DbType.Boolean, notifyRetract);
			IDataParameter presenceBasedDeliveryParam= daHelper.GetInputParameter("@pPresenceBasedDelivery", DbType.Boolean, presenceBasedDelivery);
			IDataParameter sendItemsSubscribeParam	= daHelper.GetInputParameter("@pSendItemsSubscribe", DbType.Boolean, sendItemsSubscribe);
			IDataParameter subscribeParam			= daHelper.GetInputParameter("@pSubscribe", DbType.Boolean, subscribe);
			// maxItems and maxPayloadSize get no range check either. 0 and negative values are
			// passed through as they are.
			IDataParameter maxItemsParam			= daHelper.GetInputParameter("@pMaxItems", DbType.Int32, maxItems);
			IDataParameter maxPayloadSizeParam		= daHelper.GetInputParameter("@pMaxPayloadSize", DbType.Int32, maxPayloadSize);
			// The new base node's ID comes back through this output parameter. This method returns
			// only retVal and does not read the output parameter.
			IDataParameter baseNodeIDParam			= daHelper.GetOutputParameter("@pBaseNodeID", DbType.Int32);


			// The parameter list must match the names and types declared by the procedure for both
			// the SQL Server and Oracle variants.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateBaseNode"), rvParam, nodeIDParam, domainParam,
				publishModelIDParam, subscriptionModelIDParam, ownerJIDParam, subscriptionApproverAffiliateIDParam,
				nodeNameParam, languageParam, nodeDescriptionParam, notifyConfigParam, notifyDeleteParam, notifyRetractParam,
				presenceBasedDeliveryParam, sendItemsSubscribeParam, subscribeParam, maxItemsParam, maxPayloadSizeParam,
				baseNodeIDParam);

			// Validate call variables
			if (retVal == 0)
			{
				// Only a result of exactly 0 counts as failure. The exception is built from the
				// method name and not from the resolved procedure name, so it reads the same on
				// every data source.
				throw new StoredProcedureArgumentException("CreateBaseNode");
			}

			// Any nonzero result, a negative one included, is returned as it came from
			// ExecuteNonQuery.
			return retVal;
		}

		/// <summary>
		/// Updates a base node identified by its numeric ID. It takes the same field set and limits
		/// as CreateBaseNode, with baseNodeID first in place of the output ID.
		/// </summary>
		public static int UpdateBaseNode(
			int baseNodeID,
			string nodeID,
			string domain,
			int publishModelID,
			int subscriptionModelID,
			string ownerJID,
			int subscriptionApproverAffiliateID,
			string nodeName,
			string language,
			string nodeDescription,
			bool notifyConfig,
			bool notifyDelete,
			bool notifyRetract,
			bool presenceBasedDelivery,
			bool sendItemsSubscribe,
			bool subscribe,
			int maxItems,
			int maxPayloadSize)
		{
			// An update can't send only the changed fields. Every field is passed on each call, so
			// a caller changing one value has to supply the current values of all the rest.
			if (WTrace.TraceEnabled)
			{
				// Only the numeric key is traced, not nodeID or domain.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Updating Database PUBSUB Base Node : {0}", baseNodeID));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// The limits match CreateBaseNode: domain 100, ownerJID 200, nodeName and language
			// 100, nodeDescription 500. So any row written by create can be rewritten here with
			// the same values.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);
			DataAccessHelper.ValidateParameterSize("ownerJID", ownerJID, 200);
			DataAccessHelper.ValidateParameterSize("nodeName", nodeName, 100);
			DataAccessHelper.ValidateParameterSize("language", language, 100);
			DataAccessHelper.ValidateParameterSize("nodeDescription", nodeDescription, 500);

			// This list has no output parameter because the node already has its ID. The numeric
			// key takes its place as the first input.
			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// baseNodeID is not checked for 0 or negative values. Whether such a key matches a row
			// is decided by the procedure.
			IDataParameter baseNodeIDParam			= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			IDataParameter nodeIDParam				= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam				= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			IDataParameter publishModelIDParam		= daHelper.GetInputParameter("@pPublishModelID", DbType.Int32, publishModelID);
			IDataParameter subscriptionModelIDParam	= daHelper.GetInputParameter("@pSubscriptionModelID", DbType.Int32, subscriptionModelID);
			IDataParameter ownerJIDParam			= daHelper.GetInputParameter("@pOwnerJID", DbType.String, ownerJID);
			// The same -1-to-DBNull rule as on create applies here, so an update with -1 clears
			// the approver rather than storing -1.
			IDataParameter subscriptionApproverAffiliateIDParam = daHelper.GetInputParameter("@pSubscrptionApproveAffiliateID", DbType.Int32, 
								(subscriptionApproverAffiliateID.Equals(-1) ? System.DBNull.Value : (object)subscriptionApproverAffiliateID));
			IDataParameter nodeNameParam			= daHelper.GetInputParameter("@pNodeName", DbType.String, nodeName);
			IDataParameter languageParam			= daHelper.GetInputParameter("@pLanguage", DbType.String, language);
			IDataParameter nodeDescriptionParam		= daHelper.GetInputParameter("@pNodeDescription", DbType.String, nodeDescription);
			IDataParameter notifyConfigParam		= daHelper.GetInputParameter("@pNotifyConfig", DbType.Boolean, notifyConfig);
			IDataParameter notifyDeleteParam		= daHelper.GetInputParameter("@pNotifyDelete", DbType.Boolean, notifyDelete);
			IDataParameter notifyRetractParam		= daHelper.GetInputParameter("@pNotifyRetract", DbType.Boolean, notifyRetract);
			IDataParameter presenceBasedDeliveryParam= daHelper.GetInputParameter("@pPresenceBasedDelivery", DbType.Boolean, presenceBasedDelivery);
			IDataParameter sendItemsSubscribeParam	= daHelper.GetInputParameter("@pSendItemsSubscribe", DbType.Boolean, sendItemsSubscribe);
			IDataParameter subscribeParam			= daHelper.GetInputParameter("@pSubscribe", DbType.Boolean, subscribe);
			IDataParameter maxItemsParam			= daHelper.GetInputParameter("@pMaxItems", DbType.Int32, maxItems);
			IDataParameter maxPayloadSizeParam		= daHelper.GetInputParameter("@pMaxPayloadSize", DbType.Int32, maxPayloadSize);


			// Arguments go in this order: rvParam, then the key, then the fields in
			// CreateBaseNode's order without the trailing output parameter.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateBaseNode"), 
				rvParam, baseNodeIDParam, nodeIDParam, domainParam,
				publishModelIDParam, subscriptionModelIDParam, ownerJIDParam, subscriptionApproverAffiliateIDParam,
				nodeNameParam, languageParam, nodeDescriptionParam, notifyConfigParam, notifyDeleteParam, notifyRetractParam,
				presenceBasedDeliveryParam, sendItemsSubscribeParam, subscribeParam, maxItemsParam, maxPayloadSizeParam);

			// Validate call variables
			if (retVal == 0)
			{
				// Because a 0 result throws, a caller of this method never receives 0.
				throw new StoredProcedureArgumentException("UpdateBaseNode");
			}

			// The nonzero result is returned unchanged. The row's new values are not read back.
			return retVal;
		}

		/// <summary>
		/// Updates a base node found by node ID and domain instead of by numeric ID. Both key
		/// values are limited in size the same way as on create.
		/// </summary>
		public static int UpdateBaseNodeByNodeDomain(
			string nodeID,
			string domain,
			int publishModelID,
			int subscriptionModelID,
			string ownerJID,
			int subscriptionApproverAffiliateID,
			string nodeName,
			string language,
			string nodeDescription,
			bool notifyConfig,
			bool notifyDelete,
			bool notifyRetract,
			bool presenceBasedDelivery,
			bool sendItemsSubscribe,
			bool subscribe,
			int maxItems,
			int maxPayloadSize)
		{
			// No numeric ID is passed, so nodeID and domain are both the lookup key and the only
			// node ID and domain values sent. This call therefore can't give a node a new nodeID
			// or domain; UpdateBaseNode, which keys on the numeric ID, is the method in this class
			// that also passes those two fields.
			if (WTrace.TraceEnabled)
			{
				// This trace is written before validation, so an oversized key still shows up in
				// the trace output before the size check rejects it.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Updating Database PUBSUB Base Node by NodeID: {0} and Domain: {1}", nodeID, domain));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// These two key checks match ReadBaseNodeByNodeDomain and DeleteBaseNodeByNodeDomain,
			// so a key that passes here also passes there.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);
			DataAccessHelper.ValidateParameterSize("ownerJID", ownerJID, 200);
			DataAccessHelper.ValidateParameterSize("nodeName", nodeName, 100);
			DataAccessHelper.ValidateParameterSize("language", language, 100);
			DataAccessHelper.ValidateParameterSize("nodeDescription", nodeDescription, 500);

			// The parameters are those of UpdateBaseNode minus the numeric key, in the same order.
			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam				= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam				= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			IDataParameter publishModelIDParam		= daHelper.GetInputParameter("@pPublishModelID", DbType.Int32, publishModelID);
			IDataParameter subscriptionModelIDParam	= daHelper.GetInputParameter("@pSubscriptionModelID", DbType.Int32, subscriptionModelID);
			IDataParameter ownerJIDParam			= daHelper.GetInputParameter("@pOwnerJID", DbType.String, ownerJID);
			// The same -1-to-DBNull rule applies here.
			IDataParameter subscriptionApproverAffiliateIDParam = daHelper.GetInputParameter("@pSubscrptionApproveAffiliateID", DbType.Int32, 
								(subscriptionApproverAffiliateID.Equals(-1) ? System.DBNull.Value : (object)subscriptionApproverAffiliateID));
			IDataParameter nodeNameParam			= daHelper.GetInputParameter("@pNodeName", DbType.String, nodeName);
			IDataParameter languageParam			= daHelper.GetInputParameter("@pLanguage", DbType.String, language);
			IDataParameter nodeDescriptionParam		= daHelper.GetInputParameter("@pNodeDescription", DbType.String, nodeDescription);
			IDataParameter notifyConfigParam		= daHelper.GetInputParameter("@pNotifyConfig", DbType.Boolean, notifyConfig);
			IDataParameter notifyDeleteParam		= daHelper.GetInputParameter("@pNotifyDelete", DbType.Boolean, notifyDelete);
			IDataParameter notifyRetractParam		= daHelper.GetInputParameter("@pNotifyRetract", DbType.Boolean, notifyRetract);
			IDataParameter presenceBasedDeliveryParam= daHelper.GetInputParameter("@pPresenceBasedDelivery", DbType.Boolean, presenceBasedDelivery);
			IDataParameter sendItemsSubscribeParam	= daHelper.GetInputParameter("@pSendItemsSubscribe", DbType.Boolean, sendItemsSubscribe);
			IDataParameter subscribeParam			= daHelper.GetInputParameter("@pSubscribe", DbType.Boolean, subscribe);
			IDataParameter maxItemsParam			= daHelper.GetInputParameter("@pMaxItems", DbType.Int32, maxItems);
			IDataParameter maxPayloadSizeParam		= daHelper.GetInputParameter("@pMaxPayloadSize", DbType.Int32, maxPayloadSize);


			// Argument order matches the parameter list built above: rvParam, the two key strings,
			// then the fields.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateBaseNodeByNodeDomain"), 
				rvParam, nodeIDParam, domainParam,
				publishModelIDParam, subscriptionModelIDParam, ownerJIDParam, subscriptionApproverAffiliateIDParam,
				nodeNameParam, languageParam, nodeDescriptionParam, notifyConfigParam, notifyDeleteParam, notifyRetractParam,
				presenceBasedDeliveryParam, sendItemsSubscribeParam, subscribeParam, maxItemsParam, maxPayloadSizeParam);

			// Validate call variables
			if (retVal == 0)
			{
				// 0 throws here as in the other writes. A nonzero result is the only thing this
				// method returns.
				throw new StoredProcedureArgumentException("UpdateBaseNodeByNodeDomain");
			}

			return retVal;
		}

		/// <summary>
		/// Deletes a base node by numeric ID. A zero result throws rather than returning.
		/// </summary>
		public static int DeleteBaseNode(int baseNodeID)
		{	
			// The only input is an int, so no size checks run before the parameters are built.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Base Node : {0}", baseNodeID));
			}
		
			// Every delete builds only the return-value parameter and its key. None of them has an
			// output parameter.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter baseNodeIDParam	= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);

			// This call does not touch collection or leaf rows tied to the base node.
			// DeleteCollectionNodeByBaseNodeID and DeleteLeafNodeByBaseNodeID are separate calls,
			// and what the procedure itself does with dependent rows is outside this method.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteBaseNode"), rvParam, baseNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result, for example if the procedure reports nothing deleted for an unknown
				// ID, is turned into an exception and not returned.
				throw new StoredProcedureArgumentException("DeleteBaseNode");
			}
			
			// Any nonzero result is passed back as it is.
			return retVal;
		}

		/// <summary>
		/// Deletes a base node found by node ID and domain. The key values are size-checked before
		/// the call.
		/// </summary>
		public static int DeleteBaseNodeByNodeDomain(string nodeID, string domain)
		{	
			// The trace is written before the size checks, so an oversized nodeID or domain is
			// still traced.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Base Node by NodeID: {0} and Domain: {1}", nodeID, domain));
			}
		
			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// The same key limits as the other node ID and domain methods: nodeID 200, domain 100.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);

			// The two key parameters come after rvParam in the order nodeID, then domain, which is
			// the order used in every node ID and domain call in this class.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam		= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam		= daHelper.GetInputParameter("@pDomain", DbType.String, domain);

			// The procedure name comes from GetStoredProcName, so the same call reaches a package
			// procedure on Oracle and a plain or "dbo." procedure elsewhere.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteBaseNodeByNodeDomain"), rvParam, nodeIDParam, domainParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// As in DeleteBaseNode, a 0 result throws.
				throw new StoredProcedureArgumentException("DeleteBaseNodeByNodeDomain");
			}
			
			// The nonzero result is returned to the caller.
			return retVal;
		}

		/// <summary>
		/// Reads one base node by its numeric ID and returns the helper's reader without reading
		/// it. Unlike the writes, no result is checked, so a missing ID does not throw here.
		/// </summary>
		public static IDataReader ReadBaseNodeByID(int baseNodeID)
		{
			if (WTrace.TraceEnabled)
			{
				// Only the numeric key is traced.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Base Node by ID: {0}", baseNodeID));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			// The ID is not range-checked; 0 or a negative value goes to the procedure as is.
			IDataParameter baseNodeIDParam	= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			// The cursor parameter is passed last in every read call in this class.
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader is neither read nor closed here, so the caller must consume and dispose
			// it.
			return daHelper.ExecuteReader(GetStoredProcName("ReadBaseNodeByID"), rvParam, baseNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Lookup by node ID and domain uses the same size limits as the writes (200 and 100), so
		/// any key that could be stored can also be looked up.
		/// </summary>
		public static IDataReader ReadBaseNodeByNodeDomain(string nodeID, string domain)
		{
			// Looks up a base node by its text key instead of its number. The reader is returned
			// as the helper gives it.
			if (WTrace.TraceEnabled)
			{
				// As with the other node ID and domain methods, tracing runs before validation.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Base Node by NodeID: {0} and Domain: {1}", nodeID, domain));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);

			// The parameter order is rvParam, the two keys, then the cursor.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam		= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam		= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			// Every read in this class builds its cursor with GetOutputParameterForDataset under
			// the one name "@pDatasetCursor".
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// No zero check follows a read, so an unknown key is not turned into an exception
			// here.
			return daHelper.ExecuteReader(GetStoredProcName("ReadBaseNodeByNodeDomain"), rvParam, nodeIDParam, domainParam, datasetParam);
		}

		/// <summary>
		/// Returns every base node with no filter. The reader is handed back unread.
		/// </summary>
		public static IDataReader ReadAllBaseNodes()
		{
			// There are no inputs, so nothing is validated. Only the return value and the cursor
			// are passed.
			if (WTrace.TraceEnabled)
			{
				// The format string has no placeholders, so String.Format returns the text
				// unchanged.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Base Nodes"));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The whole result set comes back through one reader, with no paging or filter applied
			// here.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllBaseNodes"), rvParam, datasetParam);
		}

		//------------------ PUBSUB_CollectionNodes ---------------------- //
		public static int CreateCollectionNode(int baseNodeID)
		{
			// Creates a collection node for an existing base node. The base node ID is the only
			// input and is not checked here.
			if (WTrace.TraceEnabled)
			{
				// The trace shows the base node ID, since the new collection node ID is not known
				// before the call.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Creating new Database PUBSUB Collection Node: {0}", baseNodeID));
			}

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			// The new collection node ID comes back through this output parameter, but this method
			// does not read it. Callers get only retVal.
			IDataParameter collectionNodeIDParam= daHelper.GetOutputParameter("@pCollectionNodeID", DbType.Int32);

			// The argument order is rvParam, the base node key, then the output ID.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateCollectionNode"), rvParam, baseNodeIDParam, collectionNodeIDParam);

			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws, as in every write.
				throw new StoredProcedureArgumentException("CreateCollectionNode");
			}

			// The nonzero result is returned as it came from ExecuteNonQuery.
			return retVal;
		}

		/// <summary>
		/// Removes a collection node by its own ID. Deletion by base node ID is a separate
		/// procedure below.
		/// </summary>
		public static int DeleteCollectionNode(int collectionNodeID)
		{	
			// The only input is an int key, so no size checks are needed.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Collection Node : {0}", collectionNodeID));
			}
		
			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			// The key is sent without a range check.
			IDataParameter collectionNodeIDParam= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);

			// Only the collection node row is named here. Base node, leaf and link rows are not
			// passed, so anything done to them is left to the procedure.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteCollectionNode"), rvParam, collectionNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// 0 throws, so a caller never receives 0 from this delete.
				throw new StoredProcedureArgumentException("DeleteCollectionNode");
			}
			
			// The nonzero result goes back unchanged.
			return retVal;
		}

		/// <summary>
		/// Deletes the collection node attached to the given base node ID.
		/// </summary>
		public static int DeleteCollectionNodeByBaseNodeID(int baseNodeID)
		{	
			// Targets the collection node through the base node it belongs to, so a caller holding
			// only the base node ID can remove it.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Collection Node by BaseNodeID: {0}", baseNodeID));
			}
		
			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);

			// GetStoredProcName maps this to a different procedure from DeleteCollectionNode on
			// every data source.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteCollectionNodeByBaseNodeID"), rvParam, baseNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// As with the other deletes, 0 throws.
				throw new StoredProcedureArgumentException("DeleteCollectionNodeByBaseNodeID");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Reads one collection node by its own ID.
		/// </summary>
		public static IDataReader ReadCollectionNodeByID(int collectionNodeID)
		{
			// Only the collection node's own ID is traced.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Collection Node by ID: {0}", collectionNodeID));
			}

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			// The ID is passed without a range check.
			IDataParameter collectionNodeIDParam= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter datasetParam			= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader is returned unread; closing it is the caller's job.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionNodeByID"), rvParam, collectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Reads the collection node attached to the given base node ID.
		/// </summary>
		public static IDataReader ReadCollectionNodeByBaseNodeID(int baseNodeID)
		{
			// The lookup goes through the base node key, so it is the read counterpart of
			// DeleteCollectionNodeByBaseNodeID.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Collection Node by BaseNodeID: {0}", baseNodeID));
			}

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			// The cursor is again passed last.
			IDataParameter datasetParam			= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// No result check is made, so a base node without a collection node does not throw
			// here.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionNodeByBaseNodeID"), rvParam, baseNodeIDParam, datasetParam);
		}

		/// <summary>
		/// The same node ID and domain size checks as for base nodes apply here.
		/// </summary>
		public static IDataReader ReadCollectionNodeByNodeDomain(string nodeID, string domain)
		{
			// The trace runs before the size checks, as in the base node version.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Collection Node by NodeID: {0} and Domain: {1}", nodeID, domain));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// In this class nodeID and domain are written only through the base node methods, so
			// the same 200 and 100 limits are used here.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);

			// The parameter order matches ReadBaseNodeByNodeDomain: rvParam, nodeID, domain,
			// cursor.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam		= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam		= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The reader comes back unread and unchecked.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionNodeByNodeDomain"), rvParam, nodeIDParam, domainParam, datasetParam);
		}

		/// <summary>
		/// Returns every collection node.
		/// </summary>
		public static IDataReader ReadAllCollectionNodes()
		{
			// There are no inputs and no validation; the reader holds the full set.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Collection Nodes"));
			}

			IDataParameter rvParam		= daHelper.GetReturnValueParameter();
			IDataParameter datasetParam	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// As with the other ReadAll methods, the procedure name drops "All" on SQL Server,
			// PostgreSQL and MySQL and keeps it on Oracle.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllCollectionNodes"), rvParam, datasetParam);
		}

		//------------------ PUBSUB_ParentCollectionNodes ---------------------- //
		public static int CreateParentCollectionNode(int collectionNodeID, int childCollectionNodeID)
		{
			// Links a child collection node under a parent. Both IDs are passed without checks, so
			// a self-link or a repeated pair is left to the procedure to accept or reject.
			if (WTrace.TraceEnabled)
			{
				// Only the parent collectionNodeID is traced; the child ID does not appear in the
				// message.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Creating new Database PUBSUB Parent Collection Node: {0}", collectionNodeID));
			}

			IDataParameter rvParam						= daHelper.GetReturnValueParameter();
			IDataParameter collectionNodeIDParam		= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			// The child ID goes second. Both are Int32, so swapping the two arguments compiles and
			// links the nodes the other way round.
			IDataParameter childCollectionNodeIDParam	= daHelper.GetInputParameter("@pChildCollectionNodeID", DbType.Int32, childCollectionNodeID);
			// The new link's ID comes back through this output parameter and is not read here.
			IDataParameter parentCollectionNodeIDParam	= daHelper.GetOutputParameter("@pParentCollectionNodeID", DbType.Int32);

			// The argument order is rvParam, parent, child, output ID.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateParentCollectionNode"), 
				rvParam, collectionNodeIDParam, childCollectionNodeIDParam, parentCollectionNodeIDParam);

			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("CreateParentCollectionNode");
			}

			// Only the nonzero result reaches the caller, not the new link ID.
			return retVal;
		}

		/// <summary>
		/// Deletes one parent-collection link by its own ID.
		/// </summary>
		public static int DeleteParentCollectionNode(int parentCollectionNodeID)
		{	
			// Removes a link by its own ID. The two collection nodes it joins are not passed.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Parent Collection Node : {0}", parentCollectionNodeID));
			}
		
			IDataParameter rvParam						= daHelper.GetReturnValueParameter();
			// The link ID is not range-checked.
			IDataParameter parentCollectionNodeIDParam	= daHelper.GetInputParameter("@pParentCollectionNodeID", DbType.Int32, parentCollectionNodeID);

			// The procedure name is resolved per data source like every other call.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteParentCollectionNode"), rvParam, parentCollectionNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws here as well.
				throw new StoredProcedureArgumentException("DeleteParentCollectionNode");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Deletes the link identified by the parent and child collection node pair, with no link
		/// ID needed.
		/// </summary>
		public static int DeleteParentCollectionNodeByUniqueKey(int collectionNodeID, int childCollectionNodeID)
		{	
			// The pair is passed parent first, child second, the same order as
			// CreateParentCollectionNode. Reversing them targets the reverse link, if one exists.
			if (WTrace.TraceEnabled)
			{
				// Both IDs appear in this trace, split over two concatenated literals.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Parent Collection Node by Collection Node: {0} and Child"
					+ " Collection Node: {1}", collectionNodeID, childCollectionNodeID));
			}
		
			IDataParameter rvParam						= daHelper.GetReturnValueParameter();
			IDataParameter collectionNodeIDParam		= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			// No output parameter is needed because nothing is created.
			IDataParameter childCollectionNodeIDParam	= daHelper.GetInputParameter("@pChildCollectionNodeID", DbType.Int32, childCollectionNodeID);

			// On SQL Server, PostgreSQL and MySQL this resolves to a "ByUniqueKey" procedure;
			// Oracle uses a shorter "ByKey" name.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteParentCollectionNodeByUniqueKey"), rvParam, collectionNodeIDParam, childCollectionNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// 0 throws, as in every write.
				throw new StoredProcedureArgumentException("DeleteParentCollectionNodeByUniqueKey");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Reads one parent-collection link by its own ID.
		/// </summary>
		public static IDataReader ReadParentCollectionNodeByID(int parentCollectionNodeID)
		{
			// Only the link ID is traced.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Parent Collection Node by ID: {0}", parentCollectionNodeID));
			}

			IDataParameter rvParam						= daHelper.GetReturnValueParameter();
			// The link ID is passed without a range check.
			IDataParameter parentCollectionNodeIDParam	= daHelper.GetInputParameter("@pParentCollectionNodeID", DbType.Int32, parentCollectionNodeID);
			IDataParameter datasetParam					= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader is returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadParentCollectionNodeByID"), rvParam, parentCollectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Reads the link for one parent and child pair.
		/// </summary>
		public static IDataReader ReadParentCollectionNodeByUniqueKey(int collectionNodeID, int childCollectionNodeID)
		{
			// Both IDs are needed. Swapping them reads the link in which the child is the parent.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Parent Collection Node by Collection Node: {0} and "
					+ "Child Collection Node: {1}", collectionNodeID, childCollectionNodeID));
			}

			// rvParam comes first and the cursor last, with the pair between them in
			// parent-then-child order.
			IDataParameter rvParam						= daHelper.GetReturnValueParameter();
			IDataParameter collectionNodeIDParam		= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter childCollectionNodeIDParam	= daHelper.GetInputParameter("@pChildCollectionNodeID", DbType.Int32, childCollectionNodeID);
			IDataParameter datasetParam					= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// No result check is made, so a missing pair does not throw here.
			return daHelper.ExecuteReader(GetStoredProcName("ReadParentCollectionNodeByUniqueKey"), rvParam, collectionNodeIDParam,
				childCollectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns all links whose parent is the given collection node.
		/// </summary>
		public static IDataReader ReadParentCollectionNodesByCollectionNodeID(int collectionNodeID)
		{
			// Only the parent side is filtered here; the child-side query is a separate procedure.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Parent Collection Nodes by CollectionNodeID:"
					+ " {0}", collectionNodeID));
			}

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			// The parent ID is sent under "@pCollectionNodeID", the same name the create and
			// unique-key calls use for the parent.
			IDataParameter collectionNodeIDParam= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter datasetParam			= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader may hold several links, one per child, and is returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadParentCollectionNodesByCollectionNodeID"), rvParam, collectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns all links whose child is the given collection node.
		/// </summary>
		public static IDataReader ReadParentCollectionNodesByChildCollectionNodeID(int childCollectionNodeID)
		{
			// The child ID is the only filter.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Parent Collection Nodes by ChildCollectionNodeID:"
					+ " {0}", childCollectionNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The child goes under "@pChildCollectionNodeID", matching the create call.
			IDataParameter childCollectionNodeIDParam= daHelper.GetInputParameter("@pChildCollectionNodeID", DbType.Int32, childCollectionNodeID);
			IDataParameter datasetParam				= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// On Oracle this maps to the abbreviated "PRC_PSB_ReadPrntCollNodesByChd".
			return daHelper.ExecuteReader(GetStoredProcName("ReadParentCollectionNodesByChildCollectionNodeID"), rvParam, childCollectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns every parent-collection link.
		/// </summary>
		public static IDataReader ReadAllParentCollectionNodes()
		{
			// There are no inputs and no validation.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Parent Collection Nodes"));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader holds every link and is returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllParentCollectionNodes"), rvParam, datasetParam);
		}

		//------------------ PUBSUB_LeafNodes ---------------------- //
		public static int CreateLeafNode(
			int baseNodeID,
			bool persistent,
			bool notification,
			string nodeDataType,
			string payloadXSLT)
		{
			// Creates the leaf part of a node for an existing base node ID. The two flags and two
			// strings are its only settings, and the base node ID is not checked.
			if (WTrace.TraceEnabled)
			{
				// The trace shows the base node ID, since the leaf ID is not known until the call
				// returns.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Creating new Database PUBSUB Leaf Node: {0}", baseNodeID));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeDataType", nodeDataType, 255);
			// nodeDataType and payloadXSLT share a 255 limit, wider than nodeName's 100 but
			// narrower than nodeDescription's 500.
			DataAccessHelper.ValidateParameterSize("payloadXSLT", payloadXSLT, 255);

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			// Both flags are sent as DbType.Boolean.
			IDataParameter persistentParam		= daHelper.GetInputParameter("@pPersistent", DbType.Boolean, persistent);
			IDataParameter notificationParam	= daHelper.GetInputParameter("@pNotification", DbType.Boolean, notification);
			IDataParameter nodeDataTypeParam	= daHelper.GetInputParameter("@pNodeDataType", DbType.String, nodeDataType);
			IDataParameter payloadXSLTParam		= daHelper.GetInputParameter("@pPayloadXSLT", DbType.String, payloadXSLT);
			// The new leaf ID comes back through this output parameter and is not read; callers
			// get only retVal.
			IDataParameter leafNodeIDParam		= daHelper.GetOutputParameter("@pLeafNodeID", DbType.Int32);

			// The argument order is rvParam, base node key, persistent, notification,
			// nodeDataType, payloadXSLT, output ID.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateLeafNode"), rvParam, baseNodeIDParam, persistentParam,
				notificationParam, nodeDataTypeParam, payloadXSLTParam, leafNodeIDParam);

			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("CreateLeafNode");
			}

			// The nonzero result is returned as it came from ExecuteNonQuery.
			return retVal;
		}

		/// <summary>
		/// Updates a leaf node by its own ID. The base node ID is sent as well, so the link to the
		/// base node is also rewritten.
		/// </summary>
		public static int UpdateLeafNode(
			int leafNodeID,
			int baseNodeID,
			bool persistent,
			bool notification,
			string nodeDataType,
			string payloadXSLT)
		{
			// The leaf is found by leafNodeID, and baseNodeID is sent as an ordinary input next to
			// the settings. Every setting is passed on each call.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Updating Database PUBSUB Leaf Node: {0}", leafNodeID));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeDataType", nodeDataType, 255);
			// These are the same 255 limits as CreateLeafNode, so any values create accepts are
			// accepted here too.
			DataAccessHelper.ValidateParameterSize("payloadXSLT", payloadXSLT, 255);

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			// The leaf ID comes first and the base node ID second. Both are Int32, so swapping
			// them compiles without complaint.
			IDataParameter leafNodeIDParam		= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			IDataParameter persistentParam		= daHelper.GetInputParameter("@pPersistent", DbType.Boolean, persistent);
			IDataParameter notificationParam	= daHelper.GetInputParameter("@pNotification", DbType.Boolean, notification);
			IDataParameter nodeDataTypeParam	= daHelper.GetInputParameter("@pNodeDataType", DbType.String, nodeDataType);
			IDataParameter payloadXSLTParam		= daHelper.GetInputParameter("@pPayloadXSLT", DbType.String, payloadXSLT);

			// This matches CreateLeafNode's list with the leaf key in front and no output
			// parameter.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateLeafNode"), rvParam, leafNodeIDParam, baseNodeIDParam, persistentParam,
				notificationParam, nodeDataTypeParam, payloadXSLTParam);

			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("UpdateLeafNode");
			}

			// The nonzero result is returned.
			return retVal;
		}
		
		/// <summary>
		/// Updates the leaf node attached to the given base node ID, with no leaf ID needed.
		/// </summary>
		public static int UpdateLeafNodeByBaseNodeID(
			int baseNodeID,
			bool persistent,
			bool notification,
			string nodeDataType,
			string payloadXSLT)
		{
			// The leaf is found through its base node ID, so no leaf ID is needed. The list is
			// CreateLeafNode's without the output parameter.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Creating new Database PUBSUB Leaf Nodeby BaseNodeID: {0}", baseNodeID));
			}
			
			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeDataType", nodeDataType, 255);
			// The same 255 limits apply as in the other leaf writes.
			DataAccessHelper.ValidateParameterSize("payloadXSLT", payloadXSLT, 255);

			IDataParameter rvParam				= daHelper.GetReturnValueParameter();
			// The base node ID is the only key sent here.
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			IDataParameter persistentParam		= daHelper.GetInputParameter("@pPersistent", DbType.Boolean, persistent);
			IDataParameter notificationParam	= daHelper.GetInputParameter("@pNotification", DbType.Boolean, notification);
			IDataParameter nodeDataTypeParam	= daHelper.GetInputParameter("@pNodeDataType", DbType.String, nodeDataType);
			IDataParameter payloadXSLTParam		= daHelper.GetInputParameter("@pPayloadXSLT", DbType.String, payloadXSLT);


			// This resolves to a different procedure from UpdateLeafNode on every data source.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateLeafNodeByBaseNodeID"), rvParam, baseNodeIDParam, persistentParam,
				notificationParam, nodeDataTypeParam, payloadXSLTParam);

			// Validate call variables
			if (retVal == 0)
			{
				// 0 throws, so a base node with no leaf does not return 0 to the caller.
				throw new StoredProcedureArgumentException("UpdateLeafNodeByBaseNodeID");
			}

			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Deletes a leaf node by its own ID.
		/// </summary>
		public static int DeleteLeafNode(int leafNodeID)
		{	
			// The only input is an int, so nothing is size-checked.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Leaf Node : {0}", leafNodeID));
			}
		
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			// The leaf ID is passed without a range check.
			IDataParameter leafNodeIDParam	= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);

			// Only the leaf row is named. Collection-leaf links that refer to it are not passed
			// here.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteLeafNode"), rvParam, leafNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("DeleteLeafNode");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Deletes the leaf node attached to the given base node ID.
		/// </summary>
		public static int DeleteLeafNodeByBaseNodeID(int baseNodeID)
		{	
			// A caller holding only the base node ID can use this call instead of reading the leaf
			// ID first.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Leaf Node by BaseNodeID: {0}", baseNodeID));
			}
		
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			// The base node key is not range-checked.
			IDataParameter baseNodeIDParam	= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);

			// This maps to the "ByBaseNode" procedure, abbreviated on Oracle.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteLeafNodeByBaseNodeID"), rvParam, baseNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("DeleteLeafNodeByBaseNodeID");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Reads one leaf node by its own ID.
		/// </summary>
		public static IDataReader ReadLeafNodeByID(int leafNodeID)
		{
			// Only the leaf ID is traced.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Leaf Node by ID: {0}", leafNodeID));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			// The leaf ID is sent without a range check.
			IDataParameter leafNodeIDParam	= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader comes back unread, and a missing leaf does not throw here.
			return daHelper.ExecuteReader(GetStoredProcName("ReadLeafNodeByID"), rvParam, leafNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Reads the leaf node attached to the given base node ID.
		/// </summary>
		public static IDataReader ReadLeafNodeByBaseNodeID(int baseNodeID)
		{
			// This is the read counterpart of UpdateLeafNodeByBaseNodeID and
			// DeleteLeafNodeByBaseNodeID.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Leaf Node by BaseNodeID: {0}", baseNodeID));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			// The base node key is not range-checked.
			IDataParameter baseNodeIDParam		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			IDataParameter datasetParam			= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader is returned unread for the caller to consume and close.
			return daHelper.ExecuteReader(GetStoredProcName("ReadLeafNodeByBaseNodeID"), rvParam, baseNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Reads the leaf node for a node ID and domain, with the same key size limits as for base
		/// nodes.
		/// </summary>
		public static IDataReader ReadLeafNodeByNodeDomain(string nodeID, string domain)
		{
			// The trace is written before the size checks.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Leaf Node by NodeID: {0} and Domain: {1}", nodeID, domain));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// nodeID and domain are written only through the base node methods in this class, so
			// the same 200 and 100 limits are used here.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);

			// The order is rvParam, nodeID, domain, cursor, the same as the other node ID and
			// domain reads.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam		= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam		= daHelper.GetInputParameter("@pDomain", DbType.String, domain);
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// The reader is returned without a result check.
			return daHelper.ExecuteReader(GetStoredProcName("ReadLeafNodeByNodeDomain"), rvParam, nodeIDParam, domainParam, datasetParam);
		}

		/// <summary>
		/// Returns every leaf node.
		/// </summary>
		public static IDataReader ReadAllLeafNodes()
		{
			// There are no inputs and no validation.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Leaf Nodes"));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The whole leaf set comes through one reader, returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllLeafNodes"), rvParam, datasetParam);
		}
		//------------------ PUBSUB_CollectionLeafNodes ---------------------- //
		public static int CreateCollectionLeafNode(int collectionNodeID, int leafNodeID)
		{
			// Adds a leaf node to a collection node. Neither ID is checked, so a repeated pair is
			// left to the procedure.
			if (WTrace.TraceEnabled)
			{
				// Only the collection node ID is traced, not the leaf ID.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Creating new Database PUBSUB Collection Leaf Node: {0}", collectionNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			IDataParameter collectionNodeIDParam	= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			// The leaf ID goes second. Both are Int32, so swapping the arguments compiles.
			IDataParameter leafNodeIDParam			= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);
			// The new link ID comes back through this output parameter and is not read here.
			IDataParameter collectionLeafNodeIDParam= daHelper.GetOutputParameter("@pCollectionLeafNodeID", DbType.Int32);

			// The argument order is rvParam, collection node, leaf node, output ID.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateCollectionLeafNode"), rvParam, collectionNodeIDParam, leafNodeIDParam, collectionLeafNodeIDParam);

			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("CreateCollectionLeafNode");
			}

			// The nonzero result is returned, not the new link ID.
			return retVal;
		}

		/// <summary>
		/// Deletes one collection-leaf link by its own ID.
		/// </summary>
		public static int DeleteCollectionLeafNode(int collectionLeafNodeID)
		{	
			// Removes one collection-leaf link by its own ID.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Collection Leaf Node : {0}", collectionLeafNodeID));
			}
		
			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The link ID is sent without a range check.
			IDataParameter collectionLeafNodeIDParam= daHelper.GetInputParameter("@pCollectionLeafNodeID", DbType.Int32, collectionLeafNodeID);

			// Only the link is named; the collection and leaf nodes themselves are not passed.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteCollectionLeafNode"), rvParam, collectionLeafNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("DeleteCollectionLeafNode");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Deletes the link for one collection node and leaf node pair.
		/// </summary>
		public static int DeleteCollectionLeafNodeByUniqueKey(int collectionNodeID, int leafNodeID)
		{	
			// The pair is collection node first and leaf node second, the same order as
			// CreateCollectionLeafNode.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Deleting Database PUBSUB Collection Leaf Node by Collection Node: {0} and"
					+ " Leaf Node: {1}", collectionNodeID, leafNodeID));
			}
		
			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// Both keys are Int32 and unchecked.
			IDataParameter collectionNodeIDParam	= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter leafNodeIDParam			= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);

			// On Oracle this maps to the shorter "ByKey" procedure.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteCollectionLeafNodeByUniqueKey"), rvParam, collectionNodeIDParam, leafNodeIDParam);
			
			// Validate call variables
			if (retVal == 0)
			{
				// A 0 result throws.
				throw new StoredProcedureArgumentException("DeleteCollectionLeafNodeByUniqueKey");
			}
			
			// The nonzero result is returned.
			return retVal;
		}

		/// <summary>
		/// Reads one collection-leaf link by its own ID.
		/// </summary>
		public static IDataReader ReadCollectionLeafNodeByID(int collectionLeafNodeID)
		{
			// Only the link ID is traced.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Collection Leaf Node by ID: {0}", collectionLeafNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The link ID is passed without a range check.
			IDataParameter collectionLeafNodeIDParam	= daHelper.GetInputParameter("@pCollectionLeafNodeID", DbType.Int32, collectionLeafNodeID);
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader is returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionLeafNodeByID"), rvParam, collectionLeafNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Reads the link for one collection node and leaf node pair.
		/// </summary>
		public static IDataReader ReadCollectionLeafNodeByUniqueKey(int collectionNodeID, int leafNodeID)
		{
			// Both IDs are needed to find the single link for the pair.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Collection Leaf Node by Collection Node:"
					+ " {0} and Leaf Node: {1}", collectionNodeID, leafNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The collection node comes first, then the leaf, then the cursor.
			IDataParameter collectionNodeIDParam	= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter leafNodeIDParam			= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);
			IDataParameter datasetParam				= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// No result check is made, so a missing pair does not throw.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionLeafNodeByUniqueKey"), rvParam, collectionNodeIDParam,
				leafNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns all leaf links of the given collection node.
		/// </summary>
		public static IDataReader ReadCollectionLeafNodesByCollectionNodeID(int collectionNodeID)
		{
			// Lists every leaf link of one collection node.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Collection Leaf Nodes by CollectionNodeID:"
					+ " {0}", collectionNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The collection ID is sent under "@pCollectionNodeID", the same name the create call
			// uses.
			IDataParameter collectionNodeIDParam	= daHelper.GetInputParameter("@pCollectionNodeID", DbType.Int32, collectionNodeID);
			IDataParameter datasetParam				= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// The reader may hold many rows, one per leaf, and is returned unread.
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionLeafNodesByCollectionNodeID"), rvParam, collectionNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns all collection links of the given leaf node.
		/// </summary>
		public static IDataReader ReadCollectionLeafNodesByLeafNodeID(int leafNodeID)
		{
			// Lists every collection link of one leaf, the reverse of the query above.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Collection Leaf Nodes by LeafNodeID:"
					+ " {0}", leafNodeID));
			}

			IDataParameter rvParam					= daHelper.GetReturnValueParameter();
			// The leaf ID is the only filter.
			IDataParameter leafNodeIDParam			= daHelper.GetInputParameter("@pLeafNodeID", DbType.Int32, leafNodeID);
			IDataParameter datasetParam				= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// On Oracle this maps to "PRC_PSB_ReadColLeafNodesByLeaf".
			return daHelper.ExecuteReader(GetStoredProcName("ReadCollectionLeafNodesByLeafNodeID"), rvParam, leafNodeIDParam, datasetParam);
		}

		/// <summary>
		/// Returns every collection-leaf link.
		/// </summary>
		public static IDataReader ReadAllCollectionLeafNodes()
		{
			// There are no inputs and no validation.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading All Database PUBSUB Collection Leaf Nodes"));
			}

			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter datasetParam		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			
			// Every collection-leaf link comes back through one unread reader.
			return daHelper.ExecuteReader(GetStoredProcName("ReadAllCollectionLeafNodes"), rvParam, datasetParam);
		}

		//------------------ Node Helpers ---------------------- //
		public static int GetNodeType(string nodeID, string domain)
		{
			// Asks the procedure for the type of the node named by nodeID and domain. The answer
			// is the integer from ExecuteNonQuery, not a reader or an output parameter.
			if (WTrace.TraceEnabled)
			{
				// The trace is written before the size checks.
				WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_Nodes, _myType,  String.Format("Reading Database PUBSUB Node Type by NodeID: {0} and Domain: {1}", nodeID, domain));
			}

			// Validate Parameters
			DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
			// The same 200 and 100 key limits as the other node ID and domain methods.
			DataAccessHelper.ValidateParameterSize("domain", domain, 100);

			// Only the return value and the two keys are built. No output parameter exists, so the
			// helper's integer result is the only channel for the type.
			IDataParameter rvParam			= daHelper.GetReturnValueParameter();
			IDataParameter nodeIDParam		= daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
			IDataParameter domainParam		= daHelper.GetInputParameter("@pDomain", DbType.String, domain);

			// On SQL Server this resolves to "dbo.PRC_PSB_GetNodeType"; on Oracle it lives in the
			// base node package.
			int retVal = daHelper.ExecuteNonQuery(GetStoredProcName("GetNodeType"), rvParam, nodeIDParam, domainParam);

			// Validate call variables
			if (retVal == 0)
			{
				// Because 0 throws, a type value of 0 can never reach the caller. Any nonzero
				// value the procedure yields, including one for an unknown node, is passed
				// through.
				throw new StoredProcedureArgumentException("GetNodeType");
			}
			// The nonzero result is returned as the node type, with no mapping to names here.
			return retVal;
		}

		//------------------ Private Methods ---------------------- //
		private static string GetStoredProcName(string methodName)
		{
			// The data source is read once and used by both switches below, so the owner prefix
			// and the name set always come from the same source type.
			DataSourcesEnum dataSource = daHelperType;
			// owner starts empty, and both branches of the first switch assign it, so it is never
			// null when concatenated.
			string owner	= String.Empty;

			// Only SQL Server gets the "dbo." owner prefix. DB2 and OLE DB share the SQL Server
			// name set but get no prefix, so for example CreateBaseNode maps to
			// "dbo.PRC_PSB_InsertBaseNode" on SQL Server and to "PRC_PSB_InsertBaseNode" on DB2.
			switch (dataSource)
			{
				// With this prefix, ReadAllBaseNodes resolves to "dbo.PRC_PSB_ReadBaseNodes" on
				// SQL Server.
				case DataSourcesEnum.MSSQLServer:
					owner = "dbo.";
					break;
				// PostgreSQL, MySQL and Oracle all take this branch with an empty owner. The
				// Oracle cases below never use owner at all.
				default:
					owner = String.Empty;
					break;
			}

			// Now format the method name based on the data source
			switch (dataSource)
			{
				// SQL Server, DB2 and OLE DB share one name set. A procedure added or renamed here
				// is therefore renamed for all three sources at once.
				case DataSourcesEnum.MSSQLServer:
				// PostgreSQL and MySQL reuse the SQL Server names with no prefix. CreateBaseNode
				// becomes "PRC_PSB_InsertBaseNode" on both, against "dbo.PRC_PSB_InsertBaseNode"
				// on SQL Server.
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
					// The case labels must match, character for character, the literal each public
					// method passes to GetStoredProcName. A method whose name is not listed falls
					// through to the default case instead of failing here.
					switch (methodName)
					{
						#region CreateBaseNode, UpdateBaseNode, UpdateBaseNodeByNodeDomain, 
						// DeleteBaseNode, DeleteBaseNodeByNodeDomain, GetNodeType
						// ReadBaseNodeByID, ReadBaseNodeByNodeDomain, ReadAllBaseNodes
						case "CreateBaseNode":
							// On this branch each Create method maps to an Insert procedure;
							// Oracle uses the shorter Ins.
							return owner + "PRC_PSB_InsertBaseNode";
						case "UpdateBaseNode":
							return owner + "PRC_PSB_UpdateBaseNode";
						case "UpdateBaseNodeByNodeDomain":
							return owner + "PRC_PSB_UpdateBaseNodeByNodeDomain";
						case "DeleteBaseNode":
							return owner + "PRC_PSB_DeleteBaseNode";
						case "DeleteBaseNodeByNodeDomain":
							return owner + "PRC_PSB_DeleteBaseNodeByNodeDomain";
						case "GetNodeType":
							// GetNodeType is grouped with the base node procedures here and sits
							// in the base node package on Oracle.
							return owner + "PRC_PSB_GetNodeType";
						case "ReadBaseNodeByID":
							return owner + "PRC_PSB_ReadBaseNodeByID";
						case "ReadBaseNodeByNodeDomain":
							return owner + "PRC_PSB_ReadBaseNodeByNodeDomain";
						case "ReadAllBaseNodes":
							// The ReadAll methods drop "All" on this branch, as in
							// PRC_PSB_ReadBaseNodes, but keep it on Oracle, as in
							// PRC_PSB_ReadAllBaseNodes.
							return owner + "PRC_PSB_ReadBaseNodes";
						#endregion //Base Nodes
						#region CreateCollectionNode, DeleteCollectionNode, DeleteCollectionNodeByBaseNodeID,
						// ReadCollectionNodeByID, ReadCollectionNodeByBaseNodeID, ReadCollectionNodeByNodeDomain 
						// ReadAllCollectionNodes
						case "CreateCollectionNode":
							return owner + "PRC_PSB_InsertCollectionNode";
						case "DeleteCollectionNode":
							return owner + "PRC_PSB_DeleteCollectionNode";
						case "DeleteCollectionNodeByBaseNodeID":
							return owner + "PRC_PSB_DeleteCollectionNodeByBaseNodeID";
						case "ReadCollectionNodeByID":
							return owner + "PRC_PSB_ReadCollectionNodeByID";
						case "ReadCollectionNodeByBaseNodeID":
							return owner + "PRC_PSB_ReadCollectionNodeByBaseNodeID";
						case "ReadCollectionNodeByNodeDomain":
							return owner + "PRC_PSB_ReadCollectionNodeByNodeDomain";
						case "ReadAllCollectionNodes":
							return owner + "PRC_PSB_ReadCollectionNodes";
						#endregion //Collection Nodes
						#region CreateParentCollectionNode, DeleteParentCollectionNode, DeleteParentCollectionNodeByUniqueKey,
						// ReadParentCollectionNodeByID, ReadParentCollectionNodeByUniqueKey, ReadParentCollectionNodesByCollectionNodeID
						// ReadParentCollectionNodesByChildCollectionNodeID, ReadAllParentCollectionNodes
						case "CreateParentCollectionNode":
							return owner + "PRC_PSB_InsertParentCollectionNode";
						case "DeleteParentCollectionNode":
							return owner + "PRC_PSB_DeleteParentCollectionNode";
						case "DeleteParentCollectionNodeByUniqueKey":
							// ByUniqueKey names are kept in full on this branch; the Oracle
							// counterparts end in ByKey.
							return owner + "PRC_PSB_DeleteParentCollectionNodeByUniqueKey";
						case "ReadParentCollectionNodeByID":
							return owner + "PRC_PSB_ReadParentCollectionNodeByID";
						case "ReadParentCollectionNodeByUniqueKey":
							return owner + "PRC_PSB_ReadParentCollectionNodeByUniqueKey";
						case "ReadParentCollectionNodesByCollectionNodeID":
							return owner + "PRC_PSB_ReadParentCollectionNodesByCollectionNodeID";
						case "ReadParentCollectionNodesByChildCollectionNodeID":
							// This name is used in full here, while its Oracle counterpart is
							// "PRC_PSB_ReadPrntCollNodesByChd".
							return owner + "PRC_PSB_ReadParentCollectionNodesByChildCollectionNodeID";
						case "ReadAllParentCollectionNodes":
							return owner + "PRC_PSB_ReadParentCollectionNodes";
						#endregion // ParentCollection Nodes
						#region CreateLeafNode, UpdateLeafNode, UpdateLeafNodeByBaseNodeID, 
						// DeleteLeafNode, DeleteLeafNodeByBaseNodeID, 
						// ReadLeafNodeByID, ReadLeafNodeByBaseNodeID, ReadLeafNodeByNodeDomain, ReadAllLeafNodes
						case "CreateLeafNode":
							return owner + "PRC_PSB_InsertLeafNode";
						case "UpdateLeafNode":
							return owner + "PRC_PSB_UpdateLeafNode";
						case "UpdateLeafNodeByBaseNodeID":
							return owner + "PRC_PSB_UpdateLeafNodeByBaseNodeID";
						case "DeleteLeafNode":
							return owner + "PRC_PSB_DeleteLeafNode";
						case "DeleteLeafNodeByBaseNodeID":
							return owner + "PRC_PSB_DeleteLeafNodeByBaseNodeID";
						case "ReadLeafNodeByID":
							return owner + "PRC_PSB_ReadLeafNodeByID";
						case "ReadLeafNodeByBaseNodeID":
							return owner + "PRC_PSB_ReadLeafNodeByBaseNodeID";
						case "ReadLeafNodeByNodeDomain":
							return owner + "PRC_PSB_ReadLeafNodeByNodeDomain";
						case "ReadAllLeafNodes":
							return owner + "PRC_PSB_ReadLeafNodes";
						#endregion // Leaf Nodes
						#region CreateCollectionLeafNode, DeleteCollectionLeafNode, DeleteCollectionLeafNodeByUniqueKey
						// ReadCollectionLeafNodeByID, ReadCollectionLeafNodeByUniqueKey, ReadCollectionLeafNodesByCollectionNodeID
						// ReadCollectionLeafNodesByLeafNodeID, ReadAllCollectionLeafNodes
						case "CreateCollectionLeafNode":
							return owner + "PRC_PSB_InsertCollectionLeafNode";
						case "DeleteCollectionLeafNode":
							return owner + "PRC_PSB_DeleteCollectionLeafNode";
						case "DeleteCollectionLeafNodeByUniqueKey":
							return owner + "PRC_PSB_DeleteCollectionLeafNodeByUniqueKey";
						case "ReadCollectionLeafNodeByID":
							return owner + "PRC_PSB_ReadCollectionLeafNodeByID";
						case "ReadCollectionLeafNodeByUniqueKey":
							return owner + "PRC_PSB_ReadCollectionLeafNodeByUniqueKey";
						case "ReadCollectionLeafNodesByCollectionNodeID":
							return owner + "PRC_PSB_ReadCollectionLeafNodesByCollectionNodeID";
						case "ReadCollectionLeafNodesByLeafNodeID":
							return owner + "PRC_PSB_ReadCollectionLeafNodesByLeafNodeID";
						case "ReadAllCollectionLeafNodes":
							return owner + "PRC_PSB_ReadCollectionLeafNodes";
						#endregion // Collection Leaf nodes
						#region Unknown
						// An unlisted name yields an empty string instead of an exception. The
						// public method then passes that string straight to daHelper, so the gap
						// is not caught inside this class. Every literal the public methods pass
						// today has a case on this branch.
						default:
							return string.Empty;
						#endregion // Unknown
					}
				// Oracle names are package-qualified and carry no owner prefix. Several are
				// shortened, for example "PRC_PSB_UpdBaseNodeByNdeDomain" and
				// "PRC_PSB_ReadPrntCollNodesByChd", so they cannot be derived from the SQL Server
				// names and must be kept in step by hand.
				case DataSourcesEnum.Oracle:
					// Each Oracle case returns a complete literal without owner. The names fall
					// into five packages by node kind: base nodes with GetNodeType, collection
					// nodes, parent-collection links, leaf nodes and collection-leaf links.
					switch (methodName)
					{
						#region CreateBaseNode, UpdateBaseNode, UpdateBaseNodeByNodeDomain, 
						// DeleteBaseNode, DeleteBaseNodeByNodeDomain, GetNodeType
						// ReadBaseNodeByID, ReadBaseNodeByNodeDomain, ReadAllBaseNodes
						case "CreateBaseNode":
							// Each procedure part after the package dot in this branch is at most
							// 30 characters; PRC_PSB_UpdBaseNodeByNdeDomain and
							// PRC_PSB_ReadCollNodeByNdDomain have exactly 30.
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_InsBaseNode";
						case "UpdateBaseNode":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_UpdBaseNode";
						case "UpdateBaseNodeByNodeDomain":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_UpdBaseNodeByNdeDomain";
						case "DeleteBaseNode":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_DelBaseNode";
						case "DeleteBaseNodeByNodeDomain":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_DelBaseNodeByNdeDomain";
						case "GetNodeType":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_GetNodeType";
						case "ReadBaseNodeByID":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_ReadBaseNodeByID";
						case "ReadBaseNodeByNodeDomain":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_ReadBaseNodeByNdDomain";
						case "ReadAllBaseNodes":
							return "PKG_PSB_BASE_NODE_PROCS.PRC_PSB_ReadAllBaseNodes";
						#endregion //Base Nodes
						#region CreateCollectionNode, DeleteCollectionNode, DeleteCollectionNodeByBaseNodeID,
						// ReadCollectionNodeByID, ReadCollectionNodeByBaseNodeID, ReadCollectionNodeByNodeDomain 
						// ReadAllCollectionNodes
						case "CreateCollectionNode":
							// Collection node names switch from "Collection" in the package to
							// "Coll" in most procedure parts, so each literal has to be copied
							// exactly and not rebuilt from a pattern.
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_InsCollectionNode";
						case "DeleteCollectionNode":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_DelCollectionNode";
						case "DeleteCollectionNodeByBaseNodeID":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_DelCollNodeByBaseNode";
						case "ReadCollectionNodeByID":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_ReadCollNodeByID";
						case "ReadCollectionNodeByBaseNodeID":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_ReadCollNodeByBaseNode";
						case "ReadCollectionNodeByNodeDomain":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_ReadCollNodeByNdDomain";
						case "ReadAllCollectionNodes":
							return "PKG_PSB_COLLECTION_NODE_PROCS.PRC_PSB_ReadAllCollNodes";
						#endregion //Collection Nodes
						#region CreateParentCollectionNode, DeleteParentCollectionNode, DeleteParentCollectionNodeByUniqueKey,
						// ReadParentCollectionNodeByID, ReadParentCollectionNodeByUniqueKey, ReadParentCollectionNodesByCollectionNodeID
						// ReadParentCollectionNodesByChildCollectionNodeID, ReadAllParentCollectionNodes
						case "CreateParentCollectionNode":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_InsParentCollNode";
						case "DeleteParentCollectionNode":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_DelParentCollNode";
						case "DeleteParentCollectionNodeByUniqueKey":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_DelParentCollNodeByKey";
						case "ReadParentCollectionNodeByID":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_ReadPrntCollNodeByID";
						case "ReadParentCollectionNodeByUniqueKey":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_ReadPrntCollNodeByKey";
						case "ReadParentCollectionNodesByCollectionNodeID":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_ReadPrntCollNodesByCol";
						case "ReadParentCollectionNodesByChildCollectionNodeID":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_ReadPrntCollNodesByChd";
						case "ReadAllParentCollectionNodes":
							return "PKG_PSB_PARENT_COLL_NODE_PROCS.PRC_PSB_ReadAllPrntCollNodes";
						#endregion // ParentCollection Nodes
						#region CreateLeafNode, UpdateLeafNode, UpdateLeafNodeByBaseNodeID, 
						// DeleteLeafNode, DeleteLeafNodeByBaseNodeID, 
						// ReadLeafNodeByID, ReadLeafNodeByBaseNodeID, ReadLeafNodeByNodeDomain, ReadAllLeafNodes
						case "CreateLeafNode":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_InsLeafNode";
						case "UpdateLeafNode":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_UpdLeafNode";
						case "UpdateLeafNodeByBaseNodeID":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_UpdLeafNodeByBaseNode";
						case "DeleteLeafNode":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_DelLeafNode";
						case "DeleteLeafNodeByBaseNodeID":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_DelLeafNodeByBaseNode";
						case "ReadLeafNodeByID":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_ReadLeafNodeByID";
						case "ReadLeafNodeByBaseNodeID":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_ReadLeafNodeByBaseNode";
						case "ReadLeafNodeByNodeDomain":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_ReadLeafNodeByNdDomain";
						case "ReadAllLeafNodes":
							return "PKG_PSB_LEAF_NODE_PROCS.PRC_PSB_ReadAllLeafNodes";
						#endregion // Leaf Nodes
						#region CreateCollectionLeafNode, DeleteCollectionLeafNode, DeleteCollectionLeafNodeByUniqueKey
						// ReadCollectionLeafNodeByID, ReadCollectionLeafNodeByUniqueKey, ReadCollectionLeafNodesByCollectionNodeID
						// ReadCollectionLeafNodesByLeafNodeID, ReadAllCollectionLeafNodes
						case "CreateCollectionLeafNode":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_InsCollLeafNode";
						case "DeleteCollectionLeafNode":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_DelCollLeafNode";
						case "DeleteCollectionLeafNodeByUniqueKey":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_DelCollLeafNodeByKey";
						case "ReadCollectionLeafNodeByID":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_ReadCollLeafNodeByID";
						case "ReadCollectionLeafNodeByUniqueKey":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_ReadCollLeafNodeByKey";
						case "ReadCollectionLeafNodesByCollectionNodeID":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_ReadCollLeafNodesByCol";
						case "ReadCollectionLeafNodesByLeafNodeID":
							// This name shortens to "Col" where its neighbours use "Coll". The
							// literal must match the Oracle procedure as written.
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_ReadColLeafNodesByLeaf";
						case "ReadAllCollectionLeafNodes":
							return "PKG_PSB_COLL_LEAF_NODE_PROCS.PRC_PSB_ReadAllCollLeafNodes";
						#endregion // Collection Leaf nodes
						#region Unknown
						// As on the other branch, an unlisted name yields an empty string and not
						// an exception.
						default:
							return string.Empty;
						#endregion // Unknown
					}
				// Any data source other than the four listed throws InvalidDataSourceException
				// carrying the requested method name, so no stored procedure call is attempted.
				default:
					// This throw fires before any parameter reaches daHelper, since
					// GetStoredProcName runs inside the ExecuteNonQuery or ExecuteReader argument
					// list.
					throw new InvalidDataSourceException(methodName);
			}
		}
	}
}
