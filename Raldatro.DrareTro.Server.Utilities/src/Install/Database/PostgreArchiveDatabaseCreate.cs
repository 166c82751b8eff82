using System.IO;
using Npgsql;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Create the database
	/// </summary>
	internal class PostgreArchiveDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// Takes a fresh install from version zero to the current archive version in a single
		/// script.
		/// </summary>
		private static readonly string CREATION_SCRIPT =
			Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server Postgre 80 Database Creation.sql");
		/// <summary>
		/// Create a new <see cref="PostgreArchiveDatabaseCreate"/>.
		/// </summary>
		public PostgreArchiveDatabaseCreate() : base( CurrentVersion.VersionZero, CurrentVersion.ArchiveDatabaseVersion, new string[]{CREATION_SCRIPT} )
		{
		}
	}
}
