using System;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	class OracleDatabase23to24 :
       DatabaseUpdateStep
	{
		/// <summary>
		/// Upgrades the Oracle schema from version 23 to 24 with one change script.
		/// </summary>
		public OracleDatabase23to24()
			: base(new Version(23, 0, 0, 0), new Version(24, 0, 0, 0),
			    new string[] { Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory,
                    @"DrareTro Server Oracle 9i Database Upgrade 2.3 to 2.4.sql") })
		{ }
	}
}
