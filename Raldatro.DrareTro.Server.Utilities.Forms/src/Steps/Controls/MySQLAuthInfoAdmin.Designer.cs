#pragma warning disable 1591

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    partial class MySQLAuthInfoAdmin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtAdminUserName = new System.Windows.Forms.TextBox();
            this.txtAdminPassword = new System.Windows.Forms.TextBox();
            this.UsernameLabel = new System.Windows.Forms.Label();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.txtAdminPasswordVerify = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.grpAdminInfo = new System.Windows.Forms.GroupBox();
            this.pnlUserPass = new System.Windows.Forms.Panel();
            this.chkIntegratedAuth = new System.Windows.Forms.CheckBox();
            this.PromptLabel = new System.Windows.Forms.Label();
            this.txtHostName = new System.Windows.Forms.TextBox();
            this.chkUseAdminAsService = new System.Windows.Forms.CheckBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.cmbDatabaseName = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.bgRunQuery = new System.ComponentModel.BackgroundWorker();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.validatingPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.validateProgressBar = new System.Windows.Forms.ProgressBar();
            this.progressTimer = new System.Windows.Forms.Timer(this.components);
            this.grpAdminInfo.SuspendLayout();
            this.pnlUserPass.SuspendLayout();
            this.validatingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtAdminUserName
            // 
            this.txtAdminUserName.Location = new System.Drawing.Point(88, 0);
            this.txtAdminUserName.Name = "txtAdminUserName";
            this.txtAdminUserName.Size = new System.Drawing.Size(92, 21);
            this.txtAdminUserName.TabIndex = 4;
            this.txtAdminUserName.TextChanged += new System.EventHandler(this.txtAdminUserName_TextChanged);
            // 
            // txtAdminPassword
            // 
            this.txtAdminPassword.Location = new System.Drawing.Point(88, 24);
            this.txtAdminPassword.Name = "txtAdminPassword";
            this.txtAdminPassword.PasswordChar = '*';
            this.txtAdminPassword.Size = new System.Drawing.Size(92, 21);
            this.txtAdminPassword.TabIndex = 6;
            this.txtAdminPassword.TextChanged += new System.EventHandler(this.txtAdminPassword_TextChanged);
            // 
            // UsernameLabel
            // 
            this.UsernameLabel.AutoSize = true;
            this.UsernameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.UsernameLabel.Location = new System.Drawing.Point(0, 0);
            this.UsernameLabel.Name = "UsernameLabel";
            this.UsernameLabel.Size = new System.Drawing.Size(62, 13);
            this.UsernameLabel.TabIndex = 3;
            this.UsernameLabel.Text = "User Name:";
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.PasswordLabel.Location = new System.Drawing.Point(0, 24);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.PasswordLabel.TabIndex = 5;
            this.PasswordLabel.Text = "Password:";
            // 
            // txtAdminPasswordVerify
            // 
            this.txtAdminPasswordVerify.Location = new System.Drawing.Point(88, 48);
            this.txtAdminPasswordVerify.Name = "txtAdminPasswordVerify";
            this.txtAdminPasswordVerify.PasswordChar = '*';
            this.txtAdminPasswordVerify.Size = new System.Drawing.Size(92, 21);
            this.txtAdminPasswordVerify.TabIndex = 8;
            this.txtAdminPasswordVerify.TextChanged += new System.EventHandler(this.txtAdminPasswordVerify_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(0, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Password (verify):";
            // 
            // grpAdminInfo
            // 
            this.grpAdminInfo.Controls.Add(this.pnlUserPass);
            this.grpAdminInfo.Controls.Add(this.chkIntegratedAuth);
            this.grpAdminInfo.Controls.Add(this.PromptLabel);
            this.grpAdminInfo.Controls.Add(this.txtHostName);
            this.grpAdminInfo.Controls.Add(this.chkUseAdminAsService);
            this.grpAdminInfo.Location = new System.Drawing.Point(17, 60);
            this.grpAdminInfo.Name = "grpAdminInfo";
            this.grpAdminInfo.Size = new System.Drawing.Size(201, 162);
            this.grpAdminInfo.TabIndex = 0;
            this.grpAdminInfo.TabStop = false;
            this.grpAdminInfo.Text = "Connection Information";
            // 
            // pnlUserPass
            // 
            this.pnlUserPass.Controls.Add(this.txtAdminPassword);
            this.pnlUserPass.Controls.Add(this.txtAdminUserName);
            this.pnlUserPass.Controls.Add(this.txtAdminPasswordVerify);
            this.pnlUserPass.Controls.Add(this.UsernameLabel);
            this.pnlUserPass.Controls.Add(this.label3);
            this.pnlUserPass.Controls.Add(this.PasswordLabel);
            this.pnlUserPass.Location = new System.Drawing.Point(4, 42);
            this.pnlUserPass.Name = "pnlUserPass";
            this.pnlUserPass.Size = new System.Drawing.Size(195, 70);
            this.pnlUserPass.TabIndex = 2;
            // 
            // chkIntegratedAuth
            // 
            this.chkIntegratedAuth.AutoSize = true;
            this.chkIntegratedAuth.Location = new System.Drawing.Point(6, 114);
            this.chkIntegratedAuth.Name = "chkIntegratedAuth";
            this.chkIntegratedAuth.Size = new System.Drawing.Size(166, 17);
            this.chkIntegratedAuth.TabIndex = 9;
            this.chkIntegratedAuth.Text = "Use Windows Integrated Auth";
            this.chkIntegratedAuth.UseVisualStyleBackColor = true;
            this.chkIntegratedAuth.CheckedChanged += new System.EventHandler(this.chkIntegratedAuth_CheckedChanged);
            // 
            // PromptLabel
            // 
            this.PromptLabel.AutoSize = true;
            this.PromptLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.PromptLabel.Location = new System.Drawing.Point(4, 16);
            this.PromptLabel.Name = "PromptLabel";
            this.PromptLabel.Size = new System.Drawing.Size(62, 13);
            this.PromptLabel.TabIndex = 0;
            this.PromptLabel.Text = "Host Name:";
            // 
            // txtHostName
            // 
            this.txtHostName.Location = new System.Drawing.Point(92, 16);
            this.txtHostName.Name = "txtHostName";
            this.txtHostName.Size = new System.Drawing.Size(92, 21);
            this.txtHostName.TabIndex = 1;
            this.txtHostName.TextChanged += new System.EventHandler(this.txtHostName_TextChanged);
            // 
            // chkUseAdminAsService
            // 
            this.chkUseAdminAsService.AutoSize = true;
            this.chkUseAdminAsService.Checked = true;
            this.chkUseAdminAsService.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseAdminAsService.Location = new System.Drawing.Point(6, 137);
            this.chkUseAdminAsService.Name = "chkUseAdminAsService";
            this.chkUseAdminAsService.Size = new System.Drawing.Size(176, 17);
            this.chkUseAdminAsService.TabIndex = 10;
            this.chkUseAdminAsService.Text = "Use this Information at Runtime";
            this.chkUseAdminAsService.UseVisualStyleBackColor = true;
            this.chkUseAdminAsService.CheckedChanged += new System.EventHandler(this.chkUseAdminAsService_CheckedChanged);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(391, 74);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(52, 23);
            this.btnRefresh.TabIndex = 13;
            this.btnRefresh.Text = "R&efresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // cmbDatabaseName
            // 
            this.cmbDatabaseName.FormattingEnabled = true;
            this.cmbDatabaseName.Location = new System.Drawing.Point(240, 76);
            this.cmbDatabaseName.Name = "cmbDatabaseName";
            this.cmbDatabaseName.Size = new System.Drawing.Size(145, 21);
            this.cmbDatabaseName.TabIndex = 12;
            this.formToolTip.SetToolTip(this.cmbDatabaseName, "Choose an existing database or enter the name of the database to be created.");
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(237, 60);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(83, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Database Name";
            this.formToolTip.SetToolTip(this.label7, "Choose an existing database or enter the name of the database to be created.");
            // 
            // bgRunQuery
            // 
            this.bgRunQuery.WorkerSupportsCancellation = true;
            this.bgRunQuery.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgRunQuery_DoWork);
            // 
            // validatingPanel
            // 
            this.validatingPanel.Controls.Add(this.label1);
            this.validatingPanel.Controls.Add(this.validateProgressBar);
            this.validatingPanel.Location = new System.Drawing.Point(285, 141);
            this.validatingPanel.Name = "validatingPanel";
            this.validatingPanel.Size = new System.Drawing.Size(139, 41);
            this.validatingPanel.TabIndex = 14;
            this.validatingPanel.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Validating Connection...";
            // 
            // validateProgressBar
            // 
            this.validateProgressBar.Location = new System.Drawing.Point(11, 7);
            this.validateProgressBar.Maximum = 10;
            this.validateProgressBar.Name = "validateProgressBar";
            this.validateProgressBar.Size = new System.Drawing.Size(117, 13);
            this.validateProgressBar.Step = 1;
            this.validateProgressBar.TabIndex = 15;
            // 
            // progressTimer
            // 
            this.progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
            // 
            // MySQLAuthInfoAdmin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpAdminInfo);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.cmbDatabaseName);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.validatingPanel);
            this.Name = "MySQLAuthInfoAdmin";
            this.grpAdminInfo.ResumeLayout(false);
            this.grpAdminInfo.PerformLayout();
            this.pnlUserPass.ResumeLayout(false);
            this.pnlUserPass.PerformLayout();
            this.validatingPanel.ResumeLayout(false);
            this.validatingPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.TextBox txtAdminUserName;
        internal System.Windows.Forms.TextBox txtAdminPassword;
        internal System.Windows.Forms.Label UsernameLabel;
        internal System.Windows.Forms.Label PasswordLabel;
        internal System.Windows.Forms.TextBox txtAdminPasswordVerify;
        internal System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox grpAdminInfo;
        private System.Windows.Forms.CheckBox chkUseAdminAsService;
        internal System.Windows.Forms.TextBox txtHostName;
        internal System.Windows.Forms.Label PromptLabel;
        private System.Windows.Forms.Button btnRefresh;
        internal System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbDatabaseName;
        private System.ComponentModel.BackgroundWorker bgRunQuery;
        private System.Windows.Forms.ToolTip formToolTip;
        private System.Windows.Forms.CheckBox chkIntegratedAuth;
        private System.Windows.Forms.Panel pnlUserPass;
        private System.Windows.Forms.Panel validatingPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar validateProgressBar;
        private System.Windows.Forms.Timer progressTimer;
    }
}
#pragma warning restore 1591
