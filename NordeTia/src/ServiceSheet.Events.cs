using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    internal sealed partial class ServiceSheet
    {
        public ServiceSheet(Excel.Application excel, log4net.ILog log)
        {
            _excel = excel;
            _log = log;
            // Both handlers hold this sheet from the Excel application. Dispose must detach the
            // same two.
            _excel.SheetCalculate += onSheetCalculate;
            _excel.WorkbookBeforeSave += onWorkbookBeforeSave;
        }

        public void Dispose()
        {
            _excel.SheetCalculate -= onSheetCalculate;
            _excel.WorkbookBeforeSave -= onWorkbookBeforeSave;
        }
    }
}
