// Stand-in for the DotNetComponentsLib COM type library (metadata provider interfaces and records the native client calls).
using System;

namespace DotNetComponentsLib
{
	public enum contracttype { Undefined, Cashes, Currencies, Futures, Options, Indices, Reports, Stocks, FixedIncomes }

	public enum InstrumentInfoRequestMode { IIRM_Default, IIRM_NeedDerivatives }

	public enum InstrumentResolutionResult { Success, NotFound, UnexpectedError }

	public struct InstrumentInfoRequestParams
	{
		public contracttype Type;
		public InstrumentInfoRequestMode Mode;
		public byte DialectCode;
		public string PreferredCountries;
		public string PreferredTypes;
		public bool ResolveDeadInstrument;
		public bool NeedUpdates;
	}

	public struct InstrumentsByPrefixRequestParams
	{
		public string Prefix;
		public InstrumentInfoRequestParams Params;
	}

	public struct InstrumentBasicInfo
	{
		public string name;
		public string Alias;
		public string AliasDescription;
		public string Description;
		public string CountryCode;
		public string Prefix;
	}

	public struct InstrumentInfo
	{
		public InstrumentBasicInfo BasicInfo;
		public string QuareviaFullName;
		public string QuareviaSourceFullName;
		public string QuareviaSymbolPrefix;
		public string QuareviaSymbolSuffix;
		public string DialectDisplayName;
		public string DialectPrefix;
		public string ContractSize;
		public string currency;
		public string InitialMargin;
		public string LimitMove;
		public string MaintenanceMargin;
		public string Note;
		public string QuotedIn;
		public string Description;
		public int InstrumentId;
		public int RelativeOrder;
		public contracttype CSpecType;
		public int ExchangeId;
		public int SymbolPrefixId;
		public int ListId;
		public double TickSize;
		public double TickValue;
		public int FractionalVolumeScaleExponent;
		public byte PriceScale;
		public bool HasPriceTickOffset;
		public bool CanTransmit;
		public DateTime ExpirationDateTime;
		public int OptionStyle;
		public double StrikePrice;
		public short LiquidityBandId;
		public string LiquidityBandName;
		public double[] TickBoundaries;
		public double[] TickSizes;
		public string[] StrategyLegSymbols;
		public int[] StrategyLegTradeRatios;
		public InstrumentResolutionResult ResolutionResult;
	}

	public struct FuturesContractInfo
	{
		public DateTime ExpirationDate;
		public DateTime FirstNoticeDate;
		public bool HasDerivatives;
		public string[] DeliverableBondFullSymbols;
		public int[] DeliverableBondExchageIds;
		public string[] StrategyLegSymbols;
		public int[] StrategyLegTradeRatios;
		public InstrumentResolutionResult ResolutionResult;
	}

	public interface IRequestCallback
	{
		void OnReady();
		void OnUpdate();
		void OnProgress(int availableChunksCount, int totalChunksCount);
	}

	public interface IRequest
	{
		string GetError();
		bool IsReady();
		void SetCallback(IRequestCallback callback);
		void ResetCallback();
		void GetProgressState(out int availableChunksCount, out int totalChunksCount);
		void GetTimestamps(out long requestSentTime, out long responseReceivedTime);
	}

	public interface IInstrumentInfoRequest : IRequest
	{
		InstrumentInfo[] GetData();
	}

	public interface IFuturesContractInfoRequest : IRequest
	{
		FuturesContractInfo[] GetData();
	}

	public interface IExchangeListRequest : IRequest { }
	public interface IInstrumentListRequest : IRequest { }
	public interface IDialectUserInterfaceInfoRequest : IRequest { }
	public interface IMarketStatusMappingMetadataRequest : IRequest { }
	public interface IContributorInfoRequest : IRequest { }
	public interface IDialectMetadataRequest : IRequest { }
	public interface IMarketDataTagRequest : IRequest { }

	public interface IMetadataProviderCallback
	{
		void OnConnectionStatusChanged(bool isConnected);
	}

	public interface IMetadataProvider
	{
		void Start();
		void Shutdown();
		void SetCallback(IMetadataProviderCallback callback);
		bool IsConnected();
		void ClearCache();
		void RemoveInstrumentIdsFromCache(int[] instrumentIds);
		IInstrumentInfoRequest GetInstrumentInfo(int requestId, string[] instrumentList, InstrumentInfoRequestParams requestParams);
		IInstrumentInfoRequest GetInstrumentsByPrefix(int requestId, InstrumentsByPrefixRequestParams requestParams);
		IFuturesContractInfoRequest GetFuturesContractInfo(int requestId, string[] futuresList, InstrumentInfoRequestParams requestParams);
		IExchangeListRequest GetExchangeList(int requestId);
		IInstrumentListRequest GetInstrumentList(int requestId, int exchangeId, int contractType);
		IDialectUserInterfaceInfoRequest GetDialectUserInterfaceData(int requestId, byte dialectCode, string knownRevision);
		IMarketStatusMappingMetadataRequest GetMarketStatusMappingMetadata(int requestId);
		IContributorInfoRequest GetContributorInfo(int requestId);
		IDialectMetadataRequest GetDialectMetadata(int requestId, byte dialectCode);
		IMarketDataTagRequest GetMarketDataTag(int requestId);
	}
}
