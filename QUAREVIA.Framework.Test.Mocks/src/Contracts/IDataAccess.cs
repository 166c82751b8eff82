using System.Data;
using System.Data.Common;

namespace QUAREVIA.Framework.Service.DataAccessContract
{
	public interface IDataAccess
	{
		/// <summary>
		/// There are two ExecuteReader forms: one by stored procedure name, one with an explicit
		/// CommandType and SQL text.
		/// </summary>
		IDataReader ExecuteReader(string spName, DbParameter[] parameterValues = null, int? commandTimeout = null);
		IDataReader ExecuteReader(CommandType type, string sqlText, DbParameter[] parameterValues = null, int? commandTimeout = null);
		int ExecuteNonQuery(string spName, DbParameter[] parameterValues);
		object ExecuteScalar(string spName, DbParameter[] parameterValues);
		IDbConnection CreateConnection();
		void ExecuteBulkCopy(DataTable dataTable, string destinationTableName, int timeout = 0);
		bool IsDBConnected();
	}
}
