using QUAREVIA.Options.OptionWindow.Domain;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a row in option window.
    /// </summary>
    public interface IOptionWindowRow
    {
        /// <summary>
        /// Strike id.
        /// </summary>
        StrikeId StrikeId
        {
            // Rows are identified by strike id, not by their position.
            get;
        }
    }
}
