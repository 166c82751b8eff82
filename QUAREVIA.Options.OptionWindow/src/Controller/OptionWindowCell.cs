/*
 * Represents one grid cell that combines three value outputs: the display text, an at-the-money
 * flag and an option price status. It derives its text and colors from those outputs. Subscribe
 * and Unsubscribe pass through to all three outputs, but the subscribed state is read from the
 * text output alone. Refresh pulls any received values, raises HasNewData when a value differs
 * from its cached copy, and then asks the appearance manager for colors only while HasNewData is
 * set. This class only ever sets HasNewData to true and never clears it.
 */
using System.Drawing;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    internal sealed class OptionWindowCell : IOptionWindowCell, ISubscribable
    {
        #region Fields

        private readonly IOptionValueOutput<string>                               _output;
        private readonly IOptionValueOutput<bool>                                 _isAtTheMoneyStrikeValueOutput;
        private readonly IOptionValueOutput<OptionPriceStatusData>                _optionPriceStatusOutput;
        /// <summary>
        /// Cached values from the last Refresh. The text becomes empty whenever its output is not
        /// Received, while the flag and the status keep their previous values in that case.
        /// </summary>
        private string                                                            _lastOutputValue;
        private bool                                                              _lastIsAtTheMoneyStrikeOutputValue;
        private OptionPriceStatusData                                             _lastOptionPriceStatusValue;
        private readonly OptionWindowAppeareanceManager                           _appeareanceManager; 

        #endregion
        public OptionWindowCell(IOptionValueOutput<string> output, 
            IOptionValueOutput<bool> isAtTheMoneyStrikeValueOutput
            , IOptionValueOutput<OptionPriceStatusData> optionPriceStatusOutput, 
            OptionWindowAppeareanceManager appeareanceManager)
        {
            _output = output;
            _isAtTheMoneyStrikeValueOutput = isAtTheMoneyStrikeValueOutput;
            _optionPriceStatusOutput = optionPriceStatusOutput;
            _appeareanceManager = appeareanceManager;
            _lastOutputValue = string.Empty;
            _lastIsAtTheMoneyStrikeOutputValue = false;
            _lastOptionPriceStatusValue = OptionPriceStatusData.Empty;
            BackgroundColor = Color.Empty;
            ForegroundColor = Color.Empty;
            // Starting at true makes the first updateColors compute colors even when the outputs
            // still match the empty defaults.
            HasNewData = true;
        }

        #region IOptionWindowCell Members

        public string Text
        {
            get
            {
                return _lastOutputValue;
            }
        }

        public Color BackgroundColor { get; private set; }

        public Color ForegroundColor { get; private set; }

        /// <summary>
        /// True if any of the three outputs is still waiting for a value; the data source ORs this
        /// across all cells to report a pending request.
        /// </summary>
        public bool IsDataRequestInProgress { get
        {
            return _output.State == ValueRequestState.Requested ||
                _isAtTheMoneyStrikeValueOutput.State == ValueRequestState.Requested ||
                _optionPriceStatusOutput.State == ValueRequestState.Requested;
        } }
        public bool HasNewData { get; set; }

        public void Subscribe()
        {
            // The guard depends on IsSubscribed, so only the text output's state decides whether a
            // second Subscribe is ignored.
            if (IsSubscribed)
            {
                Log.Warn("[OptionWindowCell.Subscribe] Cell is already subscribed.");
                return;
            }
            _output.Subscribe();
            _isAtTheMoneyStrikeValueOutput.Subscribe();
            _optionPriceStatusOutput.Subscribe();
            // Raising the flag forces colors to be recomputed on the next Refresh after
            // subscribing.
            HasNewData = true;
        }

        public void Unsubscribe()
        {
            if (!IsSubscribed)
            {
                Log.Warn("[OptionWindowCell.Unsubscribe] Cell is already unsubscribed.");
                return;
            }
            _output.Unsubscribe();
            _isAtTheMoneyStrikeValueOutput.Unsubscribe();
            _optionPriceStatusOutput.Unsubscribe();
            // The caches go back to the constructor defaults, so a later Subscribe starts from the
            // same state as a new cell.
            _lastOutputValue = string.Empty;
            _lastIsAtTheMoneyStrikeOutputValue = false;
            _lastOptionPriceStatusValue = OptionPriceStatusData.Empty;

            HasNewData = true;
        }

        public bool IsSubscribed
        {
            get
            {
                // Any state of the text output other than Unrequested counts as subscribed,
                // including Requested.
                return _output.State != ValueRequestState.Unrequested;
            }
        }

        #endregion
        
        public override string ToString()
        {
            return Text;
        }

        public void Refresh()
        {
            // An unsubscribed cell keeps its cleared values and its last colors.
            if (!IsSubscribed)
            {
                return;
            }
            updateLastOutputValue();
            updateColors();
        }

        public void OnAppearanceManagerUpdated()
        {
            // Colors depend on the appearance manager's settings, so they are recomputed even
            // though no value changed.
            HasNewData = true;
            updateColors();
        }

        private void updateLastOutputValue()
        {
            // Example: if the text output drops back to Requested while the last text was "12.5",
            // Text becomes empty and HasNewData is raised. The flag and the status keep their
            // cached values.
            var outputValue = _output.State == ValueRequestState.Received ? _output.GetValue() : string.Empty;
            var currentAtTheMoneyStrikeOutputValue = _isAtTheMoneyStrikeValueOutput.State == ValueRequestState.Received ? _isAtTheMoneyStrikeValueOutput.GetValue() : _lastIsAtTheMoneyStrikeOutputValue;
            var currentStatusOutputValue = _optionPriceStatusOutput.State == ValueRequestState.Received ? _optionPriceStatusOutput.GetValue() : _lastOptionPriceStatusValue;
            // The |= keeps a flag raised earlier by Subscribe, Unsubscribe or an appearance
            // update.
            HasNewData |= !Equals(outputValue, _lastOutputValue);
            HasNewData |= _lastIsAtTheMoneyStrikeOutputValue != currentAtTheMoneyStrikeOutputValue;
            HasNewData |= _lastOptionPriceStatusValue != currentStatusOutputValue;
            _lastOutputValue = outputValue;
            _lastIsAtTheMoneyStrikeOutputValue = currentAtTheMoneyStrikeOutputValue;
            _lastOptionPriceStatusValue = currentStatusOutputValue;
        }

        private void updateColors()
        {
            if (HasNewData)
            {
                // The background uses the text output's state, the status and the at-the-money
                // flag; the foreground does not use the flag.
                BackgroundColor = _appeareanceManager.GetBackgroundColor(_output.State, _lastOptionPriceStatusValue, _lastIsAtTheMoneyStrikeOutputValue);
                ForegroundColor = _appeareanceManager.GetForegroundColor(_output.State, _lastOptionPriceStatusValue);
            }
        }
    }
}
