namespace NordeTia
{
    sealed partial class StudyDataDialog
    {
        private System.ComponentModel.IContainer components;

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
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("MA");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("BMA");
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("BHI");
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("BLO");
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("Osc");
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem("Mom");
            System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem("RSI");
            System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem("Time");
            System.Windows.Forms.ListViewItem listViewItem14 = new System.Windows.Forms.ListViewItem("Para");
            System.Windows.Forms.ListViewItem listViewItem15 = new System.Windows.Forms.ListViewItem("ParaUp");
            System.Windows.Forms.ListViewItem listViewItem16 = new System.Windows.Forms.ListViewItem("ParaDn");
            System.Windows.Forms.ListViewItem listViewItem17 = new System.Windows.Forms.ListViewItem("ParaStep");
            System.Windows.Forms.ListViewItem listViewItem18 = new System.Windows.Forms.ListViewItem("ParaDir");
            this.m_studyTabs = new System.Windows.Forms.TabControl();
            this.m_movingAvgTab = new System.Windows.Forms.TabPage();
            this.label18 = new System.Windows.Forms.Label();
            this.m_maOutputs = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_movingAveragePeriod = new System.Windows.Forms.NumericUpDown();
            this.m_movingAveragePrice = new System.Windows.Forms.ComboBox();
            this.m_movingAverageType = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Type = new System.Windows.Forms.Label();
            this.m_bbndsTab = new System.Windows.Forms.TabPage();
            this.label13 = new System.Windows.Forms.Label();
            this.m_bbndsOutputs = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label12 = new System.Windows.Forms.Label();
            this.m_bbndsDivisor = new System.Windows.Forms.ComboBox();
            this.m_bbndsStdDev = new System.Windows.Forms.TextBox();
            this.m_bbndsPeriod = new System.Windows.Forms.NumericUpDown();
            this.m_bbndsPrice = new System.Windows.Forms.ComboBox();
            this.m_bbndsType = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.m_oscillatorTab = new System.Windows.Forms.TabPage();
            this.label21 = new System.Windows.Forms.Label();
            this.m_oscOutputs = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.label31 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.m_oscillatorOffsetMA2 = new System.Windows.Forms.NumericUpDown();
            this.m_oscillatorOffsetMA1 = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.m_oscillatorPeriodMA2 = new System.Windows.Forms.NumericUpDown();
            this.m_oscillatorPeriodMA1 = new System.Windows.Forms.NumericUpDown();
            this.m_oscillatorPriceMA2 = new System.Windows.Forms.ComboBox();
            this.m_oscillatorPriceMA1 = new System.Windows.Forms.ComboBox();
            this.m_oscillatorTypeMA2 = new System.Windows.Forms.ComboBox();
            this.m_oscillatorTypeMA1 = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.m_momentumTab = new System.Windows.Forms.TabPage();
            this.label32 = new System.Windows.Forms.Label();
            this.m_momentumOutputs = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.m_momentumPeriod = new System.Windows.Forms.NumericUpDown();
            this.m_momentumPrice = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.m_rsiTab = new System.Windows.Forms.TabPage();
            this.label33 = new System.Windows.Forms.Label();
            this.m_rsiOutputs = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.m_rsiPeriod = new System.Windows.Forms.NumericUpDown();
            this.m_rsiPrice = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.m_parabolicTab = new System.Windows.Forms.TabPage();
            this.label34 = new System.Windows.Forms.Label();
            this.m_parabolicOutputs = new System.Windows.Forms.ListView();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.m_parabolicAtTick = new System.Windows.Forms.CheckBox();
            this.m_parabolicMaxValue = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.m_parabolicStartValue = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.m_parabolicStepFactor = new System.Windows.Forms.TextBox();
            this.m_parabolicStep = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxCount)).BeginInit();
            this.m_contractPanel.SuspendLayout();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.m_studyTabs.SuspendLayout();
            this.m_movingAvgTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_movingAveragePeriod)).BeginInit();
            this.m_bbndsTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_bbndsPeriod)).BeginInit();
            this.m_oscillatorTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorOffsetMA2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorOffsetMA1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorPeriodMA2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorPeriodMA1)).BeginInit();
            this.m_momentumTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_momentumPeriod)).BeginInit();
            this.m_rsiTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_rsiPeriod)).BeginInit();
            this.m_parabolicTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.SetError(this.m_contractName, "Please enter a commodity name");
            // 
            // m_description
            // 
            this.m_description.Size = new System.Drawing.Size(245, 13);
            this.m_description.Text = "Select contract, chart interval, and study to display";
            // 
            // m_studyTabs
            // 
            this.m_studyTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_studyTabs.Controls.Add(this.m_movingAvgTab);
            this.m_studyTabs.Controls.Add(this.m_bbndsTab);
            this.m_studyTabs.Controls.Add(this.m_oscillatorTab);
            this.m_studyTabs.Controls.Add(this.m_momentumTab);
            this.m_studyTabs.Controls.Add(this.m_rsiTab);
            this.m_studyTabs.Controls.Add(this.m_parabolicTab);
            this.m_studyTabs.Location = new System.Drawing.Point(1, 119);
            this.m_studyTabs.Name = "m_studyTabs";
            this.m_studyTabs.SelectedIndex = 0;
            this.m_studyTabs.Size = new System.Drawing.Size(314, 275);
            this.m_studyTabs.TabIndex = 3;
            // 
            // m_movingAvgTab
            // 
            this.m_movingAvgTab.Controls.Add(this.label18);
            this.m_movingAvgTab.Controls.Add(this.m_maOutputs);
            this.m_movingAvgTab.Controls.Add(this.m_movingAveragePeriod);
            this.m_movingAvgTab.Controls.Add(this.m_movingAveragePrice);
            this.m_movingAvgTab.Controls.Add(this.m_movingAverageType);
            this.m_movingAvgTab.Controls.Add(this.label6);
            this.m_movingAvgTab.Controls.Add(this.label5);
            this.m_movingAvgTab.Controls.Add(this.Type);
            this.m_movingAvgTab.Location = new System.Drawing.Point(4, 22);
            this.m_movingAvgTab.Name = "m_movingAvgTab";
            this.m_movingAvgTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_movingAvgTab.Size = new System.Drawing.Size(306, 249);
            this.m_movingAvgTab.TabIndex = 0;
            this.m_movingAvgTab.Text = "MA";
            this.m_movingAvgTab.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 105);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(111, 13);
            this.label18.TabIndex = 14;
            this.label18.Text = "Select data to display:";
            // 
            // m_maOutputs
            // 
            this.m_maOutputs.CheckBoxes = true;
            this.m_maOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.m_maOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_maOutputs.HideSelection = false;
            listViewItem1.Checked = true;
            listViewItem1.StateImageIndex = 1;
            listViewItem2.Checked = true;
            listViewItem2.StateImageIndex = 1;
            this.m_maOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.m_maOutputs.Location = new System.Drawing.Point(3, 122);
            this.m_maOutputs.Name = "m_maOutputs";
            this.m_maOutputs.Size = new System.Drawing.Size(288, 121);
            this.m_maOutputs.TabIndex = 7;
            this.m_maOutputs.UseCompatibleStateImageBehavior = false;
            this.m_maOutputs.View = System.Windows.Forms.View.Details;
            this.m_maOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Width = 200;
            // 
            // m_movingAveragePeriod
            // 
            this.m_movingAveragePeriod.Location = new System.Drawing.Point(53, 41);
            this.m_movingAveragePeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_movingAveragePeriod.Name = "m_movingAveragePeriod";
            this.m_movingAveragePeriod.Size = new System.Drawing.Size(75, 20);
            this.m_movingAveragePeriod.TabIndex = 5;
            // 
            // m_movingAveragePrice
            // 
            this.m_movingAveragePrice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_movingAveragePrice.FormattingEnabled = true;
            this.m_movingAveragePrice.Location = new System.Drawing.Point(53, 69);
            this.m_movingAveragePrice.Name = "m_movingAveragePrice";
            this.m_movingAveragePrice.Size = new System.Drawing.Size(75, 21);
            this.m_movingAveragePrice.TabIndex = 6;
            // 
            // m_movingAverageType
            // 
            this.m_movingAverageType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_movingAverageType.FormattingEnabled = true;
            this.m_movingAverageType.Location = new System.Drawing.Point(53, 11);
            this.m_movingAverageType.Name = "m_movingAverageType";
            this.m_movingAverageType.Size = new System.Drawing.Size(75, 21);
            this.m_movingAverageType.TabIndex = 4;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 73);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(31, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Price";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 43);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Period";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Type
            // 
            this.Type.AutoSize = true;
            this.Type.Location = new System.Drawing.Point(6, 16);
            this.Type.Name = "Type";
            this.Type.Size = new System.Drawing.Size(31, 13);
            this.Type.TabIndex = 0;
            this.Type.Text = "Type";
            this.Type.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_bbndsTab
            // 
            this.m_bbndsTab.Controls.Add(this.label13);
            this.m_bbndsTab.Controls.Add(this.m_bbndsOutputs);
            this.m_bbndsTab.Controls.Add(this.label12);
            this.m_bbndsTab.Controls.Add(this.m_bbndsDivisor);
            this.m_bbndsTab.Controls.Add(this.m_bbndsStdDev);
            this.m_bbndsTab.Controls.Add(this.m_bbndsPeriod);
            this.m_bbndsTab.Controls.Add(this.m_bbndsPrice);
            this.m_bbndsTab.Controls.Add(this.m_bbndsType);
            this.m_bbndsTab.Controls.Add(this.label10);
            this.m_bbndsTab.Controls.Add(this.label7);
            this.m_bbndsTab.Controls.Add(this.label8);
            this.m_bbndsTab.Controls.Add(this.label9);
            this.m_bbndsTab.Location = new System.Drawing.Point(4, 22);
            this.m_bbndsTab.Name = "m_bbndsTab";
            this.m_bbndsTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_bbndsTab.Size = new System.Drawing.Size(306, 249);
            this.m_bbndsTab.TabIndex = 1;
            this.m_bbndsTab.Text = "BBands";
            this.m_bbndsTab.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 154);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(111, 13);
            this.label13.TabIndex = 13;
            this.label13.Text = "Select data to display:";
            // 
            // m_bbndsOutputs
            // 
            this.m_bbndsOutputs.CheckBoxes = true;
            this.m_bbndsOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_bbndsOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_bbndsOutputs.HideSelection = false;
            listViewItem3.Checked = true;
            listViewItem3.StateImageIndex = 1;
            listViewItem4.Checked = true;
            listViewItem4.StateImageIndex = 1;
            listViewItem5.Checked = true;
            listViewItem5.StateImageIndex = 1;
            listViewItem6.Checked = true;
            listViewItem6.StateImageIndex = 1;
            this.m_bbndsOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6});
            this.m_bbndsOutputs.Location = new System.Drawing.Point(3, 171);
            this.m_bbndsOutputs.Name = "m_bbndsOutputs";
            this.m_bbndsOutputs.Size = new System.Drawing.Size(288, 74);
            this.m_bbndsOutputs.TabIndex = 9;
            this.m_bbndsOutputs.UseCompatibleStateImageBehavior = false;
            this.m_bbndsOutputs.View = System.Windows.Forms.View.Details;
            this.m_bbndsOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 200;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 123);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(39, 13);
            this.label12.TabIndex = 11;
            this.label12.Text = "Divisor";
            // 
            // m_bbndsDivisor
            // 
            this.m_bbndsDivisor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_bbndsDivisor.FormattingEnabled = true;
            this.m_bbndsDivisor.Items.AddRange(new object[] {
            "N",
            "N-1"});
            this.m_bbndsDivisor.Location = new System.Drawing.Point(56, 120);
            this.m_bbndsDivisor.Name = "m_bbndsDivisor";
            this.m_bbndsDivisor.Size = new System.Drawing.Size(113, 21);
            this.m_bbndsDivisor.TabIndex = 8;
            // 
            // m_bbndsStdDev
            // 
            this.m_bbndsStdDev.Location = new System.Drawing.Point(56, 94);
            this.m_bbndsStdDev.Name = "m_bbndsStdDev";
            this.m_bbndsStdDev.Size = new System.Drawing.Size(113, 20);
            this.m_bbndsStdDev.TabIndex = 7;
            this.m_bbndsStdDev.Validating += new System.ComponentModel.CancelEventHandler(this.stdDev_Validating);
            // 
            // m_bbndsPeriod
            // 
            this.m_bbndsPeriod.Location = new System.Drawing.Point(56, 41);
            this.m_bbndsPeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_bbndsPeriod.Name = "m_bbndsPeriod";
            this.m_bbndsPeriod.Size = new System.Drawing.Size(113, 20);
            this.m_bbndsPeriod.TabIndex = 5;
            // 
            // m_bbndsPrice
            // 
            this.m_bbndsPrice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_bbndsPrice.FormattingEnabled = true;
            this.m_bbndsPrice.Location = new System.Drawing.Point(56, 67);
            this.m_bbndsPrice.Name = "m_bbndsPrice";
            this.m_bbndsPrice.Size = new System.Drawing.Size(113, 21);
            this.m_bbndsPrice.TabIndex = 6;
            // 
            // m_bbndsType
            // 
            this.m_bbndsType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_bbndsType.FormattingEnabled = true;
            this.m_bbndsType.Location = new System.Drawing.Point(56, 14);
            this.m_bbndsType.Name = "m_bbndsType";
            this.m_bbndsType.Size = new System.Drawing.Size(113, 21);
            this.m_bbndsType.TabIndex = 4;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 97);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(46, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "Std Dev";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 70);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(31, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Price";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 44);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(37, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "Period";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(31, 13);
            this.label9.TabIndex = 5;
            this.label9.Text = "Type";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_oscillatorTab
            // 
            this.m_oscillatorTab.Controls.Add(this.label21);
            this.m_oscillatorTab.Controls.Add(this.m_oscOutputs);
            this.m_oscillatorTab.Controls.Add(this.label31);
            this.m_oscillatorTab.Controls.Add(this.label26);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorOffsetMA2);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorOffsetMA1);
            this.m_oscillatorTab.Controls.Add(this.label25);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorPeriodMA2);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorPeriodMA1);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorPriceMA2);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorPriceMA1);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorTypeMA2);
            this.m_oscillatorTab.Controls.Add(this.m_oscillatorTypeMA1);
            this.m_oscillatorTab.Controls.Add(this.label22);
            this.m_oscillatorTab.Controls.Add(this.label23);
            this.m_oscillatorTab.Controls.Add(this.label24);
            this.m_oscillatorTab.Location = new System.Drawing.Point(4, 22);
            this.m_oscillatorTab.Name = "m_oscillatorTab";
            this.m_oscillatorTab.Size = new System.Drawing.Size(306, 249);
            this.m_oscillatorTab.TabIndex = 2;
            this.m_oscillatorTab.Text = "Oscillator";
            this.m_oscillatorTab.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(9, 139);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(111, 13);
            this.label21.TabIndex = 19;
            this.label21.Text = "Select data to display:";
            // 
            // m_oscOutputs
            // 
            this.m_oscOutputs.CheckBoxes = true;
            this.m_oscOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            this.m_oscOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_oscOutputs.HideSelection = false;
            listViewItem7.Checked = true;
            listViewItem7.StateImageIndex = 1;
            listViewItem8.Checked = true;
            listViewItem8.StateImageIndex = 1;
            this.m_oscOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem7,
            listViewItem8});
            this.m_oscOutputs.Location = new System.Drawing.Point(3, 156);
            this.m_oscOutputs.Name = "m_oscOutputs";
            this.m_oscOutputs.Size = new System.Drawing.Size(288, 90);
            this.m_oscOutputs.TabIndex = 12;
            this.m_oscOutputs.UseCompatibleStateImageBehavior = false;
            this.m_oscOutputs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Width = 200;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(146, 8);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(29, 13);
            this.label31.TabIndex = 17;
            this.label31.Text = "MA2";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(47, 9);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(29, 13);
            this.label26.TabIndex = 17;
            this.label26.Text = "MA1";
            // 
            // m_oscillatorOffsetMA2
            // 
            this.m_oscillatorOffsetMA2.Location = new System.Drawing.Point(149, 26);
            this.m_oscillatorOffsetMA2.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.m_oscillatorOffsetMA2.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.m_oscillatorOffsetMA2.Name = "m_oscillatorOffsetMA2";
            this.m_oscillatorOffsetMA2.Size = new System.Drawing.Size(75, 20);
            this.m_oscillatorOffsetMA2.TabIndex = 8;
            // 
            // m_oscillatorOffsetMA1
            // 
            this.m_oscillatorOffsetMA1.Location = new System.Drawing.Point(50, 27);
            this.m_oscillatorOffsetMA1.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.m_oscillatorOffsetMA1.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.m_oscillatorOffsetMA1.Name = "m_oscillatorOffsetMA1";
            this.m_oscillatorOffsetMA1.Size = new System.Drawing.Size(75, 20);
            this.m_oscillatorOffsetMA1.TabIndex = 4;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(9, 27);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(35, 13);
            this.label25.TabIndex = 15;
            this.label25.Text = "Offset";
            this.label25.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_oscillatorPeriodMA2
            // 
            this.m_oscillatorPeriodMA2.Location = new System.Drawing.Point(149, 80);
            this.m_oscillatorPeriodMA2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_oscillatorPeriodMA2.Name = "m_oscillatorPeriodMA2";
            this.m_oscillatorPeriodMA2.Size = new System.Drawing.Size(75, 20);
            this.m_oscillatorPeriodMA2.TabIndex = 10;
            // 
            // m_oscillatorPeriodMA1
            // 
            this.m_oscillatorPeriodMA1.Location = new System.Drawing.Point(50, 80);
            this.m_oscillatorPeriodMA1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_oscillatorPeriodMA1.Name = "m_oscillatorPeriodMA1";
            this.m_oscillatorPeriodMA1.Size = new System.Drawing.Size(75, 20);
            this.m_oscillatorPeriodMA1.TabIndex = 6;
            // 
            // m_oscillatorPriceMA2
            // 
            this.m_oscillatorPriceMA2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_oscillatorPriceMA2.FormattingEnabled = true;
            this.m_oscillatorPriceMA2.Location = new System.Drawing.Point(149, 106);
            this.m_oscillatorPriceMA2.Name = "m_oscillatorPriceMA2";
            this.m_oscillatorPriceMA2.Size = new System.Drawing.Size(75, 21);
            this.m_oscillatorPriceMA2.TabIndex = 11;
            // 
            // m_oscillatorPriceMA1
            // 
            this.m_oscillatorPriceMA1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_oscillatorPriceMA1.FormattingEnabled = true;
            this.m_oscillatorPriceMA1.Location = new System.Drawing.Point(50, 106);
            this.m_oscillatorPriceMA1.Name = "m_oscillatorPriceMA1";
            this.m_oscillatorPriceMA1.Size = new System.Drawing.Size(75, 21);
            this.m_oscillatorPriceMA1.TabIndex = 7;
            // 
            // m_oscillatorTypeMA2
            // 
            this.m_oscillatorTypeMA2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_oscillatorTypeMA2.FormattingEnabled = true;
            this.m_oscillatorTypeMA2.Location = new System.Drawing.Point(149, 53);
            this.m_oscillatorTypeMA2.Name = "m_oscillatorTypeMA2";
            this.m_oscillatorTypeMA2.Size = new System.Drawing.Size(75, 21);
            this.m_oscillatorTypeMA2.TabIndex = 9;
            // 
            // m_oscillatorTypeMA1
            // 
            this.m_oscillatorTypeMA1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_oscillatorTypeMA1.FormattingEnabled = true;
            this.m_oscillatorTypeMA1.Location = new System.Drawing.Point(50, 53);
            this.m_oscillatorTypeMA1.Name = "m_oscillatorTypeMA1";
            this.m_oscillatorTypeMA1.Size = new System.Drawing.Size(75, 21);
            this.m_oscillatorTypeMA1.TabIndex = 5;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(9, 113);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(31, 13);
            this.label22.TabIndex = 9;
            this.label22.Text = "Price";
            this.label22.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(9, 83);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(37, 13);
            this.label23.TabIndex = 10;
            this.label23.Text = "Period";
            this.label23.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(9, 56);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(31, 13);
            this.label24.TabIndex = 11;
            this.label24.Text = "Type";
            this.label24.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_momentumTab
            // 
            this.m_momentumTab.Controls.Add(this.label32);
            this.m_momentumTab.Controls.Add(this.m_momentumOutputs);
            this.m_momentumTab.Controls.Add(this.m_momentumPeriod);
            this.m_momentumTab.Controls.Add(this.m_momentumPrice);
            this.m_momentumTab.Controls.Add(this.label14);
            this.m_momentumTab.Controls.Add(this.label15);
            this.m_momentumTab.Location = new System.Drawing.Point(4, 22);
            this.m_momentumTab.Name = "m_momentumTab";
            this.m_momentumTab.Size = new System.Drawing.Size(306, 249);
            this.m_momentumTab.TabIndex = 3;
            this.m_momentumTab.Text = "Momentum";
            this.m_momentumTab.UseVisualStyleBackColor = true;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 77);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(111, 13);
            this.label32.TabIndex = 20;
            this.label32.Text = "Select data to display:";
            // 
            // m_momentumOutputs
            // 
            this.m_momentumOutputs.CheckBoxes = true;
            this.m_momentumOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
            this.m_momentumOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_momentumOutputs.HideSelection = false;
            listViewItem9.Checked = true;
            listViewItem9.StateImageIndex = 1;
            listViewItem10.Checked = true;
            listViewItem10.StateImageIndex = 1;
            this.m_momentumOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem9,
            listViewItem10});
            this.m_momentumOutputs.Location = new System.Drawing.Point(3, 94);
            this.m_momentumOutputs.Name = "m_momentumOutputs";
            this.m_momentumOutputs.Size = new System.Drawing.Size(288, 152);
            this.m_momentumOutputs.TabIndex = 6;
            this.m_momentumOutputs.UseCompatibleStateImageBehavior = false;
            this.m_momentumOutputs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Width = 200;
            // 
            // m_momentumPeriod
            // 
            this.m_momentumPeriod.Location = new System.Drawing.Point(53, 14);
            this.m_momentumPeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_momentumPeriod.Name = "m_momentumPeriod";
            this.m_momentumPeriod.Size = new System.Drawing.Size(75, 20);
            this.m_momentumPeriod.TabIndex = 4;
            // 
            // m_momentumPrice
            // 
            this.m_momentumPrice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_momentumPrice.FormattingEnabled = true;
            this.m_momentumPrice.Location = new System.Drawing.Point(53, 45);
            this.m_momentumPrice.Name = "m_momentumPrice";
            this.m_momentumPrice.Size = new System.Drawing.Size(75, 21);
            this.m_momentumPrice.TabIndex = 5;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 48);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(31, 13);
            this.label14.TabIndex = 3;
            this.label14.Text = "Price";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 16);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(37, 13);
            this.label15.TabIndex = 4;
            this.label15.Text = "Period";
            this.label15.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_rsiTab
            // 
            this.m_rsiTab.Controls.Add(this.label33);
            this.m_rsiTab.Controls.Add(this.m_rsiOutputs);
            this.m_rsiTab.Controls.Add(this.m_rsiPeriod);
            this.m_rsiTab.Controls.Add(this.m_rsiPrice);
            this.m_rsiTab.Controls.Add(this.label16);
            this.m_rsiTab.Controls.Add(this.label17);
            this.m_rsiTab.Location = new System.Drawing.Point(4, 22);
            this.m_rsiTab.Name = "m_rsiTab";
            this.m_rsiTab.Size = new System.Drawing.Size(306, 249);
            this.m_rsiTab.TabIndex = 4;
            this.m_rsiTab.Text = "RSI";
            this.m_rsiTab.UseVisualStyleBackColor = true;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(6, 77);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(111, 13);
            this.label33.TabIndex = 21;
            this.label33.Text = "Select data to display:";
            // 
            // m_rsiOutputs
            // 
            this.m_rsiOutputs.CheckBoxes = true;
            this.m_rsiOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5});
            this.m_rsiOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_rsiOutputs.HideSelection = false;
            listViewItem11.Checked = true;
            listViewItem11.StateImageIndex = 1;
            listViewItem12.Checked = true;
            listViewItem12.StateImageIndex = 1;
            this.m_rsiOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem11,
            listViewItem12});
            this.m_rsiOutputs.Location = new System.Drawing.Point(3, 94);
            this.m_rsiOutputs.Name = "m_rsiOutputs";
            this.m_rsiOutputs.Size = new System.Drawing.Size(288, 152);
            this.m_rsiOutputs.TabIndex = 6;
            this.m_rsiOutputs.UseCompatibleStateImageBehavior = false;
            this.m_rsiOutputs.View = System.Windows.Forms.View.Details;
            this.m_rsiOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader5
            // 
            this.columnHeader5.Width = 200;
            // 
            // m_rsiPeriod
            // 
            this.m_rsiPeriod.Location = new System.Drawing.Point(53, 14);
            this.m_rsiPeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_rsiPeriod.Name = "m_rsiPeriod";
            this.m_rsiPeriod.Size = new System.Drawing.Size(75, 20);
            this.m_rsiPeriod.TabIndex = 4;
            // 
            // m_rsiPrice
            // 
            this.m_rsiPrice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_rsiPrice.FormattingEnabled = true;
            this.m_rsiPrice.Location = new System.Drawing.Point(53, 45);
            this.m_rsiPrice.Name = "m_rsiPrice";
            this.m_rsiPrice.Size = new System.Drawing.Size(75, 21);
            this.m_rsiPrice.TabIndex = 5;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 48);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(31, 13);
            this.label16.TabIndex = 7;
            this.label16.Text = "Price";
            this.label16.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 16);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(37, 13);
            this.label17.TabIndex = 8;
            this.label17.Text = "Period";
            this.label17.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_parabolicTab
            // 
            this.m_parabolicTab.Controls.Add(this.label34);
            this.m_parabolicTab.Controls.Add(this.m_parabolicOutputs);
            this.m_parabolicTab.Controls.Add(this.m_parabolicAtTick);
            this.m_parabolicTab.Controls.Add(this.m_parabolicMaxValue);
            this.m_parabolicTab.Controls.Add(this.label20);
            this.m_parabolicTab.Controls.Add(this.m_parabolicStartValue);
            this.m_parabolicTab.Controls.Add(this.label19);
            this.m_parabolicTab.Controls.Add(this.m_parabolicStepFactor);
            this.m_parabolicTab.Controls.Add(this.m_parabolicStep);
            this.m_parabolicTab.Location = new System.Drawing.Point(4, 22);
            this.m_parabolicTab.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.m_parabolicTab.Name = "m_parabolicTab";
            this.m_parabolicTab.Size = new System.Drawing.Size(306, 249);
            this.m_parabolicTab.TabIndex = 5;
            this.m_parabolicTab.Text = "Parabolic";
            this.m_parabolicTab.UseVisualStyleBackColor = true;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(8, 120);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(111, 13);
            this.label34.TabIndex = 14;
            this.label34.Text = "Select data to display:";
            // 
            // m_parabolicOutputs
            // 
            this.m_parabolicOutputs.CheckBoxes = true;
            this.m_parabolicOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6});
            this.m_parabolicOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_parabolicOutputs.HideSelection = false;
            listViewItem13.Checked = true;
            listViewItem13.StateImageIndex = 1;
            listViewItem14.Checked = true;
            listViewItem14.StateImageIndex = 1;
            listViewItem15.Checked = true;
            listViewItem15.StateImageIndex = 1;
            listViewItem16.Checked = true;
            listViewItem16.StateImageIndex = 1;
            listViewItem17.Checked = true;
            listViewItem17.StateImageIndex = 1;
            listViewItem18.Checked = true;
            listViewItem18.StateImageIndex = 1;
            this.m_parabolicOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem13,
            listViewItem14,
            listViewItem15,
            listViewItem16,
            listViewItem17,
            listViewItem18});
            this.m_parabolicOutputs.Location = new System.Drawing.Point(3, 137);
            this.m_parabolicOutputs.Name = "m_parabolicOutputs";
            this.m_parabolicOutputs.Size = new System.Drawing.Size(288, 109);
            this.m_parabolicOutputs.TabIndex = 9;
            this.m_parabolicOutputs.UseCompatibleStateImageBehavior = false;
            this.m_parabolicOutputs.View = System.Windows.Forms.View.Details;
            this.m_parabolicOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader6
            // 
            this.columnHeader6.Width = 237;
            // 
            // m_parabolicAtTick
            // 
            this.m_parabolicAtTick.AutoSize = true;
            this.m_parabolicAtTick.Location = new System.Drawing.Point(11, 96);
            this.m_parabolicAtTick.Name = "m_parabolicAtTick";
            this.m_parabolicAtTick.Size = new System.Drawing.Size(56, 17);
            this.m_parabolicAtTick.TabIndex = 8;
            this.m_parabolicAtTick.Text = "At tick";
            this.m_parabolicAtTick.UseVisualStyleBackColor = true;
            // 
            // m_parabolicMaxValue
            // 
            this.m_parabolicMaxValue.Location = new System.Drawing.Point(73, 66);
            this.m_parabolicMaxValue.Name = "m_parabolicMaxValue";
            this.m_parabolicMaxValue.Size = new System.Drawing.Size(75, 20);
            this.m_parabolicMaxValue.TabIndex = 7;
            this.m_parabolicMaxValue.Validating += new System.ComponentModel.CancelEventHandler(this.parabolicMaxValue_Validating);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(8, 69);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(56, 13);
            this.label20.TabIndex = 10;
            this.label20.Text = "Max value";
            this.label20.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_parabolicStartValue
            // 
            this.m_parabolicStartValue.Location = new System.Drawing.Point(73, 41);
            this.m_parabolicStartValue.Name = "m_parabolicStartValue";
            this.m_parabolicStartValue.Size = new System.Drawing.Size(75, 20);
            this.m_parabolicStartValue.TabIndex = 6;
            this.m_parabolicStartValue.Validating += new System.ComponentModel.CancelEventHandler(this.parabolicStartValue_Validating);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 43);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(58, 13);
            this.label19.TabIndex = 10;
            this.label19.Text = "Start value";
            this.label19.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // m_parabolicStepFactor
            // 
            this.m_parabolicStepFactor.Location = new System.Drawing.Point(73, 17);
            this.m_parabolicStepFactor.Name = "m_parabolicStepFactor";
            this.m_parabolicStepFactor.Size = new System.Drawing.Size(75, 20);
            this.m_parabolicStepFactor.TabIndex = 5;
            this.m_parabolicStepFactor.Validating += new System.ComponentModel.CancelEventHandler(this.parabolicStepFactor_Validating);
            // 
            // m_parabolicStep
            // 
            this.m_parabolicStep.AutoSize = true;
            this.m_parabolicStep.Location = new System.Drawing.Point(8, 17);
            this.m_parabolicStep.Name = "m_parabolicStep";
            this.m_parabolicStep.Size = new System.Drawing.Size(59, 13);
            this.m_parabolicStep.TabIndex = 10;
            this.m_parabolicStep.Text = "Step factor";
            this.m_parabolicStep.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // StudyDataDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(313, 588);
            this.Controls.Add(this.m_studyTabs);
            this.Name = "StudyDataDialog";
            this.Text = "Get Study Data";
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.m_contractPanel, 0);
            this.Controls.SetChildIndex(this.m_studyTabs, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_maxCount)).EndInit();
            this.m_contractPanel.ResumeLayout(false);
            this.m_contractPanel.PerformLayout();
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.m_studyTabs.ResumeLayout(false);
            this.m_movingAvgTab.ResumeLayout(false);
            this.m_movingAvgTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_movingAveragePeriod)).EndInit();
            this.m_bbndsTab.ResumeLayout(false);
            this.m_bbndsTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_bbndsPeriod)).EndInit();
            this.m_oscillatorTab.ResumeLayout(false);
            this.m_oscillatorTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorOffsetMA2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorOffsetMA1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorPeriodMA2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oscillatorPeriodMA1)).EndInit();
            this.m_momentumTab.ResumeLayout(false);
            this.m_momentumTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_momentumPeriod)).EndInit();
            this.m_rsiTab.ResumeLayout(false);
            this.m_rsiTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_rsiPeriod)).EndInit();
            this.m_parabolicTab.ResumeLayout(false);
            this.m_parabolicTab.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TabControl m_studyTabs;
        private System.Windows.Forms.TabPage m_movingAvgTab;
        private System.Windows.Forms.TabPage m_bbndsTab;
        private System.Windows.Forms.Label Type;
        private System.Windows.Forms.NumericUpDown m_movingAveragePeriod;
        private System.Windows.Forms.ComboBox m_movingAverageType;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox m_movingAveragePrice;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabPage m_oscillatorTab;
        private System.Windows.Forms.TabPage m_momentumTab;
        private System.Windows.Forms.TabPage m_rsiTab;
        private System.Windows.Forms.TabPage m_parabolicTab;
        private System.Windows.Forms.NumericUpDown m_bbndsPeriod;
        private System.Windows.Forms.ComboBox m_bbndsPrice;
        private System.Windows.Forms.ComboBox m_bbndsType;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox m_bbndsDivisor;
        private System.Windows.Forms.TextBox m_bbndsStdDev;
        private System.Windows.Forms.ListView m_bbndsOutputs;
        private System.Windows.Forms.NumericUpDown m_momentumPeriod;
        private System.Windows.Forms.ComboBox m_momentumPrice;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown m_rsiPeriod;
        private System.Windows.Forms.ComboBox m_rsiPrice;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox m_parabolicStepFactor;
        private System.Windows.Forms.Label m_parabolicStep;
        private System.Windows.Forms.TextBox m_parabolicMaxValue;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox m_parabolicStartValue;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.CheckBox m_parabolicAtTick;
        private System.Windows.Forms.NumericUpDown m_oscillatorPeriodMA1;
        private System.Windows.Forms.ComboBox m_oscillatorPriceMA1;
        private System.Windows.Forms.ComboBox m_oscillatorTypeMA1;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.NumericUpDown m_oscillatorOffsetMA1;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.NumericUpDown m_oscillatorOffsetMA2;
        private System.Windows.Forms.NumericUpDown m_oscillatorPeriodMA2;
        private System.Windows.Forms.ComboBox m_oscillatorPriceMA2;
        private System.Windows.Forms.ComboBox m_oscillatorTypeMA2;
        private System.Windows.Forms.ListView m_parabolicOutputs;
        private System.Windows.Forms.ListView m_maOutputs;
        private System.Windows.Forms.ListView m_oscOutputs;
        private System.Windows.Forms.ListView m_momentumOutputs;
        private System.Windows.Forms.ListView m_rsiOutputs;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
    }
}
