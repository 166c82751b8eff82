using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the MUC stored procedures
	/// </summary>
	internal class MSSQLMUCDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The from and to versions match, so this step reloads the MUC stored procedures without
		/// moving the MUC database version forward.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server MSSQL 2000 Stored Procedures.sql");

		/// <summary>
		/// Create a new <see cref="MSSQLMUCDatabaseSprocs"/> instance.
		/// </summary>
		public MSSQLMUCDatabaseSprocs() : base( CurrentVersion.MUCDatabaseVersion, CurrentVersion.MUCDatabaseVersion, new string[]{ SPROC_SCRIPT } )
		{
		}
	}
}
