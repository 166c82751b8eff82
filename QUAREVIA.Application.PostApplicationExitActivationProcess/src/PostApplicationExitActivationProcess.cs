/*
 * Waits for a given process to exit, then resumes pending updates for a named application. A named
 * mutex keeps runs for the same application name from overlapping, the process is polled until it
 * exits, the updater's task states are logged, and that application's updater resumes its pending
 * updates.
 */
namespace QUAREVIA.Application.PostApplicationExitActivationProcess
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;

    using global::Microsoft.ApplicationBlocks.Updater;

    using QUAREVIA.Framework.Core.Utility;

    public class PostApplicationExitActivationProcess
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // expected two arguments - parent's process id and application name   
            if (args.Length < 2)
            {
                Log.Error("PostApplicationExitActivationProcess: invalid number of arguments!");
                return;
            }

            Log.Debug("PostApplicationExitActivationProcess");

            Process parentProcess = null;
            int processId;
            // A non-numeric id ends the run before the mutex is taken, so nothing is updated.
            if (!Int32.TryParse(args[0], out processId))
            {
                Log.Error("PostApplicationExitActivationProcess: cannot convert specified process id {0} to int value!", args[0]);
                return;
            }

            string applicationName = args[1];

            Mutex mutex = null;
            try
            {
                // For an application named "Foo" the name is "WaitApplication_Foo", so a second
                // helper for the same name blocks at WaitOne.
                mutex = new Mutex(false, 
                    string.Format(CultureInfo.InvariantCulture, "WaitApplication_{0}", applicationName));
                mutex.WaitOne();

                try
                {
                    // If the process has already exited, the exception is swallowed and the
                    // updates still run.
                    parentProcess = Process.GetProcessById(processId);
                    // Polls in one-second waits until the process exits.
                    while (!parentProcess.WaitForExit(1000)) { }
                }
                catch (Exception)
                {
                    // ignore any exceptions
                }

                Log.Debug("PostApplicationExitActivationProcess");
                var applicationUpdater = ApplicationUpdaterManager.GetUpdater(applicationName);
                var tasks = ApplicationUpdaterManager.GetTasks();
                Log.Debug("Number of tasks {0}", tasks.Length);
                foreach (var task in tasks)
                {
                    Log.Debug("task {0}", task.State);
                }

                applicationUpdater.ResumePendingUpdates();
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
