using System;

namespace QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums
{
	public enum CSpecType
	{
		Undefined,
		Cash,
		Currency,
		Futures,
		Options,
		Index,
		Reports,
		Stock,
		FixedIncome
	}

	public enum TickerPlantCommodityType
	{
		Undefined,
		Futures,
		Options,
		/// <summary>
		/// Options (2) and Option (3) are distinct values, not aliases.
		/// </summary>
		Option,
		Stock,
		Index
	}

	public enum InstrumentType
	{
		Instrument,
		Commodity,
		SkipLevel,
		DeliveryTiming
	}

	public enum InstrumentResolutionMode
	{
		WithoutDerivatives,
		WithDerivatives
	}
}

namespace QUAREVIA.Market.Domain.Metadata.Protocol.Enums
{
	/// <summary>
	/// There is only one bit so far. None is 0, so a test with HasFlag(None) is always true.
	/// </summary>
	[Flags]
	public enum ResolutionResponseFlags
	{
		None = 0,
		MayHaveHigherOptimalPriority = 1
	}

	public enum MetadataRequestType
	{
		SymbolResolution,
		Exchanges,
		InstrumentList,
		DialectUserInterface,
		Contributors,
		InstrumentsByPrefix,
		MarketStatusMapping,
		DialectMetadata,
		MarketDataTag
	}
}
