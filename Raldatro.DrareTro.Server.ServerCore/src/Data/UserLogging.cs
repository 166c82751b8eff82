#region

using System;
using System.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
  /// <summary>
  /// Handles access to the database containing the user logging records.
  /// </summary>
  [Traceable(TraceLevel.Error)]
  public class UserLogging : DataAccessLibraryBase
  {
    #region Constants

    /// <summary>
    /// Category string passed to every verbose trace call in this class, so all user-logging traces
    /// can be filtered together.
    /// </summary>
    private const string TRACE_CATEGORY_UserLogging = "Server_Data_User Logging";

    #endregion

    #region Private Members
    
    /// <summary>
    /// Type handed to the trace calls as the source of each message.
    /// </summary>
    private static Type _myType = typeof (Users);

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates a new user logging record in the store.
    /// </summary>
    /// <param name="userJID">This is the user jid to be stored in the database</param>
    /// <param name="userPropertyName">The name of the user property that was changed</param>
    /// <param name="userPropertyNewValue">The value of the user property after the change</param>
    /// <param name="userPropertyOriginalValue">The value of the user property prior to the change</param>
    /// <param name="dateChanged">The date the change occured</param>
    /// <param name="authorizedUserJID">The jid of the user that preformed the action</param>
    /// <returns>The number of rows affected.</returns>
    public static int CreateUserLogging(string userJID, string userPropertyName, string userPropertyNewValue, string userPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
    {
      // The TraceEnabled check comes first so the string.Format below is skipped when tracing is
      // off.
      if (WTrace.TraceEnabled)
        WTrace.TraceVerbose(TRACE_CATEGORY_UserLogging, _myType, string.Format("Creating new user logging info for: {0}", userJID));

      // The size limits here (200, 100, 500, 500, 200) are checked before any parameter is built,
      // so an oversized value is rejected before the stored procedure is called.
      DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
      DataAccessHelper.ValidateParameterSize("userPropertyName", userPropertyName, 100);
      DataAccessHelper.ValidateParameterSize("userPropertyNewValue", userPropertyNewValue, 500);
      DataAccessHelper.ValidateParameterSize("userPropertyOriginalValue", userPropertyOriginalValue, 500);
      DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

      // build up the collection of parameters
      IDataParameter returnValueParameter = daHelper.GetReturnValueParameter();
      // The parameter names carry the "@p" prefix for every engine; the helper is given them as
      // written here.
      IDataParameter userjidparam = daHelper.GetInputParameter(
          "@pUserJID",
          DbType.String,
          userJID);
      IDataParameter userPropertyNameParam = daHelper.GetInputParameter(
          "@pUserPropertyName",
          DbType.String,
          userPropertyName);
      IDataParameter userPropertyNewValueParam = daHelper.GetInputParameter(
          "@pUserPropertyNewValue",
          DbType.String,
          userPropertyNewValue);
      IDataParameter userPropertyOriginalValueParam = daHelper.GetInputParameter(
          "@pUserPropertyOriginalValue",
          DbType.String,
          userPropertyOriginalValue);
      IDataParameter dateChangedParam = daHelper.GetInputParameter(
          "@pDateChanged",
          DbType.DateTime,
          dateChanged);
      IDataParameter authorizedUserJIDParam = daHelper.GetInputParameter(
          "@pAuthorizedUserJID",
          DbType.String,
          authorizedUserJID);

      // The stored procedure fills the new audit id into this output parameter. The method does
      // not read it back; callers only get the affected-row count.
      IDataParameter outUserAuditIDParam = daHelper.GetOutputParameter(
          "@pUserAuditID",
          DbType.Int32);

      // The return-value parameter is passed first, then the inputs in the order built above, then
      // the output parameter.
      int result = daHelper.ExecuteNonQuery(GetStoredProcName("CreateUserLogging"), returnValueParameter, userjidparam, userPropertyNameParam, userPropertyNewValueParam, userPropertyOriginalValueParam,
                                            dateChangedParam, authorizedUserJIDParam, outUserAuditIDParam);
      // Zero affected rows is treated as a failed insert and surfaced as an exception, so callers
      // never see a return of 0.
      if (result == 0)
      {
        throw new StoredProcedureArgumentException("CreateUserLogging");
      }
      else
      {
        return result;
      }
    }

    /// <summary>
    /// Update user logging information in the database
    /// </summary>
    /// <param name="userAuditID">The users userAuditID, used to set the userauditidparam</param>
    /// <param name="userJID">This is the user jid to be stored in the database</param>
    /// <param name="userPropertyName">The name of the user property that was changed</param>
    /// <param name="userPropertyNewValue">The value of the user property after the change</param>
    /// <param name="userPropertyOriginalValue">The value of the user property prior to the change</param>
    /// <param name="dateChanged">The date the change occured</param>
    /// <param name="authorizedUserJID">The jid of the user that preformed the action</param>
    /// <returns>The number of rows affected.</returns>
    public static int UpdateUserLogging(int userAuditID, string userJID, string userPropertyName, string userPropertyNewValue, string userPropertyOriginalValue, DateTime dateChanged, string authorizedUserJID)
    {
      // The trace message uses the audit id, not the jid, because the id identifies the row being
      // changed.
      if (WTrace.TraceEnabled)
        WTrace.TraceVerbose(TRACE_CATEGORY_UserLogging, _myType, string.Format("Updating user logging for: {0}", userAuditID));

      // Same size limits as on create, so a record that could be created can also be updated with
      // the same values.
      DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);
      DataAccessHelper.ValidateParameterSize("userPropertyName", userPropertyName, 100);
      DataAccessHelper.ValidateParameterSize("userPropertyNewValue", userPropertyNewValue, 500);
      DataAccessHelper.ValidateParameterSize("userPropertyOriginalValue", userPropertyOriginalValue, 500);
      DataAccessHelper.ValidateParameterSize("authorizedUserJID", authorizedUserJID, 200);

      // build up the collection of parameters
      IDataParameter returnValueParameter = daHelper.GetReturnValueParameter();
      // The audit id selects the row to change; it is an Int32 and has no size check.
      IDataParameter userAuditIDParam = daHelper.GetInputParameter(
          "@pUserAuditID",
          DbType.Int32,
          userAuditID);
      // The name of this parameter differs from the one used on create and read; it has to match
      // what the update procedure declares on each engine.
      IDataParameter userjidparam = daHelper.GetInputParameter(
          "@pUserID",
          DbType.String,
          userJID);
      IDataParameter userPropertyNameParam = daHelper.GetInputParameter(
          "@pUserPropertyName",
          DbType.String,
          userPropertyName);
      IDataParameter userPropertyNewValueParam = daHelper.GetInputParameter(
          "@pUserPropertyNewValue",
          DbType.String,
          userPropertyNewValue);
      IDataParameter userPropertyOriginalValueParam = daHelper.GetInputParameter(
          "@pUserPropertyOriginalValue",
          DbType.String,
          userPropertyOriginalValue);
      IDataParameter dateChangedParam = daHelper.GetInputParameter(
          "@pDateChanged",
          DbType.DateTime,
          dateChanged);
      IDataParameter authorizedUserJIDParam = daHelper.GetInputParameter(
          "@pAuthorizedUserJID",
          DbType.String,
          authorizedUserJID);

      // The argument order matches the order the parameters were built in: return value, audit id,
      // then the same fields as on create.
      int result = daHelper.ExecuteNonQuery(GetStoredProcName("UpdateUserLogging"), returnValueParameter, userAuditIDParam, userjidparam, userPropertyNameParam, userPropertyNewValueParam,
                                            userPropertyOriginalValueParam, dateChangedParam, authorizedUserJIDParam);

      // Zero rows means no record had the given audit id, and that is raised as an exception
      // rather than returned.
      if (result == 0)
      {
        throw new StoredProcedureArgumentException("UpdateUserLogging");
      }
      else
      {
        return result;
      }
    }

    /// <summary>
    /// Deletes user logging information from the database
    /// </summary>
    /// <param name="userAuditID">The users userAuditID, used to set the userAuditIDParam</param>
    /// <returns>The number of rows affected.</returns>
    public static int DeleteUserLogging(int userAuditID)
    {
      // Delete takes only the audit id, so nothing needs a size check.
      if (WTrace.TraceEnabled)
        WTrace.TraceVerbose(TRACE_CATEGORY_UserLogging, _myType, string.Format("Deleting user logging for: {0}", userAuditID));

      // The return-value parameter comes first, as in the other calls to the helper.
      IDataParameter returnValueParameter = daHelper.GetReturnValueParameter();
      IDataParameter userAuditIDParam = daHelper.GetInputParameter(
          "@pUserAuditID",
          DbType.Int32,
          userAuditID);

      // Zero rows, for example for an id that was already deleted, throws instead of returning 0.
      int result = daHelper.ExecuteNonQuery(GetStoredProcName("DeleteUserLogging"), returnValueParameter, userAuditIDParam);
      if (result == 0)
      {
        throw new StoredProcedureArgumentException("DeleteUserLogging");
      }
      else
      {
        return result;
      }
    }

    /// <summary>
    /// Read user logging information from the database by the user audit id
    /// </summary>
    /// <param name="userAuditID">The user audit id to search for</param>
    /// <returns>A dataset of user logging records</returns>
    public static DataSet ReadUserLoggingByID(int userAuditID)
    {
      // Reads do not throw when nothing matches; an empty table is returned instead.
      if (WTrace.TraceEnabled)
        WTrace.TraceVerbose(TRACE_CATEGORY_UserLogging, _myType, string.Format("Reading user logging for userAuditId: {0}", userAuditID));

      // The helper reports the row count through this variable, but the method does not use it.
      int rowCount = 0;

      // create and execute the stored procedure
      IDataParameter returnValue = daHelper.GetReturnValueParameter();
      IDataParameter userAuditIdParam = daHelper.GetInputParameter(
          "@pUserAuditID",
          DbType.Int32,
          userAuditID);
      // This cursor output is what lets engines that return result sets through a ref cursor, such
      // as Oracle, hand back the rows. Other engines can ignore it.
      IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

      // The helper is expected to return a DataSet with at least one table, because Tables[0] is
      // renamed below without a check.
      DataSet results = daHelper.ExecuteDataset(GetStoredProcName("ReadUserLoggingByID"), ref rowCount, returnValue, userAuditIdParam, datasetCursor);

      // setup dataset and datatable name
      results.DataSetName = "UserLoggingRecords";
      // The fixed DataSet and table names give callers stable names, for example in XML written
      // from the DataSet, whatever engine produced the rows.
      results.Tables[0].TableName = "UserLogging";

      return results;
    }

    /// <summary>
    /// Read user logging information from the database by the user jid
    /// </summary>
    /// <param name="userJID">The jid of the user to search for</param>
    /// <returns>A dataset of user logging records</returns>
    public static DataSet ReadUserLoggingByUserJID(string userJID)
    {
      if (WTrace.TraceEnabled)
        WTrace.TraceVerbose(TRACE_CATEGORY_UserLogging, _myType, string.Format("Reading user logging records for: {0}", userJID));

      // The same 200-character jid limit as on create, so a jid that was stored can always be
      // searched for.
      DataAccessHelper.ValidateParameterSize("userJID", userJID, 200);

      int rowCount = 0;

      // create and execute the stored procedure
      IDataParameter returnValue = daHelper.GetReturnValueParameter();
      IDataParameter userJIDParam = daHelper.GetInputParameter(
          "@pUserJID",
          DbType.String,
          userJID);
      // Same cursor parameter as the read by id, for engines that return rows through an output
      // cursor.
      IDataParameter datasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

      DataSet results = daHelper.ExecuteDataset(GetStoredProcName("ReadUserLoggingByUserJID"), ref rowCount, returnValue, userJIDParam, datasetCursor);

      // setup dataset and datatable name
      results.DataSetName = "UserLoggingRecords";
      // The table name matches ReadUserLoggingByID, so both reads produce the same shape.
      results.Tables[0].TableName = "UserLogging";

      return results;
    }

    /// <summary>
    /// Maps a method name to the stored procedure name for the current engine. An unknown method
    /// name returns an empty string, and an unsupported engine throws.
    /// </summary>
    private static string GetStoredProcName(string methodName)
    {
      // The engine type is read once, so both switches below decide on the same value.
      DataSourcesEnum dataSourceType = daHelperType;
      string schemaName = string.Empty;

      // Only SQL Server names get the "dbo." schema prefix. The other engines use the bare
      // procedure name, or a package-qualified name on Oracle.
      switch (dataSourceType)
      {
        case DataSourcesEnum.MSSQLServer:
          schemaName = "dbo.";
          break;
        default:
          schemaName = string.Empty;
          break;
      }

      // SQL Server, PostgreSQL and MySQL share one set of names and differ only by the schema
      // prefix set above.
      switch (dataSourceType)
      {
        case DataSourcesEnum.MSSQLServer:
        case DataSourcesEnum.PostgreSQL: //UserLogging stored procedures were merged
        case DataSourcesEnum.MySQL:   //UserLogging stored procedures were merged               
          switch (methodName)
          {
            case "CreateUserLogging":
              // The create method maps to an Insert procedure, not a Create one.
              return schemaName + "PRC_InsertUserLogging";
            case "UpdateUserLogging":
              return schemaName + "PRC_UpdateUserLogging";
            case "DeleteUserLogging":
              return schemaName + "PRC_DeleteUserLogging";
            case "ReadUserLoggingByID":
              return schemaName + "PRC_ReadUserLoggingByID";
            case "ReadUserLoggingByUserJID":
              return schemaName + "PRC_ReadUserLoggingByUserJID";
            default:
              return string.Empty;
          }
        // Oracle names are package-qualified and use shortened forms (Ins, Upd, Del, ByUser), so
        // they cannot share the list above.
        case DataSourcesEnum.Oracle:
          switch (methodName)
          {
            case "CreateUserLogging":
              return "PKG_USER_LOGGING_PROCS.PRC_InsUserLogging";
            case "UpdateUserLogging":
              return "PKG_USER_LOGGING_PROCS.PRC_UpdUserLogging";
            case "DeleteUserLogging":
              return "PKG_USER_LOGGING_PROCS.PRC_DelUserLogging";
            case "ReadUserLoggingByID":
              return "PKG_USER_LOGGING_PROCS.PRC_ReadUserLoggingByID";
            case "ReadUserLoggingByUserJID":
              return "PKG_USER_LOGGING_PROCS.PRC_ReadUserLoggingByUser";
            default:
              return string.Empty;
          }
        // Any engine not listed throws here, before a procedure is ever run.
        default:
          // The method name is passed to the exception so the failing call can be identified.
          throw new InvalidDataSourceException(methodName);
      }
    }

    #endregion
  }
}
