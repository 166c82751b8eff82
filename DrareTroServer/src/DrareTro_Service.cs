#region

using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Microsoft.ApplicationBlocks.ConfigurationManagement;

#endregion

namespace DrareTroServer
{
    /// <summary>
    ///     Hosts a DrareTro Server service.
    /// </summary>
    public class DrareTro_Service : ServiceBase
    {
        /// <summary>
        ///     The number of milliseconds to wait after the service's OnStart method is called before timing out.
        /// </summary>
        int SERVICE_START_WAIT = 10000;//10 seconds!

        Server _server;
        bool _startErrorOccurred;
        bool _startFinished;

        private IContainer components = null;

        /// <summary>
        /// Creates a new DrareTro_Service instonce.
        /// </summary>
        public DrareTro_Service()
        {
            // This class's constructor is where you put any component initialization code.
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            // 
            // DrareTro_Service
            // 
            this.ServiceName = "DrareTro Server";

        }
        #endregion

        /// <summary>
        /// Disposes of resources used by this class.
        /// </summary>
        /// <param name="disposing">Whether or not called via IDisposable.Dispose otherwise, through system finalization.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned in this class, so it stays null here.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Starts the DrareTro Server as a Windows service.
        /// </summary>
        [MTAThread]
        public static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] { new DrareTro_Service() };

