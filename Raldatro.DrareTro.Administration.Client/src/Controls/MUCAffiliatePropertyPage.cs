/*
 * Manages a chat room's affiliation list from a property page. An embedded affiliate editor fills
 * most of the page, and four buttons along the bottom act on it. The Add and Affiliation buttons
 * each open a context menu beside themselves, and every item in those menus passes one affiliation
 * value to the editor, either to add users with it or to change affiliations to it. Delete and the
 * None (Delete) item both send the Delete value. Only the constructor that takes a room binds the
 * editor; the parameterless one just builds the controls.
 */
using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Administration.MultiUserChat;


namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public class MUCAffiliatePropertyPage : PropertyControl
    {
        #region Controls
        private MUCAffiliateEditor _affiliates;
        internal Button _refreshButton;
        internal Button _affiliationButton;
        internal Button _addButton;
        internal Button _deleteButton;
        private ContextMenuStrip _addContextMenu;
        private ContextMenuStrip _affiliationContextMenu;
        private ToolStripMenuItem asOwnerToolStripMenuItem;
        private ToolStripMenuItem asMemberToolStripMenuItem;
        private ToolStripMenuItem asOutcastToolStripMenuItem;
        private ToolStripMenuItem asAdminToolStripMenuItem;
        private ToolStripMenuItem ownerToolStripMenuItem;
        private ToolStripMenuItem adminToolStripMenuItem;
        private ToolStripMenuItem memberToolStripMenuItem;
        private ToolStripMenuItem noneDeleteToolStripMenuItem;
        private ToolStripMenuItem outcastToolStripMenuItem;
        #endregion

        #region Member Fields
        private MultiUserChatRoom _room;
        #endregion

        #region Constructors
        public MUCAffiliatePropertyPage()
            : base(PropertyTypes.MUCAffiliate, "Affiliates")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to this() first so that InitializeComponent has created _affiliates before Bind
        /// is called on it; binding before that would dereference a null field.
        /// </summary>
        public MUCAffiliatePropertyPage(MultiUserChatRoom room)
            : this()
        {
            this._room = room;
            this._affiliates.Bind(room);
        }
        #endregion

        #region Designer Generated Code
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Both context menus were created with this.components as their container, so disposing it
        /// here releases them along with the page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._affiliates = new MUCAffiliateEditor();
            this._refreshButton = new Button();
            this._affiliationButton = new Button();
            this._addButton = new Button();
            this._deleteButton = new Button();
            this._addContextMenu = new ContextMenuStrip(this.components);
            this.asOwnerToolStripMenuItem = new ToolStripMenuItem();
            this.asAdminToolStripMenuItem = new ToolStripMenuItem();
            this.asMemberToolStripMenuItem = new ToolStripMenuItem();
            this.asOutcastToolStripMenuItem = new ToolStripMenuItem();
            this._affiliationContextMenu = new ContextMenuStrip(this.components);
            this.ownerToolStripMenuItem = new ToolStripMenuItem();
            this.adminToolStripMenuItem = new ToolStripMenuItem();
            this.memberToolStripMenuItem = new ToolStripMenuItem();
            this.noneDeleteToolStripMenuItem = new ToolStripMenuItem();
            this.outcastToolStripMenuItem = new ToolStripMenuItem();
            this._addContextMenu.SuspendLayout();
            this._affiliationContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _affiliates
            // 
            this._affiliates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._affiliates.Location = new System.Drawing.Point(0, 0);
            this._affiliates.Name = "_affiliates";
            this._affiliates.Size = new System.Drawing.Size(390, 368);
            this._affiliates.TabIndex = 0;
            // 
            // _refreshButton
            // 
            this._refreshButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._refreshButton.FlatStyle = FlatStyle.System;
            this._refreshButton.Location = new System.Drawing.Point(246, 374);
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.Size = new System.Drawing.Size(75, 23);
            this._refreshButton.TabIndex = 15;
            this._refreshButton.Text = "R&efresh";
            this._refreshButton.Click += new EventHandler(this._refreshButton_Click);
            // 
            // _affiliationButton
            // 
            this._affiliationButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._affiliationButton.FlatStyle = FlatStyle.System;
            this._affiliationButton.Location = new System.Drawing.Point(165, 374);
            this._affiliationButton.Name = "_affiliationButton";
            this._affiliationButton.Size = new System.Drawing.Size(75, 23);
            this._affiliationButton.TabIndex = 14;
            this._affiliationButton.Text = "A&ffiliation...";
            this._affiliationButton.Click += new EventHandler(this._affiliationButton_Click);
            // 
            // _addButton
            // 
            this._addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._addButton.FlatStyle = FlatStyle.System;
            this._addButton.Location = new System.Drawing.Point(3, 374);
            this._addButton.Name = "_addButton";
            this._addButton.Size = new System.Drawing.Size(75, 23);
            this._addButton.TabIndex = 12;
            this._addButton.Text = "&Add User(s)...";
            this._addButton.Click += new EventHandler(this._addButton_Click);
            // 
            // _deleteButton
            // 
            this._deleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._deleteButton.FlatStyle = FlatStyle.System;
            this._deleteButton.Location = new System.Drawing.Point(84, 374);
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(75, 23);
            this._deleteButton.TabIndex = 13;
            this._deleteButton.Text = "&Delete";
            this._deleteButton.Click += new EventHandler(this._deleteButton_Click);
            // 
            // _addContextMenu
            // 
            this._addContextMenu.Items.AddRange(new ToolStripItem[] {
                this.asOwnerToolStripMenuItem,
                this.asAdminToolStripMenuItem,
                this.asMemberToolStripMenuItem,
                this.asOutcastToolStripMenuItem});
            this._addContextMenu.Name = "_addContextMenu";
            this._addContextMenu.Size = new System.Drawing.Size(139, 92);
            // 
            // asOwnerToolStripMenuItem
            // 
            this.asOwnerToolStripMenuItem.Name = "asOwnerToolStripMenuItem";
            this.asOwnerToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.asOwnerToolStripMenuItem.Text = "As &Owner";
            this.asOwnerToolStripMenuItem.Click += new EventHandler(this.asOwnerToolStripMenuItem_Click);
            // 
            // asAdminToolStripMenuItem
            // 
            this.asAdminToolStripMenuItem.Name = "asAdminToolStripMenuItem";
            this.asAdminToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.asAdminToolStripMenuItem.Text = "As &Admin";
            this.asAdminToolStripMenuItem.Click += new EventHandler(this.asAdminToolStripMenuItem_Click);
            // 
            // asMemberToolStripMenuItem
            // 
            this.asMemberToolStripMenuItem.Name = "asMemberToolStripMenuItem";
            this.asMemberToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.asMemberToolStripMenuItem.Text = "As &Member";
            this.asMemberToolStripMenuItem.Click += new EventHandler(this.asMemberToolStripMenuItem_Click);
            // 
            // asOutcastToolStripMenuItem
            // 
            this.asOutcastToolStripMenuItem.Name = "asOutcastToolStripMenuItem";
            this.asOutcastToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.asOutcastToolStripMenuItem.Text = "As &Outcast";
            this.asOutcastToolStripMenuItem.Click += new EventHandler(this.asOutcastToolStripMenuItem_Click);
            // 
            // _affiliationContextMenu
            // 
            this._affiliationContextMenu.Items.AddRange(new ToolStripItem[] {
                this.ownerToolStripMenuItem,
                this.adminToolStripMenuItem,
                this.memberToolStripMenuItem,
                this.noneDeleteToolStripMenuItem,
                this.outcastToolStripMenuItem});
            this._affiliationContextMenu.Name = "_affiliationContextMenu";
            this._affiliationContextMenu.Size = new System.Drawing.Size(153, 114);
            // 
            // ownerToolStripMenuItem
            // 
            this.ownerToolStripMenuItem.Name = "ownerToolStripMenuItem";
            this.ownerToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.ownerToolStripMenuItem.Text = "&Owner";
            this.ownerToolStripMenuItem.Click += new EventHandler(this.ownerToolStripMenuItem_Click);
            // 
            // adminToolStripMenuItem
            // 
            this.adminToolStripMenuItem.Name = "adminToolStripMenuItem";
            this.adminToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.adminToolStripMenuItem.Text = "&Admin";
            this.adminToolStripMenuItem.Click += new EventHandler(this.adminToolStripMenuItem_Click);
            // 
            // memberToolStripMenuItem
            // 
            this.memberToolStripMenuItem.Name = "memberToolStripMenuItem";
            this.memberToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.memberToolStripMenuItem.Text = "&Member";
            this.memberToolStripMenuItem.Click += new EventHandler(this.memberToolStripMenuItem_Click);
            // 
            // noneDeleteToolStripMenuItem
            // 
            this.noneDeleteToolStripMenuItem.Name = "noneDeleteToolStripMenuItem";
            this.noneDeleteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.noneDeleteToolStripMenuItem.Text = "&None (Delete)";
            this.noneDeleteToolStripMenuItem.Click += new EventHandler(this.noneDeleteToolStripMenuItem_Click);
            // 
            // outcastToolStripMenuItem
            // 
            this.outcastToolStripMenuItem.Name = "outcastToolStripMenuItem";
            this.outcastToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.outcastToolStripMenuItem.Text = "&Outcast";
            this.outcastToolStripMenuItem.Click += new EventHandler(this.outcastToolStripMenuItem_Click);
            // 
            // MUCAffiliatePropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this._refreshButton);
            this.Controls.Add(this._affiliationButton);
            this.Controls.Add(this._addButton);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._affiliates);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "MUCAffiliatePropertyPage";
            this._addContextMenu.ResumeLayout(false);
            this._affiliationContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Event Generation
        private void _addButton_Click(object sender, EventArgs e)
        {
            // Offsets the menu by the button's own width, so it opens at the button's right edge,
            // e.g. x = 75 for the 75-pixel-wide button.
            this._addContextMenu.Show(this._addButton, new System.Drawing.Point(this._addButton.Width, 0));
        }

        private void asOwnerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The four add handlers differ only in the affiliation value they hand to
            // AddUserAffiliates.
            this._affiliates.AddUserAffiliates(MUCAffiliationEnum.Owner);
        }

        private void asAdminToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.AddUserAffiliates(MUCAffiliationEnum.Admin);
        }

        private void asMemberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.AddUserAffiliates(MUCAffiliationEnum.Member);
        }

        private void asOutcastToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.AddUserAffiliates(MUCAffiliationEnum.Outcast);
        }

        /// <summary>
        /// Sends the same Delete value as the None (Delete) menu item, so the button and that item
        /// do the same thing.
        /// </summary>
        private void _deleteButton_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Delete);
        }

        private void _affiliationButton_Click(object sender, EventArgs e)
        {
            this._affiliationContextMenu.Show(this._affiliationButton, new System.Drawing.Point(this._affiliationButton.Width, 0));
        }

        /// <summary>
        /// Unlike the add handlers, these menu handlers call ChangeAffiliation rather than
        /// AddUserAffiliates.
        /// </summary>
        private void ownerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Owner);
        }

        private void adminToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Admin);
        }

        private void memberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Member);
        }

        private void noneDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Delete);
        }

        private void outcastToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._affiliates.ChangeAffiliation(MUCAffiliationEnum.Outcast);
        }

        private void _refreshButton_Click(object sender, EventArgs e)
        {
            this._affiliates.DataBindAsync(true);
        }
        #endregion
    
    }
}
