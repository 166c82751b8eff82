/*
 * Oracle create step that takes the main database from version zero straight to the current
 * database version, using the no-tablespace batch script.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	class OracleDatabaseCreateNoTablespace :
       DatabaseUpdateStep
	{
		public OracleDatabaseCreateNoTablespace()
			: base(CurrentVersion.VersionZero, CurrentVersion.DatabaseVersion,
                new string[] { Path.Combine(OracleDatabaseInstaller.CreateScriptDirectory,
					@"Draretro Server Oracle 9i No Tablespace Batch File.sql") })
		{ }
	}
}
