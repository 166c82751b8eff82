using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Create the database
	/// </summary>
	internal class MSSQLMUCDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// Runs from version zero straight to the current MUC version, so it applies only to a
		/// database that has never been created.
		/// </summary>
		private static readonly string CREATION_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server MSSQL 2000 Database Creation.sql");

		/// <summary>
		/// Create a new <see cref="MSSQLMUCDatabaseCreate"/> instance.
		/// </summary>
		public MSSQLMUCDatabaseCreate() : base( CurrentVersion.VersionZero, CurrentVersion.MUCDatabaseVersion, new string[]{CREATION_SCRIPT} )
		{
		}

	}
}
