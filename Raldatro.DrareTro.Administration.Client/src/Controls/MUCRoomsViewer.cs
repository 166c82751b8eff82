/*
 * A Windows Forms control that lists the chat rooms of one multi-user chat component and lets an
 * administrator create, destroy and inspect rooms and edit the default room configuration.
 * OnGetData reads the manager, component address and room dictionary from the context tree node
 * into _mgr, _jid and _rooms and loads each room's details; OnDataBind then rebuilds the list view
 * from _rooms. Add, Destroy and EditDefaultConfig use those three fields, so they rely on
 * OnGetData having run first. Menu items, toolbar buttons, keys and double-click all route into
 * the same few public methods.
 */
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using System.ComponentModel;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Tree = Raldatro.DrareTro.Administration.Client.Tree;
using Forms = Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Properties;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration.MultiUserChat;
using XEP0045 = Raldatro.DrareTro.Administration.MultiUserChat;
namespace Raldatro.DrareTro.Administration.Client.Controls {
    /// <summary>
    /// Displays the conference rooms of a multi-user chat component.
    /// </summary> 
	public class MUCRoomsViewer : AdministrationDisplayControl, IContextNode {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MUCRoomsViewer"/> class.
        /// </summary>
        public MUCRoomsViewer()
            : this(null) { }

        /// <summary>
        /// The sorter is created after InitializeComponent because lvChatRooms only exists once
        /// that has run. The final OnContextChanged call sets the initial command state; with no
        /// row selected, delete and properties start disabled.
        /// </summary>
        public MUCRoomsViewer(MultiUserChatComponentTreeNode mucTreeNode)
            : base(mucTreeNode) {


            InitializeComponent();
            _lvSorter = new ListViewColumnSorter();
            lvChatRooms.ListViewItemSorter = _lvSorter;
            this.MainImage = Properties.Resources.Conference64;
            OnContextChanged();
        }
        #endregion Constructors
        #region IContextNode Members

        /// <summary>
        /// isEnabled is true only when exactly one row is selected; MultiSelect is false, so that
        /// means any selection at all. The same flag goes to the delete button, both context menu
        /// items and the ContextChangedEventArgs raised to listeners, so they all agree.
        /// </summary>
        protected override void OnContextChanged() {
            bool isEnabled = (lvChatRooms.SelectedItems.Count == 1);
            _deleteButton.Enabled = deleteRoomToolStripMenuItem.Enabled = propertiesToolStripMenuItem.Enabled = isEnabled;
            this.OnContextChanged(new ContextChangedEventArgs(isEnabled));
        }

        /// <summary>
        /// Returns the first selected row, or null when nothing is selected. The cast holds because
        /// RefreshList and Add only ever insert MUCRoomListViewItem rows.
        /// </summary>
        private MUCRoomListViewItem GetSelectedRoom() {
            if (this.lvChatRooms.SelectedItems.Count > 0) {
                return (MUCRoomListViewItem)this.lvChatRooms.SelectedItems[0];
            } else {
                return null;
            }
        }

        public override void ShowPropertiesDialog() {
            MUCRoomListViewItem currentItem = this.GetSelectedRoom();
            if (currentItem == null) {
                return;
            }
            // The row's sub-items are refreshed after the dialog closes, whatever button closed
            // it, so edits made inside the dialog show up in the list.
            using (PropertyDialog d = PropertyDialog.GetMUCRoomProperties(currentItem.ChatRoom)) {
                d.ShowDialog(this);
                currentItem.UpdateSubItems();
            }
        }
        #endregion IContextNode Members
        #region AdministrationDisplayControl Members

        /// <summary>
        /// Both casts assume the context node is a MultiUserChatComponentTreeNode. Each room's
        /// GetDetails is called here, during data retrieval, so the rows built later in RefreshList
        /// already have their details.
        /// </summary>
        protected override void OnGetData(EventArgs e) {
            base.OnGetData(e);
            _mgr = ((MultiUserChatComponentTreeNode)this.ContextNode).MultiUserChatManager;
            _jid = ((MultiUserChatComponentTreeNode)this.ContextNode).ComponentJID;
            _rooms = _mgr.GetMultiUserChatRooms(_jid);
            foreach (MultiUserChatRoom room in _rooms.Values) {
                room.GetDetails();
            }
        }

