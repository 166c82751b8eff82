using System;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using Raldatro.Trace;
using System.Data.Common;
using System.Net.Sockets;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
    /// <summary>
    /// Data Access Layer for Oracle
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class OracleDataAccessHelper : DataAccessHelper
    {
        private const string TraceCategory = "OracleDataAccessHelper";
        public const int NO_DATA_ERROR = 24338;
        public const int DEADLOCK_ERROR_1 = 60;
        public const int DEADLOCK_ERROR_2 = 4020;

        private System.Type _type = typeof(OracleDataAccessHelper);

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public OracleDataAccessHelper()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString"></param>
        public OracleDataAccessHelper(string connectionString)
            : base(connectionString)
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Get the Oracle Connection interface
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public override IDbConnection GetConnection(string connectionString)
        {
            return new OracleConnection(connectionString);
        }

        /// <summary>
        /// Get the Oracle Data Adapter
        /// </summary>
        /// <returns></returns>
        public override IDbDataAdapter GetDataAdapter()
        {
            return new OracleDataAdapter();
        }

        /// <summary>
        /// Gets an instance of an Oracle parameter
        /// </summary>
        /// <returns></returns>
        public override IDataParameter GetParameter()
        {
            return new OracleParameter();
        }

        /// <summary>
        /// Create an Input Parameter for a stored procedure
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dbType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override IDataParameter GetInputParameter(string name, DbType dbType, object value)
        {
            // Same as the four-argument overload with largeString false, so string values are
            // bound with their plain DbType and never as NClob.
            return GetInputParameter(name, dbType, value, false);
        }

        /// <summary>
        /// Create an Input Parameter for a stored procedure
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dbType"></param>
        /// <param name="value"></param>
        /// <param name="largeString">If true, this will mark the parameter as an nClob datatype in Oracle.</param>
        /// <returns></returns>
        public override IDataParameter GetInputParameter(string name, DbType dbType, object value, bool largeString)
        {
            OracleParameter parameter = (OracleParameter)GetParameter();
            parameter.ParameterName = name;
            parameter.Direction = ParameterDirection.Input;
            parameter.DbType = dbType;
            // Only string parameters can be promoted to NClob; for any other DbType the
            // largeString flag has no effect.
            if (parameter.DbType == DbType.String)
            {
                if (largeString)
                {
                    // Setting OracleType after DbType overrides the mapping that DbType chose,
                    // which lets AttachParameters treat this value as a LOB candidate.
                    parameter.OracleType = OracleType.NClob;
                }
            }
            parameter.Value = value;
            return parameter;
        }

        /// <summary>
        /// Create a Return Value parameter
        /// </summary>
        /// <returns></returns>
        public override IDataParameter GetReturnValueParameter()
        {
            IDataParameter parameter = GetParameter();
            // Stored procedures are expected to declare an output argument with this exact name;
            // the name carries no "@" prefix, so syntax cleaning leaves it unchanged.
            parameter.ParameterName = "pReturnVal";
            parameter.Direction = ParameterDirection.Output;
            parameter.DbType = DbType.Int32;
            return parameter;
        }

        /// <summary>
        /// Returns an Output parameter that will be populated with a resultset from the database.
        /// Use with ExecuteDataset("", CommandType.Text)
        /// </summary>
        /// <returns></returns>
        public override IDataParameter GetOutputParameterForDataset(string name)
        {
            // A Cursor output parameter brings back a result set, so the command text itself can
            // return no rows.
            return new OracleParameter()
            {
                ParameterName = name,
                Direction = ParameterDirection.Output,
                OracleType = OracleType.Cursor
            };
        }

        /// <summary>
        /// Get a CLOB or BLOB parameter to handle large data values.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        protected override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, _type, "Get Lob Parameter");
            }

            //Make sure the connection is open
            if (cmd.Connection.State == ConnectionState.Closed)
                cmd.Connection.Open();

            OracleCommand lobCmd = (OracleCommand)cmd.Connection.CreateCommand();
            OracleParameter param = (OracleParameter)p;
            OracleType oType = param.OracleType;
            byte[] buffer = null;
            // The block declares a temporary LOB of the parameter's own type and hands it back
            // through :templob. The false argument asks for an uncached LOB, and the 0 gives it
            // session duration.
            if (oType == OracleType.NClob)
            {
                lobCmd.CommandText = "declare xx nclob; begin " +
                                                "dbms_lob.createtemporary(xx, false, 0); " +
                                                ":templob := xx; end;";

                // NClob and Clob text is written as UTF-16 bytes, so the byte count is twice the
                // character count: 20,000 characters become 40,000 bytes.
                buffer = Encoding.Unicode.GetBytes(p.Value.ToString());
            }
            else if (param.OracleType == OracleType.Clob)
            {
                lobCmd.CommandText = "declare xx clob; begin " +
                                                "dbms_lob.createtemporary(xx, false, 0); " +
                                                ":templob := xx; end;";
                buffer = Encoding.Unicode.GetBytes(p.Value.ToString());
            }
            else if (param.OracleType == OracleType.Blob)
            {
                lobCmd.CommandText = "declare xx blob; begin " +
                                                "dbms_lob.createtemporary(xx, false, 0); " +
                                                ":templob := xx; end;";
                // A Blob value must already be a byte[]. Any other type throws
                // InvalidCastException here.
                buffer = (byte[])p.Value;
            }
            else
            {
                // Parameters that are not NClob, Clob or Blob pass through unchanged, including
                // those that only have DbType.Binary set.
                return p;
            }
            lobCmd.Parameters.Add(new OracleParameter("templob", oType)).Direction = ParameterDirection.Output;

            // The temporary LOB has to live in the same transaction as the command that will
            // consume it. When the command has no transaction, one is started here.
            if (cmd.Transaction != null)
            {
                lobCmd.Transaction = (OracleTransaction)cmd.Transaction;
            }
            else
            {
                lobCmd.Transaction = (OracleTransaction)cmd.Connection.BeginTransaction();
            }
            lobCmd.ExecuteNonQuery();

            OracleLob lob = (OracleLob)lobCmd.Parameters[0].Value;
            // Batching the write means one open and close of the LOB, not one per Write call.
            lob.BeginBatch(OracleLobOpenMode.ReadWrite);
            lob.Write(buffer, 0, buffer.Length);
            lob.EndBatch();

            // A new parameter carries the LOB, so the caller's parameter object still holds its
            // original value.
            OracleParameter clone = new OracleParameter(p.ParameterName, oType);
            clone.Value = lob;

            // The transaction started above is attached to the command, so the command and the LOB
            // share it. Whoever runs the command must then commit or roll it back.
            if (cmd.Transaction == null)
            {
                cmd.Transaction = lobCmd.Transaction;
            }

            return clone;
        }

        /// <summary>
        /// Get a references to a parameter array (not array of parameters)
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected override IDataParameter[] GetDataParameters(int size)
        {
            return new OracleParameter[size];
        }

        /// <summary>
        /// Change the SQL Syntax to match Oracle Syntax instead of SQL Server Syntax.
        /// </summary>
        /// <param name="cmd"></param>
        public override void CleanParameterSyntax(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, _type, "Cleaning Parameter Syntax");
            }

            // Remove from command text
            if (cmd.CommandType == CommandType.Text)
            {
                // Every "@" in the text is removed, including any inside string literals, not only
                // those in parameter markers.
                cmd.CommandText = cmd.CommandText.Replace("@", "");
            }

            if (cmd.Parameters.Count > 0)
            {
                foreach (OracleParameter param in cmd.Parameters)
                {
                    param.ParameterName = param.ParameterName.Replace("@", "");
                    // Booleans are sent as Int32, so the receiving procedure or column must accept
                    // a number in their place.
                    if (param.DbType == DbType.Boolean)
                    {
                        // Oracle does not handle booleans
                        param.DbType = DbType.Int32;
                    }
                }
            }
        }

        /// <summary>
        /// Override for Oracle parameter deriving.  Mainly used to bypass a restriction in the Oracle framework.
        /// </summary>
        /// <param name="cmd"></param>
        public override void DeriveParameters(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, _type, "Deriving Parameters from Database");
            }
            bool closeConnection = false;

            // Check the command.
            if (!(cmd is OracleCommand))
            {
                throw new ArgumentException("The command provided is not an OracleCommand instance.", "cmd");
            }

            // If the connection is closed, open it.  Keep track of the previous state for later clean-up
            if (cmd.Connection.State != ConnectionState.Open)
            {
                cmd.Connection.Open();
                closeConnection = true;
            }

            // Get the parameters from the server.
            OracleCommandBuilder.DeriveParameters((OracleCommand)cmd);

            // Close the connection if we opened it.
            if (closeConnection)
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Handle an exception within the data access layer.
        /// </summary>
        /// <param name="ex"></param>
        public override void ProcessException(Exception ex)
        {
            // OracleException gets no special handling here; every exception is rethrown. Because
            // "throw ex" is used, the stack trace restarts at this method.
            if (ex is OracleException)
            {
                OracleException oracleException = (OracleException)ex;

            }
            throw ex;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Explicitly manage parameter directions and values that the OracleClient doesn't handle correctly.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="cmdParams"></param>
        protected override void AttachParameters(IDbCommand cmd, IDataParameter[] cmdParams)
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory, _type, "Attaching Oracle Command Parameters");
            }

            // The name in the exception is "command" although the parameter is called cmd.
            if (cmd == null)
            {
                throw new ArgumentNullException("command");
            }

            if (!(cmd is OracleCommand))
            {
                throw new ArgumentException("The command provided is not an OracleCommand instance.", "cmd");
            }

            if (cmdParams != null)
            {
                OracleParameter p;
                foreach (IDataParameter dp in cmdParams)
                {
                    p = (OracleParameter)dp;
                    if (p != null)
                    {
                        // Check for derived output value with no value assigned
                        if ((p.Direction == ParameterDirection.Output ||
                            p.Direction == ParameterDirection.ReturnValue ||
                            p.Direction == ParameterDirection.InputOutput) &&
                                (p.Value == null))
                        {
                            p.Value = DBNull.Value;
                        }


                        // On 9i and 10g, an Input value that is null or whose string form is empty
                        // is sent as DBNull, so an empty string reaches the database as NULL.
                        if (DBVersion == DataSourceVersionsEnum.Oracle9i || DBVersion == DataSourceVersionsEnum.Oracle10g)
                        {
                            if (p.Direction == ParameterDirection.Input)
                            {
                                // Oracle 9i does not handle nulls well.  Convert Input nulls
                                // to DBNull here.
                                if (p.Value == null || Convert.ToString(p.Value).Equals(String.Empty))
                                {
                                    p.Value = DBNull.Value;
                                }
                            }
                        }

                        if (p.OracleType == OracleType.NClob || p.OracleType == OracleType.Clob)
                        {
                            // Character LOBs of up to 16256 characters are bound inline. Longer
                            // values go through a temporary LOB. A parameter with a null
                            // Value is bound inline.
                            if (p.Value != null && p.Value.ToString().Length > 16256)
                            {
                                //convert big strings to CLOB
                                cmd.Parameters.Add(this.GetLobParameter(cmd, p));
                            }
                            else
                                cmd.Parameters.Add(p);
                        }
                        else if (p.OracleType == OracleType.Blob || p.DbType == DbType.Binary)
                        {
                            cmd.Parameters.Add(this.GetLobParameter(cmd, p));
                        }
                        else
                        {
                            cmd.Parameters.Add(p);
                        }
                    }
                }
            }
        }
        #endregion

        #region Oracle Specific Retry/No Data Logic
        /// <summary>
        /// Handle anomolous null and deadlock error handling
        /// </summary>
        /// <returns></returns>
        public override DataSet ExecuteDataset(IDbCommand cmd, ref int returnValue)
        {
            try
            {
                return base.ExecuteDataset(cmd, ref returnValue);
            }
            catch (OracleException ex)
            {
                // if the command is no data found
                if (ex.Code == NO_DATA_ERROR)
                {
                    return new DataSet("EmptyDS")
                    {
                        Tables = { new DataTable("EmptyTable") }
                    };
                }
                // If the command was a deadlock victim, retry once
                else if (ex.Code == DEADLOCK_ERROR_1 || ex.Code == DEADLOCK_ERROR_2)
                {
                    try
                    {
                        return base.ExecuteDataset(cmd, ref returnValue);
                    }
                    catch (OracleException retryException)
                    {
                        if (retryException.Code == NO_DATA_ERROR)
                        {
                            // if the command is no data found
                            return new DataSet("EmptyDS")
                            {
                                Tables = { new DataTable("EmptyTable")}
                            };
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Handle anonamolous null and deadlock error handling
        /// </summary>
        /// <returns></returns>
        public override int ExecuteNonQuery(IDbCommand cmd)
        {
            try
            {
                return base.ExecuteNonQuery(cmd);
            }
            catch (OracleException ex)
            {
                // If the command was a deadlock victim, retry once
                if (ex.Code == DEADLOCK_ERROR_1 || ex.Code == DEADLOCK_ERROR_2)
                {
                    // Retry once, error will pop if this fails
                    return base.ExecuteNonQuery(cmd);
                }
                throw;
            }
        }

        /// <summary>
        /// Handle anonamolous null and deadlock error handling
        /// </summary>
        /// <returns></returns>
        protected override IDataReader ExecuteReader(IDbCommand cmd,  DataAccessConnectionOwnership connectionOwnership)
        {
            try
            {
                return base.ExecuteReader(cmd, connectionOwnership);
            }
            catch (OracleException ex)
            {
                // if the command is no data found
                if (ex.Code == NO_DATA_ERROR)
                {
                    // The empty reader comes from a query that can never match a row. It goes
                    // through the overload that takes a command type and text, not through the
                    // original command or its connection ownership.
                    return ExecuteReader(CommandType.Text, "SELECT 1 FROM DUAL WHERE 1 = 2");
                }
                // If the command was a deadlock victim, retry once
                else if (ex.Code == DEADLOCK_ERROR_1 || ex.Code == DEADLOCK_ERROR_2)
                {
                    try
                    {
                        return base.ExecuteReader(cmd, connectionOwnership);
                    }
                    catch (OracleException retryException)
                    {
                        if (retryException.Code == NO_DATA_ERROR)
                        {
                            // if the command is no data found
                            return ExecuteReader(CommandType.Text, "SELECT 1 FROM DUAL WHERE 1 = 2");
                        }
                    }
                }
                throw;
            }
        }

        #endregion
    }
}
