/*
 * Oracle step that builds the main database from one batch script, with VersionZero and
 * DatabaseVersion as its version pair.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class OracleDatabaseCreate : DatabaseUpdateStep {
	public OracleDatabaseCreate()
            : base(CurrentVersion.VersionZero, CurrentVersion.DatabaseVersion, new string[] {
                Path.Combine(OracleDatabaseInstaller.CreateScriptDirectory,  "Draretro Server Oracle 9i Full Batch File.sql"),
            }) {
	}
    }
}
