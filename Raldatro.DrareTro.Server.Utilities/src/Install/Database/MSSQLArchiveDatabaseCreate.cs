using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Create the database
	/// </summary>
	internal class MSSQLArchiveDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// Goes from version zero to the current archive version, so it only runs against an empty
		/// install.
		/// </summary>
		private static readonly string CREATION_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server MSSQL 2000 Database Creation.sql");
		/// <summary>
		/// Create a new <see cref="MSSQLArchiveDatabaseCreate"/> instance.
		/// </summary>
		public MSSQLArchiveDatabaseCreate() : base( CurrentVersion.VersionZero, CurrentVersion.ArchiveDatabaseVersion, new string[]{CREATION_SCRIPT} )
		{
		}
	}
}
