/*
 * Ribbon fill handlers that turn a dialog's choices into Excel formulas, write them into a
 * worksheet block, and give each insertion one undo step. Most handlers follow one sequence: read
 * the dialog's output range, reshape it with resizeRange, snapshot the active cell with saveRange,
 * ask before overwriting non-empty cells, write formulas through a fill helper, then register an
 * Excel undo entry. A block's orientation follows the selection's shape: a selection wider than
 * tall lays records out along columns, and any other shape, including a single cell, lays them out
 * down rows. Cancelling the overwrite prompt calls Undo, which restores the snapshot kept in the
 * shared WorksheetUndoMgr. The constructor hands a callback to Undo to an init macro, and
 * registrateUndoAction names a second macro for Excel's Undo command.
 */
using Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    class FillingEvents
    {
        #region Private members

        /// <summary>
        /// Source of the dialogs, the waiting dialog, the saved selection and the active-cell
        /// snapshot that the handlers read.
        /// </summary>
        private Ribbon m_ribbon;
        private Excel.Application applicationObject;

        /// <summary>
        /// Text passed to Application.OnUndo as the label of the Undo command after each insertion.
        /// </summary>
        private const string m_undoMessage = "Cancel insertion by ribbon";
        /// <summary>
        /// Macro run once by the constructor through Application.Run, with the undo callback object
        /// and the method name "OnUndo" as arguments.
        /// </summary>
        private const string m_initMacrosName = "QUAREVIAInitUndoBootstrap";
        /// <summary>
        /// Macro that Application.OnUndo registers as the procedure to run when Excel's Undo
        /// command is used.
        /// </summary>
        private const string m_undoMacrosName = "QUAREVIAUndoBootstrap";

        /// <summary>
        /// Holds the snapshot written by saveRange and restored by Undo, so a snapshot must be
        /// taken before any cells are written.
        /// </summary>
        private WorksheetUndoMgr m_undoMgr;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the undo manager and runs the bootstrap macro with an UndoClass that wraps Undo.
        /// If Application.Run throws, the error is only logged and the object is still built, so
        /// the fill handlers stay usable.
        /// </summary>
        public FillingEvents(Ribbon i_ribbon, Excel.Application i_app, log4net.ILog logger)
        {
            m_ribbon = i_ribbon;
            applicationObject = i_app;
            m_undoMgr = new WorksheetUndoMgr(i_app);

            var handle = new UndoClass(() => this.Undo());
            try
            {
                i_app.Run(
                    m_initMacrosName,
                    handle, "OnUndo");

                logger.Info("Undo bootstrap initialized");
            }
            catch (Exception e)
            {
                logger.Error("Failed to init Undo bootstrap", e);
            }
        }
        #endregion

        #region Public Event handlers

        #region InstrumentsFill

        /// <summary>
        /// Writes an instruments list of OutRangeSize records with one cell per selected field. The
        /// waiting dialog's timer is stopped first, and the dialog is hidden again after filling.
        /// </summary>
        public void OnContractsFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.WaitingDlg.m_timer.Stop();

            Excel.Range range = m_ribbon.InstrumentsDlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int fieldsCount = m_ribbon.InstrumentsDlg.Fields.Length;
            int rowsCount = m_ribbon.OutRangeSize.Value;
            // For example, with 3 fields and 10 records, a one-cell selection becomes 10 rows by 3
            // columns, and a wide selection becomes 3 rows by 10 columns.
            bool isHorizontal = resizeRange(ref range, fieldsCount, rowsCount);
            saveRange();
            // Cancelling here has already restored the snapshot through Undo, so no undo entry is
            // registered.
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;
            // Manual calculation and disabled events last only while the cells are written;
            // disposing the scope restores them and recalculates once.
            using (new ExcelPerformanceScope(applicationObject))
            {
                fillContractsRange(range, rowsCount, isHorizontal, m_ribbon.InstrumentsDlg);
            }
            m_ribbon.WaitingDlg.Hide();
            registrateUndoAction();
        }
        #endregion

        #region DerivativesFill

        /// <summary>
        /// Writes one array formula for futures, an option chain or fixed-income issues. For
        /// options, the block is resized again to the chain length before the overwrite check.
        /// </summary>
        public void OnDerivativesFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.WaitingDlg.m_timer.Stop();

            Excel.Range range = m_ribbon.DerivativeContractsDlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // If the commodity type matches no case, formula stays empty after the message and the
            // fill still goes ahead with an empty string.
            string formula = string.Empty;
            int fieldsCount = 1;
            int rowsCount = m_ribbon.OutRangeSize.Value;
            // The block is one field wide here, but the option case replaces it below.
            bool isHorizontal = resizeRange(ref range, fieldsCount, rowsCount);
            saveRange();

            switch (m_ribbon.DerivativeContractsDlg.GetCommodityType)
            {
                case DerivativeContractsListDialog.CommodityType.eFuture:
                    formula = FormulaFormatter.GetFuturesFormula(m_ribbon.DerivativeContractsDlg.Commodity);
                    break;
                case DerivativeContractsListDialog.CommodityType.eOption:
                    m_ribbon.SaveSelection();
                    // The chain has the at-the-money strike plus the requested strikes on each
                    // side; for example, 4 below and 6 above give 11 cells.
                    uint count = m_ribbon.DerivativeContractsDlg.OptionLessAtTheMoney
                        + m_ribbon.DerivativeContractsDlg.OptionGreaterAtTheMoney + 1;
                    // Events stay off while the resized block is selected, so the programmatic
                    // selection raises no workbook event handlers.
                    applicationObject.EnableEvents = false;
                    range = (isHorizontal) ? range.Resize[1, count] : range.Resize[count, 1];
                    range.Select();
                    applicationObject.EnableEvents = true;
                    // The snapshot is taken again after the selection changes to the longer option
                    // block.
                    saveRange();

                    formula = FormulaFormatter.GetOptionListFormula(m_ribbon.DerivativeContractsDlg.Commodity,
                        m_ribbon.DerivativeContractsDlg.OptionsSeries,
                        m_ribbon.DerivativeContractsDlg.OptionLessAtTheMoney,
                        m_ribbon.DerivativeContractsDlg.OptionGreaterAtTheMoney,
                        m_ribbon.DerivativeContractsDlg.IsOptionCall);
                    break;
                case DerivativeContractsListDialog.CommodityType.eFixedIncome:
                    formula = FormulaFormatter.GetIssuesFormula(m_ribbon.DerivativeContractsDlg.Commodity);
                    break;
                default:
                    MessageBox.Show("Invalid commodity type");
                    break;
            }

            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillRange(range, formula, true, isHorizontal);
            m_ribbon.WaitingDlg.Hide();
            registrateUndoAction();
        }
        #endregion
        #region ContractDataFill

        /// <summary>
        /// Writes one formula per selected field, optionally with a label beside each. It then
        /// moves the dialog's output range to the cells just past the block, so the next insertion
        /// continues from there.
        /// </summary>
        public void OnContractDataFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.SaveSelection();

            Excel.Range range = m_ribbon.ContractDataDlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Orientation is read before resizing; resizeRange computes the same test from the
            // same range.
            bool isHorizontalFill = range.Columns.Count > range.Rows.Count;

            int countFields = m_ribbon.ContractDataDlg.Fields.Length;
            int countRowsCols = m_ribbon.ContractDataDlg.IsInsertLabel ? 2 : 1;

            // With labels and 3 fields, a vertical block becomes 3 rows by 2 columns, and a
            // horizontal block becomes 2 rows by 3 columns.
            resizeRange(ref range, countRowsCols, countFields);

            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillRange(FormulaFormatter.GetContractDataFormula,
                range,
                m_ribbon.ContractDataDlg.Fields,
                m_ribbon.ContractDataDlg.Contract,
                m_ribbon.ContractDataDlg.Session,
                m_ribbon.ContractDataDlg.TypeFormat,
                m_ribbon.ContractDataDlg.IsInsertLabel,
                isHorizontalFill);

            ((Excel.Range)range.Cells[countFields + 1, 1]).Select();

            // Selects the cell after the last field: row countFields+1 for a vertical fill, column
            // countFields+1 for a horizontal one. Note that countFields is used even when the
            // dialog offered more fields than the block holds.
            int rowsL = 2;
            int columnsL = 1;

            if (isHorizontalFill)
            {
                columnsL = 2;
                rowsL = 1;
                ((Excel.Range)range.Cells[1, countFields + 1]).Select();
            }
            range = (Excel.Range)applicationObject.Selection;
            // A 2-by-1 shape keeps a vertical fill vertical, and a 1-by-2 shape keeps a horizontal
            // fill horizontal, when the stored range is later passed through resizeRange.
            range = range.Resize[rowsL, columnsL];
            range.Select();
            range.Activate();
            // Stores the new position as the next default output range. For example, 3 labelled
            // fields written to A1:B3 leave A4:A5 here.
            m_ribbon.ContractDataDlg.OutputRange = range;

            registrateUndoAction();
            m_ribbon.ContractDataDlg.UncheckFields();
        }
        #endregion

        #region DOMDataFill

        /// <summary>
        /// Writes one array formula for depth-of-market data. The block has one row or column per
        /// bid and ask level and one per comma-separated field.
        /// </summary>
        public void OnDOMDataFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.SaveSelection();
            Excel.Range range = m_ribbon.DomDataDlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string formula = FormulaFormatter.GetDomDataFormula(m_ribbon.DomDataDlg.Contract,
                m_ribbon.DomDataDlg.Fields,
                m_ribbon.DomDataDlg.CountBids.ToString(),
                m_ribbon.DomDataDlg.CountAsks.ToString(),
                m_ribbon.DomDataDlg.TypeFormat);

            // Counts entries in the comma-joined field string; for example, "Price,Size" gives 2.
            int fieldsCount = m_ribbon.DomDataDlg.Fields.Split(new char[] { ',' }).Length;
            int dataRowsCount = m_ribbon.DomDataDlg.CountAsks + m_ribbon.DomDataDlg.CountBids;

            bool isHorizontal = resizeRange(ref range, fieldsCount, dataRowsCount);
            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillRange(range, formula, true, isHorizontal);
            registrateUndoAction();
        }
        #endregion

        #region ExchangeInfoFill

        /// <summary>
        /// Writes one formula per requested exchange attribute in a single row or column. An empty
        /// field list is rejected before any resizing or snapshot.
        /// </summary>
        public void OnExchangeInfoFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.SaveSelection();

            Excel.Range range = m_ribbon.ExchangeInfoDlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            String token = m_ribbon.ExchangeInfoDlg.ExchangeAbbr;
            // A single line of output: the field count sets the block's length, not its width.
            int fieldsCount = 1;

            int dataRowsCount = m_ribbon.ExchangeInfoDlg.Fields.Length;

            List<string> lFields = new List<string>(m_ribbon.ExchangeInfoDlg.Fields);

            if (lFields.Count == 0)
            {
                MessageBox.Show("Fields list can't be empty", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A wide selection becomes 1 row by n columns; otherwise the block becomes n rows by 1
            // column.
            bool columnsMoreRows = resizeRange(ref range, fieldsCount, dataRowsCount);

            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillExchangeInfoRange(range, lFields, token, columnsMoreRows);
            registrateUndoAction();
        }
        #endregion

        #region ExchangesFill

        /// <summary>
        /// Writes a list of OutRangeSize exchanges, one cell per field. Here the waiting dialog is
        /// hidden on the null-range path as well.
        /// </summary>
        public void OnExchangesFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.WaitingDlg.m_timer.Stop();

            Excel.Range range = m_ribbon.ExchangesListDlg.OutputRange;
            if (range == null)
            {
                m_ribbon.WaitingDlg.Hide();
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Despite its name, rows holds the field count and columns holds the record count;
            // fillExchangesDataRange receives them swapped back.
            int rows = m_ribbon.ExchangesListDlg.Fields.Length;
            int columns = m_ribbon.OutRangeSize.Value;

            bool columnsMoreRows = resizeRange(ref range, rows, columns);

            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillExchangesDataRange(range, columns, rows, columnsMoreRows);
            m_ribbon.WaitingDlg.Hide();
            registrateUndoAction();
        }
        #endregion

        #region StudyDataFill

        /// <summary>
        /// Writes study output values as MaxCount records by OutputsCount columns for whichever
        /// study dialog is passed in.
        /// </summary>
        public void OnStudyDataFill(object i_sender, EventArgs i_args
            , BaseStudyDataDialog i_dlg)
        {
            m_ribbon.SaveSelection();

            Excel.Range range = i_dlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int columns = i_dlg.StudyParameters.OutputsCount;
            int dataRowsCount = i_dlg.MaxCount;

            bool isHorizontal = range.Columns.Count > range.Rows.Count;
            // The arguments are swapped by orientation, and resizeRange swaps them back, so either
            // way the block is MaxCount rows by OutputsCount columns. For example, 50 records and
            // 2 outputs always give 50 rows by 2 columns.
            resizeRange(ref range, isHorizontal ? dataRowsCount : columns, isHorizontal ? columns : dataRowsCount);

            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            fillStudyDataRange(range, dataRowsCount, columns, i_dlg);
            registrateUndoAction();
        }

        #endregion
        #region PositionsDataFill
        /// <summary>
        /// Formula builder for tabular fills; it receives the index cell's address for the row and
        /// a column name.
        /// </summary>
        delegate string DataGetter(string row, string col);
        /// <summary>
        /// The sender must be the OpenPositionsDialog, since it is cast directly. Resizing, the
        /// snapshot, the overwrite check and the undo entry all happen inside the tabular
        /// fillRange.
        /// </summary>
        public void OnPositionsDataFill(object i_sender, EventArgs i_args)
        {
            OpenPositionsDialog dlg = (OpenPositionsDialog)i_sender;

            String account = dlg.AccountName;
            String accountId = dlg.FcmAccountID;
            fillRange(
                dlg.OutputRange, dlg.InsertNamesOfColumns,
                dlg.PositionsCount,
                dlg.Fields,
                (row, col) => FormulaFormatter.GetOpenPositionsFormula(account, col, row, accountId));
        }
        #endregion
        #region AccountSummaryDataFill
        /// <summary>
        /// Formula builder that receives either a field name or a label cell's address, with
        /// isAddress telling which.
        /// </summary>
        delegate string AccountSummaryDataGetter(string field, bool isAddress);

        public void OnAccountSummaryDataFill(object i_sender, EventArgs i_args)
        {
            m_ribbon.SaveSelection();

            AccountSummaryDialog dlg = (AccountSummaryDialog)i_sender;
            Excel.Range range = dlg.OutputRange;
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // With column names, each field gets a label cell and a value cell.
            int columns = (dlg.InsertNamesOfColumns == true) ? 2 : 1;
            int fieldsCount = dlg.Fields.Length;

            bool isHorizontal = resizeRange(ref range, columns, fieldsCount);

            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            // The lambda reads the dialog's account, FCM account id and currency each time it is
            // called.
            fillAccountSummaryRange(range, dlg.InsertNamesOfColumns, dlg.Fields, isHorizontal,
                (field, isAddress) => { return FormulaFormatter.GetAccountSummaryFormula(dlg.AccountName, dlg.FcmAccountID, dlg.Currency, field, isAddress); }
                );
            registrateUndoAction();
        }
        #endregion

        #region OrdersDataFill
        /// <summary>
        /// The sender must be the OrdersDialog. Account, FCM account id and contract are copied
        /// before the call, while Side and Status are read from the dialog each time the lambda
        /// runs.
        /// </summary>
        public void OnOrdersFill(object i_sender, EventArgs i_args)
        {
            OrdersDialog dlg = (OrdersDialog)i_sender;

            String account = dlg.Account;
            String fcmAccountId = dlg.FcmAccountId;
            String contract = dlg.Contract;

            fillRange(
                dlg.OutputRange, dlg.InsertNamesOfColumns,
                dlg.PositionsCount,
                dlg.Fields,
                (row, col) => FormulaFormatter.GetOrdersFormula(account, fcmAccountId, contract, dlg.Side, dlg.Status, col, row));
        }
        #endregion
        #endregion

        #region private members

        /// <summary>
        /// Builds a cell formula from a field name, or from a label cell's address when the last
        /// argument is true, plus three dialog values.
        /// </summary>
        delegate string funcStringFormula(string i_field, string i_str1, string i_str2, string i_str3, bool i_isAddress);

        /// <summary>
        /// An array formula covers the whole range at once. For a horizontal fill, it is wrapped in
        /// TRANSPOSE so that a vertical result spreads across columns; otherwise i_str is stored as
        /// a plain value.
        /// </summary>
        private void fillRange(Excel.Range i_range, string i_str, bool i_isArray, bool i_isHorizontalFill)
        {
            if (i_isArray)
            {
                using (new ExcelPerformanceScope(applicationObject))
                {
                    if (i_isHorizontalFill)
                    {
                        // Drops the first character, expected to be '=', before wrapping; for
                        // example, "=F(x)" becomes "=TRANSPOSE(F(x))".
                        i_range.FormulaArray = "=TRANSPOSE(" + i_str.Substring(1) + ")";
                    }
                    else
                        i_range.FormulaArray = i_str;
                }
                return;
            }
            i_range.Value2 = i_str;
        }
        /// <summary>
        /// Steps along the block's longer side, writing one formula per field. When labels are on,
        /// the label sits in the first row or column and the value sits one cell further in.
        /// </summary>
        private void fillRange(funcStringFormula i_formatter, Excel.Range i_range,
            string[] i_fields, string i_param1, string i_param2, string i_param3,
            bool i_needLabel, bool i_isHorizontal)
        {
            int i = 1;
            int j = 1;
            int iMax = Math.Max(i_range.Columns.Count, i_range.Rows.Count);

            // The argument order puts the value cell in column 2 for a vertical fill and in row 2
            // for a horizontal one.
            if (i_needLabel == true)
                increaseNumber(!i_isHorizontal, ref j, ref i);

            // Stops at whichever is smaller, the block's longer side or the field count, so extra
            // fields are ignored.
            for (int countRow = 0; countRow < iMax && countRow < i_fields.Length; countRow++)
            {
                Excel.Range nameRange = i_range;
                Excel.Range valRange = i_range.Cells[j, i];

                if (i_needLabel == true)
                {
                    nameRange = (i_isHorizontal == false)
                        ? i_range.Cells[countRow + 1, 1]
                        : i_range.Cells[1, countRow + 1];

                    // The formula refers to the label cell by its relative A1 address, such as
                    // "A2", so editing the label changes the field the formula asks for.
                    string formula = i_formatter(nameRange.Address[false, false, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]
                        , i_param1, i_param2, i_param3, true);

                    valRange.Formula = formula;
                    nameRange.Value2 = i_fields[countRow];
                }
                else
                {
                    // Without labels, the field name goes straight into the formula.
                    valRange.Formula = i_formatter(i_fields[countRow], i_param1, i_param2, i_param3, false);
                }

                // Advances to the next column for a horizontal fill and to the next row for a
                // vertical one.
                increaseNumber(i_isHorizontal, ref j, ref i);
            }
        }
        /// <summary>
        /// Writes fields × records formulas, passing each record's 0-based index to the formula. A
        /// horizontal fill puts fields in rows and records in columns.
        /// </summary>
        private static void fillContractsRange(Excel.Range i_range, int i_rows, bool i_bIsHorizontal
            , InstrumentsDialog i_dialog)
        {
            string[] fields = i_dialog.Fields;
            for (int iRow = 0; iRow < i_rows; iRow++)
            {
                for (int iCol = 0; iCol < fields.Length; iCol++)
                {
                    object cell;
                    cell = ((i_bIsHorizontal == true))
                        ? (object)i_range.Cells[iCol + 1, iRow + 1]
                        : (object)i_range.Cells[iRow + 1, iCol + 1];

                    string formula = FormulaFormatter.GetInstrumentsListFormula(i_dialog.ExchangeName, fields[iCol], i_dialog.InstrumentTypes, i_dialog.CountyCode, iRow);

                    // The cell is set through late binding, so the Formula property is resolved at
                    // run time.
                    dynamic lateBoundCell = cell;
                    lateBoundCell.Formula = formula;
                }
            }
        }
        /// <summary>
        /// i_rows is the record count and i_columns is the field count. Each formula also receives
        /// the record's index and the total record count.
        /// </summary>
        private void fillExchangesDataRange(Excel.Range i_range, int i_rows, int i_columns, bool i_bIsHorizontal)
        {
            for (int iRow = 0; iRow < i_rows; iRow++)
            {
                for (int iCol = 0; iCol < i_columns; iCol++)
                {
                    Excel.Range cell = (i_bIsHorizontal == false)
                        ? i_range.Cells[iRow + 1, iCol + 1]
                        : i_range.Cells[iCol + 1, iRow + 1];

                    cell.Formula = FormulaFormatter.GetExchangeFormula(
                        m_ribbon.ExchangesListDlg.Fields[iCol],
                        m_ribbon.ExchangesListDlg.InstrumentTypes,
                        m_ribbon.ExchangesListDlg.OnlyAvailable,
                        iRow,
                        i_rows);
                }
            }
        }
        /// <summary>
        /// Writes one formula per recognised field name at successive cells; an unrecognised name
        /// leaves its cell untouched but still takes a position.
        /// </summary>
        private void fillExchangeInfoRange(Excel.Range i_range, List<string> i_lFields, string i_exchangeAbbr, bool i_bColumnsMoreRows)
        {
            int iRow = 1;
            int iColumn = 1;
            foreach (string fieldName in i_lFields)
            {
                switch (fieldName)
                {
                    case "Abbreviation":
                        // The exchange abbreviation is spliced in without added quotes, so it must
                        // already be a valid formula argument.
                        i_range[iRow, iColumn] = "=RTD(\"quarevia.rtd\", ,\"Exchanges\", " + i_exchangeAbbr + ", \"abbreviation\")";
                        break;
                    case "Name":
                        i_range[iRow, iColumn] = "=QUAREVIAExchangeFullName(" + i_exchangeAbbr + ")";
                        break;
                    case "Type":
                        i_range[iRow, iColumn] = "=QUAREVIAExchangeType(" + i_exchangeAbbr + ")";
                        break;
                    case "Status":
                        i_range[iRow, iColumn] = "=QUAREVIAExchangeStatus(" + i_exchangeAbbr + ")";
                        break;
                }
                // A horizontal block advances by column, and any other block advances by row.
                increaseNumber(i_bColumnsMoreRows, ref iRow, ref iColumn);
            }
        }
        /// <summary>
        /// Unlike the other fills, there is no orientation swap: rows are records and columns are
        /// study outputs, matching the block shape set by OnStudyDataFill.
        /// </summary>
        private void fillStudyDataRange(Excel.Range i_range, int i_rows, int i_columns
            , BaseStudyDataDialog i_dlg)
        {
            for (int iRow = 0; iRow < i_rows; iRow++)
            {
                for (int iCol = 0; iCol < i_columns; iCol++)
                {
                    Excel.Range cell = i_range.Cells[iRow + 1, iCol + 1];

                    string formula = FormulaFormatter.GetStudyDataFormula(
                        i_dlg.Contract, i_dlg.MainParameters, i_dlg.StudyParameters, iRow, iCol);
                    // Formatting is applied before the formula is set, and it is chosen by output
                    // column.
                    i_dlg.StudyParameters.ApplyCellFormat(iCol, cell);
                    cell.Formula = formula;
                }
            }
        }

        /// <summary>
        /// Works like the labelled fieldwise fillRange, but with the label always in the first row
        /// or column and the value in the second.
        /// </summary>
        private void fillAccountSummaryRange(Excel.Range i_range, bool i_needLabel,
            string[] i_fields, bool i_isHorizontal, AccountSummaryDataGetter i_fnGetData)
        {
            int i = 1;
            int j = 1;
            // Lengthwise steps are capped by the block's longer side and by the field count, as in
            // the other fieldwise fill.
            int iMax = Math.Max(i_range.Columns.Count, i_range.Rows.Count);

            for (int countRow = 0; countRow < iMax && countRow < i_fields.Length; countRow++)
            {
                Excel.Range valRange = i_range.Cells[i, j];
                Excel.Range nameRange = i_range;

                if (i_needLabel == true)
                {
                    nameRange = (i_isHorizontal == true)
                        ? i_range.Cells[1, countRow + 1]
                        : i_range.Cells[countRow + 1, 1];

                    valRange = (i_isHorizontal == true)
                        ? i_range.Cells[2, countRow + 1]
                        : i_range.Cells[countRow + 1, 2];

                    // The label's address is passed with isAddress true, so the formula reads the
                    // field name from the sheet.
                    string formula = i_fnGetData(nameRange.Address[false, false, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing], true);

                    nameRange.Value2 = i_fields[countRow];
                    valRange.Formula = formula;
                }
                else
                {
                    valRange.Formula = i_fnGetData(i_fields[countRow], false);
                }

                // Here i is the row and j is the column, so a horizontal fill moves right and a
                // vertical fill moves down.
                increaseNumber(i_isHorizontal, ref i, ref j);
            }
        }

        /// <summary>
        /// Builds a vertical table: an optional header row, an "Index" column holding 0-based row
        /// numbers, then one formula per column name. It does its own resizing, snapshot, overwrite
        /// check and undo registration, so callers only pass data.
        /// </summary>
        private void fillRange(Excel.Range range, bool showColNames, uint dataRowsCount,
            string[] colNames, DataGetter fnGetData)
        {
            if (range == null)
            {
                MessageBox.Show("Incorrect output range", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            uint labelRowsCount = (uint)(showColNames ? 1 : 0);

            uint rowsCount = dataRowsCount + labelRowsCount;
            // One extra column holds the index; for example, 2 names, 3 rows and a header give a
            // 4-by-3 block.
            uint columnsCount = (uint)(colNames.Length + 1);

            m_ribbon.SaveSelection();
            applicationObject.EnableEvents = false;
            // The block is always resized downward and to the right, whatever the selection's
            // shape.
            range = range.Resize[rowsCount, columnsCount];
            range.Select();
            applicationObject.EnableEvents = true;
            saveRange();
            if (!rewriteNotEmptyCells("Output range is not empty. Continue?", range))
                return;

            if (showColNames)
            {
                range.Cells[1, 1].Value2 = "Index";
                for (int c = 0; c < colNames.Length; c++)
                    range.Cells[1, c + 1 + 1].Value2 = colNames[c];
            }

            for (int r = 0; r < dataRowsCount; r++)
            {
                Excel.Range symbolCell = range.Cells[r + labelRowsCount + 1, 1];
                symbolCell.Value2 = r;
                // A column-absolute, row-relative address such as "$A2", which each row's formulas
                // use to read their index.
                string row = symbolCell.Address[false, true, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];

                for (int c = 0; c < colNames.Length; c++)
                {
                    string formula = fnGetData(row, colNames[c]);
                    range.Cells[r + labelRowsCount + 1, c + 1 + 1].Formula = formula;
                }
            }
            registrateUndoAction();
        }

        /// <summary>
        /// Reshapes i_range in place from its top-left cell and returns whether it was wider than
        /// tall. In that case i_columns becomes the row count; otherwise i_rows does. A single cell
        /// counts as vertical because 1 &gt; 1 is false.
        /// </summary>
        private bool resizeRange(ref Excel.Range i_range, int i_columns, int i_rows)
        {
            applicationObject.EnableEvents = false;

            bool isColumnsMoreRows = i_range.Columns.Count > i_range.Rows.Count;
            i_range = (isColumnsMoreRows == true)
                ? i_range.Resize[i_columns, i_rows]
                : i_range.Resize[i_rows, i_columns];

            // The new block is selected with events off, so the programmatic selection raises no
            // workbook event handlers.
            i_range.Select();
            applicationObject.EnableEvents = true;

            return isColumnsMoreRows;
        }

        /// <summary>
        /// Increments j when i_b is true and i otherwise; callers choose which counter is the row
        /// by the order of their arguments.
        /// </summary>
        private void increaseNumber(bool i_b, ref int i, ref int j)
        {
            if (i_b == true)
                j++;
            else
                i++;
        }

        /// <summary>
        /// Passes the ribbon's active cell and its saved key/value pair to the undo manager. It
        /// also hides a visible waiting dialog, so the overwrite prompt that follows is not hidden
        /// behind it.
        /// </summary>
        private void saveRange()
        {
            m_undoMgr.SaveRange(m_ribbon.ActiveCell, m_ribbon.ActiveCellValue.Key,
                m_ribbon.ActiveCellValue.Value);

            if (m_ribbon.WaitingDlg != null && m_ribbon.WaitingDlg.Visible)
                m_ribbon.WaitingDlg.Hide();
        }

        private bool outputRangeNotEmpty(Excel.Range i_range)
        {
            // CountA counts non-blank cells. A count of one does not trigger the prompt on its
            // own, so a single filled cell counts only if the ribbon recorded the active cell as
            // not empty.
            return applicationObject.WorksheetFunction.CountA(i_range) > 1 || m_ribbon.WasActiveCellEmpty == false;
        }

        private bool askUserToContinue(string i_message)
        {
            return System.Windows.Forms.MessageBox.Show(i_message, "Question", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Returns true to go ahead. On cancel, it restores the snapshot just taken and returns
        /// false, and callers then stop without registering undo.
        /// </summary>
        private bool rewriteNotEmptyCells(string i_message, Excel.Range i_range)
        {
            //Propose to rewrite if not empty
            if (outputRangeNotEmpty(i_range) && !askUserToContinue(i_message))
            {
                Undo();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Public so that the callback passed to the bootstrap macro can reach it. It restores
        /// whatever the undo manager last saved.
        /// </summary>
        public void Undo()
        {
            m_undoMgr.LoadRange();
        }

        /// <summary>
        /// Switches Excel to manual calculation with events and screen updating off, and restores
        /// all three on Dispose.
        /// </summary>
        private sealed class ExcelPerformanceScope : IDisposable
        {
            private readonly Action _dispose;

            public ExcelPerformanceScope(Excel.Application excel)
            {
                var oldScreenUpdating = excel.ScreenUpdating;
                var oldEvents = excel.EnableEvents;
                var oldCalculation = excel.Calculation;

                excel.Calculation = Excel.XlCalculation.xlCalculationManual;
                excel.EnableEvents = false;
                excel.ScreenUpdating = false;

                // Each setting is restored in its own try block, so one failure does not stop the
                // rest. Calculate then recomputes the formulas that were written while calculation
                // was manual.
                _dispose = () =>
                {
                    try { excel.ScreenUpdating = oldScreenUpdating; } catch { }
                    try { excel.EnableEvents = oldEvents; } catch { }
                    try { excel.Calculation = oldCalculation; } catch { }
                    try { excel.Calculate(); } catch { }
                };
            }

            public void Dispose() => _dispose?.Invoke();
        }
        /// <summary>
        /// Called only after cells are written, so Excel's Undo command runs the undo macro for
        /// this insertion.
        /// </summary>
        private void registrateUndoAction()
        {
            applicationObject.OnUndo(m_undoMessage, m_undoMacrosName);
        }
        #endregion
    }
}
