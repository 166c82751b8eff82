namespace QUAREVIA.Framework.Service.MetricsContract {

    /// <summary>
    /// Defines service that is able to report an application usage statistic.
    /// </summary>
    public interface IMetricReporter {
        /// <summary>
        /// Reports usage statistics.
        /// </summary>
        /// <param name="category">Category of metric being reported.</param>
        /// <param name="action">Action for the metric being reported.</param>
        /// <param name="label">Metric label.</param>
        void Report(string category, string action, string label);
    }
}
