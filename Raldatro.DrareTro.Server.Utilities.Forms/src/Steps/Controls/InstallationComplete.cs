/*
 * Final wizard step: it marks the install as finished and, on a fresh install where the management
 * client executable exists in the install directory, writes a one-server registration file for
 * that client under the user's application data folder and can start the client. PreIntialize runs
 * first to set IsFinished and decide whether the launch checkbox shows. FillContext later reads
 * that checkbox and the InstallOptions to build the file.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;

using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    public class InstallationComplete : InstallStepControl
    {
        private const string ManagementFileName = "Raldatro.DrareTro.Administration.Client.exe";
        private const string ManagementConfigFileName = "UserRegisteredServers.xml";

        private IContainer components;

        internal Label Label7;
        private CheckBox launchManagementCheckBox;

        public InstallationComplete()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            PrimaryHeading = "Configuration Successful";
        }

        #region InstallStepControl Members

        public override void PreIntialize(InstallOptions options)
        {
            base.PreIntialize(options);

            IsFinished = true;
            // On major version 6 the checkbox keeps its designer visibility. On any other version
            // it shows only when the management executable is present in the install directory.
            if (Environment.OSVersion.Version.Major != 6)
            {
                launchManagementCheckBox.Visible = File.Exists(Path.Combine(options.InstallDirectory, ManagementFileName));
            }
        }

        public override void FillContext(InstallOptions options)
        {
            // Upgrades, and installs without the management executable, skip the whole block, so
            // no registration file is written and nothing is launched, whatever the checkbox says.
            if (options.UpdateType == UpdateTypeEnum.FreshInstall &&
                File.Exists(Path.Combine(options.InstallDirectory, ManagementFileName)))
            {
                //Create new ADO DataSet and add new DataRow.
                RegisteredServersDataSet data = new RegisteredServersDataSet();
                RegisteredServersDataSet.ServersRow row = data.Servers.NewServersRow(); 

                string folderPath = options.InstallDirectory;
                string userSettingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Raldatro", "DrareTro Server");
                // WriteXml below needs the folder to exist; CreateDirectory also builds missing
                // parent folders and does nothing if they are already there.
                Directory.CreateDirectory(userSettingFolder);

                row.Id = 0;
                row.Domain = options.Configuration.XMPPDomain;
                row.AutoConnect = true;
                row.EnableTrace = false;
                row.Password = string.Empty;
                row.ServerName = "localhost";
                row.UseDomainAsServerName = false;
                // Integrated auth is chosen for NT user management, or for LDAP configured as
                // Active Directory; LDAP with any other configuration type gives false.
                row.UseIntegratedWindowsAuth = (options.Configuration.UserManager == UserManagerEnum.NT ||
                                                (options.Configuration.UserManager == UserManagerEnum.LDAP &&
                                                 options.Configuration.LDAPOptions.ConfigurationType ==
                                                 LDAPConfigurationType.ActiveDirectory));
                row.UserName = (options.Configuration.UserManager == UserManagerEnum.DrareTro) ? options.Configuration.AdminUserName : string.Empty;
                // With NT management, UserName is empty but integrated auth is true, so
                // RememberPassword is true and the admin password is stored. With DrareTro
                // management and an empty admin name, both are false and Password stays empty.
                row.RememberPassword = row.UseIntegratedWindowsAuth || !string.IsNullOrEmpty(row.UserName);
                if (row.RememberPassword)
                {
                    row.Password = options.Configuration.AdminPassword;
                }

                // Add the new DataRow to the DataTable 'Servers
                data.Servers.AddServersRow(row);
                // The file is written before the launch below, so it is already on disk when the
                // management client starts.
                data.WriteXml(Path.Combine(userSettingFolder, ManagementConfigFileName));

                if (launchManagementCheckBox.Checked)
                {
                    string fileLocation = Path.Combine(folderPath, ManagementFileName);
                    Process.Start(fileLocation);
                }
            }
        }
        #endregion

        /// <summary>
        /// Releases the designer components container, if one was created, before the base control
        /// cleans up.
        /// </summary>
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

        #region Generated Windows Forms Designer Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.launchManagementCheckBox = new System.Windows.Forms.CheckBox();
            this.Label7 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // launchManagementCheckBox
            // 
            this.launchManagementCheckBox.AutoSize = true;
            this.launchManagementCheckBox.Checked = true;
            this.launchManagementCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.launchManagementCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.launchManagementCheckBox.Location = new System.Drawing.Point(96, 113);
            this.launchManagementCheckBox.Name = "launchManagementCheckBox";
            this.launchManagementCheckBox.Size = new System.Drawing.Size(229, 20);
            this.launchManagementCheckBox.TabIndex = 2;
            this.launchManagementCheckBox.Text = "Launch DrareTro Server Manager";
            this.launchManagementCheckBox.UseVisualStyleBackColor = true;
            // 
            // Label7
            // 
            this.Label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label7.Location = new System.Drawing.Point(8, 10);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(496, 19);
            this.Label7.TabIndex = 1;
            this.Label7.Text = "Congratulations!  You have successfully installed DrareTro Server.";
            // 
            // InstallationComplete
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.launchManagementCheckBox);
            this.Controls.Add(this.Label7);
            this.Name = "InstallationComplete";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
