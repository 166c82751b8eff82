/*
 * Wizard step that guides a manual Oracle database install. It appears only when Oracle9i10g with
 * the Manual install type is chosen. PreIntialize stores the install directory, and the two link
 * handlers use it to open the readme or a command shell in the script folder beneath it.
 * PreIntialize must run before either link is clicked, or both resolve the script folder relative
 * to the current directory.
 */
namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using Raldatro.DrareTro.Server.Utilities.Install;
    using Raldatro.DrareTro.Server.Utilities.Install.Database;
    using API = Raldatro.DrareTro.Server.Utilities.Install;

    public class OracleDatabaseManualInstall : InstallStepControl{

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Starts empty so that Path.Combine still yields a usable relative script path if
        /// PreIntialize has not run.
        /// </summary>
        private string _installDir = string.Empty;

	    public OracleDatabaseManualInstall()
        {
            InitializeComponent();
			PrimaryHeading = "Oracle Database Manual Installation";
			SecondaryHeading = "Manually Run Scripts on Your Oracle Database Server";
            // Handlers are attached only after InitializeComponent, because the link fields are
            // null until it creates them.
            this.lnkOracleDBObjectsReadme.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkOracleDBObjectsReadme_LinkClicked);
            this.lnkCmd.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkCmd_LinkClicked);
        }

        /// <summary>
        /// Both conditions must hold; any other provider, or Oracle with a non-manual install type,
        /// hides this step.
        /// </summary>
        public override bool GetIsDisplayable(InstallOptions options) {
            if(options.Database.Provider == API.DBProviderEnum.Oracle9i10g && options.Database.OracleInstallType == API.DBOracleInstallTypeEnum.Manual) {
                return true;
            }
            return false;
        }
        
        private void lnkOracleDBObjectsReadme_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process process = new Process();
            process.StartInfo.WorkingDirectory = Path.Combine(_installDir, OracleDatabaseInstaller.BaseScriptDirectory);
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;    
            process.StartInfo.RedirectStandardOutput = false;
            process.StartInfo.ErrorDialog = true;
            process.StartInfo.Arguments = null;
            // With UseShellExecute on, the shell finds this bare name through WorkingDirectory and
            // opens it in the application registered for .txt files.
            process.StartInfo.FileName = "Oracle DB Objects Readme.txt";
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

        private void lnkCmd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process process = new Process();
            process.StartInfo.WorkingDirectory = Path.Combine(_installDir, OracleDatabaseInstaller.BaseScriptDirectory);
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.RedirectStandardOutput = false;
            process.StartInfo.ErrorDialog = true;
            // Launches cmd.exe from the system folder, so the shell starts already inside the
            // script directory.
            process.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "cmd.exe");
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

        public override void PreIntialize(InstallOptions options) {
            // Runs before the user can click a link, so both handlers see the chosen directory.
            _installDir = options.InstallDirectory;
        }

        protected override void Dispose(bool disposing) {
            // This class never assigns components, so the null check keeps disposal from failing.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       #region Windows Form Designer generated code
        internal System.Windows.Forms.Label Label2;
		internal System.Windows.Forms.LinkLabel LinkLabel1;
		internal System.Windows.Forms.LinkLabel lnkCmd;
		internal System.Windows.Forms.LinkLabel lnkOracleDBObjectsReadme;
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OracleDatabaseManualInstall));
			this.Label2 = new System.Windows.Forms.Label();
			this.LinkLabel1 = new System.Windows.Forms.LinkLabel();
			this.lnkCmd = new System.Windows.Forms.LinkLabel();
			this.lnkOracleDBObjectsReadme = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// Label2
			// 
			this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label2.Location = new System.Drawing.Point(8, 45);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(488, 32);
			this.Label2.TabIndex = 4;
			this.Label2.Text = "Follow the instructions below to manually install the DrareTro Server database int" +
				"o your Oracle 9i or 10g database server.";
			// 
			// LinkLabel1
			// 
			this.LinkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.LinkLabel1.Location = new System.Drawing.Point(24, 197);
			this.LinkLabel1.Name = "LinkLabel1";
			this.LinkLabel1.Size = new System.Drawing.Size(456, 23);
			this.LinkLabel1.TabIndex = 7;
			this.LinkLabel1.Text = "3. After the database is ready, click \"Next\" to continue.";
			// 
			// lnkCmd
			// 
			this.lnkCmd.LinkArea = new System.Windows.Forms.LinkArea(3, 10);
			this.lnkCmd.Location = new System.Drawing.Point(24, 149);
			this.lnkCmd.Name = "lnkCmd";
			this.lnkCmd.Size = new System.Drawing.Size(456, 32);
			this.lnkCmd.TabIndex = 6;
			this.lnkCmd.TabStop = true;
			this.lnkCmd.Text = "2. Click Here to launch a command shell in the directory containing the scripts y" +
				"ou need to run.";
			this.lnkCmd.UseCompatibleTextRendering = true;
			// 
			// lnkOracleDBObjectsReadme
			// 
			this.lnkOracleDBObjectsReadme.LinkArea = new System.Windows.Forms.LinkArea(121, 24);
			this.lnkOracleDBObjectsReadme.Location = new System.Drawing.Point(24, 93);
			this.lnkOracleDBObjectsReadme.Name = "lnkOracleDBObjectsReadme";
			this.lnkOracleDBObjectsReadme.Size = new System.Drawing.Size(456, 48);
			this.lnkOracleDBObjectsReadme.TabIndex = 5;
			this.lnkOracleDBObjectsReadme.TabStop = true;
			this.lnkOracleDBObjectsReadme.Text = resources.GetString("lnkOracleDBObjectsReadme.Text");
			this.lnkOracleDBObjectsReadme.UseCompatibleTextRendering = true;
			// 
			// OracleDatabaseManualInstall
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.LinkLabel1);
			this.Controls.Add(this.lnkCmd);
			this.Controls.Add(this.lnkOracleDBObjectsReadme);
			this.Name = "OracleDatabaseManualInstall";
			this.Size = new System.Drawing.Size(504, 264);
			this.ResumeLayout(false);
		}
        #endregion
    }
}
