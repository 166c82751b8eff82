/*
 * Holds the database settings for an install and turns them into provider-specific connection
 * strings. The XML-based constructor reads the current provider and connection string from the
 * configuration and splits the string into machine, instance and database fields; with no
 * connection string for SQL Server on an embedded install it fills in a local instance and
 * generated file names instead. The public properties let the install wizard change those fields
 * afterwards. Every connection-string property funnels into CreateConnectionString, which switches
 * on the provider, so the Provider value must be set before any string is built. Admin and service
 * strings differ only in which DBAuthenticationInfo they use.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Principal;
using Npgsql;
using Raldatro.DrareTro.Server.Utilities.Install.Database;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;
using MySql.Data.MySqlClient;

namespace Raldatro.DrareTro.Server.Utilities.Install {
    /// <summary>
    /// The provider chosen here drives every switch in DatabaseInstallOptions and picks the
    /// installer in DatabaseInstallPipeline.
    /// </summary>
    [Serializable]
    public enum DBProviderEnum {
        MSSQL2000,
        Oracle9i10g,
        PostgreSQL,
	MySQL
    }

    /// <summary>
    /// DatabaseInstallPipeline forces UseExistingDatabase for every update type except
    /// FreshInstall.
    /// </summary>
    [Serializable]
    public enum DBInstallTypeEnum {
	UseExistingDatabase,
        CreateNewDatabase,
	CreateComponentsInExistingDatabase
    }

    /// <summary>
    /// Oracle counterpart of the install type; set to Existing by DatabaseInstallPipeline for
    /// non-fresh installs.
    /// </summary>
    [Serializable]
    public enum DBOracleInstallTypeEnum {
        Automated,
	Manual,
	Existing,
	NoTablespace
    }

    [Serializable]
    public enum DBPostgreInstallTypeEnum {
        Automated,
        Manual,
        Existing
    }

    /// <summary>
    /// Serializable settings bag; every field has a usable default, so an instance made with the
    /// parameterless constructor already yields SQL Server strings for "(local)".
    /// </summary>
    [Serializable]
    public class DatabaseInstallOptions {
        #region Private Members
        /// <summary>
        /// True when the SQL Server data source carries a named instance; it controls
        /// MachineNameWithInstance, not CreateConnectionString.
        /// </summary>
        private bool _useInstance = false;
        private string _databaseName = string.Empty;
        /// <summary>
        /// Stays "(local)" whenever Load finds no connection string and the embedded branch does
        /// not run.
        /// </summary>
        private string _machineName = "(local)";
        private string _instanceName = string.Empty;
        private string _dataFilePath = string.Empty;
        private string _logFilePath = string.Empty;
        /// <summary>
        /// Default for new installs; DatabaseInstallPipeline overrides it to UseExistingDatabase
        /// for any update that is not a fresh install.
        /// </summary>
        private DBInstallTypeEnum _installType = DBInstallTypeEnum.CreateNewDatabase;
        /// <summary>
        /// Left unassigned, this starts as the first enum member, MSSQL2000, until Load or the
        /// Provider setter changes it.
        /// </summary>
        private DBProviderEnum _dbProvider;
        /// <summary>
        /// Both auth objects start with integrated security on and empty credentials (see
        /// DBAuthenticationInfo).
        /// </summary>
        private DBAuthenticationInfo _adminAuthInfo = new DBAuthenticationInfo();
        private DBAuthenticationInfo _serviceAuthInfo = new DBAuthenticationInfo();
        private bool _embeddedDB = false;
        private DBOracleInstallTypeEnum _oracleInstallType;
        private DBPostgreInstallTypeEnum _postgreInstallType;
        private string _oracleTablespaceFilePath = string.Empty;
        private string _postgreTablespaceFilePath = string.Empty;
        /// <summary>
        /// Default tablespace name and the default maintenance database used for PostgreSQL.
        /// </summary>
        private string _postgreTablespace = "DRARETRO";
        private string _postgreMasterDatabase = "template1";
	/// <summary>
	/// Defaults to true; this class only stores the flag and never reads it itself.
	/// </summary>
	private bool _sameAuthInfo = true;
        #endregion

        /// <summary>
        /// Leaves every field at its default; the caller must set Provider and the other values
        /// through the properties.
        /// </summary>
        public DatabaseInstallOptions() {
        }

        /// <summary>
        /// The embedded flag is stored before Load runs, and Load also receives it directly to
        /// choose the SQL Server fallback.
        /// </summary>
        public DatabaseInstallOptions(XmlDocument config, bool embeddedDB, string installPath) {
            _embeddedDB = embeddedDB;
            Load(config, embeddedDB, installPath);
        }

        /// <summary>
        /// Reads the provider and connection string from the configuration document, then fills
        /// only the fields that the provider's branch touches; every other field keeps its default.
        /// </summary>
        private void Load(XmlDocument config, bool embeddedDB, string installPath) {
            string connStr = ConfigurationUpdateStep.GetDatabaseConnectionString(config);
            _dbProvider = ConfigurationUpdateStep.GetCurrentDatabaseProvider(config);

            // A provider value with no case here leaves all fields at their defaults.
            switch (_dbProvider) {
                case DBProviderEnum.MSSQL2000: {
                        if (!String.IsNullOrEmpty(connStr)) {
                            // The connection object is only used to parse the string; it is never
                            // opened here, so no server has to be reachable.
                            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connStr)) {
                                // The instance split only happens when the backslash comes after
                                // the first character. For example, "srv\\DRARETRO" gives machine
                                // "srv" and instance "DRARETRO", while a DataSource that starts
                                // with a backslash is treated as a plain machine name.
                                _useInstance = conn.DataSource.IndexOf(@"\") > 0;

                                if (_useInstance) {
                                    // Only the first two parts are used; "a\b\c" gives machine "a"
                                    // and instance "b".
                                    string[] dataSourceInfo = conn.DataSource.Split(new char[] { '\\' });
                                    this._instanceName = dataSourceInfo[1];
                                    this._machineName = dataSourceInfo[0];
                                }
                                else {
                                    this._machineName = conn.DataSource;
                                }

                                // An empty catalog in the connection string leaves the database
                                // name empty, so Initial Catalog is later omitted.
                                this._databaseName = conn.Database;
                            }
                        }
                        else if (embeddedDB) {
                            // Embedded fallback: with no connection string, SQL Server is assumed
                            // at (local)\DRARETRO with integrated security for both admin and
                            // service logins.
                            _useInstance = true;
                            _instanceName = "DRARETRO";
                            _machineName = "(local)";
                            _databaseName = "DrareTroDB";
                            _installType = DBInstallTypeEnum.CreateNewDatabase;
                            _adminAuthInfo.UseIntegratedSecurity = true;
                            _serviceAuthInfo.UseIntegratedSecurity = true;
                            // Format "N" gives 32 hex digits with no hyphens, and the same value
                            // names both files, so the .mdf and .ldf of one install always pair
                            // up.
                            string guid = Guid.NewGuid().ToString("N");
                            _dataFilePath = Path.Combine(installPath, string.Format("DrareTroDB-{0}.mdf", guid));
                            _logFilePath = Path.Combine(installPath, string.Format("DrareTroDB-{0}.ldf", guid));
                        }
                    }
                    break;

                case DBProviderEnum.Oracle9i10g: {
                        if (!String.IsNullOrEmpty(connStr)) {
                            // For Oracle only the data source is taken from the string; the
                            // database name is always set to "DRARETRO" and the admin auth info is
                            // left alone.
                            using (System.Data.OracleClient.OracleConnection conn = new System.Data.OracleClient.OracleConnection(connStr)) {
                                _useInstance = false;
                                _machineName = conn.DataSource;
                                _databaseName = "DRARETRO";
                                _serviceAuthInfo.UseIntegratedSecurity = false;
                            }
                        }
                    }
                    break;

		case DBProviderEnum.PostgreSQL: {
                        if (!String.IsNullOrEmpty(connStr)) {
                            using (NpgsqlConnection conn = new NpgsqlConnection(connStr)) {
                                _useInstance = false;
                                // PostgreSQL stores Host as the machine name; the port, if any, is
                                // not carried over.
                                _machineName = conn.Host;
                                _databaseName = conn.Database;
                                _serviceAuthInfo.UseIntegratedSecurity = false;
                                // The service login switches to a fixed "draretro" user with SQL
                                // authentication; the password stays as it was.
                                _serviceAuthInfo.UserName = "draretro";
                            }
                        }
                    }
                    break;

 		case DBProviderEnum.MySQL: {
                        if (!String.IsNullOrEmpty(connStr)) {
                            // Same handling as PostgreSQL, but the machine comes from DataSource
                            // and the service user is again "draretro".
                            using (MySqlConnection conn = new MySqlConnection(connStr)) {
                                _useInstance = false;
                                _machineName = conn.DataSource;
                                _databaseName = conn.Database;
                                _serviceAuthInfo.UseIntegratedSecurity = false;
                                _serviceAuthInfo.UserName = "draretro";
                            }
                        }
                    }
                    break;
           }
        }

	#region "DataHelper"
        /// <summary>
        /// Both data-helper values name the assembly and type that the server loads for the chosen
        /// provider.
        /// </summary>
        public string DataHelperAssembly {
            get {
                return "Raldatro.DrareTro.Server.ServerCore.dll";
            }
        }

	/// <summary>
	/// Exposes the flag for the wizard; nothing in this class branches on it.
	/// </summary>
	public bool UseSameAuthInfo {
	    get {
	        return _sameAuthInfo;
	    }
	    set {
	        _sameAuthInfo = value;
	    }
	}

        /// <summary>
        /// Returns the fully qualified helper type for the provider, or null when the provider
        /// value matches no case.
        /// </summary>
        public string DataHelperTypeName {
            get {
                switch (_dbProvider) {
                    case DBProviderEnum.MSSQL2000:
                        return "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper";

                    case DBProviderEnum.Oracle9i10g:
                        return "Raldatro.DrareTro.Server.ServerCore.DataAccess.OracleDataAccessHelper";

                    case DBProviderEnum.PostgreSQL:
                        return "Raldatro.DrareTro.Server.ServerCore.DataAccess.PostgreDataAccessHelper";

		    case DBProviderEnum.MySQL:
		        return "Raldatro.DrareTro.Server.ServerCore.DataAccess.MySQLDataAccessHelper";
                }

                return null;
            }
        }

        /// <summary>
        /// Maps the provider to the DataAccessHelper version enum used with DataHelperTypeName.
        /// </summary>
        public DataAccessHelper.DataSourceVersionsEnum DataHelperTypeVersion {
            get {
                switch (_dbProvider) {
                    case DBProviderEnum.MSSQL2000:
                        return DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2000;

                    case DBProviderEnum.Oracle9i10g:
                        return DataAccessHelper.DataSourceVersionsEnum.Oracle9i;

		    case DBProviderEnum.MySQL:
		        return DataAccessHelper.DataSourceVersionsEnum.MySQL50;

                    case DBProviderEnum.PostgreSQL:
                        return DataAccessHelper.DataSourceVersionsEnum.PostgreSQL80;
                }

                // Any unmatched provider value falls back to the SQL Server 2000 version, unlike
                // DataHelperTypeName, which returns null.
                return DataAccessHelper.DataSourceVersionsEnum.MSSQLServer2000;
            }
        }
        #endregion
        
	#region "Database Values"
        public DBProviderEnum Provider {
            get {
                return _dbProvider;
            }
            set {
                _dbProvider = value;
            }
        }

	public DBInstallTypeEnum InstallType {
            get {
                return _installType;
            }

            set {
                _installType = value;
            }
        }

        public DBOracleInstallTypeEnum OracleInstallType {
            get {
                return _oracleInstallType;
            }

            set {
                _oracleInstallType = value;
            }
        }

        public string OracleTablespaceFilePath {
            get {
                return _oracleTablespaceFilePath;
            }

            set {
                _oracleTablespaceFilePath = value;
            }
        }

	public DBPostgreInstallTypeEnum PostgreInstallType {
            get {
                return _postgreInstallType;
            }

            set {
                _postgreInstallType = value;
            }
        }

        public string PostgreTablespaceFilePath {
            get {
                return _postgreTablespaceFilePath;
            }

            set {
                _postgreTablespaceFilePath = value;
            }
        }

        /// <summary>
        /// Doubles every backslash so the path can sit inside an escaped string literal: "C:\pg\ts"
        /// becomes "C:\\pg\\ts". Null or empty is returned unchanged.
        /// </summary>
        public string PostgreEscapedTablespaceFilePath {
            get {
                if (string.IsNullOrEmpty(_postgreTablespaceFilePath)) {
                    return _postgreTablespaceFilePath;
                }

                return _postgreTablespaceFilePath.Replace(@"\", @"\\");
            }
        }

        public string PostgreTablespace {
            get {
                return _postgreTablespace;
            }

            set {
                _postgreTablespace = value;
            }
        }

        public string PostgreMasterDatabase {
            get {
                return _postgreMasterDatabase;
            }

            set {
                _postgreMasterDatabase = value;
            }
        }

        public string MachineName {
            get {
                return _machineName;
            }

            set {
                _machineName = value;
            }
        }

        /// <summary>
        /// Gives "srv\DRARETRO" when UseInstance is true; otherwise the machine name alone, even if
        /// InstanceName is set.
        /// </summary>
        public string MachineNameWithInstance {
            get {
                if (this._useInstance) {
                    return string.Format("{0}\\{1}", this._machineName, this._instanceName);
                }

                return this._machineName;
            }
        }

        public bool UseInstance {
            get {
                return _useInstance;
            }

            set {
                _useInstance = value;
            }
        }

        public string InstanceName {
            get {
                return _instanceName;
            }

            set {
                _instanceName = value;
            }
        }

        public string DatabaseName {
            get {
                return _databaseName;
            }

            set {
                _databaseName = value;
            }
        }

        public string DataFilePath {
            get {
                return _dataFilePath;
            }
            
            set {
                _dataFilePath = value;
            }
        }

        public string LogFilePath {
            get {
                return _logFilePath;
            }

            set {
                _logFilePath = value;
            }
        }

        /// <summary>
        /// Built fresh on every read from the current fields, so changes made by the wizard show up
        /// immediately.
        /// </summary>
        public string ServiceConnectionString {
            get {
                return CreateConnectionString(_machineName, _databaseName, _instanceName, _serviceAuthInfo);
            }
        }

        /// <summary>
        /// Passing an empty database name drops Initial Catalog for SQL Server and Database= for
        /// MySQL and PostgreSQL, giving a server-level connection.
        /// </summary>
        public string ServiceConnectionStringWithoutCatalog {
            get {
                return CreateConnectionString(_machineName, string.Empty, _instanceName, _serviceAuthInfo);
            }
        }

        /// <summary>
        /// Same as the service string except that it uses the admin credentials.
        /// </summary>
        public string AdminConnectionString {
            get {
                return CreateConnectionString(_machineName, _databaseName, _instanceName, _adminAuthInfo);
            }
        }

        public string AdminConnectionStringWithoutCatalog {
            get {
                return CreateConnectionString(_machineName, string.Empty, _instanceName, _adminAuthInfo);
            }
        }

        /// <summary>
        /// Only getters are exposed; callers change the returned objects in place rather than
        /// replacing them.
        /// </summary>
        public DBAuthenticationInfo AdminAuthInfo {
            get {
                return _adminAuthInfo;
            }
        }

        public DBAuthenticationInfo ServiceAuthInfo {
            get {
                return _serviceAuthInfo;
            }
        }

        /// <summary>
        /// Always sets Integrated Security=no, so only the user name and password authenticate.
        /// </summary>
        public static string BuildOracleConnectionString(string dataSource, string username, string password) {
            return string.Format("Data Source={0};User ID={1};Password={2};Integrated Security=no;", dataSource, username, password);
        }

        /// <summary>
        /// Builds the connection string for the current provider from the given pieces rather than
        /// from the fields, so callers can swap in an empty catalog or other credentials.
        /// </summary>
        public string CreateConnectionString(string machineName, string databaseName, string instanceName, DBAuthenticationInfo authInfo) {
            switch (_dbProvider) {
                case DBProviderEnum.MSSQL2000: {
                    string dbStr = null;
                    // An empty database name yields no catalog clause at all, rather than an empty
                    // Initial Catalog.
                    if (string.IsNullOrEmpty(databaseName)) {
                        dbStr = string.Empty;
                    }
                    else {
                        dbStr = ";Initial Catalog=" + databaseName;
                    }
                    // The instance is appended whenever its name is non-empty, whatever
                    // UseInstance says; machine "srv" and instance "DRARETRO" give "srv\DRARETRO".
                    if (!string.IsNullOrEmpty(instanceName)) {
                        machineName += "\\" + instanceName;
                    }

                    // Integrated security ignores the user name and password, e.g. "Integrated
                    // Security=SSPI;Persist Security Info=False;Data Source=srv\DRARETRO;Initial
                    // Catalog=DrareTroDB".
                    if (authInfo.UseIntegratedSecurity) {
                        return "Integrated Security=SSPI;Persist Security Info=False;Data Source=" + machineName + dbStr;
                    }
                    else {
                        // SQL login form, e.g. "Persist Security Info=False;User
                        // ID=sa;Password=p;Data Source=srv\DRARETRO;Initial Catalog=DrareTroDB".
                        return string.Format("Persist Security Info=False;User ID={0};Password={1};Data Source={2}{3}", 
                            authInfo.UserName, authInfo.Password, machineName, dbStr);
                    }
                }

                case DBProviderEnum.Oracle9i10g: {
                    return BuildOracleConnectionString(databaseName, authInfo.UserName, authInfo.Password);
                }

                // PostgreSQL and MySQL ignore instanceName and UseIntegratedSecurity and always
                // send the user name and password.
                case DBProviderEnum.PostgreSQL: {
                    return BuildPostgreConnectionString(machineName, databaseName, authInfo.UserName, authInfo.Password);
                }

		case DBProviderEnum.MySQL: {
		    return BuildMySqlConnectionString(machineName, databaseName, authInfo.UserName, authInfo.Password);
		}
            }

            // Reached only for a provider value with no case above.
            return null;
        }
	
	/// <summary>
	/// User "draretro", password "p", server "db1" and database "DrareTroDB" give
	/// "Database=DrareTroDB;uid=draretro;pwd=p;Server=db1"; without a database name the prefix is
	/// omitted.
	/// </summary>
	protected string BuildMySqlConnectionString(String machineName, String databaseName, String user, String password)
	{
	    string connStr = string.Format("uid={0};pwd={1};Server={2}", user, password, machineName);

            if (!string.IsNullOrEmpty(databaseName))
            {
                connStr = "Database=" + databaseName + ";" + connStr;
            }

	    return connStr;
	}

        /// <summary>
        /// Same layout as the MySQL builder with PostgreSQL key names: "Database=DrareTroDB;User
        /// ID=draretro;Password=p;Server=db1".
        /// </summary>
        protected string BuildPostgreConnectionString(String machineName, String databaseName, String user, String password)
        {
            string connStr = string.Format("User ID={0};Password={1};Server={2}", user, password, machineName);

            if (!string.IsNullOrEmpty(databaseName))
            {
                connStr = "Database=" + databaseName + ";" + connStr;
            }

            return connStr;
        }
        #endregion
    }

    /// <summary>
    /// Credentials for one database login; UserName and Password are used only when
    /// UseIntegratedSecurity is false.
    /// </summary>
    [Serializable]
    public class DBAuthenticationInfo {
        /// <summary>
        /// Integrated security is on by default, so the credential fields stay empty until a
        /// provider branch or the wizard sets them.
        /// </summary>
        private bool _useIntegratedSecurity = true;
        private string _username = string.Empty;
        private string _password = string.Empty;
        
	public bool UseIntegratedSecurity {
            get {
                return _useIntegratedSecurity;
            }

            set {
                _useIntegratedSecurity = value;
            }
        }

        public string UserName {
            get {
                return _username;
            }

            set {
                _username = value;
            }
        }

        public string Password {
            get {
                return _password;
            }

            set {
                _password = value;
            }
        }
    }
}
