using System;
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class MSSQLDatabase23to24:DatabaseUpdateStep
	{
		/// <summary>
		/// Starts at 23.1, so a database at exactly 23.0 finds no starting step here.
		/// </summary>
		public MSSQLDatabase23to24():base(new Version(23,1,0,0), 
			new Version(24,0,0,0), 
			Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory,"Draretro Server MSSQL 2000 Database Upgrade 2.3 to 2.4.sql"))

		{
		}
	}
}
