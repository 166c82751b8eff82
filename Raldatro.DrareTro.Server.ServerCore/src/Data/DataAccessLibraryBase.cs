/*
 * Keeps process-wide data access settings in static fields and lazily builds two DataAccessHelper
 * instances from them: one uses the ordinary connection string and one uses the admin connection
 * string. Callers set the assembly path, type name, version and connection strings, then read
 * daHelper or daAdminHelper. The first read loads the configured type by reflection, copies the
 * connection string and version into it, classifies it into DataSourcesEnum and caches it. Both
 * helpers share one lock and stay cached until InvalidateCache clears them, so settings changed
 * later only apply after that call.
 */
using System;
using System.Reflection;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	/// <summary>
	/// Encapsulates data performance and maintenance for the DataAccessLibrary
	/// </summary>
	public abstract class DataAccessLibraryBase
	{
		#region Enums
		/// <summary>
		/// Enum to indentif the data source type.
		/// </summary>
		public enum DataSourcesEnum
		{
			/// <summary>
			/// Microsoft SQL Server.
			/// </summary>
			MSSQLServer,
			/// <summary>
			/// Oracle 9i.
			/// </summary>
			Oracle,
            /// <summary>
            /// PostgreSQL.
            /// </summary>
            PostgreSQL,
            /// <summary>
            /// MySQL.
            /// </summary>
            MySQL,
            /// <summary>
            /// OleDB.
            /// </summary>
            OleDB,
            /// <summary>
            /// ODBC.
            /// </summary>
            ODBC,
			/// <summary>
			/// Any other source.
			/// </summary>
			Other
		}
    	#endregion
        #region Attributes
        protected const string DefaultDelimiter = "|";
		/// <summary>
		/// Guards creation and clearing of both cached helpers. It is protected, so derived classes
		/// can lock on the same object.
		/// </summary>
		protected static object SyncRoot = new Object();
		private static DataAccessHelper _daHelper;
		/// <summary>
		/// Set only when the ordinary helper is created. Until then it holds the enum's first
		/// member, MSSQLServer.
		/// </summary>
		private static DataSourcesEnum _daHelperType;
		private static DataAccessHelper _daAdminHelper;
		private static DataSourcesEnum _daAdminHelperType;
		private static string _connectionString;
		private static string _adminConnectionString;
		/// <summary>
		/// File path passed to Assembly.LoadFrom. Together with _dataHelperTypeName it selects the
		/// class that both helpers are created from.
		/// </summary>
		private static string _dataHelperAssembly;
		private	static string _dataHelperTypeName;
		private	static DataAccessHelper.DataSourceVersionsEnum _dataHelperTypeVersion;

		/// <summary>
		/// Attribute that manages the connection string to use
		/// </summary>
		public static String ConnectionString
		{
			get{return _connectionString;}
			set{_connectionString = value;}
        }
        /// <summary>
        /// Attribute that manages the connection string to use to connect into the database using a user with admin rights.
        /// </summary>
        public static String AdminConnectionString
        {
            get { return _adminConnectionString; }
            set { _adminConnectionString = value; }
        }
		public static string DataHelperAssembly
		{
			get{return _dataHelperAssembly;}
			set{_dataHelperAssembly = value;}
		}
		public static string DataHelperTypeName
		{
			get{return _dataHelperTypeName;}
			set{_dataHelperTypeName = value;}
		}
		public static DataAccessHelper.DataSourceVersionsEnum DataHelperTypeVersion
		{
			get{return _dataHelperTypeVersion;}
			set{_dataHelperTypeVersion = value;}
		}
		public static DataAccessHelper daHelper
		{
			get 
			{
				return GetDataAccessHelper();
			}
		}
		/// <summary>
		/// Reading this does not trigger loading. Read daHelper first, otherwise this returns
		/// MSSQLServer. After InvalidateCache it keeps the previous helper's value until the next
		/// load.
		/// </summary>
		public static DataSourcesEnum daHelperType
		{
			get
			{
				return _daHelperType;
			}
		}
		/// <summary>
		/// Attribute that stores a DataAccessHelper with admin rights on the Database.
		/// </summary>
		public static DataAccessHelper daAdminHelper
		{
			get
			{
				return GetDataAccessAdminHelper();
			}
		}
		/// <summary>
		/// Attribute that stores a DataAccessHelper with admin rights on the Database type.
		/// </summary>
		public static DataSourcesEnum daAdminHelperType
		{
			get
			{
				return _daAdminHelperType;
			}
		}
		/// <summary>
		/// Drops both cached helpers so the next daHelper or daAdminHelper read reloads them with
		/// the current settings. The recorded source types are left unchanged.
		/// </summary>
		public static void InvalidateCache()
		{
			lock(SyncRoot)
			{
				_daHelper = null;
                _daAdminHelper = null;
			}
		} 
		#endregion
		#region Private Methods
		/// <summary>
		/// Looks the type up with throwOnError and ignoreCase both true, so a missing name throws
		/// instead of returning null, and the name's casing does not matter.
		/// Activator.CreateInstance needs the type to have a public parameterless constructor.
		/// </summary>
		private static DataAccessHelper LoadDataProvider(string concreteProviderTypeName,string assemblyPath)
		{
			Assembly assembly = Assembly.LoadFrom(assemblyPath);
			Type concreteProviderType = assembly.GetType(concreteProviderTypeName,true,true);
			object instance = Activator.CreateInstance(concreteProviderType);
			if(instance is DataAccessHelper)
			{
				return (DataAccessHelper)instance;
			}
			else
			{
				// A type that is not a DataAccessHelper is rejected, and the message includes both
				// the path and the type name.
				throw new System.ArgumentException
					(string.Format("Assembly {0} and type {1} do not represent a DataAccessHelper",assemblyPath,concreteProviderTypeName));
			}
		}

		/// <summary>
		/// Function to return the correct DataAccessHelper based on the configuration.
		/// </summary>
		/// <returns>DataAccessHelper</returns>
		protected static DataAccessHelper GetDataAccessHelper()
		{
			lock(SyncRoot)
			{
				// Creation and configuration both happen inside the lock, so concurrent first
				// readers end up sharing a single helper.
				if(_daHelper == null)
				{
					_daHelper = LoadDataProvider(DataHelperTypeName,DataHelperAssembly);
					// The connection string and version are copied once, at creation. Later
					// changes to the static settings do not reach this cached instance.
					_daHelper.ConnectionString = _connectionString;
					_daHelper.DBVersion = _dataHelperTypeVersion;
					_daHelperType = GetDataSourceType(_daHelper);
				}
			}
			return _daHelper;
		}
        /// <summary>
        /// Function to return the correct DataAccessHelper with admin rights based on the configuration.
        /// </summary>
        /// <returns>DataAccessHelper</returns>
        protected static DataAccessHelper GetDataAccessAdminHelper()
        {
            lock (SyncRoot)
            {
                if (_daAdminHelper == null)
                {
                    // Uses the same assembly and type as the ordinary helper and differs only in
                    // connection string, so both helpers must target the same kind of database.
                    _daAdminHelper = LoadDataProvider(DataHelperTypeName, DataHelperAssembly);
                    _daAdminHelper.ConnectionString = _adminConnectionString;
                    _daAdminHelper.DBVersion = _dataHelperTypeVersion;
                    _daAdminHelperType = GetDataSourceType(_daAdminHelper);
                }
            }
            return _daAdminHelper;
        }

		/// <summary>
		/// Checks run in order and the first match wins, so a subclass of one of these helpers maps
		/// to its base's member. Null or any unlisted type yields Other.
		/// </summary>
		public static DataSourcesEnum GetDataSourceType(DataAccessHelper provider)
		{
			if(provider is SQLServerDataAccessHelper)
			{
				return DataSourcesEnum.MSSQLServer;
			}
			if(provider is OracleDataAccessHelper)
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
		/// Matches case-insensitively after ToLower. For example, "Oracle10G" becomes "oracle10g"
		/// and maps to Oracle10g. Unknown names yield Other, and a null argument throws at the
		/// ToLower call.
		/// </summary>
		public static DataAccessHelper.DataSourceVersionsEnum ConvertToDataSourceVersionEnum(string dataVersion)
		{
            DataAccessHelper.DataSourceVersionsEnum versionEnum = DataAccessHelper.DataSourceVersionsEnum.Other;
            switch (dataVersion.ToLower())
            {
                case "mssqlserver2000":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2000;
                    break;
                case "mssqlserver2005":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2005;
                    break;
                case "oracle9i":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.Oracle9i;
                    break;
                case "oracle10g":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.Oracle10g;
                    break;
                case "postgresql80":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.PostgreSQL80;
                    break;
                case "mysql50":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.MySQL50;
                    break;
                case "oledb":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.OleDB;
                    break;
                case "odbc":
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.ODBC;
                    break;
                default:
                    versionEnum = DataAccessHelper.DataSourceVersionsEnum.Other;
                    break;
            }
            //Return Value
            return versionEnum;
		}

		#endregion
	}
}
