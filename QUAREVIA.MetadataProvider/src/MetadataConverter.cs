/*
 * Translates instrument metadata between the market metadata domain and the DotNetComponentsLib
 * request and response types. Small Convert overloads map contract types and request modes. The
 * CreateInstrumentInfo and CreateFuturesContractInfo builders then fill response objects from
 * instrument, commodity, prefix, currency and liquidity-band metadata. The id-based
 * CreateInstrumentInfo gathers those pieces from a MetadataContainer and passes on to the main
 * builder. The builders rely on the IsFutures, IsOption and ShallUseCommodity predicates to decide
 * whether commodity-level or instrument-level data describes the symbol. Contributor parameter XML
 * is parsed through the nested Params type to detect price tick offsets.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Domain.Metadata.Instrument;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using TickerPlantCommodityType = QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums.TickerPlantCommodityType;
using TickerPlantInstrumentType = QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums.InstrumentType;
using CSpecType = QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums.CSpecType;
using ResolutionMode = QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums.InstrumentResolutionMode;

namespace QUAREVIA.MetadataProvider
{
  public static class MetadataConverter
  {
    #region public: metadata component type -> QUAREVIA.Framework instrument type

    /// <summary>
    /// Maps the eight known component contract types; any other value, including
    /// contracttype.Undefined, throws, unlike the reverse overload below, which tolerates unknown
    /// input.
    /// </summary>
    public static CSpecType Convert(DotNetComponentsLib.contracttype contractType)
    {
      switch (contractType)
      {
        case DotNetComponentsLib.contracttype.Cashes:       return CSpecType.Cash;
        case DotNetComponentsLib.contracttype.Currencies:   return CSpecType.Currency;
        case DotNetComponentsLib.contracttype.Futures:      return CSpecType.Futures;
        case DotNetComponentsLib.contracttype.Options:      return CSpecType.Options;
        case DotNetComponentsLib.contracttype.Indices:      return CSpecType.Index;
        case DotNetComponentsLib.contracttype.Reports:      return CSpecType.Reports;
        case DotNetComponentsLib.contracttype.Stocks:       return CSpecType.Stock;
        case DotNetComponentsLib.contracttype.FixedIncomes: return CSpecType.FixedIncome;
        default: throw new ArgumentOutOfRangeException("contractType", contractType, "Invalid CSpec type");
      }
    }

    public static DotNetComponentsLib.contracttype Convert(CSpecType type)
    {
      switch (type)
      {
        case CSpecType.Undefined:    return DotNetComponentsLib.contracttype.Undefined;
        case CSpecType.Cash:         return DotNetComponentsLib.contracttype.Cashes;
        case CSpecType.Currency:     return DotNetComponentsLib.contracttype.Currencies;
        case CSpecType.Futures:      return DotNetComponentsLib.contracttype.Futures;
        case CSpecType.Index:        return DotNetComponentsLib.contracttype.Indices;
        case CSpecType.Options:      return DotNetComponentsLib.contracttype.Options;
        case CSpecType.Reports:      return DotNetComponentsLib.contracttype.Reports;
        case CSpecType.Stock:        return DotNetComponentsLib.contracttype.Stocks;
        case CSpecType.FixedIncome:  return DotNetComponentsLib.contracttype.FixedIncomes;
        // Unknown values are logged and mapped to Undefined rather than thrown, so a caller always
        // gets a contract type back.
        default:
          Log.Error("[InstrumentManager.convert] Unexpected CSpecType: {0}.", type);
          return DotNetComponentsLib.contracttype.Undefined;
      }
    }
    
    #endregion public: metadata component type -> QUAREVIA.Framework instrument type

    #region public: Resolve instrument requests

    /// <summary>
    /// Only IIRM_NeedDerivatives selects WithDerivatives; every other mode resolves without
    /// derivatives.
    /// </summary>
    public static ResolutionMode Convert(DotNetComponentsLib.InstrumentInfoRequestMode requestMode)
    {
      // Derivatives flag is handled as part of resolution mode.
      return requestMode == DotNetComponentsLib.InstrumentInfoRequestMode.IIRM_NeedDerivatives
        ? ResolutionMode.WithDerivatives
        : ResolutionMode.WithoutDerivatives;
    }

    public static DotNetComponentsLib.InstrumentBasicInfo ConvertFuturesOrOptions(
      ICommodityMetadata commodity, PrefixMetadata symbolPrefix)
    {
      // An Option commodity is tested second, so "C" would win if both checks held; a commodity
      // that is neither keeps an empty prefix.
      String prefix = string.Empty;
      if (IsFutures(commodity))
        prefix = "F";
      if (IsOption(commodity.CommodityType))
        prefix = "C";

      return new DotNetComponentsLib.InstrumentBasicInfo
      {
        name = symbolPrefix?.SymbolPrefix,
        Alias = string.Empty,
        AliasDescription = string.Empty,
        Description = symbolPrefix?.Description,
        CountryCode = commodity.CountryCode,
        Prefix = prefix
      };
    }

    public static DotNetComponentsLib.InstrumentBasicInfo ConvertGenericInstrument(
      IInstrumentMetadata instrument)
    {
      // Compares the first character of FullName with the type code and only logs a mismatch, so
      // conversion continues either way.
      if (instrument.FullName.Substring(0, 1) != instrument.CSpecTypeCode)
      {
        Log.Error("[MetadataConverter.ConvertGenericInstrument] Instrument: {0}, CSpecTypeCode: {1}.",
          instrument.FullName, instrument.CSpecTypeCode);
      }

      return new DotNetComponentsLib.InstrumentBasicInfo
      {
        name = instrument.DisplayName,
        Alias = instrument.BondAliasName,
        AliasDescription = instrument.BondAliasDescription,
        Description = instrument.Description,
        CountryCode = instrument.FullName.Substring(2, 2),
        Prefix = instrument.CSpecTypeCode
      };
    }

    public static DotNetComponentsLib.InstrumentInfo CreateInstrumentInfo(
      IInstrumentMetadata instrument,
      ICommodityMetadata commodity,
      PrefixMetadata symbolPrefix,
      ICurrencyMetadata currency,
      LiquidityBandMetadata liquidityBand,
      GetInstrumentFunction tryGetInstrument,
      DotNetComponentsLib.InstrumentInfoRequestParams requestParams)
    {
      // Derivative requests are only valid for Option commodities; any other commodity gets an
      // UnexpectedError result with no other fields set.
      if (requestParams.Mode == DotNetComponentsLib.InstrumentInfoRequestMode.IIRM_NeedDerivatives
        && commodity.CommodityType != TickerPlantCommodityType.Option)
        return CreateInvalidInstrumentInfo(DotNetComponentsLib.InstrumentResolutionResult.UnexpectedError);
      
      var result = new DotNetComponentsLib.InstrumentInfo
      {
        BasicInfo = ShallUseCommodity(commodity)
          ? ConvertFuturesOrOptions(commodity, symbolPrefix)
          : ConvertGenericInstrument(instrument),
        QuareviaFullName = instrument.FullName,
        QuareviaSourceFullName = tryGetInstrument(instrument.DoubleQuotesFromInstrumentKey, out var referredInstrument)
          ? referredInstrument.FullName
          : string.Empty,
        QuareviaSymbolPrefix = instrument.QUAREVIASymbolPrefix,
        QuareviaSymbolSuffix = instrument.QUAREVIASymbolSuffix,
        DialectDisplayName = instrument.GetDialectSymbolMetadata(requestParams.DialectCode)?.DisplayName,
        DialectPrefix = instrument.GetDialectSymbolMetadata(requestParams.DialectCode)?.DialectSymbolRoot,
        ContractSize = commodity.ContractSize,
        currency = currency?.CurrencyName ?? string.Empty,
        InitialMargin = commodity.InitialMargin == int.MinValue ? string.Empty : commodity.InitialMargin.ToString(),
        LimitMove = commodity.LimitMove,
        MaintenanceMargin = commodity.MaintenanceMargin == int.MinValue ? string.Empty : commodity.MaintenanceMargin.ToString(),
        Note = commodity.Note,
        QuotedIn = commodity.QuotedIn,
        Description = instrument.Description,
        InstrumentId = instrument.InstrumentId,
        RelativeOrder = instrument.RelativeOrder,
        CSpecType = IsFutures(commodity)
          ? DotNetComponentsLib.contracttype.Futures
          : (IsOption(commodity.CommodityType)
            ? DotNetComponentsLib.contracttype.Options
            : Convert(instrument.CSpecType)),
        ExchangeId = commodity.ExchangeId,
        SymbolPrefixId = instrument.SymbolPrefixId,
        ListId = instrument.ListId,
        TickSize = instrument.CalculatedTickSize,
        TickValue = commodity.TickValue,
        FractionalVolumeScaleExponent = commodity.FractionalVolumeScaleExponent,
        PriceScale = (byte)instrument.ContractScale,
        HasPriceTickOffset = symbolPrefix.ContributorParameters.Any(hasPriceTickOffset)
          || instrument.ContributorParameters.Any(hasPriceTickOffset),
        CanTransmit = instrument.CanTransmit,
        ExpirationDateTime = instrument.ExpirationDateTime,
        OptionStyle = commodity.OptionStyle,
        StrikePrice = (instrument as IOptionInstrumentMetadata)?.StrikePrice ?? 0
      };

      // Without a liquidity band the band id, name and tick arrays stay at their defaults.
      if (liquidityBand != null)
      {
        var liquidityPriceMatrix = liquidityBand.LiquidityPriceMatrixes;
        result.LiquidityBandId = liquidityBand.LiquidityBandId;
        result.LiquidityBandName = liquidityBand.Name;
        // Boundaries and tick sizes come from the same sequence in the same order, so index i of
        // each describes the same band.
        result.TickBoundaries = liquidityPriceMatrix.Select(band => (double)band.BoundaryPrice).ToArray();
        result.TickSizes = liquidityPriceMatrix.Select(band => (double)band.TickSize).ToArray();
      }

      if (instrument is IFutureInstrumentMetadata futureInstrumentMetadata)
      {
        var strategyLegs = futureInstrumentMetadata.StrategyLegsList;
        // An unresolved leg yields an empty string instead of being dropped, which keeps symbols
        // aligned by index with the trade ratios below.
        result.StrategyLegSymbols = strategyLegs.Select(leg => tryGetInstrument(leg.LegInstrumentId, out var legInstrument)
          ? legInstrument.FullName
          : string.Empty).ToArray();
        result.StrategyLegTradeRatios = strategyLegs.Select(leg => (int) leg.LegWeight).ToArray();
      }

      result.ResolutionResult = DotNetComponentsLib.InstrumentResolutionResult.Success;

      return result;
    }

    public static DotNetComponentsLib.InstrumentInfo CreateInstrumentInfo(int instrumentId,
      MetadataContainer metadata, DotNetComponentsLib.InstrumentInfoRequestParams requestParams)
    {
      // Instrument, commodity and prefix are read with the indexer, while currency and liquidity
      // band use TryGetValue, so a missing one arrives as null and the other overload treats it as
      // absent.
      var instrument = metadata.Instruments[instrumentId];
      var commodity = metadata.Commodities[instrument.CommodityId];
      var symbolPrefix = metadata.PrefixMetadatas[instrument.SymbolPrefixId];
      metadata.Currencies.TryGetValue(commodity.CurrencyId, out var currency);
      // short.MinValue marks an instrument without its own band, in which case the commodity's
      // band applies.
      short liquidityBandId = instrument.LiquidityBandId == short.MinValue
        ? commodity.LiquidityBandId
        : instrument.LiquidityBandId;
      metadata.LiquidityBands.TryGetValue(liquidityBandId, out var liquidityBand);
      return CreateInstrumentInfo(
        instrument, commodity, symbolPrefix, currency, liquidityBand,
        metadata.Instruments.TryGetValue, requestParams);
    }

    /// <summary>
    /// Only the result code is set; every other field keeps its default.
    /// </summary>
    public static DotNetComponentsLib.InstrumentInfo CreateInvalidInstrumentInfo(
      DotNetComponentsLib.InstrumentResolutionResult resolutionResult)
    {
      return new DotNetComponentsLib.InstrumentInfo
      {
        ResolutionResult = resolutionResult
      };
    }

    public static DotNetComponentsLib.FuturesContractInfo CreateFuturesContractInfo(
      IInstrumentMetadata instrumentMetadata,
      IEnumerable<KeyValuePair<IInstrumentMetadata, int>> deliverableBondAndExchanges,
      IEnumerable<KeyValuePair<StrategyMetadata, IInstrumentMetadata>> strategyLegs)
    {
      var expirationDate = DateTime.MinValue;
      var firstNoticeDate = DateTime.MinValue;
      var deliverableBondSymbols = new List<string>();
      var deliverableBondExchangeIds = new List<int>();
      var strategyInstrumentSymbols = new List<string>();
      var strategyTradeRatios = new List<int>();

      // For non-futures instruments both enumerables are never enumerated, and the result carries
      // MinValue dates and empty arrays.
      if (instrumentMetadata is IFutureInstrumentMetadata futureInstrumentMetadata)
      {
        expirationDate = futureInstrumentMetadata.ExpirationDate;
        firstNoticeDate = futureInstrumentMetadata.FirstNoticeDate;

        foreach(var deliverableBondAndExchange in deliverableBondAndExchanges)
        {
          // Symbols and exchange ids are appended in the same pass, so position i in both arrays
          // belongs to the same deliverable bond.
          deliverableBondSymbols.Add(deliverableBondAndExchange.Key.FullName);
          deliverableBondExchangeIds.Add(deliverableBondAndExchange.Value);
        }

        foreach(var strategyLeg in strategyLegs)
        {
          strategyInstrumentSymbols.Add(strategyLeg.Value.FullName);
          strategyTradeRatios.Add((int)strategyLeg.Key.LegWeight);
        }
      }

      return new DotNetComponentsLib.FuturesContractInfo
      {
        ExpirationDate = expirationDate,
        FirstNoticeDate = firstNoticeDate,
        HasDerivatives = (instrumentMetadata.DerivedInstrumentsCount.HasValue) && (instrumentMetadata.DerivedInstrumentsCount.Value > 0),
        DeliverableBondFullSymbols = deliverableBondSymbols.ToArray(),
        DeliverableBondExchageIds = deliverableBondExchangeIds.ToArray(),
        StrategyLegSymbols = strategyInstrumentSymbols.ToArray(),
        StrategyLegTradeRatios = strategyTradeRatios.ToArray(),
        ResolutionResult = DotNetComponentsLib.InstrumentResolutionResult.Success
      };
    }

    public static DotNetComponentsLib.FuturesContractInfo CreateInvalidFuturesContracInfo(
      DotNetComponentsLib.InstrumentResolutionResult resolutionResult)
    {
      // Array fields are left at their defaults here, unlike the success path, which always sets
      // them.
      return new DotNetComponentsLib.FuturesContractInfo
      {
        ExpirationDate = DateTime.MinValue,
        FirstNoticeDate = DateTime.MinValue,
        HasDerivatives = false,
        ResolutionResult = resolutionResult
      };
    }
    #endregion public: Resolve instrument requests

    #region public: IS: types convertions

    /// <summary>
    /// Commodity, SkipLevel and DeliveryTiming instrument types are described by commodity data.
    /// </summary>
    public static Boolean ShallUseCommodity(IInstrumentMetadata instrument)
    {
      return instrument.InstrumentType == TickerPlantInstrumentType.Commodity
        || instrument.InstrumentType == TickerPlantInstrumentType.SkipLevel
        || instrument.InstrumentType == TickerPlantInstrumentType.DeliveryTiming;
    }

    public static Boolean ShallUseCommodity(ICommodityMetadata commodity)
    {
      return IsFutures(commodity) || IsOption(commodity.CommodityType);
    }

    public static Boolean ShallUseCommodity(CSpecType cSpecType)
    {
      return cSpecType == CSpecType.Futures || cSpecType == CSpecType.Options;
    }
    
    /// <summary>
    /// A Futures or Options commodity counts as futures only when it has at least one instrument of
    /// type Commodity; a null count means not futures.
    /// </summary>
    public static Boolean IsFutures(ICommodityMetadata commodity)
    {
      var futuresCount = commodity.InstrumentsCountOfType(TickerPlantInstrumentType.Commodity);
      return isFutures(commodity.CommodityType) && futuresCount.HasValue && futuresCount.Value > 0;
    }
    
    public static Boolean IsOption(TickerPlantCommodityType commodityType)
    {
      return commodityType == TickerPlantCommodityType.Option;
    }

    /// <summary>
    /// Tests the Futures and Options commodity types, which are distinct from the Option type that
    /// IsOption checks.
    /// </summary>
    private static Boolean isFutures(TickerPlantCommodityType commodityType)
    {
      return commodityType == TickerPlantCommodityType.Futures || commodityType == TickerPlantCommodityType.Options;
    }

    /// <summary>
    /// Names are matched with the default, case-sensitive string comparison.
    /// </summary>
    private static readonly HashSet<String> PriceTickOffsetParams = new HashSet<string>
    {
      "PriceTickOffset",
      "AskPriceTickOffset",
      "BidPriceTickOffset",
    };

    /// <summary>
    /// Deserialize returns a non-null object even for empty or failing XML, but a parsed document
    /// can still leave List null, hence the fallback.
    /// </summary>
    private static Boolean hasPriceTickOffset(ContributorParameter contributorParameter)
    {
      return (Params.Deserialize(contributorParameter.AdjustmentParams).List ?? Enumerable.Empty<Params.Param>())
        .Any(param => PriceTickOffsetParams.Contains(param.Name));
    }
    #endregion public: IS: types convertions

    #region Market Adjustment: Contributor Parameters

    [Serializable]
    public class Params
    {
      /// <summary>
      /// One serializer instance is built once and reused for every Deserialize call.
      /// </summary>
      private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Params));
      /// <summary>
      /// A shared zero-length array for List. Parsed XML without Param elements still sets List
      /// to null, since the serializer overwrites it.
      /// </summary>
      private static readonly Param[] _emptyList = new Param[0];

      /// <summary>
      /// Null or empty input and any parse exception both return the shared empty instance;
      /// exceptions are logged with the offending XML and not rethrown.
      /// </summary>
      public static Params Deserialize(string xml)
      {
        try
        {
          if (!string.IsNullOrEmpty(xml))
          {
            using (TextReader reader = new StringReader(xml))
              return (Params)_serializer.Deserialize(reader);
          }
        }
        catch (Exception e)
        {
          Log.Error(e, "Deserialize '{0}'", xml);
        }
        return _empty;
      }

      /// <summary>
      /// Each Param element carries its data in the name and value attributes.
      /// </summary>
      [Serializable]
      public class Param
      {
        [XmlAttribute("name")]
        public String Name;
        [XmlAttribute("value")]
        public String Value;
      }
      /// <summary>
      /// Param elements sit directly under the root element with no wrapping element.
      /// </summary>
      [XmlElement("Param")]
      public Param[] List = _emptyList;
      /// <summary>
      /// Static initializers run in textual order, so _emptyList already exists when this
      /// instance's List is initialized; this instance is shared by all fallbacks, so changing its
      /// List would affect every later caller.
      /// </summary>
      static readonly Params _empty = new Params();
    }

    #endregion
  }
}
