using System;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using System.Text.RegularExpressions;
using Raldatro.DrareTro.Server.ServerCore;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
    /// <summary>
    /// The ODBC flavour of the data helper, which turns bare stored procedure names into ODBC call
    /// syntax with ? markers.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class ODBCDataAccessHelper : DataAccessHelper
    {
        /// <summary>
        /// Regular Expression for detecting parameter template.
        /// </summary>
        static private Regex _regExpr = new Regex(@"\{.*call|CALL\s\w+.*}", RegexOptions.Compiled);

        private const string TraceCategory = "ODBCDataAccessHelper";

        private Type _type = typeof(ODBCDataAccessHelper);

        public ODBCDataAccessHelper()
            : base()
        {
        }


        public ODBCDataAccessHelper(string connectionString)
            : base(connectionString)
        {
        }


        /// <summary>
        /// Returns a new, unopened connection on each call; the caller owns it.
        /// </summary>
        public override IDbConnection GetConnection(string connectionString)
        {
            return new OdbcConnection(connectionString);
        }

        /// <summary>
        /// This method will create the DataAdapter for any given database server.
        /// </summary>
        /// <returns></returns>
        public override IDbDataAdapter GetDataAdapter()
        {
            return new OdbcDataAdapter();
        }

        /// <summary>
        /// This method will create the DataParameter for any given database server.
        /// </summary>
        /// <returns></returns>
        public override IDataParameter GetParameter()
        {
            return new OdbcParameter();
        }
        /// <summary>
        /// This method will create a Lob parameter for any given database server.
        /// </summary>
        /// <returns></returns>
        protected override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
        {
            // ODBC needs no separate large-object parameter, so the given parameter is returned as
            // is.
            return p;
        }

        /// <summary>
        /// This method will create the DataParameter list for any given database server.
        /// </summary>
        /// <param name="size">Size of data parameter list.</param>
        /// <returns>list of IDataParameter have a given size.</returns>
        protected override IDataParameter[] GetDataParameters(int size)
        {
            // The slots start out null and must be filled by the caller.
            return new OdbcParameter[size];
        }

        /// <summary>
        /// For ODBC, we need to append parameter syntax as follows: UPDATE some_table SET name = ? WHERE uname = ?
        /// This method will modify the command to the correc syntax.  
        /// </summary>
        /// <param name="cmd"></param>
        public override void CleanParameterSyntax(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TraceCategory, _type, "Cleaning Parameter Syntax");

            // Command text that already matches the call pattern is skipped so it is never wrapped
            // twice, and text with a space, such as "exec spname @p1", is left as it is.
            string returnValueDeclaration = " call ";
            //if we are dealing with a stored proc and the command text isn't already parsed.
            //we have to manually insert the method parameter tokens.
            if (cmd.CommandType == CommandType.StoredProcedure && !(_regExpr.Match(cmd.CommandText).Success)) //do not reinsert if already done.
                if (cmd.CommandText.Trim().IndexOf(" ") == -1) //MAY NOT CONTAIN WHITESPACE!
                { //i.e. not of the form: exec spname @p1, @p2

                    // A bare name such as GetUser with two input parameters becomes "{ call
                    // GetUser(?,?) }"; with a return-value parameter added it becomes "{ ? = call
                    // GetUser(?,?) }"; with none it becomes "{ call GetUser }".
                    StringBuilder sb = new StringBuilder();
                    if (cmd.Parameters.Count > 0)
                    {
                        bool first = true;
                        bool addedParams = false;
                        int sz = cmd.Parameters.Count;
                        for (int i = 0; i < sz; ++i)
                        {
                            OdbcParameter p = (OdbcParameter)cmd.Parameters[i];
                            // ODBC markers are positional, so non-return parameters must already
                            // be in the procedure's order; a return-value parameter is left out of
                            // the list wherever it sits.
                            if (p.Direction != ParameterDirection.ReturnValue)
                            {
                                if (first)
                                {
                                    first = false;
                                    sb.Append("(?");
                                }
                                else
                                    sb.Append(",?");

                                addedParams = true;
                            }
                            else
                            {
                                returnValueDeclaration = " ? = call ";
                            }
                        }
                        // If the only parameter is a return value, no parentheses are added, as in
                        // "{ ? = call GetUser }".
                        if (addedParams)
                            sb.Append(")");
                    }
                    cmd.CommandText = "{" + returnValueDeclaration + cmd.CommandText + sb.ToString() + " }";
                }
        }

        /// <summary>
        /// This method will derive the parameters for the command from the database.
        /// </summary>
        /// <param name="cmd"></param>
        public override void DeriveParameters(IDbCommand cmd)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TraceCategory, _type, "Deriving Parameters from Database");

            bool needToClose = false;

            if (!(cmd is OdbcCommand))
                throw new ArgumentException("The command provided is not a OdbcCommand instance.", "cmd");

            // Opens a closed connection only for the lookup and closes it afterwards, so an open
            // connection stays open.
            if (cmd.Connection.State != ConnectionState.Open)
            {
                cmd.Connection.Open();
                needToClose = true;
            }

            // Replaces the command's parameters with those read from the procedure's metadata;
            // this needs an open connection.
            OdbcCommandBuilder.DeriveParameters((OdbcCommand)cmd);

            if (needToClose)
                cmd.Connection.Close();
        }




        public override void ProcessException(Exception ex)
        {
            if (ex is OdbcException)
            {
                OdbcException ODBCException = (OdbcException)ex;
                OdbcErrorCollection errors = ODBCException.Errors;

                foreach (OdbcError e in errors)
                {
                    int errorNum = e.NativeError;

                    // If any error in the collection carries this code, the whole exception
                    // becomes a DuplicateKeyException with the original as its inner exception.
                    if (e.SQLState == "23000") //primary key constraint
                        throw new DuplicateKeyException(ex.Message, ex);
                }
            }

            // Anything else, including ODBC errors without that code, is rethrown, so this method
            // never returns normally.
            throw ex;
        }

    }
}
