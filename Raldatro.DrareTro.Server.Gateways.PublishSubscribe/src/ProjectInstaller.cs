/*
 * Installs and removes the gateway's performance counters during a .NET installer run. Install,
 * Uninstall and Rollback each call the base installer first. They then call the matching static
 * routine with the folder of the installed assembly, read from the installer context; Rollback
 * reuses the uninstall routine. Each routine appends a timestamped entry naming the assembly and
 * its file version to a custom-action log, then installs or removes the counters. The static
 * routines can also be called directly, and their parameterless forms pass a fixed drive root.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe
{
	/// <summary>
	/// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components;

		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

        public static void RunInstall()
        {
            RunInstall("C:");
        }

        public static void RunInstall(string installPath)
        {
            // The outer try swallows any exception from counter installation, so a counter failure
            // does not abort the installer.
            try
            {
                // Logging failures are swallowed separately so that they do not stop the counters
                // from being installed.
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    string customActionsLog = Path.Combine(installPath, "\\installCustomAction.log");
                    if (!File.Exists(customActionsLog))
                    {
                        // Creating the file and disposing its stream at once leaves an empty file
                        // and releases the handle before the append.
                        File.Create(customActionsLog).Dispose();
                    }
                    File.AppendAllText(customActionsLog, string.Format("\r\nTime: {0}\r\nRunning Install, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n",
                        DateTime.Now, executingAssembly.FullName, fileVersionInfo.FileVersion));
                }
                catch 
                {
                }

                PubSubPerformanceMonitors.InstallCounters();
            }
            catch (Exception)
            {
            }
        }

        public static void RunUninstall()
        {
            RunUninstall("C:");
        }

        public static void RunUninstall(string installPath)
        {
            // Same structure as RunInstall: errors from logging and from counter removal are both
            // swallowed.
            try
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    string customActionsLog = Path.Combine(installPath, "\\installCustomAction.log");
                    if (!File.Exists(customActionsLog))
                    {
                        File.Create(customActionsLog).Dispose();
                    }
                    File.AppendAllText(customActionsLog, string.Format("\r\nTime: {0}\r\nRunning Uninstall, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n",
                        DateTime.Now, executingAssembly.FullName, fileVersionInfo.FileVersion));
                }
                catch 
                {
                }

                PubSubPerformanceMonitors.RemoveCounters();
            }
            catch (Exception)
            {
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            RunInstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            RunUninstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            // A rolled-back install removes the counters just as an uninstall does.
            RunUninstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
        }
	}
}
