/*
 * A Windows Forms property page that lists the occupants of a multi-user chat room and lets an
 * administrator change their roles, kick, ban or refresh the list. The room-taking constructor
 * binds the occupant editor to that room. Every button and role menu item passes a single call to
 * the editor, so the editor holds the room state and does the work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Administration.MultiUserChat;
using System.Security;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	///<summary>
	///	This control does multi-user chat management.
	///</summary>
	public class MUCOccupantPropertyPage : PropertyControl
	{
		#region Designer-generated code

		///<summary>
		///	Dispose all resources.
		///</summary>
		protected override void Dispose(bool disposing)
		{
            // Only the designer container is disposed here, and child controls are released by the
            // base Dispose call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

		///<summary>
		///	Required method for Designer support - do not modify
		///	the contents of this method with the code editor
		///</summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this._roleButton = new System.Windows.Forms.Button();
            this._kickButton = new System.Windows.Forms.Button();
            this._banButton = new System.Windows.Forms.Button();
            this._refreshButton = new System.Windows.Forms.Button();
            this._roleMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.moderatorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.participantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.visitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._occupants = new Raldatro.DrareTro.Administration.Client.Controls.MUCOccupantEditor();
            this._roleMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _roleButton
            // 
            this._roleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._roleButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._roleButton.Location = new System.Drawing.Point(3, 374);
            this._roleButton.Name = "_roleButton";
            this._roleButton.Size = new System.Drawing.Size(75, 23);
            this._roleButton.TabIndex = 8;
            this._roleButton.Text = "&Role...";
            this._roleButton.Click += new System.EventHandler(this._roleButton_Click);
            // 
            // _kickButton
            // 
            this._kickButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._kickButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._kickButton.Location = new System.Drawing.Point(84, 374);
            this._kickButton.Name = "_kickButton";
            this._kickButton.Size = new System.Drawing.Size(75, 23);
            this._kickButton.TabIndex = 9;
            this._kickButton.Text = "&Kick";
            this._kickButton.Click += new System.EventHandler(this._kickButton_Click);
            // 
            // _banButton
            // 
            this._banButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._banButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._banButton.Location = new System.Drawing.Point(165, 374);
            this._banButton.Name = "_banButton";
            this._banButton.Size = new System.Drawing.Size(75, 23);
            this._banButton.TabIndex = 10;
            this._banButton.Text = "&Ban";
            this._banButton.Click += new System.EventHandler(this._banButton_Click);
            // 
            // _refreshButton
            // 
            this._refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._refreshButton.Location = new System.Drawing.Point(246, 374);
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.Size = new System.Drawing.Size(75, 23);
            this._refreshButton.TabIndex = 11;
            this._refreshButton.Text = "R&efresh";
            this._refreshButton.Click += new System.EventHandler(this._refreshButton_Click);
            // 
            // _roleMenu
            // 
            this._roleMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.moderatorToolStripMenuItem,
            this.participantToolStripMenuItem,
            this.visitorToolStripMenuItem,
            this.noneToolStripMenuItem});
            this._roleMenu.Name = "_roleMenu";
            this._roleMenu.Size = new System.Drawing.Size(137, 92);
            // 
            // moderatorToolStripMenuItem
            // 
            this.moderatorToolStripMenuItem.Name = "moderatorToolStripMenuItem";
            this.moderatorToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.moderatorToolStripMenuItem.Text = "&Moderator";
            this.moderatorToolStripMenuItem.Click += new System.EventHandler(this.moderatorToolStripMenuItem_Click);
            // 
            // participantToolStripMenuItem
            // 
            this.participantToolStripMenuItem.Name = "participantToolStripMenuItem";
            this.participantToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.participantToolStripMenuItem.Text = "&Participant";
            this.participantToolStripMenuItem.Click += new System.EventHandler(this.participantToolStripMenuItem_Click);
            // 
            // visitorToolStripMenuItem
            // 
            this.visitorToolStripMenuItem.Name = "visitorToolStripMenuItem";
            this.visitorToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.visitorToolStripMenuItem.Text = "&Visitor";
            this.visitorToolStripMenuItem.Click += new System.EventHandler(this.visitorToolStripMenuItem_Click);
            // 
            // noneToolStripMenuItem
            // 
            this.noneToolStripMenuItem.Name = "noneToolStripMenuItem";
            this.noneToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.noneToolStripMenuItem.Text = "&None";
            this.noneToolStripMenuItem.Click += new System.EventHandler(this.noneToolStripMenuItem_Click);
            // 
            // _occupants
            // 
            this._occupants.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._occupants.Location = new System.Drawing.Point(0, 0);
            this._occupants.Name = "_occupants";
            this._occupants.Size = new System.Drawing.Size(390, 368);
            this._occupants.TabIndex = 13;
            // 
            // MUCOccupantPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this._refreshButton);
            this.Controls.Add(this._occupants);
            this.Controls.Add(this._banButton);
            this.Controls.Add(this._roleButton);
            this.Controls.Add(this._kickButton);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "MUCOccupantPropertyPage";
            this._roleMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		internal System.Windows.Forms.Button _roleButton;
		internal System.Windows.Forms.Button _kickButton;
		internal System.Windows.Forms.Button _banButton;
		internal System.Windows.Forms.Button _refreshButton;
        private System.ComponentModel.IContainer components;

		#endregion

        #region Constructors

        ///<summary>
        /// Default constructor.
        ///</summary>
        public MUCOccupantPropertyPage() : base(PropertyTypes.MUCOccupant, "Occupants")
        {
            //
            // Required for designer support
            //
            InitializeComponent();
        }

        ///<summary>
        /// Creates the page for the given room.
        ///</summary>
        public MUCOccupantPropertyPage(MultiUserChatRoom room) : this()
        {
            // The parameterless constructor never calls Bind, so a page built that way has an
            // unbound editor.
            _room = room;
            _occupants.Bind(_room);
        }
        #endregion

		private void _roleButton_Click(object sender, System.EventArgs e)
		{
            // The offset is relative to the button, so the menu opens at its right edge, for
            // example at x = 75 for a 75-pixel-wide button.
            _roleMenu.Show(_roleButton, new Point(_roleButton.Width, 0));
		}

		private void moderatorToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            _occupants.ChangeRole(MUCRoleEnum.Moderator);
		}

		private void participantToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            _occupants.ChangeRole(MUCRoleEnum.Participant);
		}

		private void visitorToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            _occupants.ChangeRole(MUCRoleEnum.Visitor);
		}

		private void noneToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            _occupants.ChangeRole(MUCRoleEnum.None);
		}

		/// <summary>
		/// Kick uses the same call as the None menu item, setting the role to None.
		/// </summary>
		private void _kickButton_Click(object sender, System.EventArgs e)
		{
            _occupants.ChangeRole(MUCRoleEnum.None);
		}

		private void _banButton_Click(object sender, System.EventArgs e)
		{
            // Ban changes the affiliation to Outcast rather than the role.
            _occupants.ChangeAffiliation(MUCAffiliationEnum.Outcast);
		}

        private void _refreshButton_Click(object sender, EventArgs e)
        {
            _occupants.DataBindAsync(true);
        }

        #region Private fields

        private MUCOccupantEditor _occupants;
        private ContextMenuStrip _roleMenu;
        private ToolStripMenuItem moderatorToolStripMenuItem;
        private ToolStripMenuItem participantToolStripMenuItem;
        private ToolStripMenuItem visitorToolStripMenuItem;
        private ToolStripMenuItem noneToolStripMenuItem;
        private MultiUserChatRoom _room;

        #endregion

    }

}
