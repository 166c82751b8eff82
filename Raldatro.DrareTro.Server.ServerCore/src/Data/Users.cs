using System;
using System.Data;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;
using Raldatro.Win32;
																					
namespace Raldatro.DrareTro.Server.ServerCore.Data
{
		/// <summary>
		/// This class is used to access the Users database table. (Users)
		/// Users maintains the registered users.  All fields are required.
		/// </summary>
		[TraceableAttribute(TraceLevel.Critical)]
		public class Users : DataAccessLibraryBase
		{
			/// <summary>
			/// This category string tags every trace message written by this class.
			/// </summary>
			private const string TRACE_CATEGORY_Users = "Server_Data_Users";
			/// <summary>
			/// The cached type is passed to each trace call so it does not have to be looked up
			/// again each time.
			/// </summary>
			private static Type _myType = typeof(Users);

			#region Create, Retrieve, Update, and Delete (CRUD)

			/// <summary>
			/// This method is used to Create a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="userJIDDomain">Domain that the user belongs to</param>
			/// <param name="userJIDNode">User's UserName</param>
			/// <param name="lastLoginDate">Last Date that the user logged in at</param>
			/// <param name="lastLogoffDate">Last Date that the user logged off at</param>
			/// <returns>Int32</returns>
			public static int CreateUser(string userJID, String userJIDDomain, String userJIDNode, DateTime lastLoginDate, DateTime lastLogoffDate)
			{
				// string.Format is only evaluated when tracing is on, which keeps the formatting
				// cost off the normal path.
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Creating new user: {0}", userJID));

				// Limits are checked before any parameter is built. userJID allows 200 characters;
				// the domain and node allow 150 each.
				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
				DataAccessHelper.ValidateParameterSize("userJIDDomain", userJIDDomain, 150);
				DataAccessHelper.ValidateParameterSize("userJIDNode", userJIDNode, 150);
				// The node and domain are also checked together against the 200-character limit
				// used for userJID. Each part may be up to 150 characters, but a 150-character
				// node with a 60-character domain (210 in total) is rejected.
				DataAccessHelper.ValidateMultiParameterSize("userJIDNode", "userJIDDomain", userJIDNode, userJIDDomain, 200);

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				IDataParameter userJIDDomainParam = daHelper.GetInputParameter("@pUserJIDDomain", DbType.String, userJIDDomain);
				IDataParameter userJIDNodeParam = daHelper.GetInputParameter("@pUserJIDNode", DbType.String, userJIDNode);
				// Constants.NullDateValue is the marker for "no date". It is sent as DBNull so the
				// column is stored as NULL rather than as that marker value.
				IDataParameter lastLoginDateParam = daHelper.GetInputParameter("@pLastLoginDate", DbType.DateTime, lastLoginDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object)lastLoginDate);
				IDataParameter lastLogoffDateParam = daHelper.GetInputParameter("@pLastLogoffDate", DbType.DateTime, lastLogoffDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object)lastLogoffDate);
				// The output parameter is bound for the new user's ID, but this method returns the
				// ExecuteNonQuery result, not that ID.
				IDataParameter userIDParam = daHelper.GetOutputParameter("@pUserID", DbType.Int32);

				//execute
				int actionSuccess = daHelper.ExecuteNonQuery(GetStoredProcName("CreateUser"), 
					returnValueParam, userJIDParam, userJIDDomainParam, 
					userJIDNodeParam, lastLoginDateParam, lastLogoffDateParam, userIDParam);
				
				// A zero result means the procedure affected no row. It is raised as
				// StoredProcedureArgumentException instead of being returned, so callers never see
				// 0 from this method.
				if (actionSuccess == 0)
					throw new StoredProcedureArgumentException("CreateUser");
					