        /// <summary>
        /// After the base handling, the list is rebuilt from the _rooms loaded by OnGetData.
        /// </summary>
        protected override void OnDataBind(EventArgs e) {
            base.OnDataBind(e);
            this.RefreshList();
        }
        #endregion AdministrationDisplayControl Members

        #region Add/Delete/Properties methods
        /// <summary>
        /// The global owner configuration form serves as the template for the new room. It is
        /// passed into the CreateChatRoom dialog, and after OK the same form object is turned into
        /// a submit form. Any field values in it, including the persistent flag set below,
        /// therefore go to the server with the create request.
        /// </summary>
        public void Add() {
            try {
                //get the default room configuration
                DataForm dataForm = _mgr.GetGlobalOwnerConfigurationForm(_jid);
                if (dataForm.Fields.Contains("muc#roomconfig_persistentroom")) {
                    // New rooms default to persistent, but only when the server's form offers that
                    // field. A field of another type would fail the cast, and the catch below
                    // reports it.
                    BooleanField room = (BooleanField)dataForm.Fields["muc#roomconfig_persistentroom"];
                    room.BoolValue = true;
                }
                using (CreateChatRoom dlg = new CreateChatRoom(_jid, _rooms, dataForm, _mgr.XMPPConnection)) {

                    if (dlg.ShowDialog(this) == DialogResult.OK) {
                        //create the room 
                        MultiUserChatRoom newRoom = MultiUserChatRoom.Create(dlg.RoomJID, _mgr.XMPPConnection, dataForm.CreateSubmitForm());
                        // The room is added to both the cache and the list view so they stay in
                        // step without a full refresh. Selecting the new row raises
                        // SelectedIndexChanged, which re-enables delete and properties.
                        _rooms.Add(newRoom);

                        MUCRoomListViewItem item = new MUCRoomListViewItem(newRoom);
                        this.lvChatRooms.Items.Add(item);

                        //select the newly added room
                        item.Selected = true;
                    }
                } //using dlg
            } catch (Exception ex) {
                //standard try/catch to report errors back to the user
                MessageHandler.ShowError("Unable to create the room.", ex);
            }
        }//end Add

        public void Destroy() {
            #region Sanity checks.
            // With nothing selected there is nothing to delete, so no confirmation is shown.
            if (this.lvChatRooms.SelectedItems.Count == 0) {
                return;
            }
            #endregion
            DialogResult answer = MessageBox.Show("Are you sure sure you want to delete the selected chat room(s)?", "Delete Chat Room",
                                                      MessageBoxButtons.YesNo);

            if (answer == DialogResult.Yes) {
                try {
                    //get the selected item
                    MUCRoomListViewItem current = (MUCRoomListViewItem)this.lvChatRooms.SelectedItems[0];
                    // The server-side destroy comes first. If it throws, the catch skips the two
                    // removals below, so the row and cache entry stay in place.
                    current.ChatRoom.Destroy("Administrator destroyed room");
                    //remove the chat room from the local cache
                    this.lvChatRooms.Items.Remove(current);
                    // _rooms is keyed by room address, so the entry is removed by RoomJID rather
                    // than by the object.
                    _rooms.Remove(current.ChatRoom.RoomJID);

                } catch (Exception ex) {

                    MessageHandler.ShowError("Unable to destroy the room", ex);
                } /*try performDelete*/
            }
        }
        #endregion Add/Delete/Properties methods
        #region Event handlers
        /// <summary>
        /// Called when the Xdata dialog has its OK button pressed when editing the configuration
        /// of a single room.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="modifiedForm"></param>
        private void OnApplyRoomConfig(Object sender, DataForm modifiedForm) {
            // Acts on the currently selected row. After the configuration is submitted, the
            // details are read back from the server and the row is redrawn, so the list shows what
            // the server actually stored.
            try {
                //get the selected item
                MUCRoomListViewItem current = (MUCRoomListViewItem)this.lvChatRooms.SelectedItems[0];
                current.ChatRoom.SetConfiguration(modifiedForm.CreateSubmitForm());
                //refresh the room info so the server doesn't lie about the properties
                current.ChatRoom.GetDetails();
                current.UpdateSubItems();
            } catch (Exception ex) {
                MessageHandler.ShowError("Unable to edit the room configuration.", ex);
            }
        }

