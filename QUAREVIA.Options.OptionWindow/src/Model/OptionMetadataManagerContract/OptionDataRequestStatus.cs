namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract
{
    /// <summary>
    /// Option data request status.
    /// </summary>
    internal enum OptionDataRequestStatus
    {
        /// <summary>
        /// Request has not been started yet.
        /// </summary>
        NotStarted,

        /// <summary>
        /// Request is in progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// Option data available.
        /// </summary>
        Available,

        /// <summary>
        /// Option data unavailable.
        /// </summary>
        Unavailable
    }
}
