using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
    internal class OracleMUCDatabase23to24 : DatabaseUpdateStep {
	public OracleMUCDatabase23to24()
            : base(new System.Version(23, 0, 0, 0), new System.Version(24, 0, 0, 0), new string[] {
                Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory, "MUC DrareTro Server Oracle 9i Database Upgrade 2.3 to 2.4.sql"),
            }) {
	}
    }
}
