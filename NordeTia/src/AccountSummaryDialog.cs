/*
 * Collects the parameters for an account summary request: the checked summary fields, an FCM
 * account ID or account name, an optional currency and whether to insert column names. SetAccounts
 * fills the two account combo boxes in step, so each index refers to the same account in both.
 * When a selection leaves the two indexes different, the other box's text is reset.
 * validateControls clears the shared error provider and then runs each check in turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    public partial class AccountSummaryDialog : FormulaParamDialog
    {
        public AccountSummaryDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            InitializeComponent();

            // Runs after InitializeComponent so the column is sized to the seven field items
            // already added.
            Field.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

            m_currencyRefEdit.SetApplication(Application);
        }

        protected override void validateControls(CancelEventArgs i_arg)
        {
            // Clears errors from an earlier pass, since each check below only adds its own errors.
            m_errorProvider.Clear();

            refEditSingleQuote_Validating(m_currencyRefEdit, i_arg);
            rangesIntersection_Validating(m_currencyRefEdit, m_outRefEdit, i_arg);
            outputRange_Validating(m_outRefEdit, i_arg);
            listViewChecked_Validating(m_accSummaryFields, i_arg);
            ValidatingUtils.ValidateEmptyOneOfRefs(_cbFcmAccountId, _cbAccountName, i_arg, m_errorProvider,
                "Please enter correct account name or FCM account ID");
        }

        public String[] Fields
        {
            get
            {
                // Returns the text of each checked item in the list's checked-item order, or an
                // empty array when nothing is checked.
                return m_accSummaryFields.CheckedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            }
        }

        public string FcmAccountID
        {
            get
            {
                return _cbFcmAccountId.Text;
            }
        }

        public string AccountName
        {
            get
            {
                return _cbAccountName.Text;
            }
        }

        public string Currency
        {
            get
            {
                return m_currencyRefEdit.Text;
            }
        }

        public bool InsertNamesOfColumns
        {
            get
            {
                return m_isInsertLabel.Checked;
            }
        }

        /// <summary>
        /// Keys go to the name box and values to the ID box at the same index, which the selection
        /// handler relies on.
        /// </summary>
        public void SetAccounts(IEnumerable<KeyValuePair<String,String>> accounts)
        {
            _cbAccountName.Items.Clear();
            _cbFcmAccountId.Items.Clear();
            foreach (var account in accounts)
            {
                _cbAccountName.Items.Add(account.Key);
                _cbFcmAccountId.Items.Add(account.Value);
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in m_accSummaryFields.Items)
            {
                item.Checked = true;
            }
        }

        private void btnUnselect_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in m_accSummaryFields.Items)
            {
                item.Checked = false;
            }
        }


        private void onAccountSelectedIndexChanged(object sender, EventArgs e)
        {
            // For example, picking index 2 in the ID box while the name box sits at index 0 resets
            // the name box's text.
            if (_cbAccountName.SelectedIndex != _cbFcmAccountId.SelectedIndex)
                ((sender == _cbFcmAccountId) ? _cbAccountName : _cbFcmAccountId).ResetText();
        }

        private void m_currencyRefEdit_Validating(object sender, CancelEventArgs e)
        {
            // Runs the same single-quote check as validateControls, here when the currency field
            // validates on its own.
            refEditSingleQuote_Validating(m_currencyRefEdit, e);
        }
    }
}
