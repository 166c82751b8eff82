/*
 * Installs and upgrades the four MSSQL databases (main, MUC, PubSub and Archive). The constructor
 * fills one ordered list of update steps per database. The overrides supply what the base
 * installer needs: connections, version-read adapters, a database-list query, a CREATE DATABASE
 * command and a way to run script files. Script files are run by starting osql.exe from the
 * install directory, not through ADO.NET. Service-user setup opens its own connections with the
 * admin connection strings and traces each failed call as a warning instead of stopping.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Raldatro.DrareTro.Server.ServerCore;
using System.IO;
using System.Diagnostics;
using System.DirectoryServices;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    [Traceable(Raldatro.Trace.TraceLevel.Info)]
    public class MSSQLDatabaseInstaller : DatabaseInstallerBase
    {
        /// <summary>
        /// Relative to InstallOptions.InstallDirectory; this folder must also hold osql.exe, which
        /// ExecuteSQLScript starts with this folder as its working directory.
        /// </summary>
        public readonly static string BaseScriptDirectory = Path.Combine("Database", "MSSQL");
        public readonly static string CreateScriptDirectory = Path.Combine(BaseScriptDirectory, "Create Scripts");
        public readonly static string MiscScriptDirectory = Path.Combine(BaseScriptDirectory, "Misc Scripts");
        public readonly static string ChangeScriptDirectory = Path.Combine(BaseScriptDirectory, "Change Scripts");

        public MSSQLDatabaseInstaller(InstallOptions options)
            : base(DBProviderEnum.MSSQL2000, options)
        {

            // Each list keeps the order of these Add calls; the first main entry and the first
            // PubSub entry are the creation steps that start at VersionZero.
            UpdateSteps.Add(new MSSQLDatabaseCreate());
            UpdateSteps.Add(new MSSQLDatabase20to21());
            UpdateSteps.Add(new MSSQLDatabase21to22());
            UpdateSteps.Add(new MSSQLDatabase22to23());
            UpdateSteps.Add(new MSSQLDatabase23to24());
            UpdateSteps.Add(new MSSQLDatabaseSprocs());

            MUCUpdateSteps.Add(new MSSQLMUCDatabaseCreate());
            MUCUpdateSteps.Add(new MSSQLMUCDatabase20to22());
            MUCUpdateSteps.Add(new MSSQLMUCDatabase22to23());
            MUCUpdateSteps.Add(new MSSQLMUCDatabase23to24());
            MUCUpdateSteps.Add(new MSSQLMUCDatabaseSprocs());

            PubSubUpdateSteps.Add(new MSSQLPubSubDatabaseCreate());
            PubSubUpdateSteps.Add(new MSSQLPubSubDatabase22to23());
            PubSubUpdateSteps.Add(new MSSQLPubSubDatabase23to24());
            PubSubUpdateSteps.Add(new MSSQLPubSubDatabaseSprocs());

            ArchiveUpdateSteps.Add(new MSSQLArchiveDatabaseCreate());
            ArchiveUpdateSteps.Add(new MSSQLArchiveDatabaseSprocs());
        }



        #region Implementation of abstract members

        protected override IDbConnection GetConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// The command carries no connection, so the caller has to assign one before running it; it
        /// reads every database name on the server from the master catalog.
        /// </summary>
        protected override IDbCommand GetDatabaseListCommand()
        {
            return new SqlCommand("select [name] from master.dbo.sysdatabases");
        }

        protected override IDbDataAdapter GetCurrentMUCVersionDataAdapter(IDbConnection cxn)
        {
            // cxn must be a SqlConnection: the as cast turns any other connection type into null
            // and leaves the command without a connection.
            return new SqlDataAdapter(new SqlCommand("EXEC PRC_MUC_ReadLatestMUCDatabaseVersion", cxn as SqlConnection));
        }

        protected override IDbDataAdapter GetCurrentPubSubVersionDataAdapter(IDbConnection cxn)
        {
            return new SqlDataAdapter(new SqlCommand("EXEC PRC_PSB_ReadLatestPubSubDatabaseVersion", cxn as SqlConnection));
        }

        protected override IDbDataAdapter GetCurrentArchiveVersionDataAdapter(IDbConnection cxn)
        {
            return new SqlDataAdapter(new SqlCommand("EXEC PRC_ARC_ReadLatestArchiveDatabaseVersion", cxn as SqlConnection));
        }

        protected override IDbDataAdapter GetCurrentVersionDataAdapter(IDbConnection cxn)
        {
            return new SqlDataAdapter(new SqlCommand("EXEC PRC_ReadLatestDraretroDatabaseVersion", cxn as SqlConnection));
        }

        /// <summary>
        /// Returns null; the service login and database user are created by
        /// CreateServiceUserIfNotExists below instead.
        /// </summary>
        protected override IDbCommand GetCreateServiceUserCommand()
        {
            return null;
        }

        /// <summary>
        /// Looks up the NetBIOS name of the current Active Directory domain. It reads the default
        /// naming context from rootDSE, then scans the partitions container for the entry whose
        /// nCName matches it. For example, a context of DC=example,DC=local that matches a
        /// partition whose NetBIOSName is EXAMPLE returns EXAMPLE; an empty context or no matching
        /// partition returns an empty string.
        /// </summary>
        protected string GetNetBIOSDomainName()
        {
            string netBIOSDomainName = string.Empty;

            DirectoryEntry rootDirectoryEntry = new DirectoryEntry("LDAP://rootDSE");
            string defaultNamingContext = (string)rootDirectoryEntry.Properties["DefaultNamingContext"][0];

            if (string.IsNullOrEmpty(defaultNamingContext))
            {
                return netBIOSDomainName;
            }

            DirectoryEntry partitionsDirectoryEntry = new DirectoryEntry("LDAP://CN=Partitions,CN=Configuration," + defaultNamingContext);

            foreach (DirectoryEntry partition in partitionsDirectoryEntry.Children)
            {
                if (defaultNamingContext.Equals(partition.Properties["nCName"][0]))
                {
                    netBIOSDomainName = (string)partition.Properties["NetBIOSName"][0];
                    break;
                }
            }

            return netBIOSDomainName;
        }

        /// <summary>
        /// Creates the service login, makes it a database user and adds it to db_owner, using two
        /// connection scopes: server-level login calls run on the catalog-less admin connection,
        /// and database-level calls run on the admin connection to the target database. Every
        /// failure is traced as a warning and swallowed, so a rerun against an existing login
        /// carries on.
        /// </summary>
        protected override void CreateServiceUserIfNotExists()
        {         
            string serviceUserName;
            string createUserScript;
            string setDefaultDatabaseScript;
            string setDefaultLanguageScript;

            if (DatabaseOptions.ServiceAuthInfo.UseIntegratedSecurity)
            {
                // With integrated security the service runs as the machine account, whose Windows
                // login name ends in $. For machine SRV01 in domain CORP the login becomes
                // CORP\SRV01$; with an empty UserDomainName it stays SRV01$.
                string netBIOSDomain = Environment.MachineName + "$";

                string userDomainName = Environment.UserDomainName;

                if (!string.IsNullOrEmpty(userDomainName))
                {
                    netBIOSDomain = userDomainName + "\\" + netBIOSDomain;
                }

                serviceUserName = netBIOSDomain;
                // sp_grantlogin admits an existing Windows account, so no password is sent; the
                // SQL-authentication branch below uses sp_addlogin, which creates the login with a
                // password.
                createUserScript = "EXEC master.dbo.sp_grantlogin @loginame = @login";
            }
            else
            {
                serviceUserName = DatabaseOptions.ServiceAuthInfo.UserName;
                createUserScript = "EXEC sp_addlogin @loginame = @login, @passwd = @password";
            }

            // Set the default database to the DrareTro Database
            setDefaultDatabaseScript = "EXEC master.dbo.sp_defaultdb @loginame = @login, @defdb = @database";
            // Set the default language for login to english
            setDefaultLanguageScript = "EXEC master.dbo.sp_defaultlanguage @loginame = @login";

            using (SqlCommand createUserCommand = new SqlCommand(createUserScript))
            using (SqlCommand setDefaultDatabaseCommand = new SqlCommand(setDefaultDatabaseScript))
            using (SqlCommand setDefaultLanguageCommand = new SqlCommand(setDefaultLanguageScript))
            using (SqlConnection createUserConnection = new SqlConnection(DatabaseOptions.AdminConnectionStringWithoutCatalog))
            {
                createUserConnection.Open();

                createUserCommand.CommandType = setDefaultDatabaseCommand.CommandType = setDefaultLanguageCommand.CommandType = CommandType.Text;
                createUserCommand.Connection = setDefaultDatabaseCommand.Connection = setDefaultLanguageCommand.Connection = createUserConnection;

                // Null option values are replaced by empty strings, because a parameter whose
                // Value is null, rather than DBNull, is not sent to the server.
                createUserCommand.Parameters.AddWithValue("@login", serviceUserName ?? string.Empty);
                // Only the sp_addlogin script declares @password, so that parameter is added only
                // for SQL authentication.
                if (!DatabaseOptions.ServiceAuthInfo.UseIntegratedSecurity)
                    createUserCommand.Parameters.AddWithValue("@password", DatabaseOptions.ServiceAuthInfo.Password ?? string.Empty);
                setDefaultDatabaseCommand.Parameters.AddWithValue("@login", serviceUserName ?? string.Empty);
                setDefaultDatabaseCommand.Parameters.AddWithValue("@database", DatabaseOptions.DatabaseName ?? string.Empty);
                setDefaultLanguageCommand.Parameters.AddWithValue("@login", serviceUserName ?? string.Empty);

                // One try covers all three calls. When the login already exists and sp_grantlogin
                // or sp_addlogin throws, the default database and language are not set on this run
                // either.
                try
                {
                    createUserCommand.ExecuteNonQuery();
                    setDefaultDatabaseCommand.ExecuteNonQuery();
                    setDefaultLanguageCommand.ExecuteNonQuery();
                }
                catch(Exception ex)
                {
                     WTrace.TraceWarning("db", typeof(MSSQLDatabaseInstaller), "Error creating service user login. {0}", ex);
                     // If it fails... doesnt matter, we just assume it's already
                     // there...
                }
            }

            // sp_grantdbaccess maps the login to a user of the same name in the current database,
            // which is why this connection uses the admin string with the target catalog.
            string createRightsScript = "EXEC sp_grantdbaccess @loginame = @login, @name_in_db = @login";

            using (SqlCommand createRightsCommand = new SqlCommand(createRightsScript))
            {
                string elevateRightsScript = "EXEC sp_addrolemember 'db_owner', @login";
                using (SqlCommand elevateRightsCommand = new SqlCommand(elevateRightsScript))
                using (SqlConnection createUserConnection = new SqlConnection(DatabaseOptions.AdminConnectionString))
                {
                    createUserConnection.Open();
                    createRightsCommand.Connection = createUserConnection;
                    elevateRightsCommand.Connection = createUserConnection;

                    createRightsCommand.Parameters.AddWithValue("@login", serviceUserName ?? string.Empty);
                    elevateRightsCommand.Parameters.AddWithValue("@login", serviceUserName ?? string.Empty);

                    // For integrated security sp_grantdbaccess is skipped, and only
                    // sp_addrolemember runs for the login name.
                    if (!DatabaseOptions.ServiceAuthInfo.UseIntegratedSecurity)
                    {
                        try
                        {
                            createRightsCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            WTrace.TraceWarning("db", typeof(MSSQLDatabaseInstaller), "Error creating service user in database. {0}", ex);
                            // if it fails chances are it is already there.
                        }
                    }

                    // This call has its own try, so a failed grant above does not stop the
                    // db_owner membership attempt.
                    try
                    {
                        elevateRightsCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        WTrace.TraceWarning("db", typeof(MSSQLDatabaseInstaller), "Error granting service user dbo rights. {0}", ex);
                        // if it fails chances are it is already there.
                    }
                }
            }
        }

        /// <summary>
        /// Runs a script as the admin account against the instance-qualified server and the target
        /// database, passing the work to the osql helper below.
        /// </summary>
        protected override void ExecuteSQLScript(string filename)
        {
            DatabaseInstallOptions options = this.DatabaseOptions;
            DBAuthenticationInfo authInfo = this.DatabaseOptions.AdminAuthInfo;
            ExecuteSQLScript(
                authInfo.UseIntegratedSecurity,
                authInfo.UserName,
                authInfo.Password,
                options.MachineNameWithInstance,
                options.DatabaseName,
                filename);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Resolves the script path against the install directory, checks that the file exists,
        /// builds an osql command line and waits for the process to end. A non-zero exit code
        /// becomes an InvalidOperationException that names the script. osql.exe is looked for in
        /// the install directory's Database\MSSQL folder, which is also its working directory.
        /// </summary>
        private void ExecuteSQLScript(bool useIntegratedSecurity, string username, string pw, string server, string database, string filename)
        {            

            string directory = Path.Combine(InstallOptions.InstallDirectory, BaseScriptDirectory);
            string scriptPath = Path.Combine(InstallOptions.InstallDirectory, filename);

            if (!File.Exists(scriptPath))
                throw new FileNotFoundException(String.Format("The SQL Script '{0}' was not found", scriptPath));

            // -l60 sets a 60-second login timeout, -d the database, -S the server and -i the input
            // file. For database Draretro on server HOST\INST the string starts -l60 -dDraretro
            // -SHOST\INST -i followed by the quoted full script path.
            string argumentString = String.Format("-l60 -d{0} -S{1} -i\"{2}\"", database, server, scriptPath);

            if (useIntegratedSecurity)
            {
                // -E makes osql log in with the current Windows identity; otherwise -U and -P pass
                // the admin user name and password on the command line.
                argumentString = String.Format("{0} -E", argumentString);
            }
            else
            {
                argumentString = String.Format("{0} -U{1} -P{2}", argumentString, username, pw);
            }

            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(directory, "osql.exe"), argumentString);
            psi.WorkingDirectory = directory;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            
            Process process = Process.Start(psi);
            // A non-zero exit code from osql raises an exception here.
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException(String.Format("The SQL Script '{0}' failed with exit code {1}", scriptPath, process.ExitCode));
        }

        #endregion

        /// <summary>
        /// When both file paths are set, the database gets explicit data and log files; if either
        /// path is empty, the plain form lets the server choose file locations and sizes. In the
        /// explicit form each file starts at 10 MB, grows by 5% and has no size limit, and its
        /// logical name is the trimmed database name plus _Data or _Log. Single quotes in the paths
        /// are doubled for the string literal, so C:\Data\o'x.mdf becomes 'C:\Data\o''x.mdf'; the
        /// database name is inserted as given.
        /// </summary>
        protected override IDbCommand GetCreateDatabaseCommand(IDbConnection cxn)
        {
            IDbCommand command = cxn.CreateCommand();
            command.CommandType = CommandType.Text;
            if (string.IsNullOrEmpty(DatabaseOptions.DataFilePath) || string.IsNullOrEmpty(DatabaseOptions.LogFilePath))
            {
                command.CommandText = "CREATE DATABASE " + DatabaseOptions.DatabaseName;
            }
            else
            {
                command.CommandText = "CREATE DATABASE " + DatabaseOptions.DatabaseName + Environment.NewLine +
                    " ON " + Environment.NewLine +
                    " ( NAME = " + DatabaseOptions.DatabaseName.Trim() + "_Data, " + Environment.NewLine +
                    " FILENAME = '" + DatabaseOptions.DataFilePath.Replace("'", "''") + "', " + Environment.NewLine +
                    " SIZE = 10, " + Environment.NewLine +
                    " MAXSIZE = UNLIMITED, " + Environment.NewLine +
                    " FILEGROWTH = 5% ) " + Environment.NewLine +
                    " LOG ON " + Environment.NewLine +
                    " ( NAME = " + DatabaseOptions.DatabaseName.Trim() + "_Log, " + Environment.NewLine +
                    " FILENAME = '" + DatabaseOptions.LogFilePath.Replace("'", "''") + "', " + Environment.NewLine +
                    " SIZE = 10, " + Environment.NewLine +
                    " MAXSIZE = UNLIMITED, " + Environment.NewLine +
                    " FILEGROWTH = 5% ) " + Environment.NewLine;
            }

            return command;
        }
    }
}
