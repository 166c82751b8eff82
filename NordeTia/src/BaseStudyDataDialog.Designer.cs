using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace NordeTia
{
    class BaseStudyDataDialog : FormulaParamDialog
    {
        private static readonly List<KeyValuePair<String, String>> s_timeTypes = new List<KeyValuePair<String, String>>
        {
            new KeyValuePair<String, String>("Daily", "D"),
            new KeyValuePair<String, String>("Weekly", "W"),
            new KeyValuePair<String, String>("Monthly", "M"),
            new KeyValuePair<String, String>("Quarterly", "Q"),
            new KeyValuePair<String, String>("Semi-Annual", "S"),
            new KeyValuePair<String, String>("Annual", "Y")
        };

        private static readonly Dictionary<String, StudyOutputFormat> s_formatNameToEnum =
            new Dictionary<String, StudyOutputFormat> {
                { "True (e.g. 158.45)", StudyOutputFormat.True },
                { "Display (e.g. 15845)", StudyOutputFormat.Display },
                { "True or Display (depends on IC)", StudyOutputFormat.Adaptive  }
            };

        //
        // Delegates
        //
        protected delegate StudySettings StudyParameterGetter();

        private bool m_isDisableRecalc;
        private String m_previousTimeInterval;
        private AdvancedChartDialog m_advancedDialog;
        private BarSettings m_mainParameters;
        private StudySettings m_studyParameters;

        public BaseStudyDataDialog()
        {
            initControls();
        }

        public BaseStudyDataDialog(Microsoft.Office.Interop.Excel.Application i_app) : base(i_app)
        {
            initControls();
            m_contractName.SetApplication(Application);
        }
        
        private void initControls()
        {
            InitializeComponent();

            m_outputFormat.Items.Add("True (e.g. 158.45)");
            m_outputFormat.Items.Add("Display (e.g. 15845)");
            m_outputFormat.Items.Add("True or Display (depends on IC)");
            m_outputFormat.SelectedIndex = m_outputFormat.Items.IndexOf("True (e.g. 158.45)");

            m_formatTooltip.SetToolTip(m_outputFormat, "True - value without processing\n" + 
                                                       "Display - Compact in 'Price and Volume Settings' IC dialog\n" +
                                                       "Adaptive - True or Display according to 'Price and Volume Settings' IC dialog");

            m_previousTimeInterval = m_timeInterval.Items[1].ToString();
            m_timeInterval.Text = m_timeInterval.Items[1].ToString();
        }

        public BarSettings MainParameters { get { return m_mainParameters; } }

        protected Microsoft.Office.Interop.Excel.Application Application {
            set
            {
                base.Application = value;
                m_contractName.SetApplication(value);
            }
            private get
            {
                return base.Application;
            }
        }

        protected override void validateControls(System.ComponentModel.CancelEventArgs i_arg)
        {
            outputRange_Validating(m_outRefEdit, i_arg);
            refEditEmpty_Validating(m_contractName, i_arg);
            timeInterval_Validating(m_timeInterval, i_arg);
            refEditSingleQuote_Validating(m_contractName, i_arg);
            rangesIntersection_Validating(m_contractName, m_outRefEdit, i_arg);
        }

        protected ErrorProvider ErrorProvider { get { return m_errorProvider; } }
        public StudySettings StudyParameters { get { return m_studyParameters; } protected set { m_studyParameters = value; } }
        public String Contract { get { return m_contractName.Text; } }
        public int MaxCount { get { return (int)m_maxCount.Value; } }

        protected static String[] getSelectedOutputs(ListView i_outputs)
        {
            List<String> l_result = new List<String>();
            foreach (ListViewItem l_item in i_outputs.CheckedItems)
                l_result.Add(l_item.SubItems[0].Text);
            return l_result.ToArray();
        }

        protected void fillBarSettings()
        {
            if (m_advancedDialog == null || m_advancedButton.IsDisposed)
            {
                m_advancedDialog = new AdvancedChartDialog(m_isDisableRecalc);
                m_advancedDialog.Visible = false;
            }

            m_mainParameters.m_interval = getTimeInterval();
            m_mainParameters.m_sessionFilter = m_advancedDialog.SessionFilter;
            m_mainParameters.m_customSession = m_advancedDialog.CustomSession;
            m_mainParameters.m_equalizeClose = m_advancedDialog.EqualizeCloses;
            m_advancedDialog.SetBATSFilter(ref m_mainParameters.m_tickFilter);
            if (!m_isDisableRecalc)
                m_advancedDialog.SetRecalcMode(
                     ref m_mainParameters.m_recalcMode, ref m_mainParameters.m_recalcPeriod);
            
            m_mainParameters.m_format = StudyOutputFormat.True;
            s_formatNameToEnum.TryGetValue(m_outputFormat.Text, out m_mainParameters.m_format);
        }

        private string getTimeInterval()
        {
            m_timeInterval_Leave(null, null);

            String text = m_timeInterval.Text;
            foreach (KeyValuePair<String, String> type in s_timeTypes)
                if (text.StartsWith(type.Value, true, CultureInfo.CurrentCulture) ||
                    text.StartsWith(type.Key, true, CultureInfo.CurrentCulture))
                    return type.Value;
            return text.Replace(" Min", "Min");
        }

        private void timeInterval_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidatingUtils.ValidateEmptyTextControl(m_timeInterval, e, m_errorProvider, "Please enter a time interval");
        }

        protected void disableRecalcBox()
        {
            m_isDisableRecalc = true;
        }

        private void m_advancedButton_Click(object sender, EventArgs e)
        {
            if (m_advancedDialog == null || m_advancedButton.IsDisposed)
                m_advancedDialog = new AdvancedChartDialog(m_isDisableRecalc);
            
            m_advancedDialog.ShowDialog();
        }

        private void m_timeInterval_Leave(object sender, EventArgs e)
        {
            String text = m_timeInterval.Text.Trim();
            if (text.Length <= 0)
            {
                m_timeInterval.Text = m_previousTimeInterval;
            }
            else
            {
                foreach (KeyValuePair<String, String> type in s_timeTypes)
                    if (text.StartsWith(type.Value, true, CultureInfo.CurrentCulture) ||
                        text.StartsWith(type.Key, true, CultureInfo.CurrentCulture))
                    {
                        m_timeInterval.Text = type.Key;
                        m_previousTimeInterval = m_timeInterval.Text;
                        return;
                    }                
                
                String numb = "";
                int i = 0;
                for (int max = Math.Min(4, text.Length); i < max && Char.IsDigit(text[i]); i++)
                    numb += text[i];

                if (i == 0)
                    m_timeInterval.Text = m_previousTimeInterval;
                else if (i == 4 && Convert.ToInt32(numb) > 1440)
                    m_timeInterval.Text = "1440 Min";
                else
                    m_timeInterval.Text = numb + " Min";
            }
            m_previousTimeInterval = m_timeInterval.Text;
        }

        private void m_contractName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_errorProvider.Clear();
            refEditEmpty_Validating(m_contractName, e);
            refEditSingleQuote_Validating(m_contractName, e);            
        }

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
            this.components = new System.ComponentModel.Container();
            this.m_contractName = new QUAREVIARefEdit.QUAREVIARefEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.m_outputFormat = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_timeInterval = new System.Windows.Forms.ComboBox();
            this.m_advancedButton = new System.Windows.Forms.Button();
            this.m_countLabel = new System.Windows.Forms.Label();
            this.m_maxCount = new System.Windows.Forms.NumericUpDown();
            this.m_formatTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.m_optionsGroup = new System.Windows.Forms.GroupBox();
            this.m_outputGroup = new System.Windows.Forms.GroupBox();
            this.m_contractPanel = new System.Windows.Forms.Panel();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxCount)).BeginInit();
            this.m_optionsGroup.SuspendLayout();
            this.m_outputGroup.SuspendLayout();
            this.m_contractPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_contractName
            // 
            this.m_contractName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.m_contractName.Location = new System.Drawing.Point(91, 7);
            this.m_contractName.MaximumSize = new System.Drawing.Size(1000, 20);
            this.m_contractName.MinimumSize = new System.Drawing.Size(100, 20);
            this.m_contractName.Name = "m_contractName";
            this.m_contractName.Size = new System.Drawing.Size(232, 20);
            this.m_contractName.TabIndex = 0;
            this.m_contractName.UseAbsoluteRange = false;
            this.m_contractName.Validating += new System.ComponentModel.CancelEventHandler(this.m_contractName_Validating);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 24);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(42, 13);
            this.label11.TabIndex = 10;
            this.label11.Text = "Format:";
            // 
            // m_outputFormat
            // 
            this.m_outputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_outputFormat.FormattingEnabled = true;
            this.m_outputFormat.Location = new System.Drawing.Point(69, 20);
            this.m_outputFormat.Name = "m_outputFormat";
            this.m_outputFormat.Size = new System.Drawing.Size(162, 21);
            this.m_outputFormat.TabIndex = 21;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Time interval:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Contract:";
            // 
            // m_timeInterval
            // 
            this.m_timeInterval.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.m_timeInterval.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.m_timeInterval.Items.AddRange(new object[] {
            "1 Min",
            "5 Min",
            "10 Min",
            "15 Min",
            "30 Min",
            "60 Min",
            "Daily",
            "Weekly",
            "Monthly",
            "Quarterly",
            "Semi-Annually",
            "Annually"});
            this.m_timeInterval.Location = new System.Drawing.Point(95, 18);
            this.m_timeInterval.Name = "m_timeInterval";
            this.m_timeInterval.Size = new System.Drawing.Size(121, 21);
            this.m_timeInterval.TabIndex = 2;
            this.m_timeInterval.Leave += new System.EventHandler(this.m_timeInterval_Leave);
            // 
            // m_advancedButton
            // 
            this.m_advancedButton.Location = new System.Drawing.Point(10, 335);
            this.m_advancedButton.Name = "m_advancedButton";
            this.m_advancedButton.Size = new System.Drawing.Size(75, 23);
            this.m_advancedButton.TabIndex = 20;
            this.m_advancedButton.Text = "Advanced...";
            this.m_advancedButton.UseVisualStyleBackColor = true;
            this.m_advancedButton.Click += new System.EventHandler(this.m_advancedButton_Click);
            // 
            // m_countLabel
            // 
            this.m_countLabel.AutoSize = true;
            this.m_countLabel.Location = new System.Drawing.Point(7, 59);
            this.m_countLabel.Name = "m_countLabel";
            this.m_countLabel.Size = new System.Drawing.Size(38, 13);
            this.m_countLabel.TabIndex = 102;
            this.m_countLabel.Text = "Count:";
            // 
            // m_maxCount
            // 
            this.m_maxCount.Location = new System.Drawing.Point(69, 54);
            this.m_maxCount.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_maxCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_maxCount.Name = "m_maxCount";
            this.m_maxCount.Size = new System.Drawing.Size(76, 20);
            this.m_maxCount.TabIndex = 103;
            this.m_maxCount.Value = new decimal(new int[] {
            22,
            0,
            0,
            0});
            // 
            // m_optionsGroup
            // 
            this.m_optionsGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.m_optionsGroup.Controls.Add(this.label2);
            this.m_optionsGroup.Controls.Add(this.m_advancedButton);
            this.m_optionsGroup.Controls.Add(this.m_timeInterval);
            this.m_optionsGroup.Location = new System.Drawing.Point(0, 67);
            this.m_optionsGroup.Name = "m_optionsGroup";
            this.m_optionsGroup.Size = new System.Drawing.Size(390, 370);
            this.m_optionsGroup.TabIndex = 1;
            this.m_optionsGroup.TabStop = false;
            this.m_optionsGroup.Text = "Chart options";
            // 
            // m_outputGroup
            // 
            this.m_outputGroup.Controls.Add(this.label11);
            this.m_outputGroup.Controls.Add(this.m_outputFormat);
            this.m_outputGroup.Controls.Add(this.m_countLabel);
            this.m_outputGroup.Controls.Add(this.m_maxCount);
            this.m_outputGroup.Location = new System.Drawing.Point(0, 430);
            this.m_outputGroup.Name = "m_outputGroup";
            this.m_outputGroup.Size = new System.Drawing.Size(339, 83);
            this.m_outputGroup.TabIndex = 105;
            this.m_outputGroup.TabStop = false;
            this.m_outputGroup.Text = "Output";
            // 
            // m_contractPanel
            // 
            this.m_contractPanel.Controls.Add(this.m_contractName);
            this.m_contractPanel.Controls.Add(this.label1);
            this.m_contractPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_contractPanel.Location = new System.Drawing.Point(0, 34);
            this.m_contractPanel.Name = "m_contractPanel";
            this.m_contractPanel.Size = new System.Drawing.Size(339, 35);
            this.m_contractPanel.TabIndex = 1;
            // 
            // BaseStudyDataDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 587);
            this.Controls.Add(this.m_contractPanel);
            this.Controls.Add(this.m_outputGroup);
            this.Controls.Add(this.m_optionsGroup);
            this.Name = "BaseStudyDataDialog";
            this.Text = "BaseStudyDataDialog";
            this.Controls.SetChildIndex(this.m_optionsGroup, 0);
            this.Controls.SetChildIndex(this.m_outputGroup, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.m_contractPanel, 0);
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxCount)).EndInit();
            this.m_optionsGroup.ResumeLayout(false);
            this.m_optionsGroup.PerformLayout();
            this.m_outputGroup.ResumeLayout(false);
            this.m_outputGroup.PerformLayout();
            this.m_contractPanel.ResumeLayout(false);
            this.m_contractPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label11;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Button m_advancedButton;
        protected System.Windows.Forms.ComboBox m_timeInterval;
        protected System.Windows.Forms.ComboBox m_outputFormat;
        protected Label m_countLabel;
        protected NumericUpDown m_maxCount;
        private ToolTip m_formatTooltip;
        private GroupBox m_optionsGroup;
        private GroupBox m_outputGroup;
        private System.ComponentModel.IContainer components;
        protected Panel m_contractPanel;
        protected QUAREVIARefEdit.QUAREVIARefEdit m_contractName;
    }
}
