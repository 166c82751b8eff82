/*
 * Oracle step that builds the archive database from one batch script, with VersionZero and
 * ArchiveDatabaseVersion as its version pair.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class OracleArchiveDatabaseCreate : DatabaseUpdateStep {

        public OracleArchiveDatabaseCreate()
            : base(CurrentVersion.VersionZero, CurrentVersion.ArchiveDatabaseVersion, new string[] {
                Path.Combine(OracleDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server Oracle 9i Full Batch File.sql"),
            }) {
        }
    }
}
