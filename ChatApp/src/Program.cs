/*
 * Entry point: installs a process-wide handler that logs unhandled exceptions, prepares WinForms
 * rendering, and configures log4net from logger.xml beside the executable. It then checks a
 * machine-wide registry value. With no pending update, it hands the command-line arguments to a
 * single-instance controller. Otherwise it launches the updater executable and ends without
 * opening the app.
 */
using System;
using System.Windows.Forms;
using ChatApp.Properties;
using ChatApp.Utils;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using log4net;

using log4net.Config;

namespace ChatApp
{
    public sealed class Program
    {
        static readonly ILog log = LogManager.GetLogger(typeof(Program));

        [STAThread]
        static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.EnableVisualStyles();
            // Must run before any window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // Built from the startup directory, so the config is found beside the executable
            // whatever the working directory.
            FileInfo fi = new FileInfo(Application.StartupPath + "\\logger.xml");
            XmlConfigurator.Configure(fi);
            // A missing key or a missing TordaVelUpdate value both mean no pending update; only
            // the value's presence matters, not its content.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RalviRel\TordaVel");
           if (rk == null || rk.GetValue("TordaVelUpdate") == null)
           {
               SingleInstanceController controller = new SingleInstanceController();
               // Unlike Main's own parameter, this array includes the program path as its first
               // element.
               String[] args = System.Environment.GetCommandLineArgs();
               controller.Run(args);
           }
           else
           {
               System.Diagnostics.Process Update1Check = new System.Diagnostics.Process();
               Update1Check.StartInfo.FileName = Application.StartupPath + "\\Updater\\TordaVel_Updater.exe"; ;
               Update1Check.Start();

               Application.Exit();
           }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Writes the message, stack trace and throwing method as three separate fatal entries.
            log.Fatal(((Exception) e.ExceptionObject).Message);
            log.Fatal(((Exception) e.ExceptionObject).StackTrace);
            log.Fatal(((Exception) e.ExceptionObject).TargetSite);
        }
    }
}
