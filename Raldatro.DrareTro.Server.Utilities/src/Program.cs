/*
 * Entry point of the utilities executable. Main opens an appending log file and loads the WinForms
 * toolkit from a separate assembly. Assigning the toolkit also finds the install-pipeline and
 * command factories by reflection. Main then dispatches on the first argument to certificate
 * generation, post-install, reconfigure or service control. The toolkit must be loaded before
 * dispatch because PostInstall and Reconfigure pass on the factory that loading sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.ServiceProcess;
using Raldatro.DrareTro.Server.Utilities.Commands;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Utilities
{
	using Raldatro.Trace;

	/// <summary>
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class Program
	{
        private static IInterfaceToolkit _toolkit;
        /// <summary>
        /// Set only by the Toolkit setter, which throws if either factory can't be found.
        /// </summary>
        private static Raldatro.DrareTro.Server.Utilities.Install.IInstallPipelineFactory _factory;
        private static Raldatro.DrareTro.Server.Utilities.Commands.ICommandFactory _commandfactory;

        /// <summary>
        /// </summary>
        public static Raldatro.DrareTro.Server.Utilities.Commands.ICommandFactory CommandFactory
        {
            get { return _commandfactory; }
        }

        /// <summary>
        /// </summary>
        public static IInterfaceToolkit Toolkit
        {
            get
            {
                return _toolkit;
            }
            private set
            {
                // The toolkit is stored before the scan, so it stays set even if a factory is
                // missing. Every type in the toolkit's assembly is checked. The break leaves only
                // the interface loop, so a type fills at most one factory, and a later type with
                // the same interface replaces an earlier one.
                _toolkit = value;

                var assembly = Assembly.GetAssembly(_toolkit.GetType());
                var types = assembly.GetTypes();
                foreach (Type type in types)
                {
                    foreach (var it in type.GetInterfaces())
                    {
                        if (it == typeof(Raldatro.DrareTro.Server.Utilities.Install.IInstallPipelineFactory))
                        {
                            // Reads the type's public static Instance property; a matching type
                            // without one makes InvokeMember throw.
                            _factory = (Raldatro.DrareTro.Server.Utilities.Install.IInstallPipelineFactory)type.InvokeMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null, null, new Object[0]);
                            break;
                        }
                        else if (it == typeof(Raldatro.DrareTro.Server.Utilities.Commands.ICommandFactory))
                        {
                            _commandfactory = (Raldatro.DrareTro.Server.Utilities.Commands.ICommandFactory)type.InvokeMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null, null, new Object[0]);
                            break;
                        }
                    }
                }

                if (_factory == null)
                    throw new Exception("Unable to load install factory.");

                if (_commandfactory == null)
                    throw new Exception("Unable to load command factory.");
            }
        }

		/// <summary>
		/// </summary>
		[STAThread]
        public static void Main(string[] args)
        {
            // With no arguments the usage text is printed before any log file is touched.
            if (args == null || args.Length < 1)
            {
                Usage();
                return;
            }

            using (var listener = InitializeTraceListener())
            {
                // Must precede the switch, since the factories it loads are used by PostInstall
                // and Reconfigure.
                InitializeToolkit();

                //Handle ignoring command slashes
                if (args[0].StartsWith("/") ||
                    args[0].StartsWith(@"\") || args[0].StartsWith("-"))
                {
                    // One leading character is removed, so "/postinstall", "-postinstall" and
                    // "\postinstall" all become "postinstall", while "--postinstall" becomes
                    // "-postinstall" and falls to the usage text.
                    args[0] = args[0].Remove(0, 1);
                }

                try
                {
                    // Commands match in any letter case; "help" and unknown words reach the
                    // default branch.
                    switch (args[0].ToLower())
                    {
                        case "gencert":
                            if (args.Length == 2)
                                GenCert(args[1]);
                            else
                                Usage();
                            break;
                            
                        case "postinstall":
                            // Missing arguments default to the current directory and "external".
                            if (args.Length == 1)
                                PostInstall();
                            else if (args.Length == 2)
                                PostInstall(args[1]);
                            else if (args.Length == 3)
                                PostInstall(args[1], args[2]);
                            else
                                Usage();
                            break;

                        case "reconfigure":
                            if (args.Length == 1)
                                Reconfigure();
                            else if (args.Length == 2)
                                Reconfigure(args[1]);
                            else
                                Usage();
                            break;

                        case "start":
                            // Service commands ignore any extra arguments.
                            ServiceControl.Start();
                            break;

                        case "stop":
                            ServiceControl.Stop();
                            break;

                        case "restart":
                            ServiceControl.Restart();
                            break;

                        default:
                            Usage();
                            break;
                    }
                }
                // Handle the Exception here
                catch (Exception e)
                {
                    // Only exceptions from the commands are caught here. Those from opening the
                    // log or loading the toolkit happen before the try and leave Main.
                    ErrorOccurred(e);
                }
            }
        }
            
        /// <summary>
        /// Appends to draretroutilities.log next to the executable. If that file exists but cannot
        /// be opened, draretroutilities2.log is used instead.
        /// </summary>
        private static FileTraceListener InitializeTraceListener()
        {
            // Configure trace file
            var tracefile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "draretroutilities.log");
            StreamWriter writer;
            // If the file exists but can't be opened, draretroutilities2.log is tried. A failure
            // there propagates.
            if (File.Exists(tracefile))
            {
                try
                {
                    writer = File.AppendText(tracefile);
                }
                catch (Exception)
                {
                    var filename = "draretroutilities2.log";
                    tracefile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename);
                    writer = File.AppendText(tracefile);
                }
            }
            else
            {
                writer = File.CreateText(tracefile);
            }

            // The writer is closed after the start banner, before the listener is given the same
            // path.
            using (writer)
            {
                writer.WriteLine(String.Format("{0}{0}----- Start {1} -----", Environment.NewLine, DateTime.Now));
            }

            // Set to see all utility tracing
            var listener = new FileTraceListener(tracefile) { GlobalTraceLevel = FileTraceListener.FileTraceLevel.Verbose };
            listener.Start();
            return listener;
        }

        private static void InitializeToolkit()
        {
            // The type name lookup throws if missing and ignores case. Initialize runs before the
            // assignment, so the setter's reflection scan sees an initialized toolkit.
            var assembly = Assembly.Load(new AssemblyName("Raldatro.DrareTro.Server.Utilities.Forms"));
            var type = assembly.GetType("Raldatro.DrareTro.Server.Utilities.Forms.WinformsToolkit", true, true);
            var toolkit = type.InvokeMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null, null, new Object[0]) as IInterfaceToolkit;
            toolkit.Initialize();
            Program.Toolkit = toolkit;
        }

        /// <summary>
        /// </summary>
        public static void GenCert(string domain)
        {
            GenCertCommand gencert = new GenCertCommand();
            gencert.Run(domain);
        }

        /// <summary>
        /// </summary> 
        public static void PostInstall()
        {
            // The current directory serves as the install path.
            PostInstall(Environment.CurrentDirectory);
        }

        /// <summary>
        /// </summary>
        public static void PostInstall(string installPath)
        {
            PostInstall(installPath, "external");
        }

        /// <summary>
        /// </summary>
        public static void PostInstall(string installPath, string dbType)
        {
            PostInstallCommand postInstall = new PostInstallCommand();
            // forceReconfigure is false, so on an upgrade the user is asked whether to rerun the
            // wizard.
            postInstall.Run(installPath, dbType, false, _factory);
        }

        /// <summary>
        /// </summary>
        public static void Reconfigure()
        {
            Reconfigure(Environment.CurrentDirectory);
        }

        /// <summary>
        /// </summary>
        public static void Reconfigure(string installPath)
        {
            ReconfigureCommand config = new ReconfigureCommand();
            config.Run(installPath, _factory);
        }

        /// <summary>
        /// </summary>
        /// <param name="ex"></param>
        public static void ErrorOccurred(Exception ex)
        {
            WTrace.TraceError("Fatal Error", typeof(Program), "Error occurred: {0}", ex);

            // The message goes to standard error, while the blank lines and usage text go to
            // standard output.
            Console.Error.WriteLine("The following error occcurred: " + ex.Message);
            Console.WriteLine();
            Console.WriteLine();
            Program.Usage();
        }

		/// <summary>
		/// </summary>
        public static void Usage()
        {
            // Lists each command with its arguments; "help" is served by the switch's default
            // branch.
            StringBuilder usage = new StringBuilder();
            usage.AppendFormat("DrareTroUtilities.exe [command] [args]{0}{0}", Environment.NewLine);
            usage.AppendFormat("Available Commands{0}", Environment.NewLine);
            usage.AppendFormat("------------------{0}{0}", Environment.NewLine);
            usage.AppendFormat("gencert [domain]      Generates a self signed certificate{0}", Environment.NewLine);
            usage.AppendFormat("                      for the specified domain.{0}{0}", Environment.NewLine);
            usage.AppendFormat("postinstall [path] [embedded|external]{0}", Environment.NewLine);
            usage.AppendFormat("                      Runs the database and configuration{0}", Environment.NewLine);
            usage.AppendFormat("                      wizard for the specified install path{0}", Environment.NewLine);
            usage.AppendFormat("                      and database type.{0}{0}", Environment.NewLine);
            usage.AppendFormat("reconfigure [path]    Runs the configuration wizard for the{0}", Environment.NewLine);
            usage.AppendFormat("                      specified install path. Path{0}", Environment.NewLine);
            usage.AppendFormat("                      argument is optional.{0}{0}", Environment.NewLine);
            usage.AppendFormat("start                 Starts the DrareTro Service.{0}{0}", Environment.NewLine);
            usage.AppendFormat("stop                  Stops the DrareTro Service.{0}{0}", Environment.NewLine);
            usage.AppendFormat("restart               Stops and Starts the DrareTro Service.{0}{0}", Environment.NewLine);
            usage.AppendFormat("help                  Shows this usage information{0}", Environment.NewLine);
            usage.AppendFormat("{0}{0}", Environment.NewLine);

            Console.Write(usage.ToString());
        }
    }
}
