using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NordeTia {
public partial class OpenPositionsDialog {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;
    private GroupBox grpAccountSummary;
    private ListView m_posDataFields;
    private ColumnHeader Field;
    private Label lbAccountID;
    private CheckBox m_isInsertLabel;
    private Label label2;
    private NumericUpDown m_positionsCount;
    private Button btnSelectAll;
    private Button btnUnselect;
    private Button m_toggleButton;
    private Label m_accountNameLabel;
    private ComboBox _cbAccountName;
    private ComboBox _cbFcmAccountId;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Contract");
        System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Currency");
        System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Quantity");
        System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Price");
        System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("TradeSide");
        System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("OTE");
        System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("MVO");
        System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("UPL");
        System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("PositionDay");
        this.grpAccountSummary = new System.Windows.Forms.GroupBox();
        this.btnSelectAll = new System.Windows.Forms.Button();
        this.btnUnselect = new System.Windows.Forms.Button();
        this.m_isInsertLabel = new System.Windows.Forms.CheckBox();
        this.m_posDataFields = new System.Windows.Forms.ListView();
        this.Field = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
        this.lbAccountID = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.m_positionsCount = new System.Windows.Forms.NumericUpDown();
        this.m_toggleButton = new System.Windows.Forms.Button();
        this.m_accountNameLabel = new System.Windows.Forms.Label();
        this._cbAccountName = new System.Windows.Forms.ComboBox();
        this._cbFcmAccountId = new System.Windows.Forms.ComboBox();
        this.grpAccountSummary.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_positionsCount)).BeginInit();
        this.panelOutput.SuspendLayout();
        this.panelTop.SuspendLayout();
        this.panelBottom.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
        this.SuspendLayout();
        // 
        // panelOutput
        // 
        this.panelOutput.Controls.Add(this.m_toggleButton);
        this.panelOutput.Controls.Add(this.label2);
        this.panelOutput.Controls.Add(this.m_positionsCount);
        this.panelOutput.Location = new System.Drawing.Point(0, 280);
        this.panelOutput.Size = new System.Drawing.Size(293, 63);
        this.panelOutput.TabIndex = 3;
        this.panelOutput.Controls.SetChildIndex(this.outLabel, 0);
        this.panelOutput.Controls.SetChildIndex(this.m_outRefEdit, 0);
        this.panelOutput.Controls.SetChildIndex(this.m_positionsCount, 0);
        this.panelOutput.Controls.SetChildIndex(this.label2, 0);
        this.panelOutput.Controls.SetChildIndex(this.m_toggleButton, 0);
        // 
        // m_description
        // 
        this.m_description.Text = "Select position data to display";
        // 
        // m_outRefEdit
        // 
        this.m_outRefEdit.Size = new System.Drawing.Size(210, 20);
        // 
        // grpAccountSummary
        //
        this.grpAccountSummary.Controls.Add(this.btnSelectAll);
        this.grpAccountSummary.Controls.Add(this.btnUnselect);
        this.grpAccountSummary.Controls.Add(this.m_isInsertLabel);
        this.grpAccountSummary.Controls.Add(this.m_posDataFields);
        this.grpAccountSummary.Location = new System.Drawing.Point(-4, 93);
        this.grpAccountSummary.Name = "grpAccountSummary";
        this.grpAccountSummary.Size = new System.Drawing.Size(302, 186);
        this.grpAccountSummary.TabIndex = 2;
        this.grpAccountSummary.TabStop = false;
        this.grpAccountSummary.Text = "Fields";
        // 
        // btnSelectAll
        // 
        this.btnSelectAll.Location = new System.Drawing.Point(125, 13);
        this.btnSelectAll.Name = "btnSelectAll";
        this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
        this.btnSelectAll.TabIndex = 0;
        this.btnSelectAll.Text = "Select All";
        this.btnSelectAll.UseVisualStyleBackColor = true;
        this.btnSelectAll.Click += new System.EventHandler(btnSelectAll_Click);
        // 
        // btnUnselect
        // 
        this.btnUnselect.Location = new System.Drawing.Point(206, 13);
        this.btnUnselect.Name = "btnUnselect";
        this.btnUnselect.Size = new System.Drawing.Size(75, 23);
        this.btnUnselect.TabIndex = 1;
        this.btnUnselect.Text = "Select none";
        this.btnUnselect.UseVisualStyleBackColor = true;
        this.btnUnselect.Click += new System.EventHandler(btnUnselect_Click);
        // 
        // m_isInsertLabel
        // 
        this.m_isInsertLabel.AutoSize = true;
        this.m_isInsertLabel.Location = new System.Drawing.Point(9, 163);
        this.m_isInsertLabel.Name = "m_isInsertLabel";
        this.m_isInsertLabel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.m_isInsertLabel.Size = new System.Drawing.Size(138, 17);
        this.m_isInsertLabel.TabIndex = 3;
        this.m_isInsertLabel.Text = ":Insert names of column";
        this.m_isInsertLabel.UseVisualStyleBackColor = true;
        // 
        // m_posDataFields
        // 
        this.m_posDataFields.CheckBoxes = true;
        this.m_posDataFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Field});
        this.m_posDataFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.m_posDataFields.HideSelection = false;
        listViewItem1.StateImageIndex = 0;
        listViewItem2.StateImageIndex = 0;
        listViewItem3.StateImageIndex = 0;
        listViewItem4.StateImageIndex = 0;
        listViewItem5.StateImageIndex = 0;
        listViewItem6.StateImageIndex = 0;
        listViewItem7.StateImageIndex = 0;
        listViewItem8.StateImageIndex = 0;
        listViewItem9.StateImageIndex = 0;
        this.m_posDataFields.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7,
            listViewItem8,
            listViewItem9});
        this.m_posDataFields.Location = new System.Drawing.Point(13, 42);
        this.m_posDataFields.MultiSelect = false;
        this.m_posDataFields.Name = "m_posDataFields";
        this.m_posDataFields.Size = new System.Drawing.Size(268, 114);
        this.m_posDataFields.TabIndex = 2;
        this.m_posDataFields.UseCompatibleStateImageBehavior = false;
        this.m_posDataFields.View = System.Windows.Forms.View.Details;
        // 
        // Field
        // 
        this.Field.Text = "Field";
        this.Field.Width = 150;
        // 
        // lbAccountID
        // 
        this.lbAccountID.AutoSize = true;
        this.lbAccountID.Location = new System.Drawing.Point(23, 42);
        this.lbAccountID.Name = "lbAccountID";
        this.lbAccountID.Size = new System.Drawing.Size(88, 13);
        this.lbAccountID.TabIndex = 107;
        this.lbAccountID.Text = "FCM account ID:";
        this.lbAccountID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(8, 37);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(103, 13);
        this.label2.TabIndex = 104;
        this.label2.Text = "Number of positions:";
        this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // m_positionsCount
        // 
        this.m_positionsCount.Location = new System.Drawing.Point(117, 37);
        this.m_positionsCount.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
        this.m_positionsCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        this.m_positionsCount.Name = "m_positionsCount";
        this.m_positionsCount.Size = new System.Drawing.Size(75, 20);
        this.m_positionsCount.TabIndex = 1;
        this.m_positionsCount.Value = new decimal(new int[] { 5, 0, 0, 0 });
        // 
        //m_toggleButton
        //
        this.m_toggleButton.Image = IconResource.lock_closed;
        this.m_toggleButton.Location = new System.Drawing.Point(200, 35);
        this.m_toggleButton.Name = "m_toggleButton";
        this.m_toggleButton.Size = new System.Drawing.Size(23, 24);
        this.m_toggleButton.TabIndex = 2;
        this.m_toggleButton.UseVisualStyleBackColor = true;
        this.m_toggleButton.Visible = false;
        this.m_toggleButton.Click += new System.EventHandler(m_toggleButton_Click);
        // 
        // m_accountNameLabel
        //
        this.m_accountNameLabel.AutoSize = true;
        this.m_accountNameLabel.Location = new System.Drawing.Point(32, 68);
        this.m_accountNameLabel.Name = "m_accountNameLabel";
        this.m_accountNameLabel.Size = new System.Drawing.Size(79, 13);
        this.m_accountNameLabel.TabIndex = 110;
        this.m_accountNameLabel.Text = "Account name:";
        this.m_accountNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // _cbAccountName
        //
        this._cbAccountName.FormattingEnabled = true;
        this._cbAccountName.Location = new System.Drawing.Point(112, 66);
        this._cbAccountName.Name = "_cbAccountName";
        this._cbAccountName.Size = new System.Drawing.Size(165, 21);
        this._cbAccountName.TabIndex = 1;
        this._cbAccountName.SelectedIndexChanged += new System.EventHandler(onAccountSelectedIndexChanged);
        // 
        // _cbFcmAccountId
        // 
        this._cbFcmAccountId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this._cbFcmAccountId.FormattingEnabled = true;
        this._cbFcmAccountId.Location = new System.Drawing.Point(112, 40);
        this._cbFcmAccountId.Name = "_cbFcmAccountId";
        this._cbFcmAccountId.Size = new System.Drawing.Size(165, 21);
        this._cbFcmAccountId.TabIndex = 0;
        this._cbFcmAccountId.SelectedIndexChanged += new System.EventHandler(onAccountSelectedIndexChanged);
        // 
        // OpenPositionsDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(293, 381);
        this.Controls.Add(this.m_accountNameLabel);
        this.Controls.Add(this._cbAccountName);
        this.Controls.Add(this.grpAccountSummary);
        this.Controls.Add(this._cbFcmAccountId);
        this.Controls.Add(this.lbAccountID);
        this.Name = "OpenPositionsDialog";
        this.Text = "Get Positions Data";
        this.Controls.SetChildIndex(this.panelBottom, 0);
        this.Controls.SetChildIndex(this.panelTop, 0);
        this.Controls.SetChildIndex(this.panelOutput, 0);
        this.Controls.SetChildIndex(this.lbAccountID, 0);
        this.Controls.SetChildIndex(this._cbFcmAccountId, 0);
        this.Controls.SetChildIndex(this.grpAccountSummary, 0);
        this.Controls.SetChildIndex(this._cbAccountName, 0);
        this.Controls.SetChildIndex(this.m_accountNameLabel, 0);
        this.panelOutput.ResumeLayout(false);
        this.panelOutput.PerformLayout();
        this.panelTop.ResumeLayout(false);
        this.panelTop.PerformLayout();
        this.panelBottom.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
        this.grpAccountSummary.ResumeLayout(false);
        this.grpAccountSummary.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_positionsCount)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
}
