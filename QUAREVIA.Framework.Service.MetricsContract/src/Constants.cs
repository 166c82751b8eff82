namespace QUAREVIA.Framework.Service.MetricsContract {

    /// <summary>
    /// Defines constants that represent possible metric actions.
    /// </summary>
    public static class MetricAction {
        /// <summary>
        /// The action metric records when the item is added into the collection.
        /// </summary>
        public static string AddTo = "AddTo";
    }

    /// <summary>
    /// Defines constants that represent possible categories for a metric action.
    /// </summary>
    public static class MetricCategory {
        /// <summary>
        /// The action was performed with charts.
        /// </summary>
        public static string Charts = "Charts";

        /// <summary>
        /// The action was performed with studies.
        /// </summary>
        public static string Studies = "Studies";

        /// <summary>
        /// The action was performed with conditions.
        /// </summary>
        public static string Conditions = "Conditions";

        /// <summary>
        /// The action was performed with drawing labels.
        /// </summary>
        public static string Labels = "Labels";

        /// <summary>
        /// The action is associated with symbols.
        /// </summary>
        public static string Symbols = "Symbols";
    }
}
