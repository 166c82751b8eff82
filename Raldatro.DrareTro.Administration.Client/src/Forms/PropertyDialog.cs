/*
 * A reusable property-sheet dialog with a fixed size: a fill panel for pages sits above a strip of
 * OK, Cancel and Apply buttons docked at the bottom. Pages are PropertyControl instances. The
 * first non-null page creates a PropertyPages container that replaces whatever the main panel
 * holds, and each later page is appended to that container. The button handlers pass validation,
 * OK, cancel and apply on to the container. Static factory methods build dialogs with preset
 * titles and pages, and some of them add a page only when a factory reports the matching
 * capability.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Administration.Roles;
using Raldatro.DrareTro.Administration.AdminTrace;
using Raldatro.DrareTro.Administration.PacketLogging;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.MultiUserChat;
using Raldatro.DrareTro.Administration.ServerToServer;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
	public class PropertyDialog : GradientForm
	{
		#region declare components

		/// <summary>
		/// Dispose frees this only when it is non-null, and InitializeComponent never assigns it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		protected Panel ButtonPanel;
		protected Panel MainPanel;
		public System.Windows.Forms.Button OKButton;
		public System.Windows.Forms.Button CancelDialogButton;
		public System.Windows.Forms.Button ApplyButton;

		#endregion

		#region private members

		/// <summary>
		/// Stays null until the first non-null page is added. Every method checks it, so a dialog
		/// with no pages still closes through OK and Cancel.
		/// </summary>
		PropertyPages _pagesControl = null;

		#endregion // private members
		
		#region disposal

		/// <summary>
		/// Dispose of resources used by this instance
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion // disposal
		
		#region components

		/// <summary>
		/// WinForms docks the child with the highest index first. ButtonPanel is added after
		/// MainPanel, so it takes the bottom 33 pixels of the 433-high client area, and MainPanel
		/// fills the remaining 400.
		/// </summary>
		private void InitializeComponent() {
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelDialogButton = new System.Windows.Forms.Button();
			this.ApplyButton = new System.Windows.Forms.Button();
			this.MainPanel = new System.Windows.Forms.Panel();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.OKButton);
			this.ButtonPanel.Controls.Add(this.CancelDialogButton);
			this.ButtonPanel.Controls.Add(this.ApplyButton);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Location = new System.Drawing.Point(0, 400);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(390, 33);
			this.ButtonPanel.TabIndex = 0;
			// 
			// OKButton
			// 
			this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKButton.Location = new System.Drawing.Point(150, 6);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 100;
			this.OKButton.Text = "&OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CancelDialogButton
			// 
			this.CancelDialogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelDialogButton.Location = new System.Drawing.Point(231, 6);
			this.CancelDialogButton.Name = "CancelDialogButton";
			this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
			this.CancelDialogButton.TabIndex = 101;
			this.CancelDialogButton.Text = "&Cancel";
			this.CancelDialogButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// ApplyButton
			// 
			this.ApplyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ApplyButton.Enabled = false;
			this.ApplyButton.Location = new System.Drawing.Point(312, 6);
			this.ApplyButton.Name = "ApplyButton";
			this.ApplyButton.Size = new System.Drawing.Size(75, 23);
			this.ApplyButton.TabIndex = 102;
			this.ApplyButton.Text = "&Apply";
			this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
			// 
			// MainPanel
			// 
			this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainPanel.Location = new System.Drawing.Point(0, 0);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(390, 400);
			this.MainPanel.TabIndex = 0;
			this.MainPanel.TabStop = true;
			// 
			// Properties
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(390, 433);
			this.Controls.Add(this.MainPanel);
			this.Controls.Add(this.ButtonPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Properties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PropertyDialog";
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion // components

		#region ctors

		/// <summary>
		/// Builds an untitled dialog with no pages. Factory methods use this and then set Text and
		/// add their pages.
		/// </summary>
		public PropertyDialog()
			: this(null, string.Empty) { }

		/// <summary>
		/// propertyControl.Title is read before the constructor body runs, so a null control throws
		/// here. The three-argument constructor would instead accept null and add no page.
		/// </summary>
		public PropertyDialog(PropertyControl propertyControl)
			: this(propertyControl, propertyControl.Title) { }

		public PropertyDialog(PropertyControl propertyControl, string title) {
			this.InitializeComponent();
			this.Text = title;
			// Setting CancelButton lets Escape raise CancelDialogButton's Click, so OnCancel runs
			// on Escape as well.
			this.CancelButton = CancelDialogButton;

			if (propertyControl != null) {
				this.AddPage(propertyControl);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Reads propertyPage.Title first, so a null page throws here rather than reaching the null
		/// check in the two-argument overload.
		/// </summary>
		public void AddPage(PropertyControl propertyPage) {
			this.AddPage(propertyPage, propertyPage.Title);
		}

		/// <summary>
		/// Silently ignores a null page.
		/// </summary>
		public void AddPage(PropertyControl propertyPage, string pageTitle) {
			if ( propertyPage == null )
				return;

			if ( _pagesControl == null ) {
				_pagesControl = new PropertyPages();
				_pagesControl.Dock = DockStyle.Fill;
				// Runs only when the first page is added, so anything previously placed in
				// MainPanel is discarded exactly once.
				MainPanel.Controls.Clear();
				MainPanel.Controls.Add(_pagesControl);
			}
			// Pages appear in the order they are added, and each is labelled with pageTitle rather
			// than its own Title.
			_pagesControl.AddPropertyPage(pageTitle, propertyPage);
		}

		/// <summary>
		/// Returns null when no page has been added; otherwise the container does the lookup by
		/// page type.
		/// </summary>
		public PropertyControl GetPage(PropertyControl.PropertyTypes propertyPageType) {
			if ( _pagesControl != null )
				return _pagesControl.GetPage(propertyPageType);

			return null;
		}

		/// <summary>
		/// Call this to allow your page controls to apply their settings to stuff.
		/// </summary>
		public void Apply() {
			// When the pages are invalid, nothing is applied and no error is raised here.
			if ( _pagesControl != null && _pagesControl.IsValid )
				_pagesControl.OnApply();
		}

		/// <summary>
		/// Call to enable the Apply button (if using sheets / pages, otherwise you can Apply() directly)
		/// </summary>
		public void EnableApply() { ApplyButton.Enabled = true; }

		#endregion // methods

		#region events

		/// <summary>
		/// Calls OnOk first, then Apply, which checks IsValid again before calling OnApply. If
		/// validation fails, the dialog stays open and DialogResult is left unchanged. With no
		/// pages it closes at once with OK.
		/// </summary>
		private void OKButton_Click( object sender, System.EventArgs e ) {
			bool apply = true;

			if ( _pagesControl != null ) {
				if (_pagesControl.IsValid)
					_pagesControl.OnOk();
				else
					apply = false;
			}

			if (apply) {
				this.Apply();
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// The button's own DialogResult of Cancel already closes a modal dialog after this handler
		/// returns. Cancel performs no validation.
		/// </summary>
		private void CancelButton_Click( object sender, System.EventArgs e ) {
			if ( _pagesControl != null )
				_pagesControl.OnCancel();

			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void ApplyButton_Click( object sender, System.EventArgs e) {
			this.Apply();
			// Setting None keeps a modal dialog open after applying. The Apply button stays
			// enabled afterwards.
			this.DialogResult = System.Windows.Forms.DialogResult.None;
		}

		#endregion

		#region static get specific PropertyDialog methods

		#region Server

		public static PropertyDialog GetServerProperties() {
			return new PropertyDialog(new ServerPropertyPage(), "Server Properties");
		}

		public static PropertyDialog GetServerProperties(RegisteredServersDataSet registeredServers) {
			return new PropertyDialog(new ServerPropertyPage(registeredServers), "Server Properties");
		}

		/// <summary>
		/// Show server properties from the basic dataset defining all servers used by administration.
		/// </summary>
		/// <param name="server">DataRow holding values from the basic dataset defining all servers used by administration.</param>
		/// <returns>Dialog box configured to hold server properties specifically from the basic dataset.</returns>
		public static PropertyDialog GetServerProperties(RegisteredServersDataSet registeredServers, RegisteredServersDataSet.ServersRow server) {
			return new PropertyDialog(new ServerPropertyPage(registeredServers, server), "Server Properties");
		}

		/// <summary>
		/// With a session, the title uses only the domain when UseDomainAsServerName is set, as in
		/// "example.org Properties", and otherwise both names, as in "srv1 (example.org)
		/// Properties". Three tabs follow, and the archiving and roster tabs each get their own
		/// manager built on the same session. With no session, only the general page is shown under
		/// a fixed title.
		/// </summary>
		public static PropertyDialog GetServerProperties(RegisteredServersDataSet registeredServers, RegisteredServersDataSet.ServersRow server, Session connection) {
			if ( connection != null ) {
				PropertyDialog propertyDialog = new PropertyDialog();
				if ( server.UseDomainAsServerName ) {
					propertyDialog.Text = string.Format("{0} Properties", server.Domain);
				} else {
					propertyDialog.Text = string.Format("{0} ({1}) Properties", server.ServerName, server.Domain);
				}
				propertyDialog.AddPage(new ServerPropertyPage(registeredServers, server), "General");
				propertyDialog.AddPage(new LoggingPropertyPage(new PacketLogManager(connection)), "Archiving");
				propertyDialog.AddPage(new ManagedRosterGlobalPropertyPage(new ManagedRosterFactory(connection)), "Managed Rosters");
				return propertyDialog;
			} else {
				return new PropertyDialog(new ServerPropertyPage(registeredServers, server), "Server Properties");
			}
		}

		#endregion // Server

		#region Users

		public static PropertyDialog GetUserProperties(UserFactory userFactory) {
			PropertyDialog propertyDialog;

			propertyDialog = new PropertyDialog(new UserPropertyPage(userFactory), "User Properties");

			return propertyDialog;
		}

		/// <summary>
		/// The title comes from the user's FriendlyName. Pages are added with their own Title, and
		/// the roles tab appears only when the factory can enumerate user roles.
		/// </summary>
		public static PropertyDialog GetUserProperties(UserFactory userFactory, User user) {
			PropertyDialog propertyDialog = new PropertyDialog();

			propertyDialog.Text = string.Format("{0} Properties", user.FriendlyName);
			propertyDialog.AddPage(new UserPropertyPage(userFactory, user));
			if ( userFactory.CanEnumerateUserRoles ) {
				propertyDialog.AddPage(new UserRolesPropertyPage(userFactory, user));
			}

			return propertyDialog;
		}

		#endregion // Users

		#region Roles

		public static PropertyDialog GetRoleProperties(Session connection) {
			return new PropertyDialog(new RolePropertyPage(connection), "Role Properties");
		}

		public static PropertyDialog GetRoleProperties(RoleFactory roleFactory) {
			return new PropertyDialog(new RolePropertyPage(roleFactory), "Role Properties");
		}
		
		#endregion // Roles

		#region RoleSelect

		/// <summary>
		/// Uses the same "Role Properties" title as GetRoleProperties; only the page type differs.
		/// </summary>
		public static PropertyDialog GetRoleSelectProperties(Session connection) {
			return new PropertyDialog(new RoleSelectPropertyPage(connection), "Role Properties");
		}

		public static PropertyDialog GetRoleSelectProperties(RoleFactory roleFactory) {
			return new PropertyDialog(new RoleSelectPropertyPage(roleFactory), "Role Properties");
		}

		#endregion // RoleSelect

		#region ManagedRosters

		public static PropertyDialog GetManagedRosterGlobalProperties(ManagedRosterFactory managedRosterFactory) {
			return new PropertyDialog(new ManagedRosterGlobalPropertyPage(managedRosterFactory), "Managed Roster Global Properties");
		}

		public static PropertyDialog GetManagedRosterProperties(ManagedRosterFactory managedRosterFactory) {
			return new PropertyDialog(new ManagedRosterPropertyPage(managedRosterFactory), "Add Managed Roster");
		}
		
		/// <summary>
		/// Each of the three pages depends on a separate permission of the roster's factory. If
		/// none is granted, the dialog has no pages and OK simply closes it with OK.
		/// </summary>
		public static PropertyDialog GetManagedRosterProperties(ManagedRoster managedRoster) {
			PropertyDialog propertyDialog = new PropertyDialog();

			propertyDialog.Text = string.Format("{0} Properties", managedRoster.DisplayName);
			if ( managedRoster.ManagedRosterFactory.CanModifyManagedRosters ) {
				propertyDialog.AddPage(new ManagedRosterPropertyPage(managedRoster));
			}
			if ( managedRoster.ManagedRosterFactory.CanModifyManagedRosterItems ) {
				propertyDialog.AddPage(new ManagedRosterMembersPropertyPage(managedRoster));
			}
			if ( managedRoster.ManagedRosterFactory.CanModifyManagedRosterOwners ) {
				propertyDialog.AddPage(new ManagedRosterOwnersPropertyPage(managedRoster));
			}

			return propertyDialog;
		}

		public static PropertyDialog GetRosterBroadcastProperties(ManagedRoster managedRoster) {
			PropertyDialog propertyDialog = new PropertyDialog(new BroadcastMessagePropertyPage(managedRoster), string.Format("Broadcast to {0}", managedRoster.DisplayName));
			return propertyDialog;
		}
		
		#endregion // ManagedRosters

		#region Policies

		/// <summary>
		/// The title joins a fixed prefix with the policy's DisplayName, for example "Policy
		/// Information - Default".
		/// </summary>
		public static PropertyDialog GetPolicyProperties(Policy policy) {
			PropertyDialog propertyDialog;
			string title = string.Format("Policy Information - {0}", policy.DisplayName);
			propertyDialog = new PropertyDialog(new PolicyPropertyPage(policy), title);
			return propertyDialog;
		}
		
		#endregion // Policies

		#region Logging

		public static PropertyDialog GetLoggingProperties(PacketLogManager logManager) {
			return new PropertyDialog(new LoggingPropertyPage(logManager), "Message Archiving and Auditing Properties");
		}

		#endregion // Logging

		#region Trace

		public static PropertyDialog GetTraceLevelProperties(TraceSession traceSession) {
			return new PropertyDialog(new TraceLevelsPropertyPage(traceSession), "Trace Level Properties");
		}

		#endregion // Trace

		#region Filter

		public static PropertyDialog GetFilterProperties(DynamicXDataEmitter filterSource, string title) {
			return new PropertyDialog(new FilterPropertyPage(filterSource), title);
		}
		
		/// <summary>
		/// The generic filter page comes first and takes the caller's title. The logging display
		/// filter page is appended and labelled with its own Title.
		/// </summary>
		public static PropertyDialog GetLoggingFilterProperties(DynamicXDataEmitter filterSource, LoggingDisplayFilter displayFilter, string title) {
			PropertyDialog propertyDialog;
			propertyDialog = new PropertyDialog(new FilterPropertyPage(filterSource), title);
			propertyDialog.AddPage(new LoggingDisplayFilterPropertyPage(displayFilter));
			return propertyDialog;
		}
		
		#endregion // Filter

		#region MUC Room

		public static PropertyDialog GetMUCRoomProperties(MultiUserChatRoom room) {
			PropertyDialog propertyDialog;
			// When room.Name is null or empty, the title falls back to the room's JID string. The
			// occupant and affiliate pages follow the general page.
			propertyDialog = new PropertyDialog(new MUCRoomGeneralPropertyPage(room), string.Format("{0} Properties", string.IsNullOrEmpty(room.Name) ? room.RoomJID.ToString() : room.Name));
			propertyDialog.AddPage(new MUCOccupantPropertyPage(room));
			propertyDialog.AddPage(new MUCAffiliatePropertyPage(room));
			return propertyDialog;
		}

		#endregion // MUC Room

		#region ServerToServer

		public static PropertyDialog GetServerToServerFilterProperties(S2SConfigurationManager configManager) {
			return new PropertyDialog(new S2SConnectionFilterList(configManager), "Cross Domain Connection Filter Properties");
		}

		/// <summary>
		/// newFilter only chooses the window title; the page receives just the manager and the
		/// filter.
		/// </summary>
		public static PropertyDialog GetServerToServerSingleFilterProperties(S2SConfigurationManager manager, Raldatro.Net.Security.IFilter filter, bool newFilter) {
			string title = newFilter ? "Create a New Filter" : "Filter Properties";
			return new PropertyDialog(new S2SFilterPropertyPage(manager, filter), title);
		}

		public static PropertyDialog GetServerToServerConnectionProperties(S2SDomainPairConnectionGroup connection) {
			PropertyDialog propertyDialog;
			// The title names both ends of the connection group, for example "a.example to
			// b.example Properties".
			propertyDialog = new PropertyDialog(new S2SConnectionPropertyPage(connection), string.Format("{0} to {1} Properties", connection.LocalDomain, connection.RemoteDomain));
			return propertyDialog;
		}
		
		#endregion // ServerToServer

		#endregion // static members
		
	}
}
