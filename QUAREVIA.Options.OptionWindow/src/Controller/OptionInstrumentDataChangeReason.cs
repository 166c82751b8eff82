namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Change reason in option instrument data.
    /// </summary>
    public enum OptionInstrumentDataChangeReason
    {
        /// <summary>
        /// Data changed due setting a proposed symbol to ticker.
        /// </summary>
        ProposedSymbolSet,

        /// <summary>
        /// Data changed due to proposed symbol deserialization.
        /// </summary>
        ProposedSymbolDeserilazied,

        /// <summary>
        /// Data changed due to internal selected month change.
        /// </summary>
        SelectedMonthChanged,

        /// <summary>
        /// Data changed due to symbol removal.
        /// </summary>
        SymbolRemoved,

        /// <summary>
        /// Data changed due to external action.
        /// </summary>
        External,
    }
}
