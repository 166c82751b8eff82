/*
 * Collects a user name and password for a registered server and closes with OK or Cancel. When a
 * servers row is given, the constructor pre-fills the user name and Remember box from it and puts
 * its domain, or its domain and host, in the title. OK and Return in the password box take the
 * same path: they may call Save and then close with OK. Save writes the row's credentials and
 * writes the whole servers data set back to its XML file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    public class PasswordPrompt : Form
    {
        #region Controls

        private IContainer components;
        private TextBox PasswordTextBox;
        private Button OKButton;
        private Button CancelPasswordButton;
        private Label PasswordLabel;
        private CheckBox RememberCheckBox;
        private TextBox UserNameTextBox;
        private Label label1;
        private RegisteredServersDataSet _registeredServers;
        private RegisteredServersDataSet.ServersRow _serverData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelPasswordButton = new System.Windows.Forms.Button();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.RememberCheckBox = new System.Windows.Forms.CheckBox();
            this.UserNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(15, 72);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.PasswordChar = '*';
            this.PasswordTextBox.Size = new System.Drawing.Size(265, 21);
            this.PasswordTextBox.TabIndex = 1;
            this.PasswordTextBox.UseSystemPasswordChar = true;
            this.PasswordTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordTextBox_KeyDown);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(124, 108);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "O&K";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelPasswordButton
            // 
            this.CancelPasswordButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelPasswordButton.Location = new System.Drawing.Point(205, 108);
            this.CancelPasswordButton.Name = "CancelPasswordButton";
            this.CancelPasswordButton.Size = new System.Drawing.Size(75, 23);
            this.CancelPasswordButton.TabIndex = 4;
            this.CancelPasswordButton.Text = "&Cancel";
            this.CancelPasswordButton.UseVisualStyleBackColor = true;
            this.CancelPasswordButton.Click += new System.EventHandler(this.CancelPasswordButton_Click);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(12, 56);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.PasswordLabel.TabIndex = 3;
            this.PasswordLabel.Text = "Password:";
            // 
            // RememberCheckBox
            // 
            this.RememberCheckBox.AutoSize = true;
            this.RememberCheckBox.Location = new System.Drawing.Point(15, 112);
            this.RememberCheckBox.Name = "RememberCheckBox";
            this.RememberCheckBox.Size = new System.Drawing.Size(78, 17);
            this.RememberCheckBox.TabIndex = 2;
            this.RememberCheckBox.Text = "Remember";
            this.RememberCheckBox.UseVisualStyleBackColor = true;
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new System.Drawing.Point(15, 28);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new System.Drawing.Size(265, 21);
            this.UserNameTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "User Name:";
            // 
            // PasswordPrompt
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelPasswordButton;
            this.ClientSize = new System.Drawing.Size(292, 143);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.UserNameTextBox);
            this.Controls.Add(this.RememberCheckBox);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.CancelPasswordButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.PasswordTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordPrompt";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login Required";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public PasswordPrompt() : this(null, null)
        {
            
        }
        /// <summary>
        /// With a null row, the fields start empty, the title stays "Login Required" and Save does
        /// nothing; the parameterless constructor passes null for both arguments.
        /// </summary>
        public PasswordPrompt(RegisteredServersDataSet registeredServers, RegisteredServersDataSet.ServersRow serverData)
        {
            InitializeComponent();

            _registeredServers = registeredServers;
            _serverData = serverData;

            if (_serverData != null)
            {
                RememberCheckBox.Checked = _serverData.RememberPassword;
                UserNameTextBox.Text = _serverData.UserName;
                if (_serverData.UseDomainAsServerName)
                {
                    Text = String.Format("Login Required ({0})", _serverData.Domain);
                }
                else
                {
                    Text = String.Format("Login Required (Domain: {0}, Host: {1})", _serverData.Domain, _serverData.ServerName);
                }
            }
        }

        public string UserNameEntered
        {
            get
            {
                return UserNameTextBox.Text;
            }
        }
        public string PasswordEntered
        {
            get
            {
                return PasswordTextBox.Text;
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Save also runs when the box is now unchecked but the row had RememberPassword set,
            // so turning Remember off is stored too: the saved password becomes empty and the flag
            // false.
            if (RememberCheckBox.Checked || (_serverData != null && _serverData.RememberPassword))
            {
                Save();   
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CancelPasswordButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

		private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Pressing Return here repeats the OK button's save-and-close path.
			if (e.KeyCode == Keys.Return)
			{
				if (RememberCheckBox.Checked || (_serverData != null && _serverData.RememberPassword))
				{
					Save();
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
        }
        
        private void Save()
        { 
            if (_serverData != null)
            {
                _serverData.UserName = UserNameTextBox.Text;
                // For example, with Remember unchecked, an entered password of "abc" is stored as
                // String.Empty and only the user name is kept.
                _serverData.Password = RememberCheckBox.Checked ? PasswordTextBox.Text : String.Empty;
                _serverData.RememberPassword = RememberCheckBox.Checked;
                // This commits the row's edits in the data set before the whole set is written to
                // the registered-servers file.
                _serverData.AcceptChanges();
                _registeredServers.WriteXml(Raldatro.DrareTro.Administration.Client.Tree.ServersTreeNode.RegisteredServersFileName);
            }
        }
    }
}
