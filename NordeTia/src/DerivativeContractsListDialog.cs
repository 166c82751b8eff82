/*
 * This dialog collects the parameters of a derivative contract list request: a commodity
 * reference, an instrument kind, and, for options, call or put, a series number and strike counts
 * around the money. The three instrument radio buttons share one handler path that enables the
 * option controls only while Options is checked. The constructor runs that same update once,
 * because Futures starts checked and the option settings must start disabled. Callers read the
 * choices back through properties that convert the numeric controls to unsigned integers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace NordeTia
{
    public sealed partial class DerivativeContractsListDialog : FormulaParamDialog
    {
        /// <summary>
        /// eInvalid comes first, so it is the default value of a CommodityType variable.
        /// </summary>
        public enum CommodityType : byte
        {
            eInvalid,
            eFuture,
            eOption,
            eFixedIncome
        }

        public DerivativeContractsListDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            InitializeComponent();
            m_commodityRefEdit.SetApplication(Application);
            m_description.Text = "Select commodity and type to display";

            updateOptionControlsEnablement();
        }

        public String Commodity { get { return m_commodityRefEdit.Text; } }
        /// <summary>
        /// The cast to uint cannot go negative here because these two controls keep the default
        /// minimum of zero and are capped at 1000 in the designer.
        /// </summary>
        public UInt32 OptionLessAtTheMoney { get { return (uint)m_lessAtTheMoney.Value; } }
        public UInt32 OptionGreaterAtTheMoney { get { return (uint)m_greaterAtTheMoney.Value; } }
        public UInt32 OptionsSeries { get { return (uint)m_optionsSeries.Value; } }

        /// <summary>
        /// The buttons are tested in order, so the first checked one decides the result. eInvalid
        /// is returned only when no button is checked.
        /// </summary>
        public CommodityType GetCommodityType
        {
            get
            {
                if (m_futuresRadioBtn.Checked)
                    return CommodityType.eFuture;
                if (m_optionRadioBtn.Checked)
                    return CommodityType.eOption;
                if (m_fixedIncomeRadioBtn.Checked)
                    return CommodityType.eFixedIncome;
                return CommodityType.eInvalid;
            }
        }

        /// <summary>
        /// This reports the call button's state even when Options is not selected, so it reads true
        /// with the default settings of Futures plus Call.
        /// </summary>
        public Boolean IsOptionCall { get { return m_callOptionRadioBtn.Checked; } }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Changing the selection raises CheckedChanged on both the button that was cleared and the
        /// one that was checked, so the update can run twice per click. That is harmless because it
        /// only copies the same flag.
        /// </summary>
        private void m_futuresRadioBtn_CheckedChanged(Object i_sender, EventArgs i_e)
#pragma warning restore IDE1006 // Naming Styles
        {
            updateOptionControlsEnablement();
        }

#pragma warning disable IDE1006 // Naming Styles
        private void m_OptionRadioBtn_CheckedChanged(Object i_sender, EventArgs i_e)
#pragma warning restore IDE1006 // Naming Styles
        {
            updateOptionControlsEnablement();
        }

#pragma warning disable IDE1006 // Naming Styles
        private void m_FixedIncomeRadioBtn_CheckedChanged(Object i_sender, EventArgs i_e)
#pragma warning restore IDE1006 // Naming Styles
        {
            updateOptionControlsEnablement();
        }

        private void updateOptionControlsEnablement()
        {
            // The group box and each child control are set one by one, so every option control
            // follows the Options button.
            var enabled = m_optionRadioBtn.Checked;

            m_optionsGroupBox.Enabled = enabled;
            m_optionTypeLabel.Enabled = enabled;
            m_OptionTypePanel.Enabled = enabled;
            m_OptionSeriesLabel.Enabled = enabled;
            m_optionsSeries.Enabled = enabled;
            m_strikesLessLabel.Enabled = enabled;
            m_lessAtTheMoney.Enabled = enabled;
            m_strikesGreaterLabel.Enabled = enabled;
            m_greaterAtTheMoney.Enabled = enabled;
        }

        /// <summary>
        /// The full check runs the empty-value test before the single-quote test, while
        /// ContractDataDialog runs them in the reverse order.
        /// </summary>
        protected override void validateControls(CancelEventArgs i_arg)
        {
            refEditEmpty_Validating(m_commodityRefEdit, i_arg);
            outputRange_Validating(m_outRefEdit, i_arg);
            rangesIntersection_Validating(m_commodityRefEdit, m_outRefEdit, i_arg);
            refEditSingleQuote_Validating(m_commodityRefEdit, i_arg);
        }

#pragma warning disable IDE1006 // Naming Styles
        private void m_commodityRefEdit_Validating(object sender, CancelEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            refEditEmpty_Validating(m_commodityRefEdit, e);
            refEditSingleQuote_Validating(m_commodityRefEdit, e);
        }
    }
}
