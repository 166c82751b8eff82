namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a column in option window.
    /// </summary>
    public interface IOptionWindowColumn
    {
        /// <summary>
        /// Key.
        /// </summary>
        string Key
        {
            // BandKey ties the column to a band that GetBand can look up.
            get;
        }

        /// <summary>
        /// Band key.
        /// </summary>
        string BandKey
        {
            get;
        }

        /// <summary>
        /// Long caption.
        /// </summary>
        string LongCaption
        {
            get;
        }

        /// <summary>
        /// Short caption.
        /// </summary>
        string ShortCaption
        {
            get;
        }

        /// <summary>
        /// Whether column is sortable.
        /// </summary>
        bool IsSortable
        {
            // Only columns marked sortable should offer sorting.
            get;
        }
    }
}
