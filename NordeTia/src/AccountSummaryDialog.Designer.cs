namespace NordeTia
{
    partial class AccountSummaryDialog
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

        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("PurchasingPower");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("TotalMargin");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("AccountBalance");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Currency");
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("OTE");
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("MVO");
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("NLV");
            this.grpAccountSummary = new System.Windows.Forms.GroupBox();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnUnselect = new System.Windows.Forms.Button();
            this.m_isInsertLabel = new System.Windows.Forms.CheckBox();
            this.m_accSummaryFields = new System.Windows.Forms.ListView();
            this.Field = new System.Windows.Forms.ColumnHeader();
            this.lbAccountID = new System.Windows.Forms.Label();
            this.m_accountNameLabel = new System.Windows.Forms.Label();
            this._cbAccountName = new System.Windows.Forms.ComboBox();
            this._cbFcmAccountId = new System.Windows.Forms.ComboBox();
            this.m_currencyLabel = new System.Windows.Forms.Label();
            this.m_currencyRefEdit = new QUAREVIARefEdit.QUAREVIARefEdit();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.grpAccountSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOutput
            // 
            this.panelOutput.Location = new System.Drawing.Point(0, 280);
            this.panelOutput.Size = new System.Drawing.Size(293, 38);
            this.panelOutput.TabIndex = 3;
            // 
            // panelTop
            // 
            this.panelTop.Size = new System.Drawing.Size(293, 34);
            // 
            // m_description
            // 
            this.m_description.Size = new System.Drawing.Size(147, 13);
            this.m_description.Text = "Select account summary data to display";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(208, 7);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(127, 7);
            // 
            // panelBottom
            // 
            this.panelBottom.Location = new System.Drawing.Point(0, 318);
            this.panelBottom.Size = new System.Drawing.Size(293, 38);
            // 
            // m_outRefEdit
            // 
            this.m_outRefEdit.Size = new System.Drawing.Size(222, 20);
            // 
            // grpAccountSummary
            // 
            this.grpAccountSummary.Controls.Add(this.btnSelectAll);
            this.grpAccountSummary.Controls.Add(this.btnUnselect);
            this.grpAccountSummary.Controls.Add(this.m_isInsertLabel);
            this.grpAccountSummary.Controls.Add(this.m_accSummaryFields);
            this.grpAccountSummary.Location = new System.Drawing.Point(-4, 119);
            this.grpAccountSummary.Name = "grpAccountSummary";
            this.grpAccountSummary.Size = new System.Drawing.Size(332, 205);
            this.grpAccountSummary.TabIndex = 2;
            this.grpAccountSummary.TabStop = false;
            this.grpAccountSummary.Text = "Fields";
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(155, 13);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
            this.btnSelectAll.TabIndex = 0;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnUnselect
            // 
            this.btnUnselect.Location = new System.Drawing.Point(236, 13);
            this.btnUnselect.Name = "btnUnselect";
            this.btnUnselect.Size = new System.Drawing.Size(75, 23);
            this.btnUnselect.TabIndex = 1;
            this.btnUnselect.Text = "Select none";
            this.btnUnselect.UseVisualStyleBackColor = true;
            this.btnUnselect.Click += new System.EventHandler(this.btnUnselect_Click);
            // 
            // m_isInsertLabel
            // 
            this.m_isInsertLabel.AutoSize = true;
            this.m_isInsertLabel.Location = new System.Drawing.Point(9, 182);
            this.m_isInsertLabel.Name = "m_isInsertLabel";
            this.m_isInsertLabel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.m_isInsertLabel.Size = new System.Drawing.Size(138, 17);
            this.m_isInsertLabel.TabIndex = 3;
            this.m_isInsertLabel.Text = ":Insert names of column";
            this.m_isInsertLabel.UseVisualStyleBackColor = true;
            // 
            // m_accSummaryFields
            // 
            this.m_accSummaryFields.CheckBoxes = true;
            this.m_accSummaryFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Field});
            this.m_accSummaryFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_accSummaryFields.HideSelection = false;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            listViewItem4.StateImageIndex = 0;
            listViewItem5.StateImageIndex = 0;
            listViewItem6.StateImageIndex = 0;
            listViewItem7.StateImageIndex = 0;
            this.m_accSummaryFields.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7});
            this.m_accSummaryFields.Location = new System.Drawing.Point(13, 42);
            this.m_accSummaryFields.MultiSelect = false;
            this.m_accSummaryFields.Name = "m_accSummaryFields";
            this.m_accSummaryFields.Size = new System.Drawing.Size(298, 133);
            this.m_accSummaryFields.TabIndex = 2;
            this.m_accSummaryFields.UseCompatibleStateImageBehavior = false;
            this.m_accSummaryFields.View = System.Windows.Forms.View.Details;
            // 
            // Field
            // 
            this.Field.Text = "Field";
            this.Field.Width = 150;
            // 
            // lbAccountID
            // 
            this.lbAccountID.Location = new System.Drawing.Point(3, 42);
            this.lbAccountID.Name = "lbAccountID";
            this.lbAccountID.Size = new System.Drawing.Size(138, 13);
            this.lbAccountID.TabIndex = 107;
            this.lbAccountID.Text = "FCM account ID:";
            this.lbAccountID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_accountNameLabel
            // 
            this.m_accountNameLabel.Location = new System.Drawing.Point(3, 68);
            this.m_accountNameLabel.Name = "m_accountNameLabel";
            this.m_accountNameLabel.Size = new System.Drawing.Size(138, 13);
            this.m_accountNameLabel.TabIndex = 110;
            this.m_accountNameLabel.Text = "Account name:";
            this.m_accountNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_currencyLabel
            // 
            this.m_currencyLabel.Location = new System.Drawing.Point(3, 94);
            this.m_currencyLabel.Name = "m_currencyLabel";
            this.m_currencyLabel.Size = new System.Drawing.Size(138, 13);
            this.m_currencyLabel.TabIndex = 110;
            this.m_currencyLabel.Text = "Currency (empty for total):";
            this.m_currencyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_currencyRefEdit
            // 
            this.m_currencyRefEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_currencyRefEdit.Location = new System.Drawing.Point(142, 92);
            this.m_currencyRefEdit.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.m_currencyRefEdit.MaximumSize = new System.Drawing.Size(1000, 100);
            this.m_currencyRefEdit.MinimumSize = new System.Drawing.Size(100, 20);
            this.m_currencyRefEdit.Name = "m_currencyRefEdit";
            this.m_currencyRefEdit.Size = new System.Drawing.Size(165, 21);
            this.m_currencyRefEdit.TabIndex = 2;
            this.m_currencyRefEdit.UseAbsoluteRange = false;
            this.m_currencyRefEdit.Validating += new System.ComponentModel.CancelEventHandler(this.m_currencyRefEdit_Validating);
            // 
            // _cbAccountName
            // 
            this._cbAccountName.FormattingEnabled = true;
            this._cbAccountName.Location = new System.Drawing.Point(142, 66);
            this._cbAccountName.Name = "_cbAccountName";
            this._cbAccountName.Size = new System.Drawing.Size(165, 21);
            this._cbAccountName.TabIndex = 1;
            this._cbAccountName.SelectedIndexChanged += new System.EventHandler(this.onAccountSelectedIndexChanged);
            // 
            // _cbFcmAccountId
            // 
            this._cbFcmAccountId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._cbFcmAccountId.FormattingEnabled = true;
            this._cbFcmAccountId.Location = new System.Drawing.Point(142, 40);
            this._cbFcmAccountId.Name = "_cbFcmAccountId";
            this._cbFcmAccountId.Size = new System.Drawing.Size(165, 21);
            this._cbFcmAccountId.TabIndex = 0;
            this._cbFcmAccountId.SelectedIndexChanged += new System.EventHandler(this.onAccountSelectedIndexChanged);
            // 
            // AccountSummaryDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(323, 401);
            this.Controls.Add(this.m_currencyRefEdit);
            this.Controls.Add(this.m_currencyLabel);
            this.Controls.Add(this.m_accountNameLabel);
            this.Controls.Add(this._cbAccountName);
            this.Controls.Add(this.grpAccountSummary);
            this.Controls.Add(this._cbFcmAccountId);
            this.Controls.Add(this.lbAccountID);
            this.Name = "AccountSummaryDialog";
            this.Text = "Get Account Summary Data";
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.Controls.SetChildIndex(this.lbAccountID, 0);
            this.Controls.SetChildIndex(this._cbFcmAccountId, 0);
            this.Controls.SetChildIndex(this.grpAccountSummary, 0);
            this.Controls.SetChildIndex(this._cbAccountName, 0);
            this.Controls.SetChildIndex(this.m_accountNameLabel, 0);
            this.Controls.SetChildIndex(this.m_currencyLabel, 0);
            this.Controls.SetChildIndex(this.m_currencyRefEdit, 0);
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.grpAccountSummary.ResumeLayout(false);
            this.grpAccountSummary.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox grpAccountSummary;
        private System.Windows.Forms.ListView m_accSummaryFields;
        private QUAREVIARefEdit.QUAREVIARefEdit m_currencyRefEdit;
        private System.Windows.Forms.ColumnHeader Field;
        private System.Windows.Forms.Label lbAccountID;
        private System.Windows.Forms.CheckBox m_isInsertLabel;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnUnselect;
        private System.Windows.Forms.Label m_accountNameLabel;
        private System.Windows.Forms.ComboBox _cbAccountName;
        private System.Windows.Forms.ComboBox _cbFcmAccountId;
        private System.Windows.Forms.Label m_currencyLabel;
    }
}
