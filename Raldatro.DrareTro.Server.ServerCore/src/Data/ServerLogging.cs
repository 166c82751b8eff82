/*
 * Wraps the stored procedures for the audit log of database server property changes in five static
 * calls: create, update, delete, read one record by audit ID, and read all records for a server.
 * Each call builds ADO.NET parameters through the daHelper inherited from DataAccessLibraryBase.
 * It then runs a procedure whose name GetStoredProcName picks from the static data source type.
 * Write calls treat a zero result from the procedure as failure and throw. Read calls rename the
 * returned DataSet and its first table so callers always see the same names.
 */
using System;
using System.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Provides data access procedures for ServerAudit
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class ServerLogging : DataAccessLibraryBase
    {
        #region Constants
        /// <summary>
        /// Passed together with the trace category to every WTrace.TraceVerbose call in this class.
        /// </summary>
        private static Type _myType = typeof(ServerLogging);
        private const string TRACE_CATEGORY_ServerLogging = "Server_Data_ServerLogging";
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new Server Audit Logging Record
        /// </summary>
        /// <param name="serverID">Rec ID of the parent database server record</param>
        /// <param name="serverPropertyName">Name of the property being logged</param>
        /// <param name="serverPropertyNewValue">new value</param>
        /// <param name="serverPropertyOriginalValue">original value</param>
        /// <param name="dateChanged">Date of Change</param>
        /// <param name="authorizedUserJID">authorizedUser JID if known</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int CreateServerLogging(int serverID, string serverPropertyName, string serverPropertyNewValue, string serverPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
        {
            // Checking TraceEnabled first means the string.Format message is only built when
            // tracing is on.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLogging, _myType, string.Format("Creating Database Server Logging Record for Server: {0}", serverID));

            // Each string is checked against its own limit (100 for the property name, 500 for
            // each value, 200 for the JID) before any parameter is built or the procedure runs.
            DataAccessHelper.ValidateParameterSize("serverPropertyName", serverPropertyName, 100);
            DataAccessHelper.ValidateParameterSize("serverPropertyNewValue", serverPropertyNewValue, 500);
            DataAccessHelper.ValidateParameterSize("serverPropertyOriginalValue", serverPropertyOriginalValue, 500);
            DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

            // The return-value parameter is created first and placed at the head of the parameter
            // array handed to ExecuteNonQuery.
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter spServerPropertyName = daHelper.GetInputParameter("@pServerPropertyName", DbType.String, serverPropertyName);
            IDataParameter spServerPropertyNewValue = daHelper.GetInputParameter("@pServerPropertyNewValue", DbType.String, serverPropertyNewValue);
            IDataParameter spServerPropertyOriginalValue = daHelper.GetInputParameter("@pServerPropertyOriginalValue", DbType.String, serverPropertyOriginalValue);
            IDataParameter spDateChanged = daHelper.GetInputParameter("@pDateChanged", DbType.DateTime, dateChanged);
            IDataParameter spAuthorizedUserJID = daHelper.GetInputParameter("@pAuthorizedUserJID", DbType.String, authorizedUserJID);
            // On create, @pServerAuditID is declared as an output parameter. Update and delete
            // pass the same name as an input that selects the row.
            IDataParameter spServerAuditID = daHelper.GetOutputParameter("@pServerAuditID", DbType.Int32);

            // The procedure name is resolved on every call from the current data source type. For
            // example, on SQL Server this becomes "dbo.PRC_InsertServerLogging".
            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateServerLogging"), new IDataParameter[] { spReturnVal, 
				spServerID, spServerPropertyName, spServerPropertyNewValue, spServerPropertyOriginalValue, spDateChanged, spAuthorizedUserJID, spServerAuditID });

            // A result of 0 is treated as failure and raises StoredProcedureArgumentException
            // named after this method, so any value this method returns is non-zero.
            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("CreateServerLogging");

            return nRetVal;
        }

        /// <summary>
        /// Updates a Server Audit Logging Record
        /// </summary>
        /// <param name="serverAuditID">PK from ServerAudit table</param>
        /// <param name="serverID">Rec ID of the parent database server record</param>
        /// <param name="serverPropertyName">Name of the property being logged</param>
        /// <param name="serverPropertyNewValue">new value</param>
        /// <param name="serverPropertyOriginalValue">original value</param>
        /// <param name="dateChanged">Date of Change</param>
        /// <param name="authorizedUserJID">authorizedUser JID if known</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServerLogging(int serverAuditID, int serverID, string serverPropertyName, string serverPropertyNewValue, string serverPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
        {
            // Follows the same sequence as create: trace, check lengths, build parameters,
            // execute, reject a zero result.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLogging, _myType, string.Format("Updating Database Server Logging Record: {0}", serverAuditID));

            // Uses the same limits as create, so a value accepted there is also accepted here.
            DataAccessHelper.ValidateParameterSize("serverPropertyName", serverPropertyName, 100);
            DataAccessHelper.ValidateParameterSize("serverPropertyNewValue", serverPropertyNewValue, 500);
            DataAccessHelper.ValidateParameterSize("serverPropertyOriginalValue", serverPropertyOriginalValue, 500);
            DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            // Here the audit ID is an input that identifies the record to change, and no output
            // parameter is sent.
            IDataParameter spServerAuditID = daHelper.GetInputParameter("@pServerAuditID", DbType.Int32, serverAuditID);
            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter spServerPropertyName = daHelper.GetInputParameter("@pServerPropertyName", DbType.String, serverPropertyName);
            IDataParameter spServerPropertyNewValue = daHelper.GetInputParameter("@pServerPropertyNewValue", DbType.String, serverPropertyNewValue);
            IDataParameter spServerPropertyOriginalValue = daHelper.GetInputParameter("@pServerPropertyOriginalValue", DbType.String, serverPropertyOriginalValue);
            IDataParameter spDateChanged = daHelper.GetInputParameter("@pDateChanged", DbType.DateTime, dateChanged);
            IDataParameter spAuthorizedUserJID = daHelper.GetInputParameter("@pAuthorizedUserJID", DbType.String, authorizedUserJID);

            // The array order mirrors create, with the audit ID moved from last (output) to just
            // after the return value (input).
            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateServerLogging"), new IDataParameter[] { spReturnVal, 
				spServerAuditID, spServerID, spServerPropertyName, spServerPropertyNewValue, spServerPropertyOriginalValue, spDateChanged, spAuthorizedUserJID });

            // A zero result is rejected exactly as in create, with the exception naming
            // UpdateServerLogging.
            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("UpdateServerLogging");

            return nRetVal;
        }


        /// <summary>
        /// Deletes a Server Audit Logging Record
        /// </summary>
        /// <param name="serverAuditID">PK from ServerAudit table</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int DeleteServerLogging(int serverAuditID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLogging, _myType, string.Format("Deleting Database Server Logging Record: {0}", serverAuditID));

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            // Only the audit ID is sent, so no string length checks are needed before the delete.
            IDataParameter spServerAuditID = daHelper.GetInputParameter("@pServerAuditID", DbType.Int32, serverAuditID);

            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteServerLogging"), new IDataParameter[] { spReturnVal, spServerAuditID });

            // A zero result from the delete procedure raises the same exception type, naming
            // DeleteServerLogging.
            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("DeleteServerLogging");

            return nRetVal;
        }

        /// <summary>
        /// Reads a Server logging record by the rec id
        /// </summary>
        /// <param name="serverAuditID">PK from ServerAudit table</param>
        /// <returns>Dataset containing one ServerLogging record</returns>
        public static DataSet ReadServerLoggingByID(int serverAuditID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLogging, _myType, string.Format("Reading Database Server Logging Record: {0}", serverAuditID));

            // ExecuteDataset takes this counter by ref; the method returns only the DataSet.
            int totalRecordsAffected = 0;
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spServerAuditID = daHelper.GetInputParameter("@pServerAuditID", DbType.Int32, serverAuditID);
            // Result rows are returned through this cursor output parameter, which daHelper builds
            // for the active data source.
            IDataParameter spDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsServers = daHelper.ExecuteDataset(GetStoredProcName("ReadServerLoggingByID"), ref totalRecordsAffected,
                new IDataParameter[] { spReturnVal, spServerAuditID, spDatasetCursor });

            // The set and table are renamed to "ServerLoggingRecords" and "ServerLogging" whatever
            // names the provider produced. Tables[0] requires the procedure to return at least one
            // table.
            dsServers.DataSetName = "ServerLoggingRecords";
            dsServers.Tables[0].TableName = "ServerLogging";
            return dsServers;
        }

        /// <summary>
        /// Reads Server logging by ServerID
        /// </summary>
        /// <param name="serverID">Rec ID of the Server the Logging records are for</param>
        /// <returns>A dataset containing 0+ records</returns>
        public static DataSet ReadServerLoggingByServerID(int serverID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_ServerLogging, _myType, string.Format("Reading Database Server Logging Records for Server: {0}", serverID));

            // Same read pattern as ReadServerLoggingByID, but keyed on the parent server ID, so
            // the table may hold zero or more rows.
            int totalRecordsAffected = 0;
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter spDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsServers = daHelper.ExecuteDataset(GetStoredProcName("ReadServerLoggingByServerID"), ref totalRecordsAffected,
                new IDataParameter[] { spReturnVal, spServerID, spDatasetCursor });

            // These names are identical to those from ReadServerLoggingByID, so consumers can
            // handle both results the same way.
            dsServers.DataSetName = "ServerLoggingRecords";
            dsServers.Tables[0].TableName = "ServerLogging";
            return dsServers;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the stored procedure name
        /// </summary>
        /// <param name="methodName">the name of the method in this class</param>
        /// <returns>the normalized SQL Stored Procedure Name</returns>
        private static string GetStoredProcName(string methodName)
        {
            // Both switches below read the same static daHelperType, so the prefix and the name
            // table always agree on the data source.
            DataAccessLibraryBase.DataSourcesEnum daType = DataAccessLibraryBase.daHelperType;
            string schemaPrefix = String.Empty;

            // Only SQL Server gets the "dbo." schema prefix. For example, CreateServerLogging
            // resolves to "dbo.PRC_InsertServerLogging" on SQL Server but to
            // "PRC_InsertServerLogging" on PostgreSQL or MySQL.
            switch (DataAccessLibraryBase.daHelperType)
            {
                case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
                    schemaPrefix = "dbo.";
                    break;
                default:
                    schemaPrefix = String.Empty;
                    break;
            }

            switch (daType)
            {
                // SQL Server, PostgreSQL and MySQL share one name table; they differ only by the
                // prefix chosen above.
                case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
                case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL:
                case DataAccessLibraryBase.DataSourcesEnum.MySQL:
                    // The keys are the public method names passed in as literals, so renaming a
                    // method requires updating these cases too.
                    switch (methodName)
                    {
                        case "CreateServerLogging":
                            return schemaPrefix + "PRC_InsertServerLogging";
                        case "UpdateServerLogging":
                            return schemaPrefix + "PRC_UpdateServerLogging";
                        case "DeleteServerLogging":
                            return schemaPrefix + "PRC_DeleteServerLogging";
                        case "ReadServerLoggingByID":
                            return schemaPrefix + "PRC_ReadServerLoggingByID";
                        case "ReadServerLoggingByServerID":
                            return schemaPrefix + "PRC_ReadServerLoggingByServerID";
                        // An unmatched method name returns an empty string instead of throwing.
                        default:
                            return String.Empty;
                    }
                // Oracle names are qualified by package and ignore schemaPrefix. Several are
                // shortened: create, update and delete map to PRC_InsServerLogging,
                // PRC_UpdServerLogging and PRC_DelServerLogging, and the by-server read ends in
                // "ByServer".
                case DataAccessLibraryBase.DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateServerLogging":
                            return "PKG_SERVER_LOGGING_PROCS.PRC_InsServerLogging";
                        case "UpdateServerLogging":
                            return "PKG_SERVER_LOGGING_PROCS.PRC_UpdServerLogging";
                        case "DeleteServerLogging":
                            return "PKG_SERVER_LOGGING_PROCS.PRC_DelServerLogging";
                        case "ReadServerLoggingByID":
                            return "PKG_SERVER_LOGGING_PROCS.PRC_ReadServerLoggingByID";
                        case "ReadServerLoggingByServerID":
                            return "PKG_SERVER_LOGGING_PROCS.PRC_ReadServerLoggingByServer";
                        // As in the other branch, an unknown method name yields an empty string.
                        default:
                            return String.Empty;
                    }
                default:
                    // Any data source type not listed above throws InvalidDataSourceException
                    // carrying the method name, before any procedure is called.
                    throw new InvalidDataSourceException(methodName);
            }
        }
        #endregion
    }
}
