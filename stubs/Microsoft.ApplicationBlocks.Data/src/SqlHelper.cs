// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (Data Access Application Block), on System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
	public static class SqlHelper
	{
		public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			var connection = new SqlConnection(connectionString);
			connection.Open();
			try
			{
				return createCommand(connection, commandType, commandText, commandParameters).ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				connection.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Unlike the block's SqlHelper, a closed connection is not opened here, so the call
		/// throws.
		/// </summary>
		public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (var command = createCommand(connection, commandType, commandText, commandParameters))
				return command.ExecuteNonQuery();
		}

		public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (var command = createCommand(connection, commandType, commandText, commandParameters))
				return command.ExecuteScalar();
		}

		private static SqlCommand createCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
		{
			var command = new SqlCommand(commandText, connection) { CommandType = commandType };
			if (commandParameters != null)
				command.Parameters.AddRange(commandParameters);
			return command;
		}
	}
}
