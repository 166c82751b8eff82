using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the stored procedures
	/// </summary>
	internal class PostgreDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The from and to versions are both the current database version, so this only reloads the
		/// stored procedures.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "Draretro Server Postgre 80 Stored Procedures.sql");
		/// <summary>
		/// Create a new <see cref="PostgreDatabaseSprocs"/> instance.
		/// </summary>
		public PostgreDatabaseSprocs() : base( CurrentVersion.DatabaseVersion, CurrentVersion.DatabaseVersion, new string[]{ SPROC_SCRIPT } )
		{
		}
	}
}
