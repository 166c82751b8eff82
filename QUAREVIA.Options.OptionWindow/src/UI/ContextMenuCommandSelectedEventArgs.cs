using System;
using System.Drawing;
using QUAREVIA.Options.OptionWindow.UI.Contract;

namespace QUAREVIA.Options.OptionWindow.UI
{
    /// <summary>
    /// Provides the event data from the OptionGrid::ContextMenuCommandSelected event.
    /// </summary>
    sealed internal class ContextMenuCommandSelectedEventArgs : EventArgs
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of the ContextMenuCommandSelectedEventArgs class.
        /// </summary>
        /// <param name="command">Notifies the subscribers what context menu command has been selected.</param>
        /// <param name="position">Notifies the subscribers where the option that has the context menu command selected is located.</param>
        public ContextMenuCommandSelectedEventArgs(OptionWindowCommand command, Point position)
        {
            // Both values are set once and have private setters, so handlers all see the same
            // command and position and cannot change them for each other.
            Command = command;
            // Position identifies the grid cell that opened the menu, not screen coordinates, so
            // handlers resolve the option from it.
            Position = position;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Identifies the context menu command selected by the user.
        /// </summary>
        public OptionWindowCommand Command { get; private set; }

        /// <summary>
        /// Identifies which cell of the OptionGrid was clicked to open the context menu with the command selected.
        /// </summary>
        public Point Position { get; private set; }

        #endregion
    }
}
