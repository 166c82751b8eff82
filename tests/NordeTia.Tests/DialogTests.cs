using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NordeTia.Example;
using Xunit;

namespace NordeTia.Tests
{
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// Expected formulas join their arguments with the current culture's list separator, so
        /// each assertion builds its expected text with S and holds under cultures where the
        /// separator is not a comma.
        /// </summary>
        private static readonly string S = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own ExcelHost, and
        /// Dispose closes it afterwards.
        /// </summary>
        private readonly ExcelHost m_host = new ExcelHost();

        public void Dispose() => m_host.Dispose();

        /// <summary>
        /// Clicks the ribbon button while B2 is the active cell. Last picks the final visible
        /// FormulaParamDialog in OpenForms if more than one is open.
        /// </summary>
        private Form open(string i_button)
        {
            m_host.Click(i_button, "B2");
            return Application.OpenForms.Cast<Form>().Last(f => f.Visible && f is FormulaParamDialog);
        }

        /// <summary>
        /// The search includes nested containers. Single throws if the name is missing or appears
        /// twice, so a renamed control fails the test straight away.
        /// </summary>
        private static T find<T>(Form i_dlg, string i_name) where T : Control => (T)i_dlg.Controls.Find(i_name, true).Single();

        /// <summary>
        /// Presses OK, then keeps the message loop running while the ribbon's waiting dialog is
        /// visible, for at most 5 seconds. Cells are read only after this. If the dialog never
        /// showed, the loop ends at once.
        /// </summary>
        private void add(Form i_dlg)
        {
            find<Button>(i_dlg, "btnOK").PerformClick();
            var watch = Stopwatch.StartNew();
            while (m_host.Ribbon.WaitingDlg.Visible && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
        }

        private void undo()
        {
            // The private m_filling field and its Undo method are reached by reflection, so
            // renaming either breaks these tests only at run time.
            var filling = typeof(Ribbon).GetField("m_filling", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_host.Ribbon);
            filling.GetType().GetMethod("Undo").Invoke(filling, null);
        }

        [Fact]
        public void ContractsListFillsOneFormulaPerCountedRow()
        {
            var dlg = open("Contracts");
            var exchange = find<ComboBox>(dlg, "m_exchangeName");
            Assert.Equal(new[] { "CME", "NYSE" }, exchange.Items.Cast<string>());
            find<ListView>(dlg, "m_types").Items[0].Checked = true;
            // The first add leaves a required input empty, and B2 must stay empty: an incomplete
            // dialog writes nothing.
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            exchange.Text = "CME";
            add(dlg);
            // The blank between two separators is an omitted argument, and B5 stays empty.
            Assert.Equal($"=QUAREVIACommodity(\"CME\"{S}\"Name\"{S}\"futures\"{S}{S}2)", m_host.Formula("B4"));
            Assert.Equal("", m_host.Formula("B5"));
        }

        [Theory]
        [InlineData(0, "=QUAREVIAFuturesList(\"ES\")")]
        [InlineData(2, "=CQGFIIssue(\"ES\")")]
        public void DerivativesListFillsByCommodityType(int i_type, string i_formula)
        {
            var dlg = open("Derivatives");
            // The array order fixes the index: 0 futures, 1 option, 2 fixed income. The InlineData
            // indexes must follow it.
            new[] { "m_futuresRadioBtn", "m_optionRadioBtn", "m_fixedIncomeRadioBtn" }.Select(n => find<RadioButton>(dlg, n)).ElementAt(i_type).Checked = true;
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            // The commodity is typed with its quotes and goes into the formula exactly as typed.
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_commodityRefEdit").Text = "\"ES\"";
            add(dlg);
            Assert.Equal(i_formula, m_host.Formula("B2"));
            Assert.Equal(i_formula, m_host.Formula("B4"));
        }

        [Fact]
        public void ContractDataFillsCheckedLabelsAndMovesOutputBelow()
        {
            var dlg = open("ContractData");
            find<Button>(dlg, "m_btnSelectAll").PerformClick();
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_contractName").Text = "\"EP\"";
            add(dlg);
            // These formulas put a space after each separator, so the expected text keeps it.
            Assert.Equal($"=QUAREVIAContractData(\"EP\"{S} \"LastTrade\"{S} \"-1\"{S} \"T\")", m_host.Formula("B2"));
            Assert.Equal($"=QUAREVIAContractData(\"EP\"{S} \"Open\"{S} \"-1\"{S} \"T\")", m_host.Formula("B3"));
            // Two labels filled B2:B3, and the output box then moves to the next two cells so a
            // further add does not write over them.
            Assert.Equal("B4:B5", find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_outRefEdit").Text);
        }

        [Fact]
        public void UndoPutsBackAnOutputRangeAwayFromTheActiveCell()
        {
            var dlg = open("ContractData");
            find<Button>(dlg, "m_btnSelectAll").PerformClick();
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_contractName").Text = "\"EP\"";
            // D5 is away from the active B2. The "kept" value written there is what undo must put
            // back.
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_outRefEdit").Text = "D5";
            m_host.Excel.Range["D5"].Value2 = "kept";
            add(dlg);
            Assert.StartsWith("=QUAREVIAContractData(", (string)m_host.Formula("D5"));

            undo();
            Assert.Equal("kept", m_host.Formula("D5"));
            // D6 was written by the second label and must be empty again after undo.
            Assert.Equal("", m_host.Formula("D6"));
        }

        [Theory]
        [InlineData("Orders", "_listFields", "=QUAREVIAOrders(\"Demo\"{0}\"FCM-1\"{0}{0}\"All\"{0}\"All\"{0}\"AccountName\"{0}$B2)")]
        [InlineData("OpenPositions", "m_posDataFields", "=QUAREVIAOpenPositions(\"Demo\"{0}\"Contract\"{0}$B2{0}{0}\"FCM-1\")")]
        public void AccountTablesFillIndexColumnAndFormulas(string i_button, string i_fields, string i_formula)
        {
            var dlg = open(i_button);
            find<ListView>(dlg, i_fields).Items[0].Checked = true;
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            find<ComboBox>(dlg, "_cbAccountName").SelectedIndex = 0;
            find<ComboBox>(dlg, "_cbFcmAccountId").SelectedIndex = 0;
            add(dlg);
            // The index column in B reaches 4 at B6. Each formula in C reads its own row's index
            // through $B2, which keeps column B fixed.
            Assert.Equal("4", m_host.Formula("B6"));
            Assert.Equal(string.Format(i_formula, S), m_host.Formula("C2"));
        }

        [Fact]
        public void AccountSummaryFillsOneFormulaPerField()
        {
            var dlg = open("AccountSummary");
            var fields = find<ListView>(dlg, "m_accSummaryFields").Items;
            fields[0].Checked = fields[1].Checked = true;
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            // Index 1 is the second FCM account, shown in the formula as "FCM-2". The account name
            // argument stays blank.
            find<ComboBox>(dlg, "_cbFcmAccountId").SelectedIndex = 1;
            add(dlg);
            // One formula per checked field: B2 holds the first and B3 the second.
            Assert.Equal($"=QUAREVIAAccountSummary({S}\"FCM-2\"{S}\"{fields[1].Text}\"{S})", m_host.Formula("B3"));
        }

        [Theory]
        [InlineData("StudyData", "m_maOutputs", "\"MA\"{0}\"MAType=Sim{0}Period=21{0}InputChoice=Close\"{0}\"Time\"")]
        [InlineData("ChartData", "m_barOutputs", "\"Bar\"{0}\"\"{0}\"Time\"")]
        public void StudyDataFillsOneRowPerBar(string i_button, string i_outputs, string i_study)
        {
            var dlg = open(i_button);
            var outputs = find<ListView>(dlg, i_outputs).Items;
            // Only the first output is checked, so each bar row carries a single output.
            foreach (ListViewItem item in outputs)
                item.Checked = item.Index == 0;
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_contractName").Text = "\"EP\"";
            add(dlg);
            var formula = (string)m_host.Formula("B3");
            Assert.StartsWith($"=RTD(\"QUAREVIA.RTD\"{S}{S}\"StudyData\"{S}\"EP\"{S}" + string.Format(i_study, S), formula);
            Assert.Contains($"{S}\"-1\"{S}", formula);
            // B23 filled and B25 empty bound how many bar rows the fill writes.
            Assert.Equal("", m_host.Formula("B25"));
            Assert.NotEqual("", m_host.Formula("B23"));
        }
    
        [Fact]
        public void StudyDataTakesTheAnnualInterval()
        {
            var dlg = open("StudyData");
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_contractName").Text = "\"EP\"";
            find<ComboBox>(dlg, "m_timeInterval").Text = "Annually";
            add(dlg);
            // "Annually" shows up in the formula as "Y" right after "Time".
            Assert.Contains($"\"Time\"{S}\"Y\"{S}", (string)m_host.Formula("B2"));
        }

        [Fact]
        public void UndoPutsBackAStudyFillFromAWideSelection()
        {
            var dlg = open("StudyData");
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_contractName").Text = "\"EP\"";
            // A two-column output selection. The fill still reaches B10, and undo must restore the
            // value there.
            find<QUAREVIARefEdit.QUAREVIARefEdit>(dlg, "m_outRefEdit").Text = "B2:C2";
            m_host.Excel.Range["B10"].Value2 = "kept";
            add(dlg);
            Assert.StartsWith("=RTD(", (string)m_host.Formula("B10"));

            undo();
            Assert.Equal("kept", m_host.Formula("B10"));
        }

        [Theory]
        [InlineData("DOMData", "", "m_contractName", "\"EP\"", "C11", "=CQGDOMData(\"EP\"{0} \"Price,Volume\"{0} \"5:5\"{0} \"T\")")]
        [InlineData("ExchangeInfo", "m_fields", "m_exchange", "\"CME\"", "B3", "=QUAREVIAExchangeFullName(\"CME\")")]
        [InlineData("Exchanges", "m_fields", "m_types", "", "B4", "=QUAREVIAExchangesCollection(\"abbreviation\"{0}\"futures\"{0}\"enabled\"{0}3{0}2)")]
        public void MarketDataDialogsFillTheirFormulas(string i_button, string i_list, string i_required, string i_value, string i_cell, string i_formula)
        {
            var dlg = open(i_button);
            // DOMData passes no list. For the others the first two fields are checked.
            if (i_list != "")
                find<ListView>(dlg, i_list).Items.Cast<ListViewItem>().Take(2).ToList().ForEach(i => i.Checked = true);
            add(dlg);
            Assert.Equal("", m_host.Formula("B2"));

            // The required input is either a ListView, whose first item is checked, or a text
            // control that takes the value.
            var required = find<Control>(dlg, i_required);
            if (required is ListView list)
                list.Items[0].Checked = true;
            else
                required.Text = i_value;
            add(dlg);
            Assert.Equal(string.Format(i_formula, S), m_host.Formula(i_cell));
        }
    }
}
