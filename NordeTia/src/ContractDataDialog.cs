/*
 * Dialogs like this one collect the parameters of a contract market-data request. The constructor
 * fills the output-format list and links the contract reference editor to the host Excel
 * application. Callers read the choices back through read-only properties that query the controls
 * each time they are read. The base class calls validateControls to check the whole form, while
 * the contract field's own Validating handler repeats two of those checks when focus leaves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace NordeTia
{
    public sealed partial class ContractDataDialog : FormulaParamDialog
    {
        public ContractDataDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            InitializeComponent();

            // The entries are display strings, so TypeFormat later returns one of these exact
            // labels, for example "True (e.g. 158.45)", not an index or code.
            m_typeFormat.Items.AddRange(new object[] {
                "Bate (e.g. 158.45 A)",
                "Display (e.g. 15845)",
                "Fractions (e.g. 15845A)",
                "True (e.g. 158.45)",
                "True or Display (depends on IC)"
            });
            // The default is chosen by its text, so it stays correct if entries are reordered; if
            // that label were renamed, IndexOf would return -1 and no format would be selected.
            m_typeFormat.SelectedIndex = m_typeFormat.Items.IndexOf("True (e.g. 158.45)");

            m_tooltip.SetToolTip(m_typeFormat, "True - value without processing\n" +
                "Display - Compact in 'Price and Volume Settings' IC dialog\n" +
                "Fractions - Compact with the quote type letter\n" +
                "Bate - True with the quote type letter\n" +
                "Adaptive - True or Display according to " +
                "'Price and Volume Settings' IC dialog"
            );

            m_contractName.SetApplication(Application);
        }

        public void SetAvailableFields(IEnumerable<IEnumerable<string>> fields)
        {
            m_fields.SetItems(fields);
        }

        public string Contract { get { return m_contractName.Text; } }
        public string Session { get { return m_session.Value.ToString(); } }
        public string TypeFormat { get { return m_typeFormat.Text; } }
        /// <summary>
        /// Fields and Count each query the list view again, so reading both gives two separate
        /// snapshots of the checked items.
        /// </summary>
        public string[] Fields { get { return m_fields.GetCheckedItemNames().ToArray(); } }
        public int Count { get { return m_fields.GetCheckedItemNames().Count(); } }
        public bool IsInsertLabel { get { return m_isInsertLabel.Checked; } }

        public void UncheckFields()
        {
            m_fields.UncheckAll();
        }

        protected override void validateControls(CancelEventArgs i_arg)
        {
            // Clearing the error provider first drops marks from an earlier attempt, so only
            // failures found in this pass stay shown.
            m_errorProvider.Clear();

            outputRange_Validating(m_outRefEdit, i_arg);
            m_fields.Validate(i_arg, m_errorProvider, "Please select field(s)");
            refEditSingleQuote_Validating(m_contractName, i_arg);
            refEditEmpty_Validating(m_contractName, i_arg);
            rangesIntersection_Validating(m_contractName, m_outRefEdit, i_arg);
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Wired to the editor's Validating event in the designer, this runs when focus leaves the
        /// contract box, giving early feedback before the full form check.
        /// </summary>
        private void m_contractName_Validating(object sender, CancelEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            refEditEmpty_Validating(m_contractName, e);
            refEditSingleQuote_Validating(m_contractName, e);
        }
    }
}
