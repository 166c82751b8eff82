/*
 * Lists the owners of a managed roster, both users and roles, in a one-column sortable list view,
 * and lets owners be added or deleted through dialogs and a context menu. Getting data refreshes
 * the roster and clones the global settings form. Binding then reads the EnableManagedRosters flag
 * from that clone to enable the menu and the list, and rebuilds the rows. Every add or delete,
 * whether it succeeds or fails, ends by requesting an asynchronous rebind with true. OnGetData
 * must run before OnDataBind, because binding reads the form that OnGetData stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.ManagedRosters.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
  public class ManagedRosterOwnersViewer : AdministrationDisplayControl
  {
    #region Local Members

    /// <summary>
    /// Sort state shared by column clicks and rebinding; the constructor installs it as the list's
    /// item sorter.
    /// </summary>
    private ListViewColumnSorter _sorter;
    /// <summary>
    /// Set by the hosting page, or taken from the context node on the first data fetch.
    /// </summary>
    private ManagedRoster _managedRoster;
    /// <summary>
    /// Copy of the global settings template, made in OnGetData and read in OnDataBind.
    /// </summary>
    private DataForm _form;

    #endregion //Local Members

    #region Designer

    private System.ComponentModel.IContainer components;
    internal System.Windows.Forms.ListView ManagedRosterOwnersListView;
    internal System.Windows.Forms.ColumnHeader JabberIdColumnHeader;
    internal System.Windows.Forms.ImageList ItemTypeImages;
    internal System.Windows.Forms.MenuItem mnuAddUsers;
    internal System.Windows.Forms.ContextMenu OwnerContextMenu;
    internal System.Windows.Forms.MenuItem AddMenuItem;
    internal System.Windows.Forms.MenuItem AddUsersMenuItem;
    internal System.Windows.Forms.MenuItem AddRolesMenuItem;
    internal System.Windows.Forms.MenuItem DeleteMenuItem;
    internal System.Windows.Forms.MenuItem RefreshMenuItem;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    } //Dispose

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagedRosterOwnersViewer));
      this.ManagedRosterOwnersListView = new System.Windows.Forms.ListView();
      this.JabberIdColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.ItemTypeImages = new System.Windows.Forms.ImageList(this.components);
      this.mnuAddUsers = new System.Windows.Forms.MenuItem();
      this.OwnerContextMenu = new System.Windows.Forms.ContextMenu();
      this.AddMenuItem = new System.Windows.Forms.MenuItem();
      this.AddUsersMenuItem = new System.Windows.Forms.MenuItem();
      this.AddRolesMenuItem = new System.Windows.Forms.MenuItem();
      this.DeleteMenuItem = new System.Windows.Forms.MenuItem();
      this.RefreshMenuItem = new System.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // ManagedRosterOwnersListView
      // 
      this.ManagedRosterOwnersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.JabberIdColumnHeader});
      this.ManagedRosterOwnersListView.ContextMenu = this.OwnerContextMenu;
      this.ManagedRosterOwnersListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ManagedRosterOwnersListView.FullRowSelect = true;
      this.ManagedRosterOwnersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.ManagedRosterOwnersListView.Location = new System.Drawing.Point(0, 0);
      this.ManagedRosterOwnersListView.Name = "ManagedRosterOwnersListView";
      this.ManagedRosterOwnersListView.Size = new System.Drawing.Size(736, 368);
      this.ManagedRosterOwnersListView.SmallImageList = this.ItemTypeImages;
      this.ManagedRosterOwnersListView.TabIndex = 5;
      this.ManagedRosterOwnersListView.UseCompatibleStateImageBehavior = false;
      this.ManagedRosterOwnersListView.View = System.Windows.Forms.View.Details;
      this.ManagedRosterOwnersListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ManagedRosterOwnersListView_ColumnClick);
      // 
      // JabberIdColumnHeader
      // 
      this.JabberIdColumnHeader.Text = "Item ID";
      this.JabberIdColumnHeader.Width = 300;
      // 
      // ItemTypeImages
      // 
      this.ItemTypeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ItemTypeImages.ImageStream")));
      this.ItemTypeImages.TransparentColor = System.Drawing.Color.Transparent;
      this.ItemTypeImages.Images.SetKeyName(0, "");
      this.ItemTypeImages.Images.SetKeyName(1, "");
      this.ItemTypeImages.Images.SetKeyName(2, "");
      // 
      // mnuAddUsers
      // 
      this.mnuAddUsers.Index = -1;
      this.mnuAddUsers.Text = "&User(s)";
      // 
      // OwnerContextMenu
      // 
      this.OwnerContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        this.AddMenuItem,
        this.DeleteMenuItem,
        this.RefreshMenuItem});
      // 
      // AddMenuItem
      // 
      this.AddMenuItem.Index = 0;
      this.AddMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        this.AddUsersMenuItem,
        this.AddRolesMenuItem});
      this.AddMenuItem.Text = "&Add";
      // 
      // AddUsersMenuItem
      // 
      this.AddUsersMenuItem.Index = 0;
      this.AddUsersMenuItem.Text = "&User(s)";
      this.AddUsersMenuItem.Click += new System.EventHandler(this.AddUsersMenuItem_Click);
      // 
      // AddRolesMenuItem
      // 
      this.AddRolesMenuItem.Index = 1;
      this.AddRolesMenuItem.Text = "&Role(s)";
      this.AddRolesMenuItem.Click += new System.EventHandler(this.AddRolesMenuItem_Click);
      // 
      // DeleteMenuItem
      // 
      this.DeleteMenuItem.Index = 1;
      this.DeleteMenuItem.Text = "&Delete";
      this.DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenuItem_Click);
      // 
      // RefreshMenuItem
      // 
      this.RefreshMenuItem.Index = 2;
      this.RefreshMenuItem.Text = "R&efresh";
      this.RefreshMenuItem.Click += new System.EventHandler(this.RefreshMenuItem_Click);
      // 
      // ManagedRosterOwnersViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ManagedRosterOwnersListView);
      this.Name = "ManagedRosterOwnersViewer";
      this.Size = new System.Drawing.Size(736, 368);
      this.Resize += new System.EventHandler(this.ManagedRosterOwnersViewer_Resize);
      this.ResumeLayout(false);
    } //InitializeComponent

    #endregion //Designer

    #region Constructors

    /// <summary>
    /// With no context node, ManagedRoster has to be assigned before data is fetched, because
    /// OnGetData falls back to the context node only when the roster is null.
    /// </summary>
    public ManagedRosterOwnersViewer() : this(null) { }
    public ManagedRosterOwnersViewer(ManagedRosterOwnersNode managedRosterOwnerNode)
      : base(managedRosterOwnerNode)
    {
      InitializeComponent();

      _sorter = new ListViewColumnSorter();
      ManagedRosterOwnersListView.ListViewItemSorter = _sorter;
    } //ManagedRosterOwnersViewer

    #endregion //Constructors

    #region Event Handlers

    private void ManagedRosterOwnersViewer_Resize(object sender, EventArgs e)
    {
      // Keeps the single column just narrower than the list, so a 736-pixel list gets a 731-pixel
      // column that fills the row.
      JabberIdColumnHeader.Width = ManagedRosterOwnersListView.Width - 5;
    } //ManagedRosterOwnersViewer_Resize

    #region Context Menu

    
    private void AddUsersMenuItem_Click(object sender, EventArgs e)
    {
      AddUsers();
    } //AddUsersMenuItem_Click

    private void AddRolesMenuItem_Click(object sender, EventArgs e)
    {
      AddRoles();
    } //AddRolesMenuItem_Click

    private void DeleteMenuItem_Click(object sender, EventArgs e)
    {
      Delete();
    } //DeleteMenuItem_Click
    
    private void RefreshMenuItem_Click(object sender, EventArgs e)
    {
      Refresh();
    } //RefreshMenuItem_Click
    
    #endregion //Context Menu

    private void NewUserLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      AddUsers();
    } //NewUserLinkLabel_LinkClicked

    private void RefreshLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      Refresh();
    } //RefreshLinkLabel_LinkClicked

    private void NewRoleLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      AddRoles();
    } //NewRoleLinkLabel_LinkClicked

    private void DeleteSelectedLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      Delete();
    } //DeleteSelectedLinkLabel_LinkClicked

    private void ManagedRosterOwnersListView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Clicking the current sort column flips its order, and any other column starts ascending.
      // After a bind the sort column is 0, so clicks on the only column toggle the order.
      if (e.Column == _sorter.SortColumn)
        _sorter.Order = (_sorter.Order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
      else
      {
        _sorter.SortColumn = e.Column;
        _sorter.Order = SortOrder.Ascending;
      }
      ManagedRosterOwnersListView.Sort();
    } //ManagedRosterOwnersListView_ColumnClick

    #endregion //Event Handlers

    #region Methods

    public void AddUsers(IWin32Window owner)
    {
      try
      {
        // The dialog uses the roster factory's XMPP connection, and its validation hook rejects
        // users from other domains before they are returned.
        using (AddUserDialog addUserDialog = new AddUserDialog(ManagedRoster.ManagedRosterFactory.XMPPConnection))
        {
          addUserDialog.CustomUserValidationMethod = validateUsersToAdd;
          if (addUserDialog.ShowDialog(owner) == DialogResult.OK)
          {
            // All accepted users are created in a single call.
            ManagedRoster.CreateNewUserRosterOwners(addUserDialog.UsersToAdd);
          }
        }
      }
      catch (Exception ex)
      {
        // Errors from the dialog or from creation are shown to the user rather than rethrown, and
        // the finally block still rebinds.
        MessageHandler.ShowError("Unable to create the new owner(s).", ex);
      }
      finally
      {
        DataBindAsync(true);
      }
    } //AddUsers

    /// <summary>
    /// Accepts a user only when the JID's server part equals the connection's domain. Any other
    /// server gives false and a message naming the local domain, while success gives an empty
    /// message.
    /// </summary>
    private bool validateUsersToAdd(Raldatro.DrareTro.Base.JabberID user, out string message)
    {
      string localDomain = ManagedRoster.ManagedRosterFactory.XMPPConnection.Domain;
      if (user.Server != localDomain)
      {
        message = string.Format("You can only add users on this server's domain ({0}).", localDomain);
        return false;
      }

      message = string.Empty;
      return true;
    }

    public void AddUsers()
    {
      AddUsers(this);
    } //AddUsers

    public void AddRoles(IWin32Window owner)
    {
      try
      {
        // SelectedRoles is read only after OK, and each role becomes a separate owner. A failure
        // partway through leaves the earlier roles created before the error is shown.
        using (ManagedRosterRole managedRosterRole = new ManagedRosterRole(ManagedRoster, true))
        {
          if (managedRosterRole.ShowDialog(owner) == DialogResult.OK)
          {
            foreach (Roles.Role role in managedRosterRole.SelectedRoles)
            {
              ManagedRoster.CreateNewRoleRosterOwner(role);
            }
          }
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("Unable to create the new role(s).", ex);
      }
      finally
      {
        DataBindAsync(true);
      }
    } //AddRoles

    public void AddRoles()
    {
      AddRoles(this);
    } //AddRoles

    public void Delete(IWin32Window owner)
    {
      ICollection selectedOwners = this.ManagedRosterOwnersListView.SelectedItems;
      // An empty selection returns before the cursor or the list is touched.
      if (selectedOwners.Count == 0)
        return;

      this.Cursor = Cursors.WaitCursor;

      try
      {
        // Each selected row is cast to ManagedRosterOwnerListViewItem. The first error stops the
        // loop, so rows before it stay deleted and later rows are kept.
        foreach (ManagedRosterOwnerListViewItem ownerListViewItem in selectedOwners)
        {
          ManagedRoster.DeleteRosterOwner(ownerListViewItem.ManagedRosterOwner);
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("Unable to delete the owner(s).", ex);
      }
      finally
      {
        // The cursor is restored and the list rebound whether or not a delete failed.
        this.Cursor = Cursors.Default;
        DataBindAsync(true);
      }
    } //Delete

    public void Delete()
    {
      Delete(this);
    } //Delete
    
    #endregion //Methods

    #region Members

    public Raldatro.DrareTro.Administration.ManagedRosters.ManagedRoster ManagedRoster
    {
      get { return _managedRoster; }
      set { _managedRoster = value; }
    } //ManagedRoster

    #endregion //Members

    #region Events

    protected override void OnGetData(EventArgs e)
    {
      base.OnGetData(e);

      if (_managedRoster == null)
      {
        // Looked up only once; later fetches keep the same roster.
        _managedRoster = (ContextNode as ManagedRosterOwnersNode).ManagedRoster;
      }

      // The roster is refreshed on every fetch, even when the host supplied it.
      ManagedRoster.Refresh();

      // Holds a clone rather than the template itself; OnDataBind reads only the
      // EnableManagedRosters field from it.
      _form = (DataForm)ManagedRoster.ManagedRosterFactory.GlobalSettingsTemplate.Clone();
    } //OnGetData

    protected override void OnDataBind(EventArgs e)
    {
      base.OnDataBind(e);

      bool enableManagedRosters = ((BooleanField)_form.Fields["EnableManagedRosters"]).BoolValue;

      // When the flag is false, the list and the user, role, delete and refresh menu items are
      // disabled, but the rows are still rebuilt below.
      AddRolesMenuItem.Enabled = AddUsersMenuItem.Enabled = DeleteMenuItem.Enabled = RefreshMenuItem.Enabled = ManagedRosterOwnersListView.Enabled = enableManagedRosters;

      Cursor = Cursors.WaitCursor;
      // BeginUpdate is paired with EndUpdate in the finally block, so the list redraws once and is
      // not left suspended if building a row throws.
      ManagedRosterOwnersListView.BeginUpdate();

      try
      {
        ManagedRosterOwnersListView.Items.Clear();
        foreach (ManagedRosterOwner owner in ManagedRoster.ManagedRosterOwners)
        {
          Type ownerType = owner.GetType();
          ManagedRosterOwnerListViewItem item;
          // Exact type comparison: only owners whose runtime type is exactly
          // ManagedRosterUserOwner or ManagedRosterRoleOwner get a row. Subclasses of either, and
          // any other owner type, are skipped.
          if (typeof(ManagedRosterUserOwner).Equals(ownerType))
          {
            item = new ManagedRosterOwnerUserListViewItem(owner as ManagedRosterUserOwner);
          }
          else if (typeof(ManagedRosterRoleOwner).Equals(ownerType))
          {
            item = new ManagedRosterOwnerRoleListViewItem(owner as ManagedRosterRoleOwner);
          }
          else
            continue;

          ManagedRosterOwnersListView.Items.Add(item);
        }

        // Every rebind resets sorting to column 0 ascending, which discards any order chosen by
        // clicking.
        _sorter.SortColumn = 0;
        _sorter.Order = SortOrder.Ascending;
        ManagedRosterOwnersListView.Sort();
      }
      finally
      {
        ManagedRosterOwnersListView.EndUpdate();
        Cursor = Cursors.Default;
      }
    } //OnDataBind

    #endregion //Events
  }
}
