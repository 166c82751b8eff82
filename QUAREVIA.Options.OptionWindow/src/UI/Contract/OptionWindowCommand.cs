namespace QUAREVIA.Options.OptionWindow.UI.Contract
{
    /// <summary>
    /// Represents a command of option window.
    /// </summary>
    public enum OptionWindowCommand
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Open column manager dialog.
        /// </summary>
        OpenColumnManagerDialog,

        /// <summary>
        /// Open option preference dialog.
        /// </summary>
        OpenOptionPreferencesDialog,

        /// <summary>
        /// Open preference dialog.
        /// </summary>
        OpenPreferencesDialog,

        /// <summary>
        /// Open what if dialog.
        /// </summary>
        OpenWhatIfDialog,

        /// <summary>
        /// Open intraday chart view.
        /// </summary>
        OpenIntradayChartView,

        /// <summary>
        /// Open historical chart view.
        /// </summary>
        OpenHistoricalChartView,

        /// <summary>
        /// Open trading view.
        /// </summary>
        OpenTradingView,

        /// <summary>
        /// Open time and sales view.
        /// </summary>
        OpenTimeAndSalesView,

        /// <summary>
        /// Open snap quote view.
        /// </summary>
        OpenSnapQuoteView,

        /// <summary>
        /// Open default double click view.
        /// </summary>
        OpenDefaultDoubleClickView,

        /// <summary>
        /// Copy all to Excel.
        /// </summary>
        CopyAllToExcel,

        /// <summary>
        /// Copy to Excel.
        /// </summary>
        CopyToExcel,

        /// <summary>
        /// Copy all.
        /// </summary>
        CopyAll,

        /// <summary>
        /// Save columns as default.
        /// </summary>
        SaveColumnsAsDefault
    }
}