        /// <summary>
        /// The wait cursor and BeginUpdate are undone in the finally block, so the cursor and list
        /// painting recover even if building a row throws.
        /// </summary>
        private void RefreshList() {

            base.Cursor = Cursors.WaitCursor;
            lvChatRooms.BeginUpdate();
            try {
                //remove all the current items
                if (this.lvChatRooms.Items.Count > 0)
                    this.lvChatRooms.Items.Clear();

                if (this._rooms.Count > 0) {
                    foreach (MultiUserChatRoom room in _rooms.Values) {
                        this.lvChatRooms.Items.Add(new MUCRoomListViewItem(room));
                    }
                }
                // The sort is reset to the first column, ascending, on every rebuild, whatever
                // column order the user had chosen before.
                _lvSorter.SortColumn = 0;
                _lvSorter.Order = SortOrder.Ascending;
                this.lvChatRooms.Sort();
                // Clearing the items drops any selection, so command enabling is recomputed here.
                OnContextChanged();
            } catch (Exception ex) {
                MessageHandler.ShowError("Unable to refresh the list of conference rooms.", ex);
            } finally {
                this.lvChatRooms.EndUpdate();
                base.Cursor = Cursors.Default;
            }
        }
        #endregion Event handlers
        #region default room configuration
        public void EditDefaultConfig() {
            try {
                Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm dataForm = _mgr.GetGlobalOwnerConfigurationForm(_jid);
                // The dialog edits dataForm in place, so on OK that same object, with the user's
                // changes, is what gets saved.
                using (XDataRichDialog dlg = new XDataRichDialog(dataForm, "Default Room Configuration", _mgr.XMPPConnection)) {

                    using (System.IO.Stream mls = this.GetType().Assembly.GetManifestResourceStream("Raldatro.DrareTro.Administration.Client.Images.Conference2-16.ico")) {
                        dlg.Icon = new Icon(mls);
                    }
                    // The Apply handler saves the form immediately while the dialog stays open. OK
                    // then saves it once more.
                    dlg.ApplyXDataForm += new XDataRichDialog.ApplyXDataFormEventHandler(this.OnApplyDefaultRoomConfig);
                    if (dlg.ShowDialog(this) == DialogResult.OK) {
                        _mgr.SetGlobalOwnerConfigurationForm(_jid, dataForm);

                    }
                } //end using
            } catch (Exception ex) {
                //standard try/catch to report errors back to the user
                MessageHandler.ShowError("Unable to edit the default room configuration.", ex);
            }


        }

