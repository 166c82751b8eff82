/*
 * Writes, changes, removes and reads audit records of cluster property changes through stored
 * procedures. Each public method follows the same sequence: trace when enabled, check string
 * lengths where there are string inputs, build typed parameters through the inherited daHelper,
 * then execute. GetStoredProcName maps each public method's name to the procedure for the data
 * source held in the inherited daHelperType, so the names passed to it must match its case labels
 * exactly. The create, update and delete methods turn a zero affected-row count into a
 * StoredProcedureArgumentException and otherwise return that count. The read methods return the
 * helper's DataSet after renaming it and its first table.
 */
using System;
using System.Data;

using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Database access class for Draretro project.  All support is provided for logging Cluster Configuration Changes.
    /// </summary>
    [Traceable(TraceLevel.Error)]
    public class ClusterLogging : DataAccessLibraryBase
    {
        /// <summary>
        /// Category passed as the first argument of every WTrace call in this class.
        /// </summary>
        private const string TRACE_CATEGORY_ClusterLogging = "Server_Data_ClusterLogging";

        #region CreateClusterLogging

        /// <summary>
        /// Creates a cluster logging.
        /// </summary>
        /// <param name="clusterID">The cluster ID.</param>
        /// <param name="clusterPropertyName">Name of the cluster property.</param>
        /// <param name="clusterPropertyNewValue">The cluster property new value.</param>
        /// <param name="clusterPropertyOriginalValue">The cluster property original value.</param>
        /// <param name="dateChanged">The date changed.</param>
        /// <param name="authorizedUserJID">The authorized user JID.</param>
        /// <returns></returns>
        public static int CreateClusterLogging(int clusterID, string clusterPropertyName, string clusterPropertyNewValue, string clusterPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
        {
            // The TraceEnabled guard skips the verbose call, and the building of its argument
            // list, when tracing is off; _myType is passed as the trace source.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ClusterLogging, _myType, "Creating new Database Cluster Logging Record for Cluster: {0}", clusterID);

            // Length limits per field are 100 for the property name, 500 for each of the two
            // values and 200 for the user JID. These checks run before any parameter is built or
            // the procedure is called.
            DataAccessHelper.ValidateParameterSize("clusterPropertyName", clusterPropertyName, 100);
            DataAccessHelper.ValidateParameterSize("clusterPropertyNewValue", clusterPropertyNewValue, 500);
            DataAccessHelper.ValidateParameterSize("clusterPropertyOriginalValue", clusterPropertyOriginalValue, 500);
            DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // Each input parameter pairs a procedure parameter name with a DbType. The @p names
            // are the same on every data source, because GetStoredProcName varies only the
            // procedure name.
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            IDataParameter prmClusterPropertyName = daHelper.GetInputParameter("@pClusterPropertyName", DbType.String, clusterPropertyName);
            IDataParameter prmClusterPropertyNewValue = daHelper.GetInputParameter("@pClusterPropertyNewValue", DbType.String, clusterPropertyNewValue);
            IDataParameter prmClusterPropertyOriginalValue = daHelper.GetInputParameter("@pClusterPropertyOriginalValue", DbType.String, clusterPropertyOriginalValue);
            // dateChanged is sent exactly as given; unlike UpdateCluster in Clusters, no sentinel
            // date is turned into NULL here.
            IDataParameter prmDateChanged = daHelper.GetInputParameter("@pDateChanged", DbType.DateTime, dateChanged);
            IDataParameter prmAuthorizedUserJID = daHelper.GetInputParameter("@pAuthorizedUserJID", DbType.String, authorizedUserJID);
            // Output parameter for the new audit record's ID, sent with the call; this method's
            // result is the affected-row count, not this ID.
            IDataParameter prmClusterAuditID = daHelper.GetOutputParameter("@pClusterAuditID", DbType.Int32);

            //Call the stored proc
            int rowsInserted = daHelper.ExecuteNonQuery(GetStoredProcName("CreateClusterLogging"),
                                                    prmReturnValue,
                                                    prmClusterID,
                                                    prmClusterPropertyName,
                                                    prmClusterPropertyNewValue,
                                                    prmClusterPropertyOriginalValue,
                                                    prmDateChanged,
                                                    prmAuthorizedUserJID,
                                                    prmClusterAuditID);

            // Zero rows affected is reported as a StoredProcedureArgumentException naming the
            // method, never as a 0 return. Only an exact 0 is treated this way; any other count
            // the helper reports, for example 1, is returned.
            if (rowsInserted == 0)
                throw new StoredProcedureArgumentException("CreateClusterLogging");

            return rowsInserted;

        }

        #endregion

        #region UpdateClusterLogging

        /// <summary>
        /// Updates the cluster logging.
        /// </summary>
        /// <param name="clusterAuditID">The cluster audit ID.</param>
        /// <param name="clusterID">The cluster ID.</param>
        /// <param name="clusterPropertyName">Name of the cluster property.</param>
        /// <param name="clusterPropertyNewValue">The cluster property new value.</param>
        /// <param name="clusterPropertyOriginalValue">The cluster property original value.</param>
        /// <param name="dateChanged">The date changed.</param>
        /// <param name="authorizedUserJID">The authorized user JID.</param>
        /// <returns></returns>
        public static int UpdateClusterLogging(int clusterAuditID, int clusterID, string clusterPropertyName, string clusterPropertyNewValue, string clusterPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
        {
            // Sends the same fields as CreateClusterLogging, plus the audit ID as an input that
            // selects the record; no output parameter is built.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ClusterLogging, _myType, "Updating Database Cluster Logging Record: {0} for Cluster: {1}", clusterAuditID, clusterID);

            // These are the same limits as in CreateClusterLogging, here applied to the
            // replacement values.
            DataAccessHelper.ValidateParameterSize("clusterPropertyName", clusterPropertyName, 100);
            DataAccessHelper.ValidateParameterSize("clusterPropertyNewValue", clusterPropertyNewValue, 500);
            DataAccessHelper.ValidateParameterSize("clusterPropertyOriginalValue", clusterPropertyOriginalValue, 500);
            DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // clusterAuditID is an input here, whereas CreateClusterLogging receives the ID
            // through an output parameter.
            IDataParameter prmClusterAuditID = daHelper.GetInputParameter("@pClusterAuditID", DbType.Int32, clusterAuditID);
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            IDataParameter prmClusterPropertyName = daHelper.GetInputParameter("@pClusterPropertyName", DbType.String, clusterPropertyName);
            IDataParameter prmClusterPropertyNewValue = daHelper.GetInputParameter("@pClusterPropertyNewValue", DbType.String, clusterPropertyNewValue);
            IDataParameter prmClusterPropertyOriginalValue = daHelper.GetInputParameter("@pClusterPropertyOriginalValue", DbType.String, clusterPropertyOriginalValue);
            IDataParameter prmDateChanged = daHelper.GetInputParameter("@pDateChanged", DbType.DateTime, dateChanged);
            IDataParameter prmAuthorizedUserJID = daHelper.GetInputParameter("@pAuthorizedUserJID", DbType.String, authorizedUserJID);

            //Call the stored proc
            int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateClusterLogging"),
                                                    prmReturnValue,
                                                    prmClusterAuditID,
                                                    prmClusterID,
                                                    prmClusterPropertyName,
                                                    prmClusterPropertyNewValue,
                                                    prmClusterPropertyOriginalValue,
                                                    prmDateChanged,
                                                    prmAuthorizedUserJID);

            // A count of 0 raises StoredProcedureArgumentException, so callers cannot get 0 back
            // from this method.
            if (rowsUpdated == 0)
                throw new StoredProcedureArgumentException("UpdateClusterLogging");

            return rowsUpdated;
        }

        #endregion

        #region DeleteClusterLogging

        /// <summary>
        /// Deletes the cluster logging.
        /// </summary>
        /// <param name="clusterAuditID">The cluster audit ID.</param>
        /// <returns></returns>
        public static int DeleteClusterLogging(int clusterAuditID)
        {
            // Only the audit ID is sent, so there is no length check.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ClusterLogging, _myType, "Deleting Database Cluster Logging Record: {0}", clusterAuditID);


            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterAuditID = daHelper.GetInputParameter("@pClusterAuditID", DbType.Int32, clusterAuditID);

            //Call the stored proc
            int rowsDeleted = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteClusterLogging"),
                                                    prmReturnValue,
                                                    prmClusterAuditID);

            // If the call affects zero rows, this throws StoredProcedureArgumentException instead
            // of returning 0.
            if (rowsDeleted == 0)
                throw new StoredProcedureArgumentException("DeleteClusterLogging");

            return rowsDeleted;
        }

        #endregion

        #region ReadClusterLogging

        /// <summary>
        /// Reads the cluster logging  by ID.
        /// </summary>
        /// <param name="clusterAuditID">The cluster audit id.</param>
        /// <returns></returns>
        public static DataSet ReadClusterLoggingByID(int clusterAuditID)
        {
            // Reads one audit record, selected by its audit ID, into a DataSet.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ClusterLogging, _myType, "Reading Database Cluster Logging Record: {0}", clusterAuditID);

            // Filled by ref by ExecuteDataset; the method returns only the DataSet, so the count
            // stays local.
            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterAuditID = daHelper.GetInputParameter("@pClusterAuditID", DbType.Int32, clusterAuditID);
            // Output parameter that the helper builds for the result set, passed after the input
            // parameter.
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");


            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadClusterLoggingByID"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmClusterAuditID,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "ClusterLoggingRecords";
            // Renaming assumes the helper returned a DataSet with at least one table; Tables[0]
            // throws IndexOutOfRangeException on an empty table collection. Both read methods
            // apply the same names, so callers can handle either result alike.
            dataSet.Tables[0].TableName = "ClusterLogging";

            return dataSet;
        }

        /// <summary>
        /// Reads the cluster logging by cluster ID.
        /// </summary>
        /// <param name="clusterID">The cluster ID.</param>
        /// <returns></returns>
        public static DataSet ReadClusterLoggingByClusterID(int clusterID)
        {
            // Same steps as ReadClusterLoggingByID, but keyed on the cluster ID instead of the
            // audit ID, so the table can hold several records.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ClusterLogging, _myType, "Reading Database Cluster Logging Records for Cluster: {0}", clusterID);

            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter prmClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, clusterID);
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadClusterLoggingByClusterID"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmClusterID,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "ClusterLoggingRecords";
            // Same names as in ReadClusterLoggingByID.
            dataSet.Tables[0].TableName = "ClusterLogging";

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
            // Reads the inherited data source once, so both switches below decide on the same
            // value.
            DataSourcesEnum daHelperTypeTemp = daHelperType;
            string strOwner = string.Empty;

            // The first switch sets the owner prefix: "dbo." for MSSQLServer and empty for every
            // other source.
            switch (daHelperTypeTemp)
            {
                case DataSourcesEnum.MSSQLServer:
                    strOwner = "dbo.";
                    break;
                default:
                    strOwner = string.Empty;
                    break;
            }

            // The second switch picks the naming scheme. For example, CreateClusterLogging gives
            // "dbo.PRC_InsertClusterLogging" on MSSQLServer, "PRC_InsertClusterLogging" on
            // PostgreSQL or MySQL, and "PKG_CLUSTER_LOGGING_PROCS.PRC_InsClusterLogging" on
            // Oracle.
            switch (daHelperTypeTemp)
            {
                // These three sources share one table of names and differ only in strOwner.
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        // Create maps to an Insert procedure, not to one named Create.
                        case "CreateClusterLogging":
                            return strOwner + "PRC_InsertClusterLogging";
                        case "UpdateClusterLogging":
                            return strOwner + "PRC_UpdateClusterLogging";
                        case "DeleteClusterLogging":
                            return strOwner + "PRC_DeleteClusterLogging";
                        case "ReadClusterLoggingByID":
                            return strOwner + "PRC_ReadClusterLoggingByID";
                        case "ReadClusterLoggingByClusterID":
                            return strOwner + "PRC_ReadClusterLoggingByClusterID";
                        // An unknown method name returns an empty string instead of throwing, so a
                        // misspelt name reaches ExecuteNonQuery or ExecuteDataset as an empty
                        // procedure name.
                        default:
                            return string.Empty;
                    }
                // Oracle names are package-qualified, ignore strOwner and use shortened forms such
                // as Ins, Upd, Del and ByClustr. They must match the package exactly as written.
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateClusterLogging":
                            return "PKG_CLUSTER_LOGGING_PROCS.PRC_InsClusterLogging";
                        case "UpdateClusterLogging":
                            return "PKG_CLUSTER_LOGGING_PROCS.PRC_UpdClusterLogging";
                        case "DeleteClusterLogging":
                            return "PKG_CLUSTER_LOGGING_PROCS.PRC_DelClusterLogging";
                        case "ReadClusterLoggingByID":
                            return "PKG_CLUSTER_LOGGING_PROCS.PRC_ReadClusterLoggingByID";
                        case "ReadClusterLoggingByClusterID":
                            return "PKG_CLUSTER_LOGGING_PROCS.PRC_ReadClusterLoggingByClustr";
                        default:
                            return string.Empty;
                    }
                // Any other data source throws InvalidDataSourceException carrying the method
                // name, before any procedure is called.
                default:
                    throw new InvalidDataSourceException(methodName);
            }
        }

        #endregion


        #region Private variables

        /// <summary>
        /// Trace source type passed to every WTrace call. As a static field, it is initialized
        /// before its first use even though it is declared last.
        /// </summary>
        private static Type _myType = typeof(ClusterLogging);

        #endregion

    }
}
