using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia.Example
{
    /// <summary>
    /// Does Excel's part for the add-in: a workbook, an RTD server with a few accounts, exchanges
    /// and labels, count formulas that give three rows, and ribbon clicks.
    /// </summary>
    public sealed class ExcelHost : IDisposable
    {
        public ExcelHost()
        {
            Excel = new Excel.Application { RtdServer = rtd, FormulaEngine = calculate };
            Excel.Workbooks.Add();
            Ribbon = new Ribbon(Excel);
        }

        public Excel.Application Excel { get; }
        public Ribbon Ribbon { get; }

        public object Formula(string i_cell) => Excel.Range[i_cell].Formula;

        public void Click(string i_buttonId, string i_selectedCell)
        {
            Excel.Range[i_selectedCell].Select();
            Ribbon.OnAction(new RibbonButton(i_buttonId));
        }

        public void Dispose() => Ribbon.Dispose();

        private static string rtd(object[] i_topics)
        {
            switch ((string)i_topics[0])
            {
                case "Accounts":
                    return "{\"Demo\",\"FCM-1\";\"Hedge\",\"FCM-2\"}";
                case "Exchanges":
                    return "{\"NYSE\";\"CME\"}";
                case "LabelList":
                    return "{\"LastTrade\",\"Last trade price\";\"Open\",\"Open price\"}";
                default:
                    return "";
            }
        }

        private static object calculate(string i_formula)
        {
            return i_formula.StartsWith("=QUAREVIACount(") ? (object)3.0 : null;
        }

        private sealed class RibbonButton : IRibbonControl
        {
            public RibbonButton(string i_id) { Id = i_id; }
            public string Id { get; }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the dialog of the ribbon button named on the command line (default Contracts) with
        /// B2 selected, and prints column B once the dialog is closed.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            using (var host = new ExcelHost())
            {
                host.Click(args.Length > 0 ? args[0] : "Contracts", "B2");
                var dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                dialog.VisibleChanged += (s, e) => { if (!dialog.Visible) Application.ExitThread(); };
                Application.Run();
                for (int row = 1; row <= 12; row++)
                    Console.WriteLine("B{0}\t{1}", row, host.Formula("B" + row));
            }
        }
    }
}
