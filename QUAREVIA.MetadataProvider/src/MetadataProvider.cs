/*
 * Exposes instrument, exchange, contributor, dialect and market-status metadata lookups to COM
 * clients by handing each call to a request manager or sending it straight to the IMS data access.
 * The constructor reads timeouts from the MetadataManager ini section. It then builds one shared
 * metadata cache and a batching aggregator, and creates the managers over the same IMS connection
 * and request timeout. Start must run before requests: it loads the cache, subscribes the
 * instrument manager, hooks connection events and starts the 50 ms timer, and Shutdown undoes
 * these steps. Every routed call passes through execute, which logs any exception and rethrows it
 * as a COMException.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Interop.Components;
using QUAREVIA.Market.Client.ImsConnection;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;
using DotNetComponentsLib;
using Log = QUAREVIA.Framework.Core.Utility.Log;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// The fixed Guid gives COM clients a stable class identifier for this provider.
	/// </summary>
	[ComVisible(true), Guid("818B19B8-02D2-4FF6-9A29-A87544522FE9")]
	public sealed class MetadataProvider : IMetadataProvider
	{
		/// <summary>
		/// Ini section and key names; the two timeout keys are read as whole seconds, and the
		/// consolidation key as milliseconds.
		/// </summary>
		private const string METADATA_MANAGER_INI_SECTION_NAME = "MetadataManager";
		private const string METADATA_CACHE_EXPIRATION_PERIOD_IN_SEC = "MetadataCacheExpirationTimeoutInSec";
		private const string IMS_REQUEST_TIMEOUT_IN_SEC = "ImsRequestTimeoutInSec";
        private const string REQUEST_CONSOLIDATION_INTERVAL_MSEC = "RequestConsolidationIntervalMsec";

        /// <summary>
        /// Fallbacks used when the ini value is absent or cannot be parsed; the two second-based
        /// timeouts also fall back when the value is zero.
        /// </summary>
        private static readonly TimeSpan DEFAULT_METADATA_CACHE_EXPIRATION_TIMEOUT = TimeSpan.FromHours(24);
		private static readonly TimeSpan DEFAULT_IMS_REQUEST_TIMEOUT = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan REQUEST_CONSOLIDATION_INTERVAL_DEFAULT = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// A single clock ticking every 50 ms is shared by the cache and the batch aggregator, and
        /// is started only in Start.
        /// </summary>
        private readonly TimeProviderLocal _timeProvider = new TimeProviderLocal(TimeSpan.FromMilliseconds(50));
        private readonly InstrumentManager _instrumentManager;
		private readonly ExchangeManager _exchangeManager;
		private readonly InstrumentListRequestManager _instrumentListRequestManager;
		private readonly DialectUserInterfaceManager _dialectUserInterfaceManager;
		private readonly ContributorManager _contributorManager;
		private readonly InstrumentsByPrefixRequest.Manager _instrumentsByPrefixRequestManager;
		private readonly MetadataCache _metadataCache;
		private readonly MetadataProviderComponents _components;
		private IMetadataProviderCallback _connectionStatusCallback;
		/// <summary>
		/// Last known connection state, seeded in the constructor and changed only by
		/// connectionStatusChanged; IsConnected returns it without querying IMS.
		/// </summary>
		private bool _lastIsConnectedStatus;
        private readonly TimeSpan _imsRequestTimeout;

        public MetadataProvider()
		{
			_components = ComponentManagerAx.ComponentManagerInstance
				.CreateObject<MetadataProviderComponents>();

			// The default is supplied both as the ini fallback string ("86400") and as convertTo's
			// fallback, so a missing key, a non-numeric value or "0" all yield 24 hours.
			var metadataCacheTimeout = convertTo(
				_components.IniFile.GetValue(
					METADATA_MANAGER_INI_SECTION_NAME,
					METADATA_CACHE_EXPIRATION_PERIOD_IN_SEC,
					((int)DEFAULT_METADATA_CACHE_EXPIRATION_TIMEOUT.TotalSeconds).ToString()),
				defaultValue: DEFAULT_METADATA_CACHE_EXPIRATION_TIMEOUT);

			_imsRequestTimeout = convertTo(
				_components.IniFile.GetValue(
					METADATA_MANAGER_INI_SECTION_NAME,
					IMS_REQUEST_TIMEOUT_IN_SEC,
					((int)DEFAULT_IMS_REQUEST_TIMEOUT.TotalSeconds).ToString()),
				defaultValue: DEFAULT_IMS_REQUEST_TIMEOUT);

			// Parsed inline rather than through convertTo, so "0" is accepted and gives a zero
			// interval; only text that is not an unsigned number falls back to 200 ms.
			var requestConsolidationInterval = uint.TryParse(
                _components.IniFile.GetValue(
                METADATA_MANAGER_INI_SECTION_NAME,
                REQUEST_CONSOLIDATION_INTERVAL_MSEC,
				((int)REQUEST_CONSOLIDATION_INTERVAL_DEFAULT.TotalMilliseconds).ToString()), out var intervalInMsec) ?
				TimeSpan.FromMilliseconds(intervalInMsec) :
				REQUEST_CONSOLIDATION_INTERVAL_DEFAULT;

            Log.Info($"[MetadataProvider.MetadataProvider] Metadata cache expiration timeout {metadataCacheTimeout}, " +
				$"IMS request timeout {_imsRequestTimeout}, " +
				$"Request consolidation interval {requestConsolidationInterval}");

            _metadataCache = new MetadataCache(_timeProvider, metadataCacheTimeout);
			// Instrument resolution requests are consolidated over the configured interval and
			// sent in batches of up to 1000.
			var instrumentsResolutionRequestAggregator = new BatchInstrumentResolutionRequestAggregator(
				_timeProvider, 
				_components.ImsDataAccess, 
				_imsRequestTimeout,
                requestConsolidationInterval,
				defaultBatchSize: 1000);
			_instrumentManager = new InstrumentManager(_components.ImsDataAccess, _metadataCache, instrumentsResolutionRequestAggregator);
			_exchangeManager = new ExchangeManager(_components.ImsDataAccess, _metadataCache, _imsRequestTimeout);
			_instrumentListRequestManager = new InstrumentListRequestManager(_components.ImsDataAccess, _metadataCache, _imsRequestTimeout);
			_dialectUserInterfaceManager = new DialectUserInterfaceManager(_components.ImsDataAccess, _imsRequestTimeout);
			_contributorManager = new ContributorManager(_components.ImsDataAccess, _metadataCache, _imsRequestTimeout);
			_instrumentsByPrefixRequestManager = new InstrumentsByPrefixRequest.Manager(_components.ImsDataAccess, _imsRequestTimeout);
			// Seeding from the current status lets IsConnected answer correctly before the first
			// ConnectionStatusChanged event arrives.
			_lastIsConnectedStatus = _components.ImsDataAccess.ConnectionStatus == QUAREVIA.Framework.Core.UnicasterContract.ConnectionStatus.Connected;
		}

		void IMetadataProvider.ClearCache()
		{
			_metadataCache.Reset();
		}

		IExchangeListRequest IMetadataProvider.GetExchangeList(int requestId)
		{
			return execute(() => _exchangeManager.GetExchangeList(requestId));
		}

		IFuturesContractInfoRequest IMetadataProvider.GetFuturesContractInfo(
			int requestId,
			string[] futuresList,
			InstrumentInfoRequestParams requestParams)
		{
			return execute(() => _instrumentManager.GetFuturesContractInfo(requestId, futuresList, requestParams));
		}

		IInstrumentInfoRequest IMetadataProvider.GetInstrumentInfo(
			int requestId,
			string[] instrumentList,
			InstrumentInfoRequestParams requestParams)
		{
			return execute(() => _instrumentManager.GetInstrumentInfo(requestId, instrumentList, requestParams));
		}

		IInstrumentListRequest IMetadataProvider.GetInstrumentList(int requestId, int exchangeId, int contractType)
		{
			// The COM-facing int is cast directly to the contracttype enum.
			return execute(() => _instrumentListRequestManager.GetInstrumentList(requestId, exchangeId, (contracttype)contractType));
		}

		IDialectUserInterfaceInfoRequest IMetadataProvider.GetDialectUserInterfaceData(int requestId, byte dialectCode, string knownRevision)
		{
			return execute(() => _dialectUserInterfaceManager.GetDialectUserInterfaceInfo(requestId, dialectCode, knownRevision));
		}

		IMarketStatusMappingMetadataRequest IMetadataProvider.GetMarketStatusMappingMetadata(int requestId)
		{
			Log.Info($"[MetadataProvider.GetMarketStatusMappingMetadata] requestId={requestId}");
			// The request is created outside the delegate so that the IMS response callback can
			// capture it and complete it later.
			var request = new MarketStatusMappingMetadataRequest(requestId);
			return execute(() =>
			{
				_components.ImsDataAccess.RequestMarketStatusMetadata((response, error) =>
					{
						// A null response means the IMS call failed; an empty error text is
						// replaced with a generic message so the request still ends in an error
						// state.
						if (response == null)
						{
							request.OnError(string.IsNullOrEmpty(error) ? 
                                "MarketStatusMappingMetadataRequest failed" : 
                                error);
							return;
						}

						if (response.Metadata == null || 
							response.Metadata.HeSrcMarketStatusMappingMetadatas == null)
						{
							request.OnError("Null MarketStatusMappingMetadata received.");
							return;
						}

						var values = response.Metadata.HeSrcMarketStatusMappingMetadatas.Values;
                        Log.Info($"[MetadataProvider.GetMarketStatusMappingMetadata.onResponse] count={values.Count}");
						// The receive time is stamped before OnResponse, so clients that read
						// timestamps once the request is ready see it set.
						request.SetResponseReceivedTime();
						request.OnResponse(values);
					},
					timeOut: _imsRequestTimeout);
				return request;
			});
		}

        public IContributorInfoRequest GetContributorInfo(int i_requestId)
		{
			return execute(() => _contributorManager.MakeRequest(i_requestId));
		}

		public void RemoveInstrumentIdsFromCache(int[] instrumentIds)
		{
			execute(() =>
			{
				// A null instrumentIds array throws here, inside execute, and so reaches the
				// caller as a COMException.
				var instrumentIdsStr = string.Join(",", instrumentIds.Select(id => id.ToString()));
				Log.Info($"[MetadataProvider.RemoveInstrumentIdFromCache] instrumentIds=[{instrumentIdsStr}]");
				_metadataCache.RemoveInstrumentIds(instrumentIds);
			});
		}

		public IDialectMetadataRequest GetDialectMetadata(int requestId, byte dialectCode)
		{
			Log.Info($"[MetadataProvider.GetDialectMetadata] Id={requestId}, dialect={dialectCode}");
			return execute(() =>
			{
				var request = new DialectMetadataRequest(requestId, dialectCode);
				// The sent time is stamped before dispatch so that the elapsed time covers the
				// whole IMS round trip.
				request.SetRequestSentTime();
				_components.ImsDataAccess.RequestDialectMetadata(dialectCode, request.OnResponse, timeOut: _imsRequestTimeout);
				return request;
			});
		}

		public IMarketDataTagRequest GetMarketDataTag(int requestId)
		{
			Log.Info($"[MetadataProvider.GetMarketDataTag] requestId={requestId}");
			return execute(() =>
			{
				var request = new MarketDataTagRequest(requestId);
				request.SetRequestSentTime();
				_components.ImsDataAccess.RequestMarketDataTag(request.OnResponse, timeOut: _imsRequestTimeout);
				return request;
			});
		}

		IInstrumentInfoRequest IMetadataProvider.GetInstrumentsByPrefix(int requestId, InstrumentsByPrefixRequestParams requestParams)
		{
			return execute(() => _instrumentsByPrefixRequestManager.MakeRequest(requestId, requestParams));
		}

		bool IMetadataProvider.IsConnected()
		{
			// Returns the cached flag; it changes only when a status event reports a different
			// state.
			return _lastIsConnectedStatus;
		}

		void IMetadataProvider.Shutdown()
		{
            // The timer is stopped first so no ticks reach the managers during teardown, and the
            // cache is serialized after the instrument manager unsubscribes. The handler is
            // removed before the COM callback reference is released, so no notification can use a
            // released callback.
            _timeProvider.Dispose();
			_instrumentManager.Unsubscribe();
			_metadataCache.Serialize();
			_components.ImsDataAccess.ConnectionStatusChanged -= connectionStatusChanged;
			RcwProxy.Release(_connectionStatusCallback);
		}

		void IMetadataProvider.Start()
		{
			// The persisted cache is loaded before subscribing so the instrument manager starts
			// with restored entries; the timer starts last, once everything is wired.
			_metadataCache.Deserialize();
			_instrumentManager.Subscribe();
			_components.ImsDataAccess.ConnectionStatusChanged += connectionStatusChanged;
			_timeProvider.Start();
		}

		void IMetadataProvider.SetCallback(IMetadataProviderCallback callback)
		{
			// Stores the client callback used by connectionStatusChanged; the handler skips it
			// while it is null.
			_connectionStatusCallback = callback;
		}

		private void connectionStatusChanged(object sender, ConnectionStatusEventArgs e)
		{
			var isConnected = e.ConnectionStatus == QUAREVIA.Framework.Core.UnicasterContract.ConnectionStatus.Connected;
			// Only transitions notify the client: two Connected events in a row produce one
			// callback at most, and none if the seeded state was already Connected.
			if (_lastIsConnectedStatus != isConnected)
			{
				_lastIsConnectedStatus = isConnected;
				if (_connectionStatusCallback != null)
				{
					_connectionStatusCallback.OnConnectionStatusChanged(_lastIsConnectedStatus);
				}
			}
		}

		/// <summary>
		/// Converts an ini value in whole seconds, treating zero as unset: "300" gives 5 minutes,
		/// while "0", "-5" or "abc" give defaultValue.
		/// </summary>
		private static TimeSpan convertTo(string timespan, TimeSpan defaultValue)
		{
			uint numSeconds;
			if (!uint.TryParse(timespan, out numSeconds) || numSeconds == 0)
			{
				return defaultValue;
			}

			return TimeSpan.FromSeconds(numSeconds);
		}

		/// <summary>
		/// Runs a request-producing delegate and turns any exception into a COMException, after
		/// logging it, with the message preserved and the original as the inner exception.
		/// </summary>
		private static T execute<T>(Func<T> func)
		{
			try
			{
				return func();
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw new COMException(e.Message, e);
			}
		}

		/// <summary>
		/// Same wrapping as the generic overload, for calls that return nothing.
		/// </summary>
		private static void execute(Action func)
		{
			try
			{
				func();
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw new COMException(e.Message, e);
			}
		}
	}
}
