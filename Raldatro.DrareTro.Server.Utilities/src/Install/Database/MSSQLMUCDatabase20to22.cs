using System;
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class MSSQLMUCDatabase20to22:DatabaseUpdateStep
	{
		/// <summary>
		/// This step has the same starting version as the 2.0 to 2.1 step, so which one
		/// GetStartingIndex picks depends on the sort order.
		/// </summary>
		public MSSQLMUCDatabase20to22():base(new Version(20,0,0,0), 
			new Version(22,0,0,0), 
			Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory,"MUC Draretro Server MSSQL 2000 Database Upgrade 2.1 to 2.2.sql"))

		{
		}
	}
}
