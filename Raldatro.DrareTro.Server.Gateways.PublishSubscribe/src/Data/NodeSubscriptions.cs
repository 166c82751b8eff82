#region Using Directives
using System;
using System.Data;

using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
    /// <summary>
    /// This class encapsulates all database access relating to the 
    /// persistent maintanence and retrieval of PubSub Node Subscriptions
    /// in the Data Store.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class NodeSubscriptions : DataAccessLibraryBase
    {
        #region Private fields and constants

        private static System.Type _myType = typeof(NodeSubscriptions);
        private const string TRACE_CATEGORY_PUBSUB_NodeSubscriptions = "PUBSUB_Data_NodeSubscriptions";

        #endregion

        #region Constructors

        /// <summary>
        /// This is yer standard class constructor.
        /// </summary>
        public NodeSubscriptions() : base() {}

        #endregion

        #region Database Access Methods

        /// <summary>
        /// This method creates new Database PubSub Node Subscriptions.
        /// </summary>
        /// <param name="baseNodeID">Optional node ID for a sub-node.
        /// If you pass in 0, the affiliate's base node will be assumed.</param>
        /// <param name="affiliateID">Required ID of an affiliate in the data store.
        /// This is used as a lookup to resolve the base node if the baseNodeID == 0.</param>
        /// <param name="subscriptionTypeID">Can be either New or Pending (1 or 2).  
        /// When the affiliate first subscribes it is a new subscription.  
        /// If the affiliate gets denied (a node owner could deny a subscription as an option), 
        /// we create a pending subscription.</param>
        /// <param name="subscriptionID">This is for PubSub XEP-0060 compliance.  
        /// An affiliate can have multiple subscriptions for each node.  
        /// Subscription ID is required for managing multiple subscriptions.</param>
        /// <param name="subscriptionDepth">This is for multi-level nodes.</param>
        public static int CreateNodeSubscription(int baseNodeID, int affiliateID, int subscriptionTypeID, string subscriptionID, int subscriptionDepth)
        {

            #region "Parameters Validation/DEBUG"
            
            // Checking TraceEnabled first skips building the formatted message when tracing is
            // off.
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Creating new Database PUBSUB Node Subscription on BaseNodeID: {0}", baseNodeID));
            }
            // Size limits here match NodeSubscriptionFields.SubscriptionID_MaxLen; checked before
            // any parameter is built so an oversized value never reaches the database.
            DataAccessHelper.ValidateParameterSize("subscriptionID", subscriptionID, 50);
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            // A baseNodeID of 0 is passed through unchanged; the stored procedure is what resolves
            // it to the affiliate's base node.
            IDataParameter pBaseNodeID = daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
            IDataParameter pAffiliateID = daHelper.GetInputParameter("@pAffiliateID", DbType.Int32, affiliateID);
            IDataParameter pSubscriptionTypeID = daHelper.GetInputParameter("@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
            IDataParameter pSubscriptionID = daHelper.GetInputParameter("@pSubscriptionID", DbType.String, subscriptionID);
            IDataParameter pSubscriptionDepth = daHelper.GetInputParameter("@pSubscriptionDepth", DbType.Int32, subscriptionDepth);
            // The new subscription's ID comes back in this output parameter, but the method
            // returns only the row count, so the value is not seen by callers.
            IDataParameter pNodeSubscriptionID = daHelper.GetOutputParameter("@pNodeSubscriptionID", DbType.Int32);
    
            // execute query
            int rowsAffected = daHelper.ExecuteNonQuery(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pBaseNodeID,
                pAffiliateID,
                pSubscriptionTypeID,
                pSubscriptionID,
                pSubscriptionDepth,
                pNodeSubscriptionID);

            // check return value
            if (rowsAffected == 0)
                throw new StoredProcedureArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name);

            // return rows affected
			return rowsAffected;
        }



        /// <summary>
        /// This method creates new Database PubSub Node Subscriptions.
        /// </summary>
        /// <param name="baseNodeID">Optional node ID for a sub-node.
        /// If you pass in 0, the affiliate's base node will be assumed.</param>
        /// <param name="affiliateJID">Required JID of an affiliate in the data store.
        /// This is used as a lookup to resolve the base node if the baseNodeID == 0.</param>
        /// <param name="subscriptionTypeID">Can be either New or Pending (1 or 2).  
        /// When the affiliate first subscribes it is a new subscription.  
        /// If the affiliate gets denied (a node owner could deny a subscription as an option), 
        /// we create a pending subscription.</param>
        /// <param name="subscriptionID">This is for PubSub XEP-0060 compliance.  
        /// An affiliate can have multiple subscriptions for each node.  
        /// Subscription ID is required for managing multiple subscriptions.</param>
        /// <param name="subscriptionDepth">This is for multi-level nodes.</param>
        public static int CreateNodeSubscription2(int baseNodeID, string affiliateJID, int subscriptionTypeID, string subscriptionID, int subscriptionDepth)
        {

            #region "Parameters Validation/DEBUG"
            
            // Same flow as CreateNodeSubscription, but the affiliate is identified by JID instead
            // of numeric ID.
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Creating new Database PUBSUB Node Subscription on BaseNodeID: {0}", baseNodeID));
            }
            // 200 matches NodeSubscriptionFields.AffiliateJID_MaxLen.
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            DataAccessHelper.ValidateParameterSize("subscriptionID", subscriptionID, 50);
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pBaseNodeID = daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
            IDataParameter pAffiliateJID = daHelper.GetInputParameter("@pAffiliateJID", DbType.String, affiliateJID);
            IDataParameter pSubscriptionTypeID = daHelper.GetInputParameter("@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
            IDataParameter pSubscriptionID = daHelper.GetInputParameter("@pSubscriptionID", DbType.String, subscriptionID);
            IDataParameter pSubscriptionDepth = daHelper.GetInputParameter("@pSubscriptionDepth", DbType.Int32, subscriptionDepth);
            IDataParameter pNodeSubscriptionID = daHelper.GetOutputParameter("@pNodeSubscriptionID", DbType.Int32);
    
            // execute query
            int rowsAffected = daHelper.ExecuteNonQuery(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pBaseNodeID,
                pAffiliateJID,
                pSubscriptionTypeID,
                pSubscriptionID,
                pSubscriptionDepth,
                pNodeSubscriptionID);

            // check return value
            if (rowsAffected == 0)
                throw new StoredProcedureArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name);

            // return rows affected
			return rowsAffected;
        }

        /// <summary>
        /// This method creates new Database PubSub Node Subscriptions.
        /// </summary>
        /// <param name="nodeID">Required node ID.</param>
        /// <param name="domain">Required domain.</param>
        /// <param name="affiliateJID">Required JID of an affiliate in the data store.
        /// This is used as a lookup to resolve the base node if the baseNodeID == 0.</param>
        /// <param name="subscriptionTypeID">Can be either New or Pending (1 or 2).  
        /// When the affiliate first subscribes it is a new subscription.  
        /// If the affiliate gets denied (a node owner could deny a subscription as an option), 
        /// we create a pending subscription.</param>
        /// <param name="subscriptionID">This is for PubSub XEP-0060 compliance.  
        /// An affiliate can have multiple subscriptions for each node.  
        /// Subscription ID is required for managing multiple subscriptions.</param>
        /// <param name="subscriptionDepth">This is for multi-level nodes.</param>
        public static int CreateNodeSubscription3(string nodeID, string domain, string affiliateJID, int subscriptionTypeID, string subscriptionID, int subscriptionDepth)
        {

            #region "Parameters Validation/DEBUG"
            
            // This overload addresses the node by its string ID and domain instead of a numeric
            // base node ID.
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Creating new Database PUBSUB Node Subscription on nodeID: {0} and Domain: {1}", nodeID, domain));
            }
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            // Limits of 200 and 100 match NodeID_MaxLen and Domain_MaxLen in
            // NodeSubscriptionFields.
            DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
            DataAccessHelper.ValidateParameterSize("domain", domain, 100);
            DataAccessHelper.ValidateParameterSize("subscriptionID", subscriptionID, 50);
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pNodeID = daHelper.GetInputParameter("@pNodeID", DbType.String, nodeID);
            IDataParameter pDomain = daHelper.GetInputParameter("@pDomain", DbType.String, domain);
            IDataParameter pAffiliateJID = daHelper.GetInputParameter("@pAffiliateJID", DbType.String, affiliateJID);
            IDataParameter pSubscriptionTypeID = daHelper.GetInputParameter("@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
            IDataParameter pSubscriptionID = daHelper.GetInputParameter("@pSubscriptionID", DbType.String, subscriptionID);
            IDataParameter pSubscriptionDepth = daHelper.GetInputParameter("@pSubscriptionDepth", DbType.Int32, subscriptionDepth);
            IDataParameter pNodeSubscriptionID = daHelper.GetOutputParameter("@pNodeSubscriptionID", DbType.Int32);
    
            // execute query
            int rowsAffected = daHelper.ExecuteNonQuery(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pNodeID,
                pDomain,
                pAffiliateJID,
                pSubscriptionTypeID,
                pSubscriptionID,
                pSubscriptionDepth,
                pNodeSubscriptionID);

            // check return value
            if (rowsAffected == 0)
                throw new StoredProcedureArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name);

            // return rows affected
			return rowsAffected;
        }

        /// <summary>
        /// This method updates Database PubSub Node Subscriptions.
        /// </summary>
        /// <param name="nodeSubscriptionID">ID of an existing Node Subscription in the data store.</param>
        /// <param name="baseNodeID">Optional node ID for a sub-node.
        /// If you pass in 0, the affiliate's base node will be assumed.</param>
        /// <param name="affiliateID">Required ID of an affiliate in the data store.
        /// This is used as a lookup to resolve the base node if the baseNodeID == 0.</param>
        /// <param name="subscriptionTypeID">Can be either New or Pending (1 or 2).  
        /// When the affiliate first subscribes it is a new subscription.  
        /// If the affiliate gets denied (a node owner could deny a subscription as an option), 
        /// we create a pending subscription.</param>
        /// <param name="subscriptionID">This is for PubSub XEP-0060 compliance.  
        /// An affiliate can have multiple subscriptions for each node.  
        /// Subscription ID is required for managing multiple subscriptions.</param>
        /// <param name="subscriptionDepth">This is for multi-level nodes.</param>
        public static int UpdateNodeSubscription(int nodeSubscriptionID, int baseNodeID, int affiliateID, int subscriptionTypeID, string subscriptionID, int subscriptionDepth)
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Updating Database PUBSUB Node Subscription: {0}", nodeSubscriptionID));
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            // The update identifies the row by nodeSubscriptionID; the other values replace the
            // stored ones.
            IDataParameter pNodeSubscriptionID = daHelper.GetInputParameter("@pNodeSubscriptionID", DbType.Int32, nodeSubscriptionID);
            IDataParameter pBaseNodeID = daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
            IDataParameter pAffiliateID = daHelper.GetInputParameter("@pAffiliateID", DbType.Int32, affiliateID);
            IDataParameter pSubscriptionTypeID = daHelper.GetInputParameter("@pSubscriptionTypeID", DbType.Int32, subscriptionTypeID);
            // Unlike the create methods, subscriptionID is not size checked before it is sent
            // here.
            IDataParameter pSubscriptionID = daHelper.GetInputParameter("@pSubscriptionID", DbType.String, subscriptionID);
            IDataParameter pSubscriptionDepth = daHelper.GetInputParameter("@pSubscriptionDepth", DbType.Int32, subscriptionDepth);
    
            // execute query
            int rowsAffected = daHelper.ExecuteNonQuery(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pNodeSubscriptionID,
                pBaseNodeID,
                pAffiliateID,
                pSubscriptionTypeID,
                pSubscriptionID,
                pSubscriptionDepth);

            // check return value
            if (rowsAffected == 0)
                throw new StoredProcedureArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name);

            // return rows affected
		return rowsAffected;
        }

        /// <summary>
        /// This method deletes Database PubSub Node Subscriptions.
        /// </summary>
        /// <param name="nodeSubscriptionID">ID of an existing Node Subscription in the data store.</param>
        public static int DeleteNodeSubscription(int nodeSubscriptionID)
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Deleting Database PUBSUB Node Subscription: {0}", nodeSubscriptionID));
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            // Zero rows affected, such as for an ID that does not exist, raises
            // StoredProcedureArgumentException below.
            IDataParameter pNodeSubscriptionID = daHelper.GetInputParameter("@pNodeSubscriptionID", DbType.Int32, nodeSubscriptionID);
    
            // execute query
            int rowsAffected = daHelper.ExecuteNonQuery(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pNodeSubscriptionID);

            // check return value
            if (rowsAffected == 0)
                throw new StoredProcedureArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name);

            // return rows affected
			return rowsAffected;

        }

        /// <summary>
        /// This method reads Database PubSub Node Subscriptions by ID.
        /// </summary>
        /// <param name="nodeSubscriptionID">ID of an existing Node Subscription in the data store.</param>
        public static IDataReader ReadNodeSubscriptionByID(int nodeSubscriptionID) 
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Reading Database PUBSUB Node Subscription by ID: {0}", nodeSubscriptionID));
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pNodeSubscriptionID = daHelper.GetInputParameter("@pNodeSubscriptionID", DbType.Int32, nodeSubscriptionID);
            // The cursor output parameter carries the result set for databases that return rows
            // through a cursor.
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
    
            // execute query
            IDataReader dr = daHelper.ExecuteReader(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pNodeSubscriptionID, 
                pDatasetCursor);
            // The caller owns the returned reader and must close it to free the connection.
            return dr;
        }

        /// <summary>
        /// This method reads Database PubSub Node Subscriptions by Affiliate ID.
        /// </summary>
        /// <param name="affiliateID">ID of an existing affiliate in the data store.</param>
        public static IDataReader ReadNodeSubscriptionsByAffiliateID(int affiliateID) 
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Reading Database PUBSUB Node Subscriptions by Affiliate ID: {0}", affiliateID));
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pAffiliateID = daHelper.GetInputParameter("@pAffiliateID", DbType.Int32, affiliateID);
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
    
            // execute query
            IDataReader dr = daHelper.ExecuteReader(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pAffiliateID, 
                pDatasetCursor);
            // The caller must close this reader; an affiliate with no subscriptions yields an
            // empty reader, not an error.
            return dr;
        }

        /// <summary>
        /// This method reads Database PubSub Node Subscriptions by Affiliate JID.
        /// </summary>
        /// <param name="affiliateJID">JID of an existing affiliate in the data store.</param>
        public static IDataReader ReadNodeSubscriptionsByAffiliateJID(string affiliateJID) 
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Reading Database PUBSUB Node Subscriptions by Affiliate JID: {0}", affiliateJID));
            }
            // Validated before the parameter is built, with the same 200 limit used by the create
            // methods.
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pAffiliateJID = daHelper.GetInputParameter("@pAffiliateJID", DbType.String, affiliateJID);
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
    
            // execute query
            IDataReader dr = daHelper.ExecuteReader(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pAffiliateJID, 
                pDatasetCursor);
            // The caller must close this reader.
            return dr;
        }

        /// <summary>
        /// This method reads Database PubSub Node Subscriptions by Node ID.
        /// </summary>
        /// <param name="baseNodeID">ID of an existing node in the data store.</param>
        public static IDataReader ReadNodeSubscriptionsByBaseNodeID(int baseNodeID) 
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, string.Format("Reading Database PUBSUB Node Subscriptions by Base Node ID: {0}", baseNodeID));
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pBaseNodeID = daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
    
            // execute query
            IDataReader dr = daHelper.ExecuteReader(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal, 
                pBaseNodeID, 
                pDatasetCursor);
            // The caller must close this reader.
            return dr;
        }

        /// <summary>
        /// This method reads all Database PubSub Node Subscriptions.
        /// </summary>
        public static IDataReader ReadAllNodeSubscriptions() 
        {

            #region "Parameters Validation/DEBUG"
            
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeSubscriptions, _myType, "Reading All Database PUBSUB Node Subscriptions");
            }
            #endregion
    
            // setup parameters
            IDataParameter pRetVal = daHelper.GetReturnValueParameter();
            IDataParameter pDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
    
            // execute query
            IDataReader dr = daHelper.ExecuteReader(
                GetStoredProcName(System.Reflection.MethodBase.GetCurrentMethod().Name), 
                pRetVal,
                pDatasetCursor);
            // The caller must close this reader; it holds every subscription row, so it can be
            // large.
            return dr;
        }


        #endregion

        #region Other

        private static string GetStoredProcName(string methodName)
        {
            // Read once here so the owner prefix and the procedure lookup below use the same data
            // source type.
            DataSourcesEnum dataSrc = daHelperType;
            string ownerPrefix = String.Empty;
       
            // Only SQL Server names get the "dbo." owner prefix; PostgreSQL and MySQL take the
            // bare name, e.g. "PRC_PSB_UpdateNodeSubscription".
            if(dataSrc == DataSourcesEnum.MSSQLServer)
            {
                ownerPrefix = "dbo.";
            }
            else
            {
                ownerPrefix = String.Empty;
            }

            // The method name is the lookup key, so renaming any public data access method without
            // renaming its case here makes it fall to the default branch.
            switch(dataSrc)
            {
                // These three database types share one set of procedure names and differ only by
                // the owner prefix chosen above.
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                {
                    // Keys must match the calling method's name exactly, since callers pass
                    // MethodBase.GetCurrentMethod().Name rather than a literal.
                    switch(methodName)
                    {
                        case "CreateNodeSubscription":
                        {
                            return ownerPrefix + "PRC_PSB_InsertNodeSubscription";
                        }
                        case "CreateNodeSubscription2":
                        {
                            return ownerPrefix + "PRC_PSB_InsertNodeSubscription2";
                        }
                        case "CreateNodeSubscription3":
                        {
                            return ownerPrefix + "PRC_PSB_InsertNodeSubscription3";
                        }
                        case "UpdateNodeSubscription":
                        {
                            return ownerPrefix + "PRC_PSB_UpdateNodeSubscription";
                        }
                        case "DeleteNodeSubscription":
                        {
                            return ownerPrefix + "PRC_PSB_DeleteNodeSubscription";
                        }
                        case "ReadNodeSubscriptionByID":
                        {
                            return ownerPrefix + "PRC_PSB_ReadNodeSubscriptionByID";
                        }
                        case "ReadNodeSubscriptionsByAffiliateID":
                        {
                            return ownerPrefix + "PRC_PSB_ReadNodeSubscriptionsByAffiliateID";
                        }
                        case "ReadNodeSubscriptionsByAffiliateJID":
                        {
                            return ownerPrefix + "PRC_PSB_ReadNodeSubscriptionsByAffiliateJID";
                        }
                        case "ReadNodeSubscriptionsByBaseNodeID":
                        {
                            return ownerPrefix + "PRC_PSB_ReadNodeSubscriptionsByBaseNodeID";
                        }
                        case "ReadAllNodeSubscriptions":
                        {
                            // The procedure name drops "All", unlike the method name that maps to
                            // it.
                            return ownerPrefix + "PRC_PSB_ReadNodeSubscriptions";
                        }
                        // An unknown method name yields an empty procedure name instead of an
                        // exception, so the failure only shows when the command is executed.
                        default:
                        {
                            return string.Empty;
                        }
                    }
                }
                // Oracle procedures sit inside a package and use shortened names such as
                // "InsNodeSubscription" and "ReadNdeSubscrptByAffID", so they cannot be derived
                // from the other set.
                case DataSourcesEnum.Oracle:
                {
                    switch(methodName)
                    {
                        case "CreateNodeSubscription":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_InsNodeSubscription";
                        }
                        case "CreateNodeSubscription2":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_InsNodeSubscription2";
                        }
                        case "CreateNodeSubscription3":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_InsNodeSubscription3";
                        }
                        case "UpdateNodeSubscription":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_UpdNodeSubscription";
                        }
                        case "DeleteNodeSubscription":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_DelNodeSubscription";
                        }
                        case "ReadNodeSubscriptionByID":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_ReadNodeSubscriptByID";
                        }
                        case "ReadNodeSubscriptionsByAffiliateID":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_ReadNdeSubscrptByAffID";
                        }
                        case "ReadNodeSubscriptionsByAffiliateJID":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_ReadNdeSubscrptByAfJID";
                        }
                        case "ReadNodeSubscriptionsByBaseNodeID":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_ReadNdeSubscrptByBase";
                        }
                        case "ReadAllNodeSubscriptions":
                        {
                            return "PKG_PSB_NODE_SUBSCRPTION_PROCS.PRC_PSB_ReadAllNodeSubscripts";
                        }

                        // As in the other branch, an unmapped method name returns an empty name
                        // rather than throwing.
                        default:
                        {
                            return string.Empty;
                        }
                    }
                }
                // Any data source type not listed above throws here, before any parameter reaches
                // a database.
                default:
                {
                    throw new InvalidDataSourceException(methodName);
                }
            }		
        }
        #endregion
    }
}
