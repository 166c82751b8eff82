using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Add the MUC stored procedures
	/// </summary>
	internal class PostgreMUCDatabaseSprocs : DatabaseUpdateStep
	{
		/// <summary>
		/// The from and to versions are the same, so this step reapplies the MUC stored procedures
		/// at the current MUC version and leaves the recorded version unchanged.
		/// </summary>
		private static readonly string SPROC_SCRIPT =
			Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server Postgre 80 Stored Procedures.sql");
		/// <summary>
		/// Create a new <see cref="PostgreMUCDatabaseSprocs"/>.
		/// </summary>
		public PostgreMUCDatabaseSprocs() : base( CurrentVersion.MUCDatabaseVersion, CurrentVersion.MUCDatabaseVersion, new string[]{ SPROC_SCRIPT } )
		{
		}
	}
}
