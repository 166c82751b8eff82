/*
 * Shows the members of a managed roster in one of two views stacked in a panel: a flat, sortable
 * list view or a roster tree, with the selected one brought to the front. OnGetData refreshes the
 * roster and takes the global settings form. OnDataBind then reads the EnableManagedRosters flag
 * from that form, enables or disables the commands, rebuilds and sorts the list, and binds the
 * tree; it relies on OnGetData having run first. The add and delete commands open dialogs or act
 * on the selection, change the roster, and then rebind. The radio buttons drive ChooseView, which
 * records the current view and raises ViewChange.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.ManagedRosters.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
  /// <summary>
  /// Control for viewing the members of a ManagedRoster.
  /// </summary>
  public partial class ManagedRosterMembersViewer : AdministrationDisplayControl
  {
    #region Private Fields

    /// <summary>
    /// Backing field for ManagedRoster; the constructors leave it null, but OnGetData and
    /// OnDataBind dereference it, so it must be assigned before data binding starts.
    /// </summary>
    private ManagedRoster _managedRoster;
    /// <summary>
    /// Installed as the list's ListViewItemSorter, so every Sort() call uses the column and order
    /// held here.
    /// </summary>
    private ListViewColumnSorter _memberColumnSorter;
    /// <summary>
    /// Set in OnGetData from the factory's global settings template; OnDataBind reads its
    /// EnableManagedRosters field.
    /// </summary>
    private DataForm _form;
    /// <summary>
    /// Written only by ChooseView; the context menu's Opening handler reads it to decide whether
    /// Delete is allowed.
    /// </summary>
    private MemberViewEnum _currentView;

    #endregion

    #region Events

    /// <summary>
    /// The view mode of this member viewer has been changed.
    /// </summary>
    public event EventHandler<EventArgs<MemberViewEnum>> ViewChange;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a new instance of the <see cref="ManagedRosterMembersViewer"/> class.
    /// </summary>
    public ManagedRosterMembersViewer()
      : this(null) { }

    /// <summary>
    /// Constructs a new instance of the <see cref="ManagedRosterMembersViewer"/> class.
    /// </summary>
    public ManagedRosterMembersViewer(ManagedRosterMembersNode managedRosterMemberNode)
      : base(managedRosterMemberNode)
    {
      // Must run first, because the lines after it use the list view and radio buttons it creates.
      InitializeComponent();

      _memberColumnSorter = new ListViewColumnSorter();

      ManagedRosterMembersListView.ListViewItemSorter = _memberColumnSorter;

      // The designer sets the subscriber radio to checked before its handler is attached, so no
      // CheckedChanged fires then; this call puts the tree in front and sets _currentView to
      // match.
      ChooseView();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the <see cref="ManagedRoster"/> to view.
    /// </summary>
    public ManagedRoster ManagedRoster
    {
      get
      {
        return _managedRoster;
      }
      internal set
      {
        _managedRoster = value;
      }
    }

    #endregion

    #region Event Overrides

    /// <summary>
    /// Downloads the member list for the managed roster.
    /// </summary>
    protected override void OnGetData(System.EventArgs e)
    {
      base.OnGetData(e);

      // Refreshes the roster so the rebuild in OnDataBind lists its current items.
      this._managedRoster.Refresh();
      this._form = (DataForm)this.ManagedRoster.ManagedRosterFactory.GlobalSettingsTemplate.Clone();
    }

    /// <summary>
    /// Sets up the view.
    /// </summary>
    protected override void OnDataBind(System.EventArgs e)
    {
      base.OnDataBind(e);

      // Looks the field up by name and casts it; a missing or non-boolean field throws here. The
      // same flag switches the five menu commands and the list view on or off together, while the
      // Add parent item and the tree are left as they are.
      bool enableManagedRosters = ((BooleanField)this._form.Fields["EnableManagedRosters"]).BoolValue;
      this.rosterGroupToolStripMenuItem.Enabled = this.roleToolStripMenuItem.Enabled = this.userToolStripMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = this.refreshToolStripMenuItem.Enabled = this.ManagedRosterMembersListView.Enabled = enableManagedRosters;              

      // Suspends painting while items are replaced; the matching EndUpdate sits in finally, so
      // painting resumes even if building an item throws.
      ManagedRosterMembersListView.BeginUpdate();

      try
      {
        if (ManagedRosterMembersListView.Items.Count > 0)
          ManagedRosterMembersListView.Items.Clear();

        // show the members of the roster
        foreach (ManagedRosterItem managedRosterItem in ManagedRoster.ManagedRosterItems)
        {
          ManagedRosterListViewItem managedRosterMember;
          Type type = managedRosterItem.GetType();

          // Compares exact types rather than using "is", so an instance of a subclass of these
          // item types falls through to the null branch and is not listed.
          if (type == typeof(ManagedRosterUserItem))
          {
            managedRosterMember = new ManagedRosterUserListViewItem((ManagedRosterUserItem)managedRosterItem);
          }
          else if (type == typeof(ManagedRosterRoleItem))
          {
            managedRosterMember = new ManagedRosterRoleListViewItem((ManagedRosterRoleItem)managedRosterItem);
          }
          else if (type == typeof(ManagedRosterChildGroupItem))
          {
            managedRosterMember =
                new ManagedRosterGroupListViewItem((ManagedRosterChildGroupItem)managedRosterItem);
          }
          else
          {
            managedRosterMember = null;
          }

          if (managedRosterMember != null)
            ManagedRosterMembersListView.Items.Add(managedRosterMember);
        }
      }
      finally
      {
        ManagedRosterMembersListView.EndUpdate();
      }

      // Re-sorting after the refill keeps whatever column and order the user last chose.
      ManagedRosterMembersListView.Sort();

      // The tree is bound from the same roster, so both views show the same membership.
      RosterTreeView.DataBindAsync(ManagedRoster);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Displays a dialog to add roles to the roster.
    /// </summary>
    /// <param name="owner">the owner window</param>
    public void AddRoles(IWin32Window owner)
    {
      try
      {
        using (ManagedRosterRole form = new ManagedRosterRole(ManagedRoster, false))
        {
          if (form.ShowDialog(owner) == DialogResult.OK)
          {
            // Roles are added one by one; if one fails, the roles created before it stay, the
            // error is shown, and the rebind in finally displays that partial result.
            foreach (Raldatro.DrareTro.Administration.Roles.Role role in form.SelectedRoles)
            {
              ManagedRoster.CreateNewRoleRosterItem(role);
            }
          }
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("Unable to add role(s).", ex);
      }
      finally
      {
        // Rebinds on OK, cancel or error alike, so the display always reflects what the roster now
        // holds.
        DataBindAsync(true);
      }
    }

    /// <summary>
    /// Displays a dialog to add roles to the roster.
    /// </summary>
    public void AddRoles()
    {
      AddRoles(this);
    }
   
    /// <summary>
    /// Displays a dialog to add users to the roster.
    /// </summary>
    /// <param name="owner">the owner window</param>
    public void AddUsers(IWin32Window owner)
    {
      try
      {
        using (AddUserDialog form = new AddUserDialog(this.ManagedRoster.ManagedRosterFactory.XMPPConnection))
        {
          // Hands the dialog a check that only accepts users on the connection's domain.
          form.CustomUserValidationMethod = validateUsersToAdd;

          if (form.ShowDialog(owner) == DialogResult.OK)
            ManagedRoster.CreateNewUserRosterItems(form.UsersToAdd);
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("Unable to add user(s).", ex);
      }
      finally
      {
        DataBindAsync(true);
      }
    }

    /// <summary>
    /// Returns false with a message naming the domain when the user's server part differs from the
    /// connection domain. The comparison is plain string equality, so case matters: a server "B"
    /// against domain "b" is rejected. On success the message is empty and the result is true.
    /// </summary>
    private bool validateUsersToAdd(JabberID user, out string message)
    {
      string domain = this.ManagedRoster.ManagedRosterFactory.XMPPConnection.Domain;
      if (user.Server != domain)
      {
        message = string.Format("You can only add users on this server's domain ({0}).", domain);
        return false;
      }

      message = string.Empty;
      return true;
    }

    /// <summary>
    /// Displays a dialog to add users to the roster.
    /// </summary>
    public void AddUsers()
    {
      AddUsers(this);
    }

    /// <summary>
    /// Displays a dialog to groups to the roster.
    /// </summary>
    /// <param name="owner">the owner window</param>
    public void AddGroups(IWin32Window owner)
    {
      try
      {
        using (ManagedRosterGroup form = new ManagedRosterGroup(ManagedRoster))
        {
          if (form.ShowDialog(owner) == DialogResult.OK)
          {
            // Each roster picked in the dialog becomes a child group of this roster.
            foreach (ManagedRoster managedRoster in form.SelectedRosters)
            {
              ManagedRoster.ChildGroups.Add(managedRoster, true);
            }
          }
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("Unable to add group(s).", ex);
      }
      finally
      {
         DataBindAsync(true);
      }
    }

    /// <summary>
    /// Displays a dialog to groups to the roster.
    /// </summary>
    public void AddGroups()
    {
      AddGroups(this);
    }

    /// <summary>
    /// Delete the selected members from the roster.
    /// </summary>
    public void Delete()
    {
      // With nothing selected it returns before changing the cursor or rebinding.
      if (ManagedRosterMembersListView.SelectedItems.Count == 0)
        return;

      Cursor = Cursors.WaitCursor;

      try
      {
        // Deletes run in selection order; the first exception ends the loop, leaving earlier
        // deletions in place. The rebind below still runs, because the exception is caught.
        foreach (ManagedRosterListViewItem managedRosterMember in ManagedRosterMembersListView.SelectedItems)
        {
          ManagedRoster.DeleteRosterItem(managedRosterMember.ManagedRosterItem);
        }
      }
      catch (Exception ex)
      {
        MessageHandler.ShowError("unable to delete the member(s).", ex);
      }
      finally
      {
        // Restored in finally so the wait cursor never sticks after a failed delete.
        Cursor = Cursors.Default;
      }

      DataBindAsync(true);
    }

    #endregion

    #region Private Methods

    private void NewUserLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!IsDataBinding)
        AddUsers();
    }

    private void NewGroupLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!IsDataBinding)
        AddGroups();
    }

    private void NewRoleLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!IsDataBinding)
        AddRoles();
    }

    private void RefreshLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!IsDataBinding)
        DataBindAsync(true);
    }

    private void DeleteSelectedLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!IsDataBinding)
        Delete();
    }

    /// <summary>
    /// Clicking the current sort column flips its order, and clicking another column sorts that
    /// column ascending. For example, column 0 ascending, click column 0 → descending; then click
    /// column 1 → column 1 ascending.
    /// </summary>
    private void ManagedRosterMembersListView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      if (e.Column == _memberColumnSorter.SortColumn)
      {
        _memberColumnSorter.Order = _memberColumnSorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
      }
      else
      {
        _memberColumnSorter.SortColumn = e.Column;
        _memberColumnSorter.Order = SortOrder.Ascending;
      }

      ManagedRosterMembersListView.Sort();
    }

    /// <summary>
    /// Each menu handler is ignored while a bind is in progress, so commands don't start against
    /// half-loaded data.
    /// </summary>
    private void refreshToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (!IsDataBinding)
        DataBindAsync(true);
    }

    private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (!IsDataBinding)
        Delete();
    }

    private void userToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (!IsDataBinding)
        AddUsers();
    }

    private void roleToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (!IsDataBinding)
        AddRoles();
    }

    private void rosterGroupToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      if (!IsDataBinding)
        AddGroups();
    }

    #endregion

    #region View Stuff

    /// <summary>
    /// Specifies the current view of the <see cref="ManagedRosterMembersViewer"/>.
    /// </summary>
    public enum MemberViewEnum { Subscriber, List }

    /// <summary>
    /// Switching views fires CheckedChanged on both radios (one unchecked, one checked), so
    /// ChooseView and ViewChange run twice for each switch.
    /// </summary>
    private void _subscriberViewRadio_CheckedChanged(object sender, System.EventArgs e)
    {
      ChooseView();
    }

    private void _listViewRadio_CheckedChanged(object sender, System.EventArgs e)
    {
      ChooseView();
    }

    /// <summary>
    /// Both views are docked to fill the same panel, so bringing one to the front hides the other.
    /// </summary>
    private void ChooseView()
    {
      if (_listViewRadio.Checked)
      {
        _currentView = MemberViewEnum.List;
        ManagedRosterMembersListView.BringToFront();
      }
      else
      {
        _currentView = MemberViewEnum.Subscriber;
        RosterTreeView.BringToFront();
      }

      OnViewChange(new EventArgs<MemberViewEnum>(_currentView));
    }

    /// <summary>
    /// Gets the current view of this control.
    /// </summary>
    public MemberViewEnum CurrentView
    {
      get { return _currentView; }
    }

    /// <summary>
    /// Raises the <see cref="ViewChange"/> event.
    /// </summary>
    /// <param name="e">Info about the event</param>
    protected virtual void OnViewChange(EventArgs<MemberViewEnum> e)
    {
      if (ViewChange != null)
        ViewChange(this, e);
    }

    /// <summary>
    /// Recomputed on every opening: in the tree view Delete is off; in the list view it is on only
    /// while at least one item is selected.
    /// </summary>
    private void membersContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (_currentView == MemberViewEnum.List)
        deleteToolStripMenuItem.Enabled = ManagedRosterMembersListView.SelectedItems.Count > 0;
      else
        deleteToolStripMenuItem.Enabled = false;
    }

    private void ManagedRosterMembersListView_Resize(object sender, System.EventArgs e)
    {
      // Keeps the single column just under the list's width, so a list 201 wide gets a column 196
      // wide.
      NameColumnHeader.Width = ManagedRosterMembersListView.Width - 5;
    }

    #endregion

  }
}
