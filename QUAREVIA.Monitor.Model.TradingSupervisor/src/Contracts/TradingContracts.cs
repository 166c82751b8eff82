namespace QUAREVIA.Monitor.Domain.Data.Identifiers
{
	/// <summary>
	/// Wraps an int id. default(SymbolId) has Id 0, and equality is the default struct equality
	/// over that value.
	/// </summary>
	public struct SymbolId
	{
		public SymbolId(int id)
		{
			Id = id;
		}

		public int Id { get; }

		/// <summary>
		/// Returns the bare number, e.g. "42".
		/// </summary>
		public override string ToString() => Id.ToString();
	}
}

namespace QUAREVIA.Monitor.Domain.Data
{
	public enum OrderSideMode
	{
		Normal,
		Inverted
	}
}

namespace QUAREVIA.Market.Domain.Data
{
	/// <summary>
	/// Numeric values follow declaration order, e.g. Buy = 0 and Limit = 0, so reordering members
	/// changes stored values.
	/// </summary>
	public enum OrderSide
	{
		Buy,
		Sell
	}

	public enum DefaultOrderType
	{
		Limit,
		Stop,
		StopLimit,
		Market
	}
}

namespace QUAREVIA.Market.Service.ColumnManagerContract.Column
{
	public enum TradingEntityType
	{
		Order,
		Position
	}
}

namespace QUAREVIA.Monitor.Model.TradingSupervisorContract
{
	using QUAREVIA.Framework.Domain.Data;
	using QUAREVIA.Market.Domain.Data;
	using QUAREVIA.Monitor.Domain.Data.Identifiers;

	public enum ButtonNameMode
	{
		BuySell,
		BidAsk
	}

	public enum SpecificButtonNameMode
	{
		Default,
		ShortNames
	}

	public interface ITradingManager
	{
	}

	public interface IVolumeCalculator
	{
	}

	/// <summary>
	/// Immutable once built. The constructor performs no checks, so orderSize can be zero or
	/// negative.
	/// </summary>
	public sealed class PlaceDefaultOrderInfo
	{
		public PlaceDefaultOrderInfo(SymbolId symbolId, DefaultOrderType orderType, PriceType priceType, OrderSide orderSide, decimal orderSize)
		{
			SymbolId = symbolId;
			OrderType = orderType;
			PriceType = priceType;
			OrderSide = orderSide;
			OrderSize = orderSize;
		}

		public SymbolId SymbolId { get; }
		public DefaultOrderType OrderType { get; }
		public PriceType PriceType { get; }
		public OrderSide OrderSide { get; }
		public decimal OrderSize { get; }
	}
}
