using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the stored procedures
	/// </summary>
	internal class MSSQLDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The from and to versions are both the current database version, so only the stored
		/// procedures are rerun.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "Draretro Server MSSQL 2000 Stored Procedures.sql");
		/// <summary>
		/// Create a new <see cref="MSSQLDatabaseSprocs"/> instance.
		/// </summary>
		public MSSQLDatabaseSprocs() : base( CurrentVersion.DatabaseVersion, CurrentVersion.DatabaseVersion, new string[]{ SPROC_SCRIPT } )
		{
		}
	}
}
