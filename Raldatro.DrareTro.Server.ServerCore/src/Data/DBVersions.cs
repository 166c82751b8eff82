using System;
using System.Data;

using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    /// <summary>
    /// Database access class for Draretro project.  All support is provided for reading Database Version Records.
    /// </summary>
    [Traceable(TraceLevel.Error)]
    public class DBVersions : DataAccessLibraryBase
    {
        private const string TRACE_CATEGORY_DBVersions = "Server_Data_DBVersions";

        #region Public Static methods

        /// <summary>
        /// Reads the latest versions information from the database.
        /// </summary>
        /// <returns>Returns a DataSet named DBVersionRecords</returns>
        public static DataSet ReadLatestDraretroDatabaseVersion()
        {
            // Tracing is checked first so the message arguments are only formatted when verbose
            // tracing is on.
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(TRACE_CATEGORY_DBVersions, _myType, "Reading Latest Database Version");

            int recordCount = 0;

            //Get parameters
            IDataParameter prmReturnValue = daHelper.GetReturnValueParameter();
            // The dataset cursor output parameter is sent for every database; on Oracle the rows
            // come back through this cursor, so leaving it out would return no table.
            IDataParameter prmDatasetCursor = daHelper.GetOutputParameterForDataset("@pDatasetCursor");

            //Call the stored proc
            DataSet dataSet = daHelper.ExecuteDataset(GetStoredProcName("ReadLatestDraretroDatabaseVersion"), ref recordCount,
                                                                                              prmReturnValue,
                                                                                              prmDatasetCursor);

            //Name all the tables
            dataSet.DataSetName = "DBVersionRecords";
            // Tables[0] assumes the procedure always returns at least one result set; if it
            // returns none, this line throws rather than handing back an unnamed, empty DataSet.
            dataSet.Tables[0].TableName = "DBVersion";

            return dataSet;

        }

        #endregion

        #region Private Static methods

        /// <summary>
        /// Gets the stored proc name.  This method handles differences in connecting to MSSQL / MySQL / Oracle
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <returns>Retunrs the stored proc name</returns>
        private static string GetStoredProcName(string methodName)
        {
            // The data source is read once into a local so both switches below decide on the same
            // value.
            DataSourcesEnum daHelperTypeTemp = daHelperType;
            string strOwner = string.Empty;

            switch (daHelperTypeTemp)
            {
                // Only SQL Server procedures are prefixed with the "dbo." owner; PostgreSQL and
                // MySQL names go unqualified.
                case DataSourcesEnum.MSSQLServer:
                    strOwner = "dbo.";
                    break;
                default:
                    strOwner = string.Empty;
                    break;
            }

            switch (daHelperTypeTemp)
            {
                case DataSourcesEnum.MSSQLServer:
                case DataSourcesEnum.PostgreSQL:
                case DataSourcesEnum.MySQL:
                    switch (methodName)
                    {
                        case "ReadLatestDraretroDatabaseVersion":
                            return strOwner + "PRC_ReadLatestDraretroDatabaseVersion";
                        // An unknown method name returns an empty string rather than throwing, so
                        // a misspelled name fails later when the empty procedure name is executed.
                        default:
                            return string.Empty;
                    }
                case DataSourcesEnum.Oracle:
                    switch (methodName)
                    {
                        case "ReadLatestDraretroDatabaseVersion":
                            // Oracle procedures sit inside a package and use a shorter name than
                            // the other databases, so the name cannot be built from the shared
                            // one.
                            return "PKG_DRARETRO_VERSION_PROCS.PRC_ReadLatestDraretroDBVersion";
                        default:
                            return string.Empty;
                    }
                default:
                    // Any data source outside the four handled here throws, naming the method that
                    // asked for a procedure.
                    throw new InvalidDataSourceException(methodName);
            }
        }


        #endregion

        #region Private variables

        /// <summary>
        /// Passed to every trace call so messages show which data class wrote them.
        /// </summary>
        private static Type _myType = typeof(DBVersions);

        #endregion
    }
}
