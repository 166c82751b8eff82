using System;
using System.Collections.Generic;
using QUAREVIA.Market.Domain.Metadata.Instrument;
using QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums;

namespace QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces
{
	public interface IInstrumentMetadata
	{
		int InstrumentId { get; }
		string FullName { get; }
		string DisplayName { get; }
		string Description { get; }
		string CSpecTypeCode { get; }
		CSpecType CSpecType { get; }
		InstrumentType InstrumentType { get; }
		int CommodityId { get; }
		int SymbolPrefixId { get; }
		short LiquidityBandId { get; }
		int ListId { get; }
		int RelativeOrder { get; }
		int DoubleQuotesFromInstrumentKey { get; }
		string BondAliasName { get; }
		string BondAliasDescription { get; }
		string QUAREVIASymbolPrefix { get; }
		string QUAREVIASymbolSuffix { get; }
		double CalculatedTickSize { get; }
		int ContractScale { get; }
		bool CanTransmit { get; }
		DateTime ExpirationDateTime { get; }
		/// <summary>
		/// Nullable, so callers must handle the case where no count was supplied.
		/// </summary>
		int? DerivedInstrumentsCount { get; }
		IEnumerable<ContributorParameter> ContributorParameters { get; }
		/// <summary>
		/// The shown implementation returns null when the instrument has no entry for this dialect
		/// code, so callers must check for null.
		/// </summary>
		DialectSymbolMetadata GetDialectSymbolMetadata(byte dialectCode);
	}

	public interface IFutureInstrumentMetadata : IInstrumentMetadata
	{
		DateTime ExpirationDate { get; }
		DateTime FirstNoticeDate { get; }
		bool IsMostActive { get; }
		IEnumerable<StrategyMetadata> StrategyLegsList { get; }
	}

	public interface IOptionInstrumentMetadata : IInstrumentMetadata
	{
		double StrikePrice { get; }
	}

	public interface ICommodityMetadata
	{
		TickerPlantCommodityType CommodityType { get; }
		string CountryCode { get; }
		int CurrencyId { get; }
		short LiquidityBandId { get; }
		int ExchangeId { get; }
		string ContractSize { get; }
		int InitialMargin { get; }
		int MaintenanceMargin { get; }
		string LimitMove { get; }
		string Note { get; }
		string QuotedIn { get; }
		double TickValue { get; }
		int FractionalVolumeScaleExponent { get; }
		int OptionStyle { get; }
		/// <summary>
		/// The shown implementation returns null, not 0, when no count is recorded for the type, so
		/// "unknown" and "none" stay distinct.
		/// </summary>
		int? InstrumentsCountOfType(InstrumentType instrumentType);
	}

	public interface ICurrencyMetadata
	{
		string CurrencyName { get; }
	}
}
