/*
 * Hosts a ManagedRosterOwnersViewer as a property page for one managed roster, with Add and Remove
 * buttons beneath it. The page passes its own get-data and data-bind steps on to the viewer. The
 * Add button pops up a menu whose user and role items, like Remove, call the viewer's methods with
 * this page as the dialog owner. The roster given to the constructor is shared with the viewer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.Client.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
  public class ManagedRosterOwnersPropertyPage : PropertyControl
  {
    #region Local Members
    private ManagedRoster _managedRoster;

    #endregion //Local Members

    #region Designer

    private System.ComponentModel.IContainer components;
    internal System.Windows.Forms.Button RemoveButton;
    internal System.Windows.Forms.Button AddButton;
    private ManagedRosterOwnersViewer ManagedRosterOwnersViewer;
    private System.Windows.Forms.ContextMenuStrip OwnersMenu;
    private System.Windows.Forms.ToolStripMenuItem AddUsersMenuItem;
    private System.Windows.Forms.ToolStripMenuItem AddRolesMenuItem;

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
      this.RemoveButton = new System.Windows.Forms.Button();
      this.AddButton = new System.Windows.Forms.Button();
      this.ManagedRosterOwnersViewer = new ManagedRosterOwnersViewer();
      this.OwnersMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.AddUsersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.AddRolesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.OwnersMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // RemoveButton
      // 
      this.RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.RemoveButton.Location = new System.Drawing.Point(84, 344);
      this.RemoveButton.Name = "RemoveButton";
      this.RemoveButton.Size = new System.Drawing.Size(75, 23);
      this.RemoveButton.TabIndex = 5;
      this.RemoveButton.Text = "&Remove";
      this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
      // 
      // AddButton
      // 
      this.AddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.AddButton.Location = new System.Drawing.Point(3, 344);
      this.AddButton.Name = "AddButton";
      this.AddButton.Size = new System.Drawing.Size(75, 23);
      this.AddButton.TabIndex = 4;
      this.AddButton.Text = "A&dd...";
      this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
      // 
      // ManagedRosterOwnersViewer
      // 
      this.ManagedRosterOwnersViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
      | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.ManagedRosterOwnersViewer.ContextualToolStrip = null;
      this.ManagedRosterOwnersViewer.Cursor = System.Windows.Forms.Cursors.Default;
      this.ManagedRosterOwnersViewer.Location = new System.Drawing.Point(0, 0);
      this.ManagedRosterOwnersViewer.MainImage = null;
      this.ManagedRosterOwnersViewer.ManagedRoster = null;
      this.ManagedRosterOwnersViewer.Name = "ManagedRosterOwnersViewer";
      this.ManagedRosterOwnersViewer.Size = new System.Drawing.Size(380, 338);
      this.ManagedRosterOwnersViewer.TabIndex = 0;
      // 
      // OwnersMenu
      // 
      this.OwnersMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.AddUsersMenuItem,
        this.AddRolesMenuItem});
      this.OwnersMenu.Name = "OwnersMenu";
      this.OwnersMenu.Size = new System.Drawing.Size(143, 48);
      // 
      // AddUsersMenuItem
      // 
      this.AddUsersMenuItem.Name = "AddUsersMenuItem";
      this.AddUsersMenuItem.Size = new System.Drawing.Size(142, 22);
      this.AddUsersMenuItem.Text = "Add User(s)";
      this.AddUsersMenuItem.Click += new System.EventHandler(this.AddUsersMenuItem_Click);
      // 
      // AddRolesMenuItem
      // 
      this.AddRolesMenuItem.Name = "AddRolesMenuItem";
      this.AddRolesMenuItem.Size = new System.Drawing.Size(142, 22);
      this.AddRolesMenuItem.Text = "Add Role(s)";
      this.AddRolesMenuItem.Click += new System.EventHandler(this.AddRolesMenuItem_Click);
      // 
      // ManagedRosterOwnersPropertyPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ManagedRosterOwnersViewer);
      this.Controls.Add(this.AddButton);
      this.Controls.Add(this.RemoveButton);
      this.MinimumSize = new System.Drawing.Size(0, 0);
      this.Name = "ManagedRosterOwnersPropertyPage";
      this.Size = new System.Drawing.Size(380, 370);
      this.OwnersMenu.ResumeLayout(false);
      this.ResumeLayout(false);
    } //InitializeComponent

    #endregion //Designer

    #region Constructors
    public ManagedRosterOwnersPropertyPage(ManagedRoster managedRoster) : base(PropertyTypes.ManagedRosterOwners)
    {
      InitializeComponent();

      Title = "Subscribers";
      // The chained assignment gives the field and the viewer the same roster, so the viewer does
      // not look it up from its context node.
      _managedRoster = ManagedRosterOwnersViewer.ManagedRoster = managedRoster;
    } //ManagedRosterOwnersPropertyPage

    #endregion //Constructors

    #region Events

    protected override void OnGetData(EventArgs e)
    {
      base.OnGetData(e);

      // Fetching happens in the viewer, which refreshes the roster and copies the settings form
      // that binding reads.
      ManagedRosterOwnersViewer.GetData();
    } //OnGetData

    protected override void OnDataBind(EventArgs e)
    {
      base.OnDataBind(e);

      ManagedRosterOwnersViewer.DataBind(false);
    } //OnDataBind
    #endregion //Events

    #region Controls

    #region Event Handlers

    private void AddUsersMenuItem_Click(object sender, EventArgs e)
    {
      ManagedRosterOwnersViewer.AddUsers(this);
    } //AddUsersMenuItem_Click

    private void AddRolesMenuItem_Click(object sender, EventArgs e)
    {
      ManagedRosterOwnersViewer.AddRoles(this);
    } //AddRolesMenuItem_Click

    private void RemoveButton_Click(object sender, EventArgs e)
    {
      ManagedRosterOwnersViewer.Delete(this);
    } //RemoveButton_Click

    private void AddButton_Click(object sender, EventArgs e)
    {
      // Opens the menu at the button's right edge and level with its top, so for the 75-pixel-wide
      // Add button it appears 75 pixels in from the button's left.
      OwnersMenu.Show(AddButton, new Point(((Button)sender).Width, 0));
    } //AddButton_Click
    #endregion //Event Handlers

    #endregion //Controls
  }
}
