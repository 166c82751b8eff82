using System;
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class MSSQLDatabase20to21:DatabaseUpdateStep
	{
		/// <summary>
		/// Moves the main database from 20.0 to 21.0.
		/// </summary>
		public MSSQLDatabase20to21():base(new Version(20,0,0,0), 
			new Version(21,0,0,0), 
			Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory,"Draretro Server MSSQL 2000 Database Upgrade 2.0 to 2.1.sql"))

		{
		}
	}
}
