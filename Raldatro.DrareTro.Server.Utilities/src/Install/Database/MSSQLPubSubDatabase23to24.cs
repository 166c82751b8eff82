using System;
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	internal class MSSQLPubSubDatabase23to24:DatabaseUpdateStep
	{
		/// <summary>
		/// Unlike the main database step, this one starts at 23.0.
		/// </summary>
		public MSSQLPubSubDatabase23to24():base(new Version(23,0,0,0), 
			new Version(24,0,0,0), 
			Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory,"PubSub DrareTro Server MSSQL 2000 Database Upgrade 2.3 to 2.4.sql"))

		{
		}
	}
}
