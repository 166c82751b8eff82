using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the PubSub stored procedures
	/// </summary>
	internal class MSSQLPubSubDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The from and to versions are the same current PubSub version, so this step reinstalls
		/// the procedures without changing the version.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(MSSQLDatabaseInstaller.CreateScriptDirectory, "PubSub Draretro Server MSSQL 2000 Stored Procedures.sql");

		/// <summary>
		/// Create a new <see cref="MSSQLPubSubDatabaseSprocs"/> instance.
		/// </summary>
		public MSSQLPubSubDatabaseSprocs() : base( CurrentVersion.PubSubDatabaseVersion, CurrentVersion.PubSubDatabaseVersion, new string[]{ SPROC_SCRIPT } )
		{
		}
	}
}
