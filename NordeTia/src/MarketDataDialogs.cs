using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    public sealed class DomDataDialog : FormulaParamDialog
    {
        private readonly QUAREVIARefEdit.QUAREVIARefEdit m_contractName = new QUAREVIARefEdit.QUAREVIARefEdit { Name = "m_contractName" };
        private readonly TextBox m_fields = new TextBox { Text = "Price,Volume" };
        private readonly NumericUpDown m_countBids = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 5 };
        private readonly NumericUpDown m_countAsks = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 5 };
        private readonly ComboBox m_typeFormat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public DomDataDialog(Excel.Application i_app)
            : base(i_app)
        {
            Text = "Get DOM Data";
            m_description.Text = "Select contract, fields and depth to display";
            m_typeFormat.Items.AddRange(new object[] { FormulaFormatter.FORMAT_BATE, FormulaFormatter.FORMAT_DISPLAY,
                FormulaFormatter.FORMAT_FRACTIONS, FormulaFormatter.FORMAT_TRUE, FormulaFormatter.FORMAT_ADAPTIVE });
            // If FORMAT_DEFAULT is not one of the items above, nothing is selected and TypeFormat
            // returns an empty string.
            m_typeFormat.SelectedItem = FormulaFormatter.FORMAT_DEFAULT;
            m_contractName.SetApplication(i_app);
            DialogLayout.AddRows(this, "Contract:", m_contractName, "Fields:", m_fields, "Bids:", m_countBids,
                "Asks:", m_countAsks, "Format:", m_typeFormat);
        }

        public string Contract { get { return m_contractName.Text; } }
        public string Fields { get { return m_fields.Text; } }
        /// <summary>
        /// The cast cannot overflow because the control keeps Value within 1..100.
        /// </summary>
        public int CountBids { get { return (int)m_countBids.Value; } }
        public int CountAsks { get { return (int)m_countAsks.Value; } }
        public string TypeFormat { get { return m_typeFormat.Text; } }

        protected override void validateControls(CancelEventArgs i_arg)
        {
            // Cleared first so errors from an earlier attempt do not linger; each check below adds
            // its own.
            m_errorProvider.Clear();
            outputRange_Validating(m_outRefEdit, i_arg);
            refEditEmpty_Validating(m_contractName, i_arg);
            ValidatingUtils.ValidateEmptyTextControl(m_fields, i_arg, m_errorProvider, "Please select field(s)");
            // Runs after both ranges have been checked on their own.
            rangesIntersection_Validating(m_contractName, m_outRefEdit, i_arg);
        }
    }

    public sealed class ExchangeInfoDialog : FormulaParamDialog
    {
        private readonly QUAREVIARefEdit.QUAREVIARefEdit m_exchange = new QUAREVIARefEdit.QUAREVIARefEdit { Name = "m_exchange" };
        private readonly ListView m_fields = DialogLayout.CheckList("m_fields", "Abbreviation", "Name", "Type", "Status");

        public ExchangeInfoDialog(Excel.Application i_app)
            : base(i_app)
        {
            Text = "Get Exchange Information";
            m_description.Text = "Select exchange and information to display";
            m_exchange.SetApplication(i_app);
            DialogLayout.AddRows(this, "Exchange:", m_exchange, "Fields:", m_fields);
        }

        public string ExchangeAbbr { get { return m_exchange.Text; } }
        public string[] Fields { get { return DialogLayout.Checked(m_fields); } }

        protected override void validateControls(CancelEventArgs i_arg)
        {
            m_errorProvider.Clear();
            outputRange_Validating(m_outRefEdit, i_arg);
            ValidatingUtils.ValidateEmptyTextControl(m_exchange, i_arg, m_errorProvider, "Please select Exchange name.");
            rangesIntersection_Validating(m_exchange, m_outRefEdit, i_arg);
        }
    }

    public sealed class ExchangesListDialog : FormulaParamDialog
    {
        private readonly ListView m_types = DialogLayout.CheckList("m_types", FormulaFormatter.UI_NAME_COMMODITIES, FormulaFormatter.UI_NAME_STOCKS,
            FormulaFormatter.UI_NAME_FI, FormulaFormatter.UI_NAME_INDICES, FormulaFormatter.UI_NAME_CASH,
            FormulaFormatter.UI_NAME_CURRENCIES, FormulaFormatter.UI_NAME_REPORTS);
        private readonly ListView m_fields = DialogLayout.CheckList("m_fields", "abbreviation", "name", "type", "status");
        private readonly CheckBox m_onlyAvailable = new CheckBox { Text = "Only available", Checked = true };

        public ExchangesListDialog(Excel.Application i_app)
            : base(i_app)
        {
            Text = "Get an Exchanges List";
            m_description.Text = "Select market types and fields to display";
            DialogLayout.AddRows(this, "Market type:", m_types, "Fields:", m_fields, "", m_onlyAvailable);
        }

        public string[] Fields { get { return DialogLayout.Checked(m_fields); } }
        public bool OnlyAvailable { get { return m_onlyAvailable.Checked; } }
        public InstrumentType[] InstrumentTypes
        {
            // Each checked UI name is converted in list order. An empty array results when nothing
            // is checked.
            get { return DialogLayout.Checked(m_types).Select(FormulaFormatter.ConvertInstrumentTypeFromUIToRTD).ToArray(); }
        }

        protected override void validateControls(CancelEventArgs i_arg)
        {
            m_errorProvider.Clear();
            outputRange_Validating(m_outRefEdit, i_arg);
            listViewChecked_Validating(m_types, i_arg);
            listViewChecked_Validating(m_fields, i_arg);
        }
    }

    internal static class DialogLayout
    {
        /// <summary>
        /// Takes alternating label text and control, one pair per row of a two-column table. An odd
        /// count throws IndexOutOfRangeException. A non-string label or a non-Control item throws
        /// InvalidCastException.
        /// </summary>
        public static void AddRows(Form i_dlg, params object[] i_labelsAndControls)
        {
            // AutoScroll lets rows beyond the form's height scroll instead of being clipped.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            for (int i = 0; i < i_labelsAndControls.Length; i += 2)
            {
                var control = (Control)i_labelsAndControls[i + 1];
                // This changes the caller's control so it fills its cell.
                control.Dock = DockStyle.Fill;
                table.Controls.Add(new Label { Text = (string)i_labelsAndControls[i], AutoSize = true });
                table.Controls.Add(control);
            }
            i_dlg.Controls.Add(table);
            // Docking is laid out from the back of the z-order. The filled table must be frontmost
            // so it takes only the space the form's other docked panels leave.
            table.BringToFront();
        }

        public static ListView CheckList(string i_name, params string[] i_items)
        {
            var list = new ListView { Name = i_name, CheckBoxes = true, View = View.List, Height = 90 };
            // Item texts come back unchanged from Checked, so they are the values the Fields
            // properties expose.
            list.Items.AddRange(i_items.Select(i => new ListViewItem(i)).ToArray());
            return list;
        }

        public static string[] Checked(ListView i_list)
        {
            // Empty when nothing is checked. Order follows list position, not the order of
            // checking.
            return i_list.CheckedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }
    }
}
