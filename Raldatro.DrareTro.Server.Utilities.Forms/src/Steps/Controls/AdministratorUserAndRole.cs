/*
 * Lets the installer pick the server's administrator for the authentication source already chosen
 * in the install options. PreIntialize reads that source and domain, builds the matching user
 * manager config, shows its panel and loads its role list. The user then picks a group, or types a
 * password for the built-in account. ForceValidation checks only the visible panel's input, and
 * FillContext copies user name, password and role back into the options. These members all branch
 * on _userManagerChoice, which only PreIntialize sets, so it must run before the others.
 */
namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Raldatro.DrareTro.Server.Utilities.Install;
    using Raldatro.DrareTro.Server.ServerCore.Security;

    /// <summary>
    /// One wizard step with four panels stacked at the same origin and size (504x264). Exactly one
    /// panel is shown, chosen by the authentication source, so the others must stay hidden or they
    /// would overlap it.
    /// </summary>
    public class AdministratorUserAndRole : InstallStepControl
    {
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each of the four panels is created hidden. HideShowPanels is the only code here that
        /// makes one visible.
        /// </summary>
        internal System.Windows.Forms.Panel pnlLDAP;
        /// <summary>
        /// All three role combos use DropDownList with Sorted, so the user can only pick a loaded
        /// role. Text is then that role's text, or empty when nothing is picked.
        /// </summary>
        internal System.Windows.Forms.ComboBox cmbLDAPRole;
        internal System.Windows.Forms.Label Label10;
        internal System.Windows.Forms.Label Label11;
        internal System.Windows.Forms.Panel pnlActiveDirectory;
        internal System.Windows.Forms.ComboBox cmbADRole;
        internal System.Windows.Forms.Label Label8;
        internal System.Windows.Forms.Label Label9;
        internal System.Windows.Forms.Panel pnlNT;
        internal System.Windows.Forms.ComboBox cmbNTRole;
        internal System.Windows.Forms.Label Label6;
        internal System.Windows.Forms.Label Label7;
        internal System.Windows.Forms.Panel pnlDrareTro;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.Label Label4;
		internal System.Windows.Forms.GroupBox GroupBox1;
		internal System.Windows.Forms.Label Label3;
		/// <summary>
		/// Masked with '*'. ForceValidation requires it to be non-empty and equal to the confirm
		/// box.
		/// </summary>
		internal System.Windows.Forms.TextBox txtDrareTroPassword;
		internal System.Windows.Forms.TextBox txtDrareTroUserName;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.Label Label2;
        /// <summary>
        /// Disabled and out of the tab order, so Role returns its designer text "Administrator" for
        /// the built-in source.
        /// </summary>
        internal System.Windows.Forms.TextBox txtDrareTroRole;
		internal System.Windows.Forms.TextBox txtDrareTroConfirmPassword;
		internal System.Windows.Forms.Label Label12;

        /// <summary>
        /// Selects the branch in ForceValidation, UserName, Password and Role, so their results
        /// match the visible panel only after PreIntialize has run.
        /// </summary>
        private UserManagerEnum _userManagerChoice;
        /// <summary>
        /// Replaced by a new config of the chosen source's type on each PreIntialize call that
        /// matches a case.
        /// </summary>
        private UserManagerConfig _userManager;
        /// <summary>
        /// Copied from the configuration's AuthDomain and given to the Active Directory and NT
        /// configs. The LDAP and built-in configs do not receive it.
        /// </summary>
        private string _domain;
		/// <summary>
		/// Explanatory text for the NT panel, loaded from resources. It is anchored on all four
		/// sides, so it resizes with the panel.
		/// </summary>
		internal Label label13;

        /// <summary>
        /// Only the components container is disposed here. The panels and their children sit in
        /// Controls, and base.Dispose disposes those.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout is suspended on each container while its children are placed and resumed at the
        /// end. Every panel is created hidden, so nothing shows until PreIntialize picks one.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdministratorUserAndRole));
            this.pnlLDAP = new System.Windows.Forms.Panel();
            this.cmbLDAPRole = new System.Windows.Forms.ComboBox();
            this.Label10 = new System.Windows.Forms.Label();
            this.Label11 = new System.Windows.Forms.Label();
            this.pnlActiveDirectory = new System.Windows.Forms.Panel();
            this.cmbADRole = new System.Windows.Forms.ComboBox();
            this.Label8 = new System.Windows.Forms.Label();
            this.Label9 = new System.Windows.Forms.Label();
            this.pnlNT = new System.Windows.Forms.Panel();
            this.cmbNTRole = new System.Windows.Forms.ComboBox();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.pnlDrareTro = new System.Windows.Forms.Panel();
            this.Label5 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.txtDrareTroPassword = new System.Windows.Forms.TextBox();
            this.txtDrareTroUserName = new System.Windows.Forms.TextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.txtDrareTroRole = new System.Windows.Forms.TextBox();
            this.txtDrareTroConfirmPassword = new System.Windows.Forms.TextBox();
            this.Label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.pnlLDAP.SuspendLayout();
            this.pnlActiveDirectory.SuspendLayout();
            this.pnlNT.SuspendLayout();
            this.pnlDrareTro.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLDAP
            // 
            this.pnlLDAP.Controls.Add(this.cmbLDAPRole);
            this.pnlLDAP.Controls.Add(this.Label10);
            this.pnlLDAP.Controls.Add(this.Label11);
            this.pnlLDAP.Location = new System.Drawing.Point(0, 0);
            this.pnlLDAP.Name = "pnlLDAP";
            this.pnlLDAP.Size = new System.Drawing.Size(504, 264);
            this.pnlLDAP.TabIndex = 4;
            this.pnlLDAP.Visible = false;
            // 
            // cmbLDAPRole
            // 
            this.cmbLDAPRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLDAPRole.Location = new System.Drawing.Point(184, 88);
            this.cmbLDAPRole.Name = "cmbLDAPRole";
            this.cmbLDAPRole.Size = new System.Drawing.Size(216, 21);
            this.cmbLDAPRole.Sorted = true;
            this.cmbLDAPRole.TabIndex = 2;
            // 
            // Label10
            // 
            this.Label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label10.Location = new System.Drawing.Point(16, 88);
            this.Label10.Name = "Label10";
            this.Label10.Size = new System.Drawing.Size(160, 23);
            this.Label10.TabIndex = 1;
            this.Label10.Text = "DrareTro Administrator Group:";
            // 
            // Label11
            // 
            this.Label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label11.Location = new System.Drawing.Point(4, 8);
            this.Label11.Name = "Label11";
            this.Label11.Size = new System.Drawing.Size(496, 72);
            this.Label11.TabIndex = 0;
            this.Label11.Text = resources.GetString("Label11.Text");
            // 
            // pnlActiveDirectory
            // 
            this.pnlActiveDirectory.Controls.Add(this.cmbADRole);
            this.pnlActiveDirectory.Controls.Add(this.Label8);
            this.pnlActiveDirectory.Controls.Add(this.Label9);
            this.pnlActiveDirectory.Location = new System.Drawing.Point(0, 0);
            this.pnlActiveDirectory.Name = "pnlActiveDirectory";
            this.pnlActiveDirectory.Size = new System.Drawing.Size(504, 264);
            this.pnlActiveDirectory.TabIndex = 5;
            this.pnlActiveDirectory.Visible = false;
            // 
            // cmbADRole
            // 
            this.cmbADRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbADRole.Location = new System.Drawing.Point(184, 88);
            this.cmbADRole.Name = "cmbADRole";
            this.cmbADRole.Size = new System.Drawing.Size(216, 21);
            this.cmbADRole.Sorted = true;
            this.cmbADRole.TabIndex = 2;
            // 
            // Label8
            // 
            this.Label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label8.Location = new System.Drawing.Point(16, 88);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(160, 23);
            this.Label8.TabIndex = 1;
            this.Label8.Text = "DrareTro Administrator Group:";
            // 
            // Label9
            // 
            this.Label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label9.Location = new System.Drawing.Point(4, 8);
            this.Label9.Name = "Label9";
            this.Label9.Size = new System.Drawing.Size(496, 72);
            this.Label9.TabIndex = 0;
            this.Label9.Text = resources.GetString("Label9.Text");
            // 
            // pnlNT
            // 
            this.pnlNT.Controls.Add(this.label13);
            this.pnlNT.Controls.Add(this.cmbNTRole);
            this.pnlNT.Controls.Add(this.Label6);
            this.pnlNT.Controls.Add(this.Label7);
            this.pnlNT.Location = new System.Drawing.Point(0, 0);
            this.pnlNT.Name = "pnlNT";
            this.pnlNT.Size = new System.Drawing.Size(504, 264);
            this.pnlNT.TabIndex = 6;
            this.pnlNT.Visible = false;
            // 
            // cmbNTRole
            // 
            this.cmbNTRole.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.cmbNTRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNTRole.Location = new System.Drawing.Point(196, 49);
            this.cmbNTRole.Name = "cmbNTRole";
            this.cmbNTRole.Size = new System.Drawing.Size(246, 21);
            this.cmbNTRole.Sorted = true;
            this.cmbNTRole.TabIndex = 2;
            // 
            // Label6
            // 
            this.Label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.Label6.Location = new System.Drawing.Point(31, 49);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(154, 23);
            this.Label6.TabIndex = 1;
            this.Label6.Text = "Administrator Group:";
            this.Label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label7
            // 
            this.Label7.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.Label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Label7.Location = new System.Drawing.Point(10, 8);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(486, 29);
            this.Label7.TabIndex = 0;
            this.Label7.Text = "Choose a security group below that will have administrative access to this server" +
                ".";
            // 
            // pnlDrareTro
            // 
            this.pnlDrareTro.Controls.Add(this.Label5);
            this.pnlDrareTro.Controls.Add(this.Label4);
            this.pnlDrareTro.Controls.Add(this.GroupBox1);
            this.pnlDrareTro.Location = new System.Drawing.Point(0, 0);
            this.pnlDrareTro.Name = "pnlDrareTro";
            this.pnlDrareTro.Size = new System.Drawing.Size(504, 264);
            this.pnlDrareTro.TabIndex = 6;
            this.pnlDrareTro.Visible = false;
            // 
            // Label5
            // 
            this.Label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label5.Location = new System.Drawing.Point(266, 91);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(216, 37);
            this.Label5.TabIndex = 10;
            this.Label5.Text = "* Make sure the password for this user is very secure.";
            // 
            // Label4
            // 
            this.Label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label4.Location = new System.Drawing.Point(4, 8);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(496, 72);
            this.Label4.TabIndex = 0;
            this.Label4.Text = resources.GetString("Label4.Text");
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.Label3);
            this.GroupBox1.Controls.Add(this.txtDrareTroPassword);
            this.GroupBox1.Controls.Add(this.txtDrareTroUserName);
            this.GroupBox1.Controls.Add(this.Label1);
            this.GroupBox1.Controls.Add(this.Label2);
            this.GroupBox1.Controls.Add(this.txtDrareTroRole);
            this.GroupBox1.Controls.Add(this.txtDrareTroConfirmPassword);
            this.GroupBox1.Controls.Add(this.Label12);
            this.GroupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.GroupBox1.Location = new System.Drawing.Point(4, 88);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(225, 160);
            this.GroupBox1.TabIndex = 1;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Account Details";
            // 
            // Label3
            // 
            this.Label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label3.Location = new System.Drawing.Point(16, 120);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(72, 23);
            this.Label3.TabIndex = 8;
            this.Label3.Text = "Role Name:";
            // 
            // txtDrareTroPassword
            // 
            this.txtDrareTroPassword.Location = new System.Drawing.Point(96, 56);
            this.txtDrareTroPassword.Name = "txtDrareTroPassword";
            this.txtDrareTroPassword.PasswordChar = '*';
            this.txtDrareTroPassword.Size = new System.Drawing.Size(100, 20);
            this.txtDrareTroPassword.TabIndex = 5;
            // 
            // txtDrareTroUserName
            // 
            this.txtDrareTroUserName.Enabled = false;
            this.txtDrareTroUserName.Location = new System.Drawing.Point(96, 24);
            this.txtDrareTroUserName.Name = "txtDrareTroUserName";
            this.txtDrareTroUserName.Size = new System.Drawing.Size(100, 20);
            this.txtDrareTroUserName.TabIndex = 3;
            this.txtDrareTroUserName.TabStop = false;
            this.txtDrareTroUserName.Text = "DrareTroAdmin";
            // 
            // Label1
            // 
            this.Label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label1.Location = new System.Drawing.Point(16, 24);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(72, 23);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "User Name:";
            // 
            // Label2
            // 
            this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label2.Location = new System.Drawing.Point(16, 56);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(72, 23);
            this.Label2.TabIndex = 4;
            this.Label2.Text = "Password:";
            // 
            // txtDrareTroRole
            // 
            this.txtDrareTroRole.Enabled = false;
            this.txtDrareTroRole.Location = new System.Drawing.Point(96, 120);
            this.txtDrareTroRole.Name = "txtDrareTroRole";
            this.txtDrareTroRole.Size = new System.Drawing.Size(100, 20);
            this.txtDrareTroRole.TabIndex = 9;
            this.txtDrareTroRole.TabStop = false;
            this.txtDrareTroRole.Text = "Administrator";
            // 
            // txtDrareTroConfirmPassword
            // 
            this.txtDrareTroConfirmPassword.Location = new System.Drawing.Point(96, 88);
            this.txtDrareTroConfirmPassword.Name = "txtDrareTroConfirmPassword";
            this.txtDrareTroConfirmPassword.PasswordChar = '*';
            this.txtDrareTroConfirmPassword.Size = new System.Drawing.Size(100, 20);
            this.txtDrareTroConfirmPassword.TabIndex = 7;
            // 
            // Label12
            // 
            this.Label12.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label12.Location = new System.Drawing.Point(16, 88);
            this.Label12.Name = "Label12";
            this.Label12.Size = new System.Drawing.Size(72, 23);
            this.Label12.TabIndex = 6;
            this.Label12.Text = "Confirm:";
            // 
            // label13
            // 
            this.label13.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.label13.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label13.Location = new System.Drawing.Point(10, 88);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(486, 97);
            this.label13.TabIndex = 3;
            this.label13.Text = resources.GetString("label13.Text");
            // 
            // AdministratorUserAndRole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlNT);
            this.Controls.Add(this.pnlActiveDirectory);
            this.Controls.Add(this.pnlLDAP);
            this.Controls.Add(this.pnlDrareTro);
            this.Name = "AdministratorUserAndRole";
            this.pnlLDAP.ResumeLayout(false);
            this.pnlActiveDirectory.ResumeLayout(false);
            this.pnlNT.ResumeLayout(false);
            this.pnlDrareTro.ResumeLayout(false);
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        public AdministratorUserAndRole() {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
            // Set after InitializeComponent so the heading applies to the fully built control.
            this.PrimaryHeading = "Configure an Administrator";
        }

        /// <summary>
        /// Builds a user manager config for the chosen source, shows that source's panel and loads
        /// its role list. This can run again when the step is revisited, so every list is cleared
        /// before it is refilled.
        /// </summary>
        public override void PreIntialize(InstallOptions options) {
            _userManagerChoice = options.Configuration.UserManager;
            _domain = options.Configuration.AuthDomain;

            // If the choice matches no case, no panel becomes visible and _userManager keeps
            // whatever it held before.
            switch (_userManagerChoice) {
                case UserManagerEnum.ActiveDirectory:
                    ActiveDirectoryUserManagerConfig activeDirectoryUserManagerConfig = new ActiveDirectoryUserManagerConfig();
                    // The domain is set before UserManagerInstance is cast to
                    // ActiveDirectoryUserManager to start its pool. The cast throws
                    // InvalidCastException if the instance is some other type.
                    activeDirectoryUserManagerConfig.AuthDomain = _domain;
                    ((ActiveDirectoryUserManager)activeDirectoryUserManagerConfig.UserManagerInstance).InitializeConnectionPool();
					_userManager = activeDirectoryUserManagerConfig;
                    this.HideShowPanels(true, false, false, false);
                    // Roles are read only after InitializeConnectionPool has run on this same
                    // manager instance.
                    string[] adRoles = activeDirectoryUserManagerConfig.UserManagerInstance.GetAllRoles();
                    // The list is cleared first so that revisiting the step does not add the roles
                    // twice. The combo is Sorted, so the order returned does not matter.
                    this.cmbADRole.Items.Clear();
                    this.cmbADRole.Items.AddRange(adRoles);
                    break;
                case UserManagerEnum.NT:
                    NTUserManagerConfig ntUserManagerConfig = new NTUserManagerConfig();
                    ntUserManagerConfig.AuthDomain = _domain;
                    _userManager = ntUserManagerConfig;
                    this.HideShowPanels(false, true, false, false);
                    // The roles are fetched before the combo is cleared. If GetAllRoles throws,
                    // the exception leaves PreIntialize and the combo keeps its items from an
                    // earlier visit.
                    string[] ntRoles = ntUserManagerConfig.UserManagerInstance.GetAllRoles();
                    this.cmbNTRole.Items.Clear();
                    this.cmbNTRole.Items.AddRange(ntRoles);
                    break;
                case UserManagerEnum.LDAP:
                    LDAPUserManagerConfig ldapUserManagerConfig = new LDAPUserManagerConfig();
                    // The LDAP options must be applied to the config before the manager is
                    // started.
                    options.Configuration.LDAPOptions.ApplyToUserManagerConfig(ldapUserManagerConfig);
                    _userManager = ldapUserManagerConfig;
                    HideShowPanels(false, false, true, false);
                    // The manager is started only to list the roles. The finally block stops it
                    // whether or not the listing succeeds.
                    ldapUserManagerConfig.UserManagerInstance.Start();
                    // Start is outside the try, so if it throws, Stop is not called and the
                    // exception leaves PreIntialize.
                    try {
                        string[] ldapRoles = ldapUserManagerConfig.UserManagerInstance.GetAllRoles();
                        cmbLDAPRole.Items.Clear();
                        cmbLDAPRole.Items.AddRange(ldapRoles);
                    }
                    catch (Exception ex) {
                        // After a failure the list is left empty. With no item to pick,
                        // SelectedItem stays null and ForceValidation holds the wizard on this
                        // step.
                        cmbLDAPRole.Items.Clear();
                        ErrorHandler.HandleException(ex, "An error occurred retrieving your LDAP security roles. Adjust your configuration and try again.");
                    }
                    finally {
                        ldapUserManagerConfig.UserManagerInstance.Stop();
                    }
                    break;
                case UserManagerEnum.DrareTro:
                    DrareTroUserManagerConfig drareTroUserManagerConfig = new DrareTroUserManagerConfig();
                    _userManager = drareTroUserManagerConfig;
                    // Only the password box is blanked here, and the confirm box keeps its earlier
                    // text. On a revisit the two therefore differ, and validation reports a
                    // mismatch until both are retyped.
                    HideShowPanels(false, false, false, true);
                    // The password is blanked each time the step is prepared, so it has to be
                    // typed again.
                    txtDrareTroPassword.Text = string.Empty;
                    break;
            }
        }

	    /// <summary>
	    /// Callers pass exactly one true flag.
	    /// </summary>
	    private void HideShowPanels(bool ad, bool nt, bool ldap, bool draretro) {
            // All four flags are applied on every call, so a panel shown on an earlier visit is
            // hidden again.
            pnlActiveDirectory.Visible = ad;
            pnlLDAP.Visible = ldap;
            pnlNT.Visible = nt;
            pnlDrareTro.Visible = draretro;
        }

        /// <summary>
        /// For every source except the built-in account, the user name and password are stored as
        /// empty strings. Only the role carries a choice.
        /// </summary>
        public override void FillContext(InstallOptions options) {
            // Example for the built-in source: "DrareTroAdmin", the typed password and
            // "Administrator". For NT the values are "", "" and the picked group.
            options.Configuration.AdminUserName = this.UserName;
            options.Configuration.AdminPassword = this.Password;
            options.Configuration.AdminRole = this.Role;
        }

        /// <summary>
        /// This is always the fixed text of the disabled box, "DrareTroAdmin".
        /// </summary>
        private string UserName {
            get {
                switch (_userManagerChoice) {
                    case UserManagerEnum.DrareTro:
                        return this.txtDrareTroUserName.Text;
                    default:
                        return string.Empty;               
                }                
            }
        }

        private string Password {
            get {
                switch (_userManagerChoice) {
                    case UserManagerEnum.DrareTro:
                        // The text is returned exactly as typed, with no trimming.
                        return this.txtDrareTroPassword.Text;
                    default:
                        return string.Empty;            
                } 
            }
        }

        private string Role {
            get {
                switch (_userManagerChoice) {
                    case UserManagerEnum.DrareTro:
                        return this.txtDrareTroRole.Text;
                    case UserManagerEnum.ActiveDirectory:
                        // Prefixing "" turns a null Text into an empty string.
                        return "" + this.cmbADRole.Text;
                    case UserManagerEnum.LDAP:
                        // Returned as is, without the "" prefix used for the Active Directory and
                        // NT combos.
                        return this.cmbLDAPRole.Text;
                    case UserManagerEnum.NT:
                        return "" + this.cmbNTRole.Text;
                    default:
                        // Null is returned only when the choice is none of the four sources.
                        return null;
                }
            }
        }

        /// <summary>
        /// Old error marks are cleared first. The method returns false at the first failing check,
        /// and any other source passes.
        /// </summary>
        public override bool ForceValidation() {
            // Clear removes the error marks from every control, including the hidden panels.
            this.InstallStepErrorProvider.Clear();
            switch (_userManagerChoice) {
                case UserManagerEnum.ActiveDirectory:
                    // SelectedItem is null both when the list is empty and when roles are loaded
                    // but none is picked. Clearing Items also resets the selection.
                    if (this.cmbADRole.SelectedItem == null) {
                        InstallStepErrorProvider.SetError(this.cmbADRole, "You must select a role");
                        return false;
                    }
                    break;
                case UserManagerEnum.LDAP:
                    if (this.cmbLDAPRole.SelectedItem == null) {
                        InstallStepErrorProvider.SetError(this.cmbLDAPRole, "You must select a role");
                        return false;
                    }
                    break;
                case UserManagerEnum.NT:
                    if (this.cmbNTRole.SelectedItem == null) {
                        InstallStepErrorProvider.SetError(this.cmbNTRole, "You must select a role");
                        return false;
                    }
                    break;
                
                case UserManagerEnum.DrareTro:
                    // The match check runs before the empty check. If both boxes are empty they
                    // match, so the empty check below is what rejects them. Both errors are set on
                    // the password box.
                    if(!this.txtDrareTroConfirmPassword.Text.Equals(txtDrareTroPassword.Text)) {
                        InstallStepErrorProvider.SetError(txtDrareTroPassword, "The passwords do not match");
                        return false;
                    }
                    // Only an exactly empty string fails. A password of spaces passes. Example:
                    // "abc" with confirm "abd" fails the match check, while "" with "" passes it
                    // and then fails here.
                    if (this.txtDrareTroPassword.Text.Equals(String.Empty)) {
                        InstallStepErrorProvider.SetError(txtDrareTroPassword, "The password cannot be empty");
                        return false;
                    }
                    break;
            }
            // Reached after the chosen source's checks pass, or when the choice matches no case.
            return true;
        }
    }
}
