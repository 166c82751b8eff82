/*
 * Shows a details list of policies, each with a second column naming the roles it applies to, and
 * lets the user sort it and open a policy's properties. The data step builds a factory from the
 * context node's session, loads the policies and refreshes each policy's roles into _policies. The
 * bind step rebuilds the list items from that stored collection, so until data has been fetched
 * the list is simply emptied. Column clicks drive a shared column sorter. Double click, Enter and
 * the Properties menu all open one dialog for the single selected policy, and an OK result asks
 * for a fresh asynchronous bind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Lists the access policies of the session behind the context node, with who each applies to,
    /// and opens a properties dialog for the selected one.
    /// </summary>
    public class PolicyList : AdministrationDisplayControl
    {
        #region Member Fields
        /// <summary>
        /// Created anew on every data fetch from the context node's session and read back through
        /// the policyFactory property.
        /// </summary>
        private PolicyFactory _policyFactory;
        /// <summary>
        /// Filled by OnGetData and consumed by OnDataBind; it stays null until the first fetch.
        /// </summary>
        private Raldatro.DrareTro.Administration.Policies.Policies _policies;
        /// <summary>
        /// One sorter instance is kept for the control's life, so the column and order chosen by
        /// clicks persist across Sort calls.
        /// </summary>
        private ListViewColumnSorter _listViewColumnSorter;

        #endregion

        #region Designer Generated Code
        private System.ComponentModel.IContainer components;
        internal ListView PoliciesListView;
        internal ColumnHeader PoliciesColumnHeader;
        internal ColumnHeader RolesColumnHeader;
        internal ImageList PolicyImageList;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem propertiesToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the list view and menu are released
            // through the base control's disposal.
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyList));
            this.PoliciesListView = new ListView();
            this.PoliciesColumnHeader = new ColumnHeader();
            this.RolesColumnHeader = new ColumnHeader();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.refreshToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.propertiesToolStripMenuItem = new ToolStripMenuItem();
            this.PolicyImageList = new ImageList(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PoliciesListView
            // 
            this.PoliciesListView.AllowColumnReorder = true;
            this.PoliciesListView.BorderStyle = BorderStyle.None;
            this.PoliciesListView.Columns.AddRange(new ColumnHeader[] {
                this.PoliciesColumnHeader,
                this.RolesColumnHeader});
            this.PoliciesListView.ContextMenuStrip = this.contextMenuStrip1;
            this.PoliciesListView.Dock = DockStyle.Fill;
            this.PoliciesListView.FullRowSelect = true;
            this.PoliciesListView.Location = new Point(0, 0);
            this.PoliciesListView.MultiSelect = false;
            this.PoliciesListView.Name = "PoliciesListView";
            this.PoliciesListView.ShowItemToolTips = true;
            this.PoliciesListView.Size = new Size(577, 390);
            this.PoliciesListView.SmallImageList = this.PolicyImageList;
            this.PoliciesListView.Sorting = SortOrder.Ascending;
            this.PoliciesListView.TabIndex = 2;
            this.PoliciesListView.UseCompatibleStateImageBehavior = false;
            this.PoliciesListView.View = View.Details;
            this.PoliciesListView.DoubleClick += new EventHandler(this.PoliciesListView_DoubleClick);
            this.PoliciesListView.SelectedIndexChanged += new EventHandler(this.PoliciesListView_SelectedIndexChanged);
            this.PoliciesListView.KeyDown += new KeyEventHandler(this.PoliciesListView_KeyDown);
            this.PoliciesListView.ColumnClick += new ColumnClickEventHandler(this.PoliciesListView_ColumnClick);
            // 
            // PoliciesColumnHeader
            // 
            this.PoliciesColumnHeader.Text = "Policy";
            this.PoliciesColumnHeader.Width = 284;
            // 
            // RolesColumnHeader
            // 
            this.RolesColumnHeader.Text = "Security Setting";
            this.RolesColumnHeader.Width = 129;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.refreshToolStripMenuItem,
                this.toolStripSeparator1,
                this.propertiesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(135, 54);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new Size(134, 22);
            this.refreshToolStripMenuItem.Text = "R&efresh";
            this.refreshToolStripMenuItem.Click += new EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(131, 6);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new Size(134, 22);
            this.propertiesToolStripMenuItem.Text = "P&roperties";
            this.propertiesToolStripMenuItem.Click += new EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // PolicyImageList
            // 
            this.PolicyImageList.ImageStream = (ImageListStreamer)resources.GetObject("PolicyImageList.ImageStream");
            this.PolicyImageList.TransparentColor = Color.Transparent;
            this.PolicyImageList.Images.SetKeyName(0, "");
            // 
            // PolicyList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.PoliciesListView);
            this.Name = "PolicyList";
            this.Size = new Size(577, 390);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null node to the main constructor, which is enough for the designer but not for
        /// fetching data.
        /// </summary>
        public PolicyList()
            : this(null)
        {
        }

        public PolicyList(PolicyTreeNode policyNode)
            : base(policyNode)
        {
            this.InitializeComponent();
            // The sorter must be installed after InitializeComponent has created the list view it
            // is attached to.
            this._listViewColumnSorter = new ListViewColumnSorter();
            this.PoliciesListView.ListViewItemSorter = this._listViewColumnSorter;
            this.MainImage = Raldatro.DrareTro.Administration.Client.Properties.Resources.Policies___48x53;
            this.refreshToolStripMenuItem.Image = Raldatro.DrareTro.Administration.Client.Properties.Resources.Refresh;
            this.propertiesToolStripMenuItem.Image = Raldatro.DrareTro.Administration.Client.Properties.Resources.PropertiesHS;
            // Nothing is selected yet, so this starts with the Properties entry disabled and
            // reports an empty selection.
            this.OnContextChanged();
        }

        #endregion

        #region Overrides

        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            // The context node is cast to PolicyTreeNode here, so this control must be built with
            // a policy node before data is fetched; the parameterless constructor leaves it null.
            this._policyFactory = new PolicyFactory(((PolicyTreeNode)this.ContextNode).Session);
            // The property reads the field assigned on the line above, so the new factory is the
            // one used.
            this._policies = this.policyFactory.GetPolicies();

            // Roles are loaded here in the data step so that building the list items later reads
            // them without another fetch.
            foreach (Policy role in this._policies)
                role.RefreshRoles();
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
            // A null collection is allowed here because UpdatePolicies skips adding items for it.
            this.UpdatePolicies(this._policies);
        }

        #endregion

        #region Event Generation

        /// <summary>
        /// Example: with the list sorted by column 0 ascending, clicking column 0 gives descending,
        /// and clicking column 1 then gives column 1 ascending.
        /// </summary>
        private void PoliciesListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the current sort column flips its order; clicking another column sorts by
            // it ascending.
            if (e.Column == this._listViewColumnSorter.SortColumn)
            {
                if (this._listViewColumnSorter.Order == SortOrder.Ascending)
                    this._listViewColumnSorter.Order = SortOrder.Descending;
                else
                    this._listViewColumnSorter.Order = SortOrder.Ascending;
            }
            else
            {
                this._listViewColumnSorter.SortColumn = e.Column;
                this._listViewColumnSorter.Order = SortOrder.Ascending;
            }

            // Sort reorders the items using the installed sorter's current column and order.
            this.PoliciesListView.Sort();
        }

        private void PoliciesListView_DoubleClick(object sender, EventArgs e)
        {
            this.ShowPropertiesDialog();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refresh and an accepted properties dialog both use this same rebind call.
            this.DataBindAsync(true);
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowPropertiesDialog();
        }

        public override void ShowPropertiesDialog()
        {
            // Enter or a double click with no selection does nothing.
            if (this.PoliciesListView.SelectedItems.Count == 0)
                return;

            try
            {
                // Only one item can be selected, so the first selected item is the whole
                // selection.
                PolicyListViewItem item = (PolicyListViewItem)this.PoliciesListView.SelectedItems[0];

                if (item != null)
                {
                    using (PropertyDialog property = PropertyDialog.GetPolicyProperties(item.Policy))
                    {
                        // Only an OK result reloads the list; cancelling leaves it as it was.
                        if (property.ShowDialog(this) == DialogResult.OK)
                            this.DataBindAsync(true);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading the selection, building the dialog or showing it is
                // reported here instead of escaping the event handler.
                MessageHandler.ShowError("Unable to modify the policy.", e);
            }
        }

        private void PoliciesListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is treated like a double click, giving keyboard access to the properties
            // dialog.
            if (e.KeyCode == Keys.Enter)
                this.ShowPropertiesDialog();
        }

        private void PoliciesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every selection change updates the menu state and the context notification.
            this.OnContextChanged();
        }

        /// <summary>
        /// The Properties menu entry and the context-changed notification both follow whether
        /// anything is selected.
        /// </summary>
        protected override void OnContextChanged()
        {
            // MultiSelect is off, so this is true for exactly one selected item and false for
            // none.
            bool enabled = this.PoliciesListView.SelectedItems.Count > 0;

            // Control the context menu properties
            this.propertiesToolStripMenuItem.Enabled = enabled;

            this.OnContextChanged(new ContextChangedEventArgs(enabled));
        }

        #endregion

        #region Properties
        /// <summary>
        /// Only a getter exists, so the factory can be replaced only through the data step.
        /// </summary>
        private PolicyFactory policyFactory
        {
            get { return this._policyFactory; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one list item per policy and then re-sorts, all inside a single
        /// BeginUpdate/EndUpdate pair so the list repaints once.
        /// </summary>
        private void UpdatePolicies(Raldatro.DrareTro.Administration.Policies.Policies allPolicies)
        {
            this.Cursor = Cursors.WaitCursor;
            // BeginUpdate and the wait cursor are undone in the finally block so a failing policy
            // item cannot leave the list frozen or the cursor busy.
            this.PoliciesListView.BeginUpdate();
            try
            {
                // Old items are cleared first, so a rebind replaces the list rather than appending
                // to it.
                this.PoliciesListView.Items.Clear();
                if (allPolicies != null)
                {
                    foreach (Policy policy in allPolicies)
                        this.PoliciesListView.Items.Add(new PolicyListViewItem(policy));
                }
                // Rebinding always resets the sort to the first column ascending, discarding any
                // column the user picked.
                this._listViewColumnSorter.SortColumn = 0;
                this._listViewColumnSorter.Order = SortOrder.Ascending;
                this.PoliciesListView.Sort();
            }
            finally
            {
                this.PoliciesListView.EndUpdate();
                this.Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Designer Nested Items
        /// <summary>
        /// Ties each list row to its Policy so the properties dialog can be opened from a selected
        /// row.
        /// </summary>
        public class PolicyListViewItem : ListViewItem
        {
            private Policy _policy = null;

            public Policy Policy { get { return this._policy; } }

            /// <summary>
            /// The base constructor uses image index 0, the single image in PolicyImageList; its
            /// Name text is replaced by DisplayName in Refresh.
            /// </summary>
            public PolicyListViewItem(Policy policy) : base(policy.Name, 0)
            {
                this._policy = policy;
                // Filling the row here means a newly built item already shows its roles.
                this.Refresh();
            }

            /// <summary>
            /// Rebuilds the text, tooltip and the security setting column from the policy, clearing
            /// old subitems so repeated calls don't add extra columns.
            /// </summary>
            public void Refresh()
            {
                ListViewSubItemCollection subitems = this.SubItems;
                subitems.Clear();

                // The first column shows DisplayName, which overrides the Name passed to the base
                // constructor.
                this.Text = this._policy.DisplayName;
                this.ToolTipText = this._policy.Description;

                StringBuilder roles = new StringBuilder();

                // An empty role list is shown by ApplyByDefault alone, as "Everyone" or "Nobody",
                // so a policy never shows a blank security setting.
                if (this._policy.Roles.Count == 0)
                {
                    if (this._policy.ApplyByDefault)
                        roles.Append("Everyone");
                    else
                        roles.Append("Nobody");
                }
                else
                {
                    // The flag starts false so the first role name gets no leading comma; each
                    // later name is preceded by ", ", giving for roles A, B, C the text "A, B, C".
                    bool first = false;

                    foreach (Role role in this._policy.Roles)
                    {
                        if (first) roles.Append(", ");
                        else first = true;

                        roles.Append(role.Name);
                    }
                }
                // The appended subitem supplies the text shown under the Security Setting column.
                subitems.Add(new ListViewSubItem(this, roles.ToString()));
            }

        }
        #endregion

    }
}
