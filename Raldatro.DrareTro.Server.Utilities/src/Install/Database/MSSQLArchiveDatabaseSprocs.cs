using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the stored procedures
	/// </summary>
	internal class MSSQLArchiveDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The start and end versions are both the current archive version, so running this step
		/// only refreshes the archive stored procedures.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server MSSQL 2000 Stored Procedures.sql");
		/// <summary>
		/// Create a new <see cref="MSSQLArchiveDatabaseSprocs"/> instance.
		/// </summary>
		public MSSQLArchiveDatabaseSprocs() : base( CurrentVersion.ArchiveDatabaseVersion, CurrentVersion.ArchiveDatabaseVersion, new string[]{SPROC_SCRIPT} )
		{
		}
	}
}
