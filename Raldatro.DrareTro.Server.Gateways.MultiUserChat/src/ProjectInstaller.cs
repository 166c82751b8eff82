using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// Marks this installer for discovery by installutil and by MSI custom actions.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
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
				if(components != null)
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
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			components = new Container();
		}
		#endregion

		/// <summary>
		/// Called when the install is performed via an MSI install. Creates the Performance Counters
		/// for the Server.
		/// </summary>
		public static void RunInstall()
		{
			// Without a path, the log is written to the root of drive C.
			RunInstall("C:");
		}
	

		/// <summary>
		/// Called when the install is performed via an MSI install. Creates the Performance Counters
		/// for the Server.
		/// </summary>
		public static void RunInstall(string installPath)
		{
			// Install the performance counters for DrareTro
			try
			{
				// Log some Debug Info to log file
				try
				{
					System.Reflection.Assembly executing = System.Reflection.Assembly.GetExecutingAssembly();
					System.Diagnostics.FileVersionInfo myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(executing.Location);

					// Install and uninstall runs append to the same log file, so it keeps a
					// history of every run.
					string installLogPath = System.IO.Path.Combine(installPath, "installCustomAction.log");

					if (!System.IO.File.Exists(installLogPath))
						System.IO.File.Create(installLogPath).Close();

					// Logging failures are swallowed by the inner catch so they can never stop the
					// counter installation that follows.
					System.IO.File.AppendAllText(installLogPath, string.Format("\r\nTime: {0}\r\nRunning Install, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n",
						DateTime.Now, executing.FullName, myFileVersion.FileVersion));
				}
				catch {}
				
				// Install Counters
				MUCPerformanceMonitors.InstallCounters();
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Called when the install is performed via an MSI install. Removes the Performance Counters
		/// for the Server.
		/// </summary>
		public static void RunUninstall()
		{
			RunUninstall("C:");
		}
	

		/// <summary>
		/// Called when the install is performed via an MSI install. Removes the Performance Counters
		/// for the Server.
		/// </summary>
		public static void RunUninstall(string installPath)
		{
			// Remove the performance counters for DrareTro
			try
			{
				// Log some Debug Info to log file
				try
				{
					System.Reflection.Assembly executing = System.Reflection.Assembly.GetExecutingAssembly();
					System.Diagnostics.FileVersionInfo myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(executing.Location);

					string installLogPath = System.IO.Path.Combine(installPath, "installCustomAction.log");

					if (!System.IO.File.Exists(installLogPath))
						System.IO.File.Create(installLogPath).Close();

					System.IO.File.AppendAllText(installLogPath, string.Format("\r\nTime: {0}\r\nRunning Uninstall, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n",
						DateTime.Now, executing.FullName, myFileVersion.FileVersion));
				}
				catch {}
				
				// Remove the Counters
				MUCPerformanceMonitors.RemoveCounters();
			}
			catch(Exception)
			{
			}
		}


		/// <summary>
		/// Overriding some methods to perform the actions.
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// The base install runs first, then the counters are created; any failure in creating
			// them is swallowed by the catch in RunInstall, so the install still succeeds.
			base.Install(stateSaver);
			// Logs go to the directory of the installed assembly, taken from the installer
			// context's assemblypath parameter.
			RunInstall(System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]));
		}

		/// <summary>
		/// Overriding some methods to perform the actions.
		/// </summary>
		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			RunUninstall(System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]));
		}

		/// <summary>
		/// Overriding some methods to perform the actions.
		/// </summary>
		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);
			// Rollback undoes the counter installation by calling the same removal as uninstall,
			// so counters left half-created are removed.
			RunUninstall(System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]));
		}
	}
}
