using System;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// Upgrade the database from SQL Server 2.2 to 2.3
	/// </summary>
	internal class MSSQLPubSubDatabase22to23 : DatabaseUpdateStep
	{
		/// <summary>
		/// Create a new <see cref="MSSQLPubSubDatabase22to23"/> instance.
		/// </summary>
		public MSSQLPubSubDatabase22to23() : base( new Version(22,0,0,0), new Version(23,0,0,0), new string[]{Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory, "PubSub Draretro Server MSSQL 2000 Database Upgrade 2.2 to 2.3.sql")} )
		{
		}
	}
}
