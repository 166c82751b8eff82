using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Create the database
	/// </summary>
	internal class PostgreDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// Moves from version zero to the current database version, so it only applies where no
		/// database exists yet.
		/// </summary>
		private static readonly string CREATION_SCRIPT =
			Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "Draretro Server Postgre 80 Database Creation.sql");
		/// <summary>
		/// Create a new <see cref="PostgreDatabaseCreate"/>.
		/// </summary>
		public PostgreDatabaseCreate() : base( CurrentVersion.VersionZero, CurrentVersion.DatabaseVersion, new string[]{CREATION_SCRIPT} )
		{
		}

	}
}
