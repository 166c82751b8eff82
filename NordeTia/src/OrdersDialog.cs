/*
 * Collects the parameters for an orders data request from an Excel workbook: account name or FCM
 * account ID, a contract reference, side, status, how many orders to return, and which fields to
 * output. The constructor fills the fixed side and status lists and selects their first entries.
 * The caller fills the account lists through SetAccounts and then reads the chosen values back
 * through the read-only properties. The two account combos are filled as matched pairs, and the
 * selection handler depends on that pairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeTia
{
    public sealed partial class OrdersDialog : FormulaParamDialog
    {
        public OrdersDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            InitializeComponent();
            initOrderSides();
            initOrderStatus();

            _edtContract.SetApplication(Application);
            _edtContract.UseAbsoluteRange = true;

            // Selecting the first item here keeps SelectedItem non-null, so the Side and Status
            // getters do not fail on a null item before the user picks anything.
            _cmbSide.SelectedIndex = 0;
            _cmbStatus.SelectedIndex = 0;
            _positionsCount.Enabled = true;
            // Because Enabled was just set to true, this picks lock_open and replaces the
            // lock_closed image set in the designer.
            _toggleButton.Image = _positionsCount.Enabled ? IconResource.lock_open : IconResource.lock_closed;
        }

        public string[] Fields
        {
            get
            {
                // Returns the texts of the checked items in list order, for example "Side" and
                // "Qty". If nothing is checked, the array is empty.
                return _listFields.CheckedItems.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text).ToArray();
            }
        }

        public string Account
        {
            get { return _cbAccountName.Text; }
        }

        public string FcmAccountId
        {
            get { return _cbFcmAccountId.Text; }
        }

        public string Side
        {
            get { return _cmbSide.SelectedItem.ToString().Trim(); }
        }

        public string Status
        {
            get { return _cmbStatus.SelectedItem.ToString().Trim(); }
        }

        public string Contract
        {
            get { return _edtContract.Text; }
        }

        public bool InsertNamesOfColumns
        {
            get { return _chkInsertColumns.Checked; }
        }
        public uint PositionsCount
        {
            // Returns 0 whenever the control is disabled. When enabled, the designer limits the
            // value to 1 through 1000000, so the default of 5 yields 5u.
            get { return this._positionsCount.Enabled ? (uint)Math.Max(this._positionsCount.Value, decimal.Zero) : 0u; }
        }

        /// <summary>
        /// Both combos are cleared first and then filled from the same pair in each step, so index
        /// i names the same account in both lists.
        /// </summary>
        public void SetAccounts(IEnumerable<KeyValuePair<string, string>> accounts)
        {
            _cbAccountName.Items.Clear();
            _cbFcmAccountId.Items.Clear();
            foreach (KeyValuePair<string, string> account in accounts)
            {
                _cbAccountName.Items.Add(account.Key);
                _cbFcmAccountId.Items.Add(account.Value);
            }
        }

        private void initOrderSides()
        {
            _cmbSide.Items.Clear();
            _cmbSide.Items.Add("All");
            _cmbSide.Items.Add("Buy");
            _cmbSide.Items.Add("Sell");
        }
        private void initOrderStatus()
        {
            _cmbStatus.Items.Clear();
            _cmbStatus.Items.Add("All");
            _cmbStatus.Items.Add("Working");
            _cmbStatus.Items.Add("Final");
            _cmbStatus.Items.Add("Filled");
            _cmbStatus.Items.Add("Exception");
            _cmbStatus.Items.Add("Parked");
            _cmbStatus.Items.Add("Cancelled");
        }
        private void btnSselectAll_Click(object i_sender, EventArgs i_e)
        {
            foreach (System.Windows.Forms.ListViewItem itFuncs in _listFields.Items)
                itFuncs.Checked = true;
        }

        private void btnSelectNone_Click(object i_sender, EventArgs i_e)
        {
            foreach (System.Windows.Forms.ListViewItem itFuncs in _listFields.Items)
                itFuncs.Checked = false;
        }
        /// <summary>
        /// Clearing the error provider first stops markers from an earlier validation pass from
        /// lingering.
        /// </summary>
        protected override void validateControls(System.ComponentModel.CancelEventArgs i_arg)
        {
            m_errorProvider.Clear();

            this.outputRange_Validating(this.m_outRefEdit, i_arg);
            this.refEditSingleQuote_Validating(this._cbAccountName, i_arg);
            this.refEditSingleQuote_Validating(this._cbFcmAccountId, i_arg);
            this.refEditSingleQuote_Validating(this._edtContract, i_arg);
            ValidatingUtils.ValidateEmptyOneOfRefs(this._cbAccountName, this._cbFcmAccountId, i_arg, m_errorProvider, "Please enter correct account name or FCM account ID");
            this.rangesIntersection_Validating(this._edtContract, this.m_outRefEdit, i_arg);

            this.listViewChecked_Validating(this._listFields, i_arg);
        }

        private void onAccountSelectedIndexChanged(object sender, EventArgs e)
        {
            // The two combos stay paired by index. If the user selects name index 2 while the ID
            // combo is still at 0, the ID combo's text is reset, so a mismatched pair is not
            // submitted.
            if (_cbAccountName.SelectedIndex != _cbFcmAccountId.SelectedIndex)
            {
                (sender == _cbFcmAccountId ? _cbAccountName : _cbFcmAccountId).ResetText();
            }
        }
    }
}
