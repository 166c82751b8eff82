using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums;

namespace QUAREVIA.Market.Domain.Metadata.Instrument
{
	/// <summary>
	/// Every type reachable from MetadataCache's content is written with BinaryFormatter, so each
	/// one must keep [Serializable] or cache persistence throws.
	/// </summary>
	[Serializable]
	public class ContributorParameter
	{
		public string AdjustmentParams { get; set; }
	}

	[Serializable]
	public class DialectSymbolMetadata
	{
		public string DisplayName { get; set; }
		public string DialectSymbolRoot { get; set; }
	}

	[Serializable]
	public class PrefixMetadata
	{
		public string SymbolPrefix { get; set; }
		public string Description { get; set; }
		public List<ContributorParameter> ContributorParameters { get; set; } = new List<ContributorParameter>();
	}

	[Serializable]
	public class LiquidityPriceMatrix
	{
		public decimal BoundaryPrice { get; set; }
		public decimal TickSize { get; set; }
	}

	[Serializable]
	public class LiquidityBandMetadata
	{
		public short LiquidityBandId { get; set; }
		public string Name { get; set; }
		public List<LiquidityPriceMatrix> LiquidityPriceMatrixes { get; set; } = new List<LiquidityPriceMatrix>();
	}

	[Serializable]
	public class StrategyMetadata
	{
		public int LegInstrumentId { get; set; }
		public double LegWeight { get; set; }
	}

	[Serializable]
	public class MarketStatusMappingMetadata
	{
		public int SourceId { get; set; }
		public string SourceStatus { get; set; }
		public string MarketStatus { get; set; }
	}

	[Serializable]
	public class CurrencyMetadata : ICurrencyMetadata
	{
		public string CurrencyName { get; set; }
	}

	[Serializable]
	public class InstrumentMetadata : IInstrumentMetadata
	{
		public int InstrumentId { get; set; }
		public string FullName { get; set; }
		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string CSpecTypeCode { get; set; }
		public CSpecType CSpecType { get; set; }
		public InstrumentType InstrumentType { get; set; }
		public int CommodityId { get; set; }
		public int SymbolPrefixId { get; set; }
		/// <summary>
		/// Defaults to short.MinValue rather than 0, so an id that was never assigned can be told
		/// apart from band 0.
		/// </summary>
		public short LiquidityBandId { get; set; } = short.MinValue;
		public int ListId { get; set; }
		public int RelativeOrder { get; set; }
		public int DoubleQuotesFromInstrumentKey { get; set; }
		public string BondAliasName { get; set; }
		public string BondAliasDescription { get; set; }
		public string QUAREVIASymbolPrefix { get; set; }
		public string QUAREVIASymbolSuffix { get; set; }
		public double CalculatedTickSize { get; set; }
		public int ContractScale { get; set; }
		public bool CanTransmit { get; set; }
		public DateTime ExpirationDateTime { get; set; }
		public int? DerivedInstrumentsCount { get; set; }
		public List<ContributorParameter> ContributorParameters { get; set; } = new List<ContributorParameter>();
		/// <summary>
		/// This explicit implementation lets the interface expose a read-only sequence while the
		/// class keeps a settable List for building and serialization.
		/// </summary>
		IEnumerable<ContributorParameter> IInstrumentMetadata.ContributorParameters => ContributorParameters;
		/// <summary>
		/// Keyed by dialect code. A dialect with no entry yields null from
		/// GetDialectSymbolMetadata.
		/// </summary>
		public Dictionary<byte, DialectSymbolMetadata> DialectSymbols { get; set; } = new Dictionary<byte, DialectSymbolMetadata>();

		public DialectSymbolMetadata GetDialectSymbolMetadata(byte dialectCode)
		{
			DialectSymbols.TryGetValue(dialectCode, out DialectSymbolMetadata result);
			return result;
		}
	}

	[Serializable]
	public class CommodityMetadata : ICommodityMetadata
	{
		public TickerPlantCommodityType CommodityType { get; set; }
		public string CountryCode { get; set; }
		public int CurrencyId { get; set; }
		public short LiquidityBandId { get; set; } = short.MinValue;
		public int ExchangeId { get; set; }
		public string ContractSize { get; set; }
		/// <summary>
		/// Both margins default to int.MinValue, so a margin that was never supplied can be told
		/// apart from a real zero margin.
		/// </summary>
		public int InitialMargin { get; set; } = int.MinValue;
		public int MaintenanceMargin { get; set; } = int.MinValue;
		public string LimitMove { get; set; }
		public string Note { get; set; }
		public string QuotedIn { get; set; }
		public double TickValue { get; set; }
		public int FractionalVolumeScaleExponent { get; set; }
		public int OptionStyle { get; set; }
		public Dictionary<InstrumentType, int> InstrumentCounts { get; set; } = new Dictionary<InstrumentType, int>();

