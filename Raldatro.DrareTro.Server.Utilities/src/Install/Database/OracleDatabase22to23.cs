using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class OracleDatabase22to23 : DatabaseUpdateStep {
        /// <summary>
        /// The target is 23.1, not 23.0, so a database upgraded by this step is recorded as
        /// 23.1.0.0.
        /// </summary>
        public OracleDatabase22to23()
            : base(new System.Version(22, 0, 0, 0), new System.Version(23, 1, 0, 0), new string[] {
                Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory, "Draretro Server Oracle 9i Database Upgrade 2.2 to 2.3.sql"),
            }) {
        }
    }
}
