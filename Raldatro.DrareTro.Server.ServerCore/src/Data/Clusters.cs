/*
 * Creates, updates, deletes and reads cluster configuration records through stored procedures,
 * using the same pattern as ClusterLogging. Each method traces when enabled, checks string
 * lengths, builds typed parameters through the inherited daHelper, and runs the procedure that
 * GetStoredProcName picks for the active data source. The write methods raise
 * StoredProcedureArgumentException when zero rows are affected and otherwise return the count. The
 * read methods return the helper's DataSet renamed "Clusters" with its first table named
 * "Cluster", whether they fetch one cluster by ID, one by name, or all clusters. UpdateCluster can
 * send a NULL came-online date by passing Constants.NullDateValue, while
 * UpdateClusterCameOnlineDate sends the date it is given.
 */
using System;
using System.Data;

using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Database access class for Draretro project.  All support is provided for reading and Cluster Configurations.
    /// </summary>
    [Traceable(TraceLevel.Error)]
    public class Clusters : DataAccessLibraryBase
    {
        /// <summary>
        /// Category passed as the first argument of every WTrace call in this class.
        /// </summary>
        private const string TRACE_CATEGORY_Clusters = "Server_Data_Clusters";

        #region CreateCluster

        /// <summary>
        /// Creates a new Cluster.
        /// </summary>
        /// <param name="clusterName">The cluster Name.</param>
        /// <param name="clusterDescription">The cluster description.</param>
        /// <param name="clusterConfigurationSize">Size of the cluster configuration.</param>
        /// <param name="clusterConfigurationXML">The cluster configuration XML.</param>
        /// <returns></returns>
        public static int CreateCluster(string clusterName, string clusterDescription, int clusterConfigurationSize, string clusterConfigurationXML)
        {
            // The TraceEnabled guard skips the verbose call and the building of its arguments when
            // tracing is off.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Creating new Database Cluster: {0}, Desc: {1}", clusterName, clusterDescription);

            // The name is limited to 100 and the description to 1000. clusterConfigurationXML has
            // no length check in this method.
            DataAccessHelper.ValidateParameterSize("clusterName", clusterName, 100);
            DataAccessHelper.ValidateParameterSize("clusterDescription", clusterDescription, 1000);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterName = daHelper.GetInputParameter("@pClusterName", DbType.String, clusterName);
            IDataParameter prmClusterDescription = daHelper.GetInputParameter("@pClusterDescription", DbType.String, clusterDescription);
            // The configuration size is sent as its own Int32 and is not computed from the XML
            // here, so callers supply both values.
            IDataParameter prmClusterConfigurationSize = daHelper.GetInputParameter("@pClusterConfigurationSize", DbType.Int32, clusterConfigurationSize);
            // The XML is the only parameter built with the extra true argument to
            // GetInputParameter, both here and in UpdateCluster.
            IDataParameter prmClusterConfigurationXML = daHelper.GetInputParameter("@pClusterConfigurationXML", DbType.String, clusterConfigurationXML, true);
            // Output parameter for the new cluster ID; the method returns the affected-row count
            // instead of this ID.
            IDataParameter prmClusterID = daHelper.GetOutputParameter("@pClusterID", DbType.Int32);

            //Call the stored proc
            int rowsInserted = daHelper.ExecuteNonQuery(GetStoredProcName("CreateCluster"),
                                                    prmReturnValue,
                                                    prmClusterName,
                                                    prmClusterDescription,
                                                    prmClusterConfigurationSize,
                                                    prmClusterConfigurationXML,
                                                    prmClusterID);

            // Zero rows affected raises StoredProcedureArgumentException; only an exact 0 is
            // treated as failure.
            if (rowsInserted == 0)
                throw new StoredProcedureArgumentException("CreateCluster");

            // Any nonzero count the helper reports is returned, for example 1.
            return rowsInserted;

        }

        #endregion

        #region UpdateCluster

        /// <summary>
        /// Updates the cluster info
        /// </summary>
        /// <param name="clusterID"></param>
        /// <param name="clusterName"></param>
        /// <param name="clusterCameOnlineDate"></param>
        /// <param name="clusterDescription"></param>
        /// <param name="clusterConfigurationSize"></param>
        /// <param name="clusterConfigurationXML"></param>
        /// <returns></returns>
        public static int UpdateCluster(int clusterID, string clusterName, DateTime clusterCameOnlineDate, string clusterDescription, int clusterConfigurationSize, string clusterConfigurationXML)
        {
            // Sends every cluster field together with the ID that selects the row; the trace
            // message shows the name, not the ID.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Updating Database Cluster: {0}", clusterName);

            // Same limits as in CreateCluster: 100 for the name and 1000 for the description.
            DataAccessHelper.ValidateParameterSize("clusterName", clusterName, 100);
            DataAccessHelper.ValidateParameterSize("clusterDescription", clusterDescription, 1000);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // clusterID is an input here, while CreateCluster gets the ID back through an output
            // parameter.
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            IDataParameter prmClusterName = daHelper.GetInputParameter("@pClusterName", DbType.String, clusterName);
            // Constants.NullDateValue stands for "no date" and is sent as DBNull.Value, so the
            // procedure receives NULL; any other date is sent as is. The (object) cast gives both
            // branches of the conditional a common type, since DateTime and DBNull do not convert
            // to each other.
            IDataParameter prmClusterCameOnlineDate = daHelper.GetInputParameter("@pClusterCameOnlineDate", DbType.DateTime, (clusterCameOnlineDate.Equals(Constants.NullDateValue)) ? System.DBNull.Value : (object)clusterCameOnlineDate);
            IDataParameter prmClusterDescription = daHelper.GetInputParameter("@pClusterDescription", DbType.String, clusterDescription);
            IDataParameter prmClusterConfigurationSize = daHelper.GetInputParameter("@pClusterConfigurationSize", DbType.Int32, clusterConfigurationSize); 
            // Same extra true argument as in CreateCluster.
            IDataParameter prmClusterConfigurationXML = daHelper.GetInputParameter("@pClusterConfigurationXML", DbType.String, clusterConfigurationXML, true); 


            //Call the stored proc
            int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateCluster"),
                                                    prmReturnValue,
                                                    prmClusterID,
                                                    prmClusterName,
                                                    prmClusterCameOnlineDate,
                                                    prmClusterDescription,
                                                    prmClusterConfigurationSize,
                                                    prmClusterConfigurationXML);

            // A count of 0 raises StoredProcedureArgumentException, so callers cannot get 0 back.
            if (rowsUpdated == 0)
                throw new StoredProcedureArgumentException("UpdateCluster");

            return rowsUpdated;

        }

        #endregion

        #region UpdateClusterCameOnlineDate

        /// <summary>
        /// Updates the came online date.
        /// </summary>
        /// <param name="clusterID">The cluster ID.</param>
        /// <param name="clusterCameOnlineDate">The cluster came online date.</param>
        /// <returns></returns>
        public static int UpdateClusterCameOnlineDate(int clusterID, DateTime clusterCameOnlineDate)
        {
            // Changes only the came-online date of the cluster with this ID; the trace text is the
            // same as in UpdateCluster, but it shows the ID.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Updating Database Cluster: {0}", clusterID);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            // The date is sent as given. Here NullDateValue is not turned into NULL, unlike in
            // UpdateCluster, so only UpdateCluster can set the date to NULL.
            IDataParameter prmClusterCameOnlineDate = daHelper.GetInputParameter("@pClusterCameOnlineDate", DbType.DateTime, clusterCameOnlineDate);


            //Call the stored proc
            int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateClusterCameOnlineDate"),
                                                    prmReturnValue,
                                                    prmClusterID,
                                                    prmClusterCameOnlineDate);

            // Zero rows affected raises StoredProcedureArgumentException naming this method.
            if (rowsUpdated == 0)
                throw new StoredProcedureArgumentException("UpdateClusterCameOnlineDate");

            return rowsUpdated;
        }


        #endregion

        #region DeleteCluster

        /// <summary>
        /// Deletes the cluster.
        /// </summary>
        /// <param name="clusterID">The cluster ID.</param>
        /// <returns></returns>
        public static int DeleteCluster(int clusterID)
        {
            // Only the cluster ID is sent, so there is no length check.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Deleting Database Cluster: {0}", clusterID);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);

            //Call the stored proc
            int rowsDeleted = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteCluster"),
                                                    prmReturnValue,
                                                    prmClusterID);

            // If the call affects zero rows, this throws instead of returning 0.
            if (rowsDeleted == 0)
                throw new StoredProcedureArgumentException("DeleteCluster");

            return rowsDeleted;
        }

        #endregion

        #region ReadCluster

        /// <summary>
        /// Reads the cluster.
        /// </summary>
        /// <param name="clusterID">The cluster ID.</param>
        /// <returns></returns>
        public static DataSet ReadClusterByID(int clusterID)
        {
            // Reads one cluster, selected by its ID, into a DataSet.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Reading Database Cluster: {0}", clusterID);

            // Filled by ref by ExecuteDataset; only the DataSet is returned.
            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            // Output parameter that the helper builds for the result set, passed last.
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadClusterByID"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmClusterID,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "Clusters";
            // Assumes at least one result table; Tables[0] throws IndexOutOfRangeException on an
            // empty table collection. All three read methods use these names, so callers can treat
            // their results alike.
            dataSet.Tables[0].TableName = "Cluster";

            return dataSet;

        }

        /// <summary>
        /// Reads the cluster.
        /// </summary>
        /// <param name="clusterName">Name of the cluster.</param>
        /// <returns></returns>
        public static DataSet ReadClusterByName(string clusterName)
        {
            // Looks a cluster up by its name instead of its ID.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Reading Database Cluster: {0}", clusterName);

            // The same 100-character limit as on create and update, checked before the lookup.
            DataAccessHelper.ValidateParameterSize("clusterName", clusterName, 100);

            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // The name is the only input parameter for this lookup.
            IDataParameter prmClusterName = daHelper.GetInputParameter("@pClusterName", DbType.String, clusterName);
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadClusterByName"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmClusterName,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "Clusters";
            // Same names as in ReadClusterByID.
            dataSet.Tables[0].TableName = "Cluster";


            return dataSet;

        }

        /// <summary>
        /// Reads all clusters.
        /// </summary>
        /// <returns></returns>
        public static DataSet ReadAllClusters()
        {
            // Reads every cluster; no filter parameter is sent.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Clusters, _myType, "Reading All Database Clusters");

            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // Only the return-value and result-set parameters are passed.
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadAllClusters"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "Clusters";
            // The same names are used here, although this table can hold many rows.
            dataSet.Tables[0].TableName = "Cluster";

            return dataSet;

        }

        #endregion

        #region Helpers

        /// <summary>
        /// Gets the stored proc name.  This method handles differences in connecting to MSSQL / MySQL / Oracle
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <returns>Retunrs the stored proc name</returns>
        private static string GetStoredProcName(string methodName)
        {
            // Reads the inherited data source once, so both switches below use the same value.
            DataSourcesEnum daHelperTypeTemp = daHelperType;
            string strOwner = string.Empty;

            // The owner prefix is "dbo." for MSSQLServer and empty for every other source.
            switch (daHelperTypeTemp)
            {
                case DataSourcesEnum.MSSQLServer:
                    strOwner = "dbo.";
                    break;
                default:
                    strOwner = string.Empty;
                    break;
            }

            // For example, UpdateCluster gives "dbo.PRC_UpdateCluster" on MSSQLServer,
            // "PRC_UpdateCluster" on PostgreSQL or MySQL, and "PKG_CLUSTER_PROCS.PRC_UpdCluster"
            // on Oracle.
            switch (daHelperTypeTemp)
            {
                // These three sources share one table of names and differ only in strOwner.
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        // Create maps to an Insert procedure.
                        case "CreateCluster":
                            return strOwner + "PRC_InsertCluster";
                        case "UpdateCluster":
                            return strOwner + "PRC_UpdateCluster";
                        case "UpdateClusterCameOnlineDate":
                            return strOwner + "PRC_UpdateClusterCameOnlineDate";
                        case "DeleteCluster":
                            return strOwner + "PRC_DeleteCluster";
                        case "ReadClusterByID":
                            return strOwner + "PRC_ReadClusterByID";
                        case "ReadClusterByName":
                            return strOwner + "PRC_ReadClusterByName";
                        // ReadAllClusters maps to PRC_ReadClusters, so the method name and the
                        // procedure name differ.
                        case "ReadAllClusters":
                            return strOwner + "PRC_ReadClusters";
                        // An unknown method name returns an empty string instead of throwing, so
                        // the helper gets an empty procedure name.
                        default:
                            return string.Empty;
                    }
                // Oracle names are package-qualified, ignore strOwner and shorten Insert, Update
                // and Delete to Ins, Upd and Del.
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateCluster":
                            return "PKG_CLUSTER_PROCS.PRC_InsCluster";
                        case "UpdateCluster":
                            return "PKG_CLUSTER_PROCS.PRC_UpdCluster";
                        case "UpdateClusterCameOnlineDate":
                            return "PKG_CLUSTER_PROCS.PRC_UpdClusterCameOnlineDate";
                        case "DeleteCluster":
                            return "PKG_CLUSTER_PROCS.PRC_DelCluster";
                        case "ReadClusterByID":
                            return "PKG_CLUSTER_PROCS.PRC_ReadClusterByID";
                        case "ReadClusterByName":
                            return "PKG_CLUSTER_PROCS.PRC_ReadClusterByName";
                        case "ReadAllClusters":
                            return "PKG_CLUSTER_PROCS.PRC_ReadClusters";
                        default: 
                            return string.Empty;
                    }
                // Any other data source throws InvalidDataSourceException with the method name,
                // before any procedure is called.
                default:
                    throw new InvalidDataSourceException(methodName);
            }
        }
        
        #endregion

        #region Private variables

        /// <summary>
        /// Trace source type for every WTrace call; as a static field, it is initialized before
        /// first use despite being declared last.
        /// </summary>
        private static Type _myType = typeof(Clusters);
        
        #endregion

    }
}
