using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Every method in this class maps to a stored procedure, and each procedure name depends on
    /// the engine of the loaded provider.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class UserStorages : DataAccessLibraryBase
    {
        private const string TRACE_CATEGORY_UserStorages = "Server_Data_UserStorages";
        private static Type _myType = typeof(UserStorages);

        #region Public Data Access Methods
        /// <summary>
		/// Creates a new User Storage using the unique userJID, storageTypeID, and storageNamespace.
		/// </summary>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageTypeID">The Storage Type ID for the Storage.</param>
		/// <param name="storageNamespace">The Storage Namespace.</param>
        /// <param name="storageSize">The measured size of the XML data.</param>
        /// <param name="storageXML">The XML data stored with the Storage.</param>
		/// <returns>The number of affected records.</returns>
        public static int CreateUserStorage(string userJID,
            int storageTypeID,
            string storageNamespace,
            int storageSize,
            string storageXML)
        {
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages,_myType,
                    String.Format("Creating new Database User Storage for UserJID: {0}",
                    userJID));
			}
			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            // Each value is checked against its own limit, 200 for the JID and 500 for the
            // namespace.
            DataAccessHelper.ValidateParameterSize("storageNamespace", storageNamespace, 500);
            // The pair is then checked against a shared limit of 400, which is tighter than 200 +
            // 500 = 700; a 200-character JID therefore leaves at most 200 for the namespace.
            DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", userJID, storageNamespace, 400);
            // Create Parameters
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageTypeID = daHelper.GetInputParameter("@pStorageTypeID", DbType.Int32, storageTypeID);
			IDataParameter paramStorageNamespace = daHelper.GetInputParameter("@pStorageNamespace", DbType.String, storageNamespace);
            IDataParameter paramStorageSize = daHelper.GetInputParameter("@pStorageSize", DbType.Int32, storageSize);
            // The final true argument marks the XML as a large value, so a provider may wrap it
            // through GetLobParameter. On OLE DB it passes through unchanged.
            IDataParameter paramStorageXML = daHelper.GetInputParameter("@pStorageXML", DbType.String, storageXML, true);
            // The output parameter receives the new storage ID, but this method returns only the
            // affected-row count.
            IDataParameter paramOutputUserStorageId = daHelper.GetOutputParameter("@pUserStorageID", DbType.Int32);
			// Get Recordsets
            int retValueStoreType = daHelper.ExecuteNonQuery(GetStoredProcName("CreateUserStorage"), new IDataParameter[]
																			{
                    paramReturnValue, paramUserJID, paramStorageTypeID, paramStorageNamespace, paramStorageSize, paramStorageXML, paramOutputUserStorageId
																			});
			// Check for Errors
			if (retValueStoreType == 0)
			{
                throw new StoredProcedureArgumentException("CreateUserStorage");
			}
			return retValueStoreType;
        }

        /// <summary>
        /// Updates the User Storage with the given User Storage ID.
        /// </summary>
        /// <param name="userStorageID">The unique user storage ID.</param>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageTypeID">The Storage Type ID for the Storage.</param>
        /// <param name="storageNamespace">The Storage Namespace.</param>
        /// <param name="storageSize">The measured size of the XML data.</param>
        /// <param name="storageXML">The XML data stored with the Storage.</param>
        /// <returns>The number of affected records.</returns>
        public static int UpdateUserStorage(int userStorageID,
            string userJID,
            int storageTypeID,
            string storageNamespace,
            int storageSize,
            string storageXML)
        {
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
                    String.Format("Updating Database User Storage: {0}",
                    userStorageID));
			}
			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("storageNamespace", storageNamespace, 500);
            DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", userJID, storageNamespace, 400);
            // Create Parameters
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            // This method relies on the same parameter names as the stored procedure; renaming one
            // on either side breaks the call on engines that bind by name.
            IDataParameter paramUserStorageID = daHelper.GetInputParameter("@pUserStorageID", DbType.Int32, userStorageID);
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageTypeID = daHelper.GetInputParameter("@pStorageTypeID", DbType.Int32, storageTypeID);
			IDataParameter paramStorageNamespace = daHelper.GetInputParameter("@pStorageNamespace", DbType.String, storageNamespace);
            IDataParameter paramStorageSize = daHelper.GetInputParameter("@pStorageSize", DbType.Int32, storageSize);
            IDataParameter paramStorageXML = daHelper.GetInputParameter("@pStorageXML", DbType.String,storageXML, true);

            // Get Recordsets
			int retValueStoreType = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserStorage"),new IDataParameter[]
																			{
                    paramReturnValue, paramUserStorageID, paramUserJID, paramStorageTypeID, paramStorageNamespace, paramStorageSize, paramStorageXML
																			});
			// Check for Errors
			if (retValueStoreType == 0)
			{
				throw new StoredProcedureArgumentException("UpdateUserStorage");
			}
			return retValueStoreType;
        }

        /// <summary>
        /// Updates the User Storage with the given unique userJID, storageTypeID, and storageNamespace.
        /// </summary>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageTypeID">The Storage Type ID for the Storage.</param>
        /// <param name="storageNamespace">The Storage Namespace.</param>
        /// <param name="storageSize">The measured size of the XML data.</param>
        /// <param name="storageXML">The XML data stored with the Storage.</param>
        /// <returns>The number of affected records.</returns>
        public static int UpdateUserStorageByUserJIDNamespace(string userJID,
            int storageTypeID,
            string storageNamespace,
            int storageSize,
            string storageXML)
        {
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
                    String.Format("Updating Database User Storage for UserJID: {0}; StorageNamespace: {1}",
                    userJID,storageNamespace));
			}
			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("storageNamespace", storageNamespace, 500);
            DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", userJID, storageNamespace, 400);
            // Create Parameters
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageTypeID = daHelper.GetInputParameter("@pStorageTypeID", DbType.Int32, storageTypeID);
			IDataParameter paramStorageNamespace = daHelper.GetInputParameter("@pStorageNamespace", DbType.String, storageNamespace);
            IDataParameter paramStorageSize = daHelper.GetInputParameter("@pStorageSize", DbType.Int32, storageSize);
            IDataParameter paramStorageXML = daHelper.GetInputParameter("@pStorageXML", DbType.String,storageXML, true);

            // Get Recordsets
            int retValueStoreType = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserStorageByUserJIDNamespace"), new IDataParameter[]
																			{
                paramReturnValue, paramUserJID, paramStorageTypeID, paramStorageNamespace, paramStorageSize, paramStorageXML
																			});
			// Check for Errors
			if (retValueStoreType == 0)
			{
                throw new StoredProcedureArgumentException("UpdateUserStorageByUserJIDNamespace");
			}
			return retValueStoreType;
        }

        /// <summary>
        /// Deletes the User Storage with the given User Storage ID.
        /// </summary>
        /// <param name="userStorageID">The unique user storage ID.</param>
        /// <returns>The number of affected records.</returns>
        public static int DeleteUserStorage(int userStorageID)
        {
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
                    String.Format("Deleting Database User Storage: {0}",
                    userStorageID));
			}
            // Create Parameters
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserStorageID = daHelper.GetInputParameter("@pUserStorageID", DbType.Int32, userStorageID);
			// Get Recordsets
			int retValueStoreType = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteUserStorage"),new IDataParameter[]
																			{
                                                                                paramReturnValue, paramUserStorageID
																			});
			// Check for Errors
			if (retValueStoreType == 0)
			{
				throw new StoredProcedureArgumentException("DeleteUserStorage");
			}
			return retValueStoreType;
        }

        /// <summary>
        /// Returns a Dataset containing the requested Storage.
        /// </summary>
        /// <param name="userStorageID">The unique user storage ID.</param>
        /// <returns>A Dataset containing the requested data.</returns>
        public static DataSet ReadUserStorageByID(int userStorageID)
		{
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
            String.Format("Reading Database User Storage for ID: {0}",
                userStorageID));
			}

            // Create Parameters
            int retValueStoreType = 0;
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserStorageID = daHelper.GetInputParameter("@pUserStorageID", DbType.Int32, userStorageID);
			// The cursor output is passed for engines that return result sets through an output
			// parameter; the other engines can ignore it.
			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			// Get Recordsets
			DataSet retRecordSetValue = daHelper.ExecuteDataset(GetStoredProcName("ReadUserStorageByID"), ref retValueStoreType,new IDataParameter[]
																			{
                                                                                paramReturnValue, paramUserStorageID, paramDatasetCursor
																			});
            // These fixed names decide the XML element names if the DataSet is serialized, so
            // callers may depend on them.
            retRecordSetValue.DataSetName = "UserStorages";
            // This assumes the procedure always returns at least one result set; a call that
            // returns none throws here.
            retRecordSetValue.Tables[0].TableName = "UserStorage";
			return retRecordSetValue;
        }

        /// <summary>
        /// Returns a Dataset containing the requested Storage.
        /// </summary>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageNamespace">The Storage Namespace.</param>
        /// <returns>A Dataset containing the requested data.</returns>
        public static DataSet ReadUserStorageByUserJIDNamespace(string userJID, string storageNamespace)
		{
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
                    String.Format("Reading Database User Storage for UserJID: {0}; StoreageNamespace: {1}",
                    userJID, storageNamespace));
			}
			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("storageNamespace", storageNamespace, 500);
            // Create Parameters
            int retValueStoreType = 0;
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageNamespace = daHelper.GetInputParameter("@pStorageNamespace", DbType.String, storageNamespace);
			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			// Get Recordsets
            DataSet retRecordSetValue = daHelper.ExecuteDataset(GetStoredProcName("ReadUserStorageByUserJIDNamespace"), ref retValueStoreType, new IDataParameter[]
																			{
																				paramReturnValue, paramUserJID, paramStorageNamespace, paramDatasetCursor
																			});
            // These are the same names as in the other reads, so all three read methods produce
            // the same DataSet shape.
            retRecordSetValue.DataSetName = "UserStorages";
            retRecordSetValue.Tables[0].TableName = "UserStorage";
			return retRecordSetValue;
        }

        /// <summary>
        /// Returns a Dataset containing the requested Storage.
        /// </summary>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageTypeID">The Storage Type ID for the Storage.</param>
        /// <returns>A Dataset containing the requested data.</returns>
        public static DataSet ReadUserStoragesByUserJID(string userJID, int storageTypeID)
		{
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
            String.Format("Reading Database User Storages for UserJID: {0}",
                userJID));
			}

			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            // Create Parameters
            int retValueStoreType = 0;
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageTypeID = daHelper.GetInputParameter("@pStorageTypeID", DbType.Int32, storageTypeID);
			IDataParameter paramDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			// Get Recordsets
			DataSet retRecordSetValue = daHelper.ExecuteDataset(GetStoredProcName("ReadUserStoragesByUserJID"), ref retValueStoreType,new IDataParameter[]
																			{
                                                                                paramReturnValue, paramUserJID, paramStorageTypeID, paramDatasetCursor
																			});
            // A JID may own several storages of one type, so this table can hold many rows or
            // none.
            retRecordSetValue.DataSetName = "UserStorages";
            retRecordSetValue.Tables[0].TableName = "UserStorage";
			return retRecordSetValue;
        }

        /// <summary>
        /// Saves the User Storage with the given unique userJID, storageTypeID, storageNamespace.
        /// </summary>
        /// <param name="userJID">The User's unique Jabber ID (JID).</param>
        /// <param name="storageTypeID">The Storage Type ID for the Storage.</param>
        /// <param name="storageNamespace">The Storage Namespace.</param>
        /// <param name="storageSize">The measured size of the XML data.</param>
        /// <param name="storageXML">The XML data stored with the Storage.</param>
        /// <returns>The number of affected records.</returns>
        public static int SaveUserStorage(string userJID,
            int storageTypeID,
            string storageNamespace,
            int storageSize,
            string storageXML)
        {
			if(WTrace.TraceEnabled)
			{
                WTrace.TraceVerbose(TRACE_CATEGORY_UserStorages, _myType,
                    String.Format("Saving Database User Storage for UserJID: {0}; StorageNamespace: {1}",
                    userJID,storageNamespace));
			}
			//Data Validation
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("storageNamespace", storageNamespace, 500);
            DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", userJID, storageNamespace, 400);
            // Create Parameters
			IDataParameter paramReturnValue = daHelper.GetReturnValueParameter();
            IDataParameter paramUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter paramStorageTypeID = daHelper.GetInputParameter("@pStorageTypeID", DbType.Int32, storageTypeID);
			IDataParameter paramStorageNamespace = daHelper.GetInputParameter("@pStorageNamespace", DbType.String, storageNamespace);
            IDataParameter paramStorageSize = daHelper.GetInputParameter("@pStorageSize", DbType.Int32, storageSize);
            // SaveUserStorage takes the same arguments as UpdateUserStorageByUserJIDNamespace, but
            // it calls its own procedure.
            IDataParameter paramStorageXML = daHelper.GetInputParameter("@pStorageXML", DbType.String, storageXML, true);

            // Get Recordsets
            int retValueStoreType = daHelper.ExecuteNonQuery(GetStoredProcName("SaveUserStorage"), new IDataParameter[]
																			{
                    paramReturnValue, paramUserJID, paramStorageTypeID, paramStorageNamespace, paramStorageSize, paramStorageXML
																			});
			// Check for Errors
			if (retValueStoreType == 0)
			{
                throw new StoredProcedureArgumentException("SaveUserStorage");
			}
			return retValueStoreType;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a method name to the procedure name for the current engine. An unknown method name
        /// returns an empty string, and engines with no mapping (OleDB, ODBC, Other) throw
        /// InvalidDataSourceException.
        /// </summary>
        private static string GetStoredProcName(string methodName)
        {
            // Variables
            DataSourcesEnum datasourceType = daHelperType;
            // Only SQL Server gets a schema prefix. For example, CreateUserStorage becomes
            // "dbo.PRC_InsertUserStorage" there and "PRC_InsertUserStorage" on PostgreSQL and
            // MySQL.
            string EXEC = string.Empty;
            // Data Config
            switch (datasourceType)
            {
                case DataSourcesEnum.MSSQLServer:
                    EXEC = "dbo.";
                    break;
                default:
                    EXEC = string.Empty;
                    break;
            }
            // Stored Procedures
            switch(datasourceType)
            {
                // These three engines share the same procedure names; only the prefix set above
                // differs.
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    #region MSSQLServer, PostgreSQL, and MySQL
                    switch (methodName)
                    {
                        case "CreateUserStorage":
		                    return EXEC + "PRC_InsertUserStorage";
                        case "UpdateUserStorage":
		                    return EXEC + "PRC_UpdateUserStorage";
                        case "UpdateUserStorageByUserJIDNamespace":
		                    return EXEC + "PRC_UpdateUserStorageByUserJIDNamespace";
                        case "DeleteUserStorage":
		                    return EXEC + "PRC_DeleteUserStorage";
                        case "ReadUserStorageByID":
		                    return EXEC + "PRC_ReadUserStorageByID";
                        case "ReadUserStorageByUserJIDNamespace":
		                    return EXEC + "PRC_ReadUserStorageByUserJIDNamespace";
                        case "ReadUserStoragesByUserJID":
		                    return EXEC + "PRC_ReadUserStoragesByUserJID";
                        case "SaveUserStorage":
		                    return EXEC + "PRC_SaveUserStorage";
		                default:
			                return string.Empty;
                    }
                    #endregion
                // On Oracle the procedures sit inside a package and use shorter names, for example
                // PRC_UpdUserStorageByNamespace.
                case DataSourcesEnum.Oracle:
                    #region Oracle
                    switch (methodName)
                    {
                        case "CreateUserStorage":
                            return "PKG_USER_STORAGE_PROCS.PRC_InsUserStorage";
                        case "UpdateUserStorage":
                            return "PKG_USER_STORAGE_PROCS.PRC_UpdUserStorage";
                        case "UpdateUserStorageByUserJIDNamespace":
                            return "PKG_USER_STORAGE_PROCS.PRC_UpdUserStorageByNamespace";
                        case "DeleteUserStorage":
                            return "PKG_USER_STORAGE_PROCS.PRC_DelUserStorage";
                        case "ReadUserStorageByID":
                            return "PKG_USER_STORAGE_PROCS.PRC_ReadUserStorageByID";
                        case "ReadUserStorageByUserJIDNamespace":
                            return "PKG_USER_STORAGE_PROCS.PRC_ReadUserStorageByNamespace";
                        case "ReadUserStoragesByUserJID":
                            return "PKG_USER_STORAGE_PROCS.PRC_ReadUserStoragesByUser";
                        case "SaveUserStorage":
                            return "PKG_USER_STORAGE_PROCS.PRC_SaveUserStorage";
                        default:
                            return string.Empty;
                    }
                    #endregion
            }
            // Reached only by engines that neither case above handles, because every inner switch
            // returns.
            throw new Raldatro.DrareTro.Server.ServerCore.DataAccess.InvalidDataSourceException(methodName);
        }
        #endregion
    }
}
