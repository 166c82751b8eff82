/*
 * MySQL archive step that reruns the stored-procedure script; both its versions are
 * ArchiveDatabaseVersion, and the path is resolved under the creation script directory.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class MySqlArchiveDatabaseSprocs : DatabaseUpdateStep {

        private static readonly string SPROC_SCRIPT = Path.Combine(MySqlDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server MySQL 50 Stored Procedures.sql");

        public MySqlArchiveDatabaseSprocs()
            : base(CurrentVersion.ArchiveDatabaseVersion, CurrentVersion.ArchiveDatabaseVersion, new string[] { SPROC_SCRIPT }) {
        }
    }
}
