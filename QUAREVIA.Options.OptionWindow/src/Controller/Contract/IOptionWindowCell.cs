using System.Drawing;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a cell in option window.
    /// </summary>
    public interface IOptionWindowCell
    {
        /// <summary>
        /// Text.
        /// </summary>
        string Text
        {
            get;
        }

        /// <summary>
        /// Background color.
        /// </summary>
        Color BackgroundColor
        {
            get;
        }

        /// <summary>
        /// Foreground color.
        /// </summary>
        Color ForegroundColor
        {
            get;
        }

        /// <summary>
        /// Whether data request in progress.
        /// </summary>
        bool IsDataRequestInProgress
        {
            get;
        }

        /// <summary>
        /// Whether cell has new data.
        /// </summary>
        bool HasNewData
        {
            get;

            // Settable, so the view can reset the flag after displaying the change.
            set;
        }
    }
}
