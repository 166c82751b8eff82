using System.Collections.Generic;

namespace QUAREVIA.Market.Service.OrdPosTrkAdapterContract
{
	public enum PositionTrackingType
	{
		PositionTrackingTypeNone,
		PositionTrackingTypeNetting,
		PositionTrackingTypeOpenClose
	}

	/// <summary>
	/// Numeric values follow declaration order, starting at None = 0 in both enums, so reordering
	/// members changes the stored and compared values.
	/// </summary>
	public enum OrderFillEffect
	{
		OrderFillEffectNone,
		OrderFillEffectAutomatic,
		OrderFillEffectNetting,
		OrderFillEffectOpen,
		OrderFillEffectClose
	}

	public interface IOrdPosTrkUtility
	{
		IEnumerable<OrderFillEffect> GetAvailableOrderFillEffectValues(PositionTrackingType positionTrackingType, bool includeAutomatic);
	}
}

namespace QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics
{
	using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;

	public interface IOrderGraphics
	{
		string GetOrderFillEffectName(OrderFillEffect orderFillEffect);
	}
}
