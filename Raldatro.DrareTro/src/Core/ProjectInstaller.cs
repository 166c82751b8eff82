/*
 * Installer that the .NET installer tooling picks up through RunInstaller(true), registering the
 * core performance counters on install and removing them on rollback or uninstall. Install,
 * Rollback and Uninstall each run the base step first, then call RunInstall or RunUninstall with
 * the folder of the installed assembly taken from the assemblypath context parameter. Those static
 * methods append an entry with the time, assembly name and file version to a log file and then
 * install or remove the counters.
 */
namespace Raldatro.DrareTro.Core
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        internal PerformanceCounterInstaller PerformanceCounterInstaller1;

        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Empty, so components stays null and no child installers are added here;
        /// PerformanceCounterInstaller1 is never assigned.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            RunInstall(Path.GetDirectoryName(base.Context.Parameters["assemblypath"]));
        }

        /// <summary>
        /// Rollback removes the counters, the same as an uninstall.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            RunUninstall(Path.GetDirectoryName(base.Context.Parameters["assemblypath"]));
        }

        /// <summary>
        /// The parameterless forms pass a fixed drive root as the install path.
        /// </summary>
        public static void RunInstall()
        {
            RunInstall(@"C:");
        }

        public static void RunInstall(string installPath)
        {
            // The outer catch swallows any counter installation error, so this method never makes
            // the setup fail.
            try
            {
                // Logging failures are swallowed separately so the counters are still installed
                // when the log cannot be written.
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    string path = Path.Combine(installPath, @"\installCustomAction.log");
                    // The log file is created first when absent, then the entry is appended.
                    if (!File.Exists(path))
                    {
                        File.Create(path).Dispose();
                    }
                    File.AppendAllText(path, string.Format("\r\nTime: {0}\r\nRunning Install, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", DateTime.Now, executingAssembly.FullName, versionInfo.FileVersion));
                }
                catch
                {
                }
                CorePerformanceMonitors.InstallCounters();
            }
            catch (Exception)
            {
            }
        }

        public static void RunUninstall()
        {
            RunUninstall(@"C:");
        }

        public static void RunUninstall(string installPath)
        {
            try
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    string path = Path.Combine(installPath, @"\installCustomAction.log");
                    if (!File.Exists(path))
                    {
                        File.Create(path).Dispose();
                    }
                    File.AppendAllText(path, string.Format("\r\nTime: {0}\r\nRunning Uninstall, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", DateTime.Now, executingAssembly.FullName, versionInfo.FileVersion));
                }
                catch
                {
                }
                // Removal errors are swallowed by the outer catch, as in RunInstall.
                CorePerformanceMonitors.RemoveCounters();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the base uninstall before removing the counters, matching the order used by Install
        /// and Rollback.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            RunUninstall(Path.GetDirectoryName(base.Context.Parameters["assemblypath"]));
        }
    }
}
