/*
 * Gathers the settings for fetching open positions: which fields to output, an account given by
 * name or FCM ID, whether to insert column names, and how many positions to fetch. SetAccounts
 * fills the two account boxes in parallel, so the same index in each pairs a name with its ID.
 * onAccountSelectedIndexChanged depends on that pairing. PositionsCount reports 0 while the lock
 * toggle has the count box disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace NordeTia {

public partial class OpenPositionsDialog : FormulaParamDialog {
    public OpenPositionsDialog(Microsoft.Office.Interop.Excel.Application i_app)
        : base(i_app) {
        InitializeComponent();

        // Enabling the count box here and switching to the open-lock icon overrides the designer's
        // closed-lock image, so the dialog opens unlocked.
        m_positionsCount.Enabled = true;
        m_toggleButton.Image = m_positionsCount.Enabled ? IconResource.lock_open : IconResource.lock_closed;
    }

    protected override void validateControls(CancelEventArgs i_arg) {
        m_errorProvider.Clear();
        outputRange_Validating(m_outRefEdit, i_arg);
        listViewChecked_Validating(m_posDataFields, i_arg);

        // Runs after the output-range and field checks, testing the two account boxes together
        // rather than each on its own.
        ValidatingUtils.ValidateEmptyOneOfRefs(_cbFcmAccountId, _cbAccountName, i_arg, m_errorProvider,"Please enter correct account name or FCM account ID");
    }

    public string[] Fields {
        get  {
            return m_posDataFields.CheckedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }
    }

    public string FcmAccountID {
        get { return _cbFcmAccountId.Text; }
    }

    public string AccountName {
        get { return _cbAccountName.Text; }
    }

    public bool InsertNamesOfColumns {
        get { return m_isInsertLabel.Checked; }
    }

    public uint PositionsCount {
        get {
            // A locked (disabled) count box reports 0 instead of its shown value.
            if (!m_positionsCount.Enabled) {
                return 0;
            }

            // The box's minimum of 1 keeps Value at 1 or more, so the default 5 comes back as 5.
            return (uint)Math.Max(m_positionsCount.Value, 0);
        }
    }

    public void SetAccounts(IEnumerable<KeyValuePair<string, string>> accounts)
    {
        _cbAccountName.Items.Clear();
        _cbFcmAccountId.Items.Clear();

        foreach (var account in accounts)
        {
            _cbAccountName.Items.Add(account.Key);
            _cbFcmAccountId.Items.Add(account.Value);
        }
    }

    private void btnSelectAll_Click(object sender, EventArgs e) {
        foreach (ListViewItem item in m_posDataFields.Items) {
            item.Checked = true;
        }
    }

    private void btnUnselect_Click(object sender, EventArgs e) {
        foreach (ListViewItem item in m_posDataFields.Items) {
            item.Checked = false;
        }
    }

    private void m_toggleButton_Click(object sender, EventArgs e) {
        m_positionsCount.Enabled = !m_positionsCount.Enabled;
        m_toggleButton.Image = m_positionsCount.Enabled ? IconResource.lock_open : IconResource.lock_closed;
    }

    private void onAccountSelectedIndexChanged(object sender, EventArgs e)
    {
        // When the two boxes point at different pairs, the text of the box the user did not touch
        // is cleared. For example, picking ID index 2 while the name box sits at index 0 clears
        // the name box.
        if (_cbAccountName.SelectedIndex != _cbFcmAccountId.SelectedIndex)
        {
            if (sender == _cbFcmAccountId)
            {
                _cbAccountName.ResetText();
            } 
            else
            {
                _cbFcmAccountId.ResetText();
            }
        }
    }
}
}
