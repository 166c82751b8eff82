namespace ChatApp
{
    partial class MessagingWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessagingWindow));
            this.tsMessaging = new System.Windows.Forms.ToolStrip();
            this.tsBtnEmoticon = new System.Windows.Forms.ToolStripButton();
            this.tsBtnAdd = new System.Windows.Forms.ToolStripButton();
            this.tsBtnAllow = new System.Windows.Forms.ToolStripButton();
            this.tsBtnBlock = new System.Windows.Forms.ToolStripButton();
            this.tsBtnFileTransfer = new System.Windows.Forms.ToolStripButton();
            this.tsBtnChatHistory = new System.Windows.Forms.ToolStripButton();
            this.tsBtnCompanyProfile = new System.Windows.Forms.ToolStripButton();
            this.tsBtnSellOffers = new System.Windows.Forms.ToolStripButton();
            this.tsBtnProducts = new System.Windows.Forms.ToolStripButton();
            this.tsBtnViewInfo = new System.Windows.Forms.ToolStripButton();
            this.tsInviteContacts = new System.Windows.Forms.ToolStripButton();
            this.tsBtnLanguage = new System.Windows.Forms.ToolStripSplitButton();
            this.pnlEmoticon = new System.Windows.Forms.Panel();
            this.btnWink = new System.Windows.Forms.Button();
            this.btnTongue = new System.Windows.Forms.Button();
            this.btnSurprise = new System.Windows.Forms.Button();
            this.btnSmile = new System.Windows.Forms.Button();
            this.btnFace = new System.Windows.Forms.Button();
            this.btnSick = new System.Windows.Forms.Button();
            this.btnSad = new System.Windows.Forms.Button();
            this.btnNerd = new System.Windows.Forms.Button();
            this.btnLaughing = new System.Windows.Forms.Button();
            this.btnHappy = new System.Windows.Forms.Button();
            this.btnCrying = new System.Windows.Forms.Button();
            this.btnCool = new System.Windows.Forms.Button();
            this.btnBlushing = new System.Windows.Forms.Button();
            this.btnAngry = new System.Windows.Forms.Button();
            this.timerStatus = new System.Windows.Forms.Timer(this.components);
            this.topPanel = new System.Windows.Forms.Panel();
            this.lblCCList = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.cmCCList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsAddCCList = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlNotification = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.toolTipLblCC = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.msgHistoryWindow = new System.Windows.Forms.WebBrowser();
            this.pnlMessages = new ChatApp.Utils.ShapedPanel();
            this.tbMessages = new System.Windows.Forms.TextBox();
            this.tsMessaging.SuspendLayout();
            this.pnlEmoticon.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.cmCCList.SuspendLayout();
            this.pnlNotification.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlMessages.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMessaging
            // 
            this.tsMessaging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsMessaging.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.tsMessaging.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnEmoticon,
            this.tsBtnAdd,
            this.tsBtnAllow,
            this.tsBtnBlock,
            this.tsBtnFileTransfer,
            this.tsBtnChatHistory,
            this.tsBtnCompanyProfile,
            this.tsBtnSellOffers,
            this.tsBtnProducts,
            this.tsBtnViewInfo,
            this.tsInviteContacts,
            this.tsBtnLanguage});
            this.tsMessaging.Location = new System.Drawing.Point(0, 0);
            this.tsMessaging.Name = "tsMessaging";
            this.tsMessaging.Size = new System.Drawing.Size(1001, 35);
            this.tsMessaging.TabIndex = 1;
            this.tsMessaging.Text = "toolStrip1";
            this.tsMessaging.Enter += new System.EventHandler(this.tbMessages_Enter);
            // 
            // tsBtnEmoticon
            // 
            this.tsBtnEmoticon.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnEmoticon.Image")));
            this.tsBtnEmoticon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnEmoticon.Name = "tsBtnEmoticon";
            this.tsBtnEmoticon.Size = new System.Drawing.Size(78, 32);
            this.tsBtnEmoticon.Text = "Emoticon";
            this.tsBtnEmoticon.Click += new System.EventHandler(this.tsBtnEmoticon_Click);
            // 
            // tsBtnAdd
            // 
            this.tsBtnAdd.Image = global::ChatApp.Properties.Resources.add;
            this.tsBtnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnAdd.Name = "tsBtnAdd";
            this.tsBtnAdd.Size = new System.Drawing.Size(49, 32);
            this.tsBtnAdd.Text = "Add";
            this.tsBtnAdd.Click += new System.EventHandler(this.tsBtnAdd_Click);
            // 
            // tsBtnAllow
            // 
            this.tsBtnAllow.Image = global::ChatApp.Properties.Resources.allow;
            this.tsBtnAllow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnAllow.Name = "tsBtnAllow";
            this.tsBtnAllow.Size = new System.Drawing.Size(57, 32);
            this.tsBtnAllow.Text = "Allow";
            this.tsBtnAllow.Click += new System.EventHandler(this.tsBtnAllow_Click);
            // 
            // tsBtnBlock
            // 
            this.tsBtnBlock.Image = global::ChatApp.Properties.Resources.block1;
            this.tsBtnBlock.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnBlock.Name = "tsBtnBlock";
            this.tsBtnBlock.Size = new System.Drawing.Size(56, 32);
            this.tsBtnBlock.Text = "Block";
            this.tsBtnBlock.Click += new System.EventHandler(this.tsBtnBlock_Click);
            // 
            // tsBtnFileTransfer
            // 
            this.tsBtnFileTransfer.Image = global::ChatApp.Properties.Resources.file_transfer;
            this.tsBtnFileTransfer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnFileTransfer.Name = "tsBtnFileTransfer";
            this.tsBtnFileTransfer.Size = new System.Drawing.Size(74, 32);
            this.tsBtnFileTransfer.Text = "Send File";
            this.tsBtnFileTransfer.Click += new System.EventHandler(this.tsBtnFileTransfer_Click);
            // 
            // tsBtnChatHistory
            // 
            this.tsBtnChatHistory.Image = global::ChatApp.Properties.Resources.chat_history;
            this.tsBtnChatHistory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnChatHistory.Name = "tsBtnChatHistory";
            this.tsBtnChatHistory.Size = new System.Drawing.Size(93, 32);
            this.tsBtnChatHistory.Text = "Chat History";
            this.tsBtnChatHistory.Click += new System.EventHandler(this.tsBtnChatHistory_Click);
            // 
            // tsBtnCompanyProfile
            // 
            this.tsBtnCompanyProfile.Image = global::ChatApp.Properties.Resources.profile;
            this.tsBtnCompanyProfile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnCompanyProfile.Name = "tsBtnCompanyProfile";
            this.tsBtnCompanyProfile.Size = new System.Drawing.Size(61, 32);
            this.tsBtnCompanyProfile.Text = "Profile";
            this.tsBtnCompanyProfile.ToolTipText = "View Contact's Profile";
            this.tsBtnCompanyProfile.Click += new System.EventHandler(this.tsBtnCompanyProfile_Click);
            // 
            // tsBtnSellOffers
            // 
            this.tsBtnSellOffers.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnSellOffers.Image")));
            this.tsBtnSellOffers.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnSellOffers.Name = "tsBtnSellOffers";
            this.tsBtnSellOffers.Size = new System.Drawing.Size(80, 32);
            this.tsBtnSellOffers.Text = "Sell Offers";
            this.tsBtnSellOffers.ToolTipText = "View Contact's Sell Offers";
            this.tsBtnSellOffers.Click += new System.EventHandler(this.tsBtnSellOffers_Click);
            // 
            // tsBtnProducts
            // 
            this.tsBtnProducts.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnProducts.Image")));
            this.tsBtnProducts.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnProducts.Name = "tsBtnProducts";
            this.tsBtnProducts.Size = new System.Drawing.Size(74, 32);
            this.tsBtnProducts.Text = "Products";
            this.tsBtnProducts.ToolTipText = "View Contact's Products";
            this.tsBtnProducts.Click += new System.EventHandler(this.tsBtnProducts_Click);
            // 
            // tsBtnViewInfo
            // 
            this.tsBtnViewInfo.Image = global::ChatApp.Properties.Resources.user48;
            this.tsBtnViewInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnViewInfo.Name = "tsBtnViewInfo";
            this.tsBtnViewInfo.Size = new System.Drawing.Size(76, 32);
            this.tsBtnViewInfo.Text = "View Info";
            this.tsBtnViewInfo.Click += new System.EventHandler(this.tsBtnViewInfo_Click);
            // 
            // tsInviteContacts
            // 
            this.tsInviteContacts.Image = ((System.Drawing.Image)(resources.GetObject("tsInviteContacts.Image")));
            this.tsInviteContacts.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsInviteContacts.Name = "tsInviteContacts";
            this.tsInviteContacts.Size = new System.Drawing.Size(56, 32);
            this.tsInviteContacts.Text = "Invite";
            this.tsInviteContacts.Click += new System.EventHandler(this.tsInviteContacts_Click);
            // 
            // tsBtnLanguage
            // 
            this.tsBtnLanguage.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnLanguage.Image")));
            this.tsBtnLanguage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnLanguage.Name = "tsBtnLanguage";
            this.tsBtnLanguage.Size = new System.Drawing.Size(87, 32);
            this.tsBtnLanguage.Text = "Translate";
            // 
            // pnlEmoticon
            // 
            this.pnlEmoticon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlEmoticon.BackColor = System.Drawing.Color.White;
            this.pnlEmoticon.Controls.Add(this.btnWink);
            this.pnlEmoticon.Controls.Add(this.btnTongue);
            this.pnlEmoticon.Controls.Add(this.btnSurprise);
            this.pnlEmoticon.Controls.Add(this.btnSmile);
            this.pnlEmoticon.Controls.Add(this.btnFace);
            this.pnlEmoticon.Controls.Add(this.btnSick);
            this.pnlEmoticon.Controls.Add(this.btnSad);
            this.pnlEmoticon.Controls.Add(this.btnNerd);
            this.pnlEmoticon.Controls.Add(this.btnLaughing);
            this.pnlEmoticon.Controls.Add(this.btnHappy);
            this.pnlEmoticon.Controls.Add(this.btnCrying);
            this.pnlEmoticon.Controls.Add(this.btnCool);
            this.pnlEmoticon.Controls.Add(this.btnBlushing);
            this.pnlEmoticon.Controls.Add(this.btnAngry);
            this.pnlEmoticon.Location = new System.Drawing.Point(12, 248);
            this.pnlEmoticon.Name = "pnlEmoticon";
            this.pnlEmoticon.Size = new System.Drawing.Size(505, 45);
            this.pnlEmoticon.TabIndex = 2;
            this.pnlEmoticon.Visible = false;
            // 
            // btnWink
            // 
            this.btnWink.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnWink.Image = ((System.Drawing.Image)(resources.GetObject("btnWink.Image")));
            this.btnWink.Location = new System.Drawing.Point(470, 9);
            this.btnWink.Name = "btnWink";
            this.btnWink.Size = new System.Drawing.Size(30, 27);
            this.btnWink.TabIndex = 13;
            this.btnWink.Tag = ";)";
            this.btnWink.UseVisualStyleBackColor = true;
            this.btnWink.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnTongue
            // 
            this.btnTongue.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTongue.Image = ((System.Drawing.Image)(resources.GetObject("btnTongue.Image")));
            this.btnTongue.Location = new System.Drawing.Point(222, 9);
            this.btnTongue.Name = "btnTongue";
            this.btnTongue.Size = new System.Drawing.Size(30, 27);
            this.btnTongue.TabIndex = 12;
            this.btnTongue.Tag = ":p";
            this.btnTongue.UseVisualStyleBackColor = true;
            this.btnTongue.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnSurprise
            // 
            this.btnSurprise.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSurprise.Image = ((System.Drawing.Image)(resources.GetObject("btnSurprise.Image")));
            this.btnSurprise.Location = new System.Drawing.Point(435, 9);
            this.btnSurprise.Name = "btnSurprise";
            this.btnSurprise.Size = new System.Drawing.Size(30, 27);
            this.btnSurprise.TabIndex = 11;
            this.btnSurprise.Tag = ":o";
            this.btnSurprise.UseVisualStyleBackColor = true;
            this.btnSurprise.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnSmile
            // 
            this.btnSmile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSmile.Image = ((System.Drawing.Image)(resources.GetObject("btnSmile.Image")));
            this.btnSmile.Location = new System.Drawing.Point(186, 9);
            this.btnSmile.Name = "btnSmile";
            this.btnSmile.Size = new System.Drawing.Size(30, 27);
            this.btnSmile.TabIndex = 10;
            this.btnSmile.Tag = ":c";
            this.btnSmile.UseVisualStyleBackColor = true;
            this.btnSmile.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnFace
            // 
            this.btnFace.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFace.Image = ((System.Drawing.Image)(resources.GetObject("btnFace.Image")));
            this.btnFace.Location = new System.Drawing.Point(113, 9);
            this.btnFace.Name = "btnFace";
            this.btnFace.Size = new System.Drawing.Size(30, 27);
            this.btnFace.TabIndex = 9;
            this.btnFace.Tag = ":)";
            this.btnFace.UseVisualStyleBackColor = true;
            this.btnFace.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnSick
            // 
            this.btnSick.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSick.Image = ((System.Drawing.Image)(resources.GetObject("btnSick.Image")));
            this.btnSick.Location = new System.Drawing.Point(77, 9);
            this.btnSick.Name = "btnSick";
            this.btnSick.Size = new System.Drawing.Size(30, 27);
            this.btnSick.TabIndex = 8;
            this.btnSick.Tag = ":s";
            this.btnSick.UseVisualStyleBackColor = true;
            this.btnSick.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnSad
            // 
            this.btnSad.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSad.Image = ((System.Drawing.Image)(resources.GetObject("btnSad.Image")));
            this.btnSad.Location = new System.Drawing.Point(40, 9);
            this.btnSad.Name = "btnSad";
            this.btnSad.Size = new System.Drawing.Size(30, 27);
            this.btnSad.TabIndex = 7;
            this.btnSad.Tag = ":(";
            this.btnSad.UseVisualStyleBackColor = true;
            this.btnSad.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnNerd
            // 
            this.btnNerd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNerd.Image = ((System.Drawing.Image)(resources.GetObject("btnNerd.Image")));
            this.btnNerd.Location = new System.Drawing.Point(3, 9);
            this.btnNerd.Name = "btnNerd";
            this.btnNerd.Size = new System.Drawing.Size(30, 27);
            this.btnNerd.TabIndex = 6;
            this.btnNerd.Tag = ":k";
            this.btnNerd.UseVisualStyleBackColor = true;
            this.btnNerd.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnLaughing
            // 
            this.btnLaughing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLaughing.Image = ((System.Drawing.Image)(resources.GetObject("btnLaughing.Image")));
            this.btnLaughing.Location = new System.Drawing.Point(399, 9);
            this.btnLaughing.Name = "btnLaughing";
            this.btnLaughing.Size = new System.Drawing.Size(30, 27);
            this.btnLaughing.TabIndex = 5;
            this.btnLaughing.Tag = ":l";
            this.btnLaughing.UseVisualStyleBackColor = true;
            this.btnLaughing.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnHappy
            // 
            this.btnHappy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHappy.Image = ((System.Drawing.Image)(resources.GetObject("btnHappy.Image")));
            this.btnHappy.Location = new System.Drawing.Point(150, 9);
            this.btnHappy.Name = "btnHappy";
            this.btnHappy.Size = new System.Drawing.Size(30, 27);
            this.btnHappy.TabIndex = 4;
            this.btnHappy.Tag = ":d";
            this.btnHappy.UseVisualStyleBackColor = true;
            this.btnHappy.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnCrying
            // 
            this.btnCrying.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCrying.Image = ((System.Drawing.Image)(resources.GetObject("btnCrying.Image")));
            this.btnCrying.Location = new System.Drawing.Point(364, 9);
            this.btnCrying.Name = "btnCrying";
            this.btnCrying.Size = new System.Drawing.Size(30, 27);
            this.btnCrying.TabIndex = 3;
            this.btnCrying.Tag = ":'(";
            this.btnCrying.UseVisualStyleBackColor = true;
            this.btnCrying.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnCool
            // 
            this.btnCool.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCool.Image = ((System.Drawing.Image)(resources.GetObject("btnCool.Image")));
            this.btnCool.Location = new System.Drawing.Point(329, 9);
            this.btnCool.Name = "btnCool";
            this.btnCool.Size = new System.Drawing.Size(30, 27);
            this.btnCool.TabIndex = 2;
            this.btnCool.Tag = ":b";
            this.btnCool.UseVisualStyleBackColor = true;
            this.btnCool.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnBlushing
            // 
            this.btnBlushing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBlushing.Image = ((System.Drawing.Image)(resources.GetObject("btnBlushing.Image")));
            this.btnBlushing.Location = new System.Drawing.Point(294, 9);
            this.btnBlushing.Name = "btnBlushing";
            this.btnBlushing.Size = new System.Drawing.Size(30, 27);
            this.btnBlushing.TabIndex = 1;
            this.btnBlushing.Tag = ":$";
            this.btnBlushing.UseVisualStyleBackColor = true;
            this.btnBlushing.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // btnAngry
            // 
            this.btnAngry.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAngry.Image = ((System.Drawing.Image)(resources.GetObject("btnAngry.Image")));
            this.btnAngry.Location = new System.Drawing.Point(258, 9);
            this.btnAngry.Name = "btnAngry";
            this.btnAngry.Size = new System.Drawing.Size(30, 27);
            this.btnAngry.TabIndex = 0;
            this.btnAngry.Tag = ":x";
            this.btnAngry.UseVisualStyleBackColor = true;
            this.btnAngry.Click += new System.EventHandler(this.btnSmily_Click);
            // 
            // timerStatus
            // 
            this.timerStatus.Interval = 60000;
            this.timerStatus.Tick += new System.EventHandler(this.timerStatus_Tick);
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(206)))), ((int)(((byte)(230)))));
            this.topPanel.Controls.Add(this.lblCCList);
            this.topPanel.Controls.Add(this.lblTitle);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(1025, 37);
            this.topPanel.TabIndex = 11;
            this.topPanel.Enter += new System.EventHandler(this.tbMessages_Enter);
            // 
            // lblCCList
            // 
            this.lblCCList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCCList.AutoEllipsis = true;
            this.lblCCList.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblCCList.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(90)))), ((int)(((byte)(136)))));
            this.lblCCList.Location = new System.Drawing.Point(394, 9);
            this.lblCCList.Name = "lblCCList";
            this.lblCCList.Size = new System.Drawing.Size(628, 19);
            this.lblCCList.TabIndex = 3;
            this.lblCCList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Corbel", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(90)))), ((int)(((byte)(136)))));
            this.lblTitle.Location = new System.Drawing.Point(10, 6);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(328, 28);
            this.lblTitle.TabIndex = 2;
            // 
            // cmCCList
            // 
            this.cmCCList.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cmCCList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.tsAddCCList});
            this.cmCCList.Name = "cmCCList";
            this.cmCCList.Size = new System.Drawing.Size(149, 32);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(145, 6);
            // 
            // tsAddCCList
            // 
            this.tsAddCCList.Name = "tsAddCCList";
            this.tsAddCCList.Size = new System.Drawing.Size(148, 22);
            this.tsAddCCList.Text = "Invite Contact";
            // 
            // pnlNotification
            // 
            this.pnlNotification.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlNotification.BackColor = System.Drawing.Color.LightGoldenrodYellow;
            this.pnlNotification.Controls.Add(this.lblMessage);
            this.pnlNotification.Location = new System.Drawing.Point(12, 37);
            this.pnlNotification.Name = "pnlNotification";
            this.pnlNotification.Size = new System.Drawing.Size(1001, 22);
            this.pnlNotification.TabIndex = 3;
            this.pnlNotification.Visible = false;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(9, 4);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(0, 14);
            this.lblMessage.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(206)))), ((int)(((byte)(230)))));
            this.panel1.Controls.Add(this.tsMessaging);
            this.panel1.Location = new System.Drawing.Point(12, 296);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1001, 35);
            this.panel1.TabIndex = 14;
            // 
            // msgHistoryWindow
            // 
            this.msgHistoryWindow.AllowWebBrowserDrop = false;
            this.msgHistoryWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.msgHistoryWindow.IsWebBrowserContextMenuEnabled = false;
            this.msgHistoryWindow.Location = new System.Drawing.Point(15, 58);
            this.msgHistoryWindow.MinimumSize = new System.Drawing.Size(20, 20);
            this.msgHistoryWindow.Name = "msgHistoryWindow";
            this.msgHistoryWindow.ScriptErrorsSuppressed = true;
            this.msgHistoryWindow.ScrollBarsEnabled = false;
            this.msgHistoryWindow.Size = new System.Drawing.Size(998, 232);
            this.msgHistoryWindow.TabIndex = 0;
            this.msgHistoryWindow.TabStop = false;
            this.msgHistoryWindow.WebBrowserShortcutsEnabled = false;
            this.msgHistoryWindow.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.msgHistoryWindow_PreviewKeyDown);
            // 
            // pnlMessages
            // 
            this.pnlMessages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMessages.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.pnlMessages.Controls.Add(this.tbMessages);
            this.pnlMessages.Edge = 2;
            this.pnlMessages.Location = new System.Drawing.Point(12, 331);
            this.pnlMessages.Name = "pnlMessages";
            this.pnlMessages.Padding = new System.Windows.Forms.Padding(5);
            this.pnlMessages.Size = new System.Drawing.Size(1001, 54);
            this.pnlMessages.TabIndex = 12;
            // 
            // tbMessages
            // 
            this.tbMessages.AllowDrop = true;
            this.tbMessages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMessages.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMessages.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tbMessages.Location = new System.Drawing.Point(8, 8);
            this.tbMessages.MaxLength = 500;
            this.tbMessages.Multiline = true;
            this.tbMessages.Name = "tbMessages";
            this.tbMessages.Size = new System.Drawing.Size(985, 38);
            this.tbMessages.TabIndex = 0;
            this.tbMessages.TextChanged += new System.EventHandler(this.tbMessages_TextChanged);
            this.tbMessages.DragDrop += new System.Windows.Forms.DragEventHandler(this.tbMessages_DragDrop);
            this.tbMessages.Leave += new System.EventHandler(this.tbMessages_Leave);
            this.tbMessages.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbMessages_KeyPress);
            this.tbMessages.Enter += new System.EventHandler(this.tbMessages_Enter);
            this.tbMessages.DragEnter += new System.Windows.Forms.DragEventHandler(this.tbMessages_DragEnter);
            // 
            // MessagingWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1025, 394);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlNotification);
            this.Controls.Add(this.pnlMessages);
            this.Controls.Add(this.pnlEmoticon);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.msgHistoryWindow);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "MessagingWindow";
            this.Load += new System.EventHandler(this.MessagingWindow_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnMessagingWindowFormClosed);
            this.Click += new System.EventHandler(this.MessagingWindow_Click);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MessagingWindow_FormClosing);
            this.Resize += new System.EventHandler(this.MessagingWindow_Resize);
            this.tsMessaging.ResumeLayout(false);
            this.tsMessaging.PerformLayout();
            this.pnlEmoticon.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.cmCCList.ResumeLayout(false);
            this.pnlNotification.ResumeLayout(false);
            this.pnlNotification.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlMessages.ResumeLayout(false);
            this.pnlMessages.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser msgHistoryWindow;
        public System.Windows.Forms.ToolStrip tsMessaging;
        private System.Windows.Forms.ToolStripButton tsBtnAdd;
        private System.Windows.Forms.ToolStripButton tsBtnBlock;
        private System.Windows.Forms.ToolStripButton tsBtnFileTransfer;
        private System.Windows.Forms.ToolStripButton tsBtnChatHistory;
        private System.Windows.Forms.ToolStripButton tsBtnAllow;
        public System.Windows.Forms.TextBox tbMessages;
        private System.Windows.Forms.Panel pnlEmoticon;
        private System.Windows.Forms.Button btnAngry;
        private System.Windows.Forms.Button btnCrying;
        private System.Windows.Forms.Button btnCool;
        private System.Windows.Forms.Button btnBlushing;
        private System.Windows.Forms.Button btnLaughing;
        private System.Windows.Forms.Button btnHappy;
        private System.Windows.Forms.Button btnNerd;
        private System.Windows.Forms.Button btnSick;
        private System.Windows.Forms.Button btnSad;
        private System.Windows.Forms.Button btnSurprise;
        private System.Windows.Forms.Button btnSmile;
        private System.Windows.Forms.Button btnFace;
        private System.Windows.Forms.Button btnWink;
        private System.Windows.Forms.Button btnTongue;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Label lblTitle;
        private ChatApp.Utils.ShapedPanel pnlMessages;
        private System.Windows.Forms.Panel pnlNotification;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Timer timerStatus;
        private System.Windows.Forms.ToolStripButton tsBtnCompanyProfile;
        private System.Windows.Forms.ToolStripButton tsBtnSellOffers;
        private System.Windows.Forms.ToolStripButton tsBtnProducts;
        private System.Windows.Forms.ToolStripButton tsBtnViewInfo;
        private System.Windows.Forms.ContextMenuStrip cmCCList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsAddCCList;
        private System.Windows.Forms.ToolStripButton tsInviteContacts;
        private System.Windows.Forms.Label lblCCList;
        private System.Windows.Forms.ToolTip toolTipLblCC;
        public System.Windows.Forms.ToolStripButton tsBtnEmoticon;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripSplitButton tsBtnLanguage;
    }
}
