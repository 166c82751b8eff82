namespace QUAREVIA.Options.OptionWindow.Domain
{
    /// <summary>
    /// Class which holds constants.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Invalid strike.
        /// </summary>
        public const int INVALID_STRIKE = int.MinValue;
    }
}
