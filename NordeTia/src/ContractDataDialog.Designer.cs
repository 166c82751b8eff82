using System.ComponentModel;
using System.Windows.Forms;
using QUAREVIARefEdit;

namespace NordeTia
{
    partial class ContractDataDialog
    {
        private CheckBox m_isInsertLabel;
        private SearchListView m_fields;
        private QUAREVIARefEdit.QUAREVIARefEdit m_contractName;
        private NumericUpDown m_session;
        private ComboBox m_typeFormat;
        private Label label1;
        private Label label3;
        private Label label4;
        private ToolTip m_tooltip;
        private GroupBox m_labelsGroup;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_isInsertLabel = new System.Windows.Forms.CheckBox();
            m_fields = new NordeTia.SearchListView();
            m_contractName = new QUAREVIARefEdit.QUAREVIARefEdit();
            m_session = new System.Windows.Forms.NumericUpDown();
            m_typeFormat = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            m_tooltip = new System.Windows.Forms.ToolTip(components);
            m_labelsGroup = new System.Windows.Forms.GroupBox();
            panelOutput.SuspendLayout();
            panelTop.SuspendLayout();
            panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(m_session)).BeginInit();
            m_labelsGroup.SuspendLayout();
            SuspendLayout();
            // 
            // m_description
            // 
            m_description.Text = "Select contract and market data to display";
            // 
            // m_isInsertLabel
            // 
            m_isInsertLabel.AutoSize = true;
            m_isInsertLabel.Location = new System.Drawing.Point(5, 373);
            m_isInsertLabel.Name = "m_isInsertLabel";
            m_isInsertLabel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            m_isInsertLabel.Size = new System.Drawing.Size(138, 17);
            m_isInsertLabel.TabIndex = 5;
            m_isInsertLabel.Text = ":Insert names of column";
            m_isInsertLabel.UseVisualStyleBackColor = true;
            // 
            // m_fields
            // 
            m_fields.Dock = System.Windows.Forms.DockStyle.Top;
            m_fields.Location = new System.Drawing.Point(3, 16);
            m_fields.Name = "m_fields";
            m_fields.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            m_fields.Size = new System.Drawing.Size(315, 283);
            m_fields.TabIndex = 4;
            // 
            // m_contractName
            // 
            m_contractName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            m_contractName.Location = new System.Drawing.Point(61, 43);
            m_contractName.MaximumSize = new System.Drawing.Size(1000, 100);
            m_contractName.MinimumSize = new System.Drawing.Size(10, 20);
            m_contractName.Name = "m_contractName";
            m_contractName.Size = new System.Drawing.Size(241, 20);
            m_contractName.TabIndex = 0;
            m_contractName.UseAbsoluteRange = false;
            m_contractName.Validating += new System.ComponentModel.CancelEventHandler(m_contractName_Validating);
            // 
            // m_session
            // 
            m_session.Location = new System.Drawing.Point(103, 424);
            m_session.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            m_session.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            m_session.Name = "m_session";
            m_session.Size = new System.Drawing.Size(55, 20);
            m_session.TabIndex = 7;
            m_session.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            // 
            // m_typeFormat
            // 
            m_typeFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_typeFormat.FormattingEnabled = true;
            m_typeFormat.Location = new System.Drawing.Point(103, 396);
            m_typeFormat.Name = "m_typeFormat";
            m_typeFormat.Size = new System.Drawing.Size(199, 21);
            m_typeFormat.TabIndex = 6;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(5, 45);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(50, 13);
            label1.TabIndex = 9;
            label1.Text = "Contract:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(5, 358);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(85, 13);
            label3.TabIndex = 10;
            label3.Text = "Session number:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(5, 331);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(75, 13);
            label4.TabIndex = 11;
            label4.Text = "Format output:";
            // 
            // m_labelsGroup
            // 
            m_labelsGroup.Controls.Add(label3);
            m_labelsGroup.Controls.Add(label4);
            m_labelsGroup.Controls.Add(m_fields);
            m_labelsGroup.Location = new System.Drawing.Point(0, 68);
            m_labelsGroup.Name = "m_labelsGroup";
            m_labelsGroup.Size = new System.Drawing.Size(321, 383);
            m_labelsGroup.TabIndex = 103;
            m_labelsGroup.TabStop = false;
            m_labelsGroup.Text = "Contract labels";
            // 
            // ContractDataDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(318, 522);
            Controls.Add(m_isInsertLabel);
            Controls.Add(label1);
            Controls.Add(m_typeFormat);
            Controls.Add(m_session);
            Controls.Add(m_contractName);
            Controls.Add(m_labelsGroup);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            MinimumSize = new System.Drawing.Size(325, 43);
            Name = "ContractDataDialog";
            ShowIcon = false;
            Text = "Get Market Data";
            Controls.SetChildIndex(m_labelsGroup, 0);
            Controls.SetChildIndex(m_contractName, 0);
            Controls.SetChildIndex(m_session, 0);
            Controls.SetChildIndex(m_typeFormat, 0);
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(m_isInsertLabel, 0);
            Controls.SetChildIndex(panelBottom, 0);
            Controls.SetChildIndex(panelOutput, 0);
            Controls.SetChildIndex(panelTop, 0);
            panelOutput.ResumeLayout(false);
            panelOutput.PerformLayout();
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(m_session)).EndInit();
            m_labelsGroup.ResumeLayout(false);
            m_labelsGroup.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
