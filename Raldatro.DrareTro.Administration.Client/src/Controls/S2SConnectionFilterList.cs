/*
 * Shows and edits the server-to-server connection filters: a default of granted or denied access,
 * plus a list of exception filters by IP address, subnet or domain name. OnGetData asks the
 * configuration manager for every filter and the current action and keeps the subset for that
 * action. OnDataBind then sets the radio buttons and fills the list through UpdateFilters. Adding,
 * editing, removing and switching the default each end with DataBindAsync(true), so the list is
 * read back from the manager instead of being patched in place. An action of Allow means access is
 * denied by default and the listed filters grant it; any other action means access is granted by
 * default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.ServerToServer;
using System.ComponentModel;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Represents a control for working with %DrareTro Server-to-Server connection filters.
    /// </summary>
    public class S2SConnectionFilterList : PropertyControl
    {
        /// <summary>
        /// List row that keeps the filter it shows, so the selection handlers can get from a
        /// selected row back to its filter.
        /// </summary>
        private class FilterListViewItem : ListViewItem
        {
            private IFilter _filter;

            /// <summary>
            /// The base constructor sets the text and image 0; Refresh then sets both again from
            /// the filter's type.
            /// </summary>
            public FilterListViewItem(IFilter filter)
                : base(filter.Value.ToString(), 0)
            {
                _filter = filter;
                Refresh();
            }

            public IFilter Filter
            {
                get { return _filter; }
            }

            public void Refresh()
            {
                Text = _filter.Value.ToString();

                // Exact type comparison, not "is", so a filter of any other type keeps image 0
                // from the constructor. Indexes 2 to 4 match the filter images keyed in
                // InitializeComponent; indexes 0 and 1 are used by the placeholder row in
                // UpdateFilters.
                if (_filter.GetType() == typeof(IPFilter))
                    ImageIndex = 2;
                else if (_filter.GetType() == typeof(IPSubnetFilter))
                    ImageIndex = 3;
                else if (_filter.GetType() == typeof(DomainNameFilter))
                    ImageIndex = 4;
            }
        }

        #region Local Variables
        /// <summary>
        /// Owns the two context menus and the image list, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.RadioButton DeniedRadioButton;
        private System.Windows.Forms.RadioButton GrantedRadioButton;
        private System.Windows.Forms.ListView ExceptionsListView;
        private System.Windows.Forms.Label ExceptionsLabel;
        private System.Windows.Forms.ColumnHeader CriteriaColumnHeader;
        private System.Windows.Forms.ContextMenuStrip FilterMenu;
        private System.Windows.Forms.ToolStripMenuItem AddFilterMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RemoveMenuItem;
        private System.Windows.Forms.ToolStripSeparator ToolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem PropertiesMenuItem;
        private System.Windows.Forms.Label label1;
        private Button _addButton;
        private Button _removeButton;
        private Button _editButton;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private ContextMenuStrip _addContextMenu;
        private ToolStripMenuItem _addIpMenu;
        private ToolStripMenuItem _addSubnetMenu;
        private ToolStripMenuItem _addDomainMenu;
        private ImageList imageList1;
        #endregion

        #region Server-to-Server Manager
        /// <summary>
        /// Null when the parameterless constructor is used; OnGetData then fetches nothing and
        /// OnDataBind disables the control.
        /// </summary>
        private S2SConfigurationManager _s2sConfigManager;
        #endregion

        #region Data Storage
        /// <summary>
        /// All Active Filters.
        /// </summary>
        private FilterCollection _allFilters;

        /// <summary>
        /// All active filters that pertain to this control.
        /// </summary>
        private FilterCollection _activeFilters;

        /// <summary>
        /// The action for which the active filters apply.
        /// </summary>
        private FilterAction _action;
        #endregion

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S2SConnectionFilterList));
            this.DeniedRadioButton = new System.Windows.Forms.RadioButton();
            this.GrantedRadioButton = new System.Windows.Forms.RadioButton();
            this.ExceptionsListView = new System.Windows.Forms.ListView();
            this.CriteriaColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.FilterMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddFilterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._addContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._addIpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._addSubnetMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._addDomainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.PropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ExceptionsLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._addButton = new System.Windows.Forms.Button();
            this._removeButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.FilterMenu.SuspendLayout();
            this._addContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // DeniedRadioButton
            // 
            this.DeniedRadioButton.AutoSize = true;
            this.DeniedRadioButton.Location = new System.Drawing.Point(209, 27);
            this.DeniedRadioButton.Name = "DeniedRadioButton";
            this.DeniedRadioButton.Size = new System.Drawing.Size(96, 17);
            this.DeniedRadioButton.TabIndex = 1;
            this.DeniedRadioButton.TabStop = true;
            this.DeniedRadioButton.Text = "De&nied access";
            this.DeniedRadioButton.UseVisualStyleBackColor = true;
            this.DeniedRadioButton.CheckedChanged += new System.EventHandler(this.DeniedRadioButton_CheckedChanged);
            // 
            // GrantedRadioButton
            // 
            this.GrantedRadioButton.AutoSize = true;
            this.GrantedRadioButton.Location = new System.Drawing.Point(209, 4);
            this.GrantedRadioButton.Name = "GrantedRadioButton";
            this.GrantedRadioButton.Size = new System.Drawing.Size(100, 17);
            this.GrantedRadioButton.TabIndex = 0;
            this.GrantedRadioButton.TabStop = true;
            this.GrantedRadioButton.Text = "G&ranted access";
            this.GrantedRadioButton.UseVisualStyleBackColor = true;
            this.GrantedRadioButton.CheckedChanged += new System.EventHandler(this.GrantedRadioButton_CheckedChanged);
            // 
            // ExceptionsListView
            // 
            this.ExceptionsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ExceptionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CriteriaColumnHeader});
            this.ExceptionsListView.ContextMenuStrip = this.FilterMenu;
            this.ExceptionsListView.FullRowSelect = true;
            this.ExceptionsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.ExceptionsListView.Location = new System.Drawing.Point(2, 65);
            this.ExceptionsListView.Name = "ExceptionsListView";
            this.ExceptionsListView.Size = new System.Drawing.Size(385, 303);
            this.ExceptionsListView.SmallImageList = this.imageList1;
            this.ExceptionsListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ExceptionsListView.TabIndex = 1;
            this.ExceptionsListView.UseCompatibleStateImageBehavior = false;
            this.ExceptionsListView.View = System.Windows.Forms.View.Details;
            this.ExceptionsListView.DoubleClick += new System.EventHandler(this.ExceptionsListView_DoubleClick);
            this.ExceptionsListView.Resize += new System.EventHandler(this.ExceptionsListView_Resize);
            this.ExceptionsListView.SelectedIndexChanged += new System.EventHandler(this.ExceptionsListView_SelectedIndexChanged);
            // 
            // CriteriaColumnHeader
            // 
            this.CriteriaColumnHeader.Text = "Criteria";
            this.CriteriaColumnHeader.Width = 245;
            // 
            // FilterMenu
            // 
            this.FilterMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddFilterMenuItem,
            this.RemoveMenuItem,
            this.ToolStripSeparator1,
            this.PropertiesMenuItem});
            this.FilterMenu.Name = "FilterMenu";
            this.FilterMenu.Size = new System.Drawing.Size(135, 76);
            this.FilterMenu.Opening += new System.ComponentModel.CancelEventHandler(this.FilterMenu_Opening);
            // 
            // AddFilterMenuItem
            // 
            this.AddFilterMenuItem.DropDown = this._addContextMenu;
            this.AddFilterMenuItem.Name = "AddFilterMenuItem";
            this.AddFilterMenuItem.Size = new System.Drawing.Size(134, 22);
            this.AddFilterMenuItem.Text = "&Add...";
            // 
            // _addContextMenu
            // 
            this._addContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addIpMenu,
            this._addSubnetMenu,
            this._addDomainMenu});
            this._addContextMenu.Name = "_addContextMenu";
            this._addContextMenu.OwnerItem = this.AddFilterMenuItem;
            this._addContextMenu.Size = new System.Drawing.Size(175, 70);
            // 
            // _addIpMenu
            // 
            this._addIpMenu.Name = "_addIpMenu";
            this._addIpMenu.Size = new System.Drawing.Size(174, 22);
            this._addIpMenu.Text = "&IP Address";
            this._addIpMenu.Click += new System.EventHandler(this._addIpMenu_Click);
            // 
            // _addSubnetMenu
            // 
            this._addSubnetMenu.Name = "_addSubnetMenu";
            this._addSubnetMenu.Size = new System.Drawing.Size(174, 22);
            this._addSubnetMenu.Text = "IP Address &Subnet";
            this._addSubnetMenu.Click += new System.EventHandler(this._addSubnetMenu_Click);
            // 
            // _addDomainMenu
            // 
            this._addDomainMenu.Name = "_addDomainMenu";
            this._addDomainMenu.Size = new System.Drawing.Size(174, 22);
            this._addDomainMenu.Text = "&Domain";
            this._addDomainMenu.Click += new System.EventHandler(this._addDomainMenu_Click);
            // 
            // RemoveMenuItem
            // 
            this.RemoveMenuItem.Name = "RemoveMenuItem";
            this.RemoveMenuItem.Size = new System.Drawing.Size(134, 22);
            this.RemoveMenuItem.Text = "&Delete";
            this.RemoveMenuItem.Click += new System.EventHandler(this.RemoveMenuItem_Click);
            // 
            // ToolStripSeparator1
            // 
            this.ToolStripSeparator1.Name = "ToolStripSeparator1";
            this.ToolStripSeparator1.Size = new System.Drawing.Size(131, 6);
            // 
            // PropertiesMenuItem
            // 
            this.PropertiesMenuItem.Name = "PropertiesMenuItem";
            this.PropertiesMenuItem.Size = new System.Drawing.Size(134, 22);
            this.PropertiesMenuItem.Text = "P&roperties";
            this.PropertiesMenuItem.Click += new System.EventHandler(this.PropertiesMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "ICS-client.png");
            this.imageList1.Images.SetKeyName(3, "group.png");
            this.imageList1.Images.SetKeyName(4, "globe.png");
            // 
            // ExceptionsLabel
            // 
            this.ExceptionsLabel.AutoSize = true;
            this.ExceptionsLabel.Location = new System.Drawing.Point(-1, 49);
            this.ExceptionsLabel.Name = "ExceptionsLabel";
            this.ExceptionsLabel.Size = new System.Drawing.Size(105, 13);
            this.ExceptionsLabel.TabIndex = 2;
            this.ExceptionsLabel.Text = "E&xcept the following:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "&By default, all computers will be:";
            // 
            // _addButton
            // 
            this._addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._addButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._addButton.Location = new System.Drawing.Point(3, 374);
            this._addButton.Name = "_addButton";
            this._addButton.Size = new System.Drawing.Size(75, 23);
            this._addButton.TabIndex = 6;
            this._addButton.Text = "A&dd...";
            this._addButton.UseVisualStyleBackColor = true;
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // _removeButton
            // 
            this._removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._removeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._removeButton.Location = new System.Drawing.Point(84, 374);
            this._removeButton.Name = "_removeButton";
            this._removeButton.Size = new System.Drawing.Size(75, 23);
            this._removeButton.TabIndex = 7;
            this._removeButton.Text = "&Delete";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _editButton
            // 
            this._editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._editButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._editButton.Location = new System.Drawing.Point(165, 374);
            this._editButton.Name = "_editButton";
            this._editButton.Size = new System.Drawing.Size(75, 23);
            this._editButton.TabIndex = 8;
            this._editButton.Text = "Edi&t...";
            this._editButton.UseVisualStyleBackColor = true;
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(187, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(187, 27);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 10;
            this.pictureBox2.TabStop = false;
            // 
            // S2SConnectionFilterList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._editButton);
            this.Controls.Add(this._removeButton);
            this.Controls.Add(this._addButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ExceptionsListView);
            this.Controls.Add(this.ExceptionsLabel);
            this.Controls.Add(this.GrantedRadioButton);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.DeniedRadioButton);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "S2SConnectionFilterList";
            this.FilterMenu.ResumeLayout(false);
            this._addContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new instance of the <see cref="S2SConnectionFilterList"/> class.
        /// </summary>
        public S2SConnectionFilterList()
            : this(null)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="S2SConnectionFilterList"/> class.
        /// </summary>
        /// <param name="s2sConfigManager">The <see cref="S2SConfigurationManager"/> to interact with the server.</param>
        public S2SConnectionFilterList(S2SConfigurationManager s2sConfigManager)
            : base(PropertyTypes.S2SFilters)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Stored after InitializeComponent, so the designer-wired handlers can run before the
            // manager is set; each of them depends on later data binding to reach a state where it
            // uses the manager.
            _s2sConfigManager = s2sConfigManager;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Performs asynchronous retrieval tasks.
        /// </summary>
        /// <param name="e">The data that is required by the <see cref="OnGetData" /> method.</param>
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            // Without enumerate permission the three data fields keep their earlier values, which
            // are null or default on first load; OnDataBind returns before reading them in that
            // case.
            if (_s2sConfigManager != null && _s2sConfigManager.CanEnumerateFilters)
            {
                // The manager returns the full collection and sets _action through the out
                // parameter. The next line keeps the subset that GetFilters returns for that
                // action; for example, with action Allow these are the grant filters listed as
                // exceptions to a denied default.
                _allFilters = _s2sConfigManager.GetFilters(out _action);
                _activeFilters = _allFilters.GetFilters(_action);
            }
        }

        /// <summary>
        /// Manages visible interface operations once retrieval has completed.
        /// </summary>
        /// <param name="e">The data that is required by the <see cref="OnDataBind" /> method.</param>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // No manager, as with the designer constructor: the control is disabled without any
            // message.
            if (_s2sConfigManager == null)
            {
                Enabled = false;
                return;
            }

            if (!_s2sConfigManager.CanEnumerateFilters)
            {
                Enabled = false;
                MessageHandler.ShowInformation("You do not have permission to view connection filters.");
                return;
            }
            else
            {
                Enabled = true;
            }

            // Setting Checked here raises both CheckedChanged handlers, but each only prompts when
            // its button disagrees with _action. With _action Allow, checking Denied fails the
            // Denied guard (_action != Allow), and Granted is unchecked, so nothing is saved.
            if (_action == FilterAction.Allow)
                DeniedRadioButton.Checked = true;
            else
                GrantedRadioButton.Checked = true;

            // _activeFilters holds only the filters for the current action, so the list shows
            // exceptions rather than the whole collection.
            UpdateFilters(_activeFilters);

            // The final enabled state follows edit permission, so a user who may view but not edit
            // still sees the list but cannot change it.
            Enabled = _s2sConfigManager.CanEditFilters;
        }
        #endregion

        /// <summary>
        /// Gets the collection of filters currently active, based on the action,
        /// that the object pertains to.
        /// </summary>
        public FilterCollection ActiveS2SFilters
        {
            // Null until OnGetData has run with enumerate permission.
            get { return _activeFilters; }
        }

        /// <summary>
        /// Gets the action for which all active filters apply.
        /// </summary>
        public FilterAction FilterAction
        {
            get { return _action; }
        }

        /// <summary>
        /// Updates the UI's list of filters.
        /// </summary>
        /// <param name="allFilters">The <see cref="FilterCollection"/> of filters to display.</param>
        private void UpdateFilters(FilterCollection allFilters)
        {
            // EndUpdate sits in the finally block so redrawing resumes even if building a row
            // throws.
            ExceptionsListView.BeginUpdate();

            try
            {
                ExceptionsListView.Items.Clear();

                if (allFilters != null && allFilters.Count > 0)
                {
                    foreach (IFilter filter in allFilters)
                    {
                        ExceptionsListView.Items.Add(new FilterListViewItem(filter));
                    }

                    ExceptionsListView.Enabled = true;
                }
                else
                {
                    // With nothing to list, a single placeholder row states the effect. Under
                    // action Allow an empty exception list means everything is denied (image 1);
                    // otherwise everything is allowed (image 0). The placeholder is a plain
                    // ListViewItem, not a FilterListViewItem, so disabling the list keeps it from
                    // being selected and then cast by removeFilter or showFilterProperties.
                    int imageIndex = 0;
                    string itemString = "No filters are defined. All connections will be allowed.";

                    if (_action == FilterAction.Allow)
                    {
                        imageIndex = 1;
                        itemString = "No filters are defined. All connections will be denied.";
                    }

                    ListViewItem noFilterItem = new ListViewItem(itemString);
                    noFilterItem.ImageIndex = imageIndex;
                    ExceptionsListView.Items.Add(noFilterItem);

                    ExceptionsListView.Enabled = false;
                }

                // Orders rows by text ascending, as set in the designer.
                ExceptionsListView.Sort();
            }
            finally
            {
                ExceptionsListView.EndUpdate();
                // Clearing the items drops the selection, so the button and menu states are reset
                // here.
                OnContextChanged();
            }
        }

        /// <summary>
        /// Removes selected filter, after prompting for confirmation.
        /// </summary>
        private void removeFilter()
        {
            // Nothing selected: no prompt and no save.
            if (ExceptionsListView.SelectedItems.Count == 0)
                return;

            // Adds a plural "s" to the prompt and title when more than one row is selected.
            string s = ExceptionsListView.SelectedItems.Count > 1 ? "s" : string.Empty;

            DialogResult result = MessageBox.Show(
                this,
                string.Format("Are you sure you want to delete the selected filter{0}?", s),
                string.Format("Delete Filter{0}", s),
                MessageBoxButtons.YesNo);

            if (result == DialogResult.Yes)
            {
                try
                {
                    // For each selected row whose filter is in the active subset, the matching
                    // instance in _allFilters is removed and the full collection is saved. This is
                    // one save per removed filter, and filters for the other action are kept.
                    foreach (FilterListViewItem flvi in ExceptionsListView.SelectedItems)
                    {
                        if (_activeFilters.Contains(flvi.Filter))
                        {
                            IFilter realFilter = findFilter(flvi.Filter);

                            if (realFilter != null)
                                _allFilters.Remove(realFilter);

                            // Action Allow is kept even when the list becomes empty, which leaves
                            // everything denied. Otherwise the action is Deny while _allFilters
                            // still has entries, or None once it is empty. Example: default
                            // granted with one deny filter; removing it leaves a count of 0, so
                            // None is saved.
                            if (_action == FilterAction.Allow)
                                _s2sConfigManager.SaveFilters(_allFilters, FilterAction.Allow);
                            else if (_allFilters.Count > 0)
                                _s2sConfigManager.SaveFilters(_allFilters, FilterAction.Deny);
                            else
                                _s2sConfigManager.SaveFilters(_allFilters, FilterAction.None);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The first failure ends the loop, so rows after the failing one are left
                    // unprocessed; a single error is shown.
                    MessageHandler.ShowError(this, "An error occurred while attempting to remove the selected filter(s).", ex);
                }

                // Rebinds even after an error, so the list shows what the manager now holds.
                DataBindAsync(true);
            }
        }

        /// <summary>
        /// Searches the project to find the real filter, which does not always equal the copy.
        /// </summary>
        /// <param name="filter">The filter copy to search on.</param>
        /// <returns>The filter from the project if a match can be found; otherwise null.</returns>
        private IFilter findFilter(IFilter filter)
        {
            // Matches on the same Action, an equal Value and the exact same runtime type, and
            // returns the first instance found in _allFilters. Returns null when none matches, and
            // removeFilter then skips the removal.
            foreach (IFilter realFilter in _allFilters)
            {
                if (filter.Action == realFilter.Action && filter.Value.Equals(realFilter.Value)
                    && filter.GetType() == realFilter.GetType())
                    return realFilter;
            }

            return null;
        }

        /// <summary>
        /// Launches filter properties if a filter is selected in the list view.
        /// </summary>
        private void showFilterProperties()
        {
            // Only a single selected row whose filter belongs to the active subset opens the
            // dialog. The false argument differs from the true passed in addFilter, where the
            // filter is a new prototype.
            if (ExceptionsListView.SelectedItems.Count == 1 &&
                _activeFilters.Contains(((FilterListViewItem)ExceptionsListView.SelectedItems[0]).Filter))
            {
                // The dialog, not this method, handles any save; an OK result only triggers a
                // reload.
                using (PropertyDialog dlg = PropertyDialog.GetServerToServerSingleFilterProperties(_s2sConfigManager, ((FilterListViewItem)ExceptionsListView.SelectedItems[0]).Filter, false))
                {
                    if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        DataBindAsync(true);
                    }
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Removes the selected filters from the list view.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void RemoveFilterLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            removeFilter();
        }

        /// <summary>
        /// Updates the UI based on the selection regarding sensitivity of controls.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void ExceptionsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes only re-evaluate which commands are enabled.
            OnContextChanged();
        }

        /// <summary>
        /// Support UI state when context changes.  Note this is called from a number of places, not just
        /// when selection changes, so it frequently is redundant with other event handlers.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            // One selected row allows edit and delete, several allow only delete, and none allow
            // neither. The same rule applies to the buttons and the matching context menu items.
            if (ExceptionsListView.SelectedItems.Count == 1)
            {
                _editButton.Enabled = true;
                _removeButton.Enabled = true;

                PropertiesMenuItem.Enabled = true;
                RemoveMenuItem.Enabled = true;
            }
            else if (ExceptionsListView.SelectedItems.Count > 1)
            {
                _editButton.Enabled = false;
                _removeButton.Enabled = true;

                PropertiesMenuItem.Enabled = false;
                RemoveMenuItem.Enabled = true;
            }
            else if (ExceptionsListView.SelectedItems.Count < 1)
            {
                _editButton.Enabled = false;
                _removeButton.Enabled = false;

                PropertiesMenuItem.Enabled = false;
                RemoveMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Launches filter properties when the link is clicked.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void FilterPropertiesLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            showFilterProperties();
        }

        /// <summary>
        /// Removes the selected filters from the list view.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void RemoveMenuItem_Click(object sender, EventArgs e)
        {
            removeFilter();
        }

        /// <summary>
        /// Launches filter properties.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void PropertiesMenuItem_Click(object sender, EventArgs e)
        {
            showFilterProperties();
        }

        /// <summary>
        /// Sets the control's state prior to showing its context menu.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void FilterMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Recomputed as the menu opens, because a right-click may have changed the selection
            // since the last update.
            OnContextChanged();
        }

        #region Active Filter Action Event Handlers
        /// <summary>
        /// Changes the action on which the collection of filters is based.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void GrantedRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only when the user checks Granted while the stored action is Allow (denied by
            // default). The programmatic set in OnDataBind never meets this condition.
            if (GrantedRadioButton.Checked && _action == FilterAction.Allow)
            {
                // The prompt gives the user a chance to cancel before anything is saved.
                DialogResult result = MessageBox.Show(
                    this,
                    "Changing this setting will dramatically affect security settings.\nAll cross domain connections will be granted by default unless you explicitly apply a filter.\n\nAre you sure you wish to proceed?",
                    "Changing Default Cross Domain Security",
                    MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        // The new action is Deny if _allFilters has any deny filters, otherwise
                        // None; either way access becomes granted by default.
                        if (_allFilters.GetFilters(FilterAction.Deny).Count > 0)
                            _s2sConfigManager.SaveFilters(_allFilters, FilterAction.Deny);
                        else
                            _s2sConfigManager.SaveFilters(_allFilters, FilterAction.None);
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.ShowError(this, "An error occurred while attempting to update this property.", ex);
                    }

                    // Reloads so _action and the list match what was saved, or what the manager
                    // still holds after an error.
                    DataBindAsync(true);
                }
                else
                {
                    // Cancelling checks Denied again. That raises the Denied handler, but its
                    // guard (_action != Allow) is false, so there is no second prompt.
                    DeniedRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Changes the action on which the collection of filters is based.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void DeniedRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The mirror of the Granted handler: it acts only when the user checks Denied while
            // the default is granted, and saves the unchanged collection with action Allow.
            if (DeniedRadioButton.Checked && _action != FilterAction.Allow)
            {
                DialogResult result = MessageBox.Show(
                    this,
                    "Changing this setting will dramatically affect security settings.\nAll cross domain connections will be denied by default unless you explicitly apply a filter.\n\nAre you sure you wish to proceed?",
                    "Changing Default Cross Domain Security",
                    MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        _s2sConfigManager.SaveFilters(_allFilters, FilterAction.Allow);
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.ShowError(this, "An error occurred while updating this property.  Please try again later.", ex);
                    }

                    // Reloads so the list switches to the Allow filters, or to the placeholder if
                    // there are none.
                    DataBindAsync(true);
                }
                else
                {
                    // Checking Granted again raises its handler, whose guard (_action == Allow) is
                    // false here, so there is no second prompt.
                    GrantedRadioButton.Checked = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Launches filter properties.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void ExceptionsListView_DoubleClick(object sender, EventArgs e)
        {
            showFilterProperties();
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        /// <param name="sender">The object that sent the event notification.</param>
        /// <param name="e">Event data.</param>
        private void RefreshLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Refresh();
        }

        private void _addButton_Click(object sender, EventArgs e)
        {
            // Opens the add menu at the button's right edge, aligned with its top.
            _addContextMenu.Show(_addButton, new System.Drawing.Point(_addButton.Width, 0));
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            removeFilter();
        }

        private void _editButton_Click(object sender, EventArgs e)
        {
            showFilterProperties();
        }

        private void _addIpMenu_Click(object sender, EventArgs e)
        {
            // Each add item passes a new, empty filter of the chosen type as the prototype for the
            // dialog.
            addFilter(new IPFilter());
        }

        private void _addSubnetMenu_Click(object sender, EventArgs e)
        {
            addFilter(new IPSubnetFilter());
        }

        private void _addDomainMenu_Click(object sender, EventArgs e)
        {
            addFilter(new DomainNameFilter());
        }

        /// <summary>
        /// Saves nothing itself; the dialog, opened with true for a new filter, does the work, and
        /// an OK result triggers a reload from the manager.
        /// </summary>
        private void addFilter(IFilter filterPrototype)
        {
            using (PropertyDialog dlg = PropertyDialog.GetServerToServerSingleFilterProperties(_s2sConfigManager, filterPrototype, true))
            {
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    DataBindAsync(true);
                }
            }
        }

        private void ExceptionsListView_Resize(object sender, EventArgs e)
        {
            // Keeps the single column filling the list, minus 5 pixels; for example, the designer
            // width of 385 gives a column of 380, which replaces the initial 245.
            ExceptionsListView.Columns[0].Width = ExceptionsListView.Width - 5;
        }
        #endregion
    }
}
