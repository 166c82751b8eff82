/*
 * Exposes one band of the option window whose caption is built from the latest value of an option
 * parameter output. Subscription is not tracked in a separate flag but read from the output's
 * State, where NotAttempted means unsubscribed. Refresh pulls the output's current value and
 * rebuilds the caption only when a different instance arrives, and every change sets HasNewData
 * for whoever reads the band.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// The <see cref="IOptionWindowBand"/> implementation which is backed with a regular option's parameter output.
    /// </summary>
    internal sealed class OptionWindowBand : IOptionWindowBand
    {
        private IOptionValueOutput<OptionCalculationParameterData> _output;
        private OptionCalculationParameterData _lastOutputValue;
        private readonly string _caption;

        public OptionWindowBand(string caption, IOptionValueOutput<OptionCalculationParameterData> output, BandType bandType)
        {
            _caption = caption;
            BandCaptionData = new BandCaptionData(_caption);

            _output = QUAREVIAUtils.EnsureArgumentNotNull(output, nameof(output));
            _lastOutputValue = OptionCalculationParameterData.Empty;

            BandType = bandType;

            // Starts true so the initial plain caption counts as new data.
            HasNewData = true;
        }

        #region IOptionWindowBand members

        public bool HasNewData { get; set; }
        public BandCaptionData BandCaptionData { get; private set; }
        public BandType BandType { get; private set; }

        public void Subscribe()
        {
            if(isSubscribed())
            {
                return;
            }

            _output.Subscribe();
            HasNewData = true;
        }

        public void Unsubscribe()
        {
            if (!isSubscribed())
            {
                return;
            }

            _output.Unsubscribe();

            // Dropping the cached value means a value seen before unsubscribing is not mistaken
            // for an unchanged one after subscribing again.
            _lastOutputValue = OptionCalculationParameterData.Empty;
            BandCaptionData = new BandCaptionData(_caption);
            HasNewData = true;
        }

        /// <summary>
        /// Swapping outputs first unsubscribes the old one, which resets the caption, then
        /// subscribes the new one; passing the current output again does nothing. Subscribe is
        /// skipped if the new output's State is already past NotAttempted.
        /// </summary>
        public void Replace(IOptionValueOutput<OptionCalculationParameterData> output)
        {
            QUAREVIAUtils.VerifyArgumentNotNull(output, nameof(output));
            if (ReferenceEquals(output, _output))
            {
                return;
            }

            Unsubscribe();
            _output = output;
            Subscribe();
        }

        public ValueRequestState State
        {
            get { return _output.State; }
        }

        public void Refresh()
        {
            if (!isSubscribed())
            {
                return;
            }

            var outputValue = _output.GetValue() ?? OptionCalculationParameterData.Empty;

            // This is a reference comparison, so an equal but newly created value still counts as
            // a change and rebuilds the caption.
            if (ReferenceEquals(outputValue, _lastOutputValue))
            {
                return;
            }

            _lastOutputValue = outputValue;
            BandCaptionData = new BandCaptionData(_caption, _lastOutputValue);

            HasNewData = true;
        }

        private bool isSubscribed()
        {
            return _output.State != ValueRequestState.NotAttempted;
        }
        
        #endregion
    }
}
