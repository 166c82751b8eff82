using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// A class representing a row within Option Window.
    /// </summary>
    internal sealed class OptionWindowRow : IOptionWindowRow
    {
        /// <summary>
        /// A row holds only its strike id. Cell values are looked up elsewhere by this id.
        /// </summary>
        public OptionWindowRow(StrikeId strikeId)
        {
            StrikeId = strikeId;
        }

        /// <summary>
        /// Gets an id of a strike the current row is related to.
        /// </summary>
        public StrikeId StrikeId { get; private set; }
    }
}
