namespace NordeTia
{
  partial class SearchListView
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
      this.m_searchEdit = new System.Windows.Forms.TextBox();
      this.m_btnSelectAll = new System.Windows.Forms.Button();
      this.m_btnSelectNone = new System.Windows.Forms.Button();
      this.m_listView = new System.Windows.Forms.ListView();
      this.m_colCheckBox = new System.Windows.Forms.ColumnHeader();
      this.m_colName = new System.Windows.Forms.ColumnHeader();
      this.m_tableLayout = new System.Windows.Forms.TableLayoutPanel();
      this.m_tableLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_searchEdit
      // 
      this.m_searchEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.m_searchEdit.Location = new System.Drawing.Point(3, 5);
      this.m_searchEdit.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
      this.m_searchEdit.Name = "m_searchEdit";
      this.m_searchEdit.Size = new System.Drawing.Size(180, 20);
      this.m_searchEdit.TabIndex = 0;
      // 
      // m_btnSelectAll
      // 
      this.m_btnSelectAll.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.m_btnSelectAll.Location = new System.Drawing.Point(201, 5);
      this.m_btnSelectAll.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.m_btnSelectAll.Name = "m_btnSelectAll";
      this.m_btnSelectAll.Size = new System.Drawing.Size(75, 20);
      this.m_btnSelectAll.TabIndex = 1;
      this.m_btnSelectAll.Text = "Select All";
      this.m_btnSelectAll.UseVisualStyleBackColor = true;
      // 
      // m_btnSelectNone
      // 
      this.m_btnSelectNone.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.m_btnSelectNone.Location = new System.Drawing.Point(282, 5);
      this.m_btnSelectNone.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.m_btnSelectNone.Name = "m_btnSelectNone";
      this.m_btnSelectNone.Size = new System.Drawing.Size(76, 20);
      this.m_btnSelectNone.TabIndex = 2;
      this.m_btnSelectNone.Text = "Select None";
      this.m_btnSelectNone.UseVisualStyleBackColor = true;
      // 
      // m_listView
      // 
      this.m_listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colCheckBox,
            this.m_colName});
      this.m_tableLayout.SetColumnSpan(this.m_listView, 3);
      this.m_listView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_listView.FullRowSelect = true;
      this.m_listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.m_listView.HideSelection = false;
      this.m_listView.HoverSelection = true;
      this.m_listView.Location = new System.Drawing.Point(3, 33);
      this.m_listView.Margin = new System.Windows.Forms.Padding(3, 3, 14, 3);
      this.m_listView.MultiSelect = false;
      this.m_listView.Name = "m_listView";
      this.m_listView.OwnerDraw = true;
      this.m_listView.Size = new System.Drawing.Size(357, 347);
      this.m_listView.TabIndex = 3;
      this.m_listView.UseCompatibleStateImageBehavior = false;
      this.m_listView.View = System.Windows.Forms.View.Details;
      this.m_listView.VirtualMode = true;
      // 
      // m_tableLayout
      // 
      this.m_tableLayout.ColumnCount = 3;
      this.m_tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.m_tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 81F));
      this.m_tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 92F));
      this.m_tableLayout.Controls.Add(this.m_searchEdit, 0, 0);
      this.m_tableLayout.Controls.Add(this.m_listView, 0, 1);
      this.m_tableLayout.Controls.Add(this.m_btnSelectNone, 2, 0);
      this.m_tableLayout.Controls.Add(this.m_btnSelectAll, 1, 0);
      this.m_tableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_tableLayout.Location = new System.Drawing.Point(0, 0);
      this.m_tableLayout.Name = "m_tableLayout";
      this.m_tableLayout.RowCount = 2;
      this.m_tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.m_tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.m_tableLayout.Size = new System.Drawing.Size(375, 383);
      this.m_tableLayout.TabIndex = 4;
      // 
      // SearchListView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_tableLayout);
      this.Name = "SearchListView";
      this.Size = new System.Drawing.Size(375, 383);
      this.m_tableLayout.ResumeLayout(false);
      this.m_tableLayout.PerformLayout();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.ColumnHeader m_colCheckBox;
    private System.Windows.Forms.ColumnHeader m_colName;
    internal System.Windows.Forms.TextBox m_searchEdit;
    internal System.Windows.Forms.Button m_btnSelectAll;
    internal System.Windows.Forms.Button m_btnSelectNone;
    internal System.Windows.Forms.ListView m_listView;
    private System.Windows.Forms.TableLayoutPanel m_tableLayout;
  }
}
