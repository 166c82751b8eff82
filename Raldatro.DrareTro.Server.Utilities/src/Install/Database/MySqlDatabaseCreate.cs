/*
 * MySQL step that builds the main database from one creation script, with VersionZero and
 * DatabaseVersion as its version pair.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class MySqlDatabaseCreate : DatabaseUpdateStep {
        private static readonly string CREATION_SCRIPT = Path.Combine(MySqlDatabaseInstaller.CreateScriptDirectory, "Draretro Server MySQL 50 Database Creation.sql");

        public MySqlDatabaseCreate()
            : base(CurrentVersion.VersionZero, CurrentVersion.DatabaseVersion, new string[] { CREATION_SCRIPT })
        {
        }
    }
}
