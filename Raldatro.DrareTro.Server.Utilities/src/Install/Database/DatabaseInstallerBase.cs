/*
 * Installs or upgrades four separate schemas: main, multi-user chat, publish/subscribe and
 * archive. Derived classes supply the provider's connections, commands, version-reading adapters
 * and script runner. BuildDatabase drives the work: for each schema it reads the stored version,
 * treats any failure there as version zero, and runs the chain of update steps that starts at that
 * version. The main schema is also created first on a new install, and the service user is ensured
 * afterwards. Update steps live in four collections that derived classes reach through protected
 * properties, and connection strings are checked by opening a connection and running the database
 * list command.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Verbose)]
	public abstract class DatabaseInstallerBase
	{
		/// <summary>
		/// One step collection per schema, each created empty in the constructor; derived classes
		/// reach them through the UpdateSteps, MUCUpdateSteps, PubSubUpdateSteps and
		/// ArchiveUpdateSteps properties.
		/// </summary>
		private DatabaseUpdateStepCollection _updateSteps;
		private DatabaseUpdateStepCollection _mucUpdateSteps;
		private DatabaseUpdateStepCollection _pubsubUpdateSteps;
		private DatabaseUpdateStepCollection _archiveUpdateSteps;
		private DBProviderEnum _providerType;
		private InstallOptions _options;

		protected DatabaseInstallerBase(DBProviderEnum providerType, InstallOptions options)
		{
			this._updateSteps = new DatabaseUpdateStepCollection();
			this._mucUpdateSteps = new DatabaseUpdateStepCollection();
			this._pubsubUpdateSteps = new DatabaseUpdateStepCollection();
			this._archiveUpdateSteps = new DatabaseUpdateStepCollection();
			this._providerType = providerType;
			this._options = options;
		}

		protected abstract IDbCommand GetDatabaseListCommand();
		protected abstract IDbCommand GetCreateDatabaseCommand(IDbConnection cxn);
		protected abstract IDbCommand GetCreateServiceUserCommand();
		protected abstract IDbDataAdapter GetCurrentVersionDataAdapter(IDbConnection cxn);
        protected abstract IDbDataAdapter GetCurrentMUCVersionDataAdapter(IDbConnection cxn);
        protected abstract IDbDataAdapter GetCurrentPubSubVersionDataAdapter(IDbConnection cxn);
        protected abstract IDbDataAdapter GetCurrentArchiveVersionDataAdapter(IDbConnection cxn);

		protected abstract IDbConnection GetConnection(string connectionString);
        protected abstract void ExecuteSQLScript(string filename);

		public virtual void AssertValidAdminConnectionString()
		{
			string cxnStr = null;
			// A new install validates the connection without a catalog, as the database does not
			// exist yet; other installs validate it with one.
			if ( DatabaseOptions.InstallType != DBInstallTypeEnum.CreateNewDatabase ) {
				cxnStr = DatabaseOptions.AdminConnectionString;
			} else {
				cxnStr = DatabaseOptions.AdminConnectionStringWithoutCatalog;
			}
			AssertValidConnectionString(cxnStr);
		}

		/// <summary>
		/// Makes the opposite choice to the admin check: the catalog-bearing string only for a new
		/// install, the catalog-free one for every other install type.
		/// </summary>
		public virtual void AssertValidServiceConnectionString()
		{
			string cxnStr = null;
			if ( DatabaseOptions.InstallType == DBInstallTypeEnum.CreateNewDatabase ) {
				cxnStr = DatabaseOptions.ServiceConnectionString;
			} else {
				cxnStr = DatabaseOptions.ServiceConnectionStringWithoutCatalog;
			}
			AssertValidConnectionString(cxnStr);
		}

		/// <summary>
		/// Any exception from the check, whether opening the connection or running the list
		/// command, becomes false and is not rethrown or traced.
		/// </summary>
		public bool GetIsValidServiceConnectionString()
		{
			try {
				this.AssertValidServiceConnectionString();
				return true;
			} catch {
				return false;
			}
		}

		public virtual void AssertValidConnectionStrings()
		{
			this.AssertValidAdminConnectionString();
			this.AssertValidServiceConnectionString();
		}

		/// <summary>
		/// Returns true when the configured machine name resolves to at least one loopback address;
		/// a null or empty name gives false without any lookup, and a name that resolves only to
		/// non-loopback addresses also gives false.
		/// </summary>
		protected bool GetIsLocalhost()
		{
			string machineName = this.DatabaseOptions.MachineName;
			if( ! (machineName==null || machineName==String.Empty) ) {
				try {
					System.Net.IPHostEntry hostEntry = System.Net.Dns.Resolve( machineName );
			
					foreach( System.Net.IPAddress address in hostEntry.AddressList ) {
						if( System.Net.IPAddress.IsLoopback(address) == true ) {
							return true;
						}
					}
				} catch {
					//failover
					switch (machineName.ToLower()) {
						// Only reached when name resolution throws; ToLower makes the match
						// case-insensitive, so "LocalHost" still counts as local.
						case "localhost":
						case "127.0.0.1":
						case "127.0.0.2":
							return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Appends everything the reader yields, 512 characters at a time, until Read returns 0; an
		/// IOException ends the loop quietly and keeps whatever was already appended.
		/// </summary>
		protected void ExhaustReader(System.IO.StreamReader reader, StringBuilder output)
		{
			char[] buffer = new char[512];
			int count = 0;
			try {
				do {
					count = reader.Read(buffer, 0, buffer.Length);
					if( count > 0) { output.Append(buffer,0,count); }
				} while(count > 0);
			} catch (System.IO.IOException) { }
		}


		/// <summary>
		/// The four schemas are handled strictly in this order, and each wait indicator is hidden
		/// even when its update throws; an exception still propagates, so the remaining schemas are
		/// not attempted.
		/// </summary>
		public void BuildDatabase()
		{
			InstallPipeline.ShowPleaseWait("Installing or Updating the DrareTro Database...");
			try {
				this.UpdateMainDatabase();
			} finally {
				InstallPipeline.HidePleaseWait();
			}

			InstallPipeline.ShowPleaseWait("Installing or Updating the Multi-User Chat Database...");
			try {
				this.UpdateMUCDatabase();
			} finally {
				InstallPipeline.HidePleaseWait();
			}

			InstallPipeline.ShowPleaseWait("Installing or Updating the Publish/Subscribe Database...");
			try {
				this.UpdatePubsubDatabase();
			} finally {
				InstallPipeline.HidePleaseWait();
			}

			InstallPipeline.ShowPleaseWait("Installing or Updating the Archiving Database...");
			try
			{
				this.UpdateArchiveDatabase();
			}
			finally
			{
				InstallPipeline.HidePleaseWait();
			}
		}

		/// <summary>
		/// A failed version check is turned into version zero, so a missing database or table leads
		/// to running the steps from the start rather than aborting.
		/// </summary>
		private void UpdateMainDatabase()
		{
			bool isCurrentVersion = false;
			string currentVerStr;
			try {
				this.VerifyMainDBVersion(out isCurrentVersion, out currentVerStr);
			} catch {
				isCurrentVersion = false;
				currentVerStr = CurrentVersion.VERSION_ZERO;
			}
			// The database is created only on a new-install run whose version read gave version
			// zero; an existing database found during a new install is upgraded instead of
			// recreated.
			if( this.DatabaseOptions.InstallType == DBInstallTypeEnum.CreateNewDatabase  
				&& currentVerStr.Equals(CurrentVersion.VERSION_ZERO) )
			{
				this.CreateMainDatabase();
			}

			if( ! isCurrentVersion ) {
				WTrace.TraceVerbose(typeof(DatabaseInstallerBase), "Updating databases.");
				this.ExecuteSQLScripts(this._updateSteps, new Version(currentVerStr));
			}

			// Runs even when the schema is already current, relying on the command tolerating an
			// existing user or on the warning in CreateServiceUserIfNotExists.
			this.CreateServiceUserIfNotExists();
		}

		protected virtual void CreateMainDatabase()
		{
			// Connects without a catalog because the database being created cannot be named in the
			// connection yet; a null command from the derived class means creation is skipped.
			using( IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionStringWithoutCatalog) ) {
				cxn.Open();

				using( IDbCommand cmd = this.GetCreateDatabaseCommand(cxn) ) {
					if( cmd != null ) {
						WTrace.TraceVerbose(typeof(DatabaseInstallerBase), "Creating database with command: {0}", cmd.CommandText);
						cmd.ExecuteNonQuery();
                        WTrace.TraceVerbose("Database created.",typeof(DatabaseInstallerBase));
					}
				}
			}
		}

		private void UpdateMUCDatabase()
		{
			bool isCurrentVersion = false;
			string currentVerStr;
			try {
				this.VerifyMUCDBVersion(out isCurrentVersion, out currentVerStr);
			} catch {
				isCurrentVersion = false;
				currentVerStr = CurrentVersion.VERSION_ZERO;
			}
			if( ! isCurrentVersion ) {
				this.ExecuteSQLScripts(this._mucUpdateSteps, new Version(currentVerStr));
			}
		}

		private void UpdatePubsubDatabase()
		{
			bool isCurrentVersion = false;
			string currentVerStr;
			try {
				this.VerifyPubSubDBVersion(out isCurrentVersion, out currentVerStr);
			} catch {
				isCurrentVersion = false;
				currentVerStr = CurrentVersion.VERSION_ZERO;
			}
			if( ! isCurrentVersion ) {
				this.ExecuteSQLScripts(this._pubsubUpdateSteps, new Version(currentVerStr));
			}
		}

		private void UpdateArchiveDatabase()
		{
			bool isCurrentVersion = false;
			string currentVerStr;
			try
			{
				this.VerifyArchiveDBVersion(out isCurrentVersion, out currentVerStr);
			}
			catch
			{
				isCurrentVersion = false;
				currentVerStr = CurrentVersion.VERSION_ZERO;
			}
			if (!isCurrentVersion)
			{
				this.ExecuteSQLScripts(this._archiveUpdateSteps, new Version(currentVerStr));
			}
		}


		/// <summary>
		/// The connection is handed to the adapter without being opened here and is disposed when
		/// the using block ends; the adapter is disposed separately only when it implements
		/// IDisposable.
		/// </summary>
		private void VerifyMainDBVersion(out bool isCurrent, out string actualVersion)
		{
			using( IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionString) ) {
				IDbDataAdapter da = this.GetCurrentVersionDataAdapter(cxn);
				try {
					VerifyDBVersion(da, CurrentVersion.DATABASE_VERSION, out isCurrent, out actualVersion);
				} finally {
					if(da != null && da is IDisposable ) {
						((IDisposable)da).Dispose();
					}
				}
			}
		}

		private void VerifyMUCDBVersion(out bool isCurrent, out string actualVersion)
		{
			using( IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionString) ) {
				IDbDataAdapter da = this.GetCurrentMUCVersionDataAdapter(cxn);
				try {
					VerifyDBVersion(da, CurrentVersion.MUC_DATABASE_VERSION, out isCurrent, out actualVersion);
				} finally {
					if(da != null && da is IDisposable ) {
						((IDisposable)da).Dispose();
					}
				}
			}
		}

		private void VerifyPubSubDBVersion(out bool isCurrent, out string actualVersion)
		{
			using( IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionString) ) {
				IDbDataAdapter da = this.GetCurrentPubSubVersionDataAdapter(cxn);
				try {
					VerifyDBVersion(da, CurrentVersion.PUBSUB_DATABASE_VERSION, out isCurrent, out actualVersion);
				} finally {
					if(da != null && da is IDisposable ) {
						((IDisposable)da).Dispose();
					}
				}
			}
		}

		private void VerifyArchiveDBVersion(out bool isCurrent, out string actualVersion)
		{
			using (IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionString))
			{
				IDbDataAdapter da = this.GetCurrentArchiveVersionDataAdapter(cxn);
				try
				{
					VerifyDBVersion(da, CurrentVersion.ARCHIVE_DATABASE_VERSION, out isCurrent, out actualVersion);
				}
				finally
				{
					if (da != null && da is IDisposable)
					{
						((IDisposable)da).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Any failure, including a null adapter, an empty result set or a missing column, is
		/// logged as a warning and reported as version zero and not current, so callers never see
		/// an exception from this check.
		/// </summary>
		private void VerifyDBVersion(IDataAdapter da, string expectedVersion, out bool isCurrent, out string actualVersion)
		{
            DataSet dataSet = new DataSet();
			try {
				da.Fill(dataSet);
				// Reads the first row of the first table; the match is an exact string comparison,
				// so "1.0" against an expected "1.0.0" counts as not current.
				actualVersion = Convert.ToString(dataSet.Tables[0].Rows[0]["MaxDatabaseVersion"]);
				isCurrent = actualVersion.Equals(expectedVersion);
			} catch (Exception ex) {
				WTrace.TraceWarning("db", typeof(DatabaseInstallerBase), "Error while checking database version. Assuming version 0: {0}", ex);
				actualVersion = CurrentVersion.VERSION_ZERO;
				isCurrent = false;
			} finally {
				if(dataSet != null) {
					dataSet.Dispose();
				}
			}
		}

		/// <summary>
		/// A null command means the provider has no service user to create; any execution error is
		/// traced as a warning and treated as the user already existing, so installation continues.
		/// </summary>
		protected virtual void CreateServiceUserIfNotExists()
		{
			using( IDbCommand cmd = this.GetCreateServiceUserCommand() ) {
				if( cmd != null ) {
					using( IDbConnection cxn = this.GetConnection(this.DatabaseOptions.AdminConnectionStringWithoutCatalog) ) {
						cxn.Open();
						
						cmd.Connection = cxn;
                        try
                        {
							WTrace.TraceVerbose(typeof(DatabaseInstallerBase), "Creating service user if not exists with command: {0}", cmd.CommandText);
							cmd.ExecuteNonQuery();
                            WTrace.TraceVerbose("Service user created.",typeof(DatabaseInstallerBase));
						}
						catch (Exception ex) 
						{
							WTrace.TraceWarning("db", typeof(DatabaseInstallerBase), "Error while creating service user. Assuming already exists: {0}", ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads through _options on every call, so options supplied as null fail here with a
		/// NullReferenceException.
		/// </summary>
		protected DatabaseInstallOptions DatabaseOptions
		{
			get { return this._options.Database; }
		}

		protected InstallOptions InstallOptions
		{
			get { return this._options; }
		}

		protected DatabaseUpdateStepCollection UpdateSteps
		{
			get { return this._updateSteps; }
		}

		protected DatabaseUpdateStepCollection MUCUpdateSteps
		{
			get { return this._mucUpdateSteps; }
		}

		protected DatabaseUpdateStepCollection PubSubUpdateSteps
		{
			get { return this._pubsubUpdateSteps; }
		}

		protected DatabaseUpdateStepCollection ArchiveUpdateSteps
		{
			get { return this._archiveUpdateSteps; }
		}

		protected DBProviderEnum ProviderType
		{
			get { return this._providerType; }
		}


		/// <summary>
		/// A start index of -1 means no step begins at this version and nothing runs.
		/// </summary>
		private void ExecuteSQLScripts(DatabaseUpdateStepCollection updateSteps, Version fromVersion)
		{
			//install the correct databases.
			int start = updateSteps.GetStartingIndex(fromVersion);

			if( start > -1 ) {
				DatabaseUpdateStep lastRunStep = null;
				bool didRun = false;
				for(int ix = start; ix < updateSteps.Count; ix++) {
					// From the starting step on, only a step whose FromVersion equals the last run
					// step's ToVersion is executed, which follows one chain through the ordered
					// list. Example: steps [1.0→1.1, 1.0→1.2, 1.1→1.2, 1.2→1.3] with start 0 run
					// index 0, skip index 1 (1.0 is not 1.1), then run index 2 and index 3.
					if(start != ix) {
						//check for index skipping.
						if( lastRunStep.ToVersion.Equals(updateSteps[ix].FromVersion) ) {
							didRun = true;
							this.ExecuteSQLScripts(updateSteps[ix]);
							lastRunStep = updateSteps[ix];
						}
					} else {
						didRun = true;
						this.ExecuteSQLScripts(updateSteps[ix]);
						lastRunStep= updateSteps[ix];
					}
					if(didRun) {
						WTrace.TraceVerbose(this.GetType(), "Updated database from version {0} to version {1}.", lastRunStep.FromVersion, lastRunStep.ToVersion);
					}
				}
			}
		}

		/// <summary>
		/// Runs the step's scripts in list order, each resolved against the install directory; by
		/// Path.Combine rules a rooted script path is used as given.
		/// </summary>
		private void ExecuteSQLScripts(DatabaseUpdateStep updateStep)
		{
			for (int ix = 0; ix < updateStep.ScriptsToRun.Count; ix++) {
				WTrace.TraceVerbose(typeof(DatabaseInstallerBase), "Running script: {0}", updateStep.ScriptsToRun[ix]);
				ExecuteSQLScript(Path.Combine(this._options.InstallDirectory, updateStep.ScriptsToRun[ix]));
			}
		}

		/// <summary>
		/// Opening the connection proves the server, credentials and catalog are reachable, and the
		/// list command adds a query test when the provider supplies one; failures propagate to the
		/// caller as exceptions.
		/// </summary>
		protected void AssertValidConnectionString(string connectionString)
		{
			using( IDbConnection cnx = this.GetConnection(connectionString) ) {
				cnx.Open();
				IDbCommand cmd = this.GetDatabaseListCommand();
				if( cmd != null ) {
					try {
						//connectionString test.
						cmd.Connection = cnx;
						cmd.ExecuteNonQuery();
					} finally {
						if( cmd != null ) { cmd.Dispose(); }
					}
				}
			}
		}


	}

}