        /// <summary>
        /// Called when the Xdata dialog has its OK button pressed when editing the configuration
        /// of the default template.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="modifiedForm"></param>
        private void OnApplyDefaultRoomConfig(Object sender, DataForm modifiedForm) {
            try {
                // An error here is reported, but it does not close the dialog, so the user can
                // correct the form and apply again.
                _mgr.SetGlobalOwnerConfigurationForm(_jid, modifiedForm);
            } catch (Exception ex) {

                MessageHandler.ShowError("Unable to edit the default room configuration.", ex);
            }

        }
        #endregion default room configuration
        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support. 
        /// Do not change the method contents inside the source code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUCRoomsViewer));
            this.ItemTypeImages = new System.Windows.Forms.ImageList(this.components);
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lvChatRooms = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colJID = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newRoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editDefaultRoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteRoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._defaultRoomOptionsButton = new System.Windows.Forms.ToolStripButton();
            this._newButton = new System.Windows.Forms.ToolStripButton();
            this._deleteButton = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ItemTypeImages
            // 
            this.ItemTypeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ItemTypeImages.ImageStream")));
            this.ItemTypeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.ItemTypeImages.Images.SetKeyName(0, "");
            // 
            // lvChatRooms
            // 
            this.lvChatRooms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colJID});
            this.lvChatRooms.ContextMenuStrip = this.contextMenuStrip1;
            this.lvChatRooms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvChatRooms.FullRowSelect = true;
            this.lvChatRooms.HideSelection = false;
            this.lvChatRooms.Location = new System.Drawing.Point(0, 0);
            this.lvChatRooms.MultiSelect = false;
            this.lvChatRooms.Name = "lvChatRooms";
            this.lvChatRooms.ShowItemToolTips = true;
            this.lvChatRooms.Size = new System.Drawing.Size(736, 368);
            this.lvChatRooms.SmallImageList = this.ItemTypeImages;
            this.lvChatRooms.TabIndex = 5;
            this.lvChatRooms.UseCompatibleStateImageBehavior = false;
            this.lvChatRooms.View = System.Windows.Forms.View.Details;
            this.lvChatRooms.DoubleClick += new System.EventHandler(this.lvChatRooms_DoubleClick);
            this.lvChatRooms.SelectedIndexChanged += new System.EventHandler(this.lvChatRooms_SelectedIndexChanged);
            this.lvChatRooms.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvChatRooms_KeyDown);
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 185;
            // 
            // colJID
            // 
            this.colJID.Text = "Address";
            this.colJID.Width = 202;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newRoomToolStripMenuItem,
            this.editDefaultRoomToolStripMenuItem,
            this.refreshListToolStripMenuItem,
            this.toolStripSeparator1,
            this.deleteRoomToolStripMenuItem,
            this.propertiesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(203, 120);
            // 
            // newRoomToolStripMenuItem
            // 
            this.newRoomToolStripMenuItem.Name = "newRoomToolStripMenuItem";
            this.newRoomToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.newRoomToolStripMenuItem.Text = "&New Room";
            this.newRoomToolStripMenuItem.Click += new System.EventHandler(this.createRoomToolStripMenuItem_Click);
            // 
            // editDefaultRoomToolStripMenuItem
            // 
            this.editDefaultRoomToolStripMenuItem.Name = "editDefaultRoomToolStripMenuItem";
            this.editDefaultRoomToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.editDefaultRoomToolStripMenuItem.Text = "De&fault Room Properties";
            this.editDefaultRoomToolStripMenuItem.Click += new System.EventHandler(this.editDefaultRoomToolStripMenuItem_Click);
            // 
            // refreshListToolStripMenuItem
            // 
            this.refreshListToolStripMenuItem.Name = "refreshListToolStripMenuItem";
            this.refreshListToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.refreshListToolStripMenuItem.Text = "R&efresh";
            this.refreshListToolStripMenuItem.Click += new System.EventHandler(this.refreshListToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(199, 6);
            // 
            // deleteRoomToolStripMenuItem
            // 
            this.deleteRoomToolStripMenuItem.Name = "deleteRoomToolStripMenuItem";
            this.deleteRoomToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.deleteRoomToolStripMenuItem.Text = "&Delete Room";
            this.deleteRoomToolStripMenuItem.Click += new System.EventHandler(this.deleteRoomToolStripMenuItem_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.propertiesToolStripMenuItem.Text = "P&roperties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = -1;
            this.menuItem1.Text = "Ed&it Default Room";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = -1;
            this.menuItem3.Text = "-";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = -1;
            this.menuItem4.Text = "C&reate Room";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = -1;
            this.menuItem5.Text = "R&efresh List";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = -1;
            this.menuItem6.Text = "&Delete Room";
            // 
            // menuItem7
            // 
            this.menuItem7.Index = -1;
            this.menuItem7.Text = "P&roperties";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = -1;
            this.menuItem8.Text = "Room &Users";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._defaultRoomOptionsButton,
            this._newButton,
            this._deleteButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(736, 25);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Visible = false;
            // 
            // _defaultRoomOptionsButton
            // 
            this._defaultRoomOptionsButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.OptionsHS;
            this._defaultRoomOptionsButton.ImageTransparentColor = System.Drawing.Color.Black;
            this._defaultRoomOptionsButton.Name = "_defaultRoomOptionsButton";
            this._defaultRoomOptionsButton.Size = new System.Drawing.Size(92, 22);
            this._defaultRoomOptionsButton.Text = "Default &Room";
            this._defaultRoomOptionsButton.ToolTipText = "Modify the default properties of all newly created rooms.";
            this._defaultRoomOptionsButton.Click += new System.EventHandler(this._defaultRoomOptionsButton_Click);
            // 
            // _newButton
            // 
            this._newButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.NewDocumentHS;
            this._newButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._newButton.Name = "_newButton";
            this._newButton.Size = new System.Drawing.Size(48, 22);
            this._newButton.Text = "&New";
            this._newButton.ToolTipText = "Create a new conference room.";
            this._newButton.Click += new System.EventHandler(this._newButton_Click);
            // 
            // _deleteButton
            // 
            this._deleteButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.delete_16x;
            this._deleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(58, 22);
            this._deleteButton.Text = "&Delete";
            this._deleteButton.ToolTipText = "Delete the selected conference room.";
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // MUCRoomsViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextualToolStrip = this.toolStrip1;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.lvChatRooms);
            this.Name = "MUCRoomsViewer";
            this.Size = new System.Drawing.Size(736, 368);
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows Form Designer generated code
        #region General instance variables
        // data members
        private MultiUserChatManager _mgr;
        private JabberID _jid;
        /// <summary>
        /// A room dictionary for the current component; RefreshList enumerates its Values, and
        /// Destroy removes entries by room address.
        /// </summary>
        private MultiUserChatRoomDictionary _rooms;


        // custom sorter for sorting columns
        private ListViewColumnSorter _lvSorter;
        #endregion General instance variables

        #region Dispose, windows form designer fields
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components owns the image list, tooltip and context menu strip created in
            // InitializeComponent, so disposing it releases them with the control.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // General windows form fields
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ImageList ItemTypeImages;
        internal System.Windows.Forms.ToolTip ToolTip1;
        #endregion Dispose, windows form designer fields

        #region Child control fields
        //chatroom list view
        internal System.Windows.Forms.ListView lvChatRooms;
        internal System.Windows.Forms.ColumnHeader colJID;
        internal System.Windows.Forms.ColumnHeader colName;
        
        // context menus
        internal System.Windows.Forms.MenuItem menuItem1;
        internal System.Windows.Forms.MenuItem menuItem3;
        internal System.Windows.Forms.MenuItem menuItem4;
        internal System.Windows.Forms.MenuItem menuItem5;
        internal System.Windows.Forms.MenuItem menuItem6;
        internal System.Windows.Forms.MenuItem menuItem7;
        internal System.Windows.Forms.MenuItem menuItem8;
        #endregion Child control fields
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem newRoomToolStripMenuItem;
        private ToolStripMenuItem editDefaultRoomToolStripMenuItem;
        private ToolStripMenuItem refreshListToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem deleteRoomToolStripMenuItem;
        private ToolStripMenuItem propertiesToolStripMenuItem;

        private ToolStrip toolStrip1;
        private ToolStripButton _newButton;
        private ToolStripButton _deleteButton;

        private ToolStripButton _defaultRoomOptionsButton;
        /// <summary>
        /// Each selection change re-evaluates which commands are enabled.
        /// </summary>
        private void lvChatRooms_SelectedIndexChanged(object sender, EventArgs e) {
            OnContextChanged();
        }

        /// <summary>
        /// A double-click with no selected row does nothing, because ShowPropertiesDialog returns
        /// early.
        /// </summary>
        private void lvChatRooms_DoubleClick(object sender, EventArgs e) {
            ShowPropertiesDialog();
        }

        private void createRoomToolStripMenuItem_Click(object sender, EventArgs e) {
            this.Add();
        }

        private void editDefaultRoomToolStripMenuItem_Click(object sender, EventArgs e) {
            EditDefaultConfig();
        }

        /// <summary>
        /// Refresh goes through the base class's DataBindAsync rather than calling RefreshList
        /// directly; RefreshList only redraws from the cached _rooms.
        /// </summary>
        private void refreshListToolStripMenuItem_Click(object sender, EventArgs e) {
            DataBindAsync(true);
        }

        private void deleteRoomToolStripMenuItem_Click(object sender, EventArgs e) {
            Destroy();
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e) {
            ShowPropertiesDialog();
        }
        #region ToolBar event handlers
        private void _defaultRoomOptionsButton_Click(object sender, EventArgs e) {
            EditDefaultConfig();
        }
        private void _newButton_Click(object sender, EventArgs e) {
            Add();
        }
        private void _deleteButton_Click(object sender, EventArgs e) {
            Destroy();
        }
        #endregion ToolBar event handlers

        /// <summary>
        /// Delete, F5, F2 and Enter mirror the delete, refresh and properties commands. Destroy and
        /// ShowPropertiesDialog each return early when no row is selected, so these keys are
        /// harmless on an empty selection.
        /// </summary>
        private void lvChatRooms_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete) {
                this.Destroy();
            } else if (e.KeyCode == Keys.F5) {
                this.DataBindAsync(true);
            } else if (e.KeyCode == Keys.F2) {
                this.ShowPropertiesDialog();
            } else if (e.KeyCode == Keys.Enter) {
                this.ShowPropertiesDialog();
            }
        }
    }

}
