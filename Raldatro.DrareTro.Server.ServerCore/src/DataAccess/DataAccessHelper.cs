using System;
using System.Data;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	/// <summary>
	/// Decides who closes the connection behind a returned reader: Internal means closing the
	/// reader closes it, External leaves it to the caller.
	/// </summary>
	public enum DataAccessConnectionOwnership
	{
		Internal,
		External
	}

	/// <summary>
	/// Provider-neutral base; subclasses supply connections, adapters, parameters and exception
	/// handling. Every execute path that catches calls ProcessException and then rethrows.
	/// </summary>
	public abstract class DataAccessHelper
	{
		public enum DataSourceVersionsEnum
		{
			MSSQLServer2000,
			MSSQLServer2005,
			Oracle9i,
			Oracle10g,
			PostgreSQL80,
			MySQL50,
			OleDB,
			ODBC,
			Other
		}

		private string _connectionString;
		/// <summary>
		/// Stays Other until a caller sets DBVersion.
		/// </summary>
		private DataSourceVersionsEnum _dbVersion = DataSourceVersionsEnum.Other;

		protected DataAccessHelper()
		{
		}

		protected DataAccessHelper(string connectionString)
		{
			_connectionString = connectionString;
		}

		public string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}

		public DataSourceVersionsEnum DBVersion
		{
			get { return _dbVersion; }
			set { _dbVersion = value; }
		}

		#region Provider members
		public abstract IDbConnection GetConnection(string connectionString);
		public abstract IDbDataAdapter GetDataAdapter();
		public abstract IDataParameter GetParameter();
		protected abstract IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p);
		protected abstract IDataParameter[] GetDataParameters(int size);
		public abstract void CleanParameterSyntax(IDbCommand cmd);
		public abstract void DeriveParameters(IDbCommand cmd);

		public abstract void ProcessException(Exception ex);

		protected virtual void SetClientConnectionOptions(IDbConnection cn)
		{
		}

		protected virtual void ClearCommand(IDbCommand cmd)
		{
		}
		#endregion

		#region Parameters
		public virtual IDataParameter GetInputParameter(string name, DbType dbType, object value)
		{
			return GetInputParameter(name, dbType, value, false);
		}

		public virtual IDataParameter GetInputParameter(string name, DbType dbType, object value, bool largeString)
		{
			IDataParameter p = GetParameter();
			p.ParameterName = name;
			p.Direction = ParameterDirection.Input;
			p.DbType = dbType;
			p.Value = value;
			return p;
		}

		public virtual IDataParameter GetOutputParameter(string name, DbType dbType)
		{
			IDataParameter p = GetParameter();
			p.ParameterName = name;
			p.Direction = ParameterDirection.Output;
			p.DbType = dbType;
			return p;
		}

		public virtual IDataParameter GetReturnValueParameter()
		{
			IDataParameter p = GetParameter();
			p.ParameterName = "@ReturnValue";
			p.Direction = ParameterDirection.ReturnValue;
			p.DbType = DbType.Int32;
			return p;
		}

		/// <summary>
		/// The base returns null, and AttachParameters skips null entries, so on providers that do
		/// not override this it adds nothing.
		/// </summary>
		public virtual IDataParameter GetOutputParameterForDataset(string name)
		{
			return null;
		}

		protected virtual void AttachParameters(IDbCommand cmd, IDataParameter[] cmdParams)
		{
			if (cmd == null)
			{
				throw new ArgumentNullException("cmd");
			}
			if (cmdParams == null)
			{
				return;
			}
			foreach (IDataParameter p in cmdParams)
			{
				// Null entries are skipped, so callers may pass optional parameters as null.
				if (p == null)
				{
					continue;
				}
				// Output, InputOutput and ReturnValue parameters with no value get DBNull; Input
				// parameters are added with their value as given.
				if (p.Direction != ParameterDirection.Input && p.Value == null)
				{
					p.Value = DBNull.Value;
				}
				// Binary parameters are replaced by whatever GetLobParameter returns for this
				// command.
				cmd.Parameters.Add(p.DbType == DbType.Binary ? GetLobParameter(cmd, p) : p);
			}
		}

		public static void ValidateParameterSize(string parameterName, string value, int maxSize)
		{
			// Null always passes; e.g. "abc" with maxSize 2 throws with actual size 3.
			if (value != null && value.Length > maxSize)
			{
				throw new ParameterOverflowException(parameterName, maxSize, value.Length);
			}
		}

		public static void ValidateMultiParameterSize(string parameterName1, string parameterName2, string value1, string value2, int maxSize)
		{
			// Nulls count as 0; e.g. lengths 30 and 25 against 50 give 55 and throw, naming "A,B".
			int size = (value1 == null ? 0 : value1.Length) + (value2 == null ? 0 : value2.Length);
			if (size > maxSize)
			{
				throw new ParameterOverflowException(parameterName1 + "," + parameterName2, maxSize, size);
			}
		}

		public static void ValidateMultiParameterSize(string parameterName1, string parameterName2, string parameterName3, string value1, string value2, string value3, int maxSize)
		{
			// Folds the first two into one, joining names with a comma and concatenating values;
			// e.g. lengths 10, 20 and 30 against 50 give 60, naming "A,B,C".
			ValidateMultiParameterSize(parameterName1 + "," + parameterName2, parameterName3, (value1 ?? "") + value2, value3, maxSize);
		}

		public static bool GetNullableBooleanValue(DataRow row, string columnName)
		{
			object value = row[columnName];
			// True only for a value that converts to true; null and DBNull read as false.
			return value != null && value != DBNull.Value && Convert.ToBoolean(value);
		}
		#endregion

		#region Commands
		private IDbCommand PrepareCommand(IDbConnection cn, IDbTransaction transaction, CommandType cmdType, string cmdText, IDataParameter[] cmdParams)
		{
			IDbCommand cmd = cn.CreateCommand();
			cmd.CommandType = cmdType;
			cmd.CommandText = cmdText;
			// Only the transaction overloads pass a transaction; connection-string paths pass
			// null.
			if (transaction != null)
			{
				cmd.Transaction = transaction;
			}
			AttachParameters(cmd, cmdParams);
			// Runs after AttachParameters so it sees the full parameter list.
			CleanParameterSyntax(cmd);
			return cmd;
		}

		private IDbConnection OpenConnection(string connectionString)
		{
			// An empty string is rejected the same way as null.
			if (connectionString == null || connectionString.Length == 0)
			{
				throw new ArgumentNullException("connectionString");
			}
			IDbConnection cn = GetConnection(connectionString);
			// Client options are applied only once the connection is open.
			cn.Open();
			SetClientConnectionOptions(cn);
			return cn;
		}
		#endregion

		#region ExecuteDataset
		public virtual DataSet ExecuteDataset(IDbCommand cmd, ref int returnValue)
		{
			IDbDataAdapter da = GetDataAdapter();
			da.SelectCommand = cmd;
			DataSet ds = new DataSet();
			// returnValue gets the row count from Fill, not a procedure return code.
			returnValue = da.Fill(ds);
			// Runs only when Fill succeeds.
			ClearCommand(cmd);
			return ds;
		}

		public virtual DataSet ExecuteDataset(string connectionString, CommandType cmdType, string cmdText, ref int returnValue, params IDataParameter[] cmdParams)
		{
			// The using closes the connection after the DataSet is filled or on failure;
			// ProcessException runs while it is still open.
			using (IDbConnection cn = OpenConnection(connectionString))
			{
				try
				{
					return ExecuteDataset(PrepareCommand(cn, null, cmdType, cmdText, cmdParams), ref returnValue);
				}
				catch (Exception ex)
				{
					ProcessException(ex);
					// If ProcessException returns, the original exception propagates with its
					// stack trace.
					throw;
				}
			}
		}

		public virtual DataSet ExecuteDataset(IDbTransaction transaction, CommandType cmdType, string cmdText, ref int returnValue, params IDataParameter[] cmdParams)
		{
			try
			{
				// The transaction's connection is used as is; it is neither opened nor closed
				// here.
				return ExecuteDataset(PrepareCommand(transaction.Connection, transaction, cmdType, cmdText, cmdParams), ref returnValue);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
				throw;
			}
		}

		public DataSet ExecuteDataset(string spName, ref int returnValue, params IDataParameter[] cmdParams)
		{
			return ExecuteDataset(ConnectionString, CommandType.StoredProcedure, spName, ref returnValue, cmdParams);
		}
		#endregion

		#region ExecuteNonQuery
		public virtual int ExecuteNonQuery(IDbCommand cmd)
		{
			int rows = cmd.ExecuteNonQuery();
			ClearCommand(cmd);
			return rows;
		}

		public virtual int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params IDataParameter[] cmdParams)
		{
			using (IDbConnection cn = OpenConnection(connectionString))
			{
				try
				{
					return ExecuteNonQuery(PrepareCommand(cn, null, cmdType, cmdText, cmdParams));
				}
				catch (Exception ex)
				{
					ProcessException(ex);
					throw;
				}
			}
		}

		public int ExecuteNonQuery(string spName, params IDataParameter[] cmdParams)
		{
			return ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, spName, cmdParams);
		}
		#endregion

		#region ExecuteScalar
		public virtual object ExecuteScalar(IDbCommand cmd, ref int returnValue)
		{
			object value = cmd.ExecuteScalar();
			ClearCommand(cmd);
			return value;
		}
		#endregion

		#region ExecuteReader
		protected virtual IDataReader ExecuteReader(IDbCommand cmd, DataAccessConnectionOwnership connectionOwnership)
		{
			IDataReader reader = connectionOwnership == DataAccessConnectionOwnership.Internal
				? cmd.ExecuteReader(CommandBehavior.CloseConnection)
				: cmd.ExecuteReader();
			ClearCommand(cmd);
			return reader;
		}

		public virtual IDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params IDataParameter[] cmdParams)
		{
			// No using here: the connection must outlive this method, and the returned reader
			// closes it. Only a failure closes it here.
			IDbConnection cn = OpenConnection(connectionString);
			try
			{
				return ExecuteReader(PrepareCommand(cn, null, cmdType, cmdText, cmdParams), DataAccessConnectionOwnership.Internal);
			}
			catch (Exception ex)
			{
				cn.Close();
				ProcessException(ex);
				throw;
			}
		}

		public virtual IDataReader ExecuteReader(IDbTransaction transaction, CommandType cmdType, string cmdText, params IDataParameter[] cmdParams)
		{
			try
			{
				// External, so closing the reader leaves the transaction's connection open.
				return ExecuteReader(PrepareCommand(transaction.Connection, transaction, cmdType, cmdText, cmdParams), DataAccessConnectionOwnership.External);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
				throw;
			}
		}

		public IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParams)
		{
			return ExecuteReader(ConnectionString, cmdType, cmdText, cmdParams);
		}

		public IDataReader ExecuteReader(string spName, params IDataParameter[] cmdParams)
		{
			return ExecuteReader(ConnectionString, CommandType.StoredProcedure, spName, cmdParams);
		}
		#endregion
	}
}
