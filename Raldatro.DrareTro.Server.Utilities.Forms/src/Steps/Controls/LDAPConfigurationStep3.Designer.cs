#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    /// <summary>
    /// Summary description for LDAPConfigurationStep3.
    /// </summary>
    public class LDAPConfigurationStep3 : InstallStepControl
    {
        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        internal GroupBox GroupBox2;
        internal TextBox txtDisplayMask;
        internal Label Label6;
        internal TextBox txtUserFilter;
        internal Label Label9;
        internal GroupBox GroupBox1;
        internal TextBox txtTelephone;
        internal Label Label10;
        internal TextBox txtEmail;
        internal Label Label8;
        internal TextBox txtUserName;
        internal Label Label4;
        internal TextBox txtLastName;
        internal Label Label3;
        internal TextBox txtFirstName;
        internal Label Label2;

        #endregion Fields

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GroupBox2 = new GroupBox();
            this.txtDisplayMask = new TextBox();
            this.Label6 = new Label();
            this.txtUserFilter = new TextBox();
            this.Label9 = new Label();
            this.GroupBox1 = new GroupBox();
            this.txtTelephone = new TextBox();
            this.Label10 = new Label();
            this.txtEmail = new TextBox();
            this.Label8 = new Label();
            this.txtUserName = new TextBox();
            this.Label4 = new Label();
            this.txtLastName = new TextBox();
            this.Label3 = new Label();
            this.txtFirstName = new TextBox();
            this.Label2 = new Label();
            this.GroupBox2.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            //GroupBox2
            //
            this.GroupBox2.Controls.Add(this.txtDisplayMask);
            this.GroupBox2.Controls.Add(this.Label6);
            this.GroupBox2.Controls.Add(this.txtUserFilter);
            this.GroupBox2.Controls.Add(this.Label9);
            this.GroupBox2.Location = new Point(260, 40);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new Size(232, 96);
            this.GroupBox2.TabIndex = 3;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Other Settings";
            //
            //txtDisplayMask
            //
            this.txtDisplayMask.Location = new Point(104, 24);
            this.txtDisplayMask.Name = "txtDisplayMask";
            this.txtDisplayMask.Size = new Size(112, 20);
            this.txtDisplayMask.TabIndex = 1;
            //
            //Label6
            //
            this.Label6.Location = new Point(16, 24);
            this.Label6.Name = "Label6";
            this.Label6.Size = new Size(88, 23);
            this.Label6.TabIndex = 0;
            this.Label6.Text = "Display Mask:";
            //
            //txtUserFilter
            //
            this.txtUserFilter.Location = new Point(104, 56);
            this.txtUserFilter.Name = "txtUserFilter";
            this.txtUserFilter.Size = new Size(112, 20);
            this.txtUserFilter.TabIndex = 3;
            //
            //Label9
            //
            this.Label9.Location = new Point(16, 56);
            this.Label9.Name = "Label9";
            this.Label9.Size = new Size(88, 23);
            this.Label9.TabIndex = 2;
            this.Label9.Text = "User Filter:";
            //
            //GroupBox1
            //
            this.GroupBox1.Controls.Add(this.txtTelephone);
            this.GroupBox1.Controls.Add(this.Label10);
            this.GroupBox1.Controls.Add(this.txtEmail);
            this.GroupBox1.Controls.Add(this.Label8);
            this.GroupBox1.Controls.Add(this.txtUserName);
            this.GroupBox1.Controls.Add(this.Label4);
            this.GroupBox1.Controls.Add(this.txtLastName);
            this.GroupBox1.Controls.Add(this.Label3);
            this.GroupBox1.Controls.Add(this.txtFirstName);
            this.GroupBox1.Controls.Add(this.Label2);
            this.GroupBox1.Location = new Point(12, 40);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new Size(232, 184);
            this.GroupBox1.TabIndex = 2;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Attributes";
            //
            //txtTelephone
            //
            this.txtTelephone.Location = new Point(104, 152);
            this.txtTelephone.Name = "txtTelephone";
            this.txtTelephone.Size = new Size(112, 20);
            this.txtTelephone.TabIndex = 9;
            //
            //Label10
            //
            this.Label10.Location = new Point(16, 152);
            this.Label10.Name = "Label10";
            this.Label10.Size = new Size(88, 23);
            this.Label10.TabIndex = 8;
            this.Label10.Text = "Telephone:";
            //
            //txtEmail
            //
            this.txtEmail.Location = new Point(104, 120);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new Size(112, 20);
            this.txtEmail.TabIndex = 7;
            //
            //Label8
            //
            this.Label8.Location = new Point(16, 120);
            this.Label8.Name = "Label8";
            this.Label8.Size = new Size(88, 23);
            this.Label8.TabIndex = 6;
            this.Label8.Text = "Email:";
            //
            //txtUserName
            //
            this.txtUserName.Location = new Point(104, 24);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(112, 20);
            this.txtUserName.TabIndex = 1;
            //
            //Label4
            //
            this.Label4.Location = new Point(16, 24);
            this.Label4.Name = "Label4";
            this.Label4.Size = new Size(88, 23);
            this.Label4.TabIndex = 0;
            this.Label4.Text = "Username:";
            //
            //txtLastName
            //
            this.txtLastName.Location = new Point(104, 88);
            this.txtLastName.Name = "txtLastName";
            this.txtLastName.Size = new Size(112, 20);
            this.txtLastName.TabIndex = 5;
            //
            //Label3
            //
            this.Label3.Location = new Point(16, 88);
            this.Label3.Name = "Label3";
            this.Label3.Size = new Size(88, 23);
            this.Label3.TabIndex = 4;
            this.Label3.Text = "Last Name:";
            //
            //txtFirstName
            //
            this.txtFirstName.Location = new Point(104, 56);
            this.txtFirstName.Name = "txtFirstName";
            this.txtFirstName.Size = new Size(112, 20);
            this.txtFirstName.TabIndex = 3;
            //
            //Label2
            //
            this.Label2.Location = new Point(16, 56);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(88, 23);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "First Name:";
            //
            //LDAPConfigurationStep3
            //
            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.GroupBox1);
            this.Name = "LDAPConfigurationStep3";
            this.Size = new Size(504, 264);
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #region Constructors

        public LDAPConfigurationStep3()
        {
            InitializeComponent();
            this.PrimaryHeading = "LDAP Configuration";
            this.SecondaryHeading = "Enter LDAP User Configuration Parameters";
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void PreIntialize(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            txtDisplayMask.Text = options.Configuration.LDAPOptions.UserDisplayMask;
            txtEmail.Text = options.Configuration.LDAPOptions.UserEmailAttribute;
            txtFirstName.Text = options.Configuration.LDAPOptions.UserFirstNameAttribute;
            txtLastName.Text = options.Configuration.LDAPOptions.UserLastNameAttribute;
            txtTelephone.Text = options.Configuration.LDAPOptions.UserTelephoneAttribute;
            txtUserFilter.Text = options.Configuration.LDAPOptions.UserFilter;
            txtUserName.Text = options.Configuration.LDAPOptions.UserNameAttribute;
        }

        public override void PostIntialize()
        {
            NextEnabled = true;
        }

        public override void FillContext(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            options.Configuration.LDAPOptions.UserDisplayMask = txtDisplayMask.Text;
            options.Configuration.LDAPOptions.UserEmailAttribute = txtEmail.Text;
            options.Configuration.LDAPOptions.UserFirstNameAttribute = txtFirstName.Text;
            options.Configuration.LDAPOptions.UserLastNameAttribute = txtLastName.Text;
            options.Configuration.LDAPOptions.UserTelephoneAttribute = txtTelephone.Text;
            options.Configuration.LDAPOptions.UserFilter = txtUserFilter.Text;
            options.Configuration.LDAPOptions.UserNameAttribute = txtUserName.Text;
        }

        public override bool GetIsDisplayable(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            return options.Configuration.UserManager == Raldatro.DrareTro.Server.Utilities.Install.UserManagerEnum.LDAP &&
                options.Configuration.LDAPOptions.ConfigurationType == Raldatro.DrareTro.Server.Utilities.Install.LDAPConfigurationType.Custom;
        }

        #endregion Methods
    }
}
