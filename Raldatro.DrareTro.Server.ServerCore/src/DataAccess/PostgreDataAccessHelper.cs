/*
 * Implements DataAccessHelper for PostgreSQL through Npgsql. The factory methods hand out Npgsql
 * connections, adapters and parameters, and CleanParameterSyntax and AttachParameters adjust those
 * parameters before a command runs. The execution overrides wrap the base methods and repeat a
 * call once when PostgreSQL reports a deadlock. ProcessException turns unique-key violations into
 * DuplicateKeyException. The overloads that take a connection string open their own connection and
 * begin a transaction, then hand both to the transaction-based overloads.
 */
namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
    using System;
    using System.Data;
    using Npgsql;
    using NpgsqlTypes;
    using Raldatro.Trace;

    [Traceable(TraceLevel.Verbose)]
    public class PostgreDataAccessHelper : DataAccessHelper
    {
        private const string TraceCategory = "PostgreDataAccessHelper";
        /// <summary>
        /// These are PostgreSQL SQLSTATE codes: 23505 is unique_violation and 40P01 is
        /// deadlock_detected. The methods below compare them against PostgresException.Code.
        /// </summary>
        private const string DUPLICATE_KEY_ERROR = "23505";
        private const string DEADLOCK_ERROR = "40P01";

        /// <summary>
        /// Passed with TraceCategory to each WTrace.TraceVerbose call in this class.
        /// </summary>
        private Type _type = typeof(PostgreDataAccessHelper);

        public PostgreDataAccessHelper()
        { }

        public PostgreDataAccessHelper(string connectionString)
        {
            // Sets the inherited ConnectionString. The parameterless constructor leaves it unset,
            // to be assigned later.
            this.ConnectionString = connectionString;
        }

        #region Data Access Layer Stubs

        public override IDbConnection GetConnection(string connectionString)
        {
            return new NpgsqlConnection(connectionString);
        }

        public override IDbDataAdapter GetDataAdapter()
        {
            return new NpgsqlDataAdapter();
        }

        public override IDataParameter GetParameter()
        {
            return new NpgsqlParameter();
        }

        public override IDataParameter GetInputParameter(string name, DbType dbType, object value)
        {
            // Defaults largeString to false, so a DbType.String parameter made here becomes
            // varchar.
            return this.GetInputParameter(name, dbType, value, false);
        }

        public override IDataParameter GetInputParameter(string name, DbType dbType, object value, bool largeString)
        {
            NpgsqlParameter param = (NpgsqlParameter)this.GetParameter();

            param.ParameterName = name;
            param.Direction = ParameterDirection.Input;
			param.DbType = dbType;
			// Only string parameters get an explicit Npgsql type: largeString true maps to text
			// and false to varchar. Other DbTypes keep the Npgsql type that follows from DbType.
			if (param.DbType == DbType.String)
			{
				if (largeString)
				{
					param.NpgsqlDbType = NpgsqlDbType.Text;
				}
				else
				{
					param.NpgsqlDbType = NpgsqlDbType.Varchar;
				}
			}
            param.Value = value;

            return param;
        }

        public override IDataParameter GetReturnValueParameter()
        {
            // Not currently supported.
            return null;
        }

        public override IDataParameter GetOutputParameter(string name, DbType dbType)
        {
            // Not currently supported.
            return null;
        }

        public override IDataParameter GetOutputParameterForDataset(string name)
        {
            // Not currently supported.
            return null;
        }

        protected override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
        {
            // This is only needed for Mysql, so this method can just return the passed in
            // parameter.
            return p;
        }

        #endregion

        /// <summary>
        /// The array slots start as null. AttachParameters skips null entries, so unfilled slots
        /// add nothing to the command.
        /// </summary>
        protected override IDataParameter[] GetDataParameters(int size)
        {
            return new NpgsqlParameter[size];
        }

        public override void CleanParameterSyntax(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, this._type, "Cleaning Parameter Syntax");
            }

            // The text of a command is left as it is: Npgsql binds its "@id" markers itself, and
            // an '@' inside a string literal stays part of the literal.
            if (cmd.Parameters.Count > 0)
            {
                // Each entry is cast to NpgsqlParameter, so a parameter of any other provider type
                // throws InvalidCastException here.
                foreach(NpgsqlParameter param in cmd.Parameters)
                {
                    // Strips every '@' from the name: for example, '@userId' becomes 'userId', and
                    // a name without '@' is unchanged.
                    param.ParameterName = param.ParameterName.Replace("@", "");
					// A parameter built by GetInputParameter with largeString true keeps its text
					// type through this pass. Every other string parameter ends up as varchar.
					if (param.DbType == DbType.String &&
						param.NpgsqlDbType != NpgsqlDbType.Text /* do not want to modify the type if we set it to Text for large strings */)
					{
						param.NpgsqlDbType = NpgsqlDbType.Varchar;
					}
                }

            }
        }

        public override void DeriveParameters(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, this._type, "Deriving Parameters from Database");
            }

            // isOpen records whether this method opened the connection itself. Only such a
            // connection is closed at the end; a connection the caller already had open stays
            // open.
            bool isOpen = false;

            // Checked before the casts below, so a wrong command type gives ArgumentException
            // rather than failing inside them.
            if (!(cmd is NpgsqlCommand))
            {
                throw new ArgumentException("The command provided is not an NpgsqlCommand instance.", "cmd");
            }

            if ((cmd as NpgsqlCommand).Connection.State != ConnectionState.Open)
            {
                (cmd as NpgsqlCommand).Connection.Open();
                isOpen = true;
            }

            // Npgsql asks the database for the routine's parameters and fills cmd.Parameters from
            // the answer, which needs the open connection ensured above.
            NpgsqlCommandBuilder.DeriveParameters((NpgsqlCommand)cmd);

            if (isOpen)
            {
                // When this method opened the connection and a transaction is attached to the
                // command, that transaction is committed before the connection is closed.
                if ((cmd as NpgsqlCommand).Transaction != null)
                {
                    cmd.Transaction.Commit();
                }
                (cmd as NpgsqlCommand).Connection.Close();
            }
        }

        /// <summary>
        /// Never returns normally; every path ends in a throw.
        /// </summary>
        public override void ProcessException(System.Exception ex)
        {
            if (ex is PostgresException)
            {
                PostgresException postgresException = (PostgresException)ex;
                // Only 23505 is translated, into DuplicateKeyException with the original kept as
                // the inner exception. Every other code, 40P01 included, and every non-Postgres
                // exception is rethrown as it is.
                switch (postgresException.Code)
                {
                    case DUPLICATE_KEY_ERROR:
                        throw new DuplicateKeyException(ex.Message, ex);

                    case DEADLOCK_ERROR:
                        throw ex;   // throw, base DataAccessHelper will try again
                }

                // was not one of the exceptions with seperate execution logic (above)
                throw ex;
            }

            // was not one of the exceptions with seperate execution logic (above)
            throw ex;

        }

        #region Base Methods intercepted for Error Handling

        protected override void AttachParameters(IDbCommand cmd, IDataParameter[] cmdParams)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, this._type, "Attaching NpgsqlCommand Parameters");
            }

            // Checks run in this order: a null command first (ArgumentNullException), then the
            // provider type.
            if (cmd == null)
            {
                throw new ArgumentNullException("command");
            }

            if (!(cmd is NpgsqlCommand))
            {
                throw new ArgumentException("The command provided is not an NpgsqlCommand instance.", "cmd");
            }

            // A null array adds nothing, and null entries inside a non-null array are skipped one
            // by one.
            if (cmdParams != null)
            {
                NpgsqlParameter param;

                foreach (IDataParameter p in cmdParams)
                {
                    param = (NpgsqlParameter)p;

                    if (param != null)
                    {
                        // Check for derived output value with no value assigned
                        if ((param.Direction == ParameterDirection.Output 
                            || param.Direction == ParameterDirection.ReturnValue 
                            || param.Direction == ParameterDirection.InputOutput) 
                            && (param.Value == null))
                        {
                            // Output, return-value and input-output parameters with no value get
                            // DBNull.Value before they are added, so the command carries an
                            // explicit database null.
                            param.Value = DBNull.Value;
                        }

                        // Binary parameters pass through GetLobParameter, which in this class
                        // returns the same parameter. The result is the same as adding the
                        // parameter directly.
                        if (param.DbType == DbType.Binary)
                        {
                            cmd.Parameters.Add(this.GetLobParameter(cmd, param));
                        }
                        else
                        {
                            cmd.Parameters.Add(param);
                        }
                    }
                }
            }
        }

        public override DataSet ExecuteDataset(IDbCommand cmd, ref int returnValue)
        {
            // On a deadlock (40P01) the call is repeated once with the same command and
            // returnValue. A failure of that second call escapes from inside the catch, and other
            // Postgres errors are rethrown.
            try
            {
                return base.ExecuteDataset(cmd, ref returnValue);
            }
            catch (PostgresException ex)
            {
                if (ex.Code == DEADLOCK_ERROR)
                {
                    return base.ExecuteDataset(cmd, ref returnValue);
                }
                throw ex;
            }
        }

        public override DataSet ExecuteDataset(string connectionString, CommandType cmdType, string cmdText, ref int returnValue, params IDataParameter[] cmdParams)
        {
            // An empty string is rejected with ArgumentNullException, the same as null.
            if (connectionString == null || connectionString.Length == 0) 
                throw new ArgumentNullException("connectionString");

            if (cmdType == CommandType.StoredProcedure)
            {
                // Stored procedure names are lowercased, so 'GetUsers' becomes 'getusers', which
                // matches PostgreSQL's folding of unquoted identifiers to lower case.
                cmdText = cmdText.ToLower();
            }

            IDbConnection cn = this.GetConnection(connectionString);
            cn.Open();
            // Each call runs inside its own transaction, which is committed after a successful
            // execution; the finally block disposes the connection.
            IDbTransaction transaction = cn.BeginTransaction();

            try
            {
                // If this call throws, the commit below is skipped and the exception leaves
                // through the finally block.
                DataSet result = ExecuteDataset(transaction, cmdType, cmdText, ref returnValue, cmdParams);
                if (transaction != null)
                {
                    transaction.Commit();
                }
                return result;
            }
            finally
            {
                cn.Dispose();
            }
        }

        protected override IDataReader ExecuteReader(IDbCommand cmd, DataAccessConnectionOwnership connectionOwnership)
        {
            // Same single deadlock retry as ExecuteDataset, passing the same connectionOwnership
            // to both attempts.
            try
            {
                return base.ExecuteReader(cmd, connectionOwnership);
            }
            catch (PostgresException ex)
            {
                if (ex.Code == DEADLOCK_ERROR)
                {
                    return base.ExecuteReader(cmd, connectionOwnership);
                }
                throw ex;
            }
        }
        
        public override IDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params IDataParameter[] cmdParams)
        {
            if (connectionString == null || connectionString.Length == 0) 
                throw new ArgumentNullException("connectionString");

            if (cmdType == CommandType.StoredProcedure)
            {
                cmdText = cmdText.ToLower();
            }

            // Both are declared outside the try so the catch can tell how far setup got; a null
            // means that step never succeeded.
            IDbConnection cn = null;
            IDbTransaction transaction = null;

            try
            {
                cn = GetConnection(connectionString);
                cn.Open();
                transaction = cn.BeginTransaction();
                // On success nothing is closed or committed here; the connection and the
                // transaction stay open together with the returned reader.
                return this.ExecuteReader(transaction, cmdType, cmdText, cmdParams);
            }
            catch
            {
                // A failure at any stage rolls back a transaction that was started and closes a
                // connection that was created, then rethrows the original exception.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                if (cn != null)
                {
                    cn.Close();
                }
                throw;
            }
        }

        public override int ExecuteNonQuery(IDbCommand cmd)
        {
            // Stored procedures run through ExecuteScalar, and the scalar result is cast to int as
            // the return value. All other command types use the base non-query path.
            if (cmd.CommandType == CommandType.StoredProcedure)
            {
                int rv = 0;
                try
                {
                    return (int)this.ExecuteScalar(cmd, ref rv);
                }
                catch (PostgresException ex)
                {
                    // this.ExecuteScalar already retries once on a deadlock, so together with this
                    // retry base.ExecuteScalar can run up to four times for one call.
                    if (ex.Code == DEADLOCK_ERROR)
                    {
                        return (int)this.ExecuteScalar(cmd, ref rv);
                    }
                    throw ex;
                }
            }
            else
            {
                // Commands that are not stored procedures get one deadlock retry of
                // base.ExecuteNonQuery.
                try
                {
                    return base.ExecuteNonQuery(cmd);
                }
                catch (PostgresException ex)
                {
                    if (ex.Code == DEADLOCK_ERROR)
                    {
                        return base.ExecuteNonQuery(cmd);
                    }
                    throw ex;
                }
            }
        }
        
        /// <summary>
        /// Adds a single deadlock retry around base.ExecuteScalar. ExecuteNonQuery reaches this
        /// method for stored procedures.
        /// </summary>
        public override object ExecuteScalar(IDbCommand cmd, ref int returnValue)
        {
            try
            {
                return base.ExecuteScalar(cmd, ref returnValue);
            }
            catch (PostgresException ex)
            {
                if (ex.Code == DEADLOCK_ERROR)
                {
                    return base.ExecuteScalar(cmd, ref returnValue);
                }
                throw ex;
            }
        }

        #endregion

    } // end class PostgreDataAccessHelper
} // end namespace
