using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Create the database
	/// </summary>
	internal class PostgreMUCDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// Starts at version zero and ends at the current MUC version, so it is for fresh installs
		/// only.
		/// </summary>
		private static readonly string CREATION_SCRIPT =
			Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server Postgre 80 Database Creation.sql");
		/// <summary>
		/// Create a new <see cref="PostgreMUCDatabaseCreate"/>.
		/// </summary>
		public PostgreMUCDatabaseCreate() : base( CurrentVersion.VersionZero, CurrentVersion.MUCDatabaseVersion, new string[]{CREATION_SCRIPT} )
		{
		}

	}
}