            // Run blocks until every listed service has stopped. It only works in a process
            // launched by the SCM.
            ServiceBase.Run(ServicesToRun);
        }

        /// <override/>
        protected override void OnStart(string[] args)
        {
               //Start a new thread to initialize and start the server.
            var startThread = new System.Threading.Thread(StartServer);
            //Configure the thread
            startThread.Name = "DrareTro Server Start Thread";
            
            //Start the thread.
            startThread.Start();

            //Wait until the thread finishes or we hit the timeout
            startThread.Join(SERVICE_START_WAIT);

            // Join returns after 10 seconds even if the start thread is still running. In that
            // case this flag is still false and the SCM is told the service started. A later
            // failure is then handled by the start thread, which stops the service itself.
            if (_startErrorOccurred)
            {
                //Throw an exception so that the SCM knows we didn't start.
                throw new System.ApplicationException("An error occurred starting the DrareTro Server.  See the previous events for more information.");
            }
            else
            {
                //Let the start thread know that any exception thrown from the server after returning 
                //to the service may mean the SCM believes we've actually started.
                _startFinished = true;
            }
        }

        /// <summary>
        /// Initializes and starts the server.
        /// </summary>
        private void StartServer()
        {
            // Everything runs inside this try so that no exception escapes the background thread,
            // since an unhandled exception there would end the whole service process. The working
            // directory is set first so that relative paths resolve against the install directory
            // rather than the directory the service host started in.
            try
            {
                // Set the Environment's Current Directory to the directory containing
                // this service's file which will typically be the DrareTro Server's 
                // installation directory.
                System.Environment.CurrentDirectory =
                    System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Create the server instance...
                ServerCoreConfig conf = (ServerCoreConfig)ConfigurationManager.Read("DrareTro_Server");

                // This must name the same section as the Read call above; keep the two in step.
                SessionManager.ConfigurationManagerSectionName = "DrareTro_Server";

                // Only more than one configured domain is checked. A null list or a single domain
                // passes on every edition.
                if (conf.Domains != null && conf.Domains.Length > 1)
                {
                    // On Express and CommercialExpress editions the exception goes to the catch
                    // below, so it is logged and fails the start like any other error.
                    if (Raldatro.Licensing.LicenseInfo.Edition == Raldatro.Licensing.ProductEdition.Express ||
                        Raldatro.Licensing.LicenseInfo.Edition == Raldatro.Licensing.ProductEdition.CommercialExpress)
                    {
                        throw new Raldatro.Licensing.LicenseException("Multiple virtual domains are configured. Your edition of DrareTro server only supports a single domain.");
                    }
                }

                // _server is only assigned when construction succeeds. If the constructor throws,
                // it stays null and OnStop skips disposal.
                _server = new Server(conf);

                // ...and start it.
                _server.Start();
            }
            catch (Exception ex)
            {
                // This flag is set before logging so that OnStart, if it is still inside Join,
                // sees the failure as soon as the thread ends and throws to the SCM.
                _startErrorOccurred = true;

                // Log the exception.
                try
                {
                    // This is ServiceBase.EventLog. Writing can fail, for example without the
                    // rights to write to the log, so it has its own catch to keep the stop logic
                    // below reachable.
                    EventLog.WriteEntry(
                        string.Format(
                            "DrareTro Server failed to start due to the following error: {0}",
                            ex), System.Diagnostics.EventLogEntryType.Error);
                }
                catch
                {
                    //Someone won't allow the logging to the event viewer.
                }

                //By now the SCM may believe the service is started.  We'll have to stop it if it is.
                if (_startFinished)
                {
                    // Failures in the stop path are swallowed, because nothing higher up this
                    // thread would catch them.
                    try
                    {
                        var serviceController = new System.ServiceProcess.ServiceController(ServiceName);
                        // While the SCM still shows the service as StartPending, it does not
                        // accept stop requests, so wait for Running first.
                        if (!serviceController.CanStop)
                        {
                            // If we can't even see if we can stop at this point we're probably not running yet.
                            // Wait for a running status first.
                            try
                            {
                                // The limit is twice the start wait: 2 × 10000 ms = 20 seconds.
                                serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 0, SERVICE_START_WAIT * 2));
                            }
                            catch (System.ServiceProcess.TimeoutException)
                            {
                                return; // give up - not our business.
                            }
                        }

                        // now we can really check to see if we can stop.
                        try
                        {
                            // Stop goes through the SCM, which then calls OnStop on this instance.
                            serviceController.Stop();
                        }
                        finally
                        {
                            serviceController.Dispose();
                        }
                    }
                    catch
                    {
                        //Someone really wants to cause trouble.  Give up.
                    }
                }
            }
        }

        /// <override/>
        protected override void OnStop()
        {
            // _server is null when construction failed or never ran. OnStop can also arrive while
            // the start thread is still working.
            if (_server != null)
            {
                _server.Dispose();
            }
        }
    }

    /// <summary>
    ///     Installs DrareTro Server as a Windows service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        internal System.ServiceProcess.ServiceInstaller ServiceInstaller1;
        internal DrareTroServiceInstaller ServiceProcessInstaller1;
        private IContainer components = null;

        /// <summary>
        /// Creates a new ProjectInstaller instance.
        /// </summary>
        public ProjectInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Disposes of resources used by this class.
        /// </summary>
        /// <param name="disposing">Whether or not called via IDisposable.Dispose otherwise, through system finalization.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.ServiceProcessInstaller1 = new DrareTroServiceInstaller();
            this.ServiceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // ServiceProcessInstaller1
            //
            this.ServiceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.ServiceProcessInstaller1.Password = null;
            this.ServiceProcessInstaller1.Username = null;
            // 
            // ServiceInstaller1
            // 
            this.ServiceInstaller1.ServiceName = "DrareTro Server";
            this.ServiceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            this.Installers.AddRange(new Installer[] {
                                                         this.ServiceProcessInstaller1,
                                                         this.ServiceInstaller1});

        }
        #endregion

        /// <summary>
        /// Installs the service
        /// </summary>
        /// <param name="stateSaver">Installed state.</param>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // Audit logging must never block the install, so any failure here is swallowed before
            // base.Install runs.
            try
            {
                //Log that we've got a new assembly for auditing purposes
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                // The log file is written next to the assembly given by the installer's
                // "assemblypath" parameter.
                string installDir = System.IO.Path.GetDirectoryName(this.Context.Parameters["assemblypath"]);
                string auditPath = System.IO.Path.Combine(installDir, "installCustomAction.log");
                //Write the install info...
                if (!System.IO.File.Exists(auditPath))
                {
                    // Create returns an open stream; disposing it releases the handle before the
                    // append.
                    System.IO.File.Create(auditPath).Dispose();
                }

                System.IO.File.AppendAllText(auditPath, string.Format("\r\nTime: {0}\r\nRunning Install, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", System.DateTime.Now, assembly.FullName, fileVersion.FileVersion));
            }
            catch { }

            // base.Install runs the child installers, which register the service. The registry key
            // used below exists only after this call.
            base.Install(stateSaver);

            try
            {
                //Set the description of the service
                Microsoft.Win32.RegistryKey regKey = null;
                Microsoft.Win32.RegistryKey controlSetRegKey = null;
                Microsoft.Win32.RegistryKey serviceRegKey = null;

                // The service's key is System\CurrentControlSet\Services\<ServiceName> under HKLM,
                // and only the last key is opened writable. If any key is missing, the chain
                // throws and the catch leaves the service without a description.
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System");
                controlSetRegKey = regKey.OpenSubKey("CurrentControlSet");
                regKey = controlSetRegKey.OpenSubKey("Services");
                serviceRegKey = regKey.OpenSubKey(ServiceInstaller1.ServiceName, true);
                serviceRegKey.SetValue("Description",
                    "DrareTro Server - Provides XMPP Instant Messaging and Collaboration.");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uninstalls the Windows service.
        /// </summary>
        /// <param name="savedState">Uninstallation state.</param>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // The outer try also swallows failures from base.Uninstall, so Uninstall never reports
            // an error to its caller.
            try
            {
                try
                {
                    //Log the uninstalled assembly for auditing purposes
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                    System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                    string installDir = System.IO.Path.GetDirectoryName(this.Context.Parameters["assemblypath"]);
                    string auditPath = System.IO.Path.Combine(installDir, "installCustomAction.log");
                    //Write the uninstall info...
                    if (!System.IO.File.Exists(auditPath))
                    {
                        System.IO.File.Create(auditPath).Dispose();
                    }

                    System.IO.File.AppendAllText(auditPath, string.Format("\r\nTime: {0}\r\nRunning Uninstall, Executing Assembly: {1}, File Version - {2}\r\n**************************************************\r\n", System.DateTime.Now, assembly.FullName, fileVersion.FileVersion));
                }
                catch { }

                // The removal runs after the audit line is written, so attempts are recorded even
                // when removal fails.
                base.Uninstall(savedState);
            }
            catch (Exception)
            {
            }
        }
    }
}
