using System;
using System.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Provides data access procedures for Servers
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class Servers : DataAccessLibraryBase
    {
        #region Constants
        /// <summary>
        /// Every trace call in this class passes this type along with the trace category.
        /// </summary>
        private static Type _myType = typeof(Servers);
        private const string TRACE_CATEGORY_Servers = "Server_Data_Servers";

        /// <summary>
        /// 101
        /// </summary>
        public const int ServerOnlineRecID = 101;
        /// <summary>
        /// 102
        /// </summary>
        public const int ServerDrainingRecID = 102;
        /// <summary>
        /// 103
        /// </summary>
        public const int ServerOfflineRecID = 103;
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new server in the Cluster
        /// </summary>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory/AD Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="clusterID">ID from Raldatro.DrareTro.Server.Clusters - pass -1 for none</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int CreateServer(string serverName, string machineName, string domainName, int serverStatusID, int clusterID, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Creating new Database Server: {0}, Desc: {1}", serverName, serverDescription));

            // These limits are checked before any parameter is built, so an oversized value fails
            // here and the database is never called. The description allows 1000 characters and
            // the three names allow 100 each.
            DataAccessHelper.ValidateParameterSize("serverName", serverName, 100);
            DataAccessHelper.ValidateParameterSize("machineName", machineName, 100);
            DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
            DataAccessHelper.ValidateParameterSize("serverDescription", serverDescription, 1000);

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            IDataParameter spServerName = daHelper.GetInputParameter("@pServerName", DbType.String, serverName);
            IDataParameter spMachineName = daHelper.GetInputParameter("@pMachineName", DbType.String, machineName);
            IDataParameter spDomainName = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
            IDataParameter spServerStatusID = daHelper.GetInputParameter("@pServerStatusID", DbType.Int32, serverStatusID);
            // A clusterID of -1 is sent as DBNull, so the procedure stores no cluster. Any other
            // value, including 0, is passed through as a real cluster ID.
            IDataParameter spClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, (clusterID == -1) ? DBNull.Value : (Object)clusterID);
            IDataParameter spServerDescription = daHelper.GetInputParameter("@pServerDescription", DbType.String, serverDescription);
            IDataParameter spServerConfigurationSize = daHelper.GetInputParameter("@pServerConfigurationSize", DbType.Int32, serverConfigurationSize);
            // This is the only parameter built with the extra true argument to GetInputParameter.
            // The size checks above are not applied to this value.
            IDataParameter spServerConfigurationXML = daHelper.GetInputParameter("@pServerConfigurationXML", DbType.String, serverConfigurationXML, true);
            // The new server's ID comes back through this output parameter, but the method only
            // returns nRetVal and never reads it.
            IDataParameter spServerID = daHelper.GetOutputParameter("@pServerID", DbType.Int32);

            // The array order is kept the same as the procedure's parameter list, with the return
            // value first. Keep it that way when adding or removing a parameter.
            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("CreateServer"), new IDataParameter[] { spReturnVal, spServerName, spMachineName, spDomainName,
				spServerStatusID, spClusterID, spServerDescription, spServerConfigurationSize, spServerConfigurationXML, spServerID
			});

            // A zero result is treated as a failure and thrown. Any non-zero result, including a
            // negative one, is returned to the caller unchanged.
            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("CreateServer");

            return nRetVal;
        }

        /// <summary>
        /// Creates a new server in the Cluster
        /// </summary>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory/AD Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int CreateServer(string serverName, string machineName, string domainName, int serverStatusID, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            // Passing -1 makes the full overload send DBNull for the cluster.
            return CreateServer(serverName, machineName, domainName, serverStatusID, -1, serverDescription, serverConfigurationSize, serverConfigurationXML);
        }

        /// <summary>
        /// Updates a server in the Cluster
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory/AD Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="clusterID">ID from Raldatro.DrareTro.Server.Clusters - pass -1 for none</param>
        /// <param name="serverCameOnlineDate">DateTime the server came on-line in the cluster - pass Constants.NullDateValue for none</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServer(int serverID, string serverName, string machineName, string domainName, int serverStatusID, int clusterID, DateTime serverCameOnlineDate, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Updating Database Server: {0}", serverID));

            DataAccessHelper.ValidateParameterSize("serverName", serverName, 100);
            DataAccessHelper.ValidateParameterSize("machineName", machineName, 100);
            DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);
            DataAccessHelper.ValidateParameterSize("serverDescription", serverDescription, 1000);

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            IDataParameter spServerName = daHelper.GetInputParameter("@pServerName", DbType.String, serverName);
            IDataParameter spMachineName = daHelper.GetInputParameter("@pMachineName", DbType.String, machineName);
            IDataParameter spDomainName = daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
            IDataParameter spServerStatusID = daHelper.GetInputParameter("@pServerStatusID", DbType.Int32, serverStatusID);
            IDataParameter spClusterID = daHelper.GetInputParameter("@pClusterID", DbType.Int32, (clusterID == -1) ? DBNull.Value : (Object)clusterID);
            // When the date equals Constants.NullDateValue it is sent as DBNull. Every other date
            // is stored as given.
            IDataParameter spServerCameOnlineDate = daHelper.GetInputParameter("@pServerCameOnlineDate", DbType.DateTime, serverCameOnlineDate.Equals(Constants.NullDateValue) ? DBNull.Value : (Object)serverCameOnlineDate);
            IDataParameter spServerDescription = daHelper.GetInputParameter("@pServerDescription", DbType.String, serverDescription);
            IDataParameter spServerConfigurationSize = daHelper.GetInputParameter("@pServerConfigurationSize", DbType.Int32, serverConfigurationSize);
            IDataParameter spServerConfigurationXML = daHelper.GetInputParameter("@pServerConfigurationXML", DbType.String, serverConfigurationXML, true);

            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateServer"), new IDataParameter[] { spReturnVal, spServerID, spServerName, spMachineName, spDomainName,
				spServerStatusID, spClusterID, spServerCameOnlineDate, spServerDescription, spServerConfigurationSize, spServerConfigurationXML
			});

            // Zero throws an exception; any other result is returned to the caller.
            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("UpdateServer");

            return nRetVal;
        }

        /// <summary>
        /// Updates a server in the Cluster
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="serverCameOnlineDate">DateTime the server came on-line in the cluster - pass Constants.NullDateValue for none</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServer(int serverID, string serverName, string machineName, string domainName, int serverStatusID, DateTime serverCameOnlineDate, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            // This overload clears the cluster by passing -1, but it still passes the caller's
            // came-online date through.
            return UpdateServer(serverID, serverName, machineName, domainName, serverStatusID, -1, serverCameOnlineDate, serverDescription, serverConfigurationSize, serverConfigurationXML);
        }

        /// <summary>
        /// Updates a server in the Cluster
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory/AD Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="clusterID">ID from Raldatro.DrareTro.Server.Clusters - pass -1 for none</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServer(int serverID, string serverName, string machineName, string domainName, int serverStatusID, int clusterID, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            // This overload sends no came-online date, so the column is written as DBNull rather
            // than left untouched.
            return UpdateServer(serverID, serverName, machineName, domainName, serverStatusID, clusterID, Constants.NullDateValue, serverDescription, serverConfigurationSize, serverConfigurationXML);
        }

        /// <summary>
        /// Updates a server in the Cluster
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <param name="machineName">NETBIOS machine name</param>
        /// <param name="domainName">eDirectory/AD Domain Name</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <param name="serverDescription">description for this instance of the server</param>
        /// <param name="serverConfigurationSize">Size Of The XML Config Document</param>
        /// <param name="serverConfigurationXML">DrareTro.Config XML File</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServer(int serverID, string serverName, string machineName, string domainName, int serverStatusID, string serverDescription, int serverConfigurationSize, string serverConfigurationXML)
        {
            // Both the cluster and the came-online date are sent as DBNull, so an update through
            // this overload clears both fields.
            return UpdateServer(serverID, serverName, machineName, domainName, serverStatusID, -1, Constants.NullDateValue, serverDescription, serverConfigurationSize, serverConfigurationXML);
        }

        /// <summary>
        /// Changes the status of the Server
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverStatusID">Status: 101 = Online, 102 = Draining, 103 = Offline</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int ChangeServerStatus(int serverID, int serverStatusID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Changing Server Status on Server {0} to {1}", serverID, serverStatusID));

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            // The status value is passed through without a range check here. The 101, 102 and 103
            // constants above are the documented values.
            IDataParameter spServerStatusID = daHelper.GetInputParameter("@pServerStatusID", DbType.Int32, serverStatusID);

            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("ChangeServerStatus"), new IDataParameter[] { spReturnVal, spServerID, spServerStatusID });

            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("ChangeServerStatus");

            return nRetVal;
        }

        /// <summary>
        /// Updates the Server CameOnline Date
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <param name="serverCameOnlineDate">DateTime that server came online</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int UpdateServerCameOnlineDate(int serverID, DateTime serverCameOnlineDate)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Updating Database Server: {0}", serverID));

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();

            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            // Unlike UpdateServer, this method never maps Constants.NullDateValue to DBNull; the
            // date is always sent as given.
            IDataParameter spServerCameOnlineDate = daHelper.GetInputParameter("@pServerCameOnlineDate", DbType.DateTime, serverCameOnlineDate);

            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateServerCameOnlineDate"), new IDataParameter[] { spReturnVal, spServerID, spServerCameOnlineDate });

            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("UpdateServerCameOnlineDate");

            return nRetVal;
        }

        /// <summary>
        /// Deletes a server from the Cluster
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <returns>the non-zero result of the stored procedure</returns>
        public static int DeleteServer(int serverID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Deleting Database Server: {0}", serverID));

            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);

            int nRetVal = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteServer"), new IDataParameter[] { spReturnVal, spServerID });

            if (nRetVal == 0)
                throw new StoredProcedureArgumentException("DeleteServer");

            return nRetVal;
        }

        /// <summary>
        /// Reads a server in the Cluster by the identity field
        /// </summary>
        /// <param name="serverID">PK from Servers</param>
        /// <returns>Dataset containing one Server</returns>
        public static DataSet ReadServerByID(int serverID)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Reading Database Server: {0}", serverID));

            int totalRecordsAffected = 0;
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spServerID = daHelper.GetInputParameter("@pServerID", DbType.Int32, serverID);
            // The dataset is returned through this cursor parameter, which some providers need in
            // order to return rows.
            IDataParameter spDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsServers = daHelper.ExecuteDataset(GetStoredProcName("ReadServerByID"), ref totalRecordsAffected,
                new IDataParameter[] { spReturnVal, spServerID, spDatasetCursor });

            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Read Database Server: {0}", serverID));

            // Tables[0] is indexed without a check. If the procedure returns no result set, this
            // line throws.
            dsServers.DataSetName = "Servers";
            // Callers look up the table by the name "Server", so renaming it here would break
            // them.
            dsServers.Tables[0].TableName = "Server";
            return dsServers;
        }

        /// <summary>
        /// Reads a server in the Cluster by the server name
        /// </summary>
        /// <param name="serverName">Internet FQDN that points to this server</param>
        /// <returns>Dataset containing 1 Server</returns>
        public static DataSet ReadServerByName(string serverName)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Reading Database Server: {0}", serverName));

            DataAccessHelper.ValidateParameterSize("serverName", serverName, 100);

            int totalRecordsAffected = 0;
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spServerName = daHelper.GetInputParameter("@pServerName", DbType.String, serverName);
            IDataParameter spDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsServers = daHelper.ExecuteDataset(GetStoredProcName("ReadServerByName"), ref totalRecordsAffected,
                new IDataParameter[] { spReturnVal, spServerName, spDatasetCursor });

            dsServers.DataSetName = "Servers";
            dsServers.Tables[0].TableName = "Server";
            return dsServers;
        }

        /// <summary>
        /// Reads all servers in the cluster
        /// </summary>
        /// <returns>A dataset containing the servers</returns>
        public static DataSet ReadAllServers()
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_Servers, _myType, string.Format("Reading All Database Servers"));

            int totalRecordsAffected = 0;
            IDataParameter spReturnVal = daHelper.GetReturnValueParameter();
            IDataParameter spDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            DataSet dsServers = daHelper.ExecuteDataset(GetStoredProcName("ReadAllServers"), ref totalRecordsAffected,
                new IDataParameter[] { spReturnVal, spDatasetCursor });

            dsServers.DataSetName = "Servers";
            dsServers.Tables[0].TableName = "Server";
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
            // The source type is read once here, but the first switch below reads daHelperType
            // again. Both switches see the same value only while it does not change between the
            // two reads.
            DataAccessLibraryBase.DataSourcesEnum daType = DataAccessLibraryBase.daHelperType;
            string schemaPrefix = String.Empty;

            switch (DataAccessLibraryBase.daHelperType)
            {
                case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
                    // Only SQL Server names are schema-qualified. For example, CreateServer maps
                    // to "dbo.PRC_InsertServer" there, and to "PRC_InsertServer" on PostgreSQL and
                    // MySQL.
                    schemaPrefix = "dbo.";
                    break;
                default:
                    schemaPrefix = String.Empty;
                    break;
            }

            switch (daType)
            {
                case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
                case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL:
                case DataAccessLibraryBase.DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        case "CreateServer":
                            return schemaPrefix + "PRC_InsertServer";
                        case "UpdateServer":
                            return schemaPrefix + "PRC_UpdateServer";
                        case "ChangeServerStatus":
                            return schemaPrefix + "PRC_ChangeServerStatus";
                        case "UpdateServerCameOnlineDate":
                            return schemaPrefix + "PRC_UpdateServerCameOnlineDate";
                        case "DeleteServer":
                            return schemaPrefix + "PRC_DeleteServer";
                        case "ReadServerByID":
                            return schemaPrefix + "PRC_ReadServerByID";
                        case "ReadServerByName":
                            return schemaPrefix + "PRC_ReadServerByName";
                        case "ReadAllServers":
                            return schemaPrefix + "PRC_ReadServers";
                        // An unknown method name returns an empty string instead of throwing, so
                        // the failure only shows up when the call runs.
                        default:
                            return String.Empty;
                    }
                // Oracle procedures are called through a package and use shortened names, such as
                // Ins, Upd and Del.
                case DataAccessLibraryBase.DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateServer":
                            return "PKG_SERVER_PROCS.PRC_InsServer";
                        case "UpdateServer":
                            return "PKG_SERVER_PROCS.PRC_UpdServer";
                        case "ChangeServerStatus":
                            return "PKG_SERVER_PROCS.PRC_ChangeServerStatus";
                        case "UpdateServerCameOnlineDate":
                            return "PKG_SERVER_PROCS.PRC_UpdServerCameOnlineDate";
                        case "DeleteServer":
                            return "PKG_SERVER_PROCS.PRC_DelServer";
                        case "ReadServerByID":
                            return "PKG_SERVER_PROCS.PRC_ReadServerByID";
                        case "ReadServerByName":
                            return "PKG_SERVER_PROCS.PRC_ReadServerByName";
                        case "ReadAllServers":
                            return "PKG_SERVER_PROCS.PRC_ReadServers";
                        default:
                            return String.Empty;
                    }
                default:
                    // Any data source without a case above throws, even if the method name is
                    // known.
                    throw new InvalidDataSourceException(methodName);
            }
        }
        #endregion
    }
}
