namespace QUAREVIA.Options.OptionWindow.Model.SymbolResolverContract
{
    /// <summary>
    /// Symbol resolution status.
    /// </summary>
    public enum ResolutionStatus
    {
        /// <summary>
        /// Resolution has not been started yet.
        /// </summary>
        NotStarted,

        /// <summary>
        /// Resolution is in progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// Symbol is resolved.
        /// </summary>
        Resolved,

        /// <summary>
        /// Symbol is unresolved.
        /// </summary>
        Unresolved
    }
}
