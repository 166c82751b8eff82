/*
 * Provides a band whose caption is fixed at construction and never changes. HasNewData starts true
 * so the caption is picked up once, and since nothing in this class sets it again, only outside
 * code can raise it.
 */
using QUAREVIA.Options.OptionWindow.Controller.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// The <see cref="IOptionWindowBand"/> implementation which represents a constant caption.
    /// </summary>
    internal sealed class OptionWindowConstantBand : IOptionWindowBand
    {
        public OptionWindowConstantBand(string caption, BandType bandType)
        {
            BandCaptionData = new BandCaptionData(caption);
            HasNewData = true;
            BandType = bandType;
        }

        #region IOptionWindowBand members
        
        public bool HasNewData { get; set; }
        public BandCaptionData BandCaptionData { get; private set; }
        public BandType BandType { get; private set; }

        #endregion
    }
}
