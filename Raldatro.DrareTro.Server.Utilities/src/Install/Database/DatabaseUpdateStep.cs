using System;
using System.Collections.Specialized;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	/// <summary>
	/// A single database update step: the scripts that bring a database from one version to another.
	/// </summary>
	public class DatabaseUpdateStep :IComparable
	{
		private Version _fromVersion;
		private Version _toVersion;
		private StringCollection _scriptsToRun;

		/// <summary>
		/// The script array is copied into a new collection; a null array would throw from
		/// AddRange.
		/// </summary>
		protected DatabaseUpdateStep(Version fromVer, Version toVer, params string[] scripts)
		{
			this._scriptsToRun = new StringCollection();
			this._fromVersion = fromVer;
			this._toVersion = toVer;
			this._scriptsToRun.AddRange(scripts);
		}

		public Version FromVersion
		{
			get
			{
				return this._fromVersion;
			}
		}

		public Version ToVersion
		{
			get
			{
				return this._toVersion;
			}
		}

		public StringCollection ScriptsToRun
		{
			get
			{
				return this._scriptsToRun;
			}
		}

		public int CompareTo(object obj)
		{
			DatabaseUpdateStep other = obj as DatabaseUpdateStep;

			// A null or non-step argument compares as equal rather than throwing, so mixed
			// contents sort without error.
			if (other == null)
				return 0;

			// Steps are ordered by their starting version only, so two steps sharing a FromVersion
			// compare equal and their relative order after sorting is not fixed.
			return this._fromVersion.CompareTo(other._fromVersion);
		}
	}

	/// <summary>
	/// FromVersion equals ToVersion, so this step reruns the stored procedure script without moving
	/// the version forward.
	/// </summary>
	class PostgrePubSubDatabaseSprocs : DatabaseUpdateStep
	{
        private static readonly string SPROC_SCRIPT = System.IO.Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "PubSub Draretro Server Postgre 80 Stored Procedures.sql");

		/// <summary>
		/// Because the step ends where it starts, a following step must also start at the pubsub
		/// version to be chained after it.
		/// </summary>
		public PostgrePubSubDatabaseSprocs()
			:base(CurrentVersion.PubSubDatabaseVersion
				  , CurrentVersion.PubSubDatabaseVersion
				  , new string[]
						{
							SPROC_SCRIPT
						})
		{
		}
	}

	class MySqlMUCDatabaseSprocs : DatabaseUpdateStep
	{
		private static readonly string SPROC_SCRIPT = System.IO.Path.Combine(MySqlDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server MySQL 50 Stored Procedures.sql");
			

		public MySqlMUCDatabaseSprocs()
			:base(CurrentVersion.MUCDatabaseVersion
		          , CurrentVersion.MUCDatabaseVersion
		          , new string[]
					{
						SPROC_SCRIPT
					})
		{
		}
	}

	/// <summary>
	/// Creation steps start at VersionZero, the version assumed when the version query fails or
	/// returns nothing usable.
	/// </summary>
	class MySqlArchiveDatabaseCreate : DatabaseUpdateStep
	{
		private static readonly string CREATION_SCRIPT = System.IO.Path.Combine(MySqlDatabaseInstaller.CreateScriptDirectory, "Archive DrareTro Server MySQL 50 Database Creation.sql");

		public MySqlArchiveDatabaseCreate()
			:base(CurrentVersion.VersionZero
	              , CurrentVersion.ArchiveDatabaseVersion
	              , new string[]
					{
						CREATION_SCRIPT
					})
		{
		}
	}

	class PostgrePubSubDatabaseCreate : DatabaseUpdateStep
	{
        private static readonly string CREATION_SCRIPT = System.IO.Path.Combine(PostgreDatabaseInstaller.CreateScriptDirectory, "PubSub Draretro Server Postgre 80 Database Creation.sql");

		public PostgrePubSubDatabaseCreate()
			:base(CurrentVersion.VersionZero
		          , CurrentVersion.PubSubDatabaseVersion
		          , new string[]
					{
						CREATION_SCRIPT
					})
		{
		}
	}

	class MSSQLDatabase21to22 : DatabaseUpdateStep
	{
		public MSSQLDatabase21to22() : base(new Version("21.0.0.0"), new Version("22.0.0.0"), new string[] {System.IO.Path.Combine(MSSQLDatabaseInstaller.ChangeScriptDirectory, @"Draretro Server MSSQL 2000 Database Upgrade 2.1 to 2.2.sql")}) {}
	}

	class OraclePubSubDatabase22to23 : DatabaseUpdateStep
	{
		/// <summary>
		/// The ToVersion must equal the next step's FromVersion, or the update loop skips every
		/// later step.
		/// </summary>
		public OraclePubSubDatabase22to23() : base(new Version("22.0.0.0"), new Version("23.0.0.0"), new string[] {System.IO.Path.Combine(OracleDatabaseInstaller.ChangeScriptDirectory, @"PubSub Draretro Server Oracle 9i Database Upgrade 2.2 to 2.3.sql")}) {}
	}

	class MySqlMUCDatabaseCreate : DatabaseUpdateStep
	{
		private static readonly string CREATION_SCRIPT = System.IO.Path.Combine(MySqlDatabaseInstaller.CreateScriptDirectory, "MUC Draretro Server MySQL 50 Database Creation.sql");

		public MySqlMUCDatabaseCreate()
			:base(CurrentVersion.VersionZero
				  , CurrentVersion.MUCDatabaseVersion
				  , new string[]
						{
							CREATION_SCRIPT
						})
		{
		}
	}

	class OraclePubSubDatabaseCreate : DatabaseUpdateStep
	{
		/// <summary>
		/// The whole Oracle pubsub schema is built by one batch script rather than several steps.
		/// </summary>
		public OraclePubSubDatabaseCreate()
			:base(CurrentVersion.VersionZero
				  , CurrentVersion.PubSubDatabaseVersion
				  , new string[]
						{
                            System.IO.Path.Combine(OracleDatabaseInstaller.CreateScriptDirectory, @"PubSub Draretro Server Oracle 9i Full Batch File.sql")
						})
		{
		}
	}
}
