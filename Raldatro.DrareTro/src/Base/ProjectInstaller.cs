namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Configuration.Install;
    using System.Diagnostics;
    using System.Reflection;
    using System.IO;

	/// <summary>
	/// Summary description for ProjectInstaller.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		#region Instance Variables

		internal System.Diagnostics.PerformanceCounterInstaller	PerformanceCounterInstaller1;
		private System.ComponentModel.Container components = null;

		#endregion // Instance Variables

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		#endregion // Constructor

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			} // if
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
		}

		#endregion // Component Designer generated code

		#region Overides

		/// <summary>
		/// Overrides the base install and logs the installation.
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);
        	
            // The log is written next to the installed assembly, taken from the installer's
            // assemblypath parameter.
            RunInstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
		}

        /// <summary>
        /// Rollback logic
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);

            // Rolling back runs the same steps as uninstalling, which includes removing the
            // performance counters.
            RunUninstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
        }

        /// <summary>
        /// Overrides the base unitstall and removes the default performance counters.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            RunUninstall(Path.GetDirectoryName(Context.Parameters["assemblypath"]));
        }

		#endregion // Overides

        /// <summary>
        /// Run the install logic.
        /// </summary>
        public static void RunInstall()
        {
            // Without a path the log location falls back to the C: drive.
            RunInstall("C:");
        }

        /// <summary>
        /// Run the install logic.
        /// </summary>
        public static void RunInstall(string installPath)
        {
            try
            {
                string custAssemLoc = installPath;

                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo fileVersionInfo =
                                        System.Diagnostics.FileVersionInfo.GetVersionInfo( thisExe.Location );
                // Because the second argument is rooted, Path.Combine ignores installPath and the
                // log goes to the root of the current drive.
                string logFileName = Path.Combine(custAssemLoc, "\\installCustomAction.log");

                if ( !File.Exists( logFileName ) )
                {
                    // The file is created and closed at once so that AppendAllText always has a
                    // file to append to.
                    File.Create( logFileName ).Close();
                } // if

                File.AppendAllText(logFileName,
                                   string.Format(@"
Time: {0}
Running Install, Executing Assembly: {1}, File Version - {2}
**************************************************
",
                                                  DateTime.Now, thisExe.FullName, fileVersionInfo.FileVersion)
                    );
            }
            catch
            {
                /*ignore logging errors...*/
            }
        }

        /// <summary>
        /// Run the uninstall logic.
        /// </summary>
        public static void RunUninstall()
        {
            RunUninstall("C:");
        }

        /// <summary>
        /// Run the uninstall logic.
        /// </summary>
        public static void RunUninstall(string installPath)
        {
            try
            {
                // The inner try keeps a logging failure from stopping the counters being removed.
                try
                {
                    string custAssemLoc = installPath;

                    Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                    FileVersionInfo fileVersionInfo =
                                            System.Diagnostics.FileVersionInfo.GetVersionInfo( thisExe.Location );
                    string logFileName = Path.Combine(custAssemLoc, "\\installCustomAction.log");

                    if ( !File.Exists( logFileName ) )
                    {
                        File.Create( logFileName ).Close();
                    } // if

                    File.AppendAllText( logFileName,
                                       string.Format(@"
Time: {0}
Running Uninstall, Executing Assembly: {1}, File Version - {2}
**************************************************
",
                                                      DateTime.Now, thisExe.FullName, fileVersionInfo.FileVersion) );
                }
                catch
                {
                    /*ignore logging errors...*/
                }

                // Any failure here is swallowed, so uninstall and rollback never fail because of
                // the counters.
                PerformanceMonitors.RemoveCounters();
            }
            catch (Exception)
            {
            }
        }
	} // ProjectInstaller
} // namespace Raldatro.DrareTro.Base
