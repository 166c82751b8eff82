/*
 * Wizard step that lets the installer pick one of four user-manager kinds, loads their settings
 * from InstallOptions, checks them and writes them back. PreIntialize copies the stored
 * configuration into the controls and shows the matching radio, group box and description. After
 * that, the radio CheckedChanged handlers keep the visible group and description in line with the
 * user's clicks. ForceValidation checks whichever choice is active, including live calls to Active
 * Directory or an NT domain. FillContext saves the choice through UserManagerChoice and Domain and
 * parses the port without checking it, so it relies on ForceValidation having passed. The
 * _initializing flag is shared between PreIntialize and the SSL handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Wizard page that picks the user manager. Only one of the four settings groups is meant to be
	/// visible at a time, and it always matches the checked radio button.
	/// </summary>
	public class UserManagerChooser : InstallStepControl
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Owns the tooltip, because ToolTip1 is created with this container, so Dispose releases
		/// the tooltip along with it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		internal ToolTip ToolTip1;
		internal GroupBox grpLDAP;
		internal TextBox txtFailoverHost;
		internal Label Label15;
		/// <summary>
		/// Confirmation box for the bind password. It is only compared in ForceValidation and has
		/// no stored value of its own.
		/// </summary>
		internal TextBox txtBindUserPassword2;
		internal Label Label14;
		internal TextBox txtRootDN;
		internal Label Label12;
		internal CheckBox chkAnonymous;
		internal CheckBox chkSSL;
		internal TextBox txtPort;
		internal Label Label13;
		internal TextBox txtHost;
		internal Label Label7;
		internal TextBox txtBindUserPassword;
		internal Label Label6;
		internal TextBox txtBindUserDN;
		internal Label Label3;
		internal GroupBox grpNT;
		internal Label Label11;
		internal TextBox txtNTDomain;
		internal Label Label5;
		/// <summary>
		/// Starts empty in the designer. Its text is set only from the DESC_ constants, by the
		/// radio handlers and by PreIntialize.
		/// </summary>
		internal Label lblDescription;
		internal Label Label1;
		internal RadioButton radNT;
		internal RadioButton radActiveDirectory;
		internal RadioButton radLDAP;
		internal RadioButton radDrareTroDatabase;
		internal GroupBox grpAD;
		internal Label Label8;
		internal TextBox txtADDomain;
		internal Label Label4;
		internal GroupBox grpDrareTro;
		internal Label Label2;
		private Label label9;

		/// <summary>
		/// When disposing is false, only the base class is called and the designer container is
		/// left alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		  if (disposing && components != null)
		  {
			  components.Dispose();
		  }
		  base.Dispose(disposing);
		}

		/// <summary>
		/// The four option groups share one location (176, 56) and one size (320x200), and all
		/// start hidden, so they sit on top of each other and visibility alone decides which one
		/// shows. radDrareTroDatabase starts checked while grpDrareTro starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
		  this.components = new System.ComponentModel.Container();
		  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserManagerChooser));
		  this.ToolTip1 = new ToolTip(this.components);
		  this.txtFailoverHost = new TextBox();
		  this.Label15 = new Label();
		  this.txtBindUserPassword2 = new TextBox();
		  this.Label14 = new Label();
		  this.txtRootDN = new TextBox();
		  this.Label12 = new Label();
		  this.chkAnonymous = new CheckBox();
		  this.chkSSL = new CheckBox();
		  this.txtPort = new TextBox();
		  this.Label13 = new Label();
		  this.txtHost = new TextBox();
		  this.Label7 = new Label();
		  this.txtBindUserPassword = new TextBox();
		  this.Label6 = new Label();
		  this.txtBindUserDN = new TextBox();
		  this.Label3 = new Label();
		  this.grpLDAP = new GroupBox();
		  this.grpNT = new GroupBox();
		  this.Label11 = new Label();
		  this.txtNTDomain = new TextBox();
		  this.Label5 = new Label();
		  this.lblDescription = new Label();
		  this.Label1 = new Label();
		  this.radNT = new RadioButton();
		  this.radActiveDirectory = new RadioButton();
		  this.radLDAP = new RadioButton();
		  this.radDrareTroDatabase = new RadioButton();
		  this.grpAD = new GroupBox();
		  this.Label8 = new Label();
		  this.txtADDomain = new TextBox();
		  this.Label4 = new Label();
		  this.grpDrareTro = new GroupBox();
		  this.Label2 = new Label();
		  this.label9 = new Label();
		  this.grpLDAP.SuspendLayout();
		  this.grpNT.SuspendLayout();
		  this.grpAD.SuspendLayout();
		  this.grpDrareTro.SuspendLayout();
		  this.SuspendLayout();
		  // 
		  // txtFailoverHost
		  // 
		  this.txtFailoverHost.Location = new Point(208, 24);
		  this.txtFailoverHost.Name = "txtFailoverHost";
		  this.txtFailoverHost.Size = new Size(104, 20);
		  this.txtFailoverHost.TabIndex = 3;
		  this.ToolTip1.SetToolTip(this.txtFailoverHost, "If you have more than one LDAP server enter your secondary server's host name here.");
		  // 
		  // Label15
		  // 
		  this.Label15.FlatStyle = FlatStyle.System;
		  this.Label15.Location = new Point(160, 24);
		  this.Label15.Name = "Label15";
		  this.Label15.Size = new Size(48, 23);
		  this.Label15.TabIndex = 2;
		  this.Label15.Text = "Failover:";
		  this.ToolTip1.SetToolTip(this.Label15, "If you have more than one LDAP server enter your secondary server's host name here.");
		  // 
		  // txtBindUserPassword2
		  // 
		  this.txtBindUserPassword2.Location = new Point(128, 144);
		  this.txtBindUserPassword2.Name = "txtBindUserPassword2";
		  this.txtBindUserPassword2.PasswordChar = '*';
		  this.txtBindUserPassword2.Size = new Size(96, 20);
		  this.txtBindUserPassword2.TabIndex = 13;
		  this.ToolTip1.SetToolTip(this.txtBindUserPassword2, "The password for the user specified in Bind User DN");
		  // 
		  // Label14
		  // 
		  this.Label14.FlatStyle = FlatStyle.System;
		  this.Label14.Location = new Point(16, 144);
		  this.Label14.Name = "Label14";
		  this.Label14.Size = new Size(104, 23);
		  this.Label14.TabIndex = 12;
		  this.Label14.Text = "Password (verify):";
		  this.ToolTip1.SetToolTip(this.Label14, "The password for the user specified in Bind User DN");
		  // 
		  // txtRootDN
		  // 
		  this.txtRootDN.Location = new Point(128, 168);
		  this.txtRootDN.Name = "txtRootDN";
		  this.txtRootDN.Size = new Size(184, 20);
		  this.txtRootDN.TabIndex = 15;
		  this.ToolTip1.SetToolTip(this.txtRootDN, "The root DN for all group and user related searches.  This should be the root of the domain you wish to service.");
		  // 
		  // Label12
		  // 
		  this.Label12.FlatStyle = FlatStyle.System;
		  this.Label12.Location = new Point(16, 168);
		  this.Label12.Name = "Label12";
		  this.Label12.Size = new Size(104, 23);
		  this.Label12.TabIndex = 14;
		  this.Label12.Text = "Root Bind DN:";
		  this.ToolTip1.SetToolTip(this.Label12, "The root DN for all group and user related searches.  This should be the root of the domain you wish to service.");
		  // 
		  // chkAnonymous
		  // 
		  this.chkAnonymous.Location = new Point(16, 64);
		  this.chkAnonymous.Name = "chkAnonymous";
		  this.chkAnonymous.Size = new Size(136, 24);
		  this.chkAnonymous.TabIndex = 7;
		  this.chkAnonymous.Text = "Connect Anonymously";
		  this.ToolTip1.SetToolTip(this.chkAnonymous, "Whether or not to connect anonymously to your LDAP server");
		  // 
		  // chkSSL
		  // 
		  this.chkSSL.Location = new Point(264, 48);
		  this.chkSSL.Name = "chkSSL";
		  this.chkSSL.Size = new Size(48, 24);
		  this.chkSSL.TabIndex = 6;
		  this.chkSSL.Text = "SSL";
		  this.ToolTip1.SetToolTip(this.chkSSL, "Whether or not to use SSL when connecting to the LDAP servers");
		  // 
		  // txtPort
		  // 
		  this.txtPort.Location = new Point(208, 48);
		  this.txtPort.Name = "txtPort";
		  this.txtPort.Size = new Size(44, 20);
		  this.txtPort.TabIndex = 5;
		  this.ToolTip1.SetToolTip(this.txtPort, "The port to connect to on the LDAP server.  389 is the default, 636 is the default with SSL.");
		  // 
		  // Label13
		  // 
		  this.Label13.FlatStyle = FlatStyle.System;
		  this.Label13.Location = new Point(176, 48);
		  this.Label13.Name = "Label13";
		  this.Label13.Size = new Size(24, 23);
		  this.Label13.TabIndex = 4;
		  this.Label13.Text = "Port:";
		  this.ToolTip1.SetToolTip(this.Label13, "The port to connect to on the LDAP server.  389 is default, 636 is with SSL.");
		  // 
		  // txtHost
		  // 
		  this.txtHost.Location = new Point(40, 24);
		  this.txtHost.Name = "txtHost";
		  this.txtHost.Size = new Size(104, 20);
		  this.txtHost.TabIndex = 1;
		  this.ToolTip1.SetToolTip(this.txtHost, "The LDAP server host name or IP address you wish to connect to.");
		  // 
		  // Label7
		  // 
		  this.Label7.FlatStyle = FlatStyle.System;
		  this.Label7.Location = new Point(8, 24);
		  this.Label7.Name = "Label7";
		  this.Label7.Size = new Size(32, 23);
		  this.Label7.TabIndex = 0;
		  this.Label7.Text = "Host:";
		  this.ToolTip1.SetToolTip(this.Label7, "The LDAP server host name or IP address you wish to connect to.");
		  // 
		  // txtBindUserPassword
		  // 
		  this.txtBindUserPassword.Location = new Point(128, 120);
		  this.txtBindUserPassword.Name = "txtBindUserPassword";
		  this.txtBindUserPassword.PasswordChar = '*';
		  this.txtBindUserPassword.Size = new Size(96, 20);
		  this.txtBindUserPassword.TabIndex = 11;
		  this.ToolTip1.SetToolTip(this.txtBindUserPassword, "The password for the user specified in Bind User DN");
		  // 
		  // Label6
		  // 
		  this.Label6.FlatStyle = FlatStyle.System;
		  this.Label6.Location = new Point(16, 120);
		  this.Label6.Name = "Label6";
		  this.Label6.Size = new Size(104, 23);
		  this.Label6.TabIndex = 10;
		  this.Label6.Text = "Password:";
		  this.ToolTip1.SetToolTip(this.Label6, "The password for the user specified in Bind User DN");
		  // 
		  // txtBindUserDN
		  // 
		  this.txtBindUserDN.Location = new Point(128, 96);
		  this.txtBindUserDN.Name = "txtBindUserDN";
		  this.txtBindUserDN.Size = new Size(184, 20);
		  this.txtBindUserDN.TabIndex = 9;
		  this.ToolTip1.SetToolTip(this.txtBindUserDN, "The full DN to the user your are binding as.  This user must be able to view group membership and search users in the directory.");
		  // 
		  // Label3
		  // 
		  this.Label3.FlatStyle = FlatStyle.System;
		  this.Label3.Location = new Point(16, 96);
		  this.Label3.Name = "Label3";
		  this.Label3.Size = new Size(72, 23);
		  this.Label3.TabIndex = 8;
		  this.Label3.Text = "User:";
		  this.ToolTip1.SetToolTip(this.Label3, "The full DN to the user your are binding as.  This user must be able to view group membership and search users in the directory.");
		  // 
		  // grpLDAP
		  // 
		  this.grpLDAP.Controls.Add(this.txtFailoverHost);
		  this.grpLDAP.Controls.Add(this.Label15);
		  this.grpLDAP.Controls.Add(this.txtBindUserPassword2);
		  this.grpLDAP.Controls.Add(this.Label14);
		  this.grpLDAP.Controls.Add(this.txtRootDN);
		  this.grpLDAP.Controls.Add(this.Label12);
		  this.grpLDAP.Controls.Add(this.chkAnonymous);
		  this.grpLDAP.Controls.Add(this.chkSSL);
		  this.grpLDAP.Controls.Add(this.txtPort);
		  this.grpLDAP.Controls.Add(this.Label13);
		  this.grpLDAP.Controls.Add(this.txtHost);
		  this.grpLDAP.Controls.Add(this.Label7);
		  this.grpLDAP.Controls.Add(this.txtBindUserPassword);
		  this.grpLDAP.Controls.Add(this.Label6);
		  this.grpLDAP.Controls.Add(this.txtBindUserDN);
		  this.grpLDAP.Controls.Add(this.Label3);
		  this.grpLDAP.Location = new Point(176, 56);
		  this.grpLDAP.Name = "grpLDAP";
		  this.grpLDAP.Size = new Size(320, 200);
		  this.grpLDAP.TabIndex = 15;
		  this.grpLDAP.TabStop = false;
		  this.grpLDAP.Text = "LDAP Connection Options";
		  this.grpLDAP.Visible = false;
		  // 
		  // grpNT
		  // 
		  this.grpNT.Controls.Add(this.Label11);
		  this.grpNT.Controls.Add(this.txtNTDomain);
		  this.grpNT.Controls.Add(this.Label5);
		  this.grpNT.Location = new Point(176, 56);
		  this.grpNT.Name = "grpNT";
		  this.grpNT.Size = new Size(320, 200);
		  this.grpNT.TabIndex = 17;
		  this.grpNT.TabStop = false;
		  this.grpNT.Text = "NT Options";
		  this.grpNT.Visible = false;
		  // 
		  // Label11
		  // 
		  this.Label11.FlatStyle = FlatStyle.System;
		  this.Label11.Location = new Point(16, 56);
		  this.Label11.Name = "Label11";
		  this.Label11.Size = new Size(288, 40);
		  this.Label11.TabIndex = 6;
		  this.Label11.Text = "Entering a \".\" (period) tells DrareTro Server to use the local machine's user accounts instead of a domain.";
		  // 
		  // txtNTDomain
		  // 
		  this.txtNTDomain.Location = new Point(88, 24);
		  this.txtNTDomain.Name = "txtNTDomain";
		  this.txtNTDomain.Size = new Size(152, 20);
		  this.txtNTDomain.TabIndex = 1;
		  this.ToolTip1.SetToolTip(this.txtNTDomain, "The NT 4 Domain to connect with. This machine must be a member of the domain.");
		  // 
		  // Label5
		  // 
		  this.Label5.FlatStyle = FlatStyle.System;
		  this.Label5.Location = new Point(16, 24);
		  this.Label5.Name = "Label5";
		  this.Label5.Size = new Size(56, 23);
		  this.Label5.TabIndex = 0;
		  this.Label5.Text = "Domain:";
		  this.ToolTip1.SetToolTip(this.Label5, "The NT 4 Domain to connect with. This machine must be a member of the domain.");
		  // 
		  // lblDescription
		  // 
		  this.lblDescription.FlatStyle = FlatStyle.System;
		  this.lblDescription.Location = new Point(8, 168);
		  this.lblDescription.Name = "lblDescription";
		  this.lblDescription.Size = new Size(160, 88);
		  this.lblDescription.TabIndex = 14;
		  // 
		  // Label1
		  // 
		  this.Label1.FlatStyle = FlatStyle.System;
		  this.Label1.Location = new Point(8, 8);
		  this.Label1.Name = "Label1";
		  this.Label1.Size = new Size(488, 40);
		  this.Label1.TabIndex = 8;
		  this.Label1.Text = resources.GetString("Label1.Text");
		  // 
		  // radNT
		  // 
		  this.radNT.FlatStyle = FlatStyle.System;
		  this.radNT.Location = new Point(8, 112);
		  this.radNT.Name = "radNT";
		  this.radNT.Size = new Size(160, 24);
		  this.radNT.TabIndex = 11;
		  this.radNT.Text = "Windows NT LAN Manager";
		  // 
		  // radActiveDirectory
		  // 
		  this.radActiveDirectory.FlatStyle = FlatStyle.System;
		  this.radActiveDirectory.Location = new Point(8, 88);
		  this.radActiveDirectory.Name = "radActiveDirectory";
		  this.radActiveDirectory.Size = new Size(160, 24);
		  this.radActiveDirectory.TabIndex = 10;
		  this.radActiveDirectory.Text = "Active Directory";
		  // 
		  // radLDAP
		  // 
		  this.radLDAP.FlatStyle = FlatStyle.System;
		  this.radLDAP.Location = new Point(8, 136);
		  this.radLDAP.Name = "radLDAP";
		  this.radLDAP.Size = new Size(160, 24);
		  this.radLDAP.TabIndex = 12;
		  this.radLDAP.Text = "LDAP";
		  // 
		  // radDrareTroDatabase
		  // 
		  this.radDrareTroDatabase.Checked = true;
		  this.radDrareTroDatabase.FlatStyle = FlatStyle.System;
		  this.radDrareTroDatabase.Location = new Point(8, 64);
		  this.radDrareTroDatabase.Name = "radDrareTroDatabase";
		  this.radDrareTroDatabase.Size = new Size(160, 24);
		  this.radDrareTroDatabase.TabIndex = 9;
		  this.radDrareTroDatabase.TabStop = true;
		  this.radDrareTroDatabase.Text = "DrareTro Database";
		  // 
		  // grpAD
		  // 
		  this.grpAD.Controls.Add(this.label9);
		  this.grpAD.Controls.Add(this.Label8);
		  this.grpAD.Controls.Add(this.txtADDomain);
		  this.grpAD.Controls.Add(this.Label4);
		  this.grpAD.Location = new Point(176, 56);
		  this.grpAD.Name = "grpAD";
		  this.grpAD.Size = new Size(320, 200);
		  this.grpAD.TabIndex = 16;
		  this.grpAD.TabStop = false;
		  this.grpAD.Text = "Active Directory Options";
		  this.grpAD.Visible = false;
		  // 
		  // Label8
		  // 
		  this.Label8.FlatStyle = FlatStyle.System;
		  this.Label8.ForeColor = Color.Red;
		  this.Label8.Location = new Point(16, 56);
		  this.Label8.Name = "Label8";
		  this.Label8.Size = new Size(288, 48);
		  this.Label8.TabIndex = 6;
		  this.Label8.Text = "This domain must be the fully qualified Active Directory domain name and not the NT compatible one.  For example: \"raldatro.net\" instead of \"RALDATRO\".";
		  // 
		  // txtADDomain
		  // 
		  this.txtADDomain.Location = new Point(88, 24);
		  this.txtADDomain.Name = "txtADDomain";
		  this.txtADDomain.Size = new Size(152, 20);
		  this.txtADDomain.TabIndex = 3;
		  this.ToolTip1.SetToolTip(this.txtADDomain, "Your fully qualifed Active Directory domain name. For example: \"raldatro.net\", not \"RALDATRO\".\r\nThis machine must be a member of the domain.");
		  // 
		  // Label4
		  // 
		  this.Label4.FlatStyle = FlatStyle.System;
		  this.Label4.Location = new Point(16, 24);
		  this.Label4.Name = "Label4";
		  this.Label4.Size = new Size(56, 23);
		  this.Label4.TabIndex = 2;
		  this.Label4.Text = "Domain:";
		  this.ToolTip1.SetToolTip(this.Label4, "Your fully qualifed Active Directory domain name. For example: \"raldatro.net\", not \"RALDATRO\".\r\nThis machine must be a member of the domain.");
		  // 
		  // grpDrareTro
		  // 
		  this.grpDrareTro.Controls.Add(this.Label2);
		  this.grpDrareTro.Location = new Point(176, 56);
		  this.grpDrareTro.Name = "grpDrareTro";
		  this.grpDrareTro.Size = new Size(320, 200);
		  this.grpDrareTro.TabIndex = 13;
		  this.grpDrareTro.TabStop = false;
		  this.grpDrareTro.Text = "DrareTro Options";
		  this.grpDrareTro.Visible = false;
		  // 
		  // Label2
		  // 
		  this.Label2.FlatStyle = FlatStyle.System;
		  this.Label2.Location = new Point(16, 16);
		  this.Label2.Name = "Label2";
		  this.Label2.Size = new Size(288, 23);
		  this.Label2.TabIndex = 0;
		  this.Label2.Text = "No additional configuration is necessary.";
		  // 
		  // label9
		  // 
		  this.label9.Location = new Point(16, 107);
		  this.label9.Name = "label9";
		  this.label9.Size = new Size(288, 72);
		  this.label9.TabIndex = 7;
		  this.label9.Text = "Note: If you have an Active Directory with thousands of users the LDAP User Manager offers better performance and more configuration options.";
		  // 
		  // UserManagerChooser
		  // 
		  this.AutoScaleDimensions = new SizeF(6F, 13F);
		  this.AutoScaleMode = AutoScaleMode.Font;
		  this.Controls.Add(this.grpLDAP);
		  this.Controls.Add(this.grpAD);
		  this.Controls.Add(this.grpDrareTro);
		  this.Controls.Add(this.grpNT);
		  this.Controls.Add(this.lblDescription);
		  this.Controls.Add(this.Label1);
		  this.Controls.Add(this.radNT);
		  this.Controls.Add(this.radActiveDirectory);
		  this.Controls.Add(this.radLDAP);
		  this.Controls.Add(this.radDrareTroDatabase);
		  this.Name = "UserManagerChooser";
		  this.grpLDAP.ResumeLayout(false);
		  this.grpLDAP.PerformLayout();
		  this.grpNT.ResumeLayout(false);
		  this.grpNT.PerformLayout();
		  this.grpAD.ResumeLayout(false);
		  this.grpAD.PerformLayout();
		  this.grpDrareTro.ResumeLayout(false);
		  this.ResumeLayout(false);
		}

		#endregion

		#region Public Methods

		public UserManagerChooser()
		{
		  // Events are wired only after InitializeComponent, so the values the designer sets there
		  // trigger none of these handlers.
		  InitializeComponent();

		  PrimaryHeading = "Choose a User Manager";
		  SecondaryHeading = "Use Active Directory, NT, LDAP, or the DrareTro Database";

		  radDrareTroDatabase.CheckedChanged += new EventHandler(radDrareTroDatabase_CheckedChanged);
		  radLDAP.CheckedChanged += new EventHandler(radLDAP_CheckedChanged);
		  radActiveDirectory.CheckedChanged += new EventHandler(radActiveDirectory_CheckedChanged);
		  radNT.CheckedChanged += new EventHandler(radNT_CheckedChanged);

		  chkSSL.CheckedChanged += new EventHandler(chkSSL_CheckedChanged);
		  chkAnonymous.CheckedChanged += new EventHandler(chkAnonymous_CheckedChanged);
		}

		#endregion

		private void radDrareTroDatabase_CheckedChanged(System.Object sender, System.EventArgs e)
		{
		  // The radio handlers run for the button being unchecked as well as the one being
		  // checked. Each handler hides its own group on uncheck and changes the description only
		  // when its group is shown.
		  grpDrareTro.Visible = radDrareTroDatabase.Checked;
		  if (grpDrareTro.Visible)
		  {
			  lblDescription.Text = DESC_DRARETRO;
		  }
		}

		/// <summary>
		/// Same pattern as the handler above. For a click that moves from LDAP to NT, this handler
		/// runs with Checked false and hides grpLDAP, while radNT_CheckedChanged shows grpNT and
		/// sets the description.
		/// </summary>
		private void radLDAP_CheckedChanged(System.Object sender, System.EventArgs e)
		{
		  grpLDAP.Visible = radLDAP.Checked;
		  if (grpLDAP.Visible)
		  {
			  lblDescription.Text = DESC_LDAP;
		  }
		}

		private void radActiveDirectory_CheckedChanged(System.Object sender, System.EventArgs e)
		{
		  grpAD.Visible = radActiveDirectory.Checked;
		  if (grpAD.Visible)
		  {
			  lblDescription.Text = DESC_AD;
		  }
		}

		private void radNT_CheckedChanged(System.Object sender, System.EventArgs e)
		{
		  grpNT.Visible = radNT.Checked;
		  if (grpNT.Visible)
		  {
			  lblDescription.Text = DESC_NT;
		  }
		}

		#region IInstallerStep

		/// <summary>
		/// Reads the domain box that belongs to the current choice. The AD and NT boxes start with
		/// the same value but are saved independently: with NT chosen and "." in txtNTDomain, "."
		/// is stored whatever txtADDomain holds.
		/// </summary>
		protected string Domain
		{
			get
			{
			  string domain = string.Empty;

			  switch (UserManagerChoice)
			  {
				  case UserManagerEnum.ActiveDirectory :
					  domain = this.txtADDomain.Text;
					  break;
				  case UserManagerEnum.NT :
					  domain = this.txtNTDomain.Text;
					  break;
				  case UserManagerEnum.DrareTro :
					  domain = string.Empty;
					  break;
				  default :
					  // Only LDAP reaches this branch. It returns null, unlike the empty string
					  // returned for the DrareTro database.
					  return null;
			  }
			  
			  return domain;
			}
		}

		/// <summary>
		/// Worked out from the radios on every read rather than stored, so it reflects the radio
		/// state at the moment Domain, FillContext or another caller asks.
		/// </summary>
		protected UserManagerEnum UserManagerChoice
		{
			get
			{
			  if (radDrareTroDatabase.Checked)
			  {
				  return UserManagerEnum.DrareTro;
			  }
			  else if (radLDAP.Checked)
			  {
				  return UserManagerEnum.LDAP;
			  }
			  else if (radActiveDirectory.Checked)
			  {
				  return UserManagerEnum.ActiveDirectory;
			  }
			  else if (radNT.Checked)
			  {
				  return UserManagerEnum.NT;
			  }
			  // If no radio is checked, the choice falls back to Active Directory.
			  return UserManagerEnum.ActiveDirectory;
			}
		}

		/// <summary>
		/// True only inside PreIntialize. The finally block there resets it even if loading a value
		/// throws.
		/// </summary>
		bool _initializing;

		public override void PreIntialize(InstallOptions options)
		{
      // While this is set, chkSSL_CheckedChanged leaves the port alone. Without it, loading a
      // saved SSL flag would overwrite the port loaded just above with 636 or 389.
      _initializing = true;
      try
      {
        // Active Directory and NT share one stored AuthDomain, so both boxes start with the same
        // value.
        this.txtNTDomain.Text = options.Configuration.AuthDomain;
        this.txtADDomain.Text = options.Configuration.AuthDomain;

        this.txtBindUserDN.Text = options.Configuration.LDAPOptions.BindUserDN;
        this.txtBindUserPassword.Text = options.Configuration.LDAPOptions.BindUserPassword;
        // The verify box gets the same stored password, so an untouched form passes the match
        // check in ForceValidation.
        this.txtBindUserPassword2.Text = options.Configuration.LDAPOptions.BindUserPassword;
        this.txtHost.Text = options.Configuration.LDAPOptions.Host;
        this.txtFailoverHost.Text = options.Configuration.LDAPOptions.FailoverHost;
        // The port is stored as an int and shown as its decimal text. FillContext parses it back
        // with int.Parse.
        this.txtPort.Text = options.Configuration.LDAPOptions.Port.ToString();
        this.txtRootDN.Text = options.Configuration.LDAPOptions.RootDN;
        this.chkSSL.Checked = options.Configuration.LDAPOptions.SSL;
        this.chkAnonymous.Checked = options.Configuration.LDAPOptions.Anonymous;

        // Setting Checked to the value it already has raises no CheckedChanged event. For example,
        // the DrareTro radio is checked in the designer, so its handler never runs here. The group
        // and description are therefore set directly. Any other enum value leaves the designer
        // defaults in place.
        switch (options.Configuration.UserManager)
        {
          case UserManagerEnum.ActiveDirectory:
            radActiveDirectory.Checked = true;
            grpAD.Visible = true;
            lblDescription.Text = DESC_AD;
            break;
          case UserManagerEnum.LDAP:
            radLDAP.Checked = true;
            grpLDAP.Visible = true;
            lblDescription.Text = DESC_LDAP;
            break;
          case UserManagerEnum.NT:
            radNT.Checked = true;
            grpNT.Visible = true;
            lblDescription.Text = DESC_NT;
            break;
          case UserManagerEnum.DrareTro:
            radDrareTroDatabase.Checked = true;
            grpDrareTro.Visible = true;
            lblDescription.Text = DESC_DRARETRO;
            break;
        }
      }
      finally
      {
        _initializing = false;
      }
		}

		public override void FillContext(InstallOptions options)
		{
		  // Domain and the LDAP test below both read UserManagerChoice again, and nothing changes
		  // the radios in between, so all three reads agree.
		  options.Configuration.UserManager = UserManagerChoice;
		  // For LDAP, Domain returns null, so AuthDomain is stored as null.
		  options.Configuration.AuthDomain = Domain;

		  // LDAP settings are written only when LDAP is chosen. For any other choice, the
		  // previously stored LDAP values are kept unchanged.
		  if (UserManagerChoice == UserManagerEnum.LDAP)
		  {
			  options.Configuration.LDAPOptions.Host = this.txtHost.Text;
			  options.Configuration.LDAPOptions.FailoverHost = this.txtFailoverHost.Text;
			  // int.Parse throws on empty, non-numeric or out-of-int-range text. ForceValidation
			  // rejects such text before this point.
			  options.Configuration.LDAPOptions.Port = int.Parse(this.txtPort.Text);
			  options.Configuration.LDAPOptions.RootDN = this.txtRootDN.Text;
			  options.Configuration.LDAPOptions.BindUserDN = this.txtBindUserDN.Text;
			  // Only the first password box is saved. The verify box is used by ForceValidation
			  // alone.
			  options.Configuration.LDAPOptions.BindUserPassword = this.txtBindUserPassword.Text;
			  options.Configuration.LDAPOptions.SSL = this.chkSSL.Checked;
			  options.Configuration.LDAPOptions.Anonymous = this.chkAnonymous.Checked;
		  }
		}

		/// <summary>
		/// Stops at the first failed check and returns false, after putting the error text on the
		/// box that failed. A check that passes clears that box's error with an empty string.
		/// </summary>
		public override bool ForceValidation()
		{
		  // The DrareTro database needs no settings, so it always validates.
		  if (!radDrareTroDatabase.Checked)
		  {
			  if (radLDAP.Checked)
			  {
				  int port;
				  try
				  {
					  // int.Parse allows surrounding spaces and a sign, so " +389 " gives 389. "0"
					  // and "70000" parse but fail the range test, and "abc" throws a
					  // FormatException. All three end in the same catch.
					  port = int.Parse(txtPort.Text);
					  // Valid TCP ports are 1 to 65535. Out-of-range values are thrown into the
					  // catch below, so they share one error message with unparsable text.
					  if ((port < 1) || (port > 65535))
					  {
						  throw new ArgumentException("Invalid Port");
					  }
					  InstallStepErrorProvider.SetError(txtPort, string.Empty);
				  }
				  catch (Exception)
				  {
					  InstallStepErrorProvider.SetError(txtPort, "A port in the range 1 - 65535 is required");
					  return false;
				  }

				  // Anonymous binds send no credentials, so the two password boxes are not
				  // compared.
				  if (!(chkAnonymous.Checked))
				  {
					  // Equals is an ordinal, case-sensitive comparison, so "Secret" and "secret"
					  // do not match, while two empty boxes do.
					  if (!(txtBindUserPassword.Text.Equals(txtBindUserPassword2.Text)))
					  {
						  InstallStepErrorProvider.SetError(txtBindUserPassword, "The passwords must match");
						  return false;
					  }
					  else
					  {
						  InstallStepErrorProvider.SetError(txtBindUserPassword, string.Empty);
					  }
				  }
			  }
			  else if (radActiveDirectory.Checked)
			  {
				  string domain = txtADDomain.Text;
				  // Only the exact empty string is rejected here. Text made only of spaces goes on
				  // to the JabberID checks.
				  if (domain.Equals(string.Empty))
				  {
					  InstallStepErrorProvider.SetError(txtADDomain,
								"A domain name is required to setup your server");
					  return false;
				  }
				  else
				  {
					  // This outer catch also covers exceptions raised by IsServerJID, not just by
					  // the constructor.
					  try
					  {
						  JabberID jid;
						  try
						  {
							  // Format checks run before any network call, so malformed text fails
							  // quickly without contacting a directory.
							  jid = new JabberID(domain);
						  }
						  catch (Exception)
						  {
							  InstallStepErrorProvider.SetError(txtADDomain, "Domain name is not valid");
							  return false;
						  }
						  if (!jid.IsServerJID())
						  {
							  InstallStepErrorProvider.SetError(txtADDomain,
							  "Domain name is not in a valid format");
							  return false;
						  }
					  }
					  catch (Exception)
					  {
						  InstallStepErrorProvider.SetError(txtADDomain, "Domain name is not valid");
						  return false;
					  }

					  // The domain is checked against a live directory. This call blocks the UI
					  // thread until the directory answers or fails. Any failure is reported as
					  // the directory being unreachable.
					  try
					  {
						  // A temporary config object is built only to reach its
						  // UserManagerInstance. It is not stored in options.
						  ActiveDirectoryUserManagerConfig adUM = new ActiveDirectoryUserManagerConfig();
						  adUM.AuthDomain = domain;
						  ((ActiveDirectoryUserManager) adUM.UserManagerInstance).InitializeConnectionPool();
						  // The cast to ActiveDirectoryUserManager, the pool setup and this query
						  // all sit inside the catch. A failure in any of them, including an
						  // instance of another type, is reported as the directory being
						  // unreachable.
						  string[] roles = adUM.UserManagerInstance.GetAllRoles();
						  if (roles.GetUpperBound(0) == 0)
						  {
							  InstallStepErrorProvider.SetError(txtADDomain,
								"No Security Roles found in the Directory. This is not a valid Active Directory.");
							  return false;
						  }
					  }
					  catch (Exception)
					  {
						  InstallStepErrorProvider.SetError(txtADDomain, "Unable to contact the Active Directory");
						  return false;
					  }

					  InstallStepErrorProvider.SetError(txtADDomain, string.Empty);
					  return true;
				  }
			  }
			  else if (radNT.Checked)
			  {
				  string domain = txtNTDomain.Text;
				  // A lone "." skips both the format checks and the network check and is accepted
				  // at once. This matches the local-accounts note shown in Label11.
				  if (domain.Equals(string.Empty))
				  {
					  InstallStepErrorProvider.SetError(txtNTDomain,
								"A domain name is required to setup your server");
					  return false;
				  }
				  else if (!domain.Equals("."))
				  {
					  JabberID jid;
					  try
					  {
						  jid = new JabberID(domain);
					  }
					  catch (Exception)
					  {
						  InstallStepErrorProvider.SetError(txtNTDomain, "Domain name is not valid");
						  return false;
					  }
					  if (!jid.IsServerJID())
					  {
						  InstallStepErrorProvider.SetError(txtNTDomain,
						  "Domain name is not in a valid format");
						  return false;
					  }

					  // The NT domain must answer a role query. Any exception is reported as the
					  // domain being unreachable.
					  try
					  {
						  // Unlike the Active Directory path, no connection pool is initialized
						  // here before GetAllRoles is called.
						  NTUserManagerConfig ntUM = new NTUserManagerConfig();
						  ntUM.AuthDomain = domain;
						  string[] roles = ntUM.UserManagerInstance.GetAllRoles();
						  if (roles.GetUpperBound(0) == 0)
						  {
							  InstallStepErrorProvider.SetError(txtNTDomain,
								"No Security Roles were found in the NT Domain. This is an invalid domain.");
							  return false;
						  }
					  }
					  catch (Exception)
					  {
						  InstallStepErrorProvider.SetError(txtNTDomain, "Unable to contact the NT Domain");
						  return false;
					  }
				  }

				  InstallStepErrorProvider.SetError(txtNTDomain, string.Empty);
				  return true;
			  }
		  }

		  // Reached when the LDAP checks pass, when radDrareTroDatabase is chosen, and when no
		  // radio is checked at all.
		  return true;
		}
		#endregion

		#region LDAP Code

		/// <summary>
		/// Each radio handler and each PreIntialize case puts the one of these texts that matches
		/// its group into lblDescription.
		/// </summary>
		private const string DESC_DRARETRO = "The DrareTro User Manager stores all user information in the DrareTro database chosen earlier in the installation.";
		private const string DESC_AD = "The Active Directory User Manager utilizes your existing Active Directory user database for authentication.";
		private const string DESC_NT = "The NT User Manager utilizes your existing NT Domain or local computer user database for authentication.";
		private const string DESC_LDAP = "The LDAP User Manager utilizes your existing LDAP directory for authentication.";
		private void chkSSL_CheckedChanged(object sender, System.EventArgs e)
		{
		  // This keeps the port at the default for the chosen mode: 636 with SSL and 389 without.
		  // It also replaces any port typed by hand.
		  if (!_initializing)
		  {
			  if (chkSSL.Checked)
			  {
				  txtPort.Text = "636";
			  }
			  else
			  {
				  txtPort.Text = "389";
			  }
		  }
		}

		/// <summary>
		/// Also runs during PreIntialize whenever the loaded Anonymous flag differs from the box's
		/// current state, because this handler is not gated by _initializing. A stored anonymous
		/// setup therefore opens with the bind fields disabled.
		/// </summary>
		private void chkAnonymous_CheckedChanged(object sender, System.EventArgs e)
		{
		  // The bind fields are disabled rather than cleared, so their text is kept and is still
		  // saved by FillContext.
		  this.txtBindUserDN.Enabled = !(chkAnonymous.Checked);
		  this.txtBindUserPassword.Enabled = !(chkAnonymous.Checked);
		  this.txtBindUserPassword2.Enabled = !(chkAnonymous.Checked);
		}

		#endregion
	}
}
