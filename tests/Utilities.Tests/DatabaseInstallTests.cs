using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using MySql.Data.MySqlClient;
using Raldatro.DrareTro.Server.Utilities;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Server.Utilities.Install.Database;
using Xunit;

namespace Utilities.Tests
{
    /// <summary>
    /// Shares the "Program" collection with the other Utilities tests, which use the same MySQL
    /// server, users and console.
    /// </summary>
    [Collection("Program")]
    public class DatabaseInstallTests
    {
        private const string Admin = "draretro_util_admin", AdminPassword = "Adm1n-pw", Database = "draretro_utiltest";

        internal static void RootSql(string sql)
        {
            // Runs SQL as MySQL root through the mysql client. The SQL is wrapped in double
            // quotes, so it must contain none. A nonzero exit fails the test.
            ProcessStartInfo info = new ProcessStartInfo("mysql", "-uroot -e \"" + sql + "\"") { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static InstallOptions Options(string database = Database)
        {
            XmlDocument config = new XmlDocument();
            config.LoadXml("<configuration><DrareTro_Server><server datahelpertypename='Raldatro.DrareTro.Server.ServerCore.DataAccess.MySQLDataAccessHelper'/></DrareTro_Server></configuration>");
            // The database scripts come from the repository's bin folder, four levels above the
            // test output folder.
            string installDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin"));
            InstallOptions options = new InstallOptions(UpdateTypeEnum.FreshInstall, config, installDir, false, CurrentVersion.ConfigVersion, CurrentVersion.DatabaseVersion);
            options.Database.MachineName = "localhost";
            options.Database.DatabaseName = database;
            options.Database.AdminAuthInfo.UseIntegratedSecurity = options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
            options.Database.AdminAuthInfo.UserName = Admin;
            options.Database.AdminAuthInfo.Password = AdminPassword;
            options.Database.ServiceAuthInfo.UserName = "draretro_util_svc";
            options.Database.ServiceAuthInfo.Password = "svc-pw";
            return options;
        }

        private static string Version(string table, string database = Database)
        {
            // Versions are read with the service login, so a successful read also shows that login
            // was created with access.
            using (MySqlConnection connection = new MySqlConnection(Options(database).Database.ServiceConnectionString))
            {
                connection.Open();
                return Convert.ToString(new MySqlCommand("SELECT MAX(DatabaseVersion) FROM " + table, connection).ExecuteScalar());
            }
        }

        [Fact]
        public void InstallerCreatesTheFourDatabasesAndTheServiceLoginThroughTheMysqlClient()
        {
            ProgramTests.Run("help");
            // Starts from no database and an admin with full grant rights. The installer itself
            // must then create the databases and the service login.
            RootSql("DROP DATABASE IF EXISTS " + Database + "; CREATE OR REPLACE USER " + Admin + "@localhost IDENTIFIED BY '" + AdminPassword + "'; GRANT ALL ON *.* TO " + Admin + "@localhost WITH GRANT OPTION;");

            MySqlDatabaseInstaller installer = new MySqlDatabaseInstaller(Options());
            installer.AssertValidAdminConnectionString();
            installer.BuildDatabase();
            installer.AssertValidServiceConnectionString();

            foreach (string table in new[] { "TBL_DRARETRO_VERSIONS", "TBL_MUC_VERSIONS", "TBL_PSB_VERSIONS", "TBL_ARC_VERSIONS" })
                Assert.Equal("24.0.0.0", Version(table));
        }

        [Fact]
        public void InstallerCreatesAndFillsAMixedCaseDatabaseUnderTheNameGiven()
        {
            const string mixed = "DrareTro_UtilCase";
            ProgramTests.Run("help");
            // Both the mixed-case name and its lower-case form are dropped, so a database left by
            // an earlier run under either name cannot satisfy the check.
            RootSql("DROP DATABASE IF EXISTS " + mixed + "; DROP DATABASE IF EXISTS " + mixed.ToLower() + "; CREATE OR REPLACE USER " + Admin + "@localhost IDENTIFIED BY '" + AdminPassword + "'; GRANT ALL ON *.* TO " + Admin + "@localhost WITH GRANT OPTION;");

            new MySqlDatabaseInstaller(Options(mixed)).BuildDatabase();

            Assert.Equal("24.0.0.0", Version("TBL_DRARETRO_VERSIONS", mixed));
        }

        [Fact]
        public void SecondRunOnACurrentDatabaseRunsNoScript()
        {
            InstallerCreatesTheFourDatabasesAndTheServiceLoginThroughTheMysqlClient();
            // Removes a procedure the scripts create. A second build that ran any script would
            // recreate it, so its absence shows none ran.
            RootSql("DROP PROCEDURE " + Database + ".PRC_ReadLatestDraretroDatabaseVersion;");

            new MySqlDatabaseInstaller(Options()).BuildDatabase();

            using (MySqlConnection connection = new MySqlConnection(Options().Database.ServiceConnectionString))
            {
                connection.Open();
                Assert.Equal(0L, new MySqlCommand("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = 'PRC_ReadLatestDraretroDatabaseVersion'", connection).ExecuteScalar());
            }
        }
    }
}
