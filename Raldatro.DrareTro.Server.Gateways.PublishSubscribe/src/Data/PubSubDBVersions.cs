/*
 * Reads the latest publish-subscribe database version by calling a stored procedure whose name
 * depends on the configured data source type. ReadLatestDraretroDatabaseVersion binds a
 * return-value parameter and an output cursor parameter, runs the procedure through the inherited
 * helper, and renames the resulting dataset and its first table. GetStoredProcName turns the
 * logical method name into the procedure name for the active provider.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data
{
    [Traceable(TraceLevel.Verbose)]
    public class PubSubDBVersions : DataAccessLibraryBase
    {
        private static Type _myType = typeof(PubSubDBVersions);

        /// <summary>
        /// Reads Latest Draretro Version
        /// </summary>
        /// <returns>
        /// A <see cref="DataSet"/> that contains Version Records.
        /// </returns>
        public static DataSet ReadLatestDraretroDatabaseVersion()
        {
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose("Server", _myType, "Reading Latest Database Version");
            }

            int rowsAffected = 0;
            IDataParameter returnValueParam = daHelper.GetReturnValueParameter();
            IDataParameter cursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");
            IDataParameter[] spParams = { returnValueParam, cursor };
            // The procedure name comes from GetStoredProcName, so an unsupported data source
            // throws before anything executes. The returned rows arrive through the cursor
            // parameter.
            DataSet ds = daHelper.ExecuteDataset(GetStoredProcName("ReadLatestDraretroDatabaseVersion"), ref rowsAffected, spParams);
            ds.DataSetName = "DBVersionRecords";
            // This assumes the procedure produced at least one table; with an empty table
            // collection this indexer throws instead of returning a dataset.
            ds.Tables[0].TableName = "DBVersion";
            return ds;
        }

        private static string GetStoredProcName(string methodName)
        {
            string schemaName;

            // Only SQL Server gets the "dbo." prefix. PostgreSQL and MySQL share the same case
            // below but receive the bare procedure name.
            if (daHelperType == DataSourcesEnum.MSSQLServer)
            {
                schemaName = "dbo.";
            }
            else
            {
                schemaName = string.Empty;
            }

            switch (daHelperType)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        case "ReadLatestDraretroDatabaseVersion":
                            // For example, on SQL Server this yields
                            // "dbo.PRC_PSB_ReadLatestPubSubDatabaseVersion", and on MySQL it
                            // yields "PRC_PSB_ReadLatestPubSubDatabaseVersion".
                            return schemaName + "PRC_PSB_ReadLatestPubSubDatabaseVersion";

                        // An unknown method name returns an empty string rather than throwing.
                        // Only an unknown data source type throws.
                        default:
                            return string.Empty;
                    }
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "ReadLatestDraretroDatabaseVersion":
                            // Oracle uses a package-qualified name and ignores schemaName.
                            return "PKG_PSB_DRARETRO_VERSION_PROCS.PRC_PSB_ReadLatestDBVersion";

                        default:
                            return string.Empty;
                    }
                default:
                    throw new ServerCore.DataAccess.InvalidDataSourceException(methodName);
            }
        }        
    }
}
