using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.Office.Core;
using stdole;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    /// <summary>
    /// The add-in's ribbon tab: opens the formula dialogs, keeps the active cell of an insertion and
    /// waits on the waiting dialog for the row count that the list fills need.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : IRibbonExtensibility, IDisposable
    {
        private readonly Excel.Application m_app;
        private readonly ILog m_log = LogManager.GetLogger(typeof(Ribbon));
        private readonly FillingEvents m_filling;
        private readonly ServiceSheet m_serviceSheet;
        /// <summary>
        /// Keys are ribbon control ids: GetCustomUI emits them, and OnAction and GetEnabled look
        /// them up by id. The value holds the dialog and the image id passed to LoadImage.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<FormulaParamDialog, string>> m_buttons;
        private WaitingDialog m_waitingDlg;
        private IRibbonUI m_ribbonUI;
        private Action m_countedFill;

        public Ribbon(Excel.Application i_app)
        {
            m_app = i_app;
            m_filling = new FillingEvents(this, i_app, m_log);
            m_serviceSheet = new ServiceSheet(i_app, m_log);
            // Keeps the dialogs' exchange, account and field lists current after the service sheet
            // changes.
            m_serviceSheet.Updated += refreshLists;

            InstrumentsDlg = new InstrumentsDialog(i_app);
            DerivativeContractsDlg = new DerivativeContractsListDialog(i_app);
            ContractDataDlg = new ContractDataDialog(i_app);
            DomDataDlg = new DomDataDialog(i_app);
            ExchangeInfoDlg = new ExchangeInfoDialog(i_app);
            ExchangesListDlg = new ExchangesListDialog(i_app);
            OrdersDlg = new OrdersDialog(i_app);
            OpenPositionsDlg = new OpenPositionsDialog(i_app);
            AccountSummaryDlg = new AccountSummaryDialog(i_app);
            StudyDataDlg = new StudyDataDialog(i_app);
            ChartStudyDataDlg = new ChartStudyDataDialog(i_app);

            // For the list buttons, the count formula is built inside the handler, so it uses the
            // dialog's values at the time it fills.
            m_buttons = new Dictionary<string, KeyValuePair<FormulaParamDialog, string>>
            {
                { "Contracts", button(InstrumentsDlg, "Commodity2g", (s, e) => countThenFill(InstrumentsDlg,
                    FormulaFormatter.FormulaCountOfContracts(InstrumentsDlg.ExchangeName, InstrumentsDlg.InstrumentTypes, InstrumentsDlg.CountyCode), m_filling.OnContractsFill)) },
                { "Derivatives", button(DerivativeContractsDlg, "Derivatives2g", (s, e) => countThenFill(DerivativeContractsDlg,
                    FormulaFormatter.FormulaCountOfDerivatives(DerivativeContractsDlg.Commodity, derivativesType()), m_filling.OnDerivativesFill)) },
                { "ContractData", button(ContractDataDlg, "MarketData", m_filling.OnContractDataFill) },
                { "DOMData", button(DomDataDlg, "DOM4", m_filling.OnDOMDataFill) },
                { "ExchangeInfo", button(ExchangeInfoDlg, "Exchange1f", m_filling.OnExchangeInfoFill) },
                { "Exchanges", button(ExchangesListDlg, "ExchangeList1f", (s, e) => countThenFill(ExchangesListDlg,
                    FormulaFormatter.FormulaCountOfExchanges(ExchangesListDlg.InstrumentTypes, ExchangesListDlg.OnlyAvailable), m_filling.OnExchangesFill)) },
                { "Orders", button(OrdersDlg, "Stats", m_filling.OnOrdersFill) },
                { "OpenPositions", button(OpenPositionsDlg, "Stats", m_filling.OnPositionsDataFill) },
                { "AccountSummary", button(AccountSummaryDlg, "Stats", m_filling.OnAccountSummaryDataFill) },
                { "StudyData", button(StudyDataDlg, "StudiesD", (s, e) => m_filling.OnStudyDataFill(s, e, StudyDataDlg)) },
                { "ChartData", button(ChartStudyDataDlg, "Bars", (s, e) => m_filling.OnStudyDataFill(s, e, ChartStudyDataDlg)) }
            };
        }

        public InstrumentsDialog InstrumentsDlg { get; }
        public DerivativeContractsListDialog DerivativeContractsDlg { get; }
        public ContractDataDialog ContractDataDlg { get; }
        public DomDataDialog DomDataDlg { get; }
        public ExchangeInfoDialog ExchangeInfoDlg { get; }
        public ExchangesListDialog ExchangesListDlg { get; }
        public OrdersDialog OrdersDlg { get; }
        public OpenPositionsDialog OpenPositionsDlg { get; }
        public AccountSummaryDialog AccountSummaryDlg { get; }
        internal StudyDataDialog StudyDataDlg { get; }
        internal ChartStudyDataDialog ChartStudyDataDlg { get; }

        /// <summary>
        /// Rows of the list being inserted, read from the count formula put in the active cell.
        /// </summary>
        public int? OutRangeSize { get; private set; }
        public Excel.Range ActiveCell { get; private set; }
        public KeyValuePair<object, bool> ActiveCellValue { get; private set; }
        public bool WasActiveCellEmpty { get; private set; }

        public WaitingDialog WaitingDlg
        {
            get
            {
                // A new dialog is made only when none exists or the old one is disposed, so the
                // tick handler is attached once per instance.
                if (m_waitingDlg == null || m_waitingDlg.IsDisposed)
                {
                    m_waitingDlg = new WaitingDialog(this);
                    m_waitingDlg.m_timer.Tick += onCountTimerTick;
                }
                return m_waitingDlg;
            }
        }

        /// <summary>
        /// Keeps the active cell and its content (formula or value) so that undo and the waiting
        /// dialog can put it back.
        /// </summary>
        public void SaveSelection()
        {
            ActiveCell = m_app.ActiveCell;
            // The flag records whether Key is a formula or a plain value, so a restore writes the
            // right one back.
            ActiveCellValue = ActiveCell.HasFormula
                ? new KeyValuePair<object, bool>(ActiveCell.Formula, true)
                : new KeyValuePair<object, bool>(ActiveCell.Value2, false);
            // An empty cell reads as null or an empty string; both count as empty.
            WasActiveCellEmpty = ActiveCellValue.Key == null || "".Equals(ActiveCellValue.Key);
        }

        public string GetCustomUI(string RibbonID)
        {
            // Office calls OnAction, GetEnabled, LoadImage and OnLoad by name, so these strings
            // must match the public methods here.
            var buttons = m_buttons.Select(b => $"<button id=\"{b.Key}\" label=\"{b.Value.Key.Text}\" image=\"{b.Value.Value}\" size=\"large\" onAction=\"OnAction\" getEnabled=\"GetEnabled\"/>");
            return "<customUI xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\" onLoad=\"OnLoad\" loadImage=\"LoadImage\">"
                + "<ribbon><tabs><tab id=\"NordeTia\" label=\"QUAREVIA\"><group id=\"Formulas\" label=\"Formulas\">"
                + string.Concat(buttons) + "</group></tab></tabs></ribbon></customUI>";
        }

        public void OnLoad(IRibbonUI i_ribbonUI)
        {
            m_ribbonUI = i_ribbonUI;
        }

        public void OnAction(IRibbonControl i_control)
        {
            // Refreshes before showing, so the dialog opens with current lists.
            refreshLists();
            m_buttons[i_control.Id].Key.Show();
            // Makes Office query GetEnabled again, which greys out this button while its dialog is
            // visible.
            m_ribbonUI?.Invalidate();
        }

        public bool GetEnabled(IRibbonControl i_control)
        {
            // A button is enabled only while its dialog is hidden.
            return !m_buttons[i_control.Id].Key.Visible;
        }

        public IPictureDisp LoadImage(string i_imageId)
        {
            return PictureConverter.ImageToPictureDisp((Image)IconResource.ResourceManager.GetObject(i_imageId));
        }

        public void Dispose()
        {
            // Detaches the Excel event handlers before the dialogs are disposed.
            m_serviceSheet.Dispose();
            foreach (var b in m_buttons.Values)
                b.Key.Dispose();
        }

        private KeyValuePair<FormulaParamDialog, string> button(FormulaParamDialog i_dlg, string i_image, FormulaParamDialog.FillCellHandler i_fill)
        {
            i_dlg.m_FillCell += i_fill;
            // The dialog's enabled state changes redraw the ribbon, so GetEnabled is queried
            // again.
            i_dlg.m_ChangeEnabled += (s, e) => m_ribbonUI?.Invalidate();
            return new KeyValuePair<FormulaParamDialog, string>(i_dlg, i_image);
        }

        private void refreshLists()
        {
            InstrumentsDlg.SetExchanges(m_serviceSheet.GetExchanges());
            // Materialised once, so the same accounts go to all three dialogs.
            var accounts = m_serviceSheet.GetTradingAccounts().ToList();
            OrdersDlg.SetAccounts(accounts);
            OpenPositionsDlg.SetAccounts(accounts);
            AccountSummaryDlg.SetAccounts(accounts);
            ContractDataDlg.SetAvailableFields(m_serviceSheet.GetLabelList());
        }

        private string derivativesType()
        {
            switch (DerivativeContractsDlg.GetCommodityType)
            {
                case DerivativeContractsListDialog.CommodityType.eOption:
                    return "options";
                case DerivativeContractsListDialog.CommodityType.eFixedIncome:
                    return FormulaFormatter.NAME_FI;
                default:
                    return FormulaFormatter.NAME_FUTURES;
            }
        }

        /// <summary>
        /// Puts the count formula in the first output cell and fills once its value has come.
        /// </summary>
        private void countThenFill(FormulaParamDialog i_dlg, string i_countFormula, FormulaParamDialog.FillCellHandler i_fill)
        {
            Excel.Range range = i_dlg.OutputRange;
            // Without an output range there is no cell to count in, so the fill runs at once.
            if (range == null)
            {
                i_fill(i_dlg, EventArgs.Empty);
                return;
            }
            ((Excel.Range)range.Cells[1, 1]).Select();
            SaveSelection();
            ActiveCell.Formula = i_countFormula;
            // Deferred until the tick handler has read the row count.
            m_countedFill = () => i_fill(i_dlg, EventArgs.Empty);
            WaitingDlg.m_timer.Start();
            WaitingDlg.Show();
        }

        /// <summary>
        /// Polls the count cell on each timer tick.
        /// </summary>
        private void onCountTimerTick(object sender, EventArgs e)
        {
            object count = ActiveCell.Value2;
            // The fill runs only once the cell holds a number. Text or an error value leaves it
            // waiting for the next tick.
            if (count is double)
            {
                // Rounds to the nearest integer; a count of 12.0 gives 12 rows.
                OutRangeSize = Convert.ToInt32(count);
                m_countedFill();
            }
        }
    }
}
