/*
 * Lists the server-to-server domain-pair connection groups for the session of the tree node it is
 * built with, and offers reset, refresh, properties and filter commands on them. Loading happens
 * in two steps: OnGetData creates _s2sManager, fetches the groups with their details into
 * _allConnections and keeps the configuration manager, then OnDataBind relies on that state to
 * fill the ListView through UpdateConnections. Selection changes go through OnContextChanged to
 * enable or disable commands. Reset, the filter dialog, F5 and the Refresh menu item all reload
 * the list with DataBindAsync(true), which repeats the same get-then-bind sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Properties;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	public class S2SActiveConnectionList : AdministrationDisplayControl
	{
		#region Member Data

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView ConnectionListView;
		private System.Windows.Forms.ColumnHeader LocalDomainColumnHeader;
		private System.Windows.Forms.ColumnHeader RemoteDomainColumnHeader;
		private System.Windows.Forms.ColumnHeader StateColumnHeader;
		private System.Windows.Forms.ContextMenuStrip S2SConnectionMenu;
		private System.Windows.Forms.ToolStripMenuItem ResetMenuItem;
		private System.Windows.Forms.ToolStripSeparator ToolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem PropertiesMenuItem;
		private System.Windows.Forms.ImageList ServerToServerImageList;
		private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton _filterButton;
		private System.Windows.Forms.ToolStripButton _resetButton;

		/// <summary>
		/// Shared by UpdateConnections, which resets it to column 1 ascending on every reload, and
		/// by the column-click handler, which changes the column or order on each click.
		/// </summary>
		private ListViewColumnSorter _listViewColumnSorter;
		private S2SConnectionManager _s2sManager;
		/// <summary>
		/// Result of the last OnGetData. It is null until the first load, is exposed through
		/// S2SConnections and is what UpdateConnections displays.
		/// </summary>
		private S2SConnectionCollection _allConnections;
		/// <summary>
		/// Handed to the filter dialog. It stays null until OnGetData has run once.
		/// </summary>
		private S2SConfigurationManager _s2sConfigMgr;

		#endregion

		#region Constructors

		/// <summary>
		/// Chains with a null node. OnGetData casts ContextNode and reads its Session, so loading
		/// data needs a real node.
		/// </summary>
		public S2SActiveConnectionList() : this(null)
		{}

		/// <summary>
		/// Constructs a list view control for populating s2s active connections.
		/// </summary>
		public S2SActiveConnectionList(S2SActiveConnectionsTreeNode activeConnectionNode) : base(activeConnectionNode)
		{
			//
			//  Required for VS .NET Designer support.
			InitializeComponent();
			// Installed after InitializeComponent, because the ListView only exists once that has
			// run.
			_listViewColumnSorter = new ListViewColumnSorter(); 
			this.ConnectionListView.ListViewItemSorter = _listViewColumnSorter;
			this.MainImage = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.Server2Server___64x64;
			_filterButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.Filter2HS;
			_resetButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.delete_16x;
			
			// Runs once with nothing selected, so Reset and Properties start out disabled.
			OnContextChanged();
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S2SActiveConnectionList));
			this.ConnectionListView = new System.Windows.Forms.ListView();
			this.LocalDomainColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.RemoteDomainColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.StateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.S2SConnectionMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ResetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.PropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ServerToServerImageList = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this._filterButton = new System.Windows.Forms.ToolStripButton();
			this._resetButton = new System.Windows.Forms.ToolStripButton();
			this.S2SConnectionMenu.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ConnectionListView
			// 
			this.ConnectionListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.ConnectionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LocalDomainColumnHeader,
            this.RemoteDomainColumnHeader,
            this.StateColumnHeader});
			this.ConnectionListView.ContextMenuStrip = this.S2SConnectionMenu;
			this.ConnectionListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ConnectionListView.FullRowSelect = true;
			this.ConnectionListView.Location = new System.Drawing.Point(0, 25);
			this.ConnectionListView.MultiSelect = false;
			this.ConnectionListView.Name = "ConnectionListView";
			this.ConnectionListView.Size = new System.Drawing.Size(577, 365);
			this.ConnectionListView.SmallImageList = this.ServerToServerImageList;
			this.ConnectionListView.TabIndex = 2;
			this.ConnectionListView.UseCompatibleStateImageBehavior = false;
			this.ConnectionListView.View = System.Windows.Forms.View.Details;
			this.ConnectionListView.DoubleClick += new System.EventHandler(this.ConnectionListView_DoubleClick);
			this.ConnectionListView.SelectedIndexChanged += new System.EventHandler(this.ConnectionListView_SelectedIndexChanged);
			this.ConnectionListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConnectionListView_KeyDown);
			this.ConnectionListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ConnectionListView_ColumnClick);
			// 
			// LocalDomainColumnHeader
			// 
			this.LocalDomainColumnHeader.Text = "Local Domain";
			this.LocalDomainColumnHeader.Width = 140;
			// 
			// RemoteDomainColumnHeader
			// 
			this.RemoteDomainColumnHeader.Text = "Remote Domain";
			this.RemoteDomainColumnHeader.Width = 140;
			// 
			// StateColumnHeader
			// 
			this.StateColumnHeader.Text = "State";
			this.StateColumnHeader.Width = 100;
			// 
			// S2SConnectionMenu
			// 
			this.S2SConnectionMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ResetMenuItem,
            this.refreshToolStripMenuItem,
            this.ToolStripSeparator1,
            this.PropertiesMenuItem});
			this.S2SConnectionMenu.Name = "S2SConnectionMenu";
			this.S2SConnectionMenu.Size = new System.Drawing.Size(171, 76);
			// 
			// ResetMenuItem
			// 
			this.ResetMenuItem.Name = "ResetMenuItem";
			this.ResetMenuItem.Size = new System.Drawing.Size(170, 22);
			this.ResetMenuItem.Text = "Reset &Connection";
			this.ResetMenuItem.ToolTipText = "Disconnects all of the selected connections.";
			this.ResetMenuItem.Click += new System.EventHandler(this.ResetMenuItem_Click);
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			this.refreshToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.refreshToolStripMenuItem.Text = "R&efresh";
			this.refreshToolStripMenuItem.ToolTipText = "Refreshes the list of active connections.";
			this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// ToolStripSeparator1
			// 
			this.ToolStripSeparator1.Name = "ToolStripSeparator1";
			this.ToolStripSeparator1.Size = new System.Drawing.Size(167, 6);
			// 
			// PropertiesMenuItem
			// 
			this.PropertiesMenuItem.Name = "PropertiesMenuItem";
			this.PropertiesMenuItem.Size = new System.Drawing.Size(170, 22);
			this.PropertiesMenuItem.Text = "P&roperties";
			this.PropertiesMenuItem.ToolTipText = "Shows detailed information about the selected connection.";
			this.PropertiesMenuItem.Click += new System.EventHandler(this.PropertiesMenuItem_Click);
			// 
			// ServerToServerImageList
			// 
			this.ServerToServerImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ServerToServerImageList.ImageStream")));
			this.ServerToServerImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.ServerToServerImageList.Images.SetKeyName(0, "Server2Server.ico");
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._filterButton,
            this._resetButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(577, 25);
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolStrip1";
			this.toolStrip1.Visible = false;
			// 
			// _filterButton
			// 
			this._filterButton.Image = ((System.Drawing.Image)(resources.GetObject("_filterButton.Image")));
			this._filterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._filterButton.Name = "_filterButton";
			this._filterButton.Size = new System.Drawing.Size(56, 22);
			this._filterButton.Text = "&Filters";
			this._filterButton.Click += new System.EventHandler(this._filterButton_Click);
			// 
			// _resetButton
			// 
			this._resetButton.Image = ((System.Drawing.Image)(resources.GetObject("_resetButton.Image")));
			this._resetButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._resetButton.Name = "_resetButton";
			this._resetButton.Size = new System.Drawing.Size(55, 22);
			this._resetButton.Text = "&Reset";
			this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
			// 
			// S2SActiveConnectionList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ContextualToolStrip = this.toolStrip1;
			this.Controls.Add(this.ConnectionListView);
			this.Controls.Add(this.toolStrip1);
			this.Name = "S2SActiveConnectionList";
			this.Size = new System.Drawing.Size(577, 390);
			this.S2SConnectionMenu.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Updates the enabled state of the commands for the current selection.
		/// </summary>
		protected override void OnContextChanged()
		{
			// Reset works on any number of selected rows, while Properties needs exactly one. With
			// two rows selected, reset is enabled, Properties is disabled and the base is given
			// false.
			bool RunningTasks = (ConnectionListView.SelectedItems.Count > 0);
			bool OneTaskSelected = (ConnectionListView.SelectedItems.Count == 1);

			_resetButton.Enabled = ResetMenuItem.Enabled = RunningTasks;
			PropertiesMenuItem.Enabled = OneTaskSelected;
			base.OnContextChanged(new ContextChangedEventArgs(OneTaskSelected));
		}

		protected override void OnGetData(EventArgs e)
		{
			base.OnGetData(e);

			// A new manager is built on every load from the Session of the context node, which
			// must be an S2SActiveConnectionsTreeNode for the cast to succeed.
			_s2sManager = new S2SConnectionManager(((S2SActiveConnectionsTreeNode)this.ContextNode).Session);

			_allConnections = _s2sManager.GetS2SConnections();

			// Details are fetched for every group here, in the data step, so that binding and
			// ConnectionListViewItem.Refresh only read state that is already loaded.
			foreach (S2SDomainPairConnectionGroup connGrp in _allConnections)
				connGrp.GetDetails();

			_s2sConfigMgr = _s2sManager.ConfigurationManager;
		}

		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind(e);
			// The permission notice does not stop binding. UpdateConnections still runs with
			// whatever was fetched, and shows the placeholder row when the collection is null or
			// empty.
			if (!_s2sManager.CanEnumerateConnections)
			{
				MessageHandler.ShowInformation("You do not have permission to view S2S Connections.");
			}
			UpdateConnections(_allConnections);
		}

		#endregion

		//Property to get the list of connections in the data grid view
		public S2SConnectionCollection S2SConnections
		{
			get { return _allConnections; }
		}

		#region Update Method

		/// <summary>
		/// Called to update the ListView, displaying the connections that are provided.
		/// Exceptions to this method are handled at a higher level.
		/// </summary>
		/// <param name="connections">The connections to display</param>
		private void UpdateConnections(S2SConnectionCollection connections)
		{
			try
			{
				//Must do this manually, since it is run within a thread
				this.Cursor = Cursors.WaitCursor;
				// BeginUpdate is paired with EndUpdate in the finally block, so repainting resumes
				// and the cursor is restored even if building an item throws.
				this.ConnectionListView.BeginUpdate();
				this.ConnectionListView.Items.Clear();

				if (connections != null && connections.Count > 0)
				{
					foreach(S2SDomainPairConnectionGroup grp in connections)
					{
						// Unassigned groups are skipped. If every group is Unassigned, the list
						// ends up empty and enabled, with no placeholder row.
						if (grp.State != S2SDomainPairConnectionGroupState.Unassigned)
						{
							ConnectionListView.Items.Add(new ConnectionListViewItem(grp));
						}
					}
					ConnectionListView.Enabled = true;
				}
				else
				{
					// The placeholder is a plain ListViewItem rather than a
					// ConnectionListViewItem, and disabling the list keeps the user from selecting
					// or acting on it.
					ConnectionListView.Items.Add(new ListViewItem("No Active S2S connections"));
					ConnectionListView.Enabled = false;
				}
				//Name column by default
				_listViewColumnSorter.SortColumn = 1;
				_listViewColumnSorter.Order = SortOrder.Ascending;
				this.ConnectionListView.Sort();
			}
			finally
			{
				this.ConnectionListView.EndUpdate();
				this.Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Event Handlers
		private void ConnectionListView_DoubleClick(object sender, EventArgs e)
		{
			this.ShowPropertiesDialog();
		}

		private void ConnectionListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnContextChanged();
		}

		private void PropertiesMenuItem_Click(object sender, EventArgs e)
		{
			ShowPropertiesDialog();
		}
		#endregion

		#region ListView Item

		/// <summary>
		/// Represents a single Connection Item within the ListView.
		/// </summary>
		public class ConnectionListViewItem : ListViewItem
		{
			#region Properties

			/// <summary>
			/// The connection object represented by this item.
			/// </summary>
			private S2SDomainPairConnectionGroup _connection;

			/// <summary>
			/// Get accessor for the connection property.
			/// </summary>
			public S2SDomainPairConnectionGroup Connection
			{
				get { return _connection; }
			}

			#endregion

			/// <summary>
			/// Constructs a item to be displayed within a ListView which represents a
			/// given connection.
			/// </summary>
			/// <param name="connection">The connection object to construct an item for.</param>
			public ConnectionListViewItem(S2SDomainPairConnectionGroup connection)
				: base(connection.Id, 0)
			{
				// The field must be set before Refresh reads it. The base constructor shows
				// connection.Id with image index 0, and Refresh then replaces that text with the
				// local domain.
				this._connection = connection;
				Refresh();
			}

			#region Refresh Method

			/// <summary>
			/// Called to refresh the contents of the list view item with the correct
			/// properties from the object that it represents.
			/// </summary>
			public void Refresh()
			{
				ListViewItem.ListViewSubItemCollection items = this.SubItems;
				// Clearing and re-adding keeps the subitems in column order: Text fills column 0,
				// then remote domain and the friendly state name fill columns 1 and 2. Repeated
				// calls therefore rebuild the row instead of appending more subitems.
				items.Clear();
				// A null domain on either side is shown as "Unknown" instead of calling ToString
				// on it.
				this.Text = (_connection.LocalDomain == null ? "Unknown" : _connection.LocalDomain.ToString());
				items.Add(new ListViewSubItem(this, (_connection.RemoteDomain == null ? "Unknown" : _connection.RemoteDomain.ToString())));
				items.Add(new ListViewSubItem(this, S2SEnumHelper.GetFriendlyName(_connection.State)));
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Prompts the user to reset the selected connections.
		/// </summary>
		public void Reset()
		{
			// Delete, the toolbar button and the menu item all land here, and with nothing
			// selected the call does nothing.
			if (this.ConnectionListView.SelectedItems.Count == 0)
				return;

			try
			{
				// Pluralises the prompt and caption: one selected row gives "connection", three
				// give "connections".
				string add = (ConnectionListView.SelectedItems.Count > 1 ? "s" : string.Empty);

				if (MessageBox.Show(this, string.Format("Are you sure sure you want to reset the selected connection{0}?", add),
					string.Format("Reset Connection{0}", add), MessageBoxButtons.YesNo)
					== DialogResult.Yes)
				{
					// Connections are reset one by one. An exception from any of them ends the
					// loop, the catch reports it, and the reload below is skipped.
					foreach (ConnectionListViewItem item in this.ConnectionListView.SelectedItems)
					{
						if (item != null)
							item.Connection.Reset();
					}

					// Reloads so the list shows the states after the reset.
					DataBindAsync(true);
				}
			}
			catch (Exception e)
			{
				MessageHandler.ShowError("Unable to reset the connection(s).", e);
			}
		}

		#region Context Menu Handlers

		private void ResetMenuItem_Click(object sender, EventArgs e)
		{
			this.Reset();
		}
		#endregion

		/// <summary>
		/// Shows a properties dialog for the selected connection.
		/// </summary>
		public override void ShowPropertiesDialog()
		{
			try
			{
				ConnectionListViewItem item = (ConnectionListViewItem)
					this.ConnectionListView.SelectedItems[0];
				if (item != null)
					using (PropertyDialog dialog =
						PropertyDialog.GetServerToServerConnectionProperties(item.Connection))
					{
						dialog.ShowDialog();
						// After the dialog closes, the row is rebuilt from its connection object
						// so that any change the dialog made to it is displayed.
						item.Refresh();
					}
			}
			catch (Exception e)
			{
				MessageHandler.ShowError("Unable to view the connection properties.", e);
			}
		}

		private void ConnectionListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (e.Column == _listViewColumnSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (_listViewColumnSorter.Order == SortOrder.Ascending)
				{
					_listViewColumnSorter.Order = SortOrder.Descending;
				}	else {
					_listViewColumnSorter.Order = SortOrder.Ascending;
				}
			}	else {
				// Set the column number that is to be sorted; default to ascending.
				_listViewColumnSorter.SortColumn = e.Column;
				_listViewColumnSorter.Order = SortOrder.Ascending;
			}
			// Perform the sort with these new sort options.
			this.ConnectionListView.Sort();
		}

		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The IsDataBinding check keeps the menu from starting a second reload while one is
			// already in progress.
			if (!this.IsDataBinding)
				DataBindAsync(true);
		}

		private void _filterButton_Click(object sender, EventArgs e)
		{
			ShowFilterPropertiesDialog();
		}

		public void ShowFilterPropertiesDialog()
		{
			// The dialog edits the configuration manager kept by OnGetData. The list is reloaded
			// after it closes, whatever button was used to close it.
			using (PropertyDialog dialog =
				PropertyDialog.GetServerToServerFilterProperties(this._s2sConfigMgr))
			{
				dialog.ShowDialog(this);
				DataBindAsync(true);
			}

		}

		private void _resetButton_Click(object sender, EventArgs e)
		{
			Reset();
		}

		private void ConnectionListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete resets the selection, F5 reloads, and F2 or Enter open properties. Any other
			// key is ignored.
			switch(e.KeyCode)
			{
				case Keys.Delete:
					{
						Reset();
						break;
					}
				case Keys.F5:
					{
						DataBindAsync(true);
						break;
					}
				case Keys.F2:
					{
						ShowPropertiesDialog();
						break;
					}
				case Keys.Enter:
					{
						ShowPropertiesDialog();
						break;
					}
			}
		}

	}
}
