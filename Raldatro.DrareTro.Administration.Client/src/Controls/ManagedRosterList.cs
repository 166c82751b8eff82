/*
 * Shows the managed rosters from the factory of a ManagedRostersTreeNode as items in a details
 * list view, and runs add, delete, broadcast, properties and refresh on the selected roster from
 * the toolbar, the context menu, keys or a double click. OnGetData loads the factory and roster
 * set into fields, and OnDataBind then turns them into list items through UpdateRosterList. Each
 * action that changes data calls DataBindAsync(true) after it succeeds, so the list is rebuilt
 * from a fresh fetch and not edited in place. Selection changes go through OnContextChanged, which
 * sets which toolbar buttons are enabled and tells listeners whether a roster is selected.
 */
namespace Raldatro.DrareTro.Administration.Client.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using Raldatro.DrareTro.Administration.Client.Properties;
    using Raldatro.DrareTro.Administration.Client.Tree;
    using Raldatro.DrareTro.Administration.ManagedRosters;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;

    /// <summary>
    /// List view of the managed rosters under a ManagedRostersTreeNode, with the add, delete,
    /// broadcast and properties actions that work on the selected roster.
    /// </summary>
    public class ManagedRosterList : AdministrationDisplayControl
    {
        /// <summary>
        /// Taken from the context node in OnGetData and used by Add and Delete; it stays null until
        /// OnGetData has run once with a non-null node.
        /// </summary>
        private ManagedRosterFactory _factory;
        /// <summary>
        /// Roster set from the last fetch, which UpdateRosterList enumerates; a null value gives an
        /// empty list.
        /// </summary>
        private ManagedRosters _rosters;
        /// <summary>
        /// The column click handler and each rebind both change this sorter, so a rebind replaces
        /// whatever order the user chose.
        /// </summary>
        private ListViewColumnSorter _listViewColumnSorter;

        /// <summary>
        /// Owns the image list and the context menu built in InitializeComponent, and Dispose
        /// releases them.
        /// </summary>
        private IContainer components;
        private ImageList _managedRostersImageList;
        private ListView _managedRostersList;
        /// <summary>
        /// Column 0 holds the item text (the display name) and column 1 holds the roster Name that
        /// RosterListViewItem adds as a subitem.
        /// </summary>
        internal ColumnHeader DisplayNameColumn;
        internal ColumnHeader AddressColumn;
        private ContextMenuStrip _managedRosterContextMenu;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        /// <summary>
        /// Hidden in the designer and given to the base class as ContextualToolStrip.
        /// </summary>
        private ToolStrip _managedRosterToolStrip;
        private ToolStripButton _addToolStripItem;
        private ToolStripButton _deleteToolStripItem;
        private ToolStripButton _broadcastToolStripItem;

        public ManagedRosterList() : this(null)
        {
        }

        /// <summary>
        /// InitializeComponent has to run first, because the lines after it set up controls that it
        /// creates.
        /// </summary>
        public ManagedRosterList(ManagedRostersTreeNode rostersNode) : base(rostersNode)
        {               
            InitializeComponent();
            
            _listViewColumnSorter = new ListViewColumnSorter();
            // Once this sorter is set, each Sort call orders items by its SortColumn and Order.
            _managedRostersList.ListViewItemSorter = _listViewColumnSorter;

            // These images are set here rather than in the designer; magenta pixels are drawn as
            // transparent.
            _addToolStripItem.Image = Resources.NewDocumentHS;
            _addToolStripItem.ImageTransparentColor = Color.Magenta;
            _deleteToolStripItem.Image = Resources.delete_16x;
            _deleteToolStripItem.ImageTransparentColor = Color.Magenta;
            _broadcastToolStripItem.Image = Resources.newsroom;

            this.MainImage = Resources.Roster___64x64;
        }

        /// <summary>
        /// ContextNode is cast to ManagedRostersTreeNode, so a context node of any other type makes
        /// this method throw.
        /// </summary>
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            if (ContextNode != null)
            {
                _factory = ((ManagedRostersTreeNode)ContextNode).ManagedRosterFactory;
            } 
            
            // When ContextNode is null, _factory stays at whatever an earlier call set, so this
            // line needs a context node to have been supplied at least once.
            _rosters = _factory.GetManagedRosters();
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            UpdateRosterList();
        }

        /// <summary>
        /// The wait cursor and BeginUpdate are undone in the finally block, so the list is redrawn
        /// and the cursor restored even if building an item throws.
        /// </summary>
        private void UpdateRosterList()
        {            
            UseWaitCursor = true;
            _managedRostersList.BeginUpdate();
            try
            {
                _managedRostersList.Items.Clear();
                // A null roster set leaves the list empty instead of throwing.
                if (_rosters != null)
                {
                    foreach (ManagedRoster roster in _rosters)
                    {
                        // Each item builds its own address column and tooltip from the roster.
                        _managedRostersList.Items.Add(new RosterListViewItem(roster));
                    }
                }

                // Each rebind resets the sort to the name column, ascending, and drops any column
                // the user clicked.
                _listViewColumnSorter.SortColumn = 0;
                _listViewColumnSorter.Order = SortOrder.Ascending;
                _managedRostersList.Sort();

                // Runs after the list is rebuilt because Clear drops the selection and the toolbar
                // state has to follow it.
                OnContextChanged();
            }
            finally
            {                
                _managedRostersList.EndUpdate();
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Clicking the sorted column flips its order, and clicking another column sorts that
        /// column ascending. For example, with column 0 ascending, a click on column 1 sorts
        /// Address ascending, a second click on it sorts descending, and a click back on column 0
        /// sorts Name ascending again.
        /// </summary>
        private void _managedRostersList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == _listViewColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_listViewColumnSorter.Order == SortOrder.Ascending)
                {
                    _listViewColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    _listViewColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _listViewColumnSorter.SortColumn = e.Column;
                _listViewColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            _managedRostersList.Sort();
        }

        /// <summary>
        /// Return and F2 open properties, Delete asks to delete, and F5 rebinds; other keys are
        /// left to the list view.
        /// </summary>
        private void _managedRostersList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.F2)
            {
                ShowPropertiesDialog();
            }
            else if (e.KeyCode == Keys.Delete)
            {
                Delete();
            }
            else if (e.KeyCode == Keys.F5)
            {
                // F5 refreshes without the IsDataBinding check that the Refresh menu item makes.
                DataBindAsync(true);
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, so callers must check before they act.
        /// </summary>
        private ManagedRoster GetSelectedRoster()
        {
            if (_managedRostersList.SelectedItems.Count == 0)
            {
                return null;
            }

            // We only support one selected roster right now.
            RosterListViewItem item = _managedRostersList.SelectedItems[0] as RosterListViewItem;
            // UpdateRosterList adds only RosterListViewItem instances, so the cast gives an item
            // whose roster can be read.
            return item.Roster;
        }

        /// <summary>
        /// Gives an empty list when nothing is selected; with MultiSelect off in the designer it
        /// holds at most one roster.
        /// </summary>
        private List<ManagedRoster> GetSelectedRosters()
        {
            List<ManagedRoster> rosters = new List<ManagedRoster>();
            foreach (RosterListViewItem item in _managedRostersList.SelectedItems)
            {
                rosters.Add(item.Roster);
            }

            return rosters;
        }

        #region Toolstrip / contextmenu stuff

        /// <summary>
        /// Opens the tree node's modal create dialog with the current factory, and rebinds only on
        /// OK, so a cancelled dialog leaves the list as it is.
        /// </summary>
        public void Add()
        {
            if (ManagedRostersTreeNode.CreateManagedRosterModal(this, _factory) == DialogResult.OK)
            {
                DataBindAsync(true);
            }
        }

        /// <summary>
        /// Does nothing without a selection. Any exception from the confirmation or the delete call
        /// is shown as a permission or server error and is not rethrown.
        /// </summary>
        public void Delete()
        {
            ManagedRoster roster = GetSelectedRoster();
            if (roster == null)
            {
                return;
            }

            try
            {
                // The confirmation names both the display name and the roster name, because
                // display names may repeat.
                string message = string.Format("Are you sure you want to delete the roster: '{0} ({1})' ?", roster.DisplayName,
                    roster.Name);
                if (MessageBox.Show(this, message, "Managed Roster Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
                {                    
                    // Rebinds only once the delete call returns; if it throws, the list is left as
                    // it was and the error is shown.
                    _factory.DeleteManagedRoster(roster);
                    DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to delete managed roster. Either you do not have permission, or the server does not support it.", ex);
            }
        }

        /// <summary>
        /// Opens the broadcast dialog for the selected roster; the dialog result is not checked and
        /// the list is not rebound afterwards.
        /// </summary>
        public void BroadcastMessage()
        {
            ManagedRoster roster = GetSelectedRoster();
            if (roster == null)
            {
                return;
            }

            try
            {
                // The roster is checked before the dialog opens, because the toolbar button is
                // enabled for any selection, whatever its broadcast setting.
                if (!roster.BroadcastEnabled)
                {
                    MessageBox.Show(this, "Broadcasts are not enabled for this roster.");
                    return;
                }

                using (Forms.PropertyDialog dialog = Forms.PropertyDialog.GetRosterBroadcastProperties(roster))
                {
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to send broadcast message. You may not have the correct permissions.", ex);
            }
        }

        /// <summary>
        /// A double click with nothing selected opens no dialog, because ShowPropertiesDialog
        /// returns early.
        /// </summary>
        private void _managedRostersList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowPropertiesDialog();
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowPropertiesDialog();
        }

        /// <summary>
        /// Skips the rebind while a bind is already running, so repeated clicks do not start
        /// overlapping binds.
        /// </summary>
        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!IsDataBinding)
            {
                DataBindAsync(true);
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Add();
        }

        /// <summary>
        /// With no selection both Delete and Properties are disabled, with one selected item both
        /// are enabled, and with more than one only Delete stays enabled; New and Refresh are not
        /// changed here.
        /// </summary>
        private void _managedRosterContextMenu_Opening(object sender, CancelEventArgs e)
        {
            bool hasSelection = _managedRostersList.SelectedItems.Count > 0;
            bool hasMultiSelection = _managedRostersList.SelectedItems.Count > 1;

            // Delete needs a selection, while Properties also needs exactly one selected item.
            propertiesToolStripMenuItem.Enabled = deleteToolStripMenuItem.Enabled = hasSelection;
            if (hasSelection)
            {
                propertiesToolStripMenuItem.Enabled = !hasMultiSelection;
            }
        }

        /// <summary>
        /// The toolbar, context menu and key handlers all call the same public methods, so each
        /// action behaves the same whatever starts it.
        /// </summary>
        private void _addToolStripItem_Click(object sender, EventArgs e)
        {
            Add();
        }

        private void _deleteToolStripItem_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void _propertiesToolStripItem_Click(object sender, EventArgs e)
        {
            ShowPropertiesDialog();
        }

        #endregion			

        /// <summary>
        /// Keeps the toolbar and listeners in step each time the selection changes.
        /// </summary>
        private void _managedRostersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnContextChanged();
        }

        /// <summary>
        /// The toolbar buttons and listeners are updated together from the one selection test.
        /// </summary>
        protected override void OnContextChanged()
        {
            bool hasSelection = _managedRostersList.SelectedItems.Count > 0;
            _deleteToolStripItem.Enabled = _broadcastToolStripItem.Enabled = hasSelection;

            // Listeners receive only whether something is selected, not which roster it is.
            OnContextChanged(new ContextChangedEventArgs(hasSelection));
        }

        /// <summary>
        /// Opens the properties dialog owned by this control and rebinds only when it closes with
        /// OK; errors are shown instead of thrown.
        /// </summary>
        public override void ShowPropertiesDialog()
        {
            ManagedRoster roster = GetSelectedRoster();
            if (roster == null)
            {
                return;
            }

            try
            {
                using (Forms.PropertyDialog dialog = Forms.PropertyDialog.GetManagedRosterProperties(roster))
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        DataBindAsync(true);
                    }
                }
            }
            catch (Exception ex)            {
                MessageHandler.ShowError("Unable to modify the roster.", ex);
            }
        }

        private void _broadcastToolStripItem_Click(object sender, EventArgs e)
        {
            BroadcastMessage();
        }

        /// <summary>
        /// The components container holds the image list and context menu; the base Dispose handles
        /// the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the list, columns, context menu and hidden toolbar, sets their layout between
        /// SuspendLayout and ResumeLayout, and connects the event handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagedRosterList));
            this._managedRostersImageList = new System.Windows.Forms.ImageList(this.components);
            this._managedRostersList = new System.Windows.Forms.ListView();
            this.DisplayNameColumn = new System.Windows.Forms.ColumnHeader();
            this.AddressColumn = new System.Windows.Forms.ColumnHeader();
            this._managedRosterContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._managedRosterToolStrip = new System.Windows.Forms.ToolStrip();
            this._addToolStripItem = new System.Windows.Forms.ToolStripButton();
            this._deleteToolStripItem = new System.Windows.Forms.ToolStripButton();
            this._broadcastToolStripItem = new System.Windows.Forms.ToolStripButton();
            this._managedRosterContextMenu.SuspendLayout();
            this._managedRosterToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _managedRostersImageList
            // 
            this._managedRostersImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_managedRostersImageList.ImageStream")));
            this._managedRostersImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._managedRostersImageList.Images.SetKeyName(0, "Roster16.ico");
            // 
            // _managedRostersList
            // 
            this._managedRostersList.AllowColumnReorder = true;
            this._managedRostersList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._managedRostersList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DisplayNameColumn,
            this.AddressColumn});
            this._managedRostersList.ContextMenuStrip = this._managedRosterContextMenu;
            this._managedRostersList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._managedRostersList.FullRowSelect = true;
            this._managedRostersList.HideSelection = false;
            this._managedRostersList.Location = new System.Drawing.Point(0, 0);
            this._managedRostersList.MultiSelect = false;
            this._managedRostersList.Name = "_managedRostersList";
            this._managedRostersList.ShowItemToolTips = true;
            this._managedRostersList.Size = new System.Drawing.Size(638, 502);
            this._managedRostersList.SmallImageList = this._managedRostersImageList;
            this._managedRostersList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._managedRostersList.TabIndex = 3;
            this._managedRostersList.UseCompatibleStateImageBehavior = false;
            this._managedRostersList.View = System.Windows.Forms.View.Details;
            this._managedRostersList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._managedRostersList_MouseDoubleClick);
            this._managedRostersList.SelectedIndexChanged += new System.EventHandler(this._managedRostersList_SelectedIndexChanged);
            this._managedRostersList.KeyDown += new System.Windows.Forms.KeyEventHandler(this._managedRostersList_KeyDown);
            this._managedRostersList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._managedRostersList_ColumnClick);
            // 
            // DisplayNameColumn
            // 
            this.DisplayNameColumn.Text = "Name";
            this.DisplayNameColumn.Width = 156;
            // 
            // AddressColumn
            // 
            this.AddressColumn.Text = "Address";
            this.AddressColumn.Width = 220;
            // 
            // _managedRosterContextMenu
            // 
            this._managedRosterContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.refreshToolStripMenuItem,
            this.toolStripSeparator1,
            this.propertiesToolStripMenuItem});
            this._managedRosterContextMenu.Name = "_managedRosterContextMenu";
            this._managedRosterContextMenu.Size = new System.Drawing.Size(135, 98);
            this._managedRosterContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this._managedRosterContextMenu_Opening);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.addToolStripMenuItem.Text = "&New";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.deleteToolStripMenuItem.Text = "&Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.refreshToolStripMenuItem.Text = "R&efresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(131, 6);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.propertiesToolStripMenuItem.Text = "P&roperties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // _managedRosterToolStrip
            // 
            this._managedRosterToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addToolStripItem,
            this._deleteToolStripItem,
            this._broadcastToolStripItem});
            this._managedRosterToolStrip.Location = new System.Drawing.Point(0, 0);
            this._managedRosterToolStrip.Name = "_managedRosterToolStrip";
            this._managedRosterToolStrip.Size = new System.Drawing.Size(638, 25);
            this._managedRosterToolStrip.TabIndex = 4;
            this._managedRosterToolStrip.Text = "toolStrip1";
            this._managedRosterToolStrip.Visible = false;
            // 
            // _addToolStripItem
            // 
            this._addToolStripItem.Name = "_addToolStripItem";
            this._addToolStripItem.Size = new System.Drawing.Size(32, 22);
            this._addToolStripItem.Text = "&New";
            this._addToolStripItem.ToolTipText = "Create a new roster.";
            this._addToolStripItem.Click += new System.EventHandler(this._addToolStripItem_Click);
            // 
            // _deleteToolStripItem
            // 
            this._deleteToolStripItem.Name = "_deleteToolStripItem";
            this._deleteToolStripItem.Size = new System.Drawing.Size(42, 22);
            this._deleteToolStripItem.Text = "&Delete";
            this._deleteToolStripItem.ToolTipText = "Delete the selected roster.";
            this._deleteToolStripItem.Click += new System.EventHandler(this._deleteToolStripItem_Click);
            // 
            // _broadcastToolStripItem
            // 
            this._broadcastToolStripItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._broadcastToolStripItem.Name = "_broadcastToolStripItem";
            this._broadcastToolStripItem.Size = new System.Drawing.Size(59, 22);
            this._broadcastToolStripItem.Text = "&Broadcast";
            this._broadcastToolStripItem.ToolTipText = "Broadcast a message to the selected roster.";
            this._broadcastToolStripItem.Click += new System.EventHandler(this._broadcastToolStripItem_Click);
            // 
            // ManagedRosterList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ContextualToolStrip = this._managedRosterToolStrip;
            this.Controls.Add(this._managedRosterToolStrip);
            this.Controls.Add(this._managedRostersList);
            this.Name = "ManagedRosterList";
            this.Size = new System.Drawing.Size(638, 502);
            this._managedRosterContextMenu.ResumeLayout(false);
            this._managedRosterToolStrip.ResumeLayout(false);
            this._managedRosterToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// List item that keeps its roster: the display name is the text, the name is the address
        /// column, and a tooltip sums up the broadcast settings.
        /// </summary>
        private class RosterListViewItem : ListViewItem
        {
            /// <summary>
            /// Set once in the constructor and never replaced, so each item stays bound to the
            /// roster it was built from.
            /// </summary>
            private ManagedRoster _roster;
            public ManagedRoster Roster
            {
                get { return _roster; }
            }

            /// <summary>
            /// Image index 0 is the only image in the small image list, so every roster shows the
            /// same icon.
            /// </summary>
            public RosterListViewItem(ManagedRoster roster) : base(roster.DisplayName, 0)
            {
                _roster = roster;
                Refresh();
            }

            /// <summary>
            /// Rebuilds the subitems and tooltip from the roster. For example, a roster with
            /// display name Sales, name sales, no description, broadcast enabled, offline broadcast
            /// off and PrioritizedGroup false gets the tooltip lines "Sales (sales)", "Broadcast
            /// Enabled: Yes", "Broadcast To Offline Users: No" and "Broadcast To All Resources:
            /// Yes".
            /// </summary>
            private void Refresh()
            {
                if (this.SubItems.Count > 0)
                {
                    this.SubItems.Clear();                    
                }

                // SubItems.Clear also drops the first subitem, which holds the item text, so Text
                // is set again below after the address column is added.
                this.SubItems.Add(new ListViewSubItem(this, _roster.Name.ToString()));

                this.Text = this._roster.DisplayName;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0} ({1}){2}", _roster.DisplayName, _roster.Name, Environment.NewLine);
                // The description line is left out when the description is null or empty, so the
                // tooltip has no blank line.
                if (!string.IsNullOrEmpty(_roster.Description))
                {
                    sb.AppendFormat("{0}{1}", _roster.Description, Environment.NewLine);
                }
                sb.AppendFormat("Broadcast Enabled: {0}{1}", _roster.BroadcastEnabled ? "Yes" : "No", Environment.NewLine);
                sb.AppendFormat("Broadcast To Offline Users: {0}{1}", _roster.BroadcastOffline ? "Yes" : "No", Environment.NewLine);
                // The tooltip shows the inverse of PrioritizedGroup, so a prioritized group reads
                // "No" for all resources.
                sb.AppendFormat("Broadcast To All Resources: {0}", _roster.PrioritizedGroup ? "No" : "Yes");

                this.ToolTipText = sb.ToString();
            }
        }
    }
}
