namespace QUAREVIA.Options.OptionWindow.UI.Contract
{
    /// <summary>
    /// Item relative position enumeration.
    /// </summary>
    public enum ItemRelativePosition
    {
        /// <summary>
        /// Begin position.
        /// </summary>
        Begin,

        /// <summary>
        /// Center position.
        /// </summary>
        Center,

        /// <summary>
        /// End position.
        /// </summary>
        End
    }
}
