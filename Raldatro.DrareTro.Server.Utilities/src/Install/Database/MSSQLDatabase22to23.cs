using System;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Database upgrade from SQL Server 2.2 to 2.3
	/// </summary>
	internal class MSSQLDatabase22to23 : DatabaseUpdateStep
	{
		/// <summary>
		/// Easy constructor
		/// </summary>
		public MSSQLDatabase22to23() : base( new Version(22,0,0,0), new Version(23,1,0,0), new string[]{ Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory, "Draretro Server MSSQL 2000 Database Upgrade 2.2 to 2.3.sql") } )
		{
		}
	}
}
