namespace QUAREVIA.Framework.Service.MetricsContract {

    /// <summary>
    /// Defines service that is able to report specific view usage statistic.
    /// </summary>
    public interface IViewMetricReporter {
        /// <summary>
        /// Reports added symbol.
        /// </summary>
        /// <param name="symbol">The symbol of instrument.</param>
        void ReportAddSymbol(string symbol);
    }
}
