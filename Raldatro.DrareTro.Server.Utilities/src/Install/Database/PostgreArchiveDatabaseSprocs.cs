/*
 * PostgreSQL archive step that runs the stored-procedure script. Its from and to versions are both
 * the current archive version, so applying it leaves the version unchanged.
 */
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class PostgreArchiveDatabaseSprocs :
      DatabaseUpdateStep
	{
		private static readonly string SPROC_SCRIPT = Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory,
			@"Archive DrareTro Server Postgre 80 Stored Procedures.sql");

		public PostgreArchiveDatabaseSprocs()
			: base(CurrentVersion.ArchiveDatabaseVersion, CurrentVersion.ArchiveDatabaseVersion, new string[] { SPROC_SCRIPT })
		{ }
	}

}
