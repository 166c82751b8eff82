/*
 * Exposes the option price status of one symbol as a reference-counted live value. The first
 * Subscribe asks the label provider for an observer on the option price status label, mapped
 * through OptionPriceStatusDataMapper and tied to the given calculation context. Later Subscribe
 * calls only raise the count, and the Unsubscribe that brings the count back to zero releases the
 * observer and clears the cache. GetValue reads the latest raw integer from the observer and
 * converts it to OptionPriceStatusData only when it differs from the last raw value seen. State
 * reports NotAvailable while no observer is held.
 */
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.OptionWindow.Model.Contract;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class OptionPriceStatusOutput : IOptionValueOutput<OptionPriceStatusData>
    {
        private const string OPTION_PRICE_STATUS_CDP_LABEL_TYPE = "optionpricestatus";
        /// <summary>
        /// Static because the mapper has no fields, so every instance can share one.
        /// </summary>
        private static readonly IDataMapper<int?> _dataMapper = new OptionPriceStatusDataMapper();

        private readonly ILabelProvider _labelProvider;
        private readonly string _fullSymbol;
        private readonly System.Guid _optionValueCalculationContextId;

        private IObserver<int?> _observer;
        /// <summary>
        /// The last raw status and its converted form make up a small cache. They must be reset
        /// together, as Unsubscribe does.
        /// </summary>
        private int? _lastOptionPriceStatus;
        private OptionPriceStatusData _lastData;

        /// <summary>
        /// Count of Subscribe calls not yet matched by Unsubscribe. The observer is created only
        /// when this goes from 0 to 1 and released only when it returns to 0.
        /// </summary>
        private int _subscriptionCount;

        public OptionPriceStatusOutput(ILabelProvider labelProvider, string symbol, System.Guid optionValueCalculationContextId)
        {
            _labelProvider = labelProvider;
            _fullSymbol = symbol;
            _optionValueCalculationContextId = optionValueCalculationContextId;
            _lastOptionPriceStatus = null;
            _lastData = OptionPriceStatusData.Empty;
        }
        
        public ValueRequestState State
        {
            get { return _observer != null ? ObserverStatusConverter.Convert(_observer.GetState().Status) : ValueRequestState.NotAvailable; }
        }

        public OptionPriceStatusData GetValue()
        {
            if (State != ValueRequestState.Available)
            {
                return OptionPriceStatusData.Empty;
            }

            int? symbolResolutionFailureOrNoDelayed = _observer.GetLast();
            // The int? comparison is lifted: null equals null, and null differs from any number. A
            // change between having no value and having one therefore also triggers a
            // reconversion.
            if (_lastOptionPriceStatus != symbolResolutionFailureOrNoDelayed)
            {
                _lastOptionPriceStatus = symbolResolutionFailureOrNoDelayed;
                _lastData = LabelUtility.ConvertCdpOptionPriceStatus(symbolResolutionFailureOrNoDelayed);
            }
            
            return _lastData;
        }

        public void Subscribe()
        {
            _subscriptionCount++;
            // Only the step from 0 to 1 subscribes. For example, two Subscribe calls leave the
            // count at 2 with a single observer.
            if (_subscriptionCount != 1)
            {
                return;
            }

            _observer = _labelProvider.Subscribe(_fullSymbol,
                                                 new[] { OPTION_PRICE_STATUS_CDP_LABEL_TYPE },
                                                 PriceScale.Ignore,
                                                 _dataMapper,
                                                 new LabelSubscriptionParameters
                                                 {
                                                     DataUpdateMode = DataUpdateMode.NormalUpdate,
                                                     DataUpdateNotificationMode = DataUpdateNotificationMode.SessionInheritedMode,
                                                     OptionContextId = _optionValueCalculationContextId,
                                                     ErrorMode = ErrorMode.DetailedTimeDetailed,
                                                     DialectMode = DialectMode.Normal
                                                 });
        }

        public void Unsubscribe()
        {
            _subscriptionCount--;
            // With a count of 2, the first Unsubscribe drops it to 1 and returns early; the second
            // reaches 0 and releases the observer. A count below zero is logged but left as it is.
            if (_subscriptionCount != 0)
            {
                if (_subscriptionCount < 0)
                {
                    Log.Error("[OptionPriceStatusOutput.Unsubscribe] Number of unsubscriptions exceeded number of subscriptions.");
                }
                return;
            }
            
            if (_observer != null)
            {
                _observer.Release();
                // Clearing the observer makes State report NotAvailable, and resetting the cache
                // keeps a later subscription from reusing the old converted data.
                _observer = null;
                _lastOptionPriceStatus = null;
                _lastData = OptionPriceStatusData.Empty;
            }
        }
    }
}
