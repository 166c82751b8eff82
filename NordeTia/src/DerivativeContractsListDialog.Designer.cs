using System.Windows.Forms;
using QUAREVIARefEdit;

namespace NordeTia
{
    partial class DerivativeContractsListDialog
    {
        private System.ComponentModel.IContainer components = null;
        private Label m_commodityLabel;
        private Label m_instrumentTypeLabel;
        private RadioButton m_futuresRadioBtn;
        private RadioButton m_optionRadioBtn;
        private RadioButton m_fixedIncomeRadioBtn;
        private Label m_optionTypeLabel;
        private RadioButton m_callOptionRadioBtn;
        private RadioButton m_putOptionRadioBtn;
        private Panel m_InstrumentTypePanel;
        private Panel m_OptionTypePanel;
        private NumericUpDown m_optionsSeries;
        private Label m_OptionSeriesLabel;
        private NumericUpDown m_greaterAtTheMoney;
        private NumericUpDown m_lessAtTheMoney;
        private Label m_strikesGreaterLabel;
        private Label m_strikesLessLabel;
        private GroupBox m_optionsGroupBox;
        private QUAREVIARefEdit.QUAREVIARefEdit m_commodityRefEdit;
        private GroupBox m_contractSettingsGroup;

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
            this.m_commodityLabel = new System.Windows.Forms.Label();
            this.m_commodityRefEdit = new QUAREVIARefEdit.QUAREVIARefEdit();
            this.m_instrumentTypeLabel = new System.Windows.Forms.Label();
            this.m_futuresRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_optionRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_fixedIncomeRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_optionTypeLabel = new System.Windows.Forms.Label();
            this.m_callOptionRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_putOptionRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_InstrumentTypePanel = new System.Windows.Forms.Panel();
            this.m_OptionTypePanel = new System.Windows.Forms.Panel();
            this.m_optionsSeries = new System.Windows.Forms.NumericUpDown();
            this.m_OptionSeriesLabel = new System.Windows.Forms.Label();
            this.m_greaterAtTheMoney = new System.Windows.Forms.NumericUpDown();
            this.m_lessAtTheMoney = new System.Windows.Forms.NumericUpDown();
            this.m_strikesGreaterLabel = new System.Windows.Forms.Label();
            this.m_strikesLessLabel = new System.Windows.Forms.Label();
            this.m_contractSettingsGroup = new System.Windows.Forms.GroupBox();
            this.m_optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.m_InstrumentTypePanel.SuspendLayout();
            this.m_OptionTypePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_optionsSeries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_greaterAtTheMoney)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lessAtTheMoney)).BeginInit();
            this.m_contractSettingsGroup.SuspendLayout();
            this.m_optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_commodityLabel
            // 
            this.m_commodityLabel.AutoSize = true;
            this.m_commodityLabel.Location = new System.Drawing.Point(4, 25);
            this.m_commodityLabel.Name = "m_commodityLabel";
            this.m_commodityLabel.Size = new System.Drawing.Size(106, 13);
            this.m_commodityLabel.TabIndex = 10;
            this.m_commodityLabel.Text = "Commodity/Contract:";
            // 
            // m_commodityRefEdit
            // 
            this.m_commodityRefEdit.Location = new System.Drawing.Point(114, 22);
            this.m_commodityRefEdit.MaximumSize = new System.Drawing.Size(1000, 200);
            this.m_commodityRefEdit.MinimumSize = new System.Drawing.Size(100, 20);
            this.m_commodityRefEdit.Name = "m_commodityRefEdit";
            this.m_commodityRefEdit.Size = new System.Drawing.Size(160, 20);
            this.m_commodityRefEdit.TabIndex = 0;
            this.m_commodityRefEdit.UseAbsoluteRange = false;
            this.m_commodityRefEdit.Validating += new System.ComponentModel.CancelEventHandler(this.m_commodityRefEdit_Validating);
            // 
            // m_instrumentTypeLabel
            // 
            this.m_instrumentTypeLabel.AutoSize = true;
            this.m_instrumentTypeLabel.Location = new System.Drawing.Point(12, 56);
            this.m_instrumentTypeLabel.Name = "m_instrumentTypeLabel";
            this.m_instrumentTypeLabel.Size = new System.Drawing.Size(34, 13);
            this.m_instrumentTypeLabel.TabIndex = 12;
            this.m_instrumentTypeLabel.Text = "Type:";
            // 
            // m_futuresRadioBtn
            // 
            this.m_futuresRadioBtn.AutoSize = true;
            this.m_futuresRadioBtn.Checked = true;
            this.m_futuresRadioBtn.Location = new System.Drawing.Point(3, 7);
            this.m_futuresRadioBtn.Name = "m_futuresRadioBtn";
            this.m_futuresRadioBtn.Size = new System.Drawing.Size(60, 17);
            this.m_futuresRadioBtn.TabIndex = 1;
            this.m_futuresRadioBtn.TabStop = true;
            this.m_futuresRadioBtn.Text = "Futures";
            this.m_futuresRadioBtn.UseVisualStyleBackColor = true;
            this.m_futuresRadioBtn.CheckedChanged += new System.EventHandler(this.m_futuresRadioBtn_CheckedChanged);
            // 
            // m_optionRadioBtn
            // 
            this.m_optionRadioBtn.AutoSize = true;
            this.m_optionRadioBtn.Location = new System.Drawing.Point(3, 31);
            this.m_optionRadioBtn.Name = "m_optionRadioBtn";
            this.m_optionRadioBtn.Size = new System.Drawing.Size(61, 17);
            this.m_optionRadioBtn.TabIndex = 2;
            this.m_optionRadioBtn.Text = "Options";
            this.m_optionRadioBtn.UseVisualStyleBackColor = true;
            this.m_optionRadioBtn.CheckedChanged += new System.EventHandler(this.m_OptionRadioBtn_CheckedChanged);
            // 
            // m_fixedIncomeRadioBtn
            // 
            this.m_fixedIncomeRadioBtn.AutoSize = true;
            this.m_fixedIncomeRadioBtn.Location = new System.Drawing.Point(3, 54);
            this.m_fixedIncomeRadioBtn.Name = "m_fixedIncomeRadioBtn";
            this.m_fixedIncomeRadioBtn.Size = new System.Drawing.Size(119, 17);
            this.m_fixedIncomeRadioBtn.TabIndex = 3;
            this.m_fixedIncomeRadioBtn.Text = "Fixed income issues";
            this.m_fixedIncomeRadioBtn.UseVisualStyleBackColor = true;
            this.m_fixedIncomeRadioBtn.CheckedChanged += new System.EventHandler(this.m_FixedIncomeRadioBtn_CheckedChanged);
            // 
            // m_optionTypeLabel
            // 
            this.m_optionTypeLabel.AutoSize = true;
            this.m_optionTypeLabel.Location = new System.Drawing.Point(12, 26);
            this.m_optionTypeLabel.Name = "m_optionTypeLabel";
            this.m_optionTypeLabel.Size = new System.Drawing.Size(34, 13);
            this.m_optionTypeLabel.TabIndex = 17;
            this.m_optionTypeLabel.Text = "Type:";
            // 
            // m_callOptionRadioBtn
            // 
            this.m_callOptionRadioBtn.AutoSize = true;
            this.m_callOptionRadioBtn.Checked = true;
            this.m_callOptionRadioBtn.Location = new System.Drawing.Point(3, 8);
            this.m_callOptionRadioBtn.Name = "m_callOptionRadioBtn";
            this.m_callOptionRadioBtn.Size = new System.Drawing.Size(79, 17);
            this.m_callOptionRadioBtn.TabIndex = 4;
            this.m_callOptionRadioBtn.TabStop = true;
            this.m_callOptionRadioBtn.Text = "Call options";
            this.m_callOptionRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_putOptionRadioBtn
            // 
            this.m_putOptionRadioBtn.AutoSize = true;
            this.m_putOptionRadioBtn.Location = new System.Drawing.Point(3, 32);
            this.m_putOptionRadioBtn.Name = "m_putOptionRadioBtn";
            this.m_putOptionRadioBtn.Size = new System.Drawing.Size(78, 17);
            this.m_putOptionRadioBtn.TabIndex = 5;
            this.m_putOptionRadioBtn.Text = "Put options";
            this.m_putOptionRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_InstrumentTypePanel
            // 
            this.m_InstrumentTypePanel.Controls.Add(this.m_optionRadioBtn);
            this.m_InstrumentTypePanel.Controls.Add(this.m_futuresRadioBtn);
            this.m_InstrumentTypePanel.Controls.Add(this.m_fixedIncomeRadioBtn);
            this.m_InstrumentTypePanel.Location = new System.Drawing.Point(79, 47);
            this.m_InstrumentTypePanel.Name = "m_InstrumentTypePanel";
            this.m_InstrumentTypePanel.Size = new System.Drawing.Size(195, 77);
            this.m_InstrumentTypePanel.TabIndex = 20;
            // 
            // m_OptionTypePanel
            // 
            this.m_OptionTypePanel.Controls.Add(this.m_putOptionRadioBtn);
            this.m_OptionTypePanel.Controls.Add(this.m_callOptionRadioBtn);
            this.m_OptionTypePanel.Location = new System.Drawing.Point(78, 17);
            this.m_OptionTypePanel.Name = "m_OptionTypePanel";
            this.m_OptionTypePanel.Size = new System.Drawing.Size(196, 52);
            this.m_OptionTypePanel.TabIndex = 1;
            // 
            // m_optionsSeries
            // 
            this.m_optionsSeries.Location = new System.Drawing.Point(81, 80);
            this.m_optionsSeries.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_optionsSeries.Name = "m_optionsSeries";
            this.m_optionsSeries.Size = new System.Drawing.Size(41, 20);
            this.m_optionsSeries.TabIndex = 2;
            this.m_optionsSeries.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_OptionSeriesLabel
            // 
            this.m_OptionSeriesLabel.AutoSize = true;
            this.m_OptionSeriesLabel.Location = new System.Drawing.Point(12, 83);
            this.m_OptionSeriesLabel.Name = "m_OptionSeriesLabel";
            this.m_OptionSeriesLabel.Size = new System.Drawing.Size(39, 13);
            this.m_OptionSeriesLabel.TabIndex = 22;
            this.m_OptionSeriesLabel.Text = "Series:";
            // 
            // m_greaterAtTheMoney
            // 
            this.m_greaterAtTheMoney.Location = new System.Drawing.Point(234, 136);
            this.m_greaterAtTheMoney.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_greaterAtTheMoney.Name = "m_greaterAtTheMoney";
            this.m_greaterAtTheMoney.Size = new System.Drawing.Size(39, 20);
            this.m_greaterAtTheMoney.TabIndex = 5;
            // 
            // m_lessAtTheMoney
            // 
            this.m_lessAtTheMoney.Location = new System.Drawing.Point(234, 110);
            this.m_lessAtTheMoney.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_lessAtTheMoney.Name = "m_lessAtTheMoney";
            this.m_lessAtTheMoney.Size = new System.Drawing.Size(39, 20);
            this.m_lessAtTheMoney.TabIndex = 4;
            // 
            // m_strikesGreaterLabel
            // 
            this.m_strikesGreaterLabel.AutoSize = true;
            this.m_strikesGreaterLabel.Location = new System.Drawing.Point(11, 138);
            this.m_strikesGreaterLabel.Name = "m_strikesGreaterLabel";
            this.m_strikesGreaterLabel.Size = new System.Drawing.Size(213, 13);
            this.m_strikesGreaterLabel.TabIndex = 24;
            this.m_strikesGreaterLabel.Text = "Number of strikes greater than at the money";
            // 
            // m_strikesLessLabel
            // 
            this.m_strikesLessLabel.AutoSize = true;
            this.m_strikesLessLabel.Location = new System.Drawing.Point(11, 112);
            this.m_strikesLessLabel.Name = "m_strikesLessLabel";
            this.m_strikesLessLabel.Size = new System.Drawing.Size(198, 13);
            this.m_strikesLessLabel.TabIndex = 25;
            this.m_strikesLessLabel.Text = "Number of strikes less than at the money";
            // 
            // m_contractSettingsGroup
            // 
            this.m_contractSettingsGroup.Controls.Add(this.m_InstrumentTypePanel);
            this.m_contractSettingsGroup.Controls.Add(this.m_instrumentTypeLabel);
            this.m_contractSettingsGroup.Controls.Add(this.m_commodityRefEdit);
            this.m_contractSettingsGroup.Controls.Add(this.m_commodityLabel);
            this.m_contractSettingsGroup.Location = new System.Drawing.Point(0, 38);
            this.m_contractSettingsGroup.Name = "m_contractSettingsGroup";
            this.m_contractSettingsGroup.Size = new System.Drawing.Size(294, 144);
            this.m_contractSettingsGroup.TabIndex = 103;
            this.m_contractSettingsGroup.TabStop = false;
            this.m_contractSettingsGroup.Text = "Contract settings:";
            // 
            // m_optionsGroupBox
            // 
            this.m_optionsGroupBox.Controls.Add(this.m_greaterAtTheMoney);
            this.m_optionsGroupBox.Controls.Add(this.m_optionsSeries);
            this.m_optionsGroupBox.Controls.Add(this.m_OptionSeriesLabel);
            this.m_optionsGroupBox.Controls.Add(this.m_OptionTypePanel);
            this.m_optionsGroupBox.Controls.Add(this.m_strikesGreaterLabel);
            this.m_optionsGroupBox.Controls.Add(this.m_optionTypeLabel);
            this.m_optionsGroupBox.Controls.Add(this.m_lessAtTheMoney);
            this.m_optionsGroupBox.Controls.Add(this.m_strikesLessLabel);
            this.m_optionsGroupBox.Location = new System.Drawing.Point(0, 165);
            this.m_optionsGroupBox.Name = "m_optionsGroupBox";
            this.m_optionsGroupBox.Size = new System.Drawing.Size(294, 163);
            this.m_optionsGroupBox.TabIndex = 102;
            this.m_optionsGroupBox.TabStop = false;
            this.m_optionsGroupBox.Text = "Option settings:";
            // 
            // DerivativeContractsListDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 402);
            this.Controls.Add(this.m_optionsGroupBox);
            this.Controls.Add(this.m_contractSettingsGroup);
            this.Name = "DerivativeContractsListDialog";
            this.Text = "Get Derivative Contract List";
            this.Controls.SetChildIndex(this.m_contractSettingsGroup, 0);
            this.Controls.SetChildIndex(this.m_optionsGroupBox, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.m_InstrumentTypePanel.ResumeLayout(false);
            this.m_InstrumentTypePanel.PerformLayout();
            this.m_OptionTypePanel.ResumeLayout(false);
            this.m_OptionTypePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_optionsSeries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_greaterAtTheMoney)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lessAtTheMoney)).EndInit();
            this.m_contractSettingsGroup.ResumeLayout(false);
            this.m_contractSettingsGroup.PerformLayout();
            this.m_optionsGroupBox.ResumeLayout(false);
            this.m_optionsGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
