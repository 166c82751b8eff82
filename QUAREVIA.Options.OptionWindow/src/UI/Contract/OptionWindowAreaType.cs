namespace QUAREVIA.Options.OptionWindow.UI.Contract
{
    /// <summary>
    /// Option window area type.
    /// </summary>
    public enum OptionWindowAreaType
    {
        /// <summary>
        /// Empty area.
        /// </summary>
        Empty,

        /// <summary>
        /// Area which doesn't belong to other types.
        /// </summary>
        Default,

        /// <summary>
        /// Cell area.
        /// </summary>
        Cell,

        /// <summary>
        /// Band area.
        /// </summary>
        Band,

        /// <summary>
        /// Column are.
        /// </summary>
        Column,
    }
}
