/*
 * Shows a chart-data dialog with four study tabs, Bar, CVB, P&F and TFlow. Each tab holds a
 * checkable list of outputs, and every tab but Bar also has its own parameter controls. The
 * constructor builds the controls and then gives every index-based combo a starting selection. On
 * OK, base validation runs first, the selected tab picks one parameter getter and its output list,
 * and that list is checked; only then are StudyParameters set from the getter and the formula
 * filled. Each getter turns its control values into string pairs and combines them with
 * getSelectedOutputs of its tab's list under the study's key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;

namespace NordeTia
{
    [SuppressMessage("ReSharper", "LocalizableElement")]
    internal sealed class ChartStudyDataDialog : BaseStudyDataDialog
    {
        private IContainer components;

        /// <summary>
        /// Only the selected page decides which study btnOK_Click builds, so the settings on the
        /// other tabs are ignored.
        /// </summary>
        private TabControl m_studyTabs;
        private TabPage m_barTab;
        private TabPage m_cvbTab;
        private TabPage m_pfTab;
        private TabPage m_tflowTab;

        private ListView m_barOutputs;
        private ListView m_cvbOutputs;
        private ListView m_pfOutputs;
        private ListView m_tflowOutputs;
        private ComboBox m_cvbType;
        private NumericUpDown m_volumeLevel;
        private Label label6;
        private CheckBox m_aggressive;
        private CheckBox m_flatTicks;
        private Label label7;
        private ComboBox m_boxUnit;
        private NumericUpDown m_boxSize;
        private NumericUpDown m_reversal;
        private Label label9;
        private Label label8;
        private CheckBox m_oneStepBack;
        private Label label10;
        private ComboBox m_dataSource;
        private NumericUpDown m_aggregationLevel;
        private Label label14;
        private Label label12;
        private ComboBox m_aggregation;
        private ColumnHeader columnHeader2;
        private Label label13;
        private ColumnHeader columnHeader3;

        /// <summary>
        /// InitializeComponent has to run first because initChartControls sets SelectedIndex on
        /// combos that it creates; until then those fields are still null.
        /// </summary>
        public ChartStudyDataDialog(Microsoft.Office.Interop.Excel.Application i_app) : base(i_app)
        {
            InitializeComponent();
            initChartControls();
        }

        private Label label15;
        private Label label16;
        private ColumnHeader columnHeader4;
        private Label label17;

        /// <summary>
        /// Every index-based combo starts with a selection, and the combos are DropDownList, so the
        /// getters never index with -1.
        /// </summary>
        private void initChartControls()
        {
            m_cvbType.SelectedIndex = 0;
            // Index 1 makes "Ticks" the default box unit.
            m_boxUnit.SelectedIndex = 1;
            m_dataSource.SelectedIndex = 0;
            m_aggregation.SelectedIndex = 0;
            disableRecalcBox();

        }

        protected override void btnOK_Click(object sender, EventArgs e)
        {
            // One CancelEventArgs carries both validation steps, so a cancel from the first step
            // also skips the output check.
            var eventArgs = new CancelEventArgs();
            validateControls(eventArgs);
            ListView outputListView = null;
            if (!eventArgs.Cancel)
            {
                // fillBarSettings runs for every tab, not only Bar, and it runs before the active
                // tab's outputs are checked.
                fillBarSettings();
                StudyParameterGetter parameterGetter;
                if (m_studyTabs.SelectedTab == m_barTab)
                {
                    parameterGetter = getBarParams;
                    outputListView = m_barOutputs;
                }
                else if (m_studyTabs.SelectedTab == m_cvbTab)
                {
                    parameterGetter = getCVBParams;
                    outputListView = m_cvbOutputs;
                }
                else if (m_studyTabs.SelectedTab == m_pfTab)
                {
                    parameterGetter = getPFParams;
                    outputListView = m_pfOutputs;
                }
                else if (m_studyTabs.SelectedTab == m_tflowTab)
                {
                    parameterGetter = getTFlowParams;
                    outputListView = m_tflowOutputs;
                }
                else
                {
                    // Each new tab page needs its own branch here, or pressing OK throws.
                    throw new ApplicationException("Unknown study data tab");
                }

                // The list's Validating handler fires only when focus leaves the list, so OK
                // checks the active tab's outputs explicitly.
                outputs_Validating(outputListView, eventArgs);
                if (!eventArgs.Cancel)
                {
                    // The parameters are built and the formula filled only after both the base
                    // controls and the outputs have passed validation.
                    StudyParameters = parameterGetter();
                    fillFormula();
                }
            }
        }

        private StudySettings getBarParams()
        {
            // Bar takes no parameters, so it passes an empty array rather than null.
            var parms = new KeyValuePair<string, string>[0];
            return new StudySettings("Bar", getSelectedOutputs(m_barOutputs), parms);
        }

        private StudySettings getCVBParams()
        {
            // The entries must stay in the same order as the m_cvbType items, "Tick Only" then
            // "Exchange or Tick", because the selected index picks the entry. Adding a combo item
            // without an entry here throws IndexOutOfRangeException.
            var volumeTypes = new[] {"UseTickVol", "UseActualVol"};
            var parms = new[]
            {
                new KeyValuePair<string, string>("VolumeLevel", m_volumeLevel.Value.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("VolumeType", volumeTypes[m_cvbType.SelectedIndex]),
                new KeyValuePair<string, string>("FlatTicks", m_flatTicks.Checked ? "1" : "0"),
                new KeyValuePair<string, string>("Aggressive", m_aggressive.Checked ? "1" : "0")
            };
            return new StudySettings("CVB", getSelectedOutputs(m_cvbOutputs), parms);
        }

        private StudySettings getPFParams()
        {
            // This list runs parallel to the m_dataSource items, so index 2 ("5 min") sends "5".
            // The two lists must be kept the same length and order.
            var dataSources = new[] {"TANDS", "1", "5", "15", "30", "60", "D"};
            var parms = new[]
            {
                new KeyValuePair<string, string>("BoxSize", m_boxSize.Value.ToString()),
                new KeyValuePair<string, string>("BoxUnits", m_boxUnit.Text),
                new KeyValuePair<string, string>("Reversal", m_reversal.Value.ToString()),
                new KeyValuePair<string, string>("DataSource", dataSources[m_dataSource.SelectedIndex]),
                new KeyValuePair<string, string>("OneStepBack", m_oneStepBack.Checked ? "1" : "0"),
            };
            return new StudySettings("PF", getSelectedOutputs(m_pfOutputs), parms);
        }

        private StudySettings getTFlowParams()
        {
            // This list runs parallel to the m_aggregation items "Bars", "Range" and "Smoothing",
            // in that order.
            string[] aggregations = {"TFlowSimpleAggregation", "TFlowTickAggregation", "TFlowSmooth"};
            var parms = new[]
            {
                new KeyValuePair<string, string>("AggregateBy", aggregations[m_aggregation.SelectedIndex]),
                new KeyValuePair<string, string>("Aggregation", m_aggregationLevel.Value.ToString())
            };
            return new StudySettings("TFlow", getSelectedOutputs(m_tflowOutputs), parms);
        }

        /// <summary>
        /// Hooked to the Validating event of all four output lists, and also called directly from
        /// btnOK_Click with the active list. listViewChecked_Validating decides whether to cancel.
        /// </summary>
        private void outputs_Validating(object sender, CancelEventArgs e)
        {
            // Senders that are not a ListView are ignored, so the handler does nothing for them.
            var outputsView = sender as ListView;
            if (outputsView != null)
                listViewChecked_Validating(outputsView, e);
        }

        /// <summary>
        /// Releases components only on an explicit dispose, then lets the base class dispose the
        /// form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four tab pages and their controls, and also adjusts inherited controls such
        /// as the error provider's contract-name message and the description text. Items created
        /// with Checked = true are the default outputs; on the Bar tab these are Time, Open, High,
        /// Low and Close. Each output list's Validating event is wired to outputs_Validating.
        /// Layout stays suspended until every control is configured, and the SetChildIndex calls
        /// end with m_studyTabs at index 0, in front of the base panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_studyTabs = new System.Windows.Forms.TabControl();
            this.m_barTab = new System.Windows.Forms.TabPage();
            this.m_barOutputs = new System.Windows.Forms.ListView();
            this.m_cvbTab = new System.Windows.Forms.TabPage();
            this.label17 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.m_aggressive = new System.Windows.Forms.CheckBox();
            this.m_flatTicks = new System.Windows.Forms.CheckBox();
            this.m_cvbType = new System.Windows.Forms.ComboBox();
            this.m_volumeLevel = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.m_cvbOutputs = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_pfTab = new System.Windows.Forms.TabPage();
            this.label15 = new System.Windows.Forms.Label();
            this.m_oneStepBack = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.m_dataSource = new System.Windows.Forms.ComboBox();
            this.m_boxUnit = new System.Windows.Forms.ComboBox();
            this.m_boxSize = new System.Windows.Forms.NumericUpDown();
            this.m_reversal = new System.Windows.Forms.NumericUpDown();
            this.m_pfOutputs = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.m_tflowTab = new System.Windows.Forms.TabPage();
            this.label16 = new System.Windows.Forms.Label();
            this.m_aggregationLevel = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.m_aggregation = new System.Windows.Forms.ComboBox();
            this.m_tflowOutputs = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxCount)).BeginInit();
            this.m_contractPanel.SuspendLayout();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.m_studyTabs.SuspendLayout();
            this.m_barTab.SuspendLayout();
            this.m_cvbTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeLevel)).BeginInit();
            this.m_pfTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_boxSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_reversal)).BeginInit();
            this.m_tflowTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_aggregationLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.SetError(this.m_contractName, "Please enter a commodity name");
            // 
            // m_advancedButton
            // 
            this.m_advancedButton.Location = new System.Drawing.Point(10, 334);
            // 
            // m_description
            // 
            this.m_description.Text = "Select contract, chart interval, and chart data to display";
            // 
            // m_studyTabs
            // 
            this.m_studyTabs.Controls.Add(this.m_barTab);
            this.m_studyTabs.Controls.Add(this.m_cvbTab);
            this.m_studyTabs.Controls.Add(this.m_pfTab);
            this.m_studyTabs.Controls.Add(this.m_tflowTab);
            this.m_studyTabs.Location = new System.Drawing.Point(0, 116);
            this.m_studyTabs.Name = "m_studyTabs";
            this.m_studyTabs.SelectedIndex = 0;
            this.m_studyTabs.Size = new System.Drawing.Size(290, 280);
            this.m_studyTabs.TabIndex = 3;
            // 
            // m_barTab
            // 
            this.m_barTab.Controls.Add(this.m_barOutputs);
            this.m_barTab.Location = new System.Drawing.Point(4, 22);
            this.m_barTab.Name = "m_barTab";
            this.m_barTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_barTab.Size = new System.Drawing.Size(282, 254);
            this.m_barTab.TabIndex = 0;
            this.m_barTab.Text = "Bar";
            this.m_barTab.UseVisualStyleBackColor = true;
            // 
            // m_barOutputs
            // 
            this.m_barOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_barOutputs.CheckBoxes = true;
            this.m_barOutputs.HideSelection = false;
            this.m_barOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("Time") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Open") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("High") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Low") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Close") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("TickVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Vol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("AskTradeVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("BidTradeVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Mid") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("HLC3") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Avg") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueHigh") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueLow") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Range") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueRange") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("CurrentOpen"),
            new System.Windows.Forms.ListViewItem("CurrentHigh"),
            new System.Windows.Forms.ListViewItem("CurrentLow"),
            new System.Windows.Forms.ListViewItem("Last"),
            new System.Windows.Forms.ListViewItem("CurrentVol"),
            new System.Windows.Forms.ListViewItem("CurrentTickVol"),
            new System.Windows.Forms.ListViewItem("BestBid"),
            new System.Windows.Forms.ListViewItem("BestBidVol"),
            new System.Windows.Forms.ListViewItem("BestAsk"),
            new System.Windows.Forms.ListViewItem("BestAskVol"),
            new System.Windows.Forms.ListViewItem("CurrentBestBid"),
            new System.Windows.Forms.ListViewItem("CurrentBestBidVol"),
            new System.Windows.Forms.ListViewItem("CurrentBestAsk"),
            new System.Windows.Forms.ListViewItem("CurrentBestAskVol"),
            new System.Windows.Forms.ListViewItem("AskFlagTradeVol"),
            new System.Windows.Forms.ListViewItem("BidFlagTradeVol"),
            new System.Windows.Forms.ListViewItem("CommodityTickVol"),
            new System.Windows.Forms.ListViewItem("ContractTickVol"),
            new System.Windows.Forms.ListViewItem("CommodityVol"),
            new System.Windows.Forms.ListViewItem("ContractVol"),
            new System.Windows.Forms.ListViewItem("CommodityOI"),
            new System.Windows.Forms.ListViewItem("ContractOI"),
            new System.Windows.Forms.ListViewItem("LastQuote"),
            new System.Windows.Forms.ListViewItem("Settlement"),
            new System.Windows.Forms.ListViewItem("ExchangeClose")});
            this.m_barOutputs.Location = new System.Drawing.Point(2, 3);
            this.m_barOutputs.Name = "m_barOutputs";
            this.m_barOutputs.Size = new System.Drawing.Size(265, 251);
            this.m_barOutputs.TabIndex = 4;
            this.m_barOutputs.UseCompatibleStateImageBehavior = false;
            this.m_barOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            this.m_barOutputs.View = System.Windows.Forms.View.Details;
            var columnHeader1 = new System.Windows.Forms.ColumnHeader {Name = "col1"};
            this.m_barOutputs.Columns.Add(columnHeader1);
            columnHeader1.AutoResize(System.Windows.Forms.ColumnHeaderAutoResizeStyle.HeaderSize);
            this.m_barOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            // 
            // m_cvbTab
            // 
            this.m_cvbTab.Controls.Add(this.label17);
            this.m_cvbTab.Controls.Add(this.label13);
            this.m_cvbTab.Controls.Add(this.m_aggressive);
            this.m_cvbTab.Controls.Add(this.m_flatTicks);
            this.m_cvbTab.Controls.Add(this.m_cvbType);
            this.m_cvbTab.Controls.Add(this.m_volumeLevel);
            this.m_cvbTab.Controls.Add(this.label6);
            this.m_cvbTab.Controls.Add(this.m_cvbOutputs);
            this.m_cvbTab.Location = new System.Drawing.Point(4, 22);
            this.m_cvbTab.Name = "m_cvbTab";
            this.m_cvbTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_cvbTab.Size = new System.Drawing.Size(282, 254);
            this.m_cvbTab.TabIndex = 1;
            this.m_cvbTab.Text = "CVB";
            this.m_cvbTab.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(3, 9);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(70, 13);
            this.label17.TabIndex = 12;
            this.label17.Text = "Volume level:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 113);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(111, 13);
            this.label13.TabIndex = 11;
            this.label13.Text = "Select data to display:";
            // 
            // m_aggressive
            // 
            this.m_aggressive.AutoSize = true;
            this.m_aggressive.Location = new System.Drawing.Point(6, 87);
            this.m_aggressive.Name = "m_aggressive";
            this.m_aggressive.Size = new System.Drawing.Size(78, 17);
            this.m_aggressive.TabIndex = 7;
            this.m_aggressive.Text = "Aggressive";
            this.m_aggressive.UseVisualStyleBackColor = true;
            // 
            // m_flatTicks
            // 
            this.m_flatTicks.AutoSize = true;
            this.m_flatTicks.Checked = true;
            this.m_flatTicks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_flatTicks.Location = new System.Drawing.Point(6, 64);
            this.m_flatTicks.Name = "m_flatTicks";
            this.m_flatTicks.Size = new System.Drawing.Size(68, 17);
            this.m_flatTicks.TabIndex = 6;
            this.m_flatTicks.Text = "Flat ticks";
            this.m_flatTicks.UseVisualStyleBackColor = true;
            // 
            // m_cvbType
            // 
            this.m_cvbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cvbType.FormattingEnabled = true;
            this.m_cvbType.Items.AddRange(new object[] {
            "Tick Only",
            "Exchange or Tick"});
            this.m_cvbType.Location = new System.Drawing.Point(79, 34);
            this.m_cvbType.Name = "m_cvbType";
            this.m_cvbType.Size = new System.Drawing.Size(107, 21);
            this.m_cvbType.TabIndex = 5;
            // 
            // m_volumeLevel
            // 
            this.m_volumeLevel.DecimalPlaces = 3;
            this.m_volumeLevel.Location = new System.Drawing.Point(79, 7);
            this.m_volumeLevel.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
            this.m_volumeLevel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            524288});
            this.m_volumeLevel.Name = "m_volumeLevel";
            this.m_volumeLevel.Size = new System.Drawing.Size(107, 20);
            this.m_volumeLevel.TabIndex = 4;
            this.m_volumeLevel.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(2, 37);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(34, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Type:";
            // 
            // m_cvbOutputs
            // 
            this.m_cvbOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cvbOutputs.CheckBoxes = true;
            this.m_cvbOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.m_cvbOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_cvbOutputs.HideSelection = false;
            this.m_cvbOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("Time") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Open") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("High") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Low") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Close") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("TickVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Vol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("AskVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("BidVol") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Mid") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("HLC3") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Avg") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueHigh") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueLow") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Range") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueRange") {StateImageIndex = 0}});
            this.m_cvbOutputs.Location = new System.Drawing.Point(5, 130);
            this.m_cvbOutputs.Name = "m_cvbOutputs";
            this.m_cvbOutputs.Size = new System.Drawing.Size(262, 124);
            this.m_cvbOutputs.TabIndex = 8;
            this.m_cvbOutputs.UseCompatibleStateImageBehavior = false;
            this.m_cvbOutputs.View = System.Windows.Forms.View.Details;
            this.m_cvbOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Width = 200;
            // 
            // m_pfTab
            // 
            this.m_pfTab.Controls.Add(this.label15);
            this.m_pfTab.Controls.Add(this.m_oneStepBack);
            this.m_pfTab.Controls.Add(this.label9);
            this.m_pfTab.Controls.Add(this.label8);
            this.m_pfTab.Controls.Add(this.label10);
            this.m_pfTab.Controls.Add(this.label7);
            this.m_pfTab.Controls.Add(this.m_dataSource);
            this.m_pfTab.Controls.Add(this.m_boxUnit);
            this.m_pfTab.Controls.Add(this.m_boxSize);
            this.m_pfTab.Controls.Add(this.m_reversal);
            this.m_pfTab.Controls.Add(this.m_pfOutputs);
            this.m_pfTab.Location = new System.Drawing.Point(4, 22);
            this.m_pfTab.Name = "m_pfTab";
            this.m_pfTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_pfTab.Size = new System.Drawing.Size(282, 254);
            this.m_pfTab.TabIndex = 2;
            this.m_pfTab.Text = "P&F";
            this.m_pfTab.UseVisualStyleBackColor = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 139);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(111, 13);
            this.label15.TabIndex = 12;
            this.label15.Text = "Select data to display:";
            // 
            // m_oneStepBack
            // 
            this.m_oneStepBack.AutoSize = true;
            this.m_oneStepBack.Checked = true;
            this.m_oneStepBack.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_oneStepBack.Location = new System.Drawing.Point(6, 114);
            this.m_oneStepBack.Name = "m_oneStepBack";
            this.m_oneStepBack.Size = new System.Drawing.Size(96, 17);
            this.m_oneStepBack.TabIndex = 8;
            this.m_oneStepBack.Text = "One step back";
            this.m_oneStepBack.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(2, 35);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(53, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "Box units:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(2, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(49, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "Box size:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 88);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(68, 13);
            this.label10.TabIndex = 6;
            this.label10.Text = "Data source:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(2, 61);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "Reversal:";
            // 
            // m_dataSource
            // 
            this.m_dataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_dataSource.FormattingEnabled = true;
            this.m_dataSource.Items.AddRange(new object[] {
            "Ticks",
            "1 min",
            "5 min",
            "15 min",
            "30 min",
            "60 min",
            "Daily"});
            this.m_dataSource.Location = new System.Drawing.Point(76, 85);
            this.m_dataSource.Name = "m_dataSource";
            this.m_dataSource.Size = new System.Drawing.Size(61, 21);
            this.m_dataSource.TabIndex = 7;
            // 
            // m_boxUnit
            // 
            this.m_boxUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_boxUnit.FormattingEnabled = true;
            this.m_boxUnit.Items.AddRange(new object[] {
            "Price",
            "Ticks"});
            this.m_boxUnit.Location = new System.Drawing.Point(76, 32);
            this.m_boxUnit.Name = "m_boxUnit";
            this.m_boxUnit.Size = new System.Drawing.Size(61, 21);
            this.m_boxUnit.TabIndex = 5;
            // 
            // m_boxSize
            // 
            this.m_boxSize.Location = new System.Drawing.Point(76, 6);
            this.m_boxSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_boxSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_boxSize.Name = "m_boxSize";
            this.m_boxSize.Size = new System.Drawing.Size(61, 20);
            this.m_boxSize.TabIndex = 4;
            this.m_boxSize.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // m_reversal
            // 
            this.m_reversal.Location = new System.Drawing.Point(76, 59);
            this.m_reversal.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_reversal.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_reversal.Name = "m_reversal";
            this.m_reversal.Size = new System.Drawing.Size(61, 20);
            this.m_reversal.TabIndex = 6;
            this.m_reversal.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // m_pfOutputs
            // 
            this.m_pfOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pfOutputs.CheckBoxes = true;
            this.m_pfOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            this.m_pfOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_pfOutputs.HideSelection = false;
            this.m_pfOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("Time") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("PFHigh") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("PFLow") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("PFUp") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("PFMid") {StateImageIndex = 0}});
            this.m_pfOutputs.Location = new System.Drawing.Point(5, 158);
            this.m_pfOutputs.Name = "m_pfOutputs";
            this.m_pfOutputs.Size = new System.Drawing.Size(262, 92);
            this.m_pfOutputs.TabIndex = 9;
            this.m_pfOutputs.UseCompatibleStateImageBehavior = false;
            this.m_pfOutputs.View = System.Windows.Forms.View.Details;
            this.m_pfOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Width = 200;
            // 
            // m_tflowTab
            // 
            this.m_tflowTab.Controls.Add(this.label16);
            this.m_tflowTab.Controls.Add(this.m_aggregationLevel);
            this.m_tflowTab.Controls.Add(this.label14);
            this.m_tflowTab.Controls.Add(this.label12);
            this.m_tflowTab.Controls.Add(this.m_aggregation);
            this.m_tflowTab.Controls.Add(this.m_tflowOutputs);
            this.m_tflowTab.Location = new System.Drawing.Point(4, 22);
            this.m_tflowTab.Name = "m_tflowTab";
            this.m_tflowTab.Padding = new System.Windows.Forms.Padding(3);
            this.m_tflowTab.Size = new System.Drawing.Size(282, 254);
            this.m_tflowTab.TabIndex = 3;
            this.m_tflowTab.Text = "TFlow";
            this.m_tflowTab.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(2, 68);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(111, 13);
            this.label16.TabIndex = 12;
            this.label16.Text = "Select data to display:";
            // 
            // m_aggregationLevel
            // 
            this.m_aggregationLevel.Location = new System.Drawing.Point(102, 33);
            this.m_aggregationLevel.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.m_aggregationLevel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_aggregationLevel.Name = "m_aggregationLevel";
            this.m_aggregationLevel.Size = new System.Drawing.Size(48, 20);
            this.m_aggregationLevel.TabIndex = 5;
            this.m_aggregationLevel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(2, 35);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(92, 13);
            this.label14.TabIndex = 4;
            this.label14.Text = "Aggregation level:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(2, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(64, 13);
            this.label12.TabIndex = 4;
            this.label12.Text = "Aggregation";
            // 
            // m_aggregation
            // 
            this.m_aggregation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_aggregation.FormattingEnabled = true;
            this.m_aggregation.Items.AddRange(new object[] {
            "Bars",
            "Range",
            "Smoothing"});
            this.m_aggregation.Location = new System.Drawing.Point(102, 6);
            this.m_aggregation.Name = "m_aggregation";
            this.m_aggregation.Size = new System.Drawing.Size(78, 21);
            this.m_aggregation.TabIndex = 4;
            // 
            // m_tflowOutputs
            // 
            this.m_tflowOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tflowOutputs.CheckBoxes = true;
            this.m_tflowOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
            this.m_tflowOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_tflowOutputs.HideSelection = false;
            this.m_tflowOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("Time") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Open") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("High") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Low") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("Close") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("AV") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("BV") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("AV1") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("BV1") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("AvgCompr") {Checked = true, StateImageIndex = 1},
            new System.Windows.Forms.ListViewItem("TrueHigh") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueLow") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("Mid") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("TrueMid") {StateImageIndex = 0},
            new System.Windows.Forms.ListViewItem("BarTimeMSec") {StateImageIndex = 0}});
            this.m_tflowOutputs.Location = new System.Drawing.Point(5, 87);
            this.m_tflowOutputs.Name = "m_tflowOutputs";
            this.m_tflowOutputs.Size = new System.Drawing.Size(262, 163);
            this.m_tflowOutputs.TabIndex = 6;
            this.m_tflowOutputs.UseCompatibleStateImageBehavior = false;
            this.m_tflowOutputs.View = System.Windows.Forms.View.Details;
            this.m_tflowOutputs.Validating += new System.ComponentModel.CancelEventHandler(this.outputs_Validating);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Width = 200;
            // 
            // ChartStudyDataDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 588);
            this.Controls.Add(this.m_studyTabs);
            this.Name = "ChartStudyDataDialog";
            this.Text = "Get Chart Data";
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
            this.m_barTab.ResumeLayout(false);
            this.m_cvbTab.ResumeLayout(false);
            this.m_cvbTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeLevel)).EndInit();
            this.m_pfTab.ResumeLayout(false);
            this.m_pfTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_boxSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_reversal)).EndInit();
            this.m_tflowTab.ResumeLayout(false);
            this.m_tflowTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_aggregationLevel)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
