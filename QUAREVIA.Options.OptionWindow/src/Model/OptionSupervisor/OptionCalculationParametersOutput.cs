/*
 * Keeps one label subscription per symbol and option context, and combines the latest label
 * record, the what-if overrides for that context and the days to expiration into one display
 * record. Subscribe opens the observer, and State and GetValue read it. GetValue keeps the three
 * inputs it last saw and the record built from them. It builds a new record only when one of those
 * inputs differs. Without a subscription, GetValue returns the last record it built.
 */
using System.Collections.Generic;
using System.Globalization;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    /// <summary>
    /// Merges the live pricing labels, the days to expiration and the what-if overrides into one
    /// display record. The last result is cached.
    /// </summary>
    internal sealed class OptionCalculationParametersOutput : IOptionValueOutput<Domain.OptionCalculationParameterData>
    {
        /// <summary>
        /// The live implied volatility shift is always zero, shown as "0.00".
        /// </summary>
        private static readonly string _impliedVolatilityShift = 0.ToString("F2", CultureInfo.InvariantCulture);

        /// <summary>
        /// Static and shared by every instance. It turns the label columns requested below into one
        /// OptionCalculationParameterData.
        /// </summary>
        private static readonly IDataMapper<OptionCalculationParameterData> _dataMapper = new OptionCalculationParametersDataMapper();
        /// <summary>
        /// Column order must match the indexes read by OptionCalculationParametersDataMapper:
        /// price, expiration, volatility, rate.
        /// </summary>
        private static readonly IList<LabelSubscriptionData> _labelSubscriptionData = createLabelsForRequest();

        private readonly ILabelProvider _labelProvider;
        private readonly string _fullSymbol;
        /// <summary>
        /// Used twice: as the key for the what-if lookup in GetValue and as the OptionContextId of
        /// the label subscription.
        /// </summary>
        private readonly System.Guid _optionContextId;
        private readonly IOptionPricingContextHolder _optionPricingContextHolder;
        private readonly IOptionValueCalculationContextManager _optionValueCalculationContextManager;

        /// <summary>
        /// The last three inputs and the record built from them. At the start they are Empty,
        /// Empty, null and Empty. So a first GetValue that sees no label data, no overrides and no
        /// days matches all three and returns Empty without building anything.
        /// </summary>
        private OptionCalculationParameterData _lastOptionCalculationParameterData;
        private int? _lastDaysToExpiration;
        private WhatIfParameterData _lastWhatIfParameterData;
        private Domain.OptionCalculationParameterData _lastAggregatedParameterData;

        /// <summary>
        /// Set only between Subscribe and Unsubscribe. State reads it, and GetValue uses it to tell
        /// whether live data is there.
        /// </summary>
        private IObserver<OptionCalculationParameterData> _observer;

        public OptionCalculationParametersOutput(ILabelProvider labelProvider,
                                                 IOptionValueCalculationContextManager optionValueCalculationContextManager,
                                                 string symbol, 
                                                 System.Guid optionContextId,
                                                 IOptionPricingContextHolder optionPricingContextHolder)
        {
            // Each reference dependency and the symbol go through the argument checks before they
            // are stored. The context id is a value type, so it is stored as given.
            _optionValueCalculationContextManager = optionValueCalculationContextManager.EnsureArgumentNotNull("optionValueCalculationContextManager");

            _labelProvider = labelProvider.EnsureArgumentNotNull("labelProvider");
            _fullSymbol = symbol.EnsureArgumentNotNullOrEmpty("symbol");
            _optionContextId = optionContextId;
            _optionPricingContextHolder = optionPricingContextHolder.EnsureArgumentNotNull("optionPricingContextHolder");

            // Starting the cache at Empty means GetValue returns Empty, not null, before the first
            // subscription.
            _lastOptionCalculationParameterData = OptionCalculationParameterData.Empty;
            _lastWhatIfParameterData = WhatIfParameterData.Empty;
            _lastAggregatedParameterData = Domain.OptionCalculationParameterData.Empty;
        }

        public Domain.OptionCalculationParameterData GetValue()
        {
            if (State != ValueRequestState.Available)
            {
                // While the label is unavailable, the last merged value is kept rather than
                // cleared.
                return _lastAggregatedParameterData;
            }

            // The observer is not null here, because State is NotAvailable whenever _observer is
            // null. A null last value becomes Empty, so the comparisons and the field reads below
            // always have an object.
            OptionCalculationParameterData cdpOptionCalculationParameterData = _observer.GetLast() ?? OptionCalculationParameterData.Empty;

            // Overrides are looked up for this option context each time. A null result becomes
            // Empty, just as the label value does.
            WhatIfParameterData whatIfParameterData = _optionValueCalculationContextManager.GetWhatIfParameterData(_optionContextId) ?? WhatIfParameterData.Empty;
            
            // The nullable form can be compared with the cached days. Null means the days are not
            // known.
            int? daysToExpiration = (int?) _optionPricingContextHolder.GetDaysToExpiration();

            // NOTE: Using == rather than .Equals is intentional here. 
            if (cdpOptionCalculationParameterData == _lastOptionCalculationParameterData
                    && whatIfParameterData == _lastWhatIfParameterData
                    && daysToExpiration == _lastDaysToExpiration)
            {
                // None of the inputs changed, so the same record instance is returned again.
                return _lastAggregatedParameterData;
            }

            // The cache is updated before the result is built, so the next call with the same
            // inputs returns at the early exit.
            _lastOptionCalculationParameterData = cdpOptionCalculationParameterData;
            _lastWhatIfParameterData = whatIfParameterData;
            _lastDaysToExpiration = daysToExpiration;

            // All three inputs are empty, so the shared Empty is returned and the null days value
            // is not formatted into the output.
            if (_lastWhatIfParameterData == WhatIfParameterData.Empty
                    && _lastOptionCalculationParameterData == OptionCalculationParameterData.Empty
                    && !_lastDaysToExpiration.HasValue)
            {
                // The shared Empty is stored as the result, so later calls return that same
                // instance.
                _lastAggregatedParameterData = Domain.OptionCalculationParameterData.Empty;
            }
            else
            {
                // The days are formatted with int's ToString, for example 30 becomes "30". A null
                // value yields an empty string, which happens when only the label or the overrides
                // have data. The live shift is always the constant "0.00", while the what-if shift
                // comes from the overrides.
                _lastAggregatedParameterData
                        = new Domain.OptionCalculationParameterData(
                                                cdpOptionCalculationParameterData.UnderlyingPrice,
                                                _lastDaysToExpiration.ToString(),
                                                cdpOptionCalculationParameterData.ExpirationDate,
                                                cdpOptionCalculationParameterData.Volatility,
                                                _impliedVolatilityShift,
                                                cdpOptionCalculationParameterData.InterestRate,
                                                whatIfParameterData.FormattedUnderlyingPrice,
                                                whatIfParameterData.FormattedDaysToExpiration,
                                                whatIfParameterData.FormattedVolatility,
                                                whatIfParameterData.FormattedImpliedVolatilityShift,
                                                whatIfParameterData.FormattedInterestRate);
            }

            return _lastAggregatedParameterData;
        }

        public ValueRequestState State
        {
            // The observer status is converted to a request state. Without an observer the state
            // is NotAvailable, and GetValue returns the cached record.
            get { return _observer != null ? ObserverStatusConverter.Convert(_observer.GetState().Status) : ValueRequestState.NotAvailable; }
        }

        public void Subscribe()
        {
            // Subscribe is not counted. A second call replaces the observer, and one Unsubscribe
            // releases it whatever the number of Subscribe calls.
            Unsubscribe();
            // The context id and the fixed list of four labels go into the request. The result is
            // one observer that yields the mapped record.
            _observer = _labelProvider.Subscribe(_fullSymbol, _labelSubscriptionData, _dataMapper,
                                                 new LabelSubscriptionParameters
                                                 {
                                                     DataUpdateMode = DataUpdateMode.NormalUpdate,
                                                     DataUpdateNotificationMode = DataUpdateNotificationMode.SessionInheritedMode,
                                                     OptionContextId = _optionContextId,
                                                     ErrorMode = ErrorMode.DetailedTimeDetailed,
                                                     DialectMode = DialectMode.Normal
                                                 });
        }

        public void Unsubscribe()
        {
            // The cached values are kept on purpose, so GetValue still returns the last merged
            // record after release.
            releaseObserver();
        }
                             
        #region Private Methods

        private void releaseObserver()
        {
            // The null check makes a repeated Unsubscribe, or one made before any Subscribe, do
            // nothing.
            if (_observer != null)
            {
                _observer.Release();
                // Clearing the field makes State report NotAvailable at once.
                _observer = null;
            }
        }

        #region Label Parameters Creation Methods

        private static IList<LabelSubscriptionData> createLabelsForRequest()
        {
            // The underlying price uses the entry scale with exchange override and maximum
            // precision. The other three labels use the exchange scale.
            IList<LabelSubscriptionData> labelsForRequest = new List<LabelSubscriptionData>(5)
            {
                new LabelSubscriptionData("underlyingprice", new ScaleMode(PriceScale.EntryScaleExchangeOverride,
                                                                           ScaleStringFormat.MaxPrecision)),
                
                new LabelSubscriptionData("expirationdate", new ScaleMode(PriceScale.ExchangeScale)),
                new LabelSubscriptionData("averagevolatility", new ScaleMode(PriceScale.ExchangeScale)),
                new LabelSubscriptionData("optionintrate", new ScaleMode(PriceScale.ExchangeScale))
            };
            // It runs once, from the static initializer, and every instance shares the resulting
            // list.
            return labelsForRequest;
        }
        
        #endregion

        #endregion
    }
}
