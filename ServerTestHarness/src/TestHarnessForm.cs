/*
 * A Windows Forms test harness that builds a chat server either from the options on the form or
 * from a chosen Configuration.xml, then starts, stops, pauses and resumes it. Clicking "Read
 * Configuration" (cmdStart_Click) must come first: it assigns _server and enables the four control
 * buttons, and every control handler then calls into that shared instance. The load handler fills
 * the IP address list, the domain list and the auth domain before the user chooses anything. If
 * the DrareTro user manager is chosen with the typical configuration, Start also creates an
 * administrator account for each domain's root.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using System.Net;

using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore;

using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.UserDirectory;

using Microsoft.Win32;

namespace ServerTestHarness
{
	/// <summary>
	/// Summary description for TestHarnessForm.
	/// </summary>
	public class TestHarnessForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created lazily by btnShowTrace_Click and closed when the form closes.
		/// </summary>
		private WTraceDisplay _traceDisplay = null;
		/// <summary>
		/// Null until cmdStart_Click builds a server; the start, stop, pause, resume and close
		/// handlers all use this one instance.
		/// </summary>
		private Raldatro.DrareTro.Server.ServerCore.Server _server = null;
		/// <summary>
		/// Starts as AD to match radAD, which the designer checks; userManagers_CheckedChanged
		/// updates it on each radio change.
		/// </summary>
		private UserManagerChoiceEnum _userManager = UserManagerChoiceEnum.AD;

		private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.GroupBox GroupBox1;
        internal System.Windows.Forms.Button ButtonStart;
        internal System.Windows.Forms.Button ButtonStop;
        internal System.Windows.Forms.Button ButtonPause;
        internal System.Windows.Forms.Button ButtonResume;
        internal System.Windows.Forms.RadioButton rbUseConfigFile;
        internal System.Windows.Forms.RadioButton rbUseTypicalConfig;
        internal System.Windows.Forms.Button cmdStart;
        internal System.Windows.Forms.OpenFileDialog OpenFileDialog1;
        internal System.Windows.Forms.Button btnShowTrace;
        internal System.Windows.Forms.CheckBox chkPacketLogging;
        internal System.Windows.Forms.GroupBox GroupBox3;
        internal System.Windows.Forms.TextBox txtAuthDomain;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.RadioButton radAD;
        internal System.Windows.Forms.RadioButton radDrareTro;
        internal System.Windows.Forms.RadioButton radNT;
        internal System.Windows.Forms.RadioButton radAspMembership;
        internal System.Windows.Forms.CheckBox StrictToChecking;
        internal System.Windows.Forms.CheckBox StrictFromChecking;
        internal System.Windows.Forms.GroupBox GroupBox2;
        internal System.Windows.Forms.Panel pnlTypical;
        internal System.Windows.Forms.CheckBox chkEnableTraceLog;
        internal System.Windows.Forms.CheckBox cbEnableSPNEGO;
        internal System.Windows.Forms.CheckBox cbEnableNTLM;
        internal System.Windows.Forms.Panel pnlNetwork;
        internal System.Windows.Forms.TextBox ClientPort;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.TextBox ServerPort;
        internal System.Windows.Forms.ComboBox IPAddresses;
        internal System.Windows.Forms.TextBox SSLPort;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.Label Label6;
		internal System.Windows.Forms.TextBox ProxyPort;
		internal System.Windows.Forms.Label ListenOnDomains;
        internal System.Windows.Forms.ListBox ActiveDomains;
        internal System.Windows.Forms.Button AddDomain;
        internal System.Windows.Forms.RadioButton Dialback;
        internal System.Windows.Forms.RadioButton S2SSASL;

		public TestHarnessForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // These two handlers are attached here, not in InitializeComponent, so the load
            // handler's list filling runs after all controls exist.
            Load +=new EventHandler(TestHarnessForm_Load);
            AddDomain.Click += new EventHandler(AddDomain_Click);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is only disposed when it was created and when called from Dispose rather
			// than a finalizer.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the controls; the Start, Stop, Pause and Resume buttons begin disabled until a
		/// server has been created.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TestHarnessForm));
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.ButtonStart = new System.Windows.Forms.Button();
            this.ButtonStop = new System.Windows.Forms.Button();
            this.ButtonPause = new System.Windows.Forms.Button();
            this.ButtonResume = new System.Windows.Forms.Button();
            this.btnShowTrace = new System.Windows.Forms.Button();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.pnlNetwork = new System.Windows.Forms.Panel();
            this.Dialback = new System.Windows.Forms.RadioButton();
            this.AddDomain = new System.Windows.Forms.Button();
            this.ListenOnDomains = new System.Windows.Forms.Label();
            this.ActiveDomains = new System.Windows.Forms.ListBox();
            this.ClientPort = new System.Windows.Forms.TextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.IPAddresses = new System.Windows.Forms.ComboBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.ServerPort = new System.Windows.Forms.TextBox();
            this.SSLPort = new System.Windows.Forms.TextBox();
            this.Label5 = new System.Windows.Forms.Label();
            this.ProxyPort = new System.Windows.Forms.TextBox();
            this.Label6 = new System.Windows.Forms.Label();
            this.S2SSASL = new System.Windows.Forms.RadioButton();
            this.pnlTypical = new System.Windows.Forms.Panel();
            this.chkEnableTraceLog = new System.Windows.Forms.CheckBox();
            this.chkPacketLogging = new System.Windows.Forms.CheckBox();
            this.GroupBox3 = new System.Windows.Forms.GroupBox();
            this.cbEnableSPNEGO = new System.Windows.Forms.CheckBox();
            this.txtAuthDomain = new System.Windows.Forms.TextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.radAD = new System.Windows.Forms.RadioButton();
            this.radDrareTro = new System.Windows.Forms.RadioButton();
            this.radNT = new System.Windows.Forms.RadioButton();
            this.radAspMembership = new System.Windows.Forms.RadioButton();
            this.cbEnableNTLM = new System.Windows.Forms.CheckBox();
            this.StrictToChecking = new System.Windows.Forms.CheckBox();
            this.StrictFromChecking = new System.Windows.Forms.CheckBox();
            this.rbUseTypicalConfig = new System.Windows.Forms.RadioButton();
            this.rbUseConfigFile = new System.Windows.Forms.RadioButton();
            this.cmdStart = new System.Windows.Forms.Button();
            this.OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.GroupBox1.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            this.pnlNetwork.SuspendLayout();
            this.pnlTypical.SuspendLayout();
            this.GroupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.ButtonStart);
            this.GroupBox1.Controls.Add(this.ButtonStop);
            this.GroupBox1.Controls.Add(this.ButtonPause);
            this.GroupBox1.Controls.Add(this.ButtonResume);
            this.GroupBox1.Controls.Add(this.btnShowTrace);
            this.GroupBox1.Location = new System.Drawing.Point(8, 312);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(600, 64);
            this.GroupBox1.TabIndex = 1;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Server Control";
            // 
            // ButtonStart
            // 
            this.ButtonStart.Enabled = false;
            this.ButtonStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ButtonStart.Location = new System.Drawing.Point(16, 24);
            this.ButtonStart.Name = "ButtonStart";
            this.ButtonStart.Size = new System.Drawing.Size(64, 24);
            this.ButtonStart.TabIndex = 0;
            this.ButtonStart.Text = "&Start";
            this.ButtonStart.Click += new System.EventHandler(this.ButtonStart_Click);
            // 
            // ButtonStop
            // 
            this.ButtonStop.Enabled = false;
            this.ButtonStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ButtonStop.Location = new System.Drawing.Point(88, 24);
            this.ButtonStop.Name = "ButtonStop";
            this.ButtonStop.Size = new System.Drawing.Size(64, 24);
            this.ButtonStop.TabIndex = 1;
            this.ButtonStop.Text = "S&top";
            this.ButtonStop.Click += new System.EventHandler(this.ButtonStop_Click);
            // 
            // ButtonPause
            // 
            this.ButtonPause.Enabled = false;
            this.ButtonPause.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ButtonPause.Location = new System.Drawing.Point(160, 24);
            this.ButtonPause.Name = "ButtonPause";
            this.ButtonPause.Size = new System.Drawing.Size(64, 24);
            this.ButtonPause.TabIndex = 2;
            this.ButtonPause.Text = "&Pause";
            this.ButtonPause.Click += new System.EventHandler(this.ButtonPause_Click);
            // 
            // ButtonResume
            // 
            this.ButtonResume.Enabled = false;
            this.ButtonResume.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ButtonResume.Location = new System.Drawing.Point(232, 24);
            this.ButtonResume.Name = "ButtonResume";
            this.ButtonResume.Size = new System.Drawing.Size(64, 24);
            this.ButtonResume.TabIndex = 3;
            this.ButtonResume.Text = "&Resume";
            this.ButtonResume.Click += new System.EventHandler(this.ButtonResume_Click);
            // 
            // btnShowTrace
            // 
            this.btnShowTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnShowTrace.Location = new System.Drawing.Point(320, 24);
            this.btnShowTrace.Name = "btnShowTrace";
            this.btnShowTrace.TabIndex = 4;
            this.btnShowTrace.Text = "Show Tra&ce";
            this.btnShowTrace.Click += new System.EventHandler(this.btnShowTrace_Click);
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.pnlNetwork);
            this.GroupBox2.Controls.Add(this.pnlTypical);
            this.GroupBox2.Controls.Add(this.rbUseTypicalConfig);
            this.GroupBox2.Controls.Add(this.rbUseConfigFile);
            this.GroupBox2.Controls.Add(this.cmdStart);
            this.GroupBox2.Location = new System.Drawing.Point(8, 8);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(600, 288);
            this.GroupBox2.TabIndex = 0;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Configuration Options";
            // 
            // pnlNetwork
            // 
            this.pnlNetwork.Controls.Add(this.Dialback);
            this.pnlNetwork.Controls.Add(this.AddDomain);
            this.pnlNetwork.Controls.Add(this.ListenOnDomains);
            this.pnlNetwork.Controls.Add(this.ActiveDomains);
            this.pnlNetwork.Controls.Add(this.ClientPort);
            this.pnlNetwork.Controls.Add(this.Label3);
            this.pnlNetwork.Controls.Add(this.IPAddresses);
            this.pnlNetwork.Controls.Add(this.Label2);
            this.pnlNetwork.Controls.Add(this.Label4);
            this.pnlNetwork.Controls.Add(this.ServerPort);
            this.pnlNetwork.Controls.Add(this.SSLPort);
            this.pnlNetwork.Controls.Add(this.Label5);
            this.pnlNetwork.Controls.Add(this.ProxyPort);
            this.pnlNetwork.Controls.Add(this.Label6);
            this.pnlNetwork.Controls.Add(this.S2SSASL);
            this.pnlNetwork.Location = new System.Drawing.Point(8, 48);
            this.pnlNetwork.Name = "pnlNetwork";
            this.pnlNetwork.Size = new System.Drawing.Size(576, 96);
            this.pnlNetwork.TabIndex = 4;
            // 
            // AddDomain
            // 
            this.AddDomain.Location = new System.Drawing.Point(536, 8);
            this.AddDomain.Name = "AddDomain";
            this.AddDomain.Size = new System.Drawing.Size(24, 16);
            this.AddDomain.TabIndex = 16;
            this.AddDomain.Text = "...";
            // 
            // ListenOnDomains
            // 
            this.ListenOnDomains.Location = new System.Drawing.Point(368, 8);
            this.ListenOnDomains.Name = "ListenOnDomains";
            this.ListenOnDomains.TabIndex = 15;
            this.ListenOnDomains.Text = "Domains";
            // 
            // ActiveDomains
            // 
            this.ActiveDomains.Location = new System.Drawing.Point(368, 32);
            this.ActiveDomains.Name = "ActiveDomains";
            this.ActiveDomains.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ActiveDomains.Size = new System.Drawing.Size(192, 56);
            this.ActiveDomains.TabIndex = 14;
            // 
            // ClientPort
            // 
            this.ClientPort.Location = new System.Drawing.Point(96, 40);
            this.ClientPort.Name = "ClientPort";
            this.ClientPort.Size = new System.Drawing.Size(40, 20);
            this.ClientPort.TabIndex = 13;
            this.ClientPort.Text = "5222";
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(12, 42);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(57, 16);
            this.Label3.TabIndex = 11;
            this.Label3.Text = "Client Port";
            // 
            // IPAddresses
            // 
            this.IPAddresses.Location = new System.Drawing.Point(96, 8);
            this.IPAddresses.Name = "IPAddresses";
            this.IPAddresses.Size = new System.Drawing.Size(192, 21);
            this.IPAddresses.TabIndex = 9;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(16, 8);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(59, 16);
            this.Label2.TabIndex = 8;
            this.Label2.Text = "IP Address";
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(64, 72);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(26, 16);
            this.Label4.TabIndex = 10;
            this.Label4.Text = "S2S";
            // 
            // ServerPort
            // 
            this.ServerPort.Location = new System.Drawing.Point(96, 70);
            this.ServerPort.Name = "ServerPort";
            this.ServerPort.Size = new System.Drawing.Size(36, 20);
            this.ServerPort.TabIndex = 12;
            this.ServerPort.Text = "5269";
            // 
            // SSLPort
            // 
            this.SSLPort.Location = new System.Drawing.Point(184, 40);
            this.SSLPort.Name = "SSLPort";
            this.SSLPort.Size = new System.Drawing.Size(40, 20);
            this.SSLPort.TabIndex = 13;
            this.SSLPort.Text = "5223";
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(152, 42);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(26, 16);
            this.Label5.TabIndex = 11;
            this.Label5.Text = "SSL";
            // 
            // ProxyPort
            // 
            this.ProxyPort.Location = new System.Drawing.Point(280, 40);
            this.ProxyPort.Name = "ProxyPort";
            this.ProxyPort.Size = new System.Drawing.Size(36, 20);
            this.ProxyPort.TabIndex = 12;
            this.ProxyPort.Text = "1080";
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(240, 42);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(33, 16);
            this.Label6.TabIndex = 10;
            this.Label6.Text = "Proxy";
            // 
            // pnlTypical
            // 
            this.pnlTypical.Controls.Add(this.chkEnableTraceLog);
            this.pnlTypical.Controls.Add(this.chkPacketLogging);
            this.pnlTypical.Controls.Add(this.GroupBox3);
            this.pnlTypical.Controls.Add(this.StrictToChecking);
            this.pnlTypical.Controls.Add(this.StrictFromChecking);
            this.pnlTypical.Location = new System.Drawing.Point(8, 152);
            this.pnlTypical.Name = "pnlTypical";
            this.pnlTypical.Size = new System.Drawing.Size(576, 128);
            this.pnlTypical.TabIndex = 2;
            // 
            // chkEnableTraceLog
            // 
            this.chkEnableTraceLog.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkEnableTraceLog.Location = new System.Drawing.Point(344, 104);
            this.chkEnableTraceLog.Name = "chkEnableTraceLog";
            this.chkEnableTraceLog.Size = new System.Drawing.Size(152, 24);
            this.chkEnableTraceLog.TabIndex = 5;
            this.chkEnableTraceLog.Text = "Enable Trace Log";
            // 
            // chkPacketLogging
            // 
            this.chkPacketLogging.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkPacketLogging.Location = new System.Drawing.Point(184, 104);
            this.chkPacketLogging.Name = "chkPacketLogging";
            this.chkPacketLogging.Size = new System.Drawing.Size(152, 24);
            this.chkPacketLogging.TabIndex = 4;
            this.chkPacketLogging.Text = "Enable Packet Logging";
            // 
            // GroupBox3
            // 
            this.GroupBox3.Controls.Add(this.cbEnableSPNEGO);
            this.GroupBox3.Controls.Add(this.txtAuthDomain);
            this.GroupBox3.Controls.Add(this.Label1);
            this.GroupBox3.Controls.Add(this.radAD);
            this.GroupBox3.Controls.Add(this.radAspMembership);
            this.GroupBox3.Controls.Add(this.radNT);
            this.GroupBox3.Controls.Add(this.radDrareTro);
            this.GroupBox3.Controls.Add(this.cbEnableNTLM);
            this.GroupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.GroupBox3.Location = new System.Drawing.Point(0, 8);
            this.GroupBox3.Name = "GroupBox3";
            this.GroupBox3.Size = new System.Drawing.Size(568, 72);
            this.GroupBox3.TabIndex = 0;
            this.GroupBox3.TabStop = false;
            this.GroupBox3.Text = "User Manager";
            // 
            // cbEnableSPNEGO
            // 
            this.cbEnableSPNEGO.Checked = true;
            this.cbEnableSPNEGO.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbEnableSPNEGO.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbEnableSPNEGO.Location = new System.Drawing.Point(440, 16);
            this.cbEnableSPNEGO.Name = "cbEnableSPNEGO";
            this.cbEnableSPNEGO.Size = new System.Drawing.Size(112, 24);
            this.cbEnableSPNEGO.TabIndex = 5;
            this.cbEnableSPNEGO.Text = "Enable SPNEGO";
            // 
            // txtAuthDomain
            // 
            this.txtAuthDomain.Enabled = false;
            this.txtAuthDomain.Location = new System.Drawing.Point(280, 32);
            this.txtAuthDomain.Name = "txtAuthDomain";
            this.txtAuthDomain.Size = new System.Drawing.Size(144, 20);
            this.txtAuthDomain.TabIndex = 4;
            this.txtAuthDomain.Text = "";
            // 
            // Label1
            // 
            this.Label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Label1.Location = new System.Drawing.Point(280, 16);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(72, 23);
            this.Label1.TabIndex = 3;
            this.Label1.Text = "Auth Domain";
            // 
            // radAD
            // 
            this.radAD.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radAD.Checked = true;
            this.radAD.Location = new System.Drawing.Point(16, 24);
            this.radAD.Size = new System.Drawing.Size(32, 24);
            this.radAD.Name = "radAD";
            this.radAD.TabIndex = 0;
            this.radAD.Text = "AD";
            this.radAD.CheckedChanged += new System.EventHandler(this.userManagers_CheckedChanged);
            // 
            // radAspMembership
            // 
            this.radAspMembership.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radAspMembership.Location = new System.Drawing.Point(64, 24);
            this.radAspMembership.Name = "radAspMembership";
            this.radAspMembership.TabIndex = 1;
            this.radAspMembership.Text = "ASP.Net";
            this.radAspMembership.Visible = true;
            this.radAspMembership.Size = new System.Drawing.Size(64, 24);
            this.radAspMembership.CheckedChanged += new System.EventHandler(this.userManagers_CheckedChanged);
            // 
            // radDrareTro
            // 
            this.radDrareTro.Checked = false;
            this.radDrareTro.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radDrareTro.Location = new System.Drawing.Point(128, 24);
            this.radDrareTro.Name = "radDrareTro";
            this.radDrareTro.Size = new System.Drawing.Size(64, 24);
            this.radDrareTro.TabIndex = 2;
            this.radDrareTro.TabStop = true;
            this.radDrareTro.Text = "DrareTro";
            this.radDrareTro.CheckedChanged += new System.EventHandler(this.userManagers_CheckedChanged);
            // 
            // radNT
            // 
            this.radNT.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radNT.Location = new System.Drawing.Point(216, 24);
            this.radNT.Name = "radNT";
            this.radNT.Size = new System.Drawing.Size(40, 24);
            this.radNT.TabIndex = 3;
            this.radNT.Text = "NT";
            this.radNT.CheckedChanged += new System.EventHandler(this.userManagers_CheckedChanged);
            // 
            // cbEnableNTLM
            // 
            this.cbEnableNTLM.Checked = true;
            this.cbEnableNTLM.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbEnableNTLM.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbEnableNTLM.Location = new System.Drawing.Point(440, 40);
            this.cbEnableNTLM.Name = "cbEnableNTLM";
            this.cbEnableNTLM.TabIndex = 5;
            this.cbEnableNTLM.Text = "Enable NTLM";
            // 
            // StrictToChecking
            // 
            this.StrictToChecking.Checked = true;
            this.StrictToChecking.CheckState = System.Windows.Forms.CheckState.Checked;
            this.StrictToChecking.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.StrictToChecking.Location = new System.Drawing.Point(0, 80);
            this.StrictToChecking.Name = "StrictToChecking";
            this.StrictToChecking.Size = new System.Drawing.Size(176, 24);
            this.StrictToChecking.TabIndex = 1;
            this.StrictToChecking.Text = "Use Strict \'To\' Address Checking";
            // 
            // StrictFromChecking
            // 
            this.StrictFromChecking.Checked = true;
            this.StrictFromChecking.CheckState = System.Windows.Forms.CheckState.Checked;
            this.StrictFromChecking.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.StrictFromChecking.Location = new System.Drawing.Point(184, 80);
            this.StrictFromChecking.Name = "StrictFromChecking";
            this.StrictFromChecking.Size = new System.Drawing.Size(192, 24);
            this.StrictFromChecking.TabIndex = 2;
            this.StrictFromChecking.Text = "Use Strict \'From\' Address Checking";
            // 
            // rbUseTypicalConfig
            // 
            this.rbUseTypicalConfig.Checked = true;
            this.rbUseTypicalConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbUseTypicalConfig.Location = new System.Drawing.Point(16, 24);
            this.rbUseTypicalConfig.Name = "rbUseTypicalConfig";
            this.rbUseTypicalConfig.Size = new System.Drawing.Size(152, 24);
            this.rbUseTypicalConfig.TabIndex = 0;
            this.rbUseTypicalConfig.TabStop = true;
            this.rbUseTypicalConfig.Text = "Use Typical Configuration";
            this.rbUseTypicalConfig.CheckedChanged += new System.EventHandler(this.rbUseTypicalConfig_CheckedChanged);
            // 
            // rbUseConfigFile
            // 
            this.rbUseConfigFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbUseConfigFile.Location = new System.Drawing.Point(184, 24);
            this.rbUseConfigFile.Name = "rbUseConfigFile";
            this.rbUseConfigFile.Size = new System.Drawing.Size(152, 24);
            this.rbUseConfigFile.TabIndex = 1;
            this.rbUseConfigFile.Text = "Use Configuration.xml file";
            // 
            // cmdStart
            // 
            this.cmdStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdStart.Location = new System.Drawing.Point(448, 24);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(136, 23);
            this.cmdStart.TabIndex = 3;
            this.cmdStart.Text = "Read Configuration";
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // OpenFileDialog1
            // 
            this.OpenFileDialog1.AddExtension = false;
            this.OpenFileDialog1.FileName = "Configuration.xml";
            this.OpenFileDialog1.Filter = "Configuration XML Files|*.xml|All Files|*.*";
            this.OpenFileDialog1.Title = "Choose a Configuration File";
            // 
            // Dialback
            // 
            this.Dialback.Checked = true;
            this.Dialback.Location = new System.Drawing.Point(152, 72);
            this.Dialback.Name = "Dialback";
            this.Dialback.Size = new System.Drawing.Size(72, 16);
            this.Dialback.TabIndex = 17;
            this.Dialback.TabStop = true;
            this.Dialback.Text = "Dialback";
            // 
            // S2SSASL
            // 
            this.S2SSASL.Location = new System.Drawing.Point(240, 72);
            this.S2SSASL.Name = "S2SSASL";
            this.S2SSASL.Size = new System.Drawing.Size(80, 16);
            this.S2SSASL.TabIndex = 17;
            this.S2SSASL.Text = "S2S SASL";
            // 
            // TestHarnessForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(610, 384);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.GroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TestHarnessForm";
            this.Text = "DrareTro Server Test Harness";
            this.Closed += new System.EventHandler(this.TestHarnessForm_Closed);
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox2.ResumeLayout(false);
            this.pnlNetwork.ResumeLayout(false);
            this.pnlTypical.ResumeLayout(false);
            this.GroupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// This method starts the server.  If the user selected to use the
        /// "typical" configuration with the DrareTro user manager, an
        /// administrator user is created for the root of every domain.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void ButtonStart_Click(object sender, System.EventArgs e)
		{
			// Requires _server from cmdStart_Click; the buttons that call this are only enabled
			// after that handler runs.
			WTrace.TraceInfo("Starting Service", this.GetType());

			// Perform a few chores
			this.Cursor = Cursors.WaitCursor;

			// Any failure, including one rethrown from the administrator setup, ends in the
			// message box below, and the caption keeps its old text.
			try
			{
				// Attempt to start the listener
				_server.Start();

				// If this is a typical configuration
				if ( rbUseTypicalConfig.Checked )
				{
					// If the user is using the default user mgr
					if ( this._userManager == UserManagerChoiceEnum.DrareTro)
					{
						// Add an administrator user for each domain
                        try
                        {
                            // Users are created only after Start, because the domain list is read
                            // from the running server's session manager.
                            System.Collections.Generic.ICollection<string> domains = _server.SessionManager.GetAllDomains();
                            foreach (string vdomain in domains)
                            {
                                // Each virtual domain is mapped to its root, so the account is
                                // created under the root domain name.
                                string rdomain = _server.SessionManager.GetRootDomainName(vdomain);

                                // The resource part is empty, so the ID names the bare account
                                // "administrator" at that root domain.
                                JabberID uname = new JabberID("administrator", rdomain, string.Empty);
                                // The user is created first and then given the "Administrator"
                                // role through the database.
                                ServerConfig.CreateUser(uname);
                                ServerConfig.AddRoleToUserViaDatabase(uname, "Administrator");
                            }
                        }
                        catch (Exception)
                        {
                            // The server is disposed before rethrowing, so the outer catch reports
                            // the error; _server still refers to the disposed instance.
                            _server.Dispose();
                            throw;
                        }
                    }
				}
				// The group box caption serves as the status display for the server's last action.
				GroupBox1.Text = "Started";
			}
			catch( Exception sException )
			{
				MessageBox.Show("Exception occurred while performing action: " + sException.ToString());
			}
			finally
			{
				// The user interface has finished updating, resume the cursor
				this.Cursor = Cursors.Default;
			}
		}
		/// <summary>
		/// Uses the same wait cursor and error reporting as Start, without the user setup.
		/// </summary>
		private void ButtonStop_Click(object sender, System.EventArgs e)
		{
			WTrace.TraceInfo("Stopping Service", this.GetType());
			// Perform a few chores
			this.Cursor = Cursors.WaitCursor;
			
			try
			{
				// Attempt to stop the listener
				_server.Stop();
				GroupBox1.Text = "Stopped";
			}
			catch( Exception sException )
			{
				MessageBox.Show("Exception occurred while performing action: " + sException.ToString());
			}
			finally
			{
				// The user interface has finished updating, resume the cursor
				this.Cursor = Cursors.Default;
			}
		}
		/// <summary>
		/// Unlike Start and Stop, Pause and Resume do not show a wait cursor.
		/// </summary>
		private void ButtonPause_Click(object sender, System.EventArgs e)
		{
			WTrace.TraceInfo("Pausing Service", this.GetType());
			try
			{
				// Attempt to pause the listener
				_server.Pause();
				GroupBox1.Text = "Paused";
			}
			catch( Exception sException )
			{
				MessageBox.Show("Exception occurred while performing action: " + sException.ToString());
			}
		}
		private void ButtonResume_Click(object sender, System.EventArgs e)
		{
			WTrace.TraceInfo("Resuming Service", this.GetType());
			try
			{
				// Attempt to resume the listener
				_server.Resume();
				GroupBox1.Text = "Resumed";
			}
			catch( Exception sException )
			{
				MessageBox.Show("Exception occurred while performing action: " + sException.ToString());
			}
		}
		/// <summary>
		/// Runs once the form has closed; it disposes the server if one was built and closes any
		/// open trace window.
		/// </summary>
		private void TestHarnessForm_Closed(object sender, System.EventArgs e)
		{
			// If the server session object was instantiated, make sure
			// the object is disposed
			if ( null != _server ) 
            {
                _server.Dispose();
            }
			if ( null != _traceDisplay ) _traceDisplay.Close();
		}
        /// <summary>
        /// This creates the server.  If the user selected the "typical"
        /// configuration, a new server is created by ServerConfig
        /// with the settings and other parameters from the form.
        /// Otherwise the configuration is read from the chosen
        /// configuration file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void cmdStart_Click(object sender, System.EventArgs e)
		{
			// Update the interface
			this.Cursor = Cursors.WaitCursor;

			// A port box holding non-numeric text makes int.Parse throw, and the catch below shows
			// the exception.
			try
			{
				// If the user selected the typical configuration
				if ( rbUseTypicalConfig.Checked )
				{
					int e2ePort = int.Parse(ClientPort.Text);
					int sslPort = int.Parse(SSLPort.Text);
					int serverPort = int.Parse(ServerPort.Text);
					int proxyPort = int.Parse(ProxyPort.Text);
					// Dialback and S2SSASL share a panel, so only one is checked; true selects
					// dialback for server-to-server links.
					bool dialbackS2S = Dialback.Checked;
					
					// Only the domains selected in the list are passed on, not every item in it.
					System.Collections.ArrayList domains = new System.Collections.ArrayList();
					foreach(string vdomain in this.ActiveDomains.SelectedItems)
					{
						domains.Add(vdomain);
					}

					// Get the address selected
                   IPAddress addr = ((AddressListItems)IPAddresses.SelectedItem).IPAddress;
					// Instantiate a new server object
					_server = ServerConfig.CreateServer(this._userManager, 
						StrictToChecking.Checked, 
						StrictFromChecking.Checked, 
						chkPacketLogging.Checked, 
						chkEnableTraceLog.Checked,
						txtAuthDomain.Text,
						cbEnableSPNEGO.Checked,
						cbEnableNTLM.Checked,
						addr, e2ePort, sslPort, serverPort, proxyPort, dialbackS2S, domains);
				}
				else
				{
					// Update the file dialognow
					string path = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
					// The dialog opens in the executable's folder, where the Configuration.xml
					// read below must sit.
					OpenFileDialog1.InitialDirectory = path;

					// Get the server configuration from the configuration file
					if( DialogResult.OK == OpenFileDialog1.ShowDialog( this ) )
					{
						// The default file is the Configuration.xml next to the executable.
						string defaultConfigFilePath = Path.Combine( path, "Configuration.xml" );
						string fileToUse = OpenFileDialog1.FileName;

						// Hack to work around this bug:
						// SessionManager.readConfig method fails to read Configuration.xml
						if ( ! fileToUse.ToLower().Equals(defaultConfigFilePath.ToLower()) )
						{
							// The read below goes by the section name "DrareTro_Server", not by a
							// file path, so the chosen file is copied over Configuration.xml
							// beside the executable, replacing what is there. The lowercased
							// comparison skips the copy when the chosen file already is that file.
							File.Copy(fileToUse, defaultConfigFilePath, true);
						}

						// Set before the section read so the process works from the executable's
						// directory, where Configuration.xml now sits.
						Environment.CurrentDirectory = path;
						
						ServerCoreConfig theConfig = (ServerCoreConfig) Microsoft.ApplicationBlocks.ConfigurationManagement.ConfigurationManager.Read( "DrareTro_Server" );
						// A static setting on SessionManager, so it applies to every session
						// manager in the process, not just this server.
						SessionManager.ConfigurationManagerSectionName = "DrareTro_Server";
                        _server = new Raldatro.DrareTro.Server.ServerCore.Server(theConfig);
					}
				}

				// Enable the server control buttons
                ButtonResume.Enabled = ButtonPause.Enabled = ButtonStop.Enabled = ButtonStart.Enabled = true;
			}
			catch( Exception sException )
			{
				MessageBox.Show( sException.ToString() );
			}
			finally
			{
				// Return the wait cursor
				this.Cursor = Cursors.Default;
			}

		}

		/// <summary>
		/// The two radio buttons form a pair, so this also fires when the file option is picked,
		/// turning off the typical-configuration panels.
		/// </summary>
		private void rbUseTypicalConfig_CheckedChanged(object sender, System.EventArgs e)
		{
			pnlTypical.Enabled = rbUseTypicalConfig.Checked;
            pnlNetwork.Enabled = rbUseTypicalConfig.Checked;
		}

		private void btnShowTrace_Click(object sender, System.EventArgs e)
		{
			// A single trace window is reused across clicks.
			if ( null == _traceDisplay )
				_traceDisplay = new WTraceDisplay();
			try
			{
				_traceDisplay.Show();
			}
			catch(Exception)
			{
				// Show throws on a form that was closed and disposed, so a new window replaces the
				// old one and is shown.
				_traceDisplay = new WTraceDisplay();
				_traceDisplay.Show();
			}
		}

        /// <summary>
        /// This event handler handles the check changed event of the radio buttons.
        /// The member variable that stores the user manager choice is set here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userManagers_CheckedChanged(object sender, System.EventArgs e) 
		{
			// Set the user manager choice
			if ( radDrareTro.Checked ) _userManager = UserManagerChoiceEnum.DrareTro;
            else if (radAD.Checked) _userManager = UserManagerChoiceEnum.AD;
            else if (radNT.Checked) _userManager = UserManagerChoiceEnum.NT;
            else if (radAspMembership.Checked) _userManager = UserManagerChoiceEnum.AspNet;

			// Enable the auth domain field for every choice but DrareTro
			txtAuthDomain.Enabled = ! radDrareTro.Checked;
		}

		/// <summary>
		/// Fills the auth domain text, the address combo box and the domain list before the user
		/// can act.
		/// </summary>
		private void TestHarnessForm_Load(object sender, System.EventArgs e)
		{
			txtAuthDomain.Text = GetActiveDirectoryDomain();

			IPAddresses.Items.Clear();
			string hostname = Dns.GetHostName();
			// Every address resolved for this host is listed before the two fixed entries.
			IPHostEntry hostEntry = Dns.GetHostByName(hostname);
			foreach(IPAddress ipaddress in hostEntry.AddressList)
			{
				IPAddresses.Items.Add(new AddressListItems(ipaddress.ToString(), ipaddress));
			}
            // The wildcard address and loopback are always offered after the host's own addresses.
            IPAddresses.Items.Add(new AddressListItems("0.0.0.0 (All Unassigned)", System.Net.IPAddress.Parse("0.0.0.0")));
            IPAddresses.Items.Add(new AddressListItems("127.0.0.1 (LocalHost)", System.Net.IPAddress.Parse("127.0.0.1")));
			// Selects the first host address, or the wildcard entry if the host resolved to no
			// addresses.
			IPAddresses.SelectedIndex = 0;
            {
                System.Collections.Specialized.StringCollection cfgSection = new System.Collections.Specialized.StringCollection();
                // A value of zero or one character after trimming adds no configured domains.
                if (ConfigurationSettings.AppSettings["supportedDomains"].Trim().Length > 1)
                {
                    // Splitting on both comma and space makes "a.com, b.com" yield three entries,
                    // the middle one empty, and all three are added.
                    string[] domains = ConfigurationSettings.AppSettings["supportedDomains"].Split(new char[] { ',', ' ' });
                    cfgSection.AddRange(domains);
                }
                // The lowercased machine name is always appended as the last domain.
                cfgSection.Add(Environment.MachineName.ToLower());
                foreach (string cfgVal in cfgSection)
                {
                    ActiveDomains.Items.Add(cfgVal);
                }

                // Every loaded domain starts selected, so all are passed to CreateServer unless
                // the user deselects some.
                for(int iCount = ActiveDomains.Items.Count, i = 0; i < iCount; i++)
                {
					ActiveDomains.SetSelected(i, true);
                }
            }
		}
		/// <summary>
		/// A combo box item: ToString supplies the displayed text, and cmdStart_Click casts
		/// SelectedItem back to read IPAddress.
		/// </summary>
		public class AddressListItems
		{
			private string _display;
            private System.Net.IPAddress _IPAddress;
            public AddressListItems(string Display, System.Net.IPAddress IPAddress)
			{
				_display = Display;
				_IPAddress = IPAddress;
			}
			public override string ToString()
			{
				return _display;
			}
			public string Display
			{
				get
				{
					return _display;
				}
				set
				{
					_display = value;
				}
			}
            public System.Net.IPAddress IPAddress
			{
				get
				{
					return _IPAddress;
				}
				set
				{
					_IPAddress = value;
				}
			}
		}
        /// <summary>
		/// Looks up the Active Directory domain of this machine.
		///  </summary> 
		///   <returns>
		/// the name of the Acive Directory's domain for this machine, retrived
		/// from the registry (under item Domain contained in the path
		/// HKEY_LOCAL_MACHINE/SYSTEM/CurrentControlSet/Services/Tcpip/Parameters)
		/// </returns>
		public static string GetActiveDirectoryDomain()
		{
			try
			{
  				RegistryKey  rk;
  				// Opened read-only; a missing key gives null and leads to the fallback below.
  				rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters", false);

				try
				{
				    if ( rk == null )
				    {
						return GetNTLMDomain();
				    }

				    // A missing "Domain" value reads as an empty string, which also leads to the
				    // fallback.
				    string domainName = Convert.ToString( rk.GetValue(
						"Domain",string.Empty) );

				    if ( domainName.Equals(string.Empty) )
				    {
						return GetNTLMDomain();
				    }
				    else
				    {
					    return domainName;
				    }
				}
				finally
				{
					rk.Close();
				}
			}
			catch
			{
				// Any exception while reading the registry falls back to the logon domain.
				return GetNTLMDomain();
			}
		}

		public static string GetNTLMDomain()
		{
			// Example: user domain "HOST1" and machine name "host1" compare equal once lowercased,
			// so "." is returned, meaning the local machine.
			if ( Environment.UserDomainName.ToLower().Equals(Environment.MachineName.ToLower()) )
			{
				return ".";
			}
			else
			{
				return Environment.UserDomainName;
			}
		}

        private void AddDomain_Click(object sender, System.EventArgs e)
        {
            // InputBox returns an empty string when cancelled, so the trim check below treats
            // cancel like blank input.
            string domain = Microsoft.VisualBasic.Interaction.InputBox("Enter a domain name:", "", "", -1, -1);
            if (null != domain) 
            {

                if (domain.Trim().Equals(string.Empty)) return;
                int index = this.ActiveDomains.Items.Add(domain);
                // Every item is deselected and then only the new domain is selected, unlike the
                // load handler, which selects all of them.
                for(int iCount = ActiveDomains.Items.Count, i = 0; i < iCount; i++)
                {
					ActiveDomains.SetSelected(i, false);
                }
                ActiveDomains.SetSelected(index, true);
            }
        }
	}
}
