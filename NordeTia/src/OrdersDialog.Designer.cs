namespace NordeTia
{
    partial class OrdersDialog
    {
        System.ComponentModel.IContainer components = null; 
     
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
            System.Windows.Forms.ListViewItem listViewItem27 = new System.Windows.Forms.ListViewItem("AccountName");
            System.Windows.Forms.ListViewItem listViewItem29 = new System.Windows.Forms.ListViewItem("FCMNumber");
            System.Windows.Forms.ListViewItem listViewItem28 = new System.Windows.Forms.ListViewItem("UserID");
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("OriginalOrderID");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("OrderID");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("RouteOrderID");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Side");
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("Qty");
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("FillQty");
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("RmngQty");
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("Instrument");
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("Type");
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem("Status");
            System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem("LimitPrice");
            System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem("StopPrice");
            System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem("AvgFillPrice");
            System.Windows.Forms.ListViewItem listViewItem14 = new System.Windows.Forms.ListViewItem("NCAvgFillPrice");
            System.Windows.Forms.ListViewItem listViewItem15 = new System.Windows.Forms.ListViewItem("Duration");
            System.Windows.Forms.ListViewItem listViewItem16 = new System.Windows.Forms.ListViewItem("GTDDate");
            System.Windows.Forms.ListViewItem listViewItem17 = new System.Windows.Forms.ListViewItem("GTTTime");
            System.Windows.Forms.ListViewItem listViewItem18 = new System.Windows.Forms.ListViewItem("PlaceTime");
            System.Windows.Forms.ListViewItem listViewItem19 = new System.Windows.Forms.ListViewItem("StatusTime");
            System.Windows.Forms.ListViewItem listViewItem20 = new System.Windows.Forms.ListViewItem("Comment");
            System.Windows.Forms.ListViewItem listViewItem21 = new System.Windows.Forms.ListViewItem("LiquidityProvider");
            System.Windows.Forms.ListViewItem listViewItem22 = new System.Windows.Forms.ListViewItem("AutoTradeName");
            System.Windows.Forms.ListViewItem listViewItem23 = new System.Windows.Forms.ListViewItem("AutoTradeEntry");
            System.Windows.Forms.ListViewItem listViewItem24 = new System.Windows.Forms.ListViewItem("AutoTradeExit");
            this._listFields = new System.Windows.Forms.ListView();
            this._colFields = new System.Windows.Forms.ColumnHeader();
            this.label5 = new System.Windows.Forms.Label();
            this._btnSelectNone = new System.Windows.Forms.Button();
            this._btnSselectAll = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._cmbSide = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._cmbStatus = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._chkInsertColumns = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._cbAccountName = new System.Windows.Forms.ComboBox();
            this._cbFcmAccountId = new System.Windows.Forms.ComboBox();
            this.lbAccountID = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._edtContract = new QUAREVIARefEdit.QUAREVIARefEdit();
            this._toggleButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this._positionsCount = new System.Windows.Forms.NumericUpDown();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._positionsCount)).BeginInit();
            this.SuspendLayout();
            // 
            // panelOutput
            // 
            this.panelOutput.Controls.Add(this._toggleButton);
            this.panelOutput.Controls.Add(this.label3);
            this.panelOutput.Controls.Add(this._positionsCount);
            this.panelOutput.Location = new System.Drawing.Point(0, 433);
            this.panelOutput.Size = new System.Drawing.Size(358, 68);
            this.panelOutput.TabIndex = 2;
            this.panelOutput.Controls.SetChildIndex(this.outLabel, 0);
            this.panelOutput.Controls.SetChildIndex(this.m_outRefEdit, 0);
            this.panelOutput.Controls.SetChildIndex(this._positionsCount, 0);
            this.panelOutput.Controls.SetChildIndex(this.label3, 0);
            this.panelOutput.Controls.SetChildIndex(this._toggleButton, 0);
            // 
            // m_description
            // 
            this.m_description.Text = "Select orders data to display";
            // 
            // m_outRefEdit
            // 
            this.m_outRefEdit.Size = new System.Drawing.Size(204, 20);
            // 
            // _listFields
            // 
            this._listFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._listFields.CheckBoxes = true;
            this._listFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._colFields});
            this._listFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._listFields.HideSelection = false;
            listViewItem27.StateImageIndex = 0;
            listViewItem29.StateImageIndex = 0;
            listViewItem28.StateImageIndex = 0;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            listViewItem4.StateImageIndex = 0;
            listViewItem5.StateImageIndex = 0;
            listViewItem6.StateImageIndex = 0;
            listViewItem7.StateImageIndex = 0;
            listViewItem8.StateImageIndex = 0;
            listViewItem9.StateImageIndex = 0;
            listViewItem10.StateImageIndex = 0;
            listViewItem11.StateImageIndex = 0;
            listViewItem12.StateImageIndex = 0;
            listViewItem13.StateImageIndex = 0;
            listViewItem14.StateImageIndex = 0;
            listViewItem15.StateImageIndex = 0;
            listViewItem16.StateImageIndex = 0;
            listViewItem17.StateImageIndex = 0;
            listViewItem18.StateImageIndex = 0;
            listViewItem19.StateImageIndex = 0;
            listViewItem20.StateImageIndex = 0;
            listViewItem21.StateImageIndex = 0;
            listViewItem22.StateImageIndex = 0;
            listViewItem23.StateImageIndex = 0;
            listViewItem24.StateImageIndex = 0;
            this._listFields.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem27,
            listViewItem29,
            listViewItem28,
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7,
            listViewItem8,
            listViewItem9,
            listViewItem10,
            listViewItem11,
            listViewItem12,
            listViewItem13,
            listViewItem14,
            listViewItem15,
            listViewItem16,
            listViewItem17,
            listViewItem18,
            listViewItem19,
            listViewItem20,
            listViewItem21,
            listViewItem22,
            listViewItem23,
            listViewItem24});
            this._listFields.Location = new System.Drawing.Point(6, 38);
            this._listFields.MultiSelect = false;
            this._listFields.Name = "_listFields";
            this._listFields.Size = new System.Drawing.Size(336, 175);
            this._listFields.TabIndex = 2;
            this._listFields.UseCompatibleStateImageBehavior = false;
            this._listFields.View = System.Windows.Forms.View.Details;
            // 
            // _colFields
            // 
            this._colFields.Text = "Fields";
            this._colFields.Width = 250;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Location = new System.Drawing.Point(5, 43);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(170, 14);
            this.label5.TabIndex = 9;
            this.label5.Text = "Account name:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _btnSelectNone
            // 
            this._btnSelectNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSelectNone.Location = new System.Drawing.Point(267, 9);
            this._btnSelectNone.Name = "_btnSelectNone";
            this._btnSelectNone.Size = new System.Drawing.Size(75, 23);
            this._btnSelectNone.TabIndex = 1;
            this._btnSelectNone.Text = "Select none";
            this._btnSelectNone.UseVisualStyleBackColor = true;
            this._btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // _btnSselectAll
            // 
            this._btnSselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSselectAll.Location = new System.Drawing.Point(186, 9);
            this._btnSselectAll.Name = "_btnSselectAll";
            this._btnSselectAll.Size = new System.Drawing.Size(75, 23);
            this._btnSselectAll.TabIndex = 0;
            this._btnSselectAll.Text = "Select all";
            this._btnSselectAll.UseVisualStyleBackColor = true;
            this._btnSselectAll.Click += new System.EventHandler(this.btnSselectAll_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(5, 94);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(170, 14);
            this.label1.TabIndex = 102;
            this.label1.Text = "Order Side:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _cmbSide
            // 
            this._cmbSide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cmbSide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbSide.FormattingEnabled = true;
            this._cmbSide.Location = new System.Drawing.Point(182, 93);
            this._cmbSide.Name = "_cmbSide";
            this._cmbSide.Size = new System.Drawing.Size(160, 21);
            this._cmbSide.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(5, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(170, 14);
            this.label2.TabIndex = 104;
            this.label2.Text = "Order Status:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _cmbStatus
            // 
            this._cmbStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cmbStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbStatus.FormattingEnabled = true;
            this._cmbStatus.Location = new System.Drawing.Point(182, 119);
            this._cmbStatus.Name = "_cmbStatus";
            this._cmbStatus.Size = new System.Drawing.Size(160, 21);
            this._cmbStatus.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._chkInsertColumns);
            this.groupBox1.Controls.Add(this._btnSselectAll);
            this.groupBox1.Controls.Add(this._btnSelectNone);
            this.groupBox1.Controls.Add(this._listFields);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 193);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(358, 244);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Data";
            // 
            // _chkInsertColumns
            // 
            this._chkInsertColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._chkInsertColumns.AutoSize = true;
            this._chkInsertColumns.Location = new System.Drawing.Point(6, 220);
            this._chkInsertColumns.Name = "_chkInsertColumns";
            this._chkInsertColumns.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this._chkInsertColumns.Size = new System.Drawing.Size(138, 17);
            this._chkInsertColumns.TabIndex = 4;
            this._chkInsertColumns.Text = ":Insert names of column";
            this._chkInsertColumns.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._cbAccountName);
            this.groupBox2.Controls.Add(this._cbFcmAccountId);
            this.groupBox2.Controls.Add(this.lbAccountID);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this._edtContract);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this._cmbSide);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this._cmbStatus);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 34);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(358, 159);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Order Data request parameters";
            // 
            // _cbAccountName
            // 
            this._cbAccountName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cbAccountName.FormattingEnabled = true;
            this._cbAccountName.Location = new System.Drawing.Point(182, 42);
            this._cbAccountName.Margin = new System.Windows.Forms.Padding(2);
            this._cbAccountName.Name = "_cbAccountName";
            this._cbAccountName.Size = new System.Drawing.Size(160, 21);
            this._cbAccountName.TabIndex = 1;
            this._cbAccountName.SelectedIndexChanged += new System.EventHandler(this.onAccountSelectedIndexChanged);
            // 
            // _cbFcmAccountId
            // 
            this._cbFcmAccountId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cbFcmAccountId.FormattingEnabled = true;
            this._cbFcmAccountId.Location = new System.Drawing.Point(182, 16);
            this._cbFcmAccountId.Margin = new System.Windows.Forms.Padding(2);
            this._cbFcmAccountId.Name = "_cbFcmAccountId";
            this._cbFcmAccountId.Size = new System.Drawing.Size(160, 21);
            this._cbFcmAccountId.TabIndex = 0;
            this._cbFcmAccountId.SelectedIndexChanged += new System.EventHandler(this.onAccountSelectedIndexChanged);
            // 
            // lbAccountID
            // 
            this.lbAccountID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbAccountID.Location = new System.Drawing.Point(5, 20);
            this.lbAccountID.Name = "lbAccountID";
            this.lbAccountID.Size = new System.Drawing.Size(170, 14);
            this.lbAccountID.TabIndex = 113;
            this.lbAccountID.Text = "FCM account ID:";
            this.lbAccountID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(5, 69);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(170, 14);
            this.label4.TabIndex = 9;
            this.label4.Text = "Full symbol:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _edtContract
            // 
            this._edtContract.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._edtContract.Location = new System.Drawing.Point(182, 68);
            this._edtContract.Margin = new System.Windows.Forms.Padding(4);
            this._edtContract.MaximumSize = new System.Drawing.Size(1000, 100);
            this._edtContract.MinimumSize = new System.Drawing.Size(10, 20);
            this._edtContract.Name = "_edtContract";
            this._edtContract.Size = new System.Drawing.Size(160, 20);
            this._edtContract.TabIndex = 2;
            this._edtContract.UseAbsoluteRange = false;
            // 
            // _toggleButton
            // 
            this._toggleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._toggleButton.Image = IconResource.lock_closed;
            this._toggleButton.Location = new System.Drawing.Point(266, 35);
            this._toggleButton.Name = "_toggleButton";
            this._toggleButton.Size = new System.Drawing.Size(23, 24);
            this._toggleButton.TabIndex = 2;
            this._toggleButton.UseVisualStyleBackColor = true;
            this._toggleButton.Visible = false;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(5, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(170, 19);
            this.label3.TabIndex = 107;
            this.label3.Text = "Number of orders:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _positionsCount
            // 
            this._positionsCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._positionsCount.Location = new System.Drawing.Point(182, 37);
            this._positionsCount.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._positionsCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._positionsCount.Name = "_positionsCount";
            this._positionsCount.Size = new System.Drawing.Size(75, 20);
            this._positionsCount.TabIndex = 1;
            this._positionsCount.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // OrdersDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 539);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "OrdersDialog";
            this.Text = "Get Orders Data";
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._positionsCount)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView _listFields;
        private System.Windows.Forms.ColumnHeader _colFields;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button _btnSelectNone;
        private System.Windows.Forms.Button _btnSselectAll;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _cmbSide;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox _cmbStatus;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _toggleButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown _positionsCount;
        private System.Windows.Forms.Label lbAccountID;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox _chkInsertColumns;
        private System.Windows.Forms.ComboBox _cbAccountName;
        private System.Windows.Forms.ComboBox _cbFcmAccountId;
        private QUAREVIARefEdit.QUAREVIARefEdit _edtContract;
    }
}
