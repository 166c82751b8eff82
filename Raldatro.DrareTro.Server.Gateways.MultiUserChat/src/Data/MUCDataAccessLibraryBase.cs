using System;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
    /// <summary>
    /// This class is the base class for all DataAccessLibrary classes.
    /// </summary>
    public abstract class MUCDataAccessLibraryBase
    {
        /// <summary>
        /// Database platforms recognised by GetDataSourceType; Other covers any helper type not
        /// listed there.
        /// </summary>
        public enum DataSourcesEnum
        {
            MSSQLServer,
            Oracle,
            PostgreSQL,
            MySQL,
            OleDB,
            ODBC,
            Other
        };

        /// <summary>
        /// Assigning NullIntegerValue to a constant provides a way to represent the notation of a 
        /// null value without addressing concerns over sorting and between cultures such as the use 
        /// of commas or periods.
        /// </summary>
        public const int    NullIntegerValue    = -1;

        /// <summary>
        /// IDs at or above this value count as stored rows. SaveOccupant relies on this to choose
        /// between insert and update.
        /// </summary>
        public const int    IDENTITY_START      = 101;
        /// <summary>
        /// The unchecked cast is needed because 0x80040E2F does not fit in a signed int without it;
        /// the result is a negative HRESULT value.
        /// </summary>
        public const int    OLEDB_UNIQUE_KEY_ERROR = unchecked((int)0x80040E2F);

        /// <summary>
        /// Guards lazy creation and invalidation of both cached helpers, so at most one instance of
        /// each is created at a time.
        /// </summary>
        protected static object SyncRoot = new object();
        
        private static DataAccessHelper _daHelper = null;
        private static DataSourcesEnum _daHelperType;
        private static DataAccessHelper _daAdminHelper = null;
        private static DataSourcesEnum _daAdminHelperType;

        private static string _connectionString = null;
        private static string _adminConnectionString = null;
        private static string _dataHelperAssembly;
        private static string _dataHelperTypeName;
        private static DataAccessHelper.DataSourceVersionsEnum _dataHelperTypeVersion;

        /// <summary>
        /// The connection string to be used by the data access layer.
        /// </summary>
        /// <value>A connection string conforming to the underlying database platform.</value>
        public static string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        /// <summary>
        /// The connection string to be used by the administration layer.
        /// </summary>
        /// <value>A connection string conforming to the underlying database platform.</value>
        public static string AdminConnectionString
        {
            get { return _adminConnectionString; }
            set { _adminConnectionString = value; }
        }

        /// <summary>
        /// The path to the database helper assembly.
        /// </summary>
        public static string DataHelperAssembly
        {
            get { return _dataHelperAssembly; }
            set { _dataHelperAssembly = value; }
        }

        /// <summary>
        /// The type name of the database helper class, within the database helper assembly.
        /// </summary>
        public static string DataHelperTypeName
        {
            get { return _dataHelperTypeName; }
            set { _dataHelperTypeName = value; }
        }

        /// <summary>
        /// The data source version to be used by the data access layer.
        /// </summary>
        /// <value>A value of DataAccessHelper.DataSourceVersionsEnum consistent with the version of database 
        /// to which the application must connect.
        /// </value>
        public static DataAccessHelper.DataSourceVersionsEnum DataHelperTypeVersion
        {
            get { return _dataHelperTypeVersion; }
            set { _dataHelperTypeVersion = value; }
        }

        /// <summary>
        /// The DataAccessHelper instance being used to access the data store.
        /// </summary>
        /// <value>Typed instance of DataAccessHelper.</value>
        public static DataAccessHelper daHelper
        {
            get { return GetDataAccessHelper(); }
        }

        /// <summary>
        /// The underlying database platform being accessed by the data acces layer.
        /// </summary>
        /// <value>A value of DataSourcesEnum which indicates the underlying platform.</value>
        public static DataSourcesEnum daHelperType
        {
            get { return _daHelperType; }
        }

        /// <summary>
        /// The DataAccessHelper instance being used to access the data store.
        /// </summary>
        /// <value>Typed instance of DataAccessHelper.</value>
        public static DataAccessHelper daAdminHelper
        {
            get { return GetDataAccessAdminHelper(); }
        }

        /// <summary>
        /// The underlying database platform being accessed by the data acces layer.
        /// </summary>
        /// <value>A value of DataSourcesEnum which indicates the underlying platform.</value>
        public static DataSourcesEnum daAdminHelperType
        {
            get { return _daAdminHelperType; }
        }

        /// <summary>
        /// Clears all canched DataAccessHelper objects.
        /// </summary>
        /// <remarks>
        /// This method is of limited utility, since changing the configuration of the database access layer is 
        /// an orthogonal activity to changing execution parameters of the database itself. This method serves 
        /// to reset the database access layer after any dynamic configuration change.
        /// </remarks>
        public static void InvalidateCache()
        {
            // Only the helper instances are cleared. The cached platform types keep their old
            // values until the next helper is built.
            lock (SyncRoot)
            {
                _daHelper = null;
                _daAdminHelper = null;
            }
        }

        /// <summary>
        /// Loads the assembly by path and finds the type case-insensitively. Passing true makes
        /// GetType throw instead of returning null when the type is absent. The type needs a public
        /// parameterless constructor for Activator.CreateInstance to succeed.
        /// </summary>
        static private DataAccessHelper LoadDataProvider(string concreteProviderTypeName, string assemblyPath)
        {
            // Load the assembly from the assemblypath
            Assembly providerAssembly = Assembly.LoadFrom(assemblyPath);

            // Locate the given type
            Type locatedType = providerAssembly.GetType(concreteProviderTypeName, true, true);

            // Create the instance of the given type.
            Object providerObject = Activator.CreateInstance(locatedType);


            // Rejects any other type after construction, so a wrong configuration fails with a
            // clear message instead of an invalid cast.
            if (!(providerObject is DataAccessHelper))
            {
                throw new ArgumentException(string.Format("Assembly {0} and type {1} do not represent a DataAccessHelper", assemblyPath, concreteProviderTypeName));
            }

            return (DataAccessHelper) providerObject;
        }

        /// <summary>
        /// The helper is created lazily on first use. Connection settings are copied in at that
        /// moment, so later changes to ConnectionString or DataHelperTypeVersion take effect only
        /// after InvalidateCache.
        /// </summary>
        protected static DataAccessHelper GetDataAccessHelper()
        {
            lock (SyncRoot)
            {
                if (_daHelper == null)
                {
                    _daHelper = LoadDataProvider(DataHelperTypeName, DataHelperAssembly);
                    _daHelper.ConnectionString = _connectionString;
                    _daHelper.DBVersion = _dataHelperTypeVersion;
                    // The platform type is set together with the helper, so daHelperType holds its
                    // default (MSSQLServer) until daHelper has been read at least once.
                    _daHelperType = GetDataSourceType(_daHelper);
                }
            }

            // The field is read outside the lock. If InvalidateCache runs between the unlock and
            // this return, null can be returned.
            return _daHelper;
        }

        /// <summary>
        /// Returns a database helper capable of creating, updating and deleting data that relates 
        /// to administrative configuration of the service.
        /// </summary>
        /// <returns>A database helper that is permitted greater privileges than for general data access.</returns>
        protected static DataAccessHelper GetDataAccessAdminHelper()
        {
            lock (SyncRoot)
            {
                if (_daAdminHelper == null)
                {
                    // Uses the same assembly, type and version as the normal helper; only the
                    // connection string differs.
                    _daAdminHelper = LoadDataProvider(DataHelperTypeName, DataHelperAssembly);
                    _daAdminHelper.ConnectionString = _adminConnectionString;
                    _daAdminHelper.DBVersion = _dataHelperTypeVersion;
                    _daAdminHelperType = GetDataSourceType(_daAdminHelper);
                }
            }

            // Return the current instance of the database access helper that is permitted administrative 
            // privileges in the database.
            return _daAdminHelper;
        }

        /// <summary>
        /// Order matters if one helper class derives from another: the first matching check wins.
        /// </summary>
        public static DataSourcesEnum GetDataSourceType(DataAccessHelper provider)
        {
            if (provider is SQLServerDataAccessHelper)
            {
                return DataSourcesEnum.MSSQLServer;
            }

            if (provider is OracleDataAccessHelper)
            {
                return DataSourcesEnum.Oracle;
            }

            if (provider is PostgreDataAccessHelper)
            {
                return DataSourcesEnum.PostgreSQL;
            }

            if (provider is MySQLDataAccessHelper)
            {
                return DataSourcesEnum.MySQL;
            }

            if (provider is OleDBDataAccessHelper)
            {
                return DataSourcesEnum.OleDB;
            }

            if (provider is ODBCDataAccessHelper)
            {
                return DataSourcesEnum.ODBC;
            }

            return DataSourcesEnum.Other;
        }

        /// <summary>
        /// Matching ignores case; for example "MSSQLServer2005" and "mssqlserver2005" give the same
        /// value. Unknown text maps to Undefined instead of throwing. A null argument throws in
        /// ToLower.
        /// </summary>
        public static DataAccessHelper.DataSourceVersionsEnum ConvertToDataSourceVersionEnum(string dataVersion)
        {
            switch(dataVersion.ToLower())
            {
                case "mssqlserver2000":
                    return DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2000;

                case "mssqlserver2005":
                    return DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2005;
                
                case "oracle9i":
                    return DataAccessHelper.DataSourceVersionsEnum.Oracle9i;
                
                case "oracle10g":
                    return DataAccessHelper.DataSourceVersionsEnum.Oracle10g;
                
                case "postgresql80":
                    return DataAccessHelper.DataSourceVersionsEnum.PostgreSQL80;
                
                case "mysql50":
                    return DataAccessHelper.DataSourceVersionsEnum.MySQL50;

                case "oledb":
                    return DataAccessHelper.DataSourceVersionsEnum.OleDB;

                case "odbc":
                    return DataAccessHelper.DataSourceVersionsEnum.ODBC;
                
                default:
                    return DataAccessHelper.DataSourceVersionsEnum.Other;    
            }
        }

        /// <summary>
        /// Parsed with the invariant culture, so the result does not depend on the machine's date format.
        /// </summary>
        public readonly DateTime NullDateValue = DateTime.Parse("12/31/1889", CultureInfo.InvariantCulture);
        public readonly DateTime NullTimeValue = DateTime.Parse("12:00:00 AM");    

        protected MUCDataAccessLibraryBase()
        {}
    }
}
