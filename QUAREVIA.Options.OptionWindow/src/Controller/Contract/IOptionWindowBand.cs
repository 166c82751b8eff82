namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a column band in option window.
    /// </summary>
    public interface IOptionWindowBand
    {
        /// <summary>
        /// Whether band has new data.
        /// </summary>
        bool HasNewData
        {
            get;

            // The setter allows the flag to be cleared once new data has been shown.
            set;
        }

        /// <summary>
        /// Band caption data.
        /// </summary>
        BandCaptionData BandCaptionData
        {
            get;
        }

        /// <summary>
        /// Type of band.
        /// </summary>
        BandType BandType
        {
            get;
        }
    }
}
