/*
 * Maps gateway XMPP user operations onto stored procedures for several database back ends, using
 * the inherited daHelper. Each public method optionally traces, checks string lengths with
 * DataAccessHelper.ValidateParameterSize, builds a return-value parameter plus input (and
 * sometimes output) parameters, and runs a procedure whose name comes from GetStoredProcName. That
 * lookup is keyed by the calling method's own name, read through reflection, plus a "1" or "2"
 * suffix that tells overloads apart. It is also keyed by the inherited daHelperType, so a method's
 * name and its switch case must stay in step. Write methods turn a zero result into
 * StoredProcedureArgumentException, and read methods return a DataSet with named tables.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// Static-only class with no per-call state. Its two fields are the trace category and the
	/// cached Type, and every method shares the daHelper and daHelperType it inherits from
	/// DataAccessLibraryBase.
	/// </summary>
	[Traceable(TraceLevel.Status)]
	public class GatewayXMPPUsers : DataAccessLibraryBase
	{
        /// <summary>
        /// Passed as the first argument of every trace call in this class, so all of its messages
        /// fall under one category.
        /// </summary>
        private const string TRACE_CATEGORY_GatewayXMPPUsers = "Server_Data_GatewayXMPPUsers";
		/// <summary>
		/// Held once and passed to each trace call as the type that the message comes from.
		/// </summary>
		private static Type _myType = typeof(GatewayXMPPUsers);

		/// <summary>
		/// Inserts a user and returns the non-zero result of ExecuteNonQuery. Empty strings for the
		/// two passwords and the authentication type are sent as DBNull, so a caller supplies only
		/// the password form it has. The PlainText and Hash helpers below rely on this by passing
		/// string.Empty for the other form. The procedure is looked up under
		/// "CreateGatewayXMPPUser", which GetCurrentMethod reports here even when the call comes
		/// through those helpers.
		/// </summary>
		public static int CreateGatewayXMPPUser(string userJID, string userName, string textPassword, string hashPassword, string requiredAuthenticationType)
		{
			// Checked first so the message is only formatted and sent when tracing is on.
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Creating new Database Gateway XMPP User: {0}", userJID);
			}

            // The same size limits are repeated in every write method below, so a change to a
            // column size has to be made in each of them.
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("userName", userName, 100);
            DataAccessHelper.ValidateParameterSize("textPassword", textPassword, 20);
            DataAccessHelper.ValidateParameterSize("hashPassword", hashPassword, 32);
            DataAccessHelper.ValidateParameterSize("requiredAuthenticationType", requiredAuthenticationType, 100);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmUserName = daHelper.GetInputParameter("@pUserName", DbType.String, userName);
			// Equals is called on the string instance, so these three arguments must not be null;
			// string.Empty is the marker for "no value" and is sent as DBNull.
			IDataParameter prmTextPassword = daHelper.GetInputParameter("@pTextPassword", DbType.String, !(textPassword.Equals(string.Empty)) ? (object)textPassword : System.DBNull.Value);
			IDataParameter prmHashPassword = daHelper.GetInputParameter("@pHashPassword", DbType.String, !(hashPassword.Equals(string.Empty)) ? (object)hashPassword : System.DBNull.Value);
			IDataParameter prmRequiredAuthenticationType = daHelper.GetInputParameter("@pRequiredAuthenticationType", DbType.String, !(requiredAuthenticationType.Equals(string.Empty)) ? (object)requiredAuthenticationType : System.DBNull.Value);
			// Declared as an Int32 output, but the method returns ret rather than this parameter's
			// value.
			IDataParameter prmXMPPUserID = daHelper.GetOutputParameter("@pXMPPUserID", DbType.Int32);
			// A zero result is treated as failure below; any other value is handed back unchanged.
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name), prmRetVal, prmUserJID, prmUserName, prmTextPassword, prmHashPassword, prmRequiredAuthenticationType, prmXMPPUserID);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("CreateGatewayXMPPUser");
			}
			return ret;
		}

		/// <summary>
		/// Plain-text variant: the hash goes in as string.Empty and is therefore stored as DBNull.
		/// </summary>
		public static int CreateGatewayXMPPUserPlainText(string userJID, string userName, string textPassword, string requiredAuthenticationType)
		{
			return GatewayXMPPUsers.CreateGatewayXMPPUser(userJID, userName, textPassword, string.Empty, requiredAuthenticationType);
		}

		/// <summary>
		/// Hash variant: the text password goes in as string.Empty and is therefore stored as
		/// DBNull.
		/// </summary>
		public static int CreateGatewayXMPPUserHash(string userJID, string userName, string hashPassword, string requiredAuthenticationType)
		{
			return GatewayXMPPUsers.CreateGatewayXMPPUser(userJID, userName, string.Empty, hashPassword, requiredAuthenticationType);
		}

		/// <summary>
		/// Updates a user by numeric ID. GetCurrentMethod returns the name the two overloads share,
		/// so "1" is appended to pick the ID procedure; on MSSQLServer, for example,
		/// "UpdateGatewayXMPPUser1" becomes "dbo.PRC_UpdateGatewayXMPPUser". Empty passwords and an
		/// empty authentication type become DBNull, as in the create path.
		/// </summary>
		public static int UpdateGatewayXMPPUser(int xmppUserID, string userJID, string userName, string textPassword, string hashPassword, string requiredAuthenticationType)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Updating Database Gateway XMPP User: {0}", xmppUserID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("userName", userName, 100);
            DataAccessHelper.ValidateParameterSize("textPassword", textPassword, 20);
            DataAccessHelper.ValidateParameterSize("hashPassword", hashPassword, 32);
            DataAccessHelper.ValidateParameterSize("requiredAuthenticationType", requiredAuthenticationType, 100);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmXMPPUserID = daHelper.GetInputParameter("@pXMPPUserID", DbType.Int32, xmppUserID);
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmUserName = daHelper.GetInputParameter("@pUserName", DbType.String, userName);
			IDataParameter prmTextPassword = daHelper.GetInputParameter("@pTextPassword", DbType.String, !(textPassword.Equals(string.Empty)) ? (object)textPassword : System.DBNull.Value);
			IDataParameter prmHashPassword = daHelper.GetInputParameter("@pHashPassword", DbType.String, !(hashPassword.Equals(string.Empty)) ? (object)hashPassword : System.DBNull.Value);
			IDataParameter prmRequiredAuthenticationType = daHelper.GetInputParameter("@pRequiredAuthenticationType", DbType.String, !(requiredAuthenticationType.Equals(string.Empty)) ? (object)requiredAuthenticationType : System.DBNull.Value);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "1"), prmRetVal, prmXMPPUserID, prmUserJID, prmUserName, prmTextPassword, prmHashPassword, prmRequiredAuthenticationType);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("UpdateGatewayXMPPUser");
			}
			return ret;		
		}

		/// <summary>
		/// Updates a user by JID. The suffix "2" selects PRC_UpdateGatewayXMPPUserByUserJID, or
		/// PRC_UpdXMPPUserByJID on Oracle. Swapping the suffixes of the two overloads would send
		/// each argument list to the other overload's procedure.
		/// </summary>
		public static int UpdateGatewayXMPPUser(string userJID, string userName, string textPassword, string hashPassword, string requiredAuthenticationType)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Updating Database Gateway XMPP User: {0}", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("userName", userName, 100);
            DataAccessHelper.ValidateParameterSize("textPassword", textPassword, 20);
            DataAccessHelper.ValidateParameterSize("hashPassword", hashPassword, 32);
            DataAccessHelper.ValidateParameterSize("requiredAuthenticationType", requiredAuthenticationType, 100);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmUserName = daHelper.GetInputParameter("@pUserName", DbType.String, userName);
			IDataParameter prmTextPassword = daHelper.GetInputParameter("@pTextPassword", DbType.String, !(textPassword.Equals(string.Empty)) ? (object)textPassword : System.DBNull.Value);
			IDataParameter prmHashPassword = daHelper.GetInputParameter("@pHashPassword", DbType.String, !(hashPassword.Equals(string.Empty)) ? (object)hashPassword : System.DBNull.Value);
			IDataParameter prmRequiredAuthenticationType = daHelper.GetInputParameter("@pRequiredAuthenticationType", DbType.String, !(requiredAuthenticationType.Equals(string.Empty)) ? (object)requiredAuthenticationType : System.DBNull.Value);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "2"), prmRetVal, prmUserJID, prmUserName, prmTextPassword, prmHashPassword, prmRequiredAuthenticationType);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("UpdateGatewayXMPPUser");
			}
			return ret;		
		}

		/// <summary>
		/// Sets only the text password for a JID, using a literal lookup key instead of reflection.
		/// Unlike the full update, the password is passed as given, so an empty string is sent as
		/// an empty string rather than DBNull.
		/// </summary>
		public static int UpdateGatewayXMPPUserPlainText(string userJID, string textPassword)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Updating Database Gateway XMPP User Text Password: {0}", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("textPassword", textPassword, 20);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmTextPassword = daHelper.GetInputParameter("@pTextPassword", DbType.String, textPassword);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateGatewayXMPPUserPlainText"), prmRetVal, prmUserJID, prmTextPassword );
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("UpdateGatewayXMPPUserPlainText");
			}
			return ret;		
		}
		/// <summary>
		/// Sets only the hash password for a JID. As in the plain-text update, the value is sent as
		/// given, with no mapping of empty to DBNull.
		/// </summary>
		public static int UpdateGatewayXMPPUserHash(string userJID, string hashPassword)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Updating Database Gateway XMPP User Hash Password: {0}", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            DataAccessHelper.ValidateParameterSize("hashPassword", hashPassword, 32);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmHashPassword = daHelper.GetInputParameter("@pHashPassword", DbType.String, hashPassword);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateGatewayXMPPUserHash"), prmRetVal, prmUserJID, prmHashPassword );
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("UpdateGatewayXMPPUserHash");
			}
			return ret;		
		}

		/// <summary>
		/// Deletes a user by ID. An int needs no size check, and the suffix "1" picks the ID
		/// procedure.
		/// </summary>
		public static int DeleteGatewayXMPPUser(int xmppUserID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Deleting Database Gateway XMPP User: {0}", xmppUserID);
			}

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmXMPPUserID = daHelper.GetInputParameter("@pXMPPUserID", DbType.Int32, xmppUserID);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "1"), prmRetVal, prmXMPPUserID);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("DeleteGatewayXMPPUser");
			}
			return ret;		
	
		}

		/// <summary>
		/// Deletes a user by JID, using the suffix "2" to reach the ByUserJID or ByJID procedure.
		/// </summary>
		public static int DeleteGatewayXMPPUser(string userJID)
        {
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Deleting Database Gateway XMPP User: {0}", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "2"), prmRetVal, prmUserJID);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("DeleteGatewayXMPPUser");
			}
			return ret;		
	
		}

		/// <summary>
		/// Separate from DeleteGatewayXMPPUser(string): it maps to PRC_DestroyGatewayXMPPUser, and
		/// that procedure decides what is removed beyond the user row.
		/// </summary>
		public static int DestroyGatewayXMPPUser(string userJID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Destroying Database Gateway XMPP User: {0} and All References", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			int ret = daHelper.ExecuteNonQuery(GetStoredProcName("DestroyGatewayXMPPUser"), prmRetVal, prmUserJID);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("DestroyGatewayXMPPUser");
			}
			return ret;		
		}

		/// <summary>
		/// Reads one user by ID into a DataSet from two result sets returned through cursor output
		/// parameters: table 0 holds the user and table 1 its roles. Fewer than two tables, or a
		/// table without an XMPPUserID column, makes the indexing or the relation below throw.
		/// </summary>
		public static DataSet ReadGatewayXMPPUserByID(int xmppUserID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Reading Database Gateway XMPP User: {0}", xmppUserID);
			}

			// Must be assigned before it can be passed by ref.
			int ret = 0;
			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmXMPPUserID = daHelper.GetInputParameter("@pXMPPUserID", DbType.Int32, xmppUserID);
			// One cursor output parameter per result table.
			IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			IDataParameter prmDatasetCursor2 = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "1"), ref ret, prmRetVal, prmXMPPUserID, prmDatasetCursor, prmDatasetCursor2);

			// The names let callers reach the tables as ds.Tables["GatewayXMPPUser"] and
			// ds.Tables["XMPPUserRole"] instead of by index.
			ds.DataSetName = "GatewayXMPPUsers";
			ds.Tables[0].TableName = "GatewayXMPPUser";
			ds.Tables[1].TableName = "XMPPUserRole";

			// Adding the relation also adds a unique constraint on the user table's XMPPUserID and
			// a foreign key on the role table's XMPPUserID. Duplicate user IDs, or a role row with
			// no matching user, make Add throw. Once it is added, GetChildRows on a user row
			// returns that user's roles.
			DataRelation rel = new DataRelation("GatewayXMPPUser_XMPPUserRole", ds.Tables[0].Columns["XMPPUserID"], ds.Tables[1].Columns["XMPPUserID"]);			
			ds.Relations.Add(rel);

			return ds;
		}

		/// <summary>
		/// Same shape as the ID read, but keyed by JID with the suffix "2". No DataRelation is
		/// added, so the two tables come back unlinked and without the constraints that relation
		/// would bring.
		/// </summary>
		public static DataSet ReadGatewayXMPPUserByID(string userJID)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Reading Database Gateway XMPP User: {0}", userJID);
			}

            // The only size check here, because the JID is the only string argument.
            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

			int ret = 0;
			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
			IDataParameter prmDatasetCursor2 = daHelper.GetOutputParameterForDataset("@pDatasetCursor2");
			DataSet ds = daHelper.ExecuteDataset(GetStoredProcName(MethodInfo.GetCurrentMethod().Name + "2"), ref ret, prmRetVal, prmUserJID, prmDatasetCursor, prmDatasetCursor2);

			ds.DataSetName = "GatewayXMPPUsers";
			ds.Tables[0].TableName = "GatewayXMPPUser";
			ds.Tables[1].TableName = "XMPPUserRole";

			return ds;
		}


		/// <summary>
		/// Registers an account with the JID split into domain and node plus login and logoff
		/// times. Constants.NullDateValue stands for "no date" and becomes DBNull, while any other
		/// DateTime is sent as is. String handling matches the create path: empty passwords and an
		/// empty authentication type become DBNull, so those three arguments must not be null.
		/// </summary>
		public static int RegisterGatewayXMPPUserAccount(string userJID, string userJIDDomain, string userJIDNode, string userName, string textPassword, string hashPassword, string requiredAuthenticationType, DateTime lastLoginDate, DateTime lastLogoffDate)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TRACE_CATEGORY_GatewayXMPPUsers, _myType, "Registering new Database Gateway XMPP User: {0}", userJID);
			}

            DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
            // Domain and node are each limited to 150, checked separately from the 200 allowed for
            // the full JID.
            DataAccessHelper.ValidateParameterSize("userJIDDomain", userJIDDomain, 150);
            DataAccessHelper.ValidateParameterSize("userJIDNode", userJIDNode, 150);
            DataAccessHelper.ValidateParameterSize("userName", userName, 100);
            DataAccessHelper.ValidateParameterSize("textPassword", textPassword, 20);
            DataAccessHelper.ValidateParameterSize("hashPassword", hashPassword, 32);
            DataAccessHelper.ValidateParameterSize("requiredAuthenticationType", requiredAuthenticationType, 100);

			IDataParameter prmRetVal = daHelper.GetReturnValueParameter();
			IDataParameter prmUserJID = daHelper.GetInputParameter("@pUserJID", DbType.String, userJID);
			IDataParameter prmUserJIDDomain = daHelper.GetInputParameter("@pUserJIDDomain", DbType.String, userJIDDomain);
			IDataParameter prmUserJIDNode = daHelper.GetInputParameter("@pUserJIDNode", DbType.String, userJIDNode);
			IDataParameter prmUserName = daHelper.GetInputParameter("@pUserName", DbType.String, userName);
			IDataParameter prmTextPassword = daHelper.GetInputParameter("@pTextPassword", DbType.String, !(textPassword.Equals(string.Empty)) ? (object)textPassword : System.DBNull.Value);
			IDataParameter prmHashPassword = daHelper.GetInputParameter("@pHashPassword", DbType.String, !(hashPassword.Equals(string.Empty)) ? (object)hashPassword : System.DBNull.Value);
			IDataParameter prmRequiredAuthenticationType = daHelper.GetInputParameter("@pRequiredAuthenticationType", DbType.String, !(requiredAuthenticationType.Equals(string.Empty)) ? (object)requiredAuthenticationType : System.DBNull.Value);
            // Compared with Equals against the constant, so only that exact value maps to DBNull.
            IDataParameter prmLastLoginDate = daHelper.GetInputParameter("@pLastLoginDate", DbType.DateTime, lastLoginDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object)lastLoginDate);
            IDataParameter prmLastLogoffDate = daHelper.GetInputParameter("@pLastLogoffDate", DbType.DateTime, lastLogoffDate.Equals(Constants.NullDateValue) ? System.DBNull.Value : (object)lastLogoffDate);


			int ret = daHelper.ExecuteNonQuery(GetStoredProcName(MethodInfo.GetCurrentMethod().Name), prmRetVal, prmUserJID, prmUserJIDDomain, prmUserJIDNode, prmUserName, prmTextPassword, prmHashPassword, prmRequiredAuthenticationType, prmLastLoginDate, prmLastLogoffDate);
			if (ret == 0)
			{
				throw new StoredProcedureArgumentException("RegisterGatewayXMPPUserAccount");
			}
			return ret;
		}


		/// <summary>
		/// Turns a lookup key into a procedure name for the current data source. Keys are method
		/// names, with "1" or "2" added for overloads. For MSSQLServer, PostgreSQL and MySQL an
		/// unknown key returns string.Empty, and any other unlisted source throws
		/// InvalidDataSourceException. For example, "DeleteGatewayXMPPUser2" gives
		/// "dbo.PRC_DeleteGatewayXMPPUserByUserJID" on MSSQLServer,
		/// "PRC_DeleteGatewayXMPPUserByUserJID" on PostgreSQL and
		/// "PKG_XMPP_USER_PROCS.PRC_DelXMPPUserByJID" on Oracle.
		/// </summary>
		private static string GetStoredProcName(string methodName)
		{
			// Read once so that both switches act on the same value.
			DataSourcesEnum dsEnum = daHelperType;
			string dbOwnerPrefix = string.Empty;
			// Only MSSQLServer gets the "dbo." owner prefix; every other source, Oracle included,
			// keeps an empty prefix.
			switch (dsEnum)
			{
				case DataSourcesEnum.MSSQLServer:
				{
					dbOwnerPrefix = "dbo.";
					break;
				}
				default:
				{
					dbOwnerPrefix = string.Empty;
					break;
				}
			}

			switch (dsEnum)
			{
				case DataSourcesEnum.MSSQLServer:
				case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
				{
					// A new public method needs its key added here and in the Oracle table. A
					// missing key yields an empty name, which is then passed on to daHelper as the
					// procedure name.
					switch (methodName)
					{
						case "CreateGatewayXMPPUser":
							return dbOwnerPrefix + "PRC_InsertGatewayXMPPUser";
						case "UpdateGatewayXMPPUser1":
							return dbOwnerPrefix + "PRC_UpdateGatewayXMPPUser";
						case "UpdateGatewayXMPPUser2":
							return dbOwnerPrefix + "PRC_UpdateGatewayXMPPUserByUserJID";
						case "UpdateGatewayXMPPUserPlainText":
							return dbOwnerPrefix + "PRC_UpdateGatewayXMPPUserTextPassword";
						case "UpdateGatewayXMPPUserHash":
							return dbOwnerPrefix + "PRC_UpdateGatewayXMPPUserHashPassword";
						case "DeleteGatewayXMPPUser1":
							return dbOwnerPrefix + "PRC_DeleteGatewayXMPPUser";
						case "DeleteGatewayXMPPUser2":
							return dbOwnerPrefix + "PRC_DeleteGatewayXMPPUserByUserJID";
						case "DestroyGatewayXMPPUser":
							return dbOwnerPrefix + "PRC_DestroyGatewayXMPPUser";
						case "ReadGatewayXMPPUserByID1":
							return dbOwnerPrefix + "PRC_ReadGatewayXMPPUserByID";
						case "ReadGatewayXMPPUserByID2":
							return dbOwnerPrefix + "PRC_ReadGatewayXMPPUserByUserJID";
						case "RegisterGatewayXMPPUserAccount":
							return dbOwnerPrefix + "PRC_RegisterGatewayXMPPUserAccount";
					}
					return string.Empty;
				}
				// Oracle names are qualified by package, use shorter forms, and ignore
				// dbOwnerPrefix.
				case DataSourcesEnum.Oracle:
				{
					switch (methodName)
					{
						case "CreateGatewayXMPPUser":
							return "PKG_XMPP_USER_PROCS.PRC_InsXMPPUser";
						case "UpdateGatewayXMPPUser1":
							return "PKG_XMPP_USER_PROCS.PRC_UpdXMPPUser";
						case "UpdateGatewayXMPPUser2":
							return "PKG_XMPP_USER_PROCS.PRC_UpdXMPPUserByJID";
						case "UpdateGatewayXMPPUserPlainText":
							return "PKG_XMPP_USER_PROCS.PRC_UpdXMPPUserByTextPassword";
						case "UpdateGatewayXMPPUserHash":
							return "PKG_XMPP_USER_PROCS.PRC_UpdXMPPUserByHashPassword";
						case "DeleteGatewayXMPPUser1":
							return "PKG_XMPP_USER_PROCS.PRC_DelXMPPUser";
						case "DeleteGatewayXMPPUser2":
							return "PKG_XMPP_USER_PROCS.PRC_DelXMPPUserByJID";
						case "DestroyGatewayXMPPUser":
							return "PKG_XMPP_USER_PROCS.PRC_DestroyXMPPUser";
						case "ReadGatewayXMPPUserByID1":
							return "PKG_XMPP_USER_PROCS.PRC_ReadXMPPUserByID";
						case "ReadGatewayXMPPUserByID2":
							return "PKG_XMPP_USER_PROCS.PRC_ReadXMPPUserByJID";
						case "RegisterGatewayXMPPUserAccount":
							return "PKG_XMPP_USER_PROCS.PRC_RegisterXMPPUserAccount";
					}
					return string.Empty;
				}
				// Reached for any source other than the four listed, before the method key is
				// looked at.
				default:
				{
					throw new InvalidDataSourceException(methodName);
				}
			}
		}


	}
}
