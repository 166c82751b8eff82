/*
 * Runs the database part of an install: it first shows the wizard pages through the
 * InstallPipeline base, then builds the database on a worker thread while the calling thread keeps
 * the UI responsive. The worker picks the installer for the chosen provider and runs three steps
 * in a fixed order: test the admin connection, build the database, test the service connection.
 * The two threads share only a done flag and an exception slot. A failure on the worker is handed
 * back and rethrown on the calling thread, where the user may choose to run the wizard again.
 */
using System;
using System.Threading;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Server.Utilities.Install.Database;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities.Install {
    /// <summary>
    /// Creates the three install pipelines, each from the same InstallOptions.
    /// </summary>
    public interface IInstallPipelineFactory {
        DatabaseInstallPipeline CreateDatabaseInstaller(InstallOptions options);
        PostDatabaseInstallPipeline CreatePostDatabaseInstaller(InstallOptions options);
        PostServiceStartPipeline CreatePostServiceInstaller(InstallOptions options);
    }

    [Traceable(TraceLevel.VERBOSE)]
    public abstract class DatabaseInstallPipeline : InstallPipeline {
        #region Private Members
        /// <summary>
        /// Shared with the worker thread; the constructor may have changed it before it is stored.
        /// </summary>
        private InstallOptions _options;
        /// <summary>
        /// Volatile so the polling loop in Install sees the worker's final write.
        /// </summary>
        private volatile bool _runInstallDone;
        /// <summary>
        /// Written by the worker before it sets _runInstallDone, so it is already in place when the
        /// loop ends.
        /// </summary>
        private Exception _runInstallException;
        #endregion

        /// <summary>
        /// Changes the passed options in place; the caller's object sees the changes.
        /// </summary>
        public DatabaseInstallPipeline(InstallOptions options) {
            if (!options.EmbeddedDB && options.UpdateType == UpdateTypeEnum.FreshInstall) {
                // We want to force this for an external DB Server fresh install
                // since it won't install to localhost (although people will think so)
                options.Database.MachineName = "(local)";
            }

            // Any update other than a fresh install always works against the existing database,
            // for all three install-type settings.
            if (options.UpdateType != UpdateTypeEnum.FreshInstall) {
                options.Database.InstallType = DBInstallTypeEnum.UseExistingDatabase;
                options.Database.PostgreInstallType = DBPostgreInstallTypeEnum.Existing;
                options.Database.OracleInstallType = DBOracleInstallTypeEnum.Existing;
            }

            _options = options;
        }

        #region InstallPipeline Members
        /// <summary>
        /// Returns true only when the wizard completes and all three worker steps succeed; false on
        /// cancel, on wizard error, or when the user declines to retry.
        /// </summary>
        public bool Install() {
            bool runAgain = false;
            // Each pass clears the shared state so the outcome of an earlier attempt cannot leak
            // into this one.
            do {
                _runInstallDone = false;
                _runInstallException = null;
                runAgain = false;
                try {
                    // An error or cancel from the wizard ends the install without retry.
                    InstallPipelineResult result = base.Show(_options);
                    if (result == InstallPipelineResult.AnError || result == InstallPipelineResult.Canceled) {
                        return false;
                    }

                    // A background thread cannot keep the process alive if the UI thread exits
                    // while it still runs.
                    Thread runThread = new Thread(new ThreadStart(this.RunInstall));
                    runThread.Name = "Database Pipeline Run Thread";
                    // Non background needs Join() before moving on
                    runThread.IsBackground = true;
                    runThread.Start();

                    // Polls with a short sleep and pumps UI events so the wait messages stay
                    // responsive while the worker runs.
                    while (!_runInstallDone) {
                        Thread.Sleep(1);
                        Program.Toolkit.DoEvents();
                    }

                    // Rethrowing here sends the worker's failure into the same retry prompt as
                    // wizard errors.
                    if (_runInstallException != null) {
                        throw _runInstallException;
                    }

                    return true;
                }
                catch (Exception ex) {
                    // A yes answer loops back and shows the wizard again; a no answer falls
                    // through and returns false.
                    runAgain = ErrorHandler.HandleExceptionPromptToContinue(ex, "An error occurred setting up your database.\n\nWould you like to run through the wizard again?");
                }
            } while (runAgain);

            return false;
        }
        #endregion

        /// <summary>
        /// Runs on the worker thread; it never lets an exception escape and always signals
        /// completion, so the polling loop in Install always ends.
        /// </summary>
        private void RunInstall() {
            try {
                DatabaseInstallerBase installer = null;
                if (_options.Database.Provider == DBProviderEnum.Oracle9i10g) {
                    installer = new OracleDatabaseInstaller(_options);
                }
                else if (_options.Database.Provider == DBProviderEnum.MSSQL2000) {
                    installer = new MSSQLDatabaseInstaller(_options);
                }
                else if (_options.Database.Provider == DBProviderEnum.PostgreSQL) {
                    installer = new PostgreDatabaseInstaller(_options);
                }
		else if (_options.Database.Provider == DBProviderEnum.MySQL) {
		    installer = new MySqlDatabaseInstaller(_options);
		}
                else {
                    // A provider value with no installer fails here and reaches the user through
                    // the retry prompt.
                    throw new NotSupportedException("The selected database provider is not supported.");
                }

                if (installer != null) {
                    // The admin connection is tested before anything is built, so a bad admin
                    // login stops the run with nothing changed.
                    ShowPleaseWait("Testing database admin connection options...");
                    try {
                        installer.AssertValidAdminConnectionString();
                    }
                    finally {
                        HidePleaseWait();
                    }

                    // Each wait message is hidden in a finally block, so the indicator disappears
                    // even when the step throws.
                    ShowPleaseWait("Building the DrareTro database...");
                    try {
                        installer.BuildDatabase();
                    }
                    finally {
                        HidePleaseWait();
                    }

                    // The service connection is tested only after the build step has run.
                    ShowPleaseWait("Testing database service connection options...");
                    try {
                        installer.AssertValidServiceConnectionString();
                    }
                    finally {
                        HidePleaseWait();
                    }
                }
            }
            catch (Exception ex) {
                // The error is traced here on the worker thread as well as being rethrown on the
                // calling thread.
                WTrace.TraceError("db", typeof(DatabaseInstallPipeline), "Error in install pipeline: {0}", ex);
                
                _runInstallException = ex;
            }
            finally {
                // Set last, after any exception is stored, so the waiting thread reads a complete
                // result.
                _runInstallDone = true;
            }
        }
    }
}