		/// <summary>
		/// Returns null for a type absent from InstrumentCounts, and the stored count otherwise,
		/// which may be 0.
		/// </summary>
		public int? InstrumentsCountOfType(InstrumentType instrumentType)
		{
			return InstrumentCounts.TryGetValue(instrumentType, out int count) ? count : (int?)null;
		}
	}
}

namespace QUAREVIA.Market.Domain.Metadata.Protocol
{
	using QUAREVIA.Framework.Core.MessageProcessorContract;
	using QUAREVIA.Market.Domain.Metadata.Instrument;
	using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;

	/// <summary>
	/// Serializable because MetadataCache persists it. The five initialized dictionaries are
	/// expected to be non-null, because Merge enumerates them.
	/// </summary>
	[Serializable]
	public class MetadataContainer
	{
		public Dictionary<int, IInstrumentMetadata> Instruments { get; set; } = new Dictionary<int, IInstrumentMetadata>();
		public Dictionary<int, ICommodityMetadata> Commodities { get; set; } = new Dictionary<int, ICommodityMetadata>();
		public Dictionary<int, PrefixMetadata> PrefixMetadatas { get; set; } = new Dictionary<int, PrefixMetadata>();
		public Dictionary<int, ICurrencyMetadata> Currencies { get; set; } = new Dictionary<int, ICurrencyMetadata>();
		public Dictionary<short, LiquidityBandMetadata> LiquidityBands { get; set; } = new Dictionary<short, LiquidityBandMetadata>();
		/// <summary>
		/// This has no initializer and may be null. Merge creates it only when the incoming
		/// container carries mappings.
		/// </summary>
		public Dictionary<int, MarketStatusMappingMetadata> HeSrcMarketStatusMappingMetadatas { get; set; }

		/// <summary>
		/// An entry from other replaces the entry with the same key, and keys present only here are
		/// kept. Nothing is ever removed. other and its five main dictionaries must be non-null.
		/// </summary>
		public void Merge(MetadataContainer other)
		{
			merge(Instruments, other.Instruments);
			merge(Commodities, other.Commodities);
			merge(PrefixMetadatas, other.PrefixMetadatas);
			merge(Currencies, other.Currencies);
			merge(LiquidityBands, other.LiquidityBands);
			// The assignment inside the call creates and stores the target dictionary in one step,
			// so the incoming entries land in the stored instance.
			if (other.HeSrcMarketStatusMappingMetadatas != null)
				merge(HeSrcMarketStatusMappingMetadatas = HeSrcMarketStatusMappingMetadatas ?? new Dictionary<int, MarketStatusMappingMetadata>(), other.HeSrcMarketStatusMappingMetadatas);
		}

		/// <summary>
		/// Last writer wins. Merging {1:A} into {1:B, 2:C} gives {1:A, 2:C}.
		/// </summary>
		private static void merge<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
		{
			foreach (var pair in source)
				target[pair.Key] = pair.Value;
		}
	}

	public class MetadataRequest
	{
		public MetadataRequestType Type { get; set; }
		public string[] Symbols { get; set; }
		public InstrumentResolutionMode ResolutionMode { get; set; }
		public byte DialectCode { get; set; }
		public string KnownRevision { get; set; }
		public int ExchangeId { get; set; }
		public CSpecType ContractType { get; set; }
		public string Prefix { get; set; }

		/// <summary>
		/// Reports only the request type, so logs never list the symbols.
		/// </summary>
		public override string ToString() => $"{Type} request";
	}

	public class MetadataResponse : IChunkedMessage<MetadataResponse>
	{
		public int ChunkNumber { get; set; }
		/// <summary>
		/// The defaults of number 0 and count 1 describe a response that arrives in a single chunk.
		/// </summary>
		public int ChunkCount { get; set; } = 1;
		public MetadataContainer Metadata { get; set; } = new MetadataContainer();
		public Dictionary<string, int> ResolvedSymbols { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, ResolutionResponseFlags> ResponseFlags { get; set; } = new Dictionary<string, ResolutionResponseFlags>();

		/// <summary>
		/// Folds the next chunk into this instance and returns this. On key conflicts the later
		/// chunk wins, so chunks must be joined in order.
		/// </summary>
		public MetadataResponse Join(MetadataResponse nextChunk)
		{
			Metadata.Merge(nextChunk.Metadata);
			foreach (var pair in nextChunk.ResolvedSymbols)
				ResolvedSymbols[pair.Key] = pair.Value;
			foreach (var pair in nextChunk.ResponseFlags)
				ResponseFlags[pair.Key] = pair.Value;
			return this;
		}
	}
}
