/*
 * Resolves dialect symbols for the selected option series by subscribing to option group data
 * through the CDP adapter and matching each returned row to the metadata manager's symbol
 * specifications by strike and option type. Invoke stores a callback and starts the subscription;
 * observer state and data events then drive processCompletedRequest and processDialectSymbolData
 * until a result is ready. Every outcome, including an empty symbol, an unsupported request or an
 * unmatched specification, goes through one method that runs the callback at most once per Invoke,
 * clears it and releases the observer. Only one observer is held at a time, and a new Invoke drops
 * the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;

namespace QUAREVIA.Options.OptionWindow.Controller.OperationInvokers
{
    /// <summary>
    /// Gets dialect symbol of an option group.
    /// </summary>
    internal sealed class DialectOptionGroupOperationInvoker : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialectOptionGroupOperationInvoker"/> class.
        /// </summary>
        /// <param name="cdpAdapter"> CDP adapter. </param>
        /// <param name="optionMetadataManager"> Option metadata manager. </param>
        public DialectOptionGroupOperationInvoker(ICdpAdapter cdpAdapter, IOptionMetadataManager optionMetadataManager)
        {
            // Only stores dependencies; nothing is subscribed until Invoke.
            _cdpAdapter = cdpAdapter;
            _optionMetadataManager = optionMetadataManager;
        }

        /// <summary>
        /// Asynchronously invokes a possibly long task of getting dialect symbol data.
        /// </summary>
        /// <param name="action"> Method that is invoked when task is completed. </param>
        public void Invoke(
            Action<IEnumerable<SymbolSpecification>> action)
        {
            // The callback is stored before subscribing because the result can be delivered
            // synchronously inside subscribeToDialectSymbolData.
            _dialectSymbolDataSubscriptionAction = action;
            subscribeToDialectSymbolData();
        }

        /// <summary>
        /// Cancels asynchronous invocation.
        /// </summary>
        public void CancelInvoke()
        {
            // Unhooks and releases the observer, so no further state or data events reach this
            // instance.
            releaseDialectSymbolDataObserver();
        }

        /// <summary>
        /// Method used to free resources in deterministic manner.
        /// </summary>
        public void Dispose()
        {
            CancelInvoke();
        }

        private void invokeDialogSymbolDataSubscriptionAction(
            IEnumerable<SymbolSpecification> data)
        {
            // The callback is cleared right after it runs, so a late event cannot deliver a second
            // result for the same Invoke.
            _dialectSymbolDataSubscriptionAction?.Invoke(data);
            _dialectSymbolDataSubscriptionAction = null;

            releaseDialectSymbolDataObserver();
        }

        private void subscribeToDialectSymbolData()
        {
            // Drops any observer left by an earlier Invoke, together with its event handlers,
            // before a new one is created.
            releaseDialectSymbolDataObserver();

            var symbol = _optionMetadataManager.QuareviaOptionCommodityWithCountryCode;
            if (string.IsNullOrEmpty(symbol))
            {
                Log.Error("[DialectOptionGroupOperationInvoker.subscribeToDialectSymbolData] Option group symbol is empty.");
                // An empty array rather than null is passed, so callers always receive a sequence.
                invokeDialogSymbolDataSubscriptionAction(new SymbolSpecification[0]);
                return;
            }

            // Get instrument attributes.
            InstrumentAttributes instrumentAttributes = InstrumentAttributes.TheoPrice
                                                        | InstrumentAttributes.OptionType
                                                        | InstrumentAttributes.StrikePrice;

            // Get subscription parameters.
            int seriesNumber = _optionMetadataManager.GetSelectedOptionSeriesNumber();
            Log.Info("[DialectOptionGroupOperationInvoker.subscribeToDialectSymbolData] Subscribing to dialect symbol data. "
                     + $"Symbol: {symbol}, series number: {seriesNumber}.");

            // The selected series number is passed as both of the last two arguments, with the
            // first three left null.
            var optionGroupSubscriptionParameters = new OptionGroupSubscriptionParameters(null, null, null, seriesNumber, seriesNumber);
            _dialectSymbolDataObserver = _cdpAdapter.InstrumentGroupProvider.SubscribeOnOptionGroup(symbol,
                _dialectSymbolDataMapper, instrumentAttributes, optionGroupSubscriptionParameters, EntryDuplicationMode.AllPotential);
            // A request that is not pending is handled at once instead of waiting for a
            // StateChanged event.
            if (_dialectSymbolDataObserver.GetState().Status == ObserverStatus.Pending)
            {
                _dialectSymbolDataObserver.StateChanged += onDialectSymbolDataObserverStateChanged;
            }
            else
            {
                processCompletedRequest();
            }
        }

        private void processCompletedRequest()
        {
            // Statuses other than Unsupported and Completed do nothing here, so the request keeps
            // waiting for the next StateChanged.
            if (_dialectSymbolDataObserver.GetState().Status == ObserverStatus.Unsupported)
            {
                Log.Error(
                    "[DialectOptionGroupOperationInvoker.processCompletedRequest] Dialect symbol data subscription failed. Symbol: {0}.",
                    _optionMetadataManager.QuareviaOptionCommodityWithCountryCode);
                invokeDialogSymbolDataSubscriptionAction(new SymbolSpecification[0]);
            }
            else if (_dialectSymbolDataObserver.GetState().Status == ObserverStatus.Completed)
            {
                // LastChanged is hooked before the current data is processed, so that if that data
                // is still incomplete, later updates are processed as well.
                _dialectSymbolDataObserver.LastChanged += onDialectSymbolDataObserverLastChanged;
                processDialectSymbolData(_dialectSymbolDataObserver.GetLast());
            }
        }

        private void processDialectSymbolData(
            IEnumerable<DialectSymbolData> data)
        {
            var symbolSpecifications = _optionMetadataManager.GetSymbolSpecifications();
            // Missing data and an empty specification list both end the request with an empty
            // result.
            if (data == null || !data.Any() || !symbolSpecifications.Any())
            {
                invokeDialogSymbolDataSubscriptionAction(new SymbolSpecification[0]);
                return;
            }

            // Only the first row's IsCompleted flag is checked; incomplete data returns without a
            // result and waits for the next LastChanged.
            if (!data.First().IsCompleted)
            {
                return;
            }

            var dialectSymbols = new List<SymbolSpecification>(symbolSpecifications.Count());
            foreach (var symbolSpecification in symbolSpecifications)
            {
                // With all potential duplicates requested, the first row with the same strike and
                // option type wins. For example, specifications Call 100 and Put 100 produce two
                // results in that order, each carrying its matching row's dialect symbol.
                var rawData = data.FirstOrDefault(
                    rawData => (rawData.Strike == symbolSpecification.Strike)
                            && (rawData.OptionType == symbolSpecification.OptionType));
                if (rawData == null)
                {
                    Log.Warn(
                        "[DialectOptionGroupOperationInvoker.processDialectSymbolData] Dialect symbol not found for: " +
                        "QUAREVIA symbol: {0} Strike: {1} Option type: {2}",
                        symbolSpecification.FullSymbol, symbolSpecification.Strike, symbolSpecification.OptionType);
                    // A single unmatched specification discards all matches and yields an empty
                    // result.
                    invokeDialogSymbolDataSubscriptionAction(new SymbolSpecification[0]);
                    return;
                }

                dialectSymbols.Add(new SymbolSpecification(rawData.DialectSymbol, rawData.OptionType, rawData.Strike));
            }

            invokeDialogSymbolDataSubscriptionAction(dialectSymbols);
        }

        private void releaseDialectSymbolDataObserver()
        {
            if (_dialectSymbolDataObserver != null)
            {
                _dialectSymbolDataObserver.StateChanged -= onDialectSymbolDataObserverStateChanged;
                _dialectSymbolDataObserver.LastChanged -= onDialectSymbolDataObserverLastChanged;

                _dialectSymbolDataObserver.Release();
                _dialectSymbolDataObserver = null;
            }
        }

        private void onDialectSymbolDataObserverStateChanged(
            object sender,
            DataEventArgs<ObserverState> e)
        {
            processCompletedRequest();
        }

        private void onDialectSymbolDataObserverLastChanged(
            object sender,
            DataEventArgs<IEnumerable<DialectSymbolData>> e)
        {
            processDialectSymbolData(_dialectSymbolDataObserver.GetLast());
        }

        /// <summary>
        /// A single static mapper is shared by all instances; the shown mapper holds no
        /// per-instance fields.
        /// </summary>
        private static readonly IDataMapper<DialectSymbolData> _dialectSymbolDataMapper =
            new DialectSymbolDataMapper();

        private readonly ICdpAdapter _cdpAdapter;
        private readonly IOptionMetadataManager _optionMetadataManager;

        /// <summary>
        /// The type is fully qualified because System.IObserver&lt;T&gt; is also in scope through
        /// the System import.
        /// </summary>
        private QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<IEnumerable<DialectSymbolData>> _dialectSymbolDataObserver;
        private Action<IEnumerable<SymbolSpecification>> _dialectSymbolDataSubscriptionAction;
    }
}