				return actionSuccess;
			}

			/// <summary>
			/// This method is used to Create a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="userJIDDomain">Domain that the user belongs to</param>
			/// <param name="userJIDNode">User's UserName</param>
			/// <param name="lastLoginDate">Last Date that the user logged in at</param>
			/// <returns>Int32</returns>
			public static int CreateUser(string userJID, String userJIDDomain, String userJIDNode, DateTime lastLoginDate)
			{
				// The missing logoff date is passed as NullDateValue, which the four-argument
				// overload turns into a database NULL.
				return Users.CreateUser(userJID, userJIDDomain, userJIDNode, lastLoginDate, Constants.NullDateValue);
			}

			/// <summary>
			/// This method is used to Create a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="userJIDDomain">Domain that the user belongs to</param>
			/// <param name="userJIDNode">User's UserName</param>
			/// <returns>Int32</returns>
			public static int CreateUser(string userJID, String userJIDDomain, String userJIDNode)
			{
				// Both dates are passed as NullDateValue, so the new user gets NULL login and
				// logoff times.
				return Users.CreateUser(userJID, userJIDDomain, userJIDNode, Constants.NullDateValue, Constants.NullDateValue);
			}

			/// <summary>
			/// This method is used to Update a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="lastLoginDate">Last Date that the user logged in at</param>
			/// <param name="lastLogoffDate">Last Date that the user logged off at</param>
			/// <returns>Int32</returns>
			public static int UpdateUser(string userJID, DateTime lastLoginDate, DateTime lastLogoffDate)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Updating user: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
					
				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				IDataParameter lastLoginDateParam = daHelper.GetInputParameter("@pLastLoginDate", DbType.DateTime, lastLoginDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object)lastLoginDate);
				IDataParameter lastLogoffDateParam = daHelper.GetInputParameter("@pLastLogoffDate", DbType.DateTime, lastLogoffDate.Equals(Constants.NullDateValue) ? DBNull.Value : (object)lastLogoffDate);
				
				//execute
				int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUser"), 
					returnValueParam, userJIDParam, lastLoginDateParam, lastLogoffDateParam);

				// Zero rows means no user matched userJID. This throws, so a successful return is
				// always non-zero.
				if (rowsUpdated == 0)
					throw new StoredProcedureArgumentException("UpdateUser");

				return rowsUpdated;

			}

			/// <summary>
			/// This method is used to Update a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="lastLoginDate">Last Date that the user logged in at</param>
			/// <returns>Int32</returns>
			public static int UpdateUser(string userJID, DateTime lastLoginDate)
			{
				// Passing NullDateValue for the logoff date sends NULL for that column. Whether
				// that clears the stored value depends on the procedure.
				return Users.UpdateUser(userJID, lastLoginDate, Constants.NullDateValue);
			}

			/// <summary>
			/// This method is used to Update a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="lastLoginDate">Date that the user last logged in at</param>
			/// <returns>Int32</returns>
			public static int UpdateUserLastLoginDate(string userJID, DateTime lastLoginDate)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Updating user: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
					
				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				// Unlike UpdateUser, this overload never maps NullDateValue to DBNull, so whatever
				// date is passed is sent as-is.
				IDataParameter lastLoginDateParam = daHelper.GetInputParameter("@pLastLoginDate", DbType.DateTime, lastLoginDate);
				
				//execute
				int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserLastLoginDate"), 
					returnValueParam, userJIDParam, lastLoginDateParam);

				if (rowsUpdated == 0)
					throw new StoredProcedureArgumentException("UpdateUserLastLoginDate");

				return rowsUpdated;

			}

			/// <summary>
			/// This method is used to Update a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="lastLogoffDate">Date that the user last logged off at</param>
			/// <param name="userResourceJID">At what userResourceJID did the user log off at</param>
			/// <returns>Int32</returns>
			public static int UpdateUserLastLogoffDate(string userJID, DateTime lastLogoffDate, string userResourceJID)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Updating user: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
				// userResourceJID has the same 200-character limit as userJID.
				DataAccessHelper.ValidateParameterSize("userResourceJID", userResourceJID, 200);

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				// As with the login date, the logoff date is sent without the
				// NullDateValue-to-NULL mapping.
				IDataParameter lastLogoffDateParam = daHelper.GetInputParameter("@pLastLogoffDate", DbType.DateTime, lastLogoffDate);
				IDataParameter userResourceJIDParam = daHelper.GetInputParameter("@pUserResourceJID", DbType.String, userResourceJID);

				//execute
				int rowsUpdated = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserLastLogoffDate"), 
					returnValueParam, userJIDParam, lastLogoffDateParam, userResourceJIDParam);

				if (rowsUpdated == 0)
					throw new StoredProcedureArgumentException("UpdateUserLastLogoffDate");

				return rowsUpdated;

			}

			/// <summary>
			/// This method is used to Update a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <param name="lastLogoffDate">Date that the user last logged off at</param>
			/// <returns>Int32</returns>
			public static int UpdateUserLastLogoffDate(string userJID, DateTime lastLogoffDate)
			{
				// Without a resource, string.Empty is sent as @pUserResourceJID, not NULL.
				return Users.UpdateUserLastLogoffDate(userJID, lastLogoffDate, string.Empty);
			}

			/// <summary>
			/// This method is used to Delete a Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <returns>Int32</returns>
			public static int DeleteUser(string userJID)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Deleting user: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				
				//execute
				int recordsAffected = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteUser"), 
					returnValueParam, userJIDParam);

				// Deleting a JID that does not exist affects no rows and throws, instead of being
				// treated as already deleted.
				if (recordsAffected == 0)
					throw new StoredProcedureArgumentException("DeleteUser");

				return recordsAffected;
			}

			#endregion
			   
			#region CustomMethods
            
			/// <summary>
			/// This method is used to retrieve if a Users record is in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <returns>Boolean</returns>
			public static bool UserExists(string userJID)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Checking if user is in DB. UserJID: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);

				//execute
				int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("UserExists"), 
					returnValueParam, userJIDParam);

				// Existence is decided only by the helper's result being exactly 1. Any other
				// value, including counts above 1, reads as false.
				return (returnValue == 1);
			}

            /// <summary>
			/// This method is used to retrieve a DataSet containing a single Users record in the database.
			/// </summary>
			/// <param name="userID">UserID</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadUserByID(int userID)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading user info. UserID: {0}", userID));

				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				IDataParameter userIDParam = daHelper.GetInputParameter("@pUserID", DbType.Int32, userID);
				// The output cursor parameter carries the result set on back ends that return rows
				// through a cursor. It is passed last, after all the inputs.
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadUserByID1"), ref recordsAffected, 
					returnValueParam, userIDParam, datasetParam);	

				// The DataSet and its first table are renamed so that callers and any XML output
				// see UserRecords/User whatever the back end named them. This assumes the
				// procedure returned at least one table; Tables[0] throws if none came back.
				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;
			}

            /// <summary>
			/// This method is used to retrieve a DataSet containing a single Users record in the database.
			/// </summary>
			/// <param name="userJID">User is in the format of: UserName@Domain</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadUserByID(string userJID)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading user info. UserJID: {0}", userJID));

				DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
			
				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				IDataParameter userJIDParam = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadUserByID2"), ref recordsAffected, 
					returnValueParam, userJIDParam, datasetParam);	

				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;
			}
			
			/// <summary>
			/// This method is used to retrieve a DataSet containing a set of Users records in the database.
			/// </summary>
			/// <param name="domain">Domain</param>
			/// <param name="maxRecordsReturned">max records that get returned</param>
			/// <param name="pageSize">page size</param>
			/// <param name="pageNumber">which page number</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadUsersByDomain(string domain, int maxRecordsReturned, int pageSize, int pageNumber)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading all user info for domain: {0}", domain));

				// Only the domain is checked, against the 150-character limit that CreateUser
				// applies to userJIDDomain.
				DataAccessHelper.ValidateParameterSize("domain", domain, 150);
			
				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				IDataParameter domainParam = daHelper.GetInputParameter("@pDomain", DbType.String, domain);
				// A negative value means "no limit" and is sent as NULL. The same rule applies to
				// the page size and page number below, so passing -1 for all three asks for an
				// unpaged result.
				IDataParameter maxRecordsReturnedParam = daHelper.GetInputParameter("@pMaxRecordsReturned", DbType.Int32, maxRecordsReturned < 0 ? DBNull.Value : (object) maxRecordsReturned);
				IDataParameter pageSizeParam = daHelper.GetInputParameter("@pPageSize", DbType.Int32, pageSize < 0 ? DBNull.Value : (object) pageSize);
				IDataParameter pageNumberParam = daHelper.GetInputParameter("@pPageNumber", DbType.Int32, pageNumber < 0 ? DBNull.Value : (object) pageNumber);
				
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadUsersByDomain"), ref recordsAffected, 
					returnValueParam, domainParam, maxRecordsReturnedParam, pageSizeParam, pageNumberParam, datasetParam);	

				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;

			}

			/// <summary>
			/// This method is used to retrieve a DataSet containing a set of Users records in the database.
			/// </summary>
			/// <param name="domain">Domain</param>
			/// <param name="node">Node</param>
			/// <param name="maxRecordsReturned">max records that get returned</param>
			/// <param name="pageSize">page size</param>
			/// <param name="pageNumber">which page number</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadUsersByDomainNode(string domain, string node, int maxRecordsReturned, int pageSize, int pageNumber)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading all user info for domain:: {0} & node: {1}", domain, node));

				DataAccessHelper.ValidateParameterSize("domain", domain, 150);
				// The node has the same 150-character limit as userJIDNode in CreateUser.
				DataAccessHelper.ValidateParameterSize("node", node, 150);
			
				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				IDataParameter domainParam = daHelper.GetInputParameter("@pDomain", DbType.String, domain);
				IDataParameter nodeParam = daHelper.GetInputParameter("@pNode", DbType.String, node);
				IDataParameter maxRecordsReturnedParam = daHelper.GetInputParameter("@pMaxRecordsReturned", DbType.Int32, maxRecordsReturned < 0 ? DBNull.Value : (object) maxRecordsReturned);
				IDataParameter pageSizeParam = daHelper.GetInputParameter("@pPageSize", DbType.Int32, pageSize < 0 ? DBNull.Value : (object) pageSize);
				IDataParameter pageNumberParam = daHelper.GetInputParameter("@pPageNumber", DbType.Int32, pageNumber < 0 ? DBNull.Value : (object) pageNumber);
				
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadUsersByDomainNode"), ref recordsAffected, 
					returnValueParam, domainParam, nodeParam, maxRecordsReturnedParam, pageSizeParam, pageNumberParam, datasetParam);	

				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;
			}

			/// <summary>
			/// This method is used to retrieve a DataSet containing a set of Users records in the database.
			/// </summary>
			/// <param name="domain">Domain</param>
			/// <param name="node">Node</param>
			/// <param name="maxRecordsReturned">max records that get returned</param>
			/// <param name="pageSize">page size</param>
			/// <param name="pageNumber">which page number</param>
			/// <param name="roleTypeID">role type</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadUsersByDomainNodeRoleType(string domain, string node, int roleTypeID, int maxRecordsReturned, int pageSize, int pageNumber)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading all user info for domain: {0} & node: {1} & RoleTypeID: {2}", domain, node, roleTypeID));

				DataAccessHelper.ValidateParameterSize("domain", domain, 150);
				DataAccessHelper.ValidateParameterSize("node", node, 150);
			
				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				IDataParameter domainParam = daHelper.GetInputParameter("@pDomain", DbType.String, domain);
				IDataParameter nodeParam = daHelper.GetInputParameter("@pNode", DbType.String, node);
				// roleTypeID is always sent as a value. Unlike the paging arguments, a negative
				// value is not turned into NULL.
				IDataParameter roleTypeIDParam = daHelper.GetInputParameter("@pRoleTypeID", DbType.Int32, roleTypeID);
				IDataParameter maxRecordsReturnedParam = daHelper.GetInputParameter("@pMaxRecordsReturned", DbType.Int32, maxRecordsReturned < 0 ? DBNull.Value : (object) maxRecordsReturned);
				IDataParameter pageSizeParam = daHelper.GetInputParameter("@pPageSize", DbType.Int32, pageSize < 0 ? DBNull.Value : (object) pageSize);
				IDataParameter pageNumberParam = daHelper.GetInputParameter("@pPageNumber", DbType.Int32, pageNumber < 0 ? DBNull.Value : (object) pageNumber);
				
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadUsersByDomainNodeRoleType"), ref recordsAffected, 
					returnValueParam, domainParam, nodeParam, roleTypeIDParam, maxRecordsReturnedParam, pageSizeParam, pageNumberParam, datasetParam);	

				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;
			}

			/// <summary>
			/// Returns the user count as whatever integer the helper's ExecuteNonQuery gives back
			/// for PRC_ReadUsersCount. No zero check is made, so an empty table yields 0 rather
			/// than an exception.
			/// </summary>
			public static int ReadUsersCount()
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading user count"));

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
				
				//execute
				return daHelper.ExecuteNonQuery(GetStoredProcName("ReadUsersCount"), 
					returnValueParam);
			}

			/// <summary>
			/// This method is used to retrieve a DataSet containing a set of Users records in the database.
			/// </summary>
			/// <param name="maxRecordsReturned">max records that get returned</param>
			/// <param name="pageSize">page size</param>
			/// <param name="pageNumber">which page number</param>
			/// <returns>DataSet</returns>
			public static DataSet ReadAllUsers(int maxRecordsReturned, int pageSize, int pageNumber)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY_Users, _myType, string.Format("Reading all users"));
				
				//output values typically used
				int recordsAffected = 0;

				//return value
				IDataParameter returnValueParam = daHelper.GetReturnValueParameter();

				// The paging arguments follow the same rule as the filtered reads: a negative
				// value is sent as NULL.
				IDataParameter maxRecordsReturnedParam = daHelper.GetInputParameter("@pMaxRecordsReturned", DbType.Int32, maxRecordsReturned < 0 ? DBNull.Value : (object) maxRecordsReturned);
				IDataParameter pageSizeParam = daHelper.GetInputParameter("@pPageSize", DbType.Int32, pageSize < 0 ? DBNull.Value : (object) pageSize);
				IDataParameter pageNumberParam = daHelper.GetInputParameter("@pPageNumber", DbType.Int32, pageNumber < 0 ? DBNull.Value : (object) pageNumber);
				
				IDataParameter datasetParam = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

				//execute
				DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadAllUsers"), ref recordsAffected, 
					returnValueParam, maxRecordsReturnedParam, pageSizeParam, pageNumberParam, datasetParam);	

				ds.DataSetName = "UserRecords";
				ds.Tables[0].TableName = "User";

				return ds;
			}
			#endregion

			#region ExtraCode

			/// <summary>
			/// Maps a logical operation name to the stored procedure name for the data source
			/// selected in DataAccessLibraryBase.daHelperType. The names passed in are keys used
			/// only inside this class, so a new operation needs a case in both the SQL and the
			/// Oracle switch. An unknown key returns string.Empty rather than throwing, so the
			/// failure only shows up when the command runs.
			/// </summary>
			private static string GetStoredProcName(string methodName) 
			{
        
				DataSourcesEnum dataEnum = DataAccessLibraryBase.daHelperType;
				string dataPrefix = string.Empty;
        
				// Determine the prefix for the SP
				switch (dataEnum) 
				{
				// Only SQL Server gets the "dbo." schema prefix. For example, "CreateUser" becomes
				// "dbo.PRC_InsertUser" on SQL Server and stays "PRC_InsertUser" on PostgreSQL and
				// MySQL.
				case DataSourcesEnum.MSSQLServer:
					dataPrefix = "dbo.";
					break;
				default:
					dataPrefix = string.Empty;
					break;
				}

				// Determine data source
				switch (dataEnum) 
				{
				// These three back ends share one set of procedure names and differ only in the
				// prefix chosen above.
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
					{
						// Determined stored proc to call
						switch (methodName) 
						{
						case "CreateUser":
							return dataPrefix + "PRC_InsertUser";								
						case "UpdateUser":
							return dataPrefix + "PRC_UpdateUser";							
						case "UpdateUserLastLoginDate":
							return dataPrefix + "PRC_UpdateUserLastLoginDate";							
						case "UpdateUserLastLogoffDate":
							return dataPrefix + "PRC_UpdateUserLastLogoffDate";						
						case "DeleteUser":
							return dataPrefix + "PRC_DeleteUser";	
						case "UserExists":
							return dataPrefix + "PRC_UserExists";
						case "ReadUserByID1":
							return dataPrefix + "PRC_ReadUserByID";							
						case "ReadUserByID2":
							return dataPrefix + "PRC_ReadUserByUserJID";							
						case "ReadUsersByDomain":
							return dataPrefix + "PRC_ReadUsersByDomain";							
						case "ReadUsersByDomainNode":
							return dataPrefix + "PRC_ReadUsersByDomainNode";							
						case "ReadUsersByDomainNodeRoleType":
							return dataPrefix + "PRC_ReadUsersByDomainNodeRoleType";							
						case "ReadUsersCount":
							return dataPrefix + "PRC_ReadUsersCount";						
						case "ReadAllUsers":
							return dataPrefix + "PRC_ReadAllUsers";						
						// An empty name is returned here instead of an exception, so a mistyped
						// key reaches the helper as a blank command name.
						default:
							return string.Empty;
						}
					}
				// Oracle procedures are qualified by the PKG_USER_PROCS package and use shorter
				// verbs: Ins, Upd and Del instead of Insert, Update and Delete. The prefix from
				// the first switch is not applied here.
				case DataSourcesEnum.Oracle:
					{
						// Determined stored proc to call
						switch (methodName) 
						{
						case "CreateUser":
							return "PKG_USER_PROCS.PRC_InsUser";
						case "UpdateUser":
							return "PKG_USER_PROCS.PRC_UpdUser";							
						case "UpdateUserLastLoginDate":
							return "PKG_USER_PROCS.PRC_UpdUserLastLoginDate";							
						case "UpdateUserLastLogoffDate":
							return "PKG_USER_PROCS.PRC_UpdUserLastLogoffDate";						
						case "DeleteUser":
							return "PKG_USER_PROCS.PRC_DelUser";	
						case "UserExists":
							return "PKG_USER_PROCS.PRC_UserExists";
						case "ReadUserByID1":
							return "PKG_USER_PROCS.PRC_ReadUserByID";						
						case "ReadUserByID2":
							return "PKG_USER_PROCS.PRC_ReadUserByUserJID";						
						case "ReadUsersByDomain":
							return "PKG_USER_PROCS.PRC_ReadUsersByDomain";							
						case "ReadUsersByDomainNode":
							return "PKG_USER_PROCS.PRC_ReadUsersByDomainNode";			
						case "ReadUsersByDomainNodeRoleType":
							// The Oracle name ends in "Role", not "RoleType", unlike the
							// PRC_ReadUsersByDomainNodeRoleType name used by the other back ends.
							return "PKG_USER_PROCS.PRC_ReadUsersByDomainNodeRole";						
						case "ReadUsersCount":
							return "PKG_USER_PROCS.PRC_ReadUsersCount";							
						case "ReadAllUsers":
							return "PKG_USER_PROCS.PRC_ReadAllUsers";							
						default:
							return string.Empty;
						}
					}
				// An unrecognised data source throws InvalidDataSourceException, carrying the
				// requested key, before any command is built. Adding a back end to DataSourcesEnum
				// means adding it both here and to the prefix switch above.
				default:
					throw new InvalidDataSourceException(methodName);
				}
			}
            
			#endregion

		}
}
