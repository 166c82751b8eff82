/*
 * Asks the database whether a Jabber ID exists by running a stored procedure and reading its
 * return value. The helper and data source type come from DataAccessLibraryBase. DoesJIDExist
 * relies on GetStoredProcName to turn its own method name into the procedure name for the
 * configured engine.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    [Traceable(TraceLevel.Info)]
    public class JabberIDs : DataAccessLibraryBase
    {
        #region Fields

        private static System.Type _myType = typeof(JabberIDs);
        private const string TRACE_CATEGORY_JabberIDs = "Server_Data_JabberIDs";
        #endregion     

        #region Methods

        public static bool DoesJIDExist(string jid)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_JabberIDs, _myType, string.Format("Checking if JID Exists in Database for JID: {0}", jid));

            // The JID is checked against a 200-character limit before any parameter is built.
            DataAccessHelper.ValidateParameterSize("jid", jid, 200);

            IDataParameter returnParam = daHelper.GetReturnValueParameter();

            IDataParameter jidParam = daHelper.GetInputParameter("@pJID",DbType.String,jid);

            // The answer comes back through the return-value parameter, not through the count this
            // call returns, so returnValue plays no part in the result.
            int returnValue = daHelper.ExecuteNonQuery(GetStoredProcName("DoesJIDExist"),new IDataParameter[] { returnParam, jidParam });

            // Only a return value of exactly 1 counts as existing; null, DBNull or any other
            // number gives false.
            return (returnParam.Value != null && returnParam.Value != DBNull.Value && Convert.ToInt32(returnParam.Value) == 1);
        }

        private static string GetStoredProcName(string methodName)
        {
            DataAccessLibraryBase.DataSourcesEnum dataSource = daHelperType;
            // Only SQL Server gets the dbo. schema prefix, so DoesJIDExist maps to
            // dbo.PRC_DoesJIDExist there and to plain PRC_DoesJIDExist on PostgreSQL and MySQL.
            string schemaPrefix = (dataSource == DataAccessLibraryBase.DataSourcesEnum.MSSQLServer) ? "dbo." : string.Empty;

            switch (dataSource)
            {
                case DataAccessLibraryBase.DataSourcesEnum.MSSQLServer:
                case DataAccessLibraryBase.DataSourcesEnum.PostgreSQL:
                case DataAccessLibraryBase.DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        case "DoesJIDExist":
                            return schemaPrefix + "PRC_DoesJIDExist";
                        default:
                            // An unknown method name gives an empty procedure name, not an
                            // exception.
                            return string.Empty;
                    }
                case DataAccessLibraryBase.DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "DoesJIDExist":
                            // On Oracle the procedure is named through its package instead of a
                            // schema prefix.
                            return "PKG_JABBER_ID_PROCS.PRC_DoesJIDExist";
                        default:
                            return string.Empty;
                    }
                default:
                    // Any data source not listed above throws, naming the method that asked.
                    throw new InvalidDataSourceException(methodName);
            }
        }

        #endregion

        public JabberIDs()
        {
        }
    }
}
