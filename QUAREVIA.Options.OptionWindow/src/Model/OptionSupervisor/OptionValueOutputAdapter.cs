/*
 * Adapts a subscribable typed output to a string-valued option output by exposing its formatted
 * value, with state passed through unchanged.
 */
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Domain.Data.Output;
using QUAREVIA.Options.OptionWindow.Model.Contract;
using System;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class OptionValueOutputAdapter<T> : IOptionValueOutput<string> where T : IComparable<T>, IEquatable<T>
    {
        private readonly ISubscribableValueOutput<T> _output;

        public OptionValueOutputAdapter(ISubscribableValueOutput<T> output)
        {
            _output = output;
        }

        #region Implementation of IOptionValueOutput<string>

        public ValueRequestState State
        {
            get { return _output.State; }
        }

        public string GetValue()
        {
            if (State != ValueRequestState.Available)
            {
                // null means the value is not available, while an available output with no data
                // gives an empty string, so callers can tell the two cases apart.
                return null;
            }

            OutputData<T> outputData = _output.Value;
            return outputData != null ? outputData.FormattedValue : string.Empty;
        }

        public void Subscribe()
        {
            // The inner output is subscribed only while it is NotAvailable; in any other state,
            // repeated calls do nothing. Unsubscribe, by contrast, always forwards to the inner
            // output.
            if (State != ValueRequestState.NotAvailable)
            {
                return;
            }

            _output.Subscribe();
        }

        public void Unsubscribe()
        {
            _output.Unsubscribe();
        }
        #endregion
    }
}
