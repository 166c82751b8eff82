/*
 * Installer component whose Install, Uninstall and Rollback overrides run the base step and then
 * call the static RunInstall or RunUninstall with the directory of the assemblypath parameter.
 * RunInstall appends a record to a custom-action log, installs the server's performance counters
 * and registers an event source in the Application log. RunUninstall writes the same kind of
 * record and removes both. Every failure inside these static methods is swallowed, so they never
 * throw to the installer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and run its overrides.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Event source created in the Application log on install and deleted on uninstall or
        /// rollback.
        /// </summary>
        private const string EVENT_LOG_SOURCE = "DrareTro Server";
        private const string EVENT_LOG_NAME = "Application";

        //Installer overrides Dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Component Designer
        //It can be modified using the Component Designer.  
        //Do not modify it using the code editor.
        internal System.Diagnostics.PerformanceCounterInstaller PerformanceCounterInstaller1;
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
        }

        private System.ComponentModel.IContainer components;

        public ProjectInstaller()
        {
            //This call is required by the Component Designer.
            InitializeComponent();
        }

        public static void RunInstall()
        {
            // The parameterless overloads pass the C: drive as the install path.
            RunInstall(@"C:");
        }

        public static void RunInstall(String installPath)
        {
            try
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo assemblyVersion = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    var customActionLog = System.IO.Path.Combine(installPath, ("\\installCustomAction.log"));
                    // The log file is created when absent, and each run then appends a record with
                    // the current time, the executing assembly's full name and its file version.
                    if (!System.IO.File.Exists(customActionLog))
                    {
                        System.IO.File.Create(customActionLog).Close();
                    }
                    System.IO.File.AppendAllText(customActionLog, String.Format("\r\nTime: {0}\r\nRunning Install, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", DateTime.Now, executingAssembly.FullName, assemblyVersion.FileVersion));
                }
                catch
                { }

                // A failure writing the log is swallowed by the inner catch, so counters are still
                // installed. If InstallCounters throws, the outer catch ends the method and the
                // event source is not registered.
                ServerPerformanceMonitors.InstallCounters();       
                // Checking first lets a repeated install skip creating a source that already
                // exists.
                if (!EventLog.SourceExists(EVENT_LOG_SOURCE))
                    EventLog.CreateEventSource(EVENT_LOG_SOURCE, EVENT_LOG_NAME);
            }
            catch (Exception)
            {
            }
        }

        public static void RunUninstall()
        {
            RunUninstall(@"C:");
        }

        public static void RunUninstall(String installPath)
        {
            try
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo assemblyVersion = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    var customActionLog = System.IO.Path.Combine(installPath, ("\\installCustomAction.log"));
                    if (!System.IO.File.Exists(customActionLog))
                    {
                        System.IO.File.Create(customActionLog).Close();
                    }
                    System.IO.File.AppendAllText(customActionLog, String.Format("\r\nTime: {0}\r\nRunning Uninstall, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", DateTime.Now, executingAssembly.FullName, assemblyVersion.FileVersion));
                }
                catch
                { }

                // If removing the counters throws, the outer catch skips event source deletion;
                // deletion has its own catch, so its failure is silent too.
                ServerPerformanceMonitors.RemoveCounters();

                try
                {
                    if (EventLog.SourceExists(EVENT_LOG_SOURCE))
                        EventLog.DeleteEventSource(EVENT_LOG_SOURCE);
                }
                catch { }
            }
            catch (Exception)
            {
            }
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The base installer runs first, and the directory of the assemblypath context
            // parameter then becomes the install path.
            string param = Context.Parameters["assemblypath"];

            ProjectInstaller.RunInstall(Path.GetDirectoryName(param));
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            string param = Context.Parameters["assemblypath"];
            
            ProjectInstaller.RunUninstall(Path.GetDirectoryName(param));
        }

        public override void Rollback(System.Collections.IDictionary savedState)
        {
            // Rollback performs the same cleanup as Uninstall.
            base.Rollback(savedState);
            string param = Context.Parameters["assemblypath"];

            ProjectInstaller.RunUninstall(Path.GetDirectoryName(param));
        }
    }
}
