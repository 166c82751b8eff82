using System;
using System.IO;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// PubSub database upgrade from 2.3 to 2.4
	/// </summary>
	internal class OraclePubSubDatabase23to24 : DatabaseUpdateStep
	{
		/// <summary>
		/// Easy constructor
		/// </summary>
		public OraclePubSubDatabase23to24() : base( new Version(23,0,0,0), new Version(24,0,0,0), new string[]{ Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory, "PubSub DrareTro Server Oracle 9i Database Upgrade 2.3 to 2.4.sql") } )
		{
		}
	}
}
