using QUAREVIA.Options.OptionWindow.Domain;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Column band caption data.
    /// </summary>
    public sealed class BandCaptionData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BandCaptionData" /> class.
        /// </summary>
        /// <param name="caption"> Caption. </param>
        public BandCaptionData(string caption)
            : this(caption, OptionCalculationParameterData.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BandCaptionData"/> class.
        /// </summary>
        /// <param name="caption"> Caption. </param>
        /// <param name="optionCalculationParameterData"> Option calculation parameter data. </param>
        public BandCaptionData(string caption, OptionCalculationParameterData optionCalculationParameterData)
        {
            // The one-argument constructor passes OptionCalculationParameterData.Empty, so this
            // property is never left unset by that path.
            Caption = caption;
            OptionCalculationParameterData = optionCalculationParameterData;
        }

        /// <summary>
        /// Caption.
        /// </summary>
        public string Caption
        {
            get;
            private set;
        }

        /// <summary>
        /// Option calculation parameter data.
        /// </summary>
        public OptionCalculationParameterData OptionCalculationParameterData
        {
            get;
            private set;
        }
    }
}
