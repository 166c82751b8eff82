/*
 * Shows a managed roster's members in an embedded viewer and lets the user add users, groups or
 * roles, or remove members. The constructor gives the roster to the viewer. It then keeps the
 * Remove button in step with the viewer's view mode through the ViewChange event. OnGetData and
 * OnDataBind call the base class first and then pass the work to the viewer. When the global
 * settings turn managed rosters off, binding disables the buttons, the menu items and the viewer
 * instead of binding. The Add button opens a context menu whose items, like Remove, call the
 * viewer directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.Client.Controls;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public class ManagedRosterMembersPropertyPage : PropertyControl
    {
        #region Objects, Properties and Code from Dispose Down

        // Member Variables
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// This is the same roster object the viewer holds. OnDataBind reads its factory's settings
        /// template, so it must be non-null by the time binding runs.
        /// </summary>
        private Raldatro.DrareTro.Administration.ManagedRosters.ManagedRoster _managedRoster;

        internal System.Windows.Forms.Button RemoveButton;
        internal System.Windows.Forms.Button AddButton;

        // Context Menus
        private System.Windows.Forms.ContextMenuStrip MembersMenu;
        private System.Windows.Forms.ToolStripMenuItem AddUsersMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddGroupsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddRolesMenuItem;

        // Others
        private ManagedRosterMembersViewer ManagedRosterMembersViewer;


        protected override void Dispose( bool disposing )
        {
            // The container owns the members context menu, which was created with it, so disposing
            // the container also disposes the menu.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// MembersMenu is not attached to any control as a context menu, so it only appears when
        /// AddButton_Click shows it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.ManagedRosterMembersViewer = new Raldatro.DrareTro.Administration.Client.Controls.ManagedRosterMembersViewer();
            this.MembersMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddUsersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddGroupsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddRolesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MembersMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // RemoveButton
            // 
            this.RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.RemoveButton.Location = new System.Drawing.Point(84, 344);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(75, 23);
            this.RemoveButton.TabIndex = 7;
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
            this.AddButton.TabIndex = 6;
            this.AddButton.Text = "A&dd...";
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // ManagedRosterMembersViewer
            // 
            this.ManagedRosterMembersViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ManagedRosterMembersViewer.ContextualToolStrip = null;
            this.ManagedRosterMembersViewer.Location = new System.Drawing.Point(0, 3);
            this.ManagedRosterMembersViewer.MainImage = null;
            this.ManagedRosterMembersViewer.Name = "ManagedRosterMembersViewer";
            this.ManagedRosterMembersViewer.Size = new System.Drawing.Size(380, 335);
            this.ManagedRosterMembersViewer.TabIndex = 0;
            // 
            // MembersMenu
            // 
            this.MembersMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddUsersMenuItem,
            this.AddGroupsMenuItem,
            this.AddRolesMenuItem});
            this.MembersMenu.Name = "MembersMenu";
            this.MembersMenu.Size = new System.Drawing.Size(150, 70);
            // 
            // AddUsersMenuItem
            // 
            this.AddUsersMenuItem.Name = "AddUsersMenuItem";
            this.AddUsersMenuItem.Size = new System.Drawing.Size(149, 22);
            this.AddUsersMenuItem.Text = "Add &User(s)";
            this.AddUsersMenuItem.Click += new System.EventHandler(this.AddUsersMenuItem_Click);
            // 
            // AddGroupsMenuItem
            // 
            this.AddGroupsMenuItem.Name = "AddGroupsMenuItem";
            this.AddGroupsMenuItem.Size = new System.Drawing.Size(149, 22);
            this.AddGroupsMenuItem.Text = "Add &Group(s)";
            this.AddGroupsMenuItem.Click += new System.EventHandler(this.AddGroupsMenuItem_Click);
            // 
            // AddRolesMenuItem
            // 
            this.AddRolesMenuItem.Name = "AddRolesMenuItem";
            this.AddRolesMenuItem.Size = new System.Drawing.Size(149, 22);
            this.AddRolesMenuItem.Text = "Add &Role(s)";
            this.AddRolesMenuItem.Click += new System.EventHandler(this.AddRolesMenuItem_Click);
            // 
            // ManagedRosterMembersPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ManagedRosterMembersViewer);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.RemoveButton);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "ManagedRosterMembersPropertyPage";
            this.Size = new System.Drawing.Size(380, 370);
            this.MembersMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code
        #endregion Objects, Properties and Code from Dispose Down


        public ManagedRosterMembersPropertyPage( ManagedRoster managedRoster )
            : base( PropertyTypes.ManagedRosterMembers )
        {
            // This must run first, because the lines after it use the viewer and buttons that it
            // creates.
            InitializeComponent();

            Title = "Roster";
            // The page and the viewer share the same roster object.
            _managedRoster = ManagedRosterMembersViewer.ManagedRoster = managedRoster;

            // Sets the button state for the starting view once, and after that on each ViewChange
            // event.
            ViewChanged();
            ManagedRosterMembersViewer.ViewChange += new EventHandler<Raldatro.EventArgs<ManagedRosterMembersViewer.MemberViewEnum>>( ManagedRosterMembersViewer_ViewChange );
        }

        void ManagedRosterMembersViewer_ViewChange( object sender, Raldatro.EventArgs<ManagedRosterMembersViewer.MemberViewEnum> e )
        {
            ViewChanged();
        }

        /// <summary>
        /// Members can only be removed while the viewer is in List view.
        /// </summary>
        private void ViewChanged()
        {
            RemoveButton.Enabled = ManagedRosterMembersViewer.CurrentView == ManagedRosterMembersViewer.MemberViewEnum.List;
        }

        protected override void OnGetData( EventArgs e )
        {
            base.OnGetData( e );
            // The base class finishes its own fetch before the viewer loads the member data.
            ManagedRosterMembersViewer.GetData();
        }

        protected override void OnDataBind( EventArgs e )
        {
            base.OnDataBind( e );
            // The factory's settings template is cloned and then only read, so the template itself
            // is never changed. The EnableManagedRosters field must exist and must be a
            // BooleanField, or the cast throws.
            Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm globalSettings = _managedRoster.ManagedRosterFactory.GlobalSettingsTemplate.Clone() as Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm;

            // Test to see if the Roster is Enabled
            if ( !( (Raldatro.DrareTro.Core.Extensions.Data.Fields.BooleanField)globalSettings.Fields["EnableManagedRosters"] ).BoolValue )
            {
                // They are Not, so Lets disable all of our stuff.
                AddButton.Enabled = RemoveButton.Enabled = false;
                // When managed rosters are switched off, the page is left read-only and the viewer
                // is never bound.
                AddUsersMenuItem.Enabled = AddRolesMenuItem.Enabled = AddGroupsMenuItem.Enabled = false;
                ManagedRosterMembersViewer.Enabled = false;
            }
            else
                ManagedRosterMembersViewer.DataBind( false );
        }

        private void AddButton_Click( object sender, EventArgs e )
        {
            // The menu opens at the button's top-right corner, which assumes the sender is the Add
            // button.
            MembersMenu.Show( sender as Control, new System.Drawing.Point( ( sender as Button ).Width, 0 ) );
        }

        /// <summary>
        /// The button can only be clicked in List view, because ViewChanged disables it in any
        /// other view, and OnDataBind disables it when managed rosters are off.
        /// </summary>
        private void RemoveButton_Click( object sender, EventArgs e )
        {
            ManagedRosterMembersViewer.Delete();
        }

        /// <summary>
        /// Each of the three menu handlers calls the matching add method on the viewer. The page
        /// keeps no member list of its own, so the viewer holds and shows the result.
        /// </summary>
        private void AddUsersMenuItem_Click( object sender, EventArgs e )
        {
            ManagedRosterMembersViewer.AddUsers();
        }

        private void AddGroupsMenuItem_Click( object sender, EventArgs e )
        {
            ManagedRosterMembersViewer.AddGroups();
        }

        private void AddRolesMenuItem_Click( object sender, EventArgs e )
        {
            ManagedRosterMembersViewer.AddRoles();
        }
    }
}
