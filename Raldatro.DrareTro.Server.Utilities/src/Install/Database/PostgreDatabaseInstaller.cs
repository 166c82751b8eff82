/*
 * Installs the PostgreSQL databases by running psql.exe as a child process, while Npgsql supplies
 * the connections and the version-read adapters. The install type decides what happens. Automated
 * registers create and stored-procedure steps for the main, MUC, PubSub and Archive databases, and
 * CreateMainDatabase then creates the user, tablespace, database, schema and PL/pgSQL language.
 * Manual and Existing register no steps and create nothing, but they validate the configured
 * connection strings. Setup statements go through ExecuteSQLCatchExists, which lets an
 * already-exists error pass so that setup can be repeated.
 */
using System;
using System.Text;
using System.Data;
using Npgsql;
using System.Diagnostics;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    public class PostgreDatabaseInstaller : DatabaseInstallerBase
    {
        /// <summary>
        /// Relative to InstallOptions.InstallDirectory; psql.exe is started from this folder, which
        /// is also its working directory.
        /// </summary>
        public readonly static string BaseScriptDirectory = Path.Combine("Database", "PGSQL");
        public readonly static string CreateScriptDirectory = Path.Combine(BaseScriptDirectory, "Create Scripts");
        public readonly static string MiscScriptDirectory = Path.Combine(BaseScriptDirectory, "Misc Scripts");
        public readonly static string ChangeScriptDirectory = Path.Combine(BaseScriptDirectory, "Change Scripts");

        public PostgreDatabaseInstaller(InstallOptions options)
            : base(DBProviderEnum.PostgreSQL, options)
        {
            // Only Automated fills the step lists; Manual and Existing leave all four lists empty.
            switch (options.Database.PostgreInstallType)
            {
                case DBPostgreInstallTypeEnum.Automated:
                    UpdateSteps.Add(new PostgreDatabaseCreate());
                    UpdateSteps.Add(new PostgreDatabaseSprocs());

                    MUCUpdateSteps.Add(new PostgreMUCDatabaseCreate());
                    MUCUpdateSteps.Add(new PostgreMUCDatabaseSprocs());

                    PubSubUpdateSteps.Add(new PostgrePubSubDatabaseCreate());
                    PubSubUpdateSteps.Add(new PostgrePubSubDatabaseSprocs());

                    ArchiveUpdateSteps.Add(new PostgreArchiveDatabaseCreate());
                    ArchiveUpdateSteps.Add(new PostgreArchiveDatabaseSprocs());

                    break;
                case DBPostgreInstallTypeEnum.Manual:
                case DBPostgreInstallTypeEnum.Existing:
                    break;
            }
        }

        

        #region Implementation of abstract members

        /// <summary>
        /// Returns null, and GetCreateServiceUserCommand and GetCreateDatabaseCommand do the same;
        /// instead, the user and the database are created by SetupDatabase through psql.
        /// </summary>
        protected override IDbCommand GetDatabaseListCommand()
        {
            return null;
        }

        protected override IDbCommand GetCreateServiceUserCommand()
        {
            return null;
        }

        /// <summary>
        /// Automated returns without a check; Manual and Existing require the admin connection
        /// string to be valid.
        /// </summary>
        public override void AssertValidAdminConnectionString()
        {
            switch (DatabaseOptions.PostgreInstallType)
            {
                case DBPostgreInstallTypeEnum.Automated:
                    break;
                case DBPostgreInstallTypeEnum.Manual:
                case DBPostgreInstallTypeEnum.Existing:
                    AssertValidConnectionString(DatabaseOptions.AdminConnectionString);
                    break;
            }
        }

        public override void AssertValidServiceConnectionString()
        {
            switch (DatabaseOptions.PostgreInstallType)
            {
                case DBPostgreInstallTypeEnum.Automated:
                    break;
                case DBPostgreInstallTypeEnum.Manual:
                case DBPostgreInstallTypeEnum.Existing:
                    AssertValidConnectionString(DatabaseOptions.ServiceConnectionString);
                    break;
            }
        }

        /// <summary>
        /// For Manual and Existing both strings are checked, admin first; Automated checks neither.
        /// </summary>
        public override void AssertValidConnectionStrings()
        {
            switch (DatabaseOptions.PostgreInstallType)
            {
                case DBPostgreInstallTypeEnum.Automated:
                    break;
                case DBPostgreInstallTypeEnum.Manual:
                case DBPostgreInstallTypeEnum.Existing:
                    AssertValidConnectionString(DatabaseOptions.AdminConnectionString);
                    AssertValidConnectionString(DatabaseOptions.ServiceConnectionString);
                    break;
            }
        }

        /// <summary>
        /// The order matters: the service user must exist before it can own the tablespace and the
        /// database, the database must exist before its schema, and the call handler must exist
        /// before the language that names it. Every statement runs through ExecuteSQLCatchExists,
        /// so objects left by an earlier run are passed over.
        /// </summary>
        private void SetupDatabase()
        {
            if (GetIsLocalhost())
            {
                PrepareTablespace();
            }

            try
            {
                // Runs in the master database with the admin credentials, because the service user
                // cannot log in until it exists. The password is placed inside single quotes, so
                // EscapeLiteral turns a'b into a''b; the user name is inserted as given.
                ExecuteSQLCatchExists(
                    InstallOptions.Database.PostgreMasterDatabase, 
                    InstallOptions.Database.AdminAuthInfo.UserName, 
                    InstallOptions.Database.AdminAuthInfo.Password, 
                    DatabaseOptions.MachineName,
                    "CREATE USER {0} PASSWORD '{1}' CREATEDB CREATEUSER VALID UNTIL 'infinity';", 
                    DatabaseOptions.ServiceAuthInfo.UserName, 
                    EscapeLiteral(DatabaseOptions.ServiceAuthInfo.Password));
            }
            catch (PsqlException ex)
            {
                string stdErr = ex.StandardError;
                // Only an ident authentication failure against a local server, confirmed by the
                // user, leads to SetupPostgresService. When that call returns true the whole setup
                // reruns from the start; otherwise the caught exception is rethrown.
                if (GetIsLocalhost() && !string.IsNullOrEmpty(stdErr) && stdErr.ToLower().Contains("ident authentication failed") &&
                    Program.Toolkit.ShowMessage("Would you like to change your PostgreSQL configuration from IDENT to TRUST" + System.Environment.NewLine + "for loopback and local connections?", string.Empty, UserMessageOptions.YesNo)
                    == UserMessageResult.Yes)
                {
                    if (SetupPostgresService())
                    {
                        SetupDatabase();
                        return;
                    }
                }

                throw ex;
            }


            CreateTablespace();

            // Each \\\" in the C# literal becomes a backslash and a quote in the text, and inside
            // the quoted -c argument that pair reaches psql as a plain double quote. For
            // DatabaseName Draretro, psql runs CREATE DATABASE "Draretro" with a quoted identifier
            // that keeps its case. The service user owns the new database, which is placed in the
            // PostgreTablespace tablespace.
            ExecuteSQLCatchExists(
                InstallOptions.Database.PostgreMasterDatabase,
                DatabaseOptions.ServiceAuthInfo.UserName, 
                DatabaseOptions.ServiceAuthInfo.Password, 
                DatabaseOptions.MachineName,
                "CREATE DATABASE \\\"{0}\\\" ENCODING = 'UNICODE' OWNER = {1} TABLESPACE = {2};",
                DatabaseOptions.DatabaseName,
                DatabaseOptions.ServiceAuthInfo.UserName,
                DatabaseOptions.PostgreTablespace);

            // Connects to the new database as the service user, so the schema is created inside
            // it.
            ExecuteSQLCatchExists(
                InstallOptions.Database.DatabaseName,
                DatabaseOptions.ServiceAuthInfo.UserName,
                DatabaseOptions.ServiceAuthInfo.Password,
                DatabaseOptions.MachineName,
                "CREATE SCHEMA DRARETRO AUTHORIZATION {0};",
                DatabaseOptions.ServiceAuthInfo.UserName);


            // The handler is first declared with plpgsql.so. Any failure other than already-exists
            // reaches this catch as a PsqlException from ExecuteSQLCatchExists and triggers a
            // second attempt with plpgsql.dll.
            try
            {
                ExecuteSQLCatchExists(
                    DatabaseOptions.DatabaseName,
                    DatabaseOptions.ServiceAuthInfo.UserName,
                    DatabaseOptions.ServiceAuthInfo.Password,
                    DatabaseOptions.MachineName,
                    "CREATE FUNCTION plpgsql_call_handler() RETURNS OPAQUE AS 'plpgsql.so' LANGUAGE 'C';");
            }
            catch (PsqlException)
            {
                // if we fails on a "plpgsql.so" (linux shared library) it may be on windows
                ExecuteSQLCatchExists(
                    DatabaseOptions.DatabaseName,
                    DatabaseOptions.ServiceAuthInfo.UserName,
                    DatabaseOptions.ServiceAuthInfo.Password,
                    DatabaseOptions.MachineName,
                    "CREATE FUNCTION plpgsql_call_handler() RETURNS OPAQUE AS 'plpgsql.dll' LANGUAGE 'C';");
            }

            // Registers PL/pgSQL through the handler created above; an existing language is passed
            // over.
            ExecuteSQLCatchExists(
                    DatabaseOptions.DatabaseName,
                    DatabaseOptions.ServiceAuthInfo.UserName,
                    DatabaseOptions.ServiceAuthInfo.Password,
                    DatabaseOptions.MachineName,
                    "CREATE LANGUAGE 'plpgsql' HANDLER plpgsql_call_handler LANCOMPILER 'PL/pgSQL';");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal; null stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void PrepareTablespace()
        {
        }

        private bool SetupPostgresService()
        {
            return false;
        }

        /// <summary>
        /// Runs in the master database with the service credentials and makes the service user the
        /// owner. The LOCATION literal takes the already-escaped path, while the message below
        /// shows the unescaped one.
        /// </summary>
        private void CreateTablespace()
        {
            try
            {
                ExecuteSQLCatchExists(
                        InstallOptions.Database.PostgreMasterDatabase,
                        InstallOptions.Database.ServiceAuthInfo.UserName,
                        InstallOptions.Database.ServiceAuthInfo.Password,
                        DatabaseOptions.MachineName,
                        "CREATE TABLESPACE {0} OWNER {1} LOCATION '{2}';",
                        DatabaseOptions.PostgreTablespace,
                        DatabaseOptions.ServiceAuthInfo.UserName,
                        DatabaseOptions.PostgreEscapedTablespaceFilePath);
            }
            catch (PsqlException ex)
            {
                string stdErr = ex.StandardError;

                // An error with no standard-error text, or with text other than the permission
                // failure, is rethrown. The permission failure becomes an ApplicationException
                // that tells the user to make sure the directory exists and is owned by the
                // PostgreSQL account.
                if (string.IsNullOrEmpty(stdErr))
                    throw;

                if (stdErr.Contains("could not set permissions on directory"))
                    throw new ApplicationException(
                        string.Format("Could not set permissions on tablespace directory ({0}).{1}Please be sure the tablespace file path exists and is owned by the user that PostgreSQL runs as.",
                        DatabaseOptions.PostgreTablespaceFilePath,
                        System.Environment.NewLine),
                        ex);

                throw;

            }
        }

        /// <summary>
        /// Returns true when the command succeeds, and false when psql's standard error contains
        /// "already exists" in any letter case; this lets setup steps be rerun. Any other failure,
        /// including one with no error text, is thrown again as a new PsqlException that wraps the
        /// original.
        /// </summary>
        private bool ExecuteSQLCatchExists(string databaseName, string username, string password, string server, string command, params string[] args)
        {
            try
            {
                ExecuteSQL(databaseName, username, password, server, command, args);
            }
            catch (PsqlException ex)
            {
                string stdErr = ex.StandardError;
                
	            if (string.IsNullOrEmpty(stdErr) || (!stdErr.ToLower().Contains("already exists")))
	                throw new PsqlException("SQL command failed, psql returned an unexpected error message.", ex);
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the placeholders with string.Format and sends the result as a -c command with no
        /// script file. Values are inserted as given, so any quoting has to be done by the caller,
        /// as with EscapeLiteral.
        /// </summary>
        private void ExecuteSQL(string databaseName, string user, string password, string server, string commandFormat, params object[] args)
        {
            ExecuteSQLScript(databaseName, user, password, string.Format(commandFormat, args), null, server);
        }

        /// <summary>
        /// Starts psql.exe from the install directory's Database\PGSQL folder and waits for it to
        /// end. A non-zero exit code raises a PsqlException that carries the arguments, standard
        /// output and standard error; callers inspect the error text through StandardError.
        /// </summary>
        private void ExecuteSQLScript(
            string databaseName, 
            string user, 
            string password, 
            string command,
            string filename, 
            string server)
        {
            Process process = new Process();

            process.StartInfo.WorkingDirectory = Path.GetFullPath(Path.Combine(InstallOptions.InstallDirectory, BaseScriptDirectory));
            process.StartInfo.FileName = Path.Combine(process.StartInfo.WorkingDirectory, "psql.exe");
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            // The password is passed in PGPASSWORD rather than on the command line, so the
            // arguments stored in PsqlException do not contain it; a null password leaves the
            // variable unset.
            if (password != null)
                process.StartInfo.EnvironmentVariables.Add("PGPASSWORD", password);

            StringBuilder args = new StringBuilder();
            args.Append("-q ");

            // -h, -d and -U are added only when their values are present; an empty user name is
            // also left out.
            if (server != null)
                args.AppendFormat("-h {0} ", server);

            if (databaseName != null)
                args.AppendFormat("-d {0} ", databaseName);

            if (!string.IsNullOrEmpty(user))
                args.AppendFormat("-U {0} ", user);

            // A command takes precedence over a file, and with both null psql gets neither option.
            // Backslashes in the file name are doubled, so Database\PGSQL\x.sql is passed as
            // Database\\PGSQL\\x.sql.
            if (command != null)
                args.AppendFormat("-c \"{0}\" ", command);
            else if (filename != null)
                args.AppendFormat("-f \"{0}\" ", filename.Replace(@"\", @"\\"));

            process.StartInfo.Arguments = args.ToString();

            process.Start();

            StringBuilder stdOut = new StringBuilder();
            StringBuilder stdErr = new StringBuilder();

            // Both outputs are redirected, so they are read while psql runs; a child process that
            // fills an unread pipe buffer would block and never exit. The loop polls every
            // millisecond, and the ReadToEnd calls after exit collect any remaining text.
            do
            {
                ExhaustReader(process.StandardError, stdErr);
                ExhaustReader(process.StandardOutput, stdOut);
                System.Threading.Thread.Sleep(1);
            }

            while (!process.HasExited);

            stdErr.Append(process.StandardError.ReadToEnd());
            stdOut.Append(process.StandardOutput.ReadToEnd());

            if (process.ExitCode != 0)
                throw new PsqlException("SQL Command failed.", process.StartInfo.Arguments, stdOut.ToString(), stdErr.ToString());
        }

        /// <summary>
        /// Only Automated creates anything here; for Manual and Existing this method does nothing.
        /// </summary>
        protected override void CreateMainDatabase()
        {
            switch (DatabaseOptions.PostgreInstallType)
            {
                case DBPostgreInstallTypeEnum.Automated:
                    SetupDatabase(); 
                    break;
                case DBPostgreInstallTypeEnum.Manual:
                case DBPostgreInstallTypeEnum.Existing:
                    break;
            }
        }

        protected override IDbDataAdapter GetCurrentVersionDataAdapter(IDbConnection cxn)
        {
            // The command text is only the procedure name. cxn must be an NpgsqlConnection,
            // because the as cast yields null for any other connection type.
            NpgsqlCommand cmd = new NpgsqlCommand("PRC_ReadLatestDraretroDatabaseVersion");
            cmd.Connection = cxn as NpgsqlConnection;
            return new NpgsqlDataAdapter(cmd);
        }

        protected override IDbDataAdapter GetCurrentMUCVersionDataAdapter(IDbConnection cxn)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("PRC_MUC_ReadLatestMUCDatabaseVersion");
            cmd.Connection = cxn as NpgsqlConnection;
            return new NpgsqlDataAdapter(cmd);
        }

        protected override IDbDataAdapter GetCurrentPubSubVersionDataAdapter(IDbConnection cxn)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("PRC_PSB_ReadLatestPubSubDatabaseVersion");
            cmd.Connection = cxn as NpgsqlConnection;
            return new NpgsqlDataAdapter(cmd);
        }

        protected override IDbDataAdapter GetCurrentArchiveVersionDataAdapter(IDbConnection cxn)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("PRC_ARC_ReadLatestArchiveDatabaseVersion");
            cmd.Connection = cxn as NpgsqlConnection;
            return new NpgsqlDataAdapter(cmd);
        }


        protected override IDbConnection GetConnection(string connectionString)
        {
            return new NpgsqlConnection(connectionString);
        }

        /// <summary>
        /// Runs a script file against the target database with the admin credentials; passing null
        /// as the command makes the helper use -f with this file name.
        /// </summary>
        protected override void ExecuteSQLScript(string filename)
        {
            ExecuteSQLScript(
                InstallOptions.Database.DatabaseName,
                InstallOptions.Database.AdminAuthInfo.UserName,
                InstallOptions.Database.AdminAuthInfo.Password,
                null,
                filename,
                DatabaseOptions.MachineName);
        }

        #endregion

        protected override IDbCommand GetCreateDatabaseCommand(IDbConnection cxn)
        {

            return null;
        }
    }
}
