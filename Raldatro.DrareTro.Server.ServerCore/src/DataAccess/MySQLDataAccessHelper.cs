using System;
using System.Data;

using MySql.Data.MySqlClient;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	/// <summary>
	/// Provides the methods to access a MySql database.
	/// </summary>
	[Traceable(TraceLevel.High)]
	public class MySQLDataAccessHelper : DataAccessHelper
	{
		private const string TraceCategory = "MySQLDataAccessHelper";

		/// <summary>
		/// Constructs a new instance of the object.
		/// </summary>
		public MySQLDataAccessHelper()
		{ }

		/// <summary>
		/// Constructs a new instance of the object using the supplied
		/// connection string.
		/// </summary>
		/// <param name="connectionString">The database connection string.</param>
		public MySQLDataAccessHelper(string connectionString) : base(connectionString)
		{ }

		/// <summary>
		/// Gets a connection object with the specified connection string.
		/// </summary>
		/// <param name="connectionString">The database connection string.</param>
		/// <returns>The connection object.</returns>
		public override IDbConnection GetConnection(string connectionString)
		{
			return new MySqlConnection(connectionString);
		}

		/// <summary>
		/// Gets a MySQL data adapter instance.
		/// </summary>
		/// <returns>The data adapter object.</returns>
		public override System.Data.IDbDataAdapter GetDataAdapter()
		{
			return new MySqlDataAdapter();
		}

		/// <summary>
		/// Gets a MySql parameter instance.
		/// </summary>
		/// <returns>The MySql parameter.</returns>
		public override IDataParameter GetParameter()
		{
			return new MySqlParameter();
		}

		/// <summary>
		/// Gets a MySQL parameter instance for the database return value.
		/// </summary>
		/// <returns>The MySQL parameter instance.</returns>
		public override IDataParameter GetReturnValueParameter()
		{
			IDataParameter retVal = this.GetParameter();
			retVal.ParameterName = "pReturnVal";
			retVal.Direction = ParameterDirection.Output;
			retVal.DbType = DbType.Int32;
			return retVal;
		}

		/// <summary>
		/// Gets a MySql parameter for use in large object operations.
		/// </summary>
		/// <param name="cmd">The command object for the operation.</param>
		/// <param name="p">A pre-configured supplementary parameter object.</param>
		/// <returns>The configured MySql parameter.</returns>
		protected override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
		{
			return p;
		}

		/// <summary>
		/// Gets an empty array of MySql parameters of the specified size.
		/// </summary>
		/// <param name="size">The number of elements in the array that should be created.</param>
		/// <returns>The configured array.</returns>
		protected override IDataParameter[] GetDataParameters(int size)
		{
			return new MySqlParameter[size];
		}

		/// <summary>
		/// Cleans the SQL parameter syntax.
		/// </summary>
		/// <param name="cmd">The IDbCommand that contains the SQL statement.</param>
		public override void CleanParameterSyntax(System.Data.IDbCommand cmd)
		{
			// ** Entry Trace ***********
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TraceCategory, _type, "Cleaning Parameter Syntax");
			// **************************
			// The text of a command is left as it is: MySql binds its "@pId" markers itself, and
			// an "@" inside a string literal stays part of the literal.
			if (cmd.Parameters.Count > 0)
			{
				foreach (MySqlParameter param in cmd.Parameters)
				{
					// Parameter names lose their "@", so "@pId" is bound as "pId": the name of a
					// procedure's argument, to which MySql also binds a "@pId" marker in the text.
					param.ParameterName = param.ParameterName.Replace("@", "");
				}
			}
		}

		/// <summary>
		/// Discovers a stored procedure's parameters to create the corresponding parameter objects for use in executing the command.
		/// </summary>
		/// <param name="cmd">The IDbCommand for which parameters should be discovered for.</param>
		public override void DeriveParameters(System.Data.IDbCommand cmd)
		{
			// ** Entry Trace ***********
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TraceCategory, _type, "Deriving Parameters from Database");
			// **************************
			bool mustCloseConnection = false;

			if (!(cmd is MySqlCommand))
			{
				throw new ArgumentException("The command provided is not a MySqlCommand instance.", "cmd");
			}

			// The connection is opened here only if the caller left it closed, and only then is it
			// closed again afterwards.
			if (cmd.Connection.State != ConnectionState.Open)
			{
				cmd.Connection.Open();
				// Sets the MySql connection optoins for the client...
				this.SetClientConnectionOptions(cmd.Connection);
				mustCloseConnection = true;
			}

			// DeriveParameters needs an open connection, because it reads the procedure's
			// parameter list from the server.
			MySqlCommandBuilder.DeriveParameters((MySqlCommand)cmd);

			if (mustCloseConnection)
			{
				cmd.Connection.Close();
			}
		}

		/// <summary>
		/// Processes the exception that has occurred from a DataAccessHelper method call.
		/// </summary>
		/// <param name="ex">The exception that has occurred.</param>
		public override void ProcessException(Exception ex)
		{
			if (ex is MySqlException)
			{
				MySqlException mySqlException = (MySqlException)ex;
				// Only error 2627 is mapped to DuplicateKeyException; every other MySqlException
				// is rethrown unchanged.
				switch (mySqlException.Number)
				{
					// Throw Exception for Duplicate Key records.
					case (2627):	// Duplicate Values for Unique Key or Primary Key
						throw new DuplicateKeyException(ex.Message, ex);
					default:
						break;
				}
			}
			// Throw exception back out if no custom handling has been ...
			throw ex;
		}

		/// <summary>
		/// Attaches the parameters to the supplied IDbCommand instance.
		/// </summary>
		/// <param name="cmd">The IDbCommand that already contains the SQL statement.</param>
		/// <param name="cmdParams">The parameters to be applied to the command.</param>
		protected override void AttachParameters(IDbCommand cmd, IDataParameter[] cmdParams)
		{
			// ** Entry Trace ***********
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TraceCategory, _type, "Attaching MySqlCommand Parameters");
			// **************************
			if (cmd == null)
			{
				throw new ArgumentNullException("command");
			}
			if (!(cmd is MySqlCommand))
			{
				throw new ArgumentException("The command provided is not an MySqlCommand instance.", "cmd");
			}

			// A null parameter array is allowed and leaves the command with no parameters.
			if (cmdParams != null)
			{
				foreach (IDataParameter parm in cmdParams)
				{
					// Every element must be a MySqlParameter; any other IDataParameter makes this
					// cast throw InvalidCastException.
					MySqlParameter mParm = (MySqlParameter)parm;
					// Null entries in the array are skipped.
					if (mParm != null)
					{
						// Check for derived output value with no value assigned
						if ((mParm.Direction == ParameterDirection.InputOutput ||
							 mParm.Direction == ParameterDirection.Output ||
							 mParm.Direction == ParameterDirection.ReturnValue) &&
							(mParm.Value == null))
						{
							// Output-type parameters with no value are sent as DBNull, so the
							// provider receives an explicit null value.
							mParm.Value = DBNull.Value;
						}

						// Binary parameters go through GetLobParameter; for MySQL that hook
						// returns the parameter unchanged.
						if (mParm.DbType == DbType.Binary)
						{
							cmd.Parameters.Add(this.GetLobParameter(cmd, mParm));
						}
						else
						{
							cmd.Parameters.Add(mParm);
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the client connection options for the MySql connection.
		/// </summary>
		/// <param name="cn">The MySql IDbConnection instance to set the connection options on.</param>
		protected override void SetClientConnectionOptions(IDbConnection cn)
		{
			// ** Entry Trace ***********
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(TraceCategory, _type, "Setting Client Connection Options");
			// **************************
			if (cn == null)
			{
				throw new ArgumentNullException("The connection provided is not initialized.");
			}
			if (!(cn is MySqlConnection))
			{
				throw new ArgumentException("The connection provided is not an MySqlConnection instance.", "cn");
			}
			// The SET SESSION statement below applies to the open session, so a closed connection
			// is rejected.
			if (cn.State != ConnectionState.Open)
			{
				throw new ArgumentException("The connection provided must already be open.", "cn");
			}

			// sql_mode is set per session, so it has to be reapplied on every newly opened
			// connection.
			string cmdText = "SET SESSION sql_mode='" + CLIENT_CONNECTION_OPTIONS + "'";

			try
			{
				MySqlCommand cmd = new MySqlCommand(cmdText, (MySqlConnection)cn);
				cmd.CommandType = CommandType.Text;

				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				// Any failure, including a server that rejects one of the listed modes, is wrapped
				// with this message.
				throw new Exception("Unable to set Client Connection Options.", ex);
			}
		}

		#region ExecuteDataset, ExecuteNonQuery, and ExecuteReader Overrides
		/// <summary>
		/// This methods adds deadlock retry attempts to the standard ExecuteDataset method.
		/// </summary>
		/// <returns>A DataSet result.</returns>
		public override DataSet ExecuteDataset(System.Data.IDbCommand cmd, ref int returnValue)
		{
			try
			{
				// A deadlock error (1205) is retried exactly once; if the retry also fails, its
				// exception reaches the caller.
				return base.ExecuteDataset(cmd, ref returnValue);
			}
			catch (MySqlException msEx)
			{
				// if we are dealing with a deadlock issue...
				if (msEx.Number == DEADLOCK_ERROR)
				{
					// We will simply try to execute the command again - because of the
					// nature of procedures with deadlock error, they did not commit any
					// new data.
					return base.ExecuteDataset(cmd, ref returnValue);
				}
				else
				{
					// "throw msEx" resets the stack trace, unlike the bare "throw" in
					// ExecuteReader.
					throw msEx;
				}
			}
		}

		/// <summary>
		/// This methods adds deadlock retry attempts to the standard ExecuteNonQuery method.
		/// </summary>
		/// <returns>The number of rows affected by the Non-Query command.</returns>
		public override int ExecuteNonQuery(System.Data.IDbCommand cmd)
		{
			try
			{
				// Same single retry on deadlock as ExecuteDataset; any other MySqlException is
				// rethrown.
				return ReturnValue(cmd, base.ExecuteNonQuery(cmd));
			}
			catch (MySqlException msEx)
			{
				// if we are dealing with a deadlock issue...
				if (msEx.Number == DEADLOCK_ERROR)
				{
					// We will simply try to execute the command again - because of the
					// nature of procedures with deadlock error, they did not commit any
					// new data.
					return ReturnValue(cmd, base.ExecuteNonQuery(cmd));
				}
				else
				{
					throw msEx;
				}
			}
		}
	
		private static int ReturnValue(System.Data.IDbCommand cmd, int rowsAffected)
		{
			object value = cmd.Parameters.Contains("pReturnVal") ? ((IDataParameter)cmd.Parameters["pReturnVal"]).Value : null;
			return value == null || value == DBNull.Value ? rowsAffected : Convert.ToInt32(value);
		}

		/// <summary>
		/// This methods adds deadlock retry attempts to the standard ExecuteReader method.
		/// </summary>
		/// <returns>A data reader result.</returns>
		protected override System.Data.IDataReader ExecuteReader(System.Data.IDbCommand cmd, DataAccessConnectionOwnership connectionOwnership)
		{
			try
			{
				// Same single retry on deadlock; connection ownership is passed through unchanged
				// on the retry.
				return base.ExecuteReader(cmd, connectionOwnership);
			}
			catch (MySqlException msEx)
			{
				// if we are dealing with a deadlock issue...
				if (msEx.Number == DEADLOCK_ERROR)
				{
					// We will simply try to execute the command again - because of the
					// nature of procedures with deadlock error, they did not commit any
					// new data.
					return base.ExecuteReader(cmd, connectionOwnership);
				}
				else
				{
					throw;
				}
			}
		}
		#endregion

		/// <summary>
		/// Error number checked by the Execute overrides to decide whether to retry once.
		/// </summary>
		public const int DEADLOCK_ERROR = 1205;

		/// <summary>
		/// Joined into the SET SESSION sql_mode statement in SetClientConnectionOptions; every mode
		/// named here must be known to the server.
		/// </summary>
		private const string CLIENT_CONNECTION_OPTIONS = "STRICT_TRANS_TABLES,STRICT_ALL_TABLES,NO_ZERO_IN_DATE,NO_ZERO_DATE,ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_AUTO_VALUE_ON_ZERO,NO_ENGINE_SUBSTITUTION,PIPES_AS_CONCAT";

		private System.Type _type = typeof(MySQLDataAccessHelper);
	}
}
