/*
 * Static data-access operations for user role rows: create, update, delete and several reads, each
 * run as a stored procedure through the inherited daHelper. Every method follows one pattern:
 * write a verbose trace when tracing is on, check string parameter sizes, build typed parameters,
 * look up the procedure name for the current data source through GetStoredProcName, then execute.
 * Write operations turn a result of 0 into a StoredProcedureArgumentException. Reads rename the
 * returned DataSet and its first table, so callers see the names XMPPUserRoles and XMPPUserRole.
 * Overloads are told apart in GetStoredProcName by the suffixes 1 and 2 on the lookup key.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	[Traceable(TraceLevel.Normal)]
	public class XMPPUserRoles : DataAccessLibraryBase
    {
        #region Private Methods
		
		#region Constants
		
		/// <summary>
		/// Trace category shared by every trace call in the class.
		/// </summary>
		private const string TRACE_CATEGORY_XMPPUserRoleTypes			= "Server_Data_XMPPUsers_RoleTypes";
		
		#endregion Constants
		
		#region Variables
		
		/// <summary>
		/// Type passed to each trace call to identify the source class.
		/// </summary>
		private static Type _myType	= typeof(XMPPUserRoles);
		
		#endregion Variables

		#endregion Private Methods
        #region Public Methods

		#region Create Methods

		// Creates a new XMPPUserRole
		public static int CreateXMPPUserRole(string userJID, int roleTypeID, DateTime createdDate)
		{
			// Skips the TraceVerbose call entirely when tracing is off; every method uses the same
			// guard.
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Creating new Database XMPP User Role for User: {0} and Role Type: {1}", userJID, roleTypeID);
			}
			
			// The size check runs before any parameter is built or any procedure is called. 200 is
			// the limit passed for userJID here and in the other methods that take a JID.
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pUserJID			= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pRoleTypeID		= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			IDataParameter pCreatedDate		= daHelper.GetInputParameter("@pCreatedDate", DbType.DateTime, createdDate);
			// Registered as an output parameter for the procedure, but the method returns rc
			// rather than reading this parameter's value.
			IDataParameter pXMPPUserRoleID	= daHelper.GetOutputParameter("@pXMPPUserRoleID", DbType.Int32);
			
			// The key "CreateXMPPUserRole" resolves to dbo.PRC_InsertXMPPUserRole on MSSQLServer,
			// or to PKG_XMPP_USER_ROLE_PROCS.PRC_InsXMPPUserRole on Oracle.
			int rc	= daHelper.ExecuteNonQuery(GetStoredProcName("CreateXMPPUserRole"), pReturnValue, pUserJID, pRoleTypeID, pCreatedDate, pXMPPUserRoleID);
			
			// A result of 0 is treated as failure and raised. Any other value, including a
			// negative one, is returned to the caller.
			if (rc == 0)
			{
				throw new StoredProcedureArgumentException("CreateXMPPUserRole");
			}
			
			return rc;
		}

		#endregion Create Methods

		#region Update Methods

		// Updates an existing XMPPUserRole (by XMPPUserRoleID)
		public static int UpdateXMPPUserRole(int xmppUserRoleID, string userJID, int roleTypeID, DateTime lastModifiedDate)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Updating Database XMPP User Role for XMPPUserRole: {0}", xmppUserRoleID);
			}
			
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pXMPPUserRoleID	= daHelper.GetInputParameter("@pXMPPUserRoleID", DbType.Int32, xmppUserRoleID);
			IDataParameter pUserJID			= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pRoleTypeID		= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			IDataParameter pLastModifiedDate= daHelper.GetInputParameter("@pLastModifiedDate", DbType.DateTime, lastModifiedDate);
			
			// The key ends in 1 to select the procedure that updates by row ID, kept separate from
			// the overload below that updates by JID and role type.
			int rc	= daHelper.ExecuteNonQuery(GetStoredProcName("UpdateXMPPUserRole1"), pReturnValue, pXMPPUserRoleID, pUserJID, pRoleTypeID, pLastModifiedDate);
			
			if (rc == 0)
			{
				// Both update overloads raise with the same name, so the exception alone does not
				// tell which overload failed.
				throw new StoredProcedureArgumentException("UpdateXMPPUserRole");
			}
			
			return rc;
		}

		// Updates an existing XMPPUserRole (by UserJID and RoleType)
		public static int UpdateXMPPUserRole(string userJID, int roleTypeID, DateTime lastModifiedDate)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Updating Database XMPP User Role for User: {0} and Role Type: {1}", userJID, roleTypeID);
			}
			
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pUserJID			= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pRoleTypeID		= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			IDataParameter pLastModifiedDate= daHelper.GetInputParameter("@pLastModifiedDate", DbType.DateTime, lastModifiedDate);
			
			// The key suffix 2 selects the procedure keyed by JID and role type, for example
			// dbo.PRC_UpdateXMPPUserRoleByUserJIDRoleType on MSSQLServer.
			int rc	= daHelper.ExecuteNonQuery(GetStoredProcName("UpdateXMPPUserRole2"), pReturnValue, pUserJID, pRoleTypeID, pLastModifiedDate);
			
			if (rc == 0)
			{
				throw new StoredProcedureArgumentException("UpdateXMPPUserRole");
			}
			
			return rc;
		}

		#endregion Update Methods

		#region Delete Methods

		// Deletes an existing XMPPUserRole (by XMPPUserRoleID)
		public static int DeleteXMPPUserRole(int xmppUserRoleID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Deleting Database XMPP User Role for XMPPUserRole: {0}", xmppUserRoleID);
			}
			
			// This overload takes no string, so there is no size check before the parameters are
			// built.
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pXMPPUserRoleID	= daHelper.GetInputParameter("@pXMPPUserRoleID", DbType.Int32, xmppUserRoleID);
			
			int rc	= daHelper.ExecuteNonQuery(GetStoredProcName("DeleteXMPPUserRole1"), pReturnValue, pXMPPUserRoleID);
			
			if (rc == 0)
			{
				throw new StoredProcedureArgumentException("DeleteXMPPUserRole");
			}
			
			return rc;
		}

		// Deletes an existing XMPPUserRole (by UserJID and RoleType)
		public static int DeleteXMPPUserRole(string userJID, int roleTypeID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Deleting Database XMPP User Role for User: {0} and Role Type: {1}", userJID, roleTypeID);
			}
			
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			IDataParameter pReturnValue	= daHelper.GetReturnValueParameter();
			IDataParameter pUserJID		= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pRoleTypeID	= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			
			// Deletes by the pair of JID and role type. On Oracle this resolves to
			// PKG_XMPP_USER_ROLE_PROCS.PRC_DelXMPPUserRoleByRoleJID.
			int rc	= daHelper.ExecuteNonQuery(GetStoredProcName("DeleteXMPPUserRole2"), pReturnValue, pUserJID, pRoleTypeID);
			
			if (rc == 0)
			{
				throw new StoredProcedureArgumentException("DeleteXMPPUserRole");
			}
			
			return rc;
		}

		#endregion Delete Methods

		#region Read Methods

		// Reads the specified XMPPUserRole by ID
		public static DataSet ReadXMPPUserRoleByID(int xmppUserRoleID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading Database XMPP User Role for XMPPUserRole: {0}", xmppUserRoleID);
			}
			
			// Passed by reference to ExecuteDataset and not used after the call; every read method
			// does the same.
			int queryCount	= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pXMPPUserRoleID	= daHelper.GetInputParameter("@pXMPPUserRoleID", DbType.Int32, xmppUserRoleID);
			// Dataset output parameter built by the helper; every read method passes it last.
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadXMPPUserRoleByID1"), ref queryCount, pReturnValue, pXMPPUserRoleID, pDatasetCursor);
			
			// Renaming gives callers fixed names. Tables[0] throws IndexOutOfRangeException if the
			// returned DataSet has no tables.
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		// Read the specified XMPPUserRole by UserJID and RoleType
		public static DataSet ReadXMPPUserRoleByID(string userJID, int roleTypeID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading Database XMPP User Role for User: {0} and Role Type: {1}", userJID, roleTypeID);
			}
			
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			int queryCount					= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pUserJID			= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pRoleTypeID		= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// This overload looks up by JID and role type rather than by row ID, through the key
			// ReadXMPPUserRoleByID2, which maps to PRC_ReadXMPPUserRoleByUserJIDRoleType, or to
			// PRC_ReadXMPPUserRoleByRoleJID on Oracle.
			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadXMPPUserRoleByID2"), ref queryCount, pReturnValue, pUserJID, pRoleTypeID, pDatasetCursor);
			
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		// Read's the specfied XMPPUserRole by RoleType
		public static DataSet ReadXMPPUserRolesByRoleType(int roleTypeID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading Database XMPP User Roles for Role Type: {0}", roleTypeID);
			}
			
			int queryCount					= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeID		= daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadXMPPUserRolesByRoleType"), ref queryCount, pReturnValue, pRoleTypeID, pDatasetCursor);
			
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		// Read's the specfied XMPPUserRole by RoleType name and domain
		public static DataSet ReadXMPPUserRolesByRoleTypeName(string roleTypeName, string domainName)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading Database XMPP User Roles for Role Type Name: {0} and Domain: {1}", roleTypeName,domainName);
			}

			// The role type name and the domain are each checked against a limit of 100, half the
			// 200 used for JIDs.
			DataAccessHelper.ValidateParameterSize("roleTypeName", roleTypeName, 100);
			DataAccessHelper.ValidateParameterSize("domainName", domainName, 100);

			int queryCount					= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pRoleTypeName	= daHelper.GetInputParameter("@pRoleTypeName", DbType.String, roleTypeName);
			IDataParameter pDomainName		= daHelper.GetInputParameter("@pDomainName", DbType.String, domainName);
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// Parameters go in the order name, domain, then the dataset parameter. The Oracle
			// mapping for this key is PRC_ReadXMPPUserRolesByDomain.
			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadXMPPUserRolesByRoleTypeName"), ref queryCount, pReturnValue, pRoleTypeName, pDomainName, pDatasetCursor);
			
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		// Read's the specified XMPPUserRole by JID
		public static DataSet ReadXMPPUserRolesByUserJID(string userJID)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading Database XMPP User Roles for User: {0}", userJID);
			}
			
			DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
			int queryCount					= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pUserJID			= daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadXMPPUserRolesByUserJID"), ref queryCount, pReturnValue, pUserJID, pDatasetCursor);
			
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		// Read's all XMPPUserRole
		public static DataSet ReadAllXMPPUserRoles()
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_XMPPUserRoleTypes, _myType, "Reading All Database XMPP User Roles");
			}
			
			int queryCount					= 0;
			
			IDataParameter pReturnValue		= daHelper.GetReturnValueParameter();
			IDataParameter pDatasetCursor	= daHelper.GetOutputParameterForDataset("@pDatasetCursor");

			// No filter parameters are passed, only the return value and the dataset parameter.
			DataSet	result	= daHelper.ExecuteDataset(GetStoredProcName("ReadAllXMPPUserRoles"), ref queryCount, pReturnValue, pDatasetCursor);
			
			result.DataSetName			= "XMPPUserRoles";
			result.Tables[0].TableName	= "XMPPUserRole";

			return result;
		}

		#endregion Read Methods

        /// <summary>
        /// Maps a method key to the procedure name for the data source reported by the inherited
        /// daHelperType. MSSQLServer, PostgreSQL and MySQL share one set of names, prefixed with
        /// the owner. Oracle uses shorter names qualified by the PKG_XMPP_USER_ROLE_PROCS package.
        /// An unknown key returns an empty string for these four sources, while any other data
        /// source throws InvalidDataSourceException.
        /// </summary>
        private static string GetStoredProcName(string methodName)
        {
            DataSourcesEnum currentDataSource = daHelperType;
            string owner = string.Empty;
            // Only MSSQLServer gets the "dbo." owner prefix. For example, "ReadAllXMPPUserRoles"
            // becomes "dbo.PRC_ReadXMPPUserRoles" there, and "PRC_ReadXMPPUserRoles" on PostgreSQL
            // or MySQL.
            switch (currentDataSource)
            {
                case DataSourcesEnum.MSSQLServer:
                    owner = "dbo.";
                    break;
                default:
                    owner = string.Empty;
                    break;
            }
            switch (currentDataSource)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    // Every case, default included, returns, so control never falls out of this
                    // inner switch into the Oracle case.
                    switch (methodName)
                    {
                        case "CreateXMPPUserRole":
                            return owner + "PRC_InsertXMPPUserRole";

                        case "UpdateXMPPUserRole1":
                            return owner + "PRC_UpdateXMPPUserRole";

                        case "UpdateXMPPUserRole2":
                            return owner + "PRC_UpdateXMPPUserRoleByUserJIDRoleType";

                        case "DeleteXMPPUserRole1":
                            return owner + "PRC_DeleteXMPPUserRole";

                        case "DeleteXMPPUserRole2":
                            return owner + "PRC_DeleteXMPPUserRoleByUserJIDRoleType";

                        case "ReadXMPPUserRoleByID1":
                            return owner + "PRC_ReadXMPPUserRoleByID";

                        case "ReadXMPPUserRoleByID2":
                            return owner + "PRC_ReadXMPPUserRoleByUserJIDRoleType";

                        case "ReadXMPPUserRolesByRoleType":
                            return owner + "PRC_ReadXMPPUserRolesByRoleType";
                        case "ReadXMPPUserRolesByRoleTypeName":
                            return owner + "PRC_ReadXMPPUserRolesByRoleTypeNameDomain";

                        case "ReadXMPPUserRolesByUserJID":
                            return owner + "PRC_ReadXMPPUserRolesByUserJID";

                        case "ReadAllXMPPUserRoles":
                            return owner + "PRC_ReadXMPPUserRoles";

                        default:
                            return string.Empty;
                    }

                // Oracle names ignore owner and are shortened; for example, ByUserJIDRoleType
                // becomes ByRoleJID.
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "CreateXMPPUserRole":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_InsXMPPUserRole";

                        case "UpdateXMPPUserRole1":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_UpdXMPPUserRole";

                        case "UpdateXMPPUserRole2":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_UpdXMPPUserRoleByRoleJID";

                        case "DeleteXMPPUserRole1":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_DelXMPPUserRole";

                        case "DeleteXMPPUserRole2":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_DelXMPPUserRoleByRoleJID";

                        case "ReadXMPPUserRoleByID1":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRoleByID";

                        case "ReadXMPPUserRoleByID2":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRoleByRoleJID";

                        case "ReadXMPPUserRolesByRoleType":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRolesByRole";
                        case "ReadXMPPUserRolesByRoleTypeName":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRolesByDomain";
                        case "ReadXMPPUserRolesByUserJID":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRolesByJID";

                        case "ReadAllXMPPUserRoles":
                            return "PKG_XMPP_USER_ROLE_PROCS" + ".PRC_ReadXMPPUserRoles";

                        default:
                            return string.Empty;
                    }
            }
            // Reached only for data sources not listed in the switch above.
            throw (new InvalidDataSourceException(methodName));
        }

		#endregion Public Methods
    }
}
