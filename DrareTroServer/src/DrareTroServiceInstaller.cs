using System;
using System.Text;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Diagnostics;


namespace DrareTroServer
{
    /// <summary>
    /// Installs the DrareTro Server service process and launches the post-install wizard.
    /// </summary>
    public class DrareTroServiceInstaller : ServiceProcessInstaller
    {
         
        /// <summary>
        /// Constructor
        /// </summary>
        public DrareTroServiceInstaller()
        {
            
            InitializeComponent();   
            
        }

        private void InitializeComponent()
        {
            this.Account = ServiceAccount.LocalSystem;
            this.AfterInstall += new InstallEventHandler(DrareTroServiceInstaller_AfterInstall);
        }

        /// <summary>
        /// A missing SELECTED_ACCOUNT_TYPE, or any value other than "system" or "user", keeps
        /// LocalSystem. The account is set before base.Install, which reads the login information
        /// for it and registers the service with it.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            string accountType = this.Context.Parameters["SELECTED_ACCOUNT_TYPE"];

            switch (accountType)
            {
                case "system":
                    this.Account = ServiceAccount.LocalSystem;
                    break;
                case "user":
                    this.Account = ServiceAccount.User;
                    break;
                default:
                    break;
            }

            base.Install(stateSaver);
        }

        private void DrareTroServiceInstaller_Committed(object sender, InstallEventArgs e)
        {
            bool embedded;
            // If the parameter is missing or not a boolean, the database defaults to external and
            // the wizard defaults to running.
            if (!Boolean.TryParse(this.Context.Parameters["EMBEDDED_DB"], out embedded))
                embedded = false;

            bool runWizard;
            if (!Boolean.TryParse(this.Context.Parameters["RUN_WIZARD"], out runWizard))
                runWizard = true;

            if (!runWizard)
                return;

            //To start in an interactive user environment we need to do so by the SCM
            string basePath = System.IO.Path.GetDirectoryName(this.Context.Parameters["assemblypath"]);

            // Build arug list..
            StringBuilder args = new StringBuilder();
            args.Append("postinstall");
            // The install directory is quoted so that a path with spaces stays one argument, e.g.
            // postinstall "<dir>" embedded.
            args.AppendFormat(" \"{0}\"", basePath);

            if (embedded)
                args.Append(" embedded");
            else
                args.Append(" external");

            string path = System.IO.Path.Combine(basePath, "Raldatro.DrareTro.Server.Utilities.exe");
            StartProcessAsInteractiveUser(path, args.ToString());
        }

        private void StartProcessAsInteractiveUser(string path, string args)
        {
            //Start process
            ProcessStartInfo startInfo = new ProcessStartInfo(path, args);
            startInfo.UseShellExecute = true;  //this is required to spawn the process as interactive user!
            // The installer does not wait for the wizard to exit.
            Process.Start(startInfo);
        }

        private void DrareTroServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // The wizard launch is called directly from here; the Committed method is not attached
            // to any event.
            DrareTroServiceInstaller_Committed(sender, e);
        }
    }
}
