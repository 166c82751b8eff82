using System;
using System.Collections.Generic;
using System.Linq;
using DotNetComponentsLib;
using QUAREVIA.Market.Client.ImsConnection;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// Resolves a list of symbols into one TOutput per symbol. It can be updated several times,
	/// first from the cache and then after the server replies.
	/// </summary>
	internal abstract class SymbolResolutionRequest<TOutput> : Request where TOutput : struct
	{
		protected SymbolResolutionRequest(int requestId, string[] symbols, InstrumentInfoRequestParams requestParams)
			: base(requestId)
		{
			State = new SymbolResolutionRequestState<TOutput>(symbols, requestParams);
		}

		public SymbolResolutionRequestState<TOutput> State { get; }

		public void Update(MetadataContainer metadata, Func<string, int?> resolve, IDictionary<string, ResolutionResponseFlags> responseFlags, bool final)
		{
			try
			{
				var items = new List<SymbolResolutionRequestState<TOutput>.Item>();
				// Duplicates are removed, so a repeated symbol is resolved once per pass.
				foreach (string symbol in State.GetPendingSymbols().Distinct())
				{
					int? instrumentId = resolve(symbol);
					// A symbol counts as resolved only when it maps to an id and that id has
					// instrument metadata. A mapping without metadata stays pending.
					if (instrumentId.HasValue && metadata.Instruments.TryGetValue(instrumentId.Value, out IInstrumentMetadata instrument))
					{
						// Missing flags fall back to the default value.
						responseFlags.TryGetValue(symbol, out ResolutionResponseFlags flags);
						items.Add(new SymbolResolutionRequestState<TOutput>.Item(symbol, instrument, Convert(instrument, metadata), flags));
					}
					else if (final)
					{
						items.Add(new SymbolResolutionRequestState<TOutput>.Item(symbol, CreateInvalid(InstrumentResolutionResult.NotFound)));
					}
				}
				State.Update(items);
			}
			catch (Exception e)
			{
				OnError(e.Message);
				return;
			}

			if (State.Ready)
				OnResponse();
		}

		public TOutput[] GetData()
		{
			if (!IsDataAvailable)
				throw MetadataUtils.GetPendingCallException();
			return State.Data;
		}

		protected override bool IsDataAvailable => State.Ready;

		protected abstract TOutput Convert(IInstrumentMetadata instrument, MetadataContainer metadata);

		protected abstract TOutput CreateInvalid(InstrumentResolutionResult resolutionResult);
	}

	internal sealed class InstrumentInfoRequest : SymbolResolutionRequest<InstrumentInfo>, IInstrumentInfoRequest
	{
		public InstrumentInfoRequest(int requestId, string[] symbols, InstrumentInfoRequestParams requestParams)
			: base(requestId, symbols, requestParams) { }

		protected override InstrumentInfo Convert(IInstrumentMetadata instrument, MetadataContainer metadata)
			=> MetadataConverter.CreateInstrumentInfo(instrument.InstrumentId, metadata, State.Params);

		protected override InstrumentInfo CreateInvalid(InstrumentResolutionResult resolutionResult)
			=> MetadataConverter.CreateInvalidInstrumentInfo(resolutionResult);
	}

	internal sealed class FuturesContractInfoRequest : SymbolResolutionRequest<FuturesContractInfo>, IFuturesContractInfoRequest
	{
		public FuturesContractInfoRequest(int requestId, string[] symbols, InstrumentInfoRequestParams requestParams)
			: base(requestId, symbols, requestParams) { }

		protected override FuturesContractInfo Convert(IInstrumentMetadata instrument, MetadataContainer metadata)
		{
			// A non-future instrument gets no legs. Legs whose instrument is missing from the
			// metadata are dropped.
			var legs = (instrument as IFutureInstrumentMetadata)?.StrategyLegsList
				.Where(leg => metadata.Instruments.ContainsKey(leg.LegInstrumentId))
				.Select(leg => new KeyValuePair<Market.Domain.Metadata.Instrument.StrategyMetadata, IInstrumentMetadata>(leg, metadata.Instruments[leg.LegInstrumentId]));
			// The second argument is always an empty sequence here.
			return MetadataConverter.CreateFuturesContractInfo(instrument, Enumerable.Empty<KeyValuePair<IInstrumentMetadata, int>>(),
				legs ?? Enumerable.Empty<KeyValuePair<Market.Domain.Metadata.Instrument.StrategyMetadata, IInstrumentMetadata>>());
		}

		protected override FuturesContractInfo CreateInvalid(InstrumentResolutionResult resolutionResult)
			=> MetadataConverter.CreateInvalidFuturesContracInfo(resolutionResult);
	}

	/// <summary>
	/// Resolves symbols from the cache first and sends only the misses, through the batch
	/// aggregator.
	/// </summary>
	internal sealed class InstrumentManager
	{
		private readonly MetadataCache _metadataCache;
		private readonly BatchInstrumentResolutionRequestAggregator _aggregator;

		public InstrumentManager(IImsDataAccess imsDataAccess, MetadataCache metadataCache, BatchInstrumentResolutionRequestAggregator aggregator)
		{
			_metadataCache = metadataCache;
			_aggregator = aggregator;
		}

		public IInstrumentInfoRequest GetInstrumentInfo(int requestId, string[] instrumentList, InstrumentInfoRequestParams requestParams)
			=> resolve(new InstrumentInfoRequest(requestId, instrumentList, requestParams));

		public IFuturesContractInfoRequest GetFuturesContractInfo(int requestId, string[] futuresList, InstrumentInfoRequestParams requestParams)
			=> resolve(new FuturesContractInfoRequest(requestId, futuresList, requestParams));

		public void Subscribe() => _aggregator.Subscribe();

		public void Unsubscribe() => _aggregator.Unsubscribe();

		private TRequest resolve<TRequest, TOutput>(TRequest request) where TRequest : SymbolResolutionRequest<TOutput> where TOutput : struct
		{
			request.SetRequestSentTime();
			// The flags are empty and final is false, so cache misses stay pending instead of
			// becoming NotFound.
			request.Update(_metadataCache.Metadata, fromCache, new Dictionary<string, ResolutionResponseFlags>(), final: false);
			if (request.State.Ready)
			{
				// When the cache resolves every symbol, timestamps are set locally and no server
				// request is made.
				request.SetUpTimestamps();
				return request;
			}

			// Only the symbols still pending are queued.
			_aggregator.Enqueue(request.State.GetPendingSymbols(), MetadataConverter.Convert(request.State.Params.Mode), (response, error) =>
			{
				request.SetResponseReceivedTime();
				if (!MetadataUtils.CheckRequestSuccess(request, response, error))
					return;
				// The response is merged into the cache before re-resolving, so resolution always
				// reads the cache, including entries added by other requests.
				_metadataCache.Update(response);
				request.Update(_metadataCache.Metadata, fromCache, response.ResponseFlags, final: true);
			});
			return request;
		}

		private InstrumentInfoRequest resolve(InstrumentInfoRequest request) => resolve<InstrumentInfoRequest, InstrumentInfo>(request);

		private FuturesContractInfoRequest resolve(FuturesContractInfoRequest request) => resolve<FuturesContractInfoRequest, FuturesContractInfo>(request);

		/// <summary>
		/// Returns null for a symbol the cache does not know.
		/// </summary>
		private int? fromCache(string symbol) => _metadataCache.TryResolve(symbol, out int instrumentId) ? instrumentId : (int?)null;
	}

	internal sealed class InstrumentsByPrefixRequest : MetadataResponseRequest, IInstrumentInfoRequest
	{
		private readonly InstrumentInfoRequestParams _requestParams;

		/// <summary>
		/// Private, so instances are created only by the nested Manager.
		/// </summary>
		private InstrumentsByPrefixRequest(int requestId, InstrumentInfoRequestParams requestParams)
			: base(requestId)
		{
			_requestParams = requestParams;
		}

		public InstrumentInfo[] GetData()
		{
			if (!IsDataAvailable)
				throw MetadataUtils.GetPendingCallException();
			// Builds one InstrumentInfo per resolved id, taken from this response only and not
			// from the cache. Order follows the dictionary's enumeration.
			return Response.ResolvedSymbols.Values.Select(id => MetadataConverter.CreateInstrumentInfo(id, Response.Metadata, _requestParams)).ToArray();
		}

		internal sealed class Manager : MetadataRequestManager
		{
			public Manager(IImsDataAccess imsDataAccess, TimeSpan imsRequestTimeout)
				: base(imsDataAccess, null, imsRequestTimeout) { }

			public IInstrumentInfoRequest MakeRequest(int requestId, InstrumentsByPrefixRequestParams requestParams)
				=> Send(new InstrumentsByPrefixRequest(requestId, requestParams.Params), new MetadataRequest
				{
					Type = MetadataRequestType.InstrumentsByPrefix,
					Prefix = requestParams.Prefix,
					ResolutionMode = MetadataConverter.Convert(requestParams.Params.Mode)
				});
		}
	}
}
