/*
 * Reads account, exchange and label lists from an RTD server through Excel and parses the
 * brace-wrapped, quote-delimited responses into collections. Each public getter first makes sure a
 * very hidden worksheet holding the three RTD formulas exists in the first open workbook. It then
 * calls WorksheetFunction.RTD and passes the string to ParseRtdResponse, which uses
 * parseRtdResponseEx to split rows at semicolons and fields at quote pairs. Recalculation of that
 * hidden sheet raises Updated through onSheetCalculate, and the save handlers remove the sheet
 * from a workbook before it is saved. Small disposable helpers switch off Excel alerts and events
 * around sheet changes and restore the previous settings afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    internal sealed partial class ServiceSheet : System.IDisposable
    {
        private readonly Excel.Application _excel;

        private readonly log4net.ILog _log;

        /// <summary>
        /// The same name is used to create the sheet and to find it again, so every lookup depends
        /// on it staying unchanged.
        /// </summary>
        private static readonly string HiddenSheetName = "{ServiceSheet}";

        /// <summary>
        /// Returns trading accounts for current user
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, string>> GetTradingAccounts()
        {
            // Because the getters are iterators, the sheet creation and the RTD call run only when
            // enumeration starts, not when the method is called.
            createServiceWorksheet();
            string res;
            try
            {
                res = _excel.WorksheetFunction.RTD("quarevia.rtd", null, "Accounts", "Name, FCMAccountId");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure from the RTD call ends the sequence empty instead of throwing to
                // the caller.
                yield break;
            }

            // With quoting on, each field is wrapped in double quotes and each two-field row
            // becomes a pair, e.g. {"A","1";"B","2"} yields ("\"A\"","\"1\"") and
            // ("\"B\"","\"2\"").
            foreach (var acc in ParseRtdResponse<KeyValuePair<string, string>>(res, true))
            {
                yield return acc;
            }
        }

        /// <summary>
        /// Returns abbreviations of enabled exchanges
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetExchanges()
        {
            createServiceWorksheet();
            string res;
            try
            {
                res = _excel.WorksheetFunction.RTD("quarevia.rtd", null, "Exchanges", null,
                    "abbreviation", null, "enabled");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                yield break;
            }

            foreach (IEnumerable<string> exch in ParseRtdResponse<IEnumerable<string>>(res))
            {
                // Only the first field of each row is kept, and a row with no fields gives null.
                yield return exch.FirstOrDefault();
            }
        }

        public IEnumerable<IEnumerable<string>> GetLabelList()
        {
            createServiceWorksheet();
            string res;
            try
            {
                res = _excel.WorksheetFunction.RTD("quarevia.rtd", null, "LabelList", "LabelName, LabelDescription");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                yield break;
            }
            foreach (var label in ParseRtdResponse<IEnumerable<string>>(res))
            {
                yield return label;
            }
        }

        /// <summary>
        /// Raised by onSheetCalculate whenever the hidden service sheet recalculates.
        /// </summary>
        public event Action Updated;

        /// <summary>
        /// Parses the RTD server's response to RTD request and builds collection of T
        /// </summary>
        /// <param name="response">string with the RTD server's response to RTD request</param>
        /// <param name="addQuotes">whether we need to add quotes to individual fields of response or not</param>
        /// <returns></returns>
        public static IEnumerable<T> ParseRtdResponse<T>(string response, bool addQuotes = false)
        {
            if (string.IsNullOrEmpty(response))
            {
                yield break;
            }

            // Trim strips every leading and trailing brace, leaving only the quoted rows for the
            // splitter.
            foreach (var valueList in parseRtdResponseEx<T>(response.Trim('{', '}')))
            {
                var array = valueList.Select((@field) => addQuotes ? "\"" + @field + "\"" : @field);
                // When T is an interface the projected row already implements, such as
                // IEnumerable<string>, the row is returned as is; the cast goes through object
                // because the compiler cannot convert it to an open T directly.
                if (array is T)
                {
                    yield return (T)(object)array;
                }
                else
                {
                    // Otherwise T needs a public constructor taking exactly as many strings as the
                    // row has fields; a row whose field count matches no constructor is dropped
                    // without notice.
                    var constructorInfo = typeof(T).GetConstructor(Enumerable.Repeat(typeof(string), array.Count()).ToArray());
                    if (constructorInfo != null)
                    {
                        yield return (T)Activator.CreateInstance(typeof(T), array.ToArray());
                    }
                }
            }
        }

        private Excel.Worksheet findServiceSheet()
        {
            // Searches every open workbook and returns the first service sheet found, or null.
            foreach (Excel.Workbook wb in _excel.Workbooks)
            {
                var sheet = findServiceSheet(wb);
                if (sheet != null)
                {
                    return sheet;
                }
            }
            return null;
        }

        private Excel.Worksheet findServiceSheet(Excel.Workbook wb)
        {
            foreach (Excel.Worksheet sheet in wb.Worksheets)
            {
                if (sheet.Name == HiddenSheetName)
                {
                    return sheet;
                }
            }
            return null;
        }

        private void createServiceWorksheet()
        {
            // The sheet is only ever added to Workbooks[1], and only when no open workbook already
            // has one; with no workbooks the getters still call RTD directly.
            if (_excel.Workbooks.Count < 1 || findServiceSheet() != null)
            {
                // no workbooks or service sheet already created
                return;
            }
            // Alerts are suspended first and events disabled second, and both are restored in
            // reverse order when the using blocks end.
            using (new SuspendDisplayAlerts(_excel))
            using (new DisableEvents(_excel))
            {
                Excel.Worksheet sheetEx = null;
                try
                {
                    sheetEx = _excel.Workbooks[1].Worksheets.Add();
                    sheetEx.Name = HiddenSheetName;
                    sheetEx.Visible = Excel.XlSheetVisibility.xlSheetVeryHidden;

                    // These formulas repeat the three requests the getters make, so the hidden
                    // sheet recalculates as the server sends new data and onSheetCalculate can
                    // raise Updated.
                    sheetEx.Cells[1, 1].Formula = "=RTD(\"quarevia.rtd\",,\"Accounts\",\"Name, FCMAccountId\")";
                    sheetEx.Cells[2, 1].Formula = "=RTD(\"quarevia.rtd\",,\"LabelList\",\"LabelName, LabelDescription\")";
                    sheetEx.Cells[3, 1].Formula = "=RTD(\"quarevia.rtd\",,\"Exchanges\",,\"abbreviation\",,\"enabled\")";
                    // recalculate
                    sheetEx.Calculate();

                }
                catch (System.Runtime.InteropServices.COMException exc)
                {
                    _log.Warn("Service sheet creation failed", exc);
                    // A half-built sheet is deleted so that a later call does not find it by name
                    // and skips creating it again.
                    if (sheetEx != null)
                    {
                        sheetEx.Delete();
                    }
                }
            }
        }

        private void deleteServiceWorksheet(Excel.Workbook wb)
        {
            using (new SuspendDisplayAlerts(_excel))
            {
                // Any COM failure during lookup or deletion is swallowed, so the save goes on even
                // if the sheet could not be removed.
                try
                {
                    var sheet = findServiceSheet(wb);
                    if (sheet != null)
                    {
                        sheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;
                        sheet.Delete();
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
        }

        // Suppress error message that is possible to appear when request for account ID fails
        private class SuspendDisplayAlerts : IDisposable
        {
            private readonly Excel.Application _excel;
            /// <summary>
            /// Null records that reading the setting failed, so Dispose leaves DisplayAlerts as it
            /// is.
            /// </summary>
            private readonly bool? _oldDisplayAlerts;
            public SuspendDisplayAlerts(Excel.Application excel)
            {
                _excel = excel;
                try
                {
                    _oldDisplayAlerts = _excel.DisplayAlerts;
                    _excel.DisplayAlerts = false;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    _oldDisplayAlerts = null;
                }
            }
            public void Dispose()
            {
                if (_oldDisplayAlerts.HasValue)
                {
                    try
                    {
                        // A failure while restoring is ignored so that disposal never throws.
                        _excel.DisplayAlerts = _oldDisplayAlerts.Value;
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
            }
        }

        // Prevent AddIn's recursive calls
        private class DisableEvents : IDisposable
        {
            private readonly Excel.Application _excel;
            /// <summary>
            /// Null records that reading the setting failed, so Dispose leaves EnableEvents as it
            /// is.
            /// </summary>
            private readonly bool? _oldEnableEvents;
            public DisableEvents(Excel.Application excel)
            {
                _excel = excel;
                try
                {
                    _oldEnableEvents = _excel.EnableEvents;
                    _excel.EnableEvents = false;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    _oldEnableEvents = null;
                }
            }
            public void Dispose()
            {
                if (_oldEnableEvents.HasValue)
                {
                    try
                    {
                        _excel.EnableEvents = _oldEnableEvents.Value;
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
            }
        }

        private void onSheetCalculate(object Sh)
        {
            var worksheet = Sh as Excel.Worksheet;
            // Sh arrives untyped from the event, and recalculation of any sheet other than the
            // service sheet is ignored.
            if (worksheet != null && worksheet.Name == HiddenSheetName)
            {
                if (Updated != null)
                {
                    Updated();
                }
            }
        }

        /// <summary>
        /// Both save paths remove the hidden sheet from the workbook being saved; the next getter
        /// call creates it again.
        /// </summary>
        private void onWorkbookBeforeSave(Excel.Workbook wb, bool saveAsUI, ref bool cancel)
        {
            deleteServiceWorksheet(wb);
        }

        private void onWorkbookBeforeSaveAs(Excel.Workbook wb, bool saveAsUI, ref bool cancel)
        {
            deleteServiceWorksheet(wb);
        }

        /// <summary>
        /// Splits array formula into strings like [0] = "BondPoint"; [1] = "DollarValuePerBestPoint"
        /// </summary>
        /// <param name="array">The array to split</param>
        /// <returns>string values found in the array</returns>
        internal static IEnumerable<IEnumerable<string>> parseRtdResponseEx<T>(string array)
        {
            // A non-null start index means the scan is inside quotes; semicolons there are
            // ignored, and commas are never examined, so fields are separated only by quote pairs,
            // e.g. "A","B";"C" gives ["A","B"] then ["C"].
            int? valueStartIdx = null;
            var strings = new List<string>();
            for (var currentIdx = 0; currentIdx < array.Length; currentIdx++)
            {
                switch (array[currentIdx])
                {
                    case '"':
                        if (valueStartIdx == null)
                        {
                            // value starts right after the opening quote
                            valueStartIdx = currentIdx + 1;
                        }
                        else
                        {
                            strings.Add(array.Substring((int)valueStartIdx, currentIdx - (int)valueStartIdx));
                            valueStartIdx = null;
                        }
                        break;
                    case ';':
                        if (valueStartIdx == null)
                        {
                            // The list is yielded and then replaced, so a row already handed out
                            // is never changed by later fields.
                            yield return strings;
                            strings = new List<string>();
                        }
                        break;
                    default:
                        break;
                }
            }
            // An unclosed quote takes the rest of the string as the last field.
            if (valueStartIdx != null)
            {
                strings.Add(array.Substring((int)valueStartIdx, array.Length - (int)valueStartIdx));
            }
            // An empty final row is not yielded, although empty rows between two semicolons are.
            if (strings.Count > 0)
            {
                yield return strings;
            }
        }
    }
}
