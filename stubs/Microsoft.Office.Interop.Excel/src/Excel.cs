// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM interop): an in-memory Excel whose formulas the host values through FormulaEngine and whose RTD calls go to RtdServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }

    public delegate void AppEvents_SheetCalculateEventHandler(object Sh);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);

    public sealed class Indexed<T>
    {
        private readonly Func<object[], T> m_get;
        internal Indexed(Func<object[], T> get) { m_get = get; }
        public T this[params object[] args] => m_get(args);
    }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
            WorksheetFunction = new WorksheetFunction(this);
        }

        public Func<string, object> FormulaEngine { get; set; }
        public Func<object[], string> RtdServer { get; set; }
        public Workbooks Workbooks { get; }
        public WorksheetFunction WorksheetFunction { get; }
        public bool DisplayAlerts { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public Worksheet ActiveSheet { get; internal set; }
        public object Selection { get; internal set; }
        public Range ActiveCell { get; internal set; }
        public Indexed<Range> Range => new Indexed<Range>(a => ActiveSheet.Range[a]);

        public event AppEvents_SheetCalculateEventHandler SheetCalculate;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        public void Calculate()
        {
            foreach (Workbook wb in Workbooks)
                foreach (Worksheet ws in wb.Worksheets.ToList())
                    ws.Calculate();
        }

        public Range Intersect(Range Arg1, Range Arg2, params object[] more)
        {
            if (Arg1 == null || Arg2 == null || Arg1.Worksheet != Arg2.Worksheet)
                return null;
            int r1 = Math.Max(Arg1.Row, Arg2.Row), c1 = Math.Max(Arg1.Column, Arg2.Column);
            int r2 = Math.Min(Arg1.Row + Arg1.Rows.Count, Arg2.Row + Arg2.Rows.Count);
            int c2 = Math.Min(Arg1.Column + Arg1.Columns.Count, Arg2.Column + Arg2.Columns.Count);
            return r1 < r2 && c1 < c2 ? new Range(Arg1.Worksheet, r1, c1, r2 - r1, c2 - c1) : null;
        }

        /// <summary>
        /// Every macro name throws here, unlike Excel, which runs the named macro and returns its
        /// result.
        /// </summary>
        public object Run(object Macro, params object[] args)
        {
            throw new COMException("Cannot run the macro '" + Macro + "'.");
        }

        /// <summary>
        /// Excel sets its Undo command from these arguments; this stub does nothing with them.
        /// </summary>
        public void OnUndo(string Text, string Procedure)
        {
        }

        internal void RaiseSheetCalculate(Worksheet sheet)
        {
            if (EnableEvents)
                SheetCalculate?.Invoke(sheet);
        }
    }

    public class WorksheetFunction
    {
        private readonly Application m_app;
        internal WorksheetFunction(Application app) { m_app = app; }

        public double CountA(params object[] args)
        {
            return args.OfType<Range>().Sum(r => r.CellList().Count(c => c.Value != null || c.Formula != null));
        }

        /// <summary>
        /// progID and server are ignored here and only the topics reach RtdServer; Excel uses them
        /// to find the server.
        /// </summary>
        public string RTD(object progID, object server, params object[] topics)
        {
            if (m_app.RtdServer == null)
                throw new COMException("No RTD server " + progID);
            return m_app.RtdServer(topics);
        }
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application m_app;
        private readonly List<Workbook> m_books = new List<Workbook>();
        internal Workbooks(Application app) { m_app = app; }

        public int Count => m_books.Count;
        public Workbook this[object Index] => m_books[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => m_books.ToList().GetEnumerator();

        public Workbook Add()
        {
            var wb = new Workbook(m_app);
            m_books.Add(wb);
            var sheet = wb.Worksheets.Add();
            m_app.ActiveSheet = sheet;
            sheet.Range["A1"].Select();
            return wb;
        }
    }

    public class Workbook
    {
        internal Workbook(Application app)
        {
            Application = app;
            Worksheets = new Sheets(this);
        }

        public Application Application { get; }
        public Sheets Worksheets { get; }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook m_book;
        internal readonly List<Worksheet> m_sheets = new List<Worksheet>();
        internal Sheets(Workbook book) { m_book = book; }

        public IEnumerator GetEnumerator() => m_sheets.ToList().GetEnumerator();
        internal List<Worksheet> ToList() => m_sheets.ToList();

        public Worksheet Add()
        {
            var sheet = new Worksheet(m_book, "Sheet" + (m_sheets.Count + 1));
            m_sheets.Insert(0, sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<(int, int), Cell> m_cells = new Dictionary<(int, int), Cell>();
        private readonly Workbook m_book;

        internal Worksheet(Workbook book, string name)
        {
            m_book = book;
            Name = name;
        }

        public Application Application => m_book.Application;
        public string Name { get; set; }
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public Range Cells => new Range(this, 1, 1, 1048576, 16384);
        public Indexed<Range> Range => new Indexed<Range>(a => Microsoft.Office.Interop.Excel.Range.Parse(this, Convert.ToString(a[0])));

        /// <summary>
        /// Only the event is raised here and no formula is recalculated, unlike Excel; formulas are
        /// valued when read, through FormulaEngine.
        /// </summary>
        public void Calculate()
        {
            Application.RaiseSheetCalculate(this);
        }

        public void Delete()
        {
            if (Visible == XlSheetVisibility.xlSheetVeryHidden)
                throw new COMException("Delete method of Worksheet class failed");
            m_book.Worksheets.m_sheets.Remove(this);
        }

        internal Cell Cell(int row, int col, bool create)
        {
            if (!m_cells.TryGetValue((row, col), out var cell) && create)
                m_cells[(row, col)] = cell = new Cell();
            return cell;
        }
    }

    internal class Cell
    {
        public object Value;
        public string Formula;
        public object NumberFormat = "General";
    }

    public class RangeAxis
    {
        internal RangeAxis(int count) { Count = count; }
        public int Count { get; }
    }

    public class Range
    {
        internal Range(Worksheet sheet, int row, int col, int rows, int cols)
        {
            Worksheet = sheet;
            Row = row;
            Column = col;
            m_rows = rows;
            m_cols = cols;
        }

        private readonly int m_rows, m_cols;

        public Worksheet Worksheet { get; }
        public Application Application => Worksheet.Application;
        public int Row { get; }
        public int Column { get; }
        public RangeAxis Rows => new RangeAxis(m_rows);
        public RangeAxis Columns => new RangeAxis(m_cols);
        public Range Cells => this;

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(Worksheet, Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1, 1, 1); }
            set { new Range(Worksheet, Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1, 1, 1).Value2 = value; }
        }

        public Indexed<Range> Resize => new Indexed<Range>(a => new Range(Worksheet, Row, Column, Convert.ToInt32(a[0]), Convert.ToInt32(a[1])));
        public Indexed<string> Address => new Indexed<string>(a => get_Address(a.ElementAtOrDefault(0), a.ElementAtOrDefault(1)));
        public Indexed<string> AddressLocal => Address;

        /// <summary>
        /// ReferenceStyle, External and RelativeTo are ignored, so the address is always in A1
        /// style, unlike Excel.
        /// </summary>
        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            bool rowAbs = !(RowAbsolute is bool r) || r, colAbs = !(ColumnAbsolute is bool c) || c;
            string cell(int row, int col) => (colAbs ? "$" : "") + ColumnName(col) + (rowAbs ? "$" : "") + row;
            string first = cell(Row, Column);
            return m_rows == 1 && m_cols == 1 ? first : first + ":" + cell(Row + m_rows - 1, Column + m_cols - 1);
        }

        public object Value2
        {
            // Only the top-left cell is read, where Excel gives a two-dimensional array for a
            // range of several cells.
            get
            {
                var cell = Worksheet.Cell(Row, Column, false);
                if (cell?.Formula != null && Application.FormulaEngine != null)
                    return Application.FormulaEngine(cell.Formula);
                return cell?.Value;
            }
            set
            {
                foreach (var cell in CellList(true))
                {
                    string text = value as string;
                    cell.Formula = text != null && text.StartsWith("=") ? text : null;
                    cell.Value = cell.Formula == null ? value : null;
                }
            }
        }

        public object Formula
        {
            get
            {
                var cell = Worksheet.Cell(Row, Column, false);
                return cell?.Formula ?? Convert.ToString(cell?.Value);
            }
            set { Value2 = value; }
        }

        public object FormulaArray
        {
            get { return Formula; }
            set { Value2 = value; }
        }

        public bool HasFormula => Worksheet.Cell(Row, Column, false)?.Formula != null;

        public object NumberFormat
        {
            get { return Worksheet.Cell(Row, Column, false)?.NumberFormat ?? "General"; }
            set { foreach (var cell in CellList(true)) cell.NumberFormat = value; }
        }

        public object Select()
        {
            Application.ActiveSheet = Worksheet;
            Application.Selection = this;
            Application.ActiveCell = new Range(Worksheet, Row, Column, 1, 1);
            return true;
        }

        public object Activate() => Select();

        public object Clear()
        {
            for (int r = Row; r < Row + m_rows; r++)
                for (int c = Column; c < Column + m_cols; c++)
                    Worksheet.m_cells.Remove((r, c));
            return true;
        }

        internal IEnumerable<Cell> CellList(bool create = false)
        {
            for (int r = Row; r < Row + m_rows; r++)
                for (int c = Column; c < Column + m_cols; c++)
                {
                    var cell = Worksheet.Cell(r, c, create);
                    if (cell != null)
                        yield return cell;
                }
        }

        private static string ColumnName(int col)
        {
            string name = "";
            for (; col > 0; col = (col - 1) / 26)
                name = (char)('A' + (col - 1) % 26) + name;
            return name;
        }

        internal static Range Parse(Worksheet sheet, string address)
        {
            var m = Regex.Match(address ?? "", @"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})(?::\$?([A-Za-z]{1,3})\$?([0-9]{1,7}))?$");
            if (!m.Success)
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            int col(string s) => s.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            int r1 = int.Parse(m.Groups[2].Value), c1 = col(m.Groups[1].Value);
            int r2 = m.Groups[3].Success ? int.Parse(m.Groups[4].Value) : r1, c2 = m.Groups[3].Success ? col(m.Groups[3].Value) : c1;
            return new Range(sheet, Math.Min(r1, r2), Math.Min(c1, c2), Math.Abs(r2 - r1) + 1, Math.Abs(c2 - c1) + 1);
        }
    }
}
