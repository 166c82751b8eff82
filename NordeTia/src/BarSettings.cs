namespace NordeTia
{
    public enum StudyOutputFormat
    {
        True,
        Display,
        Adaptive
    }

    public enum RecalcMode
    {
        ExcelInterval,
        EveryTick,
        EndOfBar,
        EndOfBarAndPeriodically
    }

    public struct BATSFilter
    {
        public bool m_bid;
        public bool m_ask;
        public bool m_ts;
    }

    /// <summary>
    /// Chart settings of a study formula, filled by BaseStudyDataDialog.fillBarSettings.
    /// </summary>
    public struct BarSettings
    {
        public string m_interval;
        public string m_sessionFilter;
        public string m_customSession;
        public bool m_equalizeClose;
        /// <summary>
        /// Nullable, so "no filter" (null) is distinct from a filter with all three flags false.
        /// </summary>
        public BATSFilter? m_tickFilter;
        public RecalcMode m_recalcMode;
        public int m_recalcPeriod;
        public StudyOutputFormat m_format;
    }
}
