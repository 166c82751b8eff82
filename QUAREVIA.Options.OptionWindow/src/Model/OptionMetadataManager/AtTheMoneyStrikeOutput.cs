/*
 * Exposes the strike of the at-the-money call option for one series of a symbol as a nullable int,
 * backed by a reference-counted option-group subscription. Subscribe opens the subscription on the
 * first call, and Unsubscribe releases it when the count drops back to zero. State mirrors the
 * observer's status, and StateChanged forwards the observer's state changes. GetValue reads the
 * observer's latest data only when Ready, caching the found entry until a new data object arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
    internal sealed class AtTheMoneyStrikeOutput : IOptionValueOutput<int?>
    {
        private static readonly IDataMapper<AtTheMoneyStrikeData> _dataMapper = new AtTheMoneyStrikeDataMapper();
        private readonly IInstrumentGroupProvider _instrumentGroupProvider;
        private readonly string _fullSymbol;
        private readonly int _seriesNumber;

        /// <summary>
        /// Number of outstanding Subscribe calls; _observer is non-null only while this is
        /// positive.
        /// </summary>
        private int _subscriptionCount;
        private QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<IEnumerable<AtTheMoneyStrikeData>> _observer;
        /// <summary>
        /// Kept to compare by reference in GetValue, so an unchanged batch is not scanned again.
        /// </summary>
        private IEnumerable<AtTheMoneyStrikeData> _lastData;
        /// <summary>
        /// Starts as Empty, so a batch with no flagged entry yields Empty's strike.
        /// </summary>
        private AtTheMoneyStrikeData _atTheMoneyStrike;

        public AtTheMoneyStrikeOutput(IInstrumentGroupProvider instrumentGroupProvider, string fullSymbol, int seriesNumber)
        {
            _instrumentGroupProvider = instrumentGroupProvider;
            _fullSymbol = fullSymbol;
            _seriesNumber = seriesNumber;
            _subscriptionCount = 0;
            _lastData = null;
            _atTheMoneyStrike = AtTheMoneyStrikeData.Empty;
        }

        public ValueRequestState State
        {
            // Reports Initial before the first Subscribe and after the final Unsubscribe, since
            // _observer is null then.
            get { return _observer != null ? _observer.GetState().Status.Convert() : ValueRequestState.Initial; }
        }

        public int? GetValue()
        {
            if (State != ValueRequestState.Ready)
                return null;

            var data = _observer.GetLast();
            // A different batch object triggers a rescan even if its contents are equal.
            if (data != _lastData)
            {
                _lastData = data;
                // If several entries are flagged, the first one wins.
                var atTheMoneyStrike = _lastData.FirstOrDefault(data1 => data1.IsAtTheMoneyStrike);
                _atTheMoneyStrike = atTheMoneyStrike ?? AtTheMoneyStrikeData.Empty;
            }

            return _atTheMoneyStrike.Strike;
        }

        public event EventHandler<EventArgs> StateChanged;

        public void Subscribe()
        {
            _subscriptionCount++;
            // Two Subscribe calls followed by one Unsubscribe leave the count at 1 and the
            // observer alive.
            if (_subscriptionCount != 1)
                return;

            const InstrumentAttributes attributes = InstrumentAttributes.Base | InstrumentAttributes.BestBidBestAskBestBidVolumeBestAskVolume;
            var parameters = new OptionGroupSubscriptionParameters(QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup.OptionType.Call, null, null, _seriesNumber, _seriesNumber);
            _observer = _instrumentGroupProvider.SubscribeOnOptionGroup(_fullSymbol, _dataMapper, attributes, parameters, EntryDuplicationMode.Disabled, DialectMode.Best, DataUpdateMode.OnChange);
            _observer.StateChanged += onObserverStateChanged;
        }

        public void Unsubscribe()
        {
            _subscriptionCount--;
            // A positive count means other subscribers remain; a negative count is logged and
            // returns without releasing anything.
            if (_subscriptionCount != 0)
            {
                if (_subscriptionCount < 0)
                    Log.Error("[AtTheMoneyStrikeOutput.Unsubscribe] Number of unsubscriptions exceeded number of subscriptions.");
                return;
            }

            if (_observer != null)
            {
                _observer.StateChanged -= onObserverStateChanged;
                _observer.Release();
                _observer = null;
                // Clearing both caches makes a later resubscription rescan its first batch.
                _lastData = null;
                _atTheMoneyStrike = AtTheMoneyStrikeData.Empty;
            }
        }

        private void onObserverStateChanged(object sender, DataEventArgs<ObserverState> e)
        {
            // Observer state is not passed on; handlers read State instead.
            StateChanged.InvokeEventHandler(this, EventArgs.Empty);
        }
    }
}
