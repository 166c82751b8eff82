namespace Raldatro.DrareTro.Administration.Client.Controls
{
  partial class ManagedRosterMembersViewer
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    internal System.Windows.Forms.ColumnHeader NameColumnHeader;
    internal System.Windows.Forms.ToolTip MembersToolTip;
    internal System.Windows.Forms.ListView ManagedRosterMembersListView;
    internal System.Windows.Forms.ImageList ItemTypeImages;
    private RosterTreeView RosterTreeView;
    private System.Windows.Forms.ContextMenuStrip membersContextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem userToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem roleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rosterGroupToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
    private System.Windows.Forms.RadioButton _listViewRadio;
    private System.Windows.Forms.RadioButton _subscriberViewRadio;
    private System.Windows.Forms.Panel _wrapperPanel;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagedRosterMembersViewer));
      this.NameColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.MembersToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.ManagedRosterMembersListView = new System.Windows.Forms.ListView();
      this.membersContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.roleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rosterGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.userToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ItemTypeImages = new System.Windows.Forms.ImageList(this.components);
      this.RosterTreeView = new RosterTreeView();
      this._listViewRadio = new System.Windows.Forms.RadioButton();
      this._subscriberViewRadio = new System.Windows.Forms.RadioButton();
      this._wrapperPanel = new System.Windows.Forms.Panel();
      this.membersContextMenuStrip.SuspendLayout();
      this._wrapperPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // NameColumnHeader
      // 
      this.NameColumnHeader.Text = "Name";
      this.NameColumnHeader.Width = 150;
      // 
      // ManagedRosterMembersListView
      // 
      this.ManagedRosterMembersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumnHeader});
      this.ManagedRosterMembersListView.ContextMenuStrip = this.membersContextMenuStrip;
      this.ManagedRosterMembersListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ManagedRosterMembersListView.FullRowSelect = true;
      this.ManagedRosterMembersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.ManagedRosterMembersListView.Location = new System.Drawing.Point(0, 0);
      this.ManagedRosterMembersListView.Name = "ManagedRosterMembersListView";
      this.ManagedRosterMembersListView.Size = new System.Drawing.Size(201, 169);
      this.ManagedRosterMembersListView.SmallImageList = this.ItemTypeImages;
      this.ManagedRosterMembersListView.TabIndex = 4;
      this.ManagedRosterMembersListView.UseCompatibleStateImageBehavior = false;
      this.ManagedRosterMembersListView.View = System.Windows.Forms.View.Details;
      this.ManagedRosterMembersListView.Resize += new System.EventHandler(this.ManagedRosterMembersListView_Resize);
      this.ManagedRosterMembersListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ManagedRosterMembersListView_ColumnClick);
      // 
      // membersContextMenuStrip
      // 
      this.membersContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.refreshToolStripMenuItem});
      this.membersContextMenuStrip.Name = "membersContextMenuStrip";
      this.membersContextMenuStrip.Size = new System.Drawing.Size(153, 92);
      this.membersContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.membersContextMenuStrip_Opening);
      // 
      // addToolStripMenuItem
      // 
      this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.userToolStripMenuItem,
            this.rosterGroupToolStripMenuItem,
            this.roleToolStripMenuItem});
      this.addToolStripMenuItem.Name = "addToolStripMenuItem";
      this.addToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
      this.addToolStripMenuItem.Text = "&Add";
      // 
      // roleToolStripMenuItem
      // 
      this.roleToolStripMenuItem.Name = "roleToolStripMenuItem";
      this.roleToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.roleToolStripMenuItem.Text = "&Role(s)";
      this.roleToolStripMenuItem.Click += new System.EventHandler(this.roleToolStripMenuItem_Click);
      // 
      // rosterGroupToolStripMenuItem
      // 
      this.rosterGroupToolStripMenuItem.Name = "rosterGroupToolStripMenuItem";
      this.rosterGroupToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.rosterGroupToolStripMenuItem.Text = "Roster &Group(s)";
      this.rosterGroupToolStripMenuItem.Click += new System.EventHandler(this.rosterGroupToolStripMenuItem_Click);
      // 
      // userToolStripMenuItem
      // 
      this.userToolStripMenuItem.Name = "userToolStripMenuItem";
      this.userToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.userToolStripMenuItem.Text = "&Users(s)";
      this.userToolStripMenuItem.Click += new System.EventHandler(this.userToolStripMenuItem_Click);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      this.deleteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
      this.deleteToolStripMenuItem.Text = "&Delete";
      this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
      // 
      // refreshToolStripMenuItem
      // 
      this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
      this.refreshToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
      this.refreshToolStripMenuItem.Text = "R&efresh";
      this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
      // 
      // ItemTypeImages
      // 
      this.ItemTypeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ItemTypeImages.ImageStream")));
      this.ItemTypeImages.TransparentColor = System.Drawing.Color.Transparent;
      this.ItemTypeImages.Images.SetKeyName(0, "");
      this.ItemTypeImages.Images.SetKeyName(1, "");
      this.ItemTypeImages.Images.SetKeyName(2, "");
      // 
      // RosterTreeView
      // 
      this.RosterTreeView.ContextMenuStrip = this.membersContextMenuStrip;
      this.RosterTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.RosterTreeView.ImageIndex = 0;
      this.RosterTreeView.ImageList = this.ItemTypeImages;
      this.RosterTreeView.Location = new System.Drawing.Point(0, 0);
      this.RosterTreeView.ManagedRoster = null;
      this.RosterTreeView.Name = "RosterTreeView";
      this.RosterTreeView.SelectedImageIndex = 0;
      this.RosterTreeView.Size = new System.Drawing.Size(201, 169);
      this.RosterTreeView.TabIndex = 0;
      // 
      // _listViewRadio
      // 
      this._listViewRadio.AutoSize = true;
      this._listViewRadio.Location = new System.Drawing.Point(110, 3);
      this._listViewRadio.Name = "_listViewRadio";
      this._listViewRadio.Size = new System.Drawing.Size(67, 17);
      this._listViewRadio.TabIndex = 1;
      this._listViewRadio.Text = "&List View";
      this._listViewRadio.UseVisualStyleBackColor = true;
      this._listViewRadio.CheckedChanged += new System.EventHandler(this._listViewRadio_CheckedChanged);
      // 
      // _subscriberViewRadio
      // 
      this._subscriberViewRadio.AutoSize = true;
      this._subscriberViewRadio.Checked = true;
      this._subscriberViewRadio.Location = new System.Drawing.Point(3, 3);
      this._subscriberViewRadio.Name = "_subscriberViewRadio";
      this._subscriberViewRadio.Size = new System.Drawing.Size(101, 17);
      this._subscriberViewRadio.TabIndex = 0;
      this._subscriberViewRadio.TabStop = true;
      this._subscriberViewRadio.Text = "&Subscriber View";
      this._subscriberViewRadio.UseVisualStyleBackColor = true;
      this._subscriberViewRadio.CheckedChanged += new System.EventHandler(this._subscriberViewRadio_CheckedChanged);
      // 
      // _wrapperPanel
      // 
      this._wrapperPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this._wrapperPanel.Controls.Add(this.ManagedRosterMembersListView);
      this._wrapperPanel.Controls.Add(this.RosterTreeView);
      this._wrapperPanel.Location = new System.Drawing.Point(0, 26);
      this._wrapperPanel.Name = "_wrapperPanel";
      this._wrapperPanel.Size = new System.Drawing.Size(201, 169);
      this._wrapperPanel.TabIndex = 13;
      // 
      // ManagedRosterMembersViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._wrapperPanel);
      this.Controls.Add(this._subscriberViewRadio);
      this.Controls.Add(this._listViewRadio);
      this.Name = "ManagedRosterMembersViewer";
      this.Size = new System.Drawing.Size(201, 195);
      this.membersContextMenuStrip.ResumeLayout(false);
      this._wrapperPanel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
