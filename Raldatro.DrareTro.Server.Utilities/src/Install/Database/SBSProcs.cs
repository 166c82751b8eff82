/*
 * Defines two MySQL steps that each run a stored procedure script from
 * MySqlDatabaseInstaller.CreateScriptDirectory. The from and to versions are the same current
 * version, PubSub for the first step and the main database for the second, so running them leaves
 * the version number unchanged.
 */
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class MySqlPubSubDatabaseSprocs:DatabaseUpdateStep
	{
		/// <summary>
		/// Built once per type by the static initializer and shared by every instance.
		/// </summary>
		private static readonly string SPROC_SCRIPT = Path.Combine(
			MySqlDatabaseInstaller.CreateScriptDirectory,
			"PubSub Draretro Server MySQL 50 Stored Procedures.sql");

		public MySqlPubSubDatabaseSprocs():base(
			CurrentVersion.PubSubDatabaseVersion, 
			CurrentVersion.PubSubDatabaseVersion, 
			SPROC_SCRIPT)
			
		{
		}
	}

	internal class MySqlDatabaseSprocs:DatabaseUpdateStep
	{
		private static readonly string SPROC_SCRIPT = Path.Combine(
			MySqlDatabaseInstaller.CreateScriptDirectory,
			"Draretro Server MySQL 50 Stored Procedures.sql");

		public MySqlDatabaseSprocs():base(
			CurrentVersion.DatabaseVersion, 
			CurrentVersion.DatabaseVersion, 
			SPROC_SCRIPT)
			
		{
		}
	}


}
