/*
 * Shows a fixed-size options form whose controls the caller reads back through properties and
 * ref-parameter methods after OK hides it. The session choice comes from four radio buttons. Two
 * return their designer Tag text, the manual one returns a bitmask string that the list's check
 * handler keeps in its Tag, and the custom one defers to the text box. CheckedChanged handlers
 * enable each dependent control only while its driving radio or check box is on, matching the
 * disabled state set at design time. SetBATSFilter and SetRecalcMode turn the filter boxes and
 * recalculation radios into the caller's values, writing some outputs only in certain states.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NordeTia
{
    /// <summary>
    /// Collects chart session, close, filter and recalculation options for the caller to read back
    /// after OK.
    /// </summary>
    internal sealed class AdvancedChartDialog : Form
    {
        #region Private variables

        private System.Windows.Forms.Label m_labelSeconds;
        /// <summary>
        /// Holds whole seconds and is enabled only while the periodic radio is checked.
        /// </summary>
        private System.Windows.Forms.NumericUpDown m_recalcPeriod;
        private System.Windows.Forms.Label m_labelEvery;
        private System.Windows.Forms.RadioButton m_recalcEndOfBarAndPeriod;
        private System.Windows.Forms.RadioButton m_recalcEndOfBar;
        private System.Windows.Forms.RadioButton m_recalcExcel;
        /// <summary>
        /// Turns the custom filter on. While it is checked, its handler enables the bid, ask and
        /// trade boxes.
        /// </summary>
        private System.Windows.Forms.CheckBox m_defaultFilter;
        private System.Windows.Forms.CheckBox m_tsFilter;
        private System.Windows.Forms.CheckBox m_askFilter;
        private System.Windows.Forms.CheckBox m_bidFilter;
        private System.Windows.Forms.CheckBox m_equalizeCloses;
        private System.Windows.Forms.TextBox m_customSession;
        private System.Windows.Forms.RadioButton m_radioSessionAll;
        private System.Windows.Forms.RadioButton m_radioSessionPrimary;
        private System.Windows.Forms.RadioButton m_radioSessionCustom;
        /// <summary>
        /// Starts with no Tag. Only the list's check handler sets one, so SessionFilter needs its
        /// "0" fallback.
        /// </summary>
        private System.Windows.Forms.RadioButton m_radioSessionManual;
        /// <summary>
        /// Five checkable items tagged "1" to "5". Their checked set becomes the manual mask.
        /// </summary>
        private System.Windows.Forms.ListView m_fiveSession;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ColumnHeader Session;
        private System.Windows.Forms.GroupBox m_recalcGroup;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.RadioButton m_recalcEveryTick;
        private System.Windows.Forms.GroupBox m_sessionGroup;
        /// <summary>
        /// Owns the tooltip, and Dispose releases it.
        /// </summary>
        private IContainer components;

        #endregion

        #region Public properties

        /// <summary>
        /// Tests the radios in order and returns the chosen one's Tag text, for example "all",
        /// "primaryOnly" or a manual mask such as "5". Manual with no check change yet gives "0".
        /// </summary>
        public string SessionFilter
        {
            get
            {
                if (m_radioSessionAll.Checked)
                    return m_radioSessionAll.Tag.ToString();
                else if (m_radioSessionPrimary.Checked)
                    return m_radioSessionPrimary.Tag.ToString();
                else if (m_radioSessionManual.Checked)
                    return (m_radioSessionManual.Tag ?? "0").ToString();
                // Custom session yields an empty filter. Its text comes from CustomSession
                // instead.
                return "";
            }
        }
        /// <summary>
        /// Read together with SessionFilter. At most one of the two is non-empty for a given
        /// selection.
        /// </summary>
        public string CustomSession
        {
            get
            {
                if (m_radioSessionCustom.Checked)
                    return m_customSession.Text;
                // Empty unless the custom radio is selected. The text is returned as typed,
                // possibly empty.
                return "";
            }
        }
        /// <summary>
        /// Independent of the session radios, and read straight from the check box.
        /// </summary>
        public bool EqualizeCloses
        {
            get
            {
                return m_equalizeCloses.Checked;
            }
        }
        #endregion
        #region Construction, disposing
        // Constructor. The param indicates if the recalculation mode options are disabled.
        public AdvancedChartDialog(bool i_isDisableRecalc)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The group keeps its default Excel interval choice, so SetRecalcMode still returns a
            // mode.
            if (i_isDisableRecalc)
            {
                m_recalcGroup.Enabled = false;
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Writes a filter only when the custom filter is on. Writes null when it is off.
        /// </summary>
        public void SetBATSFilter(ref BATSFilter? o_filter)
        {
            if (m_defaultFilter.Checked)
            {
                // With the custom filter on but no flag set, the box is unchecked, which disables
                // the three flag boxes. o_filter is then left as the caller passed it.
                if (m_askFilter.Checked == false && m_bidFilter.Checked == false && m_tsFilter.Checked == false)
                    m_defaultFilter.Checked = false;
                else
                {
                    // At least one of the three flags is set here, because the empty case was
                    // handled above.
                    BATSFilter filter = new BATSFilter();
                    filter.m_ask = m_askFilter.Checked;
                    filter.m_bid = m_bidFilter.Checked;
                    filter.m_ts = m_tsFilter.Checked;
                    o_filter = filter;
                }
            }
            else
                o_filter = null;
        }
        /// <summary>
        /// o_period is written only in periodic mode, with a value from 0 to 1000000 (default 60).
        /// Other modes leave it untouched.
        /// </summary>
        public void SetRecalcMode(ref RecalcMode o_recalcMode, ref int o_period)
        {
            //
            // Chart should be refreshed at period equal to excel recalc interval.
            //
            if (m_recalcExcel.Checked)
                o_recalcMode = RecalcMode.ExcelInterval;
            else if (m_recalcEveryTick.Checked)
                o_recalcMode = RecalcMode.EveryTick;
            else if (m_recalcEndOfBar.Checked)
                o_recalcMode = RecalcMode.EndOfBar;
            else if (m_recalcEndOfBarAndPeriod.Checked)
            {
                o_recalcMode = RecalcMode.EndOfBarAndPeriodically;
                // The spinner has no decimal places, so the cast keeps the whole seconds shown;
                // for example, 60 stays 60.
                o_period = (int)m_recalcPeriod.Value;
            }
            else
                throw new ApplicationException("Unknown recalculation mode is set");
        }

        #endregion
        #region Private event handlers

        /// <summary>
        /// Wired to the custom radio. The text box is editable only while that radio is on.
        /// </summary>
        private void m_customSession_CheckedChanged(object sender, EventArgs e)
        {
            m_customSession.Enabled = m_radioSessionCustom.Checked;
        }
        /// <summary>
        /// Wired to the manual radio. The session list can be checked only while manual selection
        /// is chosen.
        /// </summary>
        private void m_SessionManual_CheckedChanged(object sender, EventArgs e)
        {
            m_fiveSession.Enabled = m_radioSessionManual.Checked;
        }
        /// <summary>
        /// Keeps the three flag boxes usable only while the custom filter is on, so unchecking it
        /// in SetBATSFilter also greys them out.
        /// </summary>
        private void m_defaultFilter_CheckedChanged(object sender, EventArgs e)
        {
            m_bidFilter.Enabled = m_defaultFilter.Checked;
            m_askFilter.Enabled = m_defaultFilter.Checked;
            m_tsFilter.Enabled = m_defaultFilter.Checked;
        }
        /// <summary>
        /// Enables the spinner and its two labels only for the one mode whose period SetRecalcMode
        /// reads.
        /// </summary>
        private void m_recalcEndOfBarAndPeriod_CheckedChanged(object sender, EventArgs e)
        {
            m_labelEvery.Enabled = m_recalcEndOfBarAndPeriod.Checked;
            m_labelSeconds.Enabled = m_recalcEndOfBarAndPeriod.Checked;
            m_recalcPeriod.Enabled = m_recalcEndOfBarAndPeriod.Checked;
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The form is hidden, not disposed, so the caller can still read the choices
            // afterwards.
            this.Visible = false;
        }
        /// <summary>
        /// Rebuilds the mask over all checked items rather than applying only the changed item, so
        /// order of clicks does not matter.
        /// </summary>
        private void m_fiveSession_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // A double because Math.Pow returns one. Five sessions give at most 31, which is exact
            // and prints without a fraction, for example "31".
            Double sessionMask = 0;
            foreach (ListViewItem sessionItem in m_fiveSession.CheckedItems)
            {
                // Each checked session n adds bit n-1, using the item Tag "1".."5". For example,
                // sessions 1 and 3 give 1 + 4 = 5.
                sessionMask += Math.Pow(2, Convert.ToDouble(sessionItem.Tag)-1);
            }
            // The manual radio button's Tag holds this mask as text, and SessionFilter returns it.
            // It is rebuilt on every check change, so it stays in step with the list.
            m_radioSessionManual.Tag = sessionMask.ToString();
        }
        #endregion
        /// <summary>
        /// Releases the component container only on explicit disposal, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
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
            components = new Container();
            var listViewItem1 = new ListViewItem("Session 1");
            var listViewItem2 = new ListViewItem("Session 2");
            var listViewItem3 = new ListViewItem("Session 3");
            var listViewItem4 = new ListViewItem("Session 4");
            var listViewItem5 = new ListViewItem("Session 5");
            m_labelSeconds = new Label();
            m_recalcPeriod = new NumericUpDown();
            m_labelEvery = new Label();
            m_recalcEndOfBarAndPeriod = new RadioButton();
            m_recalcEndOfBar = new RadioButton();
            m_recalcExcel = new RadioButton();
            m_defaultFilter = new CheckBox();
            m_tsFilter = new CheckBox();
            m_askFilter = new CheckBox();
            m_bidFilter = new CheckBox();
            m_equalizeCloses = new CheckBox();
            m_customSession = new TextBox();
            m_radioSessionAll = new RadioButton();
            m_radioSessionPrimary = new RadioButton();
            m_radioSessionCustom = new RadioButton();
            m_radioSessionManual = new RadioButton();
            m_fiveSession = new ListView();
            Session = new ColumnHeader();
            panelBottom = new Panel();
            btnOK = new Button();
            m_recalcGroup = new GroupBox();
            m_recalcEveryTick = new RadioButton();
            toolTip = new ToolTip(components);
            m_sessionGroup = new GroupBox();
            ((ISupportInitialize)(m_recalcPeriod)).BeginInit();
            panelBottom.SuspendLayout();
            m_recalcGroup.SuspendLayout();
            m_sessionGroup.SuspendLayout();
            SuspendLayout();
            // 
            // m_labelSeconds
            // 
            m_labelSeconds.AutoSize = true;
            m_labelSeconds.Enabled = false;
            m_labelSeconds.Location = new Point(120, 102);
            m_labelSeconds.Name = "m_labelSeconds";
            m_labelSeconds.Size = new Size(47, 13);
            m_labelSeconds.TabIndex = 3;
            m_labelSeconds.Text = "seconds";
            // 
            // m_recalcPeriod
            // 
            m_recalcPeriod.Enabled = false;
            m_recalcPeriod.Location = new Point(68, 99);
            m_recalcPeriod.Maximum = new decimal(new[] {1000000, 0, 0, 0});
            m_recalcPeriod.Name = "m_recalcPeriod";
            m_recalcPeriod.Size = new Size(46, 20);
            m_recalcPeriod.TabIndex = 16;
            m_recalcPeriod.Value = new decimal(new[] {60, 0, 0, 0});
            // 
            // m_labelEvery
            // 
            m_labelEvery.AutoSize = true;
            m_labelEvery.Enabled = false;
            m_labelEvery.Location = new Point(28, 102);
            m_labelEvery.Name = "m_labelEvery";
            m_labelEvery.Size = new Size(34, 13);
            m_labelEvery.TabIndex = 1;
            m_labelEvery.Text = "Every";
            // 
            // m_recalcEndOfBarAndPeriod
            // 
            m_recalcEndOfBarAndPeriod.AutoSize = true;
            m_recalcEndOfBarAndPeriod.Location = new Point(11, 76);
            m_recalcEndOfBarAndPeriod.Name = "m_recalcEndOfBarAndPeriod";
            m_recalcEndOfBarAndPeriod.Size = new Size(150, 17);
            m_recalcEndOfBarAndPeriod.TabIndex = 15;
            m_recalcEndOfBarAndPeriod.Text = "End of bar and periodically";
            m_recalcEndOfBarAndPeriod.UseVisualStyleBackColor = true;
            m_recalcEndOfBarAndPeriod.CheckedChanged += m_recalcEndOfBarAndPeriod_CheckedChanged;
            // 
            // m_recalcEndOfBar
            // 
            m_recalcEndOfBar.AutoSize = true;
            m_recalcEndOfBar.Location = new Point(11, 57);
            m_recalcEndOfBar.Name = "m_recalcEndOfBar";
            m_recalcEndOfBar.Size = new Size(74, 17);
            m_recalcEndOfBar.TabIndex = 14;
            m_recalcEndOfBar.Text = "End of bar";
            m_recalcEndOfBar.UseVisualStyleBackColor = true;
            // 
            // m_recalcExcel
            // 
            m_recalcExcel.AutoSize = true;
            m_recalcExcel.Checked = true;
            m_recalcExcel.Location = new Point(11, 19);
            m_recalcExcel.Name = "m_recalcExcel";
            m_recalcExcel.Size = new Size(89, 17);
            m_recalcExcel.TabIndex = 12;
            m_recalcExcel.TabStop = true;
            m_recalcExcel.Text = "Excel Interval";
            m_recalcExcel.UseVisualStyleBackColor = true;
            // 
            // m_defaultFilter
            // 
            m_defaultFilter.AutoSize = true;
            m_defaultFilter.Location = new Point(10, 209);
            m_defaultFilter.Name = "m_defaultFilter";
            m_defaultFilter.Size = new Size(135, 17);
            m_defaultFilter.TabIndex = 8;
            m_defaultFilter.Text = "Use custom BATS filter";
            m_defaultFilter.UseVisualStyleBackColor = true;
            m_defaultFilter.CheckedChanged += m_defaultFilter_CheckedChanged;
            // 
            // m_tsFilter
            // 
            m_tsFilter.AutoSize = true;
            m_tsFilter.Enabled = false;
            m_tsFilter.Location = new Point(10, 278);
            m_tsFilter.Name = "m_tsFilter";
            m_tsFilter.Size = new Size(128, 17);
            m_tsFilter.TabIndex = 11;
            m_tsFilter.Text = "Trade and Settlement";
            m_tsFilter.UseVisualStyleBackColor = true;
            // 
            // m_askFilter
            // 
            m_askFilter.AutoSize = true;
            m_askFilter.Enabled = false;
            m_askFilter.Location = new Point(10, 255);
            m_askFilter.Name = "m_askFilter";
            m_askFilter.Size = new Size(44, 17);
            m_askFilter.TabIndex = 10;
            m_askFilter.Text = "Ask";
            m_askFilter.UseVisualStyleBackColor = true;
            // 
            // m_bidFilter
            // 
            m_bidFilter.AutoSize = true;
            m_bidFilter.Enabled = false;
            m_bidFilter.Location = new Point(10, 232);
            m_bidFilter.Name = "m_bidFilter";
            m_bidFilter.Size = new Size(41, 17);
            m_bidFilter.TabIndex = 9;
            m_bidFilter.Text = "Bid";
            m_bidFilter.UseVisualStyleBackColor = true;
            // 
            // m_equalizeCloses
            // 
            m_equalizeCloses.AutoSize = true;
            m_equalizeCloses.Location = new Point(7, 175);
            m_equalizeCloses.Name = "m_equalizeCloses";
            m_equalizeCloses.Size = new Size(99, 17);
            m_equalizeCloses.TabIndex = 7;
            m_equalizeCloses.Text = "Equalize closes";
            m_equalizeCloses.UseVisualStyleBackColor = true;
            // 
            // m_customSession
            // 
            m_customSession.Enabled = false;
            m_customSession.Location = new Point(111, 60);
            m_customSession.Name = "m_customSession";
            m_customSession.Size = new Size(116, 20);
            m_customSession.TabIndex = 4;
            // 
            // m_radioSessionAll
            // 
            m_radioSessionAll.AutoSize = true;
            m_radioSessionAll.Checked = true;
            m_radioSessionAll.Location = new Point(7, 17);
            m_radioSessionAll.Name = "m_radioSessionAll";
            m_radioSessionAll.Size = new Size(79, 17);
            m_radioSessionAll.TabIndex = 1;
            m_radioSessionAll.TabStop = true;
            m_radioSessionAll.Tag = "all";
            m_radioSessionAll.Text = "All sessions";
            m_radioSessionAll.UseVisualStyleBackColor = true;
            // 
            // m_radioSessionPrimary
            // 
            m_radioSessionPrimary.AutoSize = true;
            m_radioSessionPrimary.Location = new Point(7, 40);
            m_radioSessionPrimary.Name = "m_radioSessionPrimary";
            m_radioSessionPrimary.Size = new Size(97, 17);
            m_radioSessionPrimary.TabIndex = 2;
            m_radioSessionPrimary.Tag = "primaryOnly";
            m_radioSessionPrimary.Text = "Primary session";
            m_radioSessionPrimary.UseVisualStyleBackColor = true;
            // 
            // m_radioSessionCustom
            // 
            m_radioSessionCustom.AutoSize = true;
            m_radioSessionCustom.Location = new Point(7, 62);
            m_radioSessionCustom.Name = "m_radioSessionCustom";
            m_radioSessionCustom.Size = new Size(98, 17);
            m_radioSessionCustom.TabIndex = 3;
            m_radioSessionCustom.Text = "Custom session";
            m_radioSessionCustom.UseVisualStyleBackColor = true;
            m_radioSessionCustom.CheckedChanged += m_customSession_CheckedChanged;
            // 
            // m_radioSessionManual
            // 
            m_radioSessionManual.AutoSize = true;
            m_radioSessionManual.Location = new Point(7, 84);
            m_radioSessionManual.Name = "m_radioSessionManual";
            m_radioSessionManual.Size = new Size(105, 17);
            m_radioSessionManual.TabIndex = 5;
            m_radioSessionManual.Text = "Manual selection";
            toolTip.SetToolTip(m_radioSessionManual, "Sessions are in the same order as in Session preferences in QUAREVIA IC");
            m_radioSessionManual.UseVisualStyleBackColor = true;
            m_radioSessionManual.CheckedChanged += m_SessionManual_CheckedChanged;
            // 
            // m_fiveSession
            // 
            m_fiveSession.CheckBoxes = true;
            m_fiveSession.Columns.AddRange(new[] {Session});
            m_fiveSession.Enabled = false;
            m_fiveSession.HeaderStyle = ColumnHeaderStyle.None;
            m_fiveSession.HideSelection = false;
            listViewItem1.StateImageIndex = 0;
            listViewItem1.Tag = "1";
            listViewItem2.StateImageIndex = 0;
            listViewItem2.Tag = "2";
            listViewItem3.StateImageIndex = 0;
            listViewItem3.Tag = "3";
            listViewItem4.StateImageIndex = 0;
            listViewItem4.Tag = "4";
            listViewItem5.StateImageIndex = 0;
            listViewItem5.Tag = "5";
            m_fiveSession.Items.AddRange(new[] {listViewItem1, listViewItem2, listViewItem3, listViewItem4, listViewItem5});
            m_fiveSession.Location = new Point(27, 109);
            m_fiveSession.MultiSelect = false;
            m_fiveSession.Name = "m_fiveSession";
            m_fiveSession.Size = new Size(200, 57);
            m_fiveSession.TabIndex = 6;
            toolTip.SetToolTip(m_fiveSession, "Sessions are in the same order as in Session preferences in QUAREVIA IC");
            m_fiveSession.UseCompatibleStateImageBehavior = false;
            m_fiveSession.View = View.Details;
            m_fiveSession.ItemChecked += m_fiveSession_ItemChecked;
            // 
            // Session
            // 
            Session.Width = 107;
            // 
            // panelBottom
            // 
            panelBottom.BackColor = SystemColors.ActiveBorder;
            panelBottom.Controls.Add(btnOK);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new Point(0, 428);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(235, 38);
            panelBottom.TabIndex = 28;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Left;
            btnOK.BackColor = SystemColors.Control;
            btnOK.Location = new Point(149, 9);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 17;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // m_recalcGroup
            // 
            m_recalcGroup.Controls.Add(m_recalcEveryTick);
            m_recalcGroup.Controls.Add(m_recalcExcel);
            m_recalcGroup.Controls.Add(m_recalcEndOfBar);
            m_recalcGroup.Controls.Add(m_recalcEndOfBarAndPeriod);
            m_recalcGroup.Controls.Add(m_labelSeconds);
            m_recalcGroup.Controls.Add(m_labelEvery);
            m_recalcGroup.Controls.Add(m_recalcPeriod);
            m_recalcGroup.Location = new Point(0, 301);
            m_recalcGroup.Name = "m_recalcGroup";
            m_recalcGroup.Size = new Size(235, 128);
            m_recalcGroup.TabIndex = 12;
            m_recalcGroup.TabStop = false;
            m_recalcGroup.Text = "Study recalculation mode";
            // 
            // m_recalcEveryTick
            // 
            m_recalcEveryTick.AutoSize = true;
            m_recalcEveryTick.Location = new Point(11, 38);
            m_recalcEveryTick.Name = "m_recalcEveryTick";
            m_recalcEveryTick.Size = new Size(76, 17);
            m_recalcEveryTick.TabIndex = 13;
            m_recalcEveryTick.Text = "Every Tick";
            m_recalcEveryTick.UseVisualStyleBackColor = true;
            // 
            // m_sessionGroup
            // 
            m_sessionGroup.Controls.Add(m_fiveSession);
            m_sessionGroup.Controls.Add(m_radioSessionManual);
            m_sessionGroup.Controls.Add(m_radioSessionCustom);
            m_sessionGroup.Controls.Add(m_radioSessionPrimary);
            m_sessionGroup.Controls.Add(m_radioSessionAll);
            m_sessionGroup.Controls.Add(m_equalizeCloses);
            m_sessionGroup.Controls.Add(m_customSession);
            m_sessionGroup.Location = new Point(1, 4);
            m_sessionGroup.Name = "m_sessionGroup";
            m_sessionGroup.Size = new Size(234, 198);
            m_sessionGroup.TabIndex = 29;
            m_sessionGroup.TabStop = false;
            m_sessionGroup.Text = "Session";
            // 
            // AdvancedChartDialog
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(235, 466);
            Controls.Add(m_sessionGroup);
            Controls.Add(m_recalcGroup);
            Controls.Add(panelBottom);
            Controls.Add(m_tsFilter);
            Controls.Add(m_askFilter);
            Controls.Add(m_bidFilter);
            Controls.Add(m_defaultFilter);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AdvancedChartDialog";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Advanced Charts Options";
            TopMost = true;
            ((ISupportInitialize)(m_recalcPeriod)).EndInit();
            panelBottom.ResumeLayout(false);
            m_recalcGroup.ResumeLayout(false);
            m_recalcGroup.PerformLayout();
            m_sessionGroup.ResumeLayout(false);
            m_sessionGroup.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
    }
}
