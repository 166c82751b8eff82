/*
 * Shows one page of users fetched through a user factory and lets the operator page through them,
 * filter, add, delete, inspect properties and reset passwords. Loading runs in two steps driven by
 * the base class. OnGetData takes the factory from the context tree node, builds a search
 * submission from the filter emitter, and fetches the page along with the total count and the
 * create and delete permissions. OnDataBind then fills the list view and calls OnContextChanged,
 * which enables menu items, toolbar buttons and paging buttons from the selection, the
 * permissions, the page number and the total. Paging and filter handlers change _pageNumber and
 * request a new bind, while add and delete edit the list and the cached total in place without
 * refetching.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Register;

using Raldatro.DrareTro.Administration.Client.Properties;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <exclude />
    /// <summary>
    /// Displays a paged list of the server's users.
    /// </summary>
    public class UserList : AdministrationDisplayControl
    {
        /// <summary>
        /// Record cap passed to GetUsers together with the page size and page number on every
        /// fetch.
        /// </summary>
        private const int defaultMaxRecords = 1000;
        private const int defaultPageSize = 25;
        private const int defaultPageNumber = 1;

        /// <summary>
        /// Tooltip placed on each create or delete control that OnContextChanged disables for lack
        /// of permission.
        /// </summary>
        private static readonly string _noModifications = string.Format("Modifying users through DrareTro is not supported by your user manager.{0}Please use your user manager's tools to modify users.", Environment.NewLine);

        private UserFactory _userFactory;
        private DynamicXDataEmitter _emitter;
        /// <summary>
        /// One-based page index sent to GetUsers. Paging, search and filter handlers change it
        /// before a rebind, and OnContextChanged compares it with the total to decide which paging
        /// buttons work.
        /// </summary>
        private int _pageNumber = defaultPageNumber;
        /// <summary>
        /// Total user count reported by the factory after the last fetch. addUser and
        /// deleteSelectedUsers adjust it by one per user, so the paging tests stay in step without
        /// a refetch.
        /// </summary>
        private int _usersCountDatasetTotal;

        /// <summary>
        /// Permission flags copied from the factory in OnGetData and read by OnContextChanged. Both
        /// are false until the first fetch.
        /// </summary>
        private volatile bool _canCreateUsers;
        private volatile bool _canDeleteUsers;
        
        /// <summary>
        /// Users returned for the current page. OnDataBind enumerates its Values, and a null value
        /// leaves the list empty.
        /// </summary>
        private Raldatro.DrareTro.Administration.Users.Users _currentPage;

        private System.ComponentModel.IContainer components;

        #region Properties

        /// <summary>
        /// Gets the maximum amount of records to return from the server.
        /// </summary>
        private int maxRecords
        {
            get
            {
                return defaultMaxRecords;
            }
        }

        /// <summary>
        /// Gets the page size.
        /// </summary>
        private int pageSize
        {
            get
            {
                return defaultPageSize;
            }
        }

        /// <summary>
        /// Represents the Session that will be used for this class.
        /// </summary>
        public Core.Session Session
        {
            // Session is exposed through the factory. Reading it returns the factory's
            // XMPPConnection, and assigning it replaces the factory with a new one built on that
            // session, or clears the factory on null. OnGetData may later overwrite it with the
            // tree node's factory.
            get { return UserFactory == null ? null : UserFactory.XMPPConnection; }
            set { _userFactory = value == null ? null : new UserFactory(value); }
        }

        /// <summary>
        /// Gets the user factory that was used to create the list above.
        /// </summary>
        public UserFactory UserFactory
        {
            get { return _userFactory; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserList() : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UserList(UsersTreeNode userTreeNode) : base(userTreeNode)
        {
            // The controls must exist before MainImage and OnContextChanged touch them.
            InitializeComponent();
            
            MainImage = Properties.Resources.Users___64x64;

            // Sets the initial state before any fetch: nothing is selected, both permissions are
            // false and the total is zero. So the selection-based items, the New toolbar button
            // and all four paging buttons start disabled.
            OnContextChanged();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Overridden base method for enabling/disabling the context menu,
        /// toolbar and paging buttons.
        /// </summary>
        protected override void OnContextChanged()
        {
            // Selection-dependent items are first enabled by whether anything is selected. When
            // there is a selection, they are then narrowed by permission.
            bool enabled = UsersListView.SelectedItems.Count > 0;

            PropertiesMenuItem.Enabled = DeleteMenuItem.Enabled = SetPasswordMenuItem.Enabled = _deleteButton.Enabled = _resetButton.Enabled = enabled;
            
            if (enabled)
            {
                // Password reset and the new-user menu item follow the create permission, and when
                // create is denied a tooltip explains why. NewUserMenuItem is only updated inside
                // this branch, so while nothing is selected it keeps its previous state.
                SetPasswordMenuItem.Enabled = NewUserMenuItem.Enabled = _resetButton.Enabled = _canCreateUsers;
            
                if (!_canCreateUsers)
                {
                    SetPasswordMenuItem.ToolTipText = NewUserMenuItem.ToolTipText = _resetButton.ToolTipText = _noModifications;
                }
                
                DeleteMenuItem.Enabled = _deleteButton.Enabled = _canDeleteUsers;
                
                if (!_canDeleteUsers)
                {
                    DeleteMenuItem.ToolTipText = _deleteButton.ToolTipText = _noModifications;
                }
            }
            
            // The New toolbar button depends on the create permission alone, regardless of
            // selection.
            _newButton.Enabled = _canCreateUsers;
            
            if (!_canCreateUsers)
            {
                _newButton.ToolTipText = _noModifications;
            }

            try
            {
                // On page 1, first and previous are disabled, and next and last are enabled only
                // when the total exceeds one page. On later pages, next and last need more users
                // than the pages so far. Example with 25 per page and 60 users: on page 2, 60 >
                // 50, so next stays on; on page 3, 60 > 75 is false, so it turns off.
                if (_pageNumber <= 1)
                {
                    FirstPageButton.Enabled = false;
                    PreviousPageButton.Enabled = false;

                    LastPageButton.Enabled = _usersCountDatasetTotal > pageSize;
                    NextPageButton.Enabled = _usersCountDatasetTotal > pageSize;
                }
                else
                {
                    FirstPageButton.Enabled = true;
                    PreviousPageButton.Enabled = true;

                    LastPageButton.Enabled = _usersCountDatasetTotal > (_pageNumber*pageSize);
                    NextPageButton.Enabled = _usersCountDatasetTotal > (_pageNumber*pageSize);
                }

            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to determine paging information.", ex);
            }

            // Passes whether anything is selected on to the base class's context handling.
            base.OnContextChanged(new ContextChangedEventArgs(enabled));
        }
        
        /// <summary>
        /// Shows the properties dialog for the selected list item.
        /// </summary>
        public override void ShowPropertiesDialog()
        {
            // With several items selected, only the first one's properties are shown.
            if (UsersListView.SelectedItems.Count == 0)
            {
                return;
            }

            try
            {
                ListViewItem selectedItem = UsersListView.SelectedItems[0];

                // Every item this control adds to the list is a UserListViewItem, so the cast
                // holds for them.
                UserListViewItem item = (UserListViewItem)selectedItem;

                using (PropertyDialog propDialog = PropertyDialog.GetUserProperties(_userFactory, item.User))
                {
                    propDialog.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to load the user Properties.", ex);
            }
        }

        /// <summary>
        /// Overriden OnGetData
        /// </summary>
        protected override void OnGetData(EventArgs e)
        {
            // A factory taken from a UsersTreeNode context overrides one set through Session. If
            // neither is present, the fetch throws before any server call.
            base.OnGetData(e);

            UsersTreeNode serviceTreeNode = ContextNode as UsersTreeNode;

            if (serviceTreeNode != null)
            {
                this._userFactory = serviceTreeNode.UserFactory;
            }

            if (this.UserFactory == null)
            {
                throw new Exception("Get Data Failed");
            }

            // The emitter is built once from the factory's search form and then kept. This way the
            // filter values edited in SetFilter survive later fetches and page changes.
            if (_emitter == null)
            {
                _emitter = new DynamicXDataEmitter(_userFactory.GetUserSearchForm());
            }
            
            // The current filter values are turned into a fresh submit form on each fetch.
            DataSubmit dataSubmit = _emitter.DataFormWithUpdatedValues().CreateSubmitForm();

            // The total and both permissions are read from the factory right after GetUsers and
            // cached for OnContextChanged and the paging handlers.
            _currentPage = _userFactory.GetUsers(dataSubmit, maxRecords, pageSize, _pageNumber);
            _usersCountDatasetTotal = _userFactory.TotalDatasetUserCount;
            _canCreateUsers = _userFactory.CanCreateUser;
            _canDeleteUsers = _userFactory.CanDeleteUser;
        }

        /// <summary>
        /// Overriden OnDataBind
        /// </summary>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            try
            {
                // The label shows the page number that was just fetched.
                ActivePageLabel.Text = string.Format("Page {0}", _pageNumber);

                // BeginUpdate and EndUpdate suppress redraws while the list is cleared and
                // refilled. The finally block makes sure EndUpdate and the button-state refresh
                // run even if adding an item throws.
                UsersListView.BeginUpdate();

                try
                {
                    UsersListView.Items.Clear();

                    if (_currentPage != null)
                    {
                        foreach (User user in _currentPage.Values)
                        {
                            UsersListView.Items.Add(new UserListViewItem(user));
                        }
                    }
                }
                finally
                {
                    UsersListView.EndUpdate();
                    OnContextChanged();
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to retrieve users from server.", ex);
            }
        }

        /// <summary>
        /// Checks the factory's current permission rather than the cached flag. It then opens the
        /// property dialog without an owner and reads the new User from the data source of the
        /// dialog's user page. The item is appended to the current page and the total grows by one,
        /// so a page can hold more than pageSize items until the next rebind.
        /// </summary>
        private void addUser()
        {
            try
            {
                if (!_userFactory.CanCreateUser)
                {
                    MessageBox.Show("You are not allowed to create users", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                User user;
                using (PropertyDialog propDialog = PropertyDialog.GetUserProperties(_userFactory))
                {
                    if (propDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    user =  (User)propDialog.GetPage(PropertyControl.PropertyTypes.User).DataSource;
                }

                if (user == null)
                {
                    MessageBox.Show("Unable to Create New User", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                ListViewItem newListViewItem = new UserListViewItem(user);
                UsersListView.Items.Add(newListViewItem);

                // Clearing the selection first leaves the new item as the only selected one.
                UsersListView.SelectedItems.Clear();
                _usersCountDatasetTotal += 1;

                newListViewItem.EnsureVisible();
                newListViewItem.Selected = true;
                newListViewItem.Focused = true;
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to create the new user.", ex);
            }
        }

        private void validatePagingData()
        {
        }

        /// <summary>
        /// The filter dialog edits the shared emitter. On OK, the list restarts at page 1 because
        /// the filtered total may no longer reach the current page.
        /// </summary>
        private void SetFilter()
        {
            using (PropertyDialog propDialog = PropertyDialog.GetFilterProperties(_emitter,"User Filter Properties"))
            {
                if (propDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _pageNumber = 1;
                    DataBindAsync(true);
                }
            }
        }

        private void SetPasswordMenuItem_Click(object sender, EventArgs e)
        {
            SetPassword();
        }

        private void SetPassword()
        {
            if (UsersListView.SelectedItems.Count == 0)
            {
                return;
            }

            // The request carries only the user-name part of the first selected user's address
            // plus the new password, and is sent over the factory's connection. A failure is
            // reported only if Send throws.
            ResetPassword rpSetPassword = new ResetPassword();

            if (rpSetPassword.ShowDialog(this) == DialogResult.OK)
            {
                string user = ((UserListViewItem)UsersListView.SelectedItems[0]).User.JabberID.UserName;
                RegisterChangePasswordRequest changePassTask = new RegisterChangePasswordRequest();
                changePassTask.Username = user;
                changePassTask.Password = rpSetPassword.Password;

                rpSetPassword.Dispose();

                try
                {
                    this.UserFactory.XMPPConnection.Send(changePassTask);
                }
                catch (Exception ex)
                {
                    MessageHandler.ShowError("Unable to set the user's password", ex);
                }
            }
        }

        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            deleteSelectedUsers();
        }

        private void NewUserMenuItem_Click(object sender, EventArgs e)
        {
            addUser();
        }

        private void PropertiesMenuItem_Click(object sender, EventArgs e)
        {
            ShowPropertiesDialog();
        }

        /// <summary>
        /// Runs on every selection change, so menu and button state track the selection.
        /// </summary>
        private void UsersListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                OnContextChanged();
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to modify the context menu.", ex);
            }
        }

        private void UsersListView_DoubleClick(object sender, EventArgs e)
        {
            ShowPropertiesDialog();
        }

        private void SearchLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Search restarts at page 1 using the emitter's current filter values.
            _pageNumber = 1;
            DataBindAsync(true);
        }

        private void AddUserLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            addUser();
        }

        private void FirstPageButton_Click(object sender, EventArgs e)
        {
            validatePagingData();

            try
            {
                // Jumping to the first page is a no-op when already there, which avoids a needless
                // refetch.
                if (_pageNumber > 1)
                {
                    _pageNumber = 1;
                    DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to jump to the start of the list.", ex);
            }
        }

        private void PreviousPageButton_Click(object sender, EventArgs e)
        {
            validatePagingData();

            try
            {
                if (_pageNumber > 1)
                {
                    _pageNumber--;
                    DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to jump to the previous page.", ex);
            }
        }

        private void NextPageButton_Click(object sender, EventArgs e)
        {
            validatePagingData();

            try
            {
                // Uses the same test that enables the next button in OnContextChanged. Example
                // with 25 per page and 50 users on page 2: 50 > 50 is false, so nothing happens.
                if (_usersCountDatasetTotal > pageSize * _pageNumber)
                {
                    _pageNumber++;
                    DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to jump to the next page.", ex);
            }
        }

        private void LastPageButton_Click(object sender, EventArgs e)
        {
            validatePagingData();

            try
            {
                if (_usersCountDatasetTotal > pageSize * _pageNumber)
                {
                    // The last page is the total divided by the page size and rounded up, computed
                    // in decimal so integer division cannot truncate it. Example: 60 users at 25
                    // per page gives ceil(2.4) = 3, while 50 users gives exactly 2.
                    _pageNumber = Convert.ToInt32(Math.Ceiling((decimal)_usersCountDatasetTotal / pageSize));
                    DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to jump to the end of the list.", ex);
            }
        }

        private void UserList_Load(object sender, EventArgs e)
        {
        }

        private void UsersListView_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete removes the selected users, and Return or F2 opens properties. F5 rebinds
            // through DataBind rather than DataBindAsync and keeps the current page.
            if (e.KeyCode == Keys.Delete)
            {
                deleteSelectedUsers();
            }
            else if (e.KeyCode == Keys.Return)
            {
                ShowPropertiesDialog();
            }
            else if (e.KeyCode == Keys.F5)
            {
                DataBind(true);
            }
            else if (e.KeyCode == Keys.F2)
            {
                ShowPropertiesDialog();
            }
        }

        /// <summary>
        /// Asks once per selected user. Yes deletes that user, No skips it, and Cancel returns at
        /// once. Removal from the list happens only after the loop, so an early return on Cancel or
        /// NotSupportedException skips it.
        /// </summary>
        private void deleteSelectedUsers()
        {
            try
            {
                if (!_userFactory.CanDeleteUser)
                {
                    MessageBox.Show("You are not allowed to delete users", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Deleted items are collected here and removed after the loop, because removing
                // them while SelectedItems is being enumerated would change that collection.
                ArrayList deletedUserItems = new ArrayList();

                foreach (ListViewItem selectedItem in UsersListView.SelectedItems)
                {
                    UserListViewItem userListViewItem = (UserListViewItem)selectedItem;

                    string message = string.Format("Are you sure you wish to delete the user '{0}'?", userListViewItem.User.JabberID.ToString());

                    DialogResult result = MessageBox.Show(message, "Delete User", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        try
                        {
                            _userFactory.DeleteUser(userListViewItem.User);
                            deletedUserItems.Add(selectedItem);
                        }
                        catch (NotSupportedException)
                        {
                            MessageHandler.ShowError("Unable to delete the user. Either you do not have permission, or the server does not support it.");
                            return;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format("Unable to Delete User: '{0}' For Reason '{1}'", userListViewItem.User.JabberID.ToString(), ex.Message), "Delete Failure", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }

                UsersListView.BeginUpdate();

                try
                {
                    foreach (ListViewItem deletedItem in deletedUserItems)
                    {
                        this.UsersListView.Items.Remove(deletedItem);
                        // Each removal lowers the cached total by one, so the paging tests account
                        // for the deletion.
                        _usersCountDatasetTotal -= 1;
                    }
                }
                finally
                {
                    UsersListView.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable tot delete the user.", ex);
            }
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refresh is ignored while a bind is already running, and it keeps the current page
            // number.
            if (!IsDataBinding)
            {
                DataBindAsync(true);
            }
        }

        private void _newButton_Click(object sender, System.EventArgs e)
        {
            addUser();
        }

        private void _deleteButton_Click(object sender, System.EventArgs e)
        {
            deleteSelectedUsers();
        }

        private void _resetButton_Click(object sender, System.EventArgs e)
        {
            SetPassword();
        }

        private void _filterButton_Click(object sender, System.EventArgs e)
        {
            this.SetFilter();
        }
        #endregion

        #region designer code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, which owns the image list and the
            // context menu, before the base class disposes the control.
            if (disposing)
            {
                if (components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserList));
            this.UsersImageList = new System.Windows.Forms.ImageList(this.components);
            this.UsersListView = new System.Windows.Forms.ListView();
            this.NameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.JabberIdColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.UserContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.NewUserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SetPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PreviousPageButton = new System.Windows.Forms.Button();
            this.NextPageButton = new System.Windows.Forms.Button();
            this.PageNavigationPanel = new System.Windows.Forms.Panel();
            this.ActivePageLabel = new System.Windows.Forms.Label();
            this.FirstPageButton = new System.Windows.Forms.Button();
            this.LastPageButton = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._newButton = new System.Windows.Forms.ToolStripButton();
            this._deleteButton = new System.Windows.Forms.ToolStripButton();
            this._resetButton = new System.Windows.Forms.ToolStripButton();
            this._filterButton = new System.Windows.Forms.ToolStripButton();
            this.UserContextMenuStrip.SuspendLayout();
            this.PageNavigationPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UsersImageList
            // 
            this.UsersImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("UsersImageList.ImageStream")));
            this.UsersImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.UsersImageList.Images.SetKeyName(0, "");
            // 
            // UsersListView
            // 
            this.UsersListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.UsersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.NameColumnHeader,
                                                                                            this.JabberIdColumnHeader});
            this.UsersListView.ContextMenuStrip = this.UserContextMenuStrip;
            this.UsersListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UsersListView.FullRowSelect = true;
            this.UsersListView.Location = new System.Drawing.Point(0, 0);
            this.UsersListView.Name = "UsersListView";
            this.UsersListView.Size = new System.Drawing.Size(742, 405);
            this.UsersListView.SmallImageList = this.UsersImageList;
            this.UsersListView.TabIndex = 18;
            this.UsersListView.UseCompatibleStateImageBehavior = false;
            this.UsersListView.View = System.Windows.Forms.View.Details;
            this.UsersListView.DoubleClick += new System.EventHandler(this.UsersListView_DoubleClick);
            this.UsersListView.SelectedIndexChanged += new System.EventHandler(this.UsersListView_SelectedIndexChanged);
            this.UsersListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.UsersListView_KeyUp);
            // 
            // NameColumnHeader
            // 
            this.NameColumnHeader.Text = "Name";
            this.NameColumnHeader.Width = 174;
            // 
            // JabberIdColumnHeader
            // 
            this.JabberIdColumnHeader.Text = "Address";
            this.JabberIdColumnHeader.Width = 298;
            // 
            // UserContextMenuStrip
            // 
            this.UserContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                                                  this.NewUserMenuItem,
                                                                                                  this.SetPasswordMenuItem,
                                                                                                  this.DeleteMenuItem,
                                                                                                  this.ToolStripSeparator1,
                                                                                                  this.refreshToolStripMenuItem,
                                                                                                  this.PropertiesMenuItem});
            this.UserContextMenuStrip.Name = "UserContextMenuStrip";
            this.UserContextMenuStrip.Size = new System.Drawing.Size(163, 142);
            // 
            // NewUserMenuItem
            // 
            this.NewUserMenuItem.Name = "NewUserMenuItem";
            this.NewUserMenuItem.Size = new System.Drawing.Size(162, 22);
            this.NewUserMenuItem.Text = "&New User";
            this.NewUserMenuItem.Click += new System.EventHandler(this.NewUserMenuItem_Click);
            // 
            // SetPasswordMenuItem
            // 
            this.SetPasswordMenuItem.Name = "SetPasswordMenuItem";
            this.SetPasswordMenuItem.Size = new System.Drawing.Size(162, 22);
            this.SetPasswordMenuItem.Text = "Reset &Password";
            this.SetPasswordMenuItem.Click += new System.EventHandler(this.SetPasswordMenuItem_Click);
            // 
            // DeleteMenuItem
            // 
            this.DeleteMenuItem.Name = "DeleteMenuItem";
            this.DeleteMenuItem.Size = new System.Drawing.Size(162, 22);
            this.DeleteMenuItem.Text = "&Delete";
            this.DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenuItem_Click);
            // 
            // ToolStripSeparator1
            // 
            this.ToolStripSeparator1.Name = "ToolStripSeparator1";
            this.ToolStripSeparator1.Size = new System.Drawing.Size(159, 6);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.refreshToolStripMenuItem.Text = "R&efresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // PropertiesMenuItem
            // 
            this.PropertiesMenuItem.Name = "PropertiesMenuItem";
            this.PropertiesMenuItem.Size = new System.Drawing.Size(162, 22);
            this.PropertiesMenuItem.Text = "P&roperties";
            this.PropertiesMenuItem.Click += new System.EventHandler(this.PropertiesMenuItem_Click);
            // 
            // PreviousPageButton
            // 
            this.PreviousPageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PreviousPageButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.PreviousPageButton.Location = new System.Drawing.Point(67, 10);
            this.PreviousPageButton.Name = "PreviousPageButton";
            this.PreviousPageButton.Size = new System.Drawing.Size(40, 23);
            this.PreviousPageButton.TabIndex = 0;
            this.PreviousPageButton.Text = "<<";
            this.PreviousPageButton.Click += new System.EventHandler(this.PreviousPageButton_Click);
            // 
            // NextPageButton
            // 
            this.NextPageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.NextPageButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.NextPageButton.Location = new System.Drawing.Point(640, 10);
            this.NextPageButton.Name = "NextPageButton";
            this.NextPageButton.Size = new System.Drawing.Size(40, 23);
            this.NextPageButton.TabIndex = 0;
            this.NextPageButton.Text = ">>";
            this.NextPageButton.Click += new System.EventHandler(this.NextPageButton_Click);
            // 
            // PageNavigationPanel
            // 
            this.PageNavigationPanel.BackColor = System.Drawing.Color.Transparent;
            this.PageNavigationPanel.Controls.Add(this.ActivePageLabel);
            this.PageNavigationPanel.Controls.Add(this.FirstPageButton);
            this.PageNavigationPanel.Controls.Add(this.LastPageButton);
            this.PageNavigationPanel.Controls.Add(this.PreviousPageButton);
            this.PageNavigationPanel.Controls.Add(this.NextPageButton);
            this.PageNavigationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PageNavigationPanel.Location = new System.Drawing.Point(0, 405);
            this.PageNavigationPanel.Name = "PageNavigationPanel";
            this.PageNavigationPanel.Size = new System.Drawing.Size(742, 36);
            this.PageNavigationPanel.TabIndex = 17;
            // 
            // ActivePageLabel
            // 
            this.ActivePageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ActivePageLabel.BackColor = System.Drawing.Color.Transparent;
            this.ActivePageLabel.Location = new System.Drawing.Point(113, 13);
            this.ActivePageLabel.Name = "ActivePageLabel";
            this.ActivePageLabel.Size = new System.Drawing.Size(524, 22);
            this.ActivePageLabel.TabIndex = 6;
            this.ActivePageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FirstPageButton
            // 
            this.FirstPageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.FirstPageButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.FirstPageButton.Location = new System.Drawing.Point(6, 10);
            this.FirstPageButton.Name = "FirstPageButton";
            this.FirstPageButton.Size = new System.Drawing.Size(40, 23);
            this.FirstPageButton.TabIndex = 0;
            this.FirstPageButton.Text = "|<";
            this.FirstPageButton.Click += new System.EventHandler(this.FirstPageButton_Click);
            // 
            // LastPageButton
            // 
            this.LastPageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.LastPageButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LastPageButton.Location = new System.Drawing.Point(699, 10);
            this.LastPageButton.Name = "LastPageButton";
            this.LastPageButton.Size = new System.Drawing.Size(40, 23);
            this.LastPageButton.TabIndex = 0;
            this.LastPageButton.Text = ">|";
            this.LastPageButton.Click += new System.EventHandler(this.LastPageButton_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                                         this._newButton,
                                                                                         this._deleteButton,
                                                                                         this._resetButton,
                                                                                         this._filterButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(742, 25);
            this.toolStrip1.TabIndex = 21;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Visible = false;
            // 
            // _newButton
            // 
            this._newButton.Image = ((System.Drawing.Image)(resources.GetObject("_newButton.Image")));
            this._newButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._newButton.Name = "_newButton";
            this._newButton.Size = new System.Drawing.Size(48, 22);
            this._newButton.Text = "&New";
            this._newButton.Click += new System.EventHandler(this._newButton_Click);
            // 
            // _deleteButton
            // 
            this._deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("_deleteButton.Image")));
            this._deleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(58, 22);
            this._deleteButton.Text = "&Delete";
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // _resetButton
            // 
            this._resetButton.Image = ((System.Drawing.Image)(resources.GetObject("_resetButton.Image")));
            this._resetButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._resetButton.Name = "_resetButton";
            this._resetButton.Size = new System.Drawing.Size(104, 22);
            this._resetButton.Text = "Reset &Password";
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // _filterButton
            // 
            this._filterButton.Image = ((System.Drawing.Image)(resources.GetObject("_filterButton.Image")));
            this._filterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._filterButton.Name = "_filterButton";
            this._filterButton.Size = new System.Drawing.Size(51, 22);
            this._filterButton.Text = "&Filter";
            this._filterButton.Click += new System.EventHandler(this._filterButton_Click);
            // 
            // UserList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextualToolStrip = this.toolStrip1;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.UsersListView);
            this.Controls.Add(this.PageNavigationPanel);
            this.Name = "UserList";
            this.Size = new System.Drawing.Size(742, 441);
            this.Load += new System.EventHandler(this.UserList_Load);
            this.UserContextMenuStrip.ResumeLayout(false);
            this.PageNavigationPanel.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

#endregion



#endregion


        /// <summary>
        /// Controls created in InitializeComponent. UsersListView only ever receives
        /// UserListViewItem entries from this control, and the handlers above cast to that type
        /// without checking.
        /// </summary>
        internal System.Windows.Forms.ImageList UsersImageList;
        internal System.Windows.Forms.ListView UsersListView;
        internal System.Windows.Forms.ColumnHeader NameColumnHeader;
        internal System.Windows.Forms.ColumnHeader JabberIdColumnHeader;
        internal System.Windows.Forms.Button PreviousPageButton;
        internal System.Windows.Forms.Button NextPageButton;
        internal System.Windows.Forms.Panel PageNavigationPanel;
        internal System.Windows.Forms.Button FirstPageButton;
        internal System.Windows.Forms.Button LastPageButton;
        private System.Windows.Forms.ContextMenuStrip UserContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem SetPasswordMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DeleteMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NewUserMenuItem;
        private System.Windows.Forms.ToolStripSeparator ToolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem PropertiesMenuItem;
        internal System.Windows.Forms.Label ActivePageLabel;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        /// <summary>
        /// The toolbar starts hidden and is handed to the base class as ContextualToolStrip. Its
        /// buttons call the same methods as the context menu items: addUser, deleteSelectedUsers,
        /// SetPassword and SetFilter.
        /// </summary>
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _newButton;
        private System.Windows.Forms.ToolStripButton _filterButton;
        private System.Windows.Forms.ToolStripButton _deleteButton;
        private System.Windows.Forms.ToolStripButton _resetButton;
    }
}
