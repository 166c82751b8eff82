/*
 * A Windows Forms control that lists the affiliates of one multi-user chat room and changes their
 * affiliations from a context menu. Bind stores the room and starts an asynchronous data bind
 * through the base class, which uses OnGetData to fetch the affiliates and OnDataBind to rebuild
 * the list view from them. Menu actions either apply one affiliation to the selected rows or,
 * through AddUserDialog, to newly chosen users. Each action then rebinds the list, and on success
 * raises AffiliationsChanged. The room, the last fetched collection and the column sorter are
 * shared by all of these paths.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.MultiUserChat;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Client.Controls {
	public class MUCAffiliateEditor : AdminUserControlBase {
		#region Listview item class
		/// <summary>
		/// Each row shows the affiliate's address in the first column and its affiliation in the
		/// second. ImageIndex 0 is the only image the list uses.
		/// </summary>
		private class MUCAffiliateListViewItem : ListViewItem {
			/// <summary>
			/// The row's affiliate. The menu reads it to set check marks, and SelectedJabberIDs
			/// reads it to build the addresses sent to the server.
			/// </summary>
			private AdminItem _affiliate;
			public AdminItem Affiliate {
				get { return (_affiliate); }
				// SubItems is cleared first. Text is then set so the address column exists again
				// before the affiliation column is appended; the affiliation must be added after
				// it to land in the second column.
				set {
					_affiliate = value;
					SubItems.Clear();
					Text = _affiliate.ItemJID.ToString();
					SubItems.Add(_affiliate.Affiliation.ToString());
				}
			}

			/// <summary>
			/// The setter already fills both columns, so the constructor only adds the image index
			/// on top of that.
			/// </summary>
			public MUCAffiliateListViewItem(AdminItem item) {
				Affiliate = item;
				Text = _affiliate.ItemJID.ToString();
				ImageIndex = 0;
			}
		}
		#endregion

		#region Member variables
		/// <summary>
		/// Stays null until Bind is called.
		/// </summary>
		private MultiUserChatRoom _room;
		/// <summary>
		/// One sorter is shared by header clicks and RefreshList. Any order the user picks by
		/// clicking a header lasts only until the next rebind resets it.
		/// </summary>
		private ListViewColumnSorter _sorter;
		/// <summary>
		/// The full collection from the last fetch. It still includes None and Unknown entries,
		/// which RefreshList leaves out of the view. Each OnGetData replaces it whole.
		/// </summary>
		private AdminItemCollection _affiliates;
		#endregion

		#region Component declaration
		#region Designer-generated code
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.ImageList ItemTypeImages;
		internal System.Windows.Forms.ListView AffiliatesListView;
		internal System.Windows.Forms.ColumnHeader JabberIdColumnHeader;
		internal System.Windows.Forms.ColumnHeader AffiliationColumnHeader;
		private System.Windows.Forms.ContextMenuStrip AffiliatesMenu;
		private System.Windows.Forms.ToolStripMenuItem AffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem OwnerAffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AdminAffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem MemberAffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem NoneAffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem OutcastAffiliationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem RemoveAffiliateMenuItem;
		private System.Windows.Forms.ToolStripMenuItem BanAffiliateMenuItem;
		private System.Windows.Forms.ToolStripSeparator ToolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem AddUsersMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddUserAsOwnerMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddUserAsAdminMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddUserAsMemberMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddUserAsOutcastMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddManagedGroupMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddManagedGroupAsOwnerMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddManagedGroupAsAdminMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddManagedGroupAsMemberMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddManagedGroupAsOutcastMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddRoleMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddRoleAsOwnerMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddRoleAsAdminMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddRoleAsMemberMenuItem;
		private System.Windows.Forms.ToolStripMenuItem AddRoleAsOutcastMenuItem;
		private System.Windows.Forms.ToolStripMenuItem RefreshMenuItem;
		#endregion
		#endregion

		#region Events
		/// <summary>
		/// Backing delegate for AffiliationsChanged. It is null while nothing is subscribed, which
		/// OnAffiliationsChanged checks before invoking it.
		/// </summary>
		private event Action<MUCAffiliateEditor> _affiliationsChanged;

		/// <summary>
		/// Subscriptions are taken under a lock on this instance so that adding and removing
		/// handlers do not interleave.
		/// </summary>
		public event Action<MUCAffiliateEditor> AffiliationsChanged {
			add { lock (this) { _affiliationsChanged += value; } }
			remove { lock (this) { _affiliationsChanged -= value; } }
		}
		#endregion

		#region Constructor/destructor
		public MUCAffiliateEditor() {
			InitializeComponent();
			// The sorter can only be attached after InitializeComponent, because the list view is
			// created there.
			_sorter = new ListViewColumnSorter();
			AffiliatesListView.ListViewItemSorter = _sorter;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private AdminItemCollection SelectedItems {
			get {
				AdminItemCollection items = new AdminItemCollection();
				foreach (MUCAffiliateListViewItem item in AffiliatesListView.SelectedItems) {
					items.Add(item.Affiliate);
				}
				return (items);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private JabberIDCollection SelectedJabberIDs {
			get {
				JabberIDCollection jids = new JabberIDCollection();
				foreach (MUCAffiliateListViewItem item in AffiliatesListView.SelectedItems) {
					jids.Add(item.Affiliate.ItemJID.CloneAsJID());
				}
				return (jids);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// The room must be bound before any data bind or menu action, since OnGetData and the
		/// change methods use _room.
		/// </summary>
		public void Bind(MultiUserChatRoom room) {
			_room = room;
			DataBindAsync(true);
		}

		/// <summary>
		/// Fetches the affiliates from the server. Filling the list is done separately in
		/// OnDataBind through RefreshList.
		/// </summary>
		protected override void OnGetData(System.EventArgs e) {
			base.OnGetData(e);
			// The whole result replaces _affiliates. Nothing in the view changes until OnDataBind
			// runs RefreshList.
			_affiliates = _room.GetAffiliates();
		}
		
		protected override void OnDataBind(System.EventArgs e) {
			base.OnDataBind(e);
			RefreshList();
		}

		/// <summary>
		/// The list is cleared and rebuilt from _affiliates on every bind. Entries whose
		/// affiliation is None or Unknown are left out, so users set to None through Remove drop
		/// off the list after the rebind. The sort is reset to the first column, ascending, which
		/// replaces any column the user picked by clicking a header.
		/// </summary>
		private void RefreshList() {
			Cursor = Cursors.WaitCursor;
			try {
				// Clearing is skipped when the list is already empty, as on the first bind.
				if (AffiliatesListView.Items.Count > 0) {
					AffiliatesListView.Items.Clear();
				}
				// Example: fetched entries Owner for a, None for b and Outcast for c produce two
				// rows, a and c, before the sort.
				foreach (AdminItem item in _affiliates) {
					if (item.Affiliation != MUCAffiliationEnum.affiliation_None &&
						item.Affiliation != MUCAffiliationEnum.affiliation_Unknown) {
						AffiliatesListView.Items.Add(new MUCAffiliateListViewItem(item));
					}
				}
		    	_sorter.SortColumn = 0;
		    	_sorter.Order = SortOrder.Ascending;
		    	AffiliatesListView.Sort();
			}
			catch (Exception x) {
				MessageHandler.ShowError("Unable to refresh list of affiliates.", x);
			}
			finally {
				AffiliatesListView.EndUpdate();
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Applies one affiliation to every selected row in a single server call. The list is
		/// rebound in the finally block even when the call throws, so the view is refetched instead
		/// of showing a change that may not have happened. AffiliationsChanged is raised only when
		/// the server call returns without throwing.
		/// </summary>
		public void ChangeAffiliation(MUCAffiliationEnum newAffiliation) {
			Cursor = Cursors.WaitCursor;
			try {
				// The selection is read before the server call. The rebind in the finally block
				// rebuilds every row, so the selection is lost afterwards.
				JabberIDCollection jids = SelectedJabberIDs;
				_room.ChangeAffiliation(newAffiliation, jids);
				OnAffiliationsChanged();
			}
			catch (Exception x) {
				// The enum value is concatenated through its ToString, so choosing Owner shows
				// "Unable to change user(s) affiliation to affiliation_Owner".
				MessageHandler.ShowError("Unable to change user(s) affiliation to " + newAffiliation, x);
			}
			finally {
				Cursor = Cursors.Default;
				DataBindAsync(true);
			}
		}

		/// <summary>
		/// This has no error handling, cursor change or rebind of its own. Callers catch failures
		/// and refresh the list. Listeners are notified only when ChangeAffiliation returns without
		/// throwing.
		/// </summary>
		public void AddAffiliates(MUCAffiliationEnum newAffiliation, JabberIDCollection users) {
			// The collection is passed through unchanged. Nothing here filters duplicates or
			// addresses that are already affiliated.
			_room.ChangeAffiliation(newAffiliation, users);
			OnAffiliationsChanged();
		}

		/// <summary>
		/// If the dialog is cancelled, nothing is sent and no event is raised, but the list is
		/// still rebound in the finally block.
		/// </summary>
		public void AddUserAffiliates(MUCAffiliationEnum newAffiliation) {
			Cursor = Cursors.WaitCursor;
			try {
				// The using block disposes the dialog even when AddAffiliates throws. The dialog
				// is built from the room's connection, so it needs a bound room.
				using (Forms.AddUserDialog dialog = new Forms.AddUserDialog(_room.XMPPConnection)) {
					if (dialog.ShowDialog(this) == DialogResult.OK) {
						// Whatever the dialog returns, including an empty collection, goes to the
						// server in one call with the chosen affiliation.
						AddAffiliates(newAffiliation, dialog.UsersToAdd.GetCollection());
					}
				}
			}
			catch (Exception x) {
				MessageHandler.ShowError("Unable to add new affiliations.", x);
			}
			finally {
				Cursor = Cursors.Default;
				DataBindAsync(true);
			}
		}

		protected virtual void OnAffiliationsChanged() {
			// Handlers receive this editor as their only argument and run on the calling thread,
			// which here is the UI thread handling the menu click.
			if (_affiliationsChanged != null)
				_affiliationsChanged(this);
		}
		#endregion
		#region Event handlers
		/// <summary>
		/// Each header click is passed to the sorter, which chooses the column and order, and the
		/// list is then sorted again.
		/// </summary>
		private void lvAffiliates_ColumnClick(object sender, ColumnClickEventArgs e) {
			_sorter.Click(e.Column);
			AffiliatesListView.Sort();
		}
		/// <summary>
		/// Each affiliation submenu item passes its own enum value to ChangeAffiliation for the
		/// current selection.
		/// </summary>
		private void OwnerAffiliationMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_Owner);
		}
		private void AdminAffiliationMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_Admin);
		}
		private void MemberAffiliationMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_Member);
		}
		private void NoneAffiliationMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_None);
		}
		private void OutcastAffiliationMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_Outcast);
		}
		/// <summary>
		/// Remove and None both send the None affiliation.
		/// </summary>
		private void RemoveAffiliateMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_None);
		}
		/// <summary>
		/// Ban and Outcast both send the Outcast affiliation.
		/// </summary>
		private void BanAffiliateMenuItem_Click(object sender, EventArgs e) {
			ChangeAffiliation(MUCAffiliationEnum.affiliation_Outcast);
		}
		/// <summary>
		/// The Add User items open AddUserDialog and apply the matching affiliation to the users
		/// picked there, not to the selection.
		/// </summary>
		private void AddUserAsOwnerMenuItem_Click(object sender, EventArgs e) {
			AddUserAffiliates(MUCAffiliationEnum.affiliation_Owner);
		}
		private void AddUserAsAdminMenuItem_Click(object sender, EventArgs e) {
			AddUserAffiliates(MUCAffiliationEnum.affiliation_Admin);
		}
		private void AddUserAsMemberMenuItem_Click(object sender, EventArgs e) {
			AddUserAffiliates(MUCAffiliationEnum.affiliation_Member);
		}
		private void AddUserAsOutcastMenuItem_Click(object sender, EventArgs e) {
			AddUserAffiliates(MUCAffiliationEnum.affiliation_Outcast);
		}
		private void AddManagedGroupAsOwnerMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddManagedGroupAsAdminMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddManagedGroupAsMemberMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddManagedGroupAsOutcastMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddRoleAsOwnerMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddRoleAsAdminMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddRoleAsMemberMenuItem_Click(object sender, EventArgs e) {
		}
		private void AddRoleAsOutcastMenuItem_Click(object sender, EventArgs e) {
		}
		private void RefreshMenuItem_Click(object sender, EventArgs e) {
			// Refresh fetches the affiliates again from the server rather than only redrawing the
			// current _affiliates.
			DataBindAsync(true);
		}
		/// <summary>
		/// Sets up the context menu for the current selection. With no selection, the affiliation,
		/// remove and ban items are disabled. With several rows selected, no affiliation is checked
		/// because the rows may differ. With one row, exactly one item is checked.
		/// </summary>
		private void AffiliatesMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			// Only the three selection-based items depend on this. The Add and Refresh items stay
			// enabled with nothing selected.
			bool bSelected = AffiliatesListView.SelectedItems.Count > 0;
			AffiliationMenuItem.Enabled = BanAffiliateMenuItem.Enabled = RemoveAffiliateMenuItem.Enabled = bSelected;
			if (bSelected) {
				if (AffiliatesListView.SelectedItems.Count != 1) {
					// Clearing every check mark stops marks left over from an earlier single-row
					// opening from showing.
					OwnerAffiliationMenuItem.Checked = AdminAffiliationMenuItem.Checked = MemberAffiliationMenuItem.Checked = NoneAffiliationMenuItem.Checked = OutcastAffiliationMenuItem.Checked = false;
				}
				else if (AffiliatesListView.SelectedItems.Count == 1) {
					AffiliationMenuItem.Enabled = BanAffiliateMenuItem.Enabled = RemoveAffiliateMenuItem.Enabled = true;
					// The switch reads the affiliation fetched at the last bind, not the server's
					// current value.
					MUCAffiliateListViewItem item = (MUCAffiliateListViewItem)AffiliatesListView.SelectedItems[0];
					switch (item.Affiliate.Affiliation) {
						case MUCAffiliationEnum.affiliation_Owner:
							OwnerAffiliationMenuItem.Checked = true;
							AdminAffiliationMenuItem.Checked = MemberAffiliationMenuItem.Checked = NoneAffiliationMenuItem.Checked = OutcastAffiliationMenuItem.Checked = false;
							break;
						case MUCAffiliationEnum.affiliation_Admin:
							AdminAffiliationMenuItem.Checked = true;
							OwnerAffiliationMenuItem.Checked = MemberAffiliationMenuItem.Checked = NoneAffiliationMenuItem.Checked = OutcastAffiliationMenuItem.Checked = false;
							break;
						case MUCAffiliationEnum.affiliation_Member:
							MemberAffiliationMenuItem.Checked = true;
							OwnerAffiliationMenuItem.Checked = AdminAffiliationMenuItem.Checked = NoneAffiliationMenuItem.Checked = OutcastAffiliationMenuItem.Checked = false;
							break;
						case MUCAffiliationEnum.affiliation_Outcast:
							OwnerAffiliationMenuItem.Checked = AdminAffiliationMenuItem.Checked = MemberAffiliationMenuItem.Checked = NoneAffiliationMenuItem.Checked = false;
							OutcastAffiliationMenuItem.Checked = true;
							break;
						case MUCAffiliationEnum.affiliation_None:
						case MUCAffiliationEnum.affiliation_Unknown:
						// None, Unknown and any value not listed here all show as None.
						default:
							OwnerAffiliationMenuItem.Checked = AdminAffiliationMenuItem.Checked = MemberAffiliationMenuItem.Checked = OutcastAffiliationMenuItem.Checked = false;
							NoneAffiliationMenuItem.Checked = true;
							break;
					}
				}
			}
		}

		private void AddUsersMenuItem_Click(object sender, EventArgs e) {
		}
		#endregion
		#region Class methods
		#region Designer-generated code
		/// <summary>
		/// Builds the layout. The list view fills the control in Details view, with an Address
		/// column and an Affiliation column, and uses AffiliatesMenu as its context menu. The
		/// Managed Group and Role submenus are created with Visible set to false, so those items
		/// are never shown.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUCAffiliateEditor));
			this.ItemTypeImages = new System.Windows.Forms.ImageList(this.components);
			this.AffiliatesListView = new System.Windows.Forms.ListView();
			this.JabberIdColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.AffiliationColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.AffiliatesMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.AffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OwnerAffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AdminAffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MemberAffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.NoneAffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OutcastAffiliationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RemoveAffiliateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BanAffiliateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.AddUsersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddUserAsOwnerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddUserAsAdminMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddUserAsMemberMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddUserAsOutcastMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddManagedGroupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddManagedGroupAsOwnerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddManagedGroupAsAdminMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddManagedGroupAsMemberMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddManagedGroupAsOutcastMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddRoleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddRoleAsOwnerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddRoleAsAdminMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddRoleAsMemberMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddRoleAsOutcastMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RefreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AffiliatesMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// ItemTypeImages
			// 
			this.ItemTypeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ItemTypeImages.ImageStream")));
			this.ItemTypeImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ItemTypeImages.Images.SetKeyName(0, "");
			// 
			// AffiliatesListView
			// 
			this.AffiliatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.JabberIdColumnHeader,
				this.AffiliationColumnHeader});
			this.AffiliatesListView.ContextMenuStrip = this.AffiliatesMenu;
			this.AffiliatesListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AffiliatesListView.FullRowSelect = true;
			this.AffiliatesListView.HideSelection = false;
			this.AffiliatesListView.Location = new System.Drawing.Point(0, 0);
			this.AffiliatesListView.Name = "AffiliatesListView";
			this.AffiliatesListView.Size = new System.Drawing.Size(496, 296);
			this.AffiliatesListView.SmallImageList = this.ItemTypeImages;
			this.AffiliatesListView.TabIndex = 5;
			this.AffiliatesListView.UseCompatibleStateImageBehavior = false;
			this.AffiliatesListView.View = System.Windows.Forms.View.Details;
			this.AffiliatesListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvAffiliates_ColumnClick);
			// 
			// JabberIdColumnHeader
			// 
			this.JabberIdColumnHeader.Text = "Address";
			this.JabberIdColumnHeader.Width = 213;
			// 
			// AffiliationColumnHeader
			// 
			this.AffiliationColumnHeader.Text = "Affiliation";
			this.AffiliationColumnHeader.Width = 242;
			// 
			// AffiliatesMenu
			// 
			this.AffiliatesMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AffiliationMenuItem,
				this.RemoveAffiliateMenuItem,
				this.BanAffiliateMenuItem,
				this.ToolStripSeparator1,
				this.AddUsersMenuItem,
				this.AddManagedGroupMenuItem,
				this.AddRoleMenuItem,
				this.RefreshMenuItem});
			this.AffiliatesMenu.Name = "AffiliatesMenu";
			this.AffiliatesMenu.Size = new System.Drawing.Size(199, 164);
			this.AffiliatesMenu.Opening += new System.ComponentModel.CancelEventHandler(this.AffiliatesMenu_Opening);
			// 
			// AffiliationMenuItem
			// 
			this.AffiliationMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.OwnerAffiliationMenuItem,
				this.AdminAffiliationMenuItem,
				this.MemberAffiliationMenuItem,
				this.NoneAffiliationMenuItem,
				this.OutcastAffiliationMenuItem});
			this.AffiliationMenuItem.Name = "AffiliationMenuItem";
			this.AffiliationMenuItem.Size = new System.Drawing.Size(198, 22);
			this.AffiliationMenuItem.Text = "&Affiliation";
			// 
			// OwnerAffiliationMenuItem
			// 
			this.OwnerAffiliationMenuItem.Name = "OwnerAffiliationMenuItem";
			this.OwnerAffiliationMenuItem.Size = new System.Drawing.Size(123, 22);
			this.OwnerAffiliationMenuItem.Text = "&Owner";
			this.OwnerAffiliationMenuItem.Click += new System.EventHandler(this.OwnerAffiliationMenuItem_Click);
			// 
			// AdminAffiliationMenuItem
			// 
			this.AdminAffiliationMenuItem.Name = "AdminAffiliationMenuItem";
			this.AdminAffiliationMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AdminAffiliationMenuItem.Text = "&Admin";
			this.AdminAffiliationMenuItem.Click += new System.EventHandler(this.AdminAffiliationMenuItem_Click);
			// 
			// MemberAffiliationMenuItem
			// 
			this.MemberAffiliationMenuItem.Name = "MemberAffiliationMenuItem";
			this.MemberAffiliationMenuItem.Size = new System.Drawing.Size(123, 22);
			this.MemberAffiliationMenuItem.Text = "&Member";
			this.MemberAffiliationMenuItem.Click += new System.EventHandler(this.MemberAffiliationMenuItem_Click);
			// 
			// NoneAffiliationMenuItem
			// 
			this.NoneAffiliationMenuItem.Name = "NoneAffiliationMenuItem";
			this.NoneAffiliationMenuItem.Size = new System.Drawing.Size(123, 22);
			this.NoneAffiliationMenuItem.Text = "&None";
			this.NoneAffiliationMenuItem.Click += new System.EventHandler(this.NoneAffiliationMenuItem_Click);
			// 
			// OutcastAffiliationMenuItem
			// 
			this.OutcastAffiliationMenuItem.Name = "OutcastAffiliationMenuItem";
			this.OutcastAffiliationMenuItem.Size = new System.Drawing.Size(123, 22);
			this.OutcastAffiliationMenuItem.Text = "O&utcast";
			this.OutcastAffiliationMenuItem.Click += new System.EventHandler(this.OutcastAffiliationMenuItem_Click);
			// 
			// RemoveAffiliateMenuItem
			// 
			this.RemoveAffiliateMenuItem.Name = "RemoveAffiliateMenuItem";
			this.RemoveAffiliateMenuItem.Size = new System.Drawing.Size(198, 22);
			this.RemoveAffiliateMenuItem.Text = "&Delete";
			this.RemoveAffiliateMenuItem.Click += new System.EventHandler(this.RemoveAffiliateMenuItem_Click);
			// 
			// BanAffiliateMenuItem
			// 
			this.BanAffiliateMenuItem.Name = "BanAffiliateMenuItem";
			this.BanAffiliateMenuItem.Size = new System.Drawing.Size(198, 22);
			this.BanAffiliateMenuItem.Text = "&Ban";
			this.BanAffiliateMenuItem.Click += new System.EventHandler(this.BanAffiliateMenuItem_Click);
			// 
			// ToolStripSeparator1
			// 
			this.ToolStripSeparator1.Name = "ToolStripSeparator1";
			this.ToolStripSeparator1.Size = new System.Drawing.Size(195, 6);
			// 
			// AddUsersMenuItem
			// 
			this.AddUsersMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AddUserAsOwnerMenuItem,
				this.AddUserAsAdminMenuItem,
				this.AddUserAsMemberMenuItem,
				this.AddUserAsOutcastMenuItem});
			this.AddUsersMenuItem.Name = "AddUsersMenuItem";
			this.AddUsersMenuItem.Size = new System.Drawing.Size(198, 22);
			this.AddUsersMenuItem.Text = "Add &User(s) As";
			this.AddUsersMenuItem.Click += new System.EventHandler(this.AddUsersMenuItem_Click);
			// 
			// AddUserAsOwnerMenuItem
			// 
			this.AddUserAsOwnerMenuItem.Name = "AddUserAsOwnerMenuItem";
			this.AddUserAsOwnerMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddUserAsOwnerMenuItem.Text = "&Owner";
			this.AddUserAsOwnerMenuItem.Click += new System.EventHandler(this.AddUserAsOwnerMenuItem_Click);
			// 
			// AddUserAsAdminMenuItem
			// 
			this.AddUserAsAdminMenuItem.Name = "AddUserAsAdminMenuItem";
			this.AddUserAsAdminMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddUserAsAdminMenuItem.Text = "&Admin";
			this.AddUserAsAdminMenuItem.Click += new System.EventHandler(this.AddUserAsAdminMenuItem_Click);
			// 
			// AddUserAsMemberMenuItem
			// 
			this.AddUserAsMemberMenuItem.Name = "AddUserAsMemberMenuItem";
			this.AddUserAsMemberMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddUserAsMemberMenuItem.Text = "&Member";
			this.AddUserAsMemberMenuItem.Click += new System.EventHandler(this.AddUserAsMemberMenuItem_Click);
			// 
			// AddUserAsOutcastMenuItem
			// 
			this.AddUserAsOutcastMenuItem.Name = "AddUserAsOutcastMenuItem";
			this.AddUserAsOutcastMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddUserAsOutcastMenuItem.Text = "O&utcast";
			this.AddUserAsOutcastMenuItem.Click += new System.EventHandler(this.AddUserAsOutcastMenuItem_Click);
			// 
			// AddManagedGroupMenuItem
			// 
			this.AddManagedGroupMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AddManagedGroupAsOwnerMenuItem,
				this.AddManagedGroupAsAdminMenuItem,
				this.AddManagedGroupAsMemberMenuItem,
				this.AddManagedGroupAsOutcastMenuItem});
			this.AddManagedGroupMenuItem.Name = "AddManagedGroupMenuItem";
			this.AddManagedGroupMenuItem.Size = new System.Drawing.Size(198, 22);
			this.AddManagedGroupMenuItem.Text = "Add Managed &Group As";
			this.AddManagedGroupMenuItem.Visible = false;
			// 
			// AddManagedGroupAsOwnerMenuItem
			// 
			this.AddManagedGroupAsOwnerMenuItem.Name = "AddManagedGroupAsOwnerMenuItem";
			this.AddManagedGroupAsOwnerMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddManagedGroupAsOwnerMenuItem.Text = "&Owner";
			this.AddManagedGroupAsOwnerMenuItem.Click += new System.EventHandler(this.AddManagedGroupAsOwnerMenuItem_Click);
			// 
			// AddManagedGroupAsAdminMenuItem
			// 
			this.AddManagedGroupAsAdminMenuItem.Name = "AddManagedGroupAsAdminMenuItem";
			this.AddManagedGroupAsAdminMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddManagedGroupAsAdminMenuItem.Text = "&Admin";
			this.AddManagedGroupAsAdminMenuItem.Click += new System.EventHandler(this.AddManagedGroupAsAdminMenuItem_Click);
			// 
			// AddManagedGroupAsMemberMenuItem
			// 
			this.AddManagedGroupAsMemberMenuItem.Name = "AddManagedGroupAsMemberMenuItem";
			this.AddManagedGroupAsMemberMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddManagedGroupAsMemberMenuItem.Text = "&Member";
			this.AddManagedGroupAsMemberMenuItem.Click += new System.EventHandler(this.AddManagedGroupAsMemberMenuItem_Click);
			// 
			// AddManagedGroupAsOutcastMenuItem
			// 
			this.AddManagedGroupAsOutcastMenuItem.Name = "AddManagedGroupAsOutcastMenuItem";
			this.AddManagedGroupAsOutcastMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddManagedGroupAsOutcastMenuItem.Text = "O&utcast";
			this.AddManagedGroupAsOutcastMenuItem.Click += new System.EventHandler(this.AddManagedGroupAsOutcastMenuItem_Click);
			// 
			// AddRoleMenuItem
			// 
			this.AddRoleMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AddRoleAsOwnerMenuItem,
				this.AddRoleAsAdminMenuItem,
				this.AddRoleAsMemberMenuItem,
				this.AddRoleAsOutcastMenuItem});
			this.AddRoleMenuItem.Name = "AddRoleMenuItem";
			this.AddRoleMenuItem.Size = new System.Drawing.Size(198, 22);
			this.AddRoleMenuItem.Text = "Add &Role As";
			this.AddRoleMenuItem.Visible = false;
			// 
			// AddRoleAsOwnerMenuItem
			// 
			this.AddRoleAsOwnerMenuItem.Name = "AddRoleAsOwnerMenuItem";
			this.AddRoleAsOwnerMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddRoleAsOwnerMenuItem.Text = "&Owner";
			this.AddRoleAsOwnerMenuItem.Click += new System.EventHandler(this.AddRoleAsOwnerMenuItem_Click);
			// 
			// AddRoleAsAdminMenuItem
			// 
			this.AddRoleAsAdminMenuItem.Name = "AddRoleAsAdminMenuItem";
			this.AddRoleAsAdminMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddRoleAsAdminMenuItem.Text = "&Admin";
			this.AddRoleAsAdminMenuItem.Click += new System.EventHandler(this.AddRoleAsAdminMenuItem_Click);
			// 
			// AddRoleAsMemberMenuItem
			// 
			this.AddRoleAsMemberMenuItem.Name = "AddRoleAsMemberMenuItem";
			this.AddRoleAsMemberMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddRoleAsMemberMenuItem.Text = "&Member";
			this.AddRoleAsMemberMenuItem.Click += new System.EventHandler(this.AddRoleAsMemberMenuItem_Click);
			// 
			// AddRoleAsOutcastMenuItem
			// 
			this.AddRoleAsOutcastMenuItem.Name = "AddRoleAsOutcastMenuItem";
			this.AddRoleAsOutcastMenuItem.Size = new System.Drawing.Size(123, 22);
			this.AddRoleAsOutcastMenuItem.Text = "O&utcast";
			this.AddRoleAsOutcastMenuItem.Click += new System.EventHandler(this.AddRoleAsOutcastMenuItem_Click);
			// 
			// RefreshMenuItem
			// 
			this.RefreshMenuItem.Name = "RefreshMenuItem";
			this.RefreshMenuItem.Size = new System.Drawing.Size(198, 22);
			this.RefreshMenuItem.Text = "R&efresh";
			this.RefreshMenuItem.Click += new System.EventHandler(this.RefreshMenuItem_Click);
			// 
			// MUCAffiliateEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.AffiliatesListView);
			this.Name = "MUCAffiliateEditor";
			this.Size = new System.Drawing.Size(496, 296);
			this.AffiliatesMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
