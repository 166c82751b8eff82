/*
 * An IDataAccess implementation that runs real commands against SQL Server through the SqlHelper
 * application block. Each command method converts the DbParameter array to SqlParameter, passing
 * an empty array when it is null. SQL errors are logged with the procedure name or SQL text and
 * rethrown, apart from one message in ExecuteNonQuery. The non-query, scalar and bulk-copy calls
 * open their own connection through createSqlConnection and dispose it afterwards. The reader
 * calls hand the connection string to SqlHelper instead. createSqlConnection records whether the
 * last open succeeded, and IsDBConnected reports that flag.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Service.DataAccessContract;
using Microsoft.ApplicationBlocks.Data;

namespace QUAREVIA.Framework.Test.Mocks.MockDataAccess
{
  [ExcludeFromCodeCoverage]
  public class TestingDataAccessImpl : IDataAccess
  {
    public TestingDataAccessImpl(string connStr)
    {
      _connectionString = connStr;
    }

    public IDataReader ExecuteReader(string spName, DbParameter[] parameterValues = null, int? commandTimeout = null)
    {
      try
      {
        // No connection is opened here, so reader calls never update
        // _isLastTimeConnectionSuccessed.
        return SqlHelper.ExecuteReader(
          _connectionString,
          CommandType.StoredProcedure,
          spName,
          (parameterValues != null
            ? Array.ConvertAll(parameterValues, parameter => (SqlParameter)parameter)
            : new SqlParameter[] {}));
      }
      catch (SqlException sqlEx)
      {
        Log.Error(sqlEx, "Error occurred while executing stored procedure '{0}'", spName);
        throw sqlEx;
      }
    }

    public IDataReader ExecuteReader(CommandType type, string sqlText, DbParameter[] parameterValues = null, int? commandTimeout = null)
    {
      try
      {
        return SqlHelper.ExecuteReader(
          _connectionString,
          type,
          sqlText,
          (parameterValues != null
            ? Array.ConvertAll(parameterValues, parameter => (SqlParameter)parameter)
            : new SqlParameter[] {}));
      }
      catch (SqlException sqlEx)
      {
        Log.Error(sqlEx, "Error occurred while executing sql '{0}'", sqlText);
        throw sqlEx;
      }
    }

    public int ExecuteNonQuery(string spName, DbParameter[] parameterValues)
    {
      try
      {
        // The using block disposes the connection once SqlHelper returns. An open failure that is
        // a SqlException is handled below like a command failure.
        using (var sqlConnection = createSqlConnection())
        {
          return SqlHelper.ExecuteNonQuery(
            sqlConnection,
            CommandType.StoredProcedure,
            spName,
            (parameterValues != null
              ? Array.ConvertAll(parameterValues, parameter => (SqlParameter) parameter)
              : new SqlParameter[] {}));
        }
      }
      catch (SqlException sqlEx)
      {
        const string newsGetHeadlineKeyStoryKeyExceptionMessage =
          "News_GetHeadlineKey_StoryKey failed with return code of -1: No HeadlineKey found.";
        // For this one stored-procedure message, callers see a NullReferenceException with the
        // same text instead of a SqlException. Nothing is logged in that case.
        if (sqlEx.Message.Contains(newsGetHeadlineKeyStoryKeyExceptionMessage))
        {
          throw new NullReferenceException(sqlEx.Message);
        }

        Log.Error(sqlEx, "Error occurred while executing stored procedure '{0}'", spName);
        throw sqlEx;
      }
    }

    public object ExecuteScalar(string spName, DbParameter[] parameterValues)
    {
      try
      {
        using (var sqlConnection = createSqlConnection())
        {
          return SqlHelper.ExecuteScalar(
            sqlConnection,
            CommandType.StoredProcedure,
            spName,
            (parameterValues != null
              ? Array.ConvertAll(parameterValues, parameter => (SqlParameter) parameter)
              : new SqlParameter[] {}));
        }
      }
      catch (SqlException sqlEx)
      {
        Log.Error(sqlEx, "Error occurred while executing stored procedure '{0}'", spName);
        throw sqlEx;
      }
    }

    public IDbConnection CreateConnection()
    {
      return createSqlConnection();
    }

    private SqlConnection createSqlConnection()
    {
      try
      {
        var connection = new SqlConnection(_connectionString);
        connection.Open();
        // Set on every open attempt, so the flag reflects only the most recent one. It stays false
        // until the first attempt.
        _isLastTimeConnectionSuccessed = true;
        return connection;
      }
      catch (Exception)
      {
        _isLastTimeConnectionSuccessed = false;
        throw;
      }
    }


    public void ExecuteBulkCopy(DataTable dataTable, string destinationTableName, int timeout = 0)
    {
      // Zero keeps SqlBulkCopy's own default timeout, while a positive value such as 60 replaces
      // it.
      QUAREVIAUtils.VerifyArgument(timeout >= 0, "timeout shall not be less then zero");

      try
      {
        using (var destinationConnection = createSqlConnection())
        {
          var bulkCopy = new SqlBulkCopy(destinationConnection);
          bulkCopy.DestinationTableName = destinationTableName;
          bulkCopy.BulkCopyTimeout = timeout > 0 ? timeout : bulkCopy.BulkCopyTimeout;
          bulkCopy.WriteToServer(dataTable);
        }
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Error occurred while executing bulk copy into table '{0}'", destinationTableName);
        throw ex;
      }
    }

    public bool IsDBConnected()
    {
      return _isLastTimeConnectionSuccessed;
    }


    public string ConnectionString { get { return _connectionString; } }
    private readonly string _connectionString;
    private bool _isLastTimeConnectionSuccessed;
  }
}
