using System;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Type of option window band.
    /// </summary>
    public enum BandType
    {
        /// <summary>
        /// Call.
        /// </summary>
        Call,

        /// <summary>
        /// Strike.
        /// </summary>
        Strike,

        /// <summary>
        /// Put.
        /// </summary>
        Put
    }
}
