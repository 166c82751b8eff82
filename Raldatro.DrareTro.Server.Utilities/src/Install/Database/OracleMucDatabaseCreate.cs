/*
 * Defines the Oracle MUC creation step, which goes from CurrentVersion.VersionZero straight to
 * CurrentVersion.MUCDatabaseVersion by running one full script from
 * OracleDatabaseInstaller.CreateScriptDirectory.
 */
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class OracleMUCDatabaseCreate : DatabaseUpdateStep
	{
		public OracleMUCDatabaseCreate():base(CurrentVersion.VersionZero,
			CurrentVersion.MUCDatabaseVersion, 
			Path.Combine(OracleDatabaseInstaller.CreateScriptDirectory, 
			"MUC Draretro Server Oracle 9i Full Batch File.sql"))
		{
		}

	}
}
