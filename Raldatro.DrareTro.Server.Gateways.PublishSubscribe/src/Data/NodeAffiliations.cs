/*
 * Wraps each pubsub node-affiliation stored procedure in a static method. Each method does the
 * same steps in order: it traces when tracing is on, checks string lengths where it takes strings,
 * builds the return-value, input and output parameters through daHelper, and runs the procedure
 * whose name GetStoredProcName picks for the configured data source. Create, update and delete run
 * ExecuteNonQuery and turn a zero row count into StoredProcedureArgumentException. Read methods
 * run ExecuteReader and give the open IDataReader to the caller, who then owns it and must dispose
 * it. Each method passes a string key equal to its own name, and GetStoredProcName returns an
 * empty string for a key it lacks, so a new method needs a case in both of its switches.
 */
using System;
using System.Data;

using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
	/// <summary> 
	/// NodeAffiliations class for PUBSUB.
	/// </summary>
    [Traceable(TraceLevel.Info)]
	public class NodeAffiliations : DataAccessLibraryBase
	{
        /// <summary>
        /// Passed to every trace call so that trace output names this class; it is static because
        /// every data method is static.
        /// </summary>
        private static Type _myType = typeof(NodeAffiliations);
        /// <summary>
        /// One trace category is shared by all the methods below.
        /// </summary>
        private const string TRACE_CATEGORY_PUBSUB_NodeAffiliations = "PUBSUB_Data_NodeAffiliations";

        #region Database Access Methods

		/// <summary>  
        /// Stored Procs Data Access Method:  CreateNodeAffiliation
        /// </summary> 
		public static int CreateNodeAffiliation( int affiliateID, int affiliationTypeID, int baseNodeID )
		{
            // The TraceEnabled check keeps string.Format from running when tracing is off; each
            // method below opens with the same guard.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Creating new Database PUBSUB Node Affiliation on BaseNodeID: {0}",  baseNodeID ) );

			#region Parameter Array
			IDataParameter returnValue = daHelper.GetReturnValueParameter();
			IDataParameter paramBaseNodeID		= daHelper.GetInputParameter("@pBaseNodeID",			DbType.Int32, baseNodeID);
			IDataParameter paramAffiliateID		= daHelper.GetInputParameter("@pAffiliateID",			DbType.Int32, affiliateID);
			IDataParameter paramAffiliationTypeID = daHelper.GetInputParameter("@pAffiliationTypeID",	DbType.Int32, affiliationTypeID);
			// The procedure writes the new row's identity into @pNodeAffiliationID, but nothing in
			// this method reads that value back.
			IDataParameter paramNodeAffiliationID = daHelper.GetOutputParameter("@pNodeAffiliationID",	DbType.Int32);
			#endregion
			
			// The key "CreateNodeAffiliation" maps to dbo.PRC_PSB_InsertNodeAffiliation on SQL
			// Server, to PRC_PSB_InsertNodeAffiliation on PostgreSQL or MySQL, and to the
			// PKG_PSB_NODE_AFFILIATION_PROCS package procedure on Oracle.
			int rowsAffected = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateNodeAffiliation") ,
				returnValue, paramBaseNodeID, paramAffiliateID, paramAffiliationTypeID, 
				paramNodeAffiliationID);
			
			// An insert that touched no row is raised as an exception rather than returned, so a
			// caller never receives 0 from this method.
			if ( rowsAffected == 0 )
			{
                throw new StoredProcedureArgumentException( "CreateNodeAffiliation" );
			}

			// The value returned is the row count from ExecuteNonQuery, not the new
			// NodeAffiliationID.
			return rowsAffected;
		}		// CreateNodeAffiliation()



        /// <summary>  
        /// Stored Procs Data Access Method:  CreateNodeAffiliation2
        /// </summary> 
        public static int CreateNodeAffiliation2(string affiliateJID, int affiliationTypeID, int baseNodeID)
		{
            // Same insert as CreateNodeAffiliation, but the affiliate is given by its JID string
            // instead of its numeric ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Creating new Database PUBSUB Node Affiliation on BaseNodeID: {0}",  baseNodeID ) );

            #region Parameter Size Enforcement
            // The 200-character limit is the same value as
            // NodeAffiliationFields.AffiliateJID_MaxLen, and it is checked before any parameter is
            // built.
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            #endregion

			#region Parameter Array
			IDataParameter returnValue				= daHelper.GetReturnValueParameter();
			IDataParameter paramBaseNodeID			= daHelper.GetInputParameter("@pBaseNodeID",			DbType.Int32, baseNodeID);
			// The JID is sent as DbType.String, where the first create method sends an Int32
			// affiliate ID.
			IDataParameter paramAffiliateJID		= daHelper.GetInputParameter("@pAffiliateJID",			DbType.String, affiliateJID);
			IDataParameter paramAffiliationTypeID   = daHelper.GetInputParameter("@pAffiliationTypeID",	DbType.Int32, affiliationTypeID);
			IDataParameter paramNodeAffiliationID    = daHelper.GetOutputParameter("@pNodeAffiliationID",	DbType.Int32);
			#endregion
			
			// The key "CreateNodeAffiliation2" selects the ...InsertNodeAffiliation2 procedure, or
			// InsNodeAffiliation2 on Oracle.
			int rowsAffected = daHelper.ExecuteNonQuery( GetStoredProcName( "CreateNodeAffiliation2") ,
				returnValue, paramBaseNodeID, paramAffiliateJID, paramAffiliationTypeID, 
				paramNodeAffiliationID);
			
			if ( rowsAffected == 0 )
			{
				throw new StoredProcedureArgumentException("CreateNodeAffiliation2");
			}

			return rowsAffected;
		}		// CreateNodeAffiliation2()

        /// <summary>  
        /// Stored Procs Data Access Method:  CreateNodeAffiliation3
        /// </summary> 
        public static int CreateNodeAffiliation3(string affiliateJID, int affiliationTypeID, string nodeID, string domain)
        {
            // This method finds the node by its nodeID and domain strings instead of baseNodeID,
            // so the trace line logs both values.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Creating new Database PUBSUB Node Affiliation on nodeID: {0} and Domain: {1}", nodeID, domain));

            #region Parameter Size Enforcement
            // This check and the two after it use 200, 200 and 100, the same values as
            // AffiliateJID_MaxLen, NodeID_MaxLen and Domain_MaxLen in NodeAffiliationFields.
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            DataAccessHelper.ValidateParameterSize("nodeID", nodeID, 200);
            DataAccessHelper.ValidateParameterSize("domain", domain, 100);
            #endregion

            #region Parameter Array
            IDataParameter returnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramNodeID              = daHelper.GetInputParameter("@pNodeID",                DbType.String, nodeID);
            IDataParameter paramDomain              = daHelper.GetInputParameter("@pDomain",                DbType.String, domain);
            IDataParameter paramAffiliateJID        = daHelper.GetInputParameter("@pAffiliateJID",          DbType.String, affiliateJID);
            IDataParameter paramAffiliationTypeID   = daHelper.GetInputParameter("@pAffiliationTypeID",     DbType.Int32, affiliationTypeID);
            IDataParameter paramNodeAffiliationID   = daHelper.GetOutputParameter("@pNodeAffiliationID",    DbType.Int32);
            #endregion

            // No baseNodeID is passed here. The procedure receives @pNodeID and @pDomain in its
            // place.
            int rowsAffected = daHelper.ExecuteNonQuery(GetStoredProcName("CreateNodeAffiliation3"),
                returnValue, paramNodeID, paramDomain, paramAffiliateJID, paramAffiliationTypeID,
                paramNodeAffiliationID);

            // A zero row count, for example when no node matches the nodeID and domain pair, is
            // raised with this method's key.
            if (rowsAffected == 0)
            {
                throw new StoredProcedureArgumentException("CreateNodeAffiliation3");
            }

            return rowsAffected;
        }		// CreateNodeAffiliation3()


		/// <summary>  
        /// Stored Procs Data Access Method:  UpdateNodeAffiliation
        /// </summary> 
		public static int UpdateNodeAffiliation(int nodeAffiliationID, int affiliateID, int affiliationTypeID, int baseNodeID)
		{
            // nodeAffiliationID selects the row to change, and the other three arguments are its
            // new values.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Updating Database PUBSUB Node Affiliation: {0}",  nodeAffiliationID ) );
			
			#region Parameter Array
			IDataParameter returnValue				= daHelper.GetReturnValueParameter();
			// Here @pNodeAffiliationID is an input naming an existing row, whereas the create
			// methods declare it as an output.
			IDataParameter paramNodeAffiliationID	= daHelper.GetInputParameter("@pNodeAffiliationID",DbType.Int32, nodeAffiliationID);
			IDataParameter paramBaseNodeID			= daHelper.GetInputParameter("@pBaseNodeID",		DbType.Int32, baseNodeID);
			IDataParameter paramAffiliateID			= daHelper.GetInputParameter("@pAffiliateID",		DbType.Int32, affiliateID);
			IDataParameter paramAffiliationTypeID   = daHelper.GetInputParameter("@pAffiliationTypeID",	DbType.Int32, affiliationTypeID);
			#endregion

			int rowsAffected = daHelper.ExecuteNonQuery( GetStoredProcName( "UpdateNodeAffiliation") ,
				returnValue, paramNodeAffiliationID, paramBaseNodeID, paramAffiliateID, 
				paramAffiliationTypeID);

			// An ID that matches no row updates nothing, so it ends here as an exception instead
			// of a 0 return.
			if ( rowsAffected == 0 )
			{
				throw new StoredProcedureArgumentException("UpdateNodeAffiliation");
			}

			return rowsAffected;
		}		// UpdateNodeAffiliation()

		/// <summary>  
        /// Stored Procs Data Access Method:  DeleteNodeAffiliation
        /// </summary> 
		public static int DeleteNodeAffiliation(int nodeAffiliationID)
		{
            // Deletes one affiliation by its record ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Deleting Database PUBSUB Node Affiliation: {0}",  nodeAffiliationID ) );
			
			#region Parameter Array
			IDataParameter returnValue				= daHelper.GetReturnValueParameter();
			IDataParameter paramNodeAffiliationID	= daHelper.GetInputParameter("@pNodeAffiliationID", DbType.Int32, nodeAffiliationID);
			#endregion

			// Only the return value and the ID are passed, so the mapped procedure must accept
			// exactly that parameter list.
			int rowsAffected = daHelper.ExecuteNonQuery( GetStoredProcName( "DeleteNodeAffiliation") ,
				returnValue, paramNodeAffiliationID);

			// Deleting an ID that does not exist, or was already deleted, affects zero rows and
			// throws here.
			if ( rowsAffected == 0 )
			{
				throw new StoredProcedureArgumentException("DeleteNodeAffiliation");
			}

			return rowsAffected;
		}		// DeleteNodeAffiliation()
		
		/// <summary>  
		/// Stored Procs Data Access Method:  ReadNodeAffiliationByID
		/// </summary> 
		public static IDataReader ReadNodeAffiliationByID(int nodeAffiliationID)
		{
            // Reads a single affiliation by its record ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Reading Database PUBSUB Node Affiliation by ID: {0}",  nodeAffiliationID ) );
			
			#region Parameter Array
			IDataParameter returnValue				= daHelper.GetReturnValueParameter();
			IDataParameter paramNodeAffiliationID	= daHelper.GetInputParameter("@pNodeAffiliationID", DbType.Int32, nodeAffiliationID);
			// The read procedures each take the @pDatasetCursor output parameter from
			// GetOutputParameterForDataset, and their rows come back through the returned reader.
			IDataParameter paramDatasetCursor		= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			#endregion
			
			// This method adds no empty-result check, so an unmatched ID does not raise
			// StoredProcedureArgumentException here.
			return daHelper.ExecuteReader( GetStoredProcName( "ReadNodeAffiliationByID") ,
				returnValue, paramNodeAffiliationID, paramDatasetCursor);
		}		// ReadNodeAffiliationByID()
		
		/// <summary>  
		/// Stored Procs Data Access Method:  ReadNodeAffiliationsByAffiliateID
		/// </summary> 
		public static IDataReader ReadNodeAffiliationsByAffiliateID(int affiliateID)
		{
            // Reads all affiliations held by one affiliate, identified by its numeric ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Reading Database PUBSUB Node Affiliations by Affiliate ID: {0}",  affiliateID ) );
			
			#region Parameter Array
			IDataParameter returnValue			= daHelper.GetReturnValueParameter();
			IDataParameter paramAffiliateID		= daHelper.GetInputParameter("@pAffiliateID", DbType.Int32, affiliateID);
			IDataParameter paramDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			#endregion
			
			// The returned reader may hold several rows, one for each node the affiliate is tied
			// to.
			return daHelper.ExecuteReader( GetStoredProcName( "ReadNodeAffiliationsByAffiliateID") ,
				returnValue, paramAffiliateID, paramDatasetCursor);
		}		// ReadNodeAffiliationsByAffiliateID()


		/// <summary>  
		/// Stored Procs Data Access Method:  ReadNodeAffiliationsByAffiliateJID
		/// </summary> 
		public static IDataReader ReadNodeAffiliationsByAffiliateJID(string affiliateJID)
		{
            // This lookup takes the affiliate's JID string instead of its numeric ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Reading Database PUBSUB Node Affiliations by Affiliate JID: {0}",  affiliateJID ) );

            #region Parameter Size Enforcement
            // The same 200-character limit as the JID-based create methods, checked before the
            // parameters are built.
            DataAccessHelper.ValidateParameterSize("affiliateJID", affiliateJID, 200);
            #endregion

			#region Parameter Array
			IDataParameter returnValue			= daHelper.GetReturnValueParameter();
			IDataParameter paramAffiliateJID	= daHelper.GetInputParameter("@pAffiliateJID", DbType.String, affiliateJID);
			IDataParameter paramDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			#endregion
			
			// On Oracle this maps to PRC_PSB_ReadNodeAffilsByAffJID in the package.
			return daHelper.ExecuteReader( GetStoredProcName( "ReadNodeAffiliationsByAffiliateJID") ,
				returnValue, paramAffiliateJID, paramDatasetCursor);
		}		// ReadNodeAffiliationsByAffiliateJID()


		/// <summary>  
		/// Stored Procs Data Access Method:  ReadNodeAffiliationsByBaseNodeID
		/// </summary> 
		public static IDataReader ReadNodeAffiliationsByBaseNodeID(int baseNodeID)
		{
            // Reads all affiliations on one node, identified by its base node ID.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Reading Database PUBSUB Node Affiliations by Base Node ID: {0}",  baseNodeID ) );
			
			#region Parameter Array
			IDataParameter returnValue			= daHelper.GetReturnValueParameter();
			IDataParameter paramBaseNodeID		= daHelper.GetInputParameter("@pBaseNodeID", DbType.Int32, baseNodeID);
			IDataParameter paramDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			#endregion
			
			// The caller receives the reader open and must dispose it after reading the rows.
			return daHelper.ExecuteReader( GetStoredProcName( "ReadNodeAffiliationsByBaseNodeID") ,
				returnValue, paramBaseNodeID, paramDatasetCursor);
		}		// ReadNodeAffiliationsByBaseNodeID()


		/// <summary>  
		/// Stored Procs Data Access Method:  ReadAllNodeAffiliations
		/// </summary> 
		public static IDataReader ReadAllNodeAffiliations()
		{
            // Reads all affiliations with no filter.
            if( WTrace.TraceEnabled )
                WTrace.TraceVerbose( TRACE_CATEGORY_PUBSUB_NodeAffiliations, _myType, string.Format("Reading All Database PUBSUB Node Affiliations") );
			
			#region Parameter Array
			IDataParameter returnValue			= daHelper.GetReturnValueParameter();
			IDataParameter paramDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			#endregion
			
			// The key "ReadAllNodeAffiliations" maps to PRC_PSB_ReadNodeAffiliations, a name that
			// does not follow the method name. On Oracle it maps to PRC_PSB_ReadAllNodeAffils.
			return daHelper.ExecuteReader( GetStoredProcName( "ReadAllNodeAffiliations") ,
				returnValue, paramDatasetCursor);
		}		// ReadAllNodeAffiliations()

        #endregion


        /// <summary>
        ///   Default Constructor-
        /// </summary>
        public NodeAffiliations()
        {

        }

		#region Data Access GetStoredProcName()
		
		/// <summary>
		/// Builds the procedure name in two stages: a schema prefix chosen by data source, then a
		/// name chosen by data source and key. Example: MSSQLServer with "DeleteNodeAffiliation"
		/// gives "dbo." + "PRC_PSB_DeleteNodeAffiliation".
		/// </summary>
		private static string GetStoredProcName( string methodName )
		{
            // daHelperType is read once so that both switches see the same data source.
            DataSourcesEnum dataSource = daHelperType;
			string sprocPrefix = string.Empty;
			
			switch ( dataSource )
			{
				// Only SQL Server names get the "dbo." schema prefix. PostgreSQL, MySQL and Oracle
				// fall to the default and get no prefix.
				case DataSourcesEnum.MSSQLServer:
					sprocPrefix = "dbo.";
					break;
				default:
					sprocPrefix = string.Empty;
					break;
			}
			
			switch ( dataSource )
			{
				// These three engines share one set of procedure names and differ only in the
				// prefix.
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
				case DataSourcesEnum.MySQL:
				{
					switch ( methodName )
					{
						case "CreateNodeAffiliation":
							return sprocPrefix + "PRC_PSB_InsertNodeAffiliation";
						case "CreateNodeAffiliation2":
							return sprocPrefix + "PRC_PSB_InsertNodeAffiliation2";
						case "CreateNodeAffiliation3":
							return sprocPrefix + "PRC_PSB_InsertNodeAffiliation3";
						case "UpdateNodeAffiliation":
							return sprocPrefix + "PRC_PSB_UpdateNodeAffiliation";
						case "DeleteNodeAffiliation":
							return sprocPrefix + "PRC_PSB_DeleteNodeAffiliation";
						case "ReadNodeAffiliationByID":
							return sprocPrefix + "PRC_PSB_ReadNodeAffiliationByID";
						case "ReadNodeAffiliationsByAffiliateID":
							return sprocPrefix + "PRC_PSB_ReadNodeAffiliationsByAffiliateID";
						case "ReadNodeAffiliationsByAffiliateJID":
							return sprocPrefix + "PRC_PSB_ReadNodeAffiliationsByAffiliateJID";
						case "ReadNodeAffiliationsByBaseNodeID":
							return sprocPrefix + "PRC_PSB_ReadNodeAffiliationsByBaseNodeID";
						case "ReadAllNodeAffiliations":
							return sprocPrefix + "PRC_PSB_ReadNodeAffiliations";
						// An unknown key yields an empty name rather than an exception, so the
						// failure appears only when the empty name is executed.
						default:
							return string.Empty;
					}
				}
				// Oracle names are package-qualified, use shorter abbreviated forms, and ignore
				// sprocPrefix.
				case DataSourcesEnum.Oracle:
				{
					switch ( methodName )
					{
						case "CreateNodeAffiliation":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_InsNodeAffiliation";
						case "CreateNodeAffiliation2":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_InsNodeAffiliation2";
						case "CreateNodeAffiliation3":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_InsNodeAffiliation3";
						case "UpdateNodeAffiliation":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_UpdNodeAffiliation";
						case "DeleteNodeAffiliation":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_DelNodeAffiliation";
						case "ReadNodeAffiliationByID":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_ReadNodeAffilByID";
						case "ReadNodeAffiliationsByAffiliateID":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_ReadNodeAffilsByAffID";
						case "ReadNodeAffiliationsByAffiliateJID":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_ReadNodeAffilsByAffJID";
						case "ReadNodeAffiliationsByBaseNodeID":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_ReadNodeAffilsByBaseNd";
						case "ReadAllNodeAffiliations":
							return "PKG_PSB_NODE_AFFILIATION_PROCS.PRC_PSB_ReadAllNodeAffils";
						// An unknown key on Oracle likewise yields an empty string.
						default:
							return string.Empty;
					}
				}
				// Any other data source is rejected, and the exception carries the key that was
				// requested.
				default:
					throw new InvalidDataSourceException( methodName );
			}
		}
		#endregion
	}		// NodeAffiliations
}
