using System.Drawing;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;


namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Implementation of <see cref="IOptionWindowCell"/>.
    /// </summary>
    internal sealed class OptionWindowConstantCell : IOptionWindowCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionWindowConstantCell"/> class.
        /// </summary>
        /// <param name="text">A constant text.</param>
        public OptionWindowConstantCell(string text)
        {
            // A null text becomes an empty string, so Text and ToString never return null.
            Text = text ?? string.Empty;
            // Starts as new data so that the first render shows the text. The text never changes
            // afterwards, so the flag only changes when a caller resets it.
            HasNewData = true;
        }

        /// <summary>
        /// Gets the displayed in the cell text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the background color of the cell. A constant cell has no color of its own.
        /// </summary>
        public Color BackgroundColor
        {
            // Color.Empty leaves the grid's own colors in use.
            get { return Color.Empty; }
        }

        /// <summary>
        /// Gets the foreground color of the cell. A constant cell has no color of its own.
        /// </summary>
        public Color ForegroundColor
        {
            get { return Color.Empty; }
        }

        /// <summary>
        /// Gets a value indicating whether data request is in progress.
        /// </summary>
        public bool IsDataRequestInProgress
        {
            // The text is fixed, so a constant cell never waits for data.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether content of the cell has just been updated.
        /// </summary>
        public bool HasNewData { get; set; }

        /// <summary>
        /// Returns a string that represents this object.
        /// </summary>
        /// <returns>a string that represents this object.</returns>
        public override string ToString()
        {
            return Text;
        }
    }
}
