using System;
using System.Globalization;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Model
{
	/// <summary>
	/// Reads from the order state it holds, at call time. State is always Available, and Subscribe
	/// and Unsubscribe do nothing. After Update, later GetValue calls see the new state.
	/// </summary>
	internal abstract class OrderValueOutputBase<TValue> : IOrderValueOutput<TValue>
	{
		private IOrderState _orderState;

		protected OrderValueOutputBase(IOrderState orderState)
		{
			_orderState = orderState;
		}

		public ValueRequestState State => ValueRequestState.Available;

		public TValue GetValue() => GetValue(_orderState);

		/// <summary>
		/// The value is boxed to object, so a null string formats as an empty string. Numbers and
		/// dates use the current culture.
		/// </summary>
		public virtual string GetFormattedValue() => Convert.ToString(GetValue(), CultureInfo.CurrentCulture);

		public void Subscribe() { }

		public void Unsubscribe() { }

		public void Update(IOrderState orderState)
		{
			_orderState = orderState;
		}

		protected abstract TValue GetValue(IOrderState orderState);
	}

	internal sealed class GatewayOrderIdOutput : OrderValueOutputBase<string>
	{
		public GatewayOrderIdOutput(IOrderState orderState) : base(orderState) { }
		protected override string GetValue(IOrderState orderState) => orderState.GatewayOrderId;
	}

	internal sealed class OrderSymbolOutput : OrderValueOutputBase<string>
	{
		public OrderSymbolOutput(IOrderState orderState) : base(orderState) { }
		protected override string GetValue(IOrderState orderState) => orderState.Symbol;
	}

	internal sealed class OrderAlgoStrategyOutput : OrderValueOutputBase<string>
	{
		public OrderAlgoStrategyOutput(IOrderState orderState) : base(orderState) { }
		protected override string GetValue(IOrderState orderState) => orderState.AlgoStrategy;
	}

	internal sealed class OrderFcmOutput : OrderValueOutputBase<string>
	{
		private readonly ITradingAccountManager _tradingAccountManager;
		public OrderFcmOutput(ITradingAccountManager tradingAccountManager, IOrderState orderState) : base(orderState) { _tradingAccountManager = tradingAccountManager; }
		protected override string GetValue(IOrderState orderState) => _tradingAccountManager.GetAccount(orderState.AccountId).Fcm;
	}

	internal sealed class OrderAccountOutput : OrderValueOutputBase<int>
	{
		private readonly ITradingAccountManager _tradingAccountManager;
		public OrderAccountOutput(ITradingAccountManager tradingAccountManager, IOrderState orderState) : base(orderState) { _tradingAccountManager = tradingAccountManager; }
		/// <summary>
		/// The value is the numeric gateway account id, so sorting compares numbers. The display
		/// text is the account name, looked up through a new AccountId.
		/// </summary>
		protected override int GetValue(IOrderState orderState) => orderState.AccountId.GatewayAccountId;
		public override string GetFormattedValue() => _tradingAccountManager.GetAccount(new AccountId(GetValue())).Name;
	}

	/// <summary>
	/// Enum outputs format as the member name by default. Sorting compares enums, which requires
	/// every value in a column to share one enum type.
	/// </summary>
	internal sealed class OrderSideOutput : OrderValueOutputBase<Enum>
	{
		public OrderSideOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override Enum GetValue(IOrderState orderState) => orderState.Side;
	}

	internal sealed class OrderTypeOutput : OrderValueOutputBase<Enum>
	{
		public OrderTypeOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override Enum GetValue(IOrderState orderState) => orderState.Type;
	}

	internal sealed class OrderStatusOutput : OrderValueOutputBase<Enum>
	{
		public OrderStatusOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override Enum GetValue(IOrderState orderState) => orderState.Status;
	}

	internal sealed class OrderDurationOutput : OrderValueOutputBase<Enum>
	{
		public OrderDurationOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override Enum GetValue(IOrderState orderState) => orderState.Duration;
	}

	internal sealed class OrderSpeculationTypeOutput : OrderValueOutputBase<Enum>
	{
		public OrderSpeculationTypeOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override Enum GetValue(IOrderState orderState) => orderState.SpeculationType;
	}

	internal sealed class OrderFillEffectOutput : OrderValueOutputBase<Enum>
	{
		private readonly IOrderGraphics _orderGraphics;
		public OrderFillEffectOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { _orderGraphics = orderGraphics; }
		protected override Enum GetValue(IOrderState orderState) => orderState.FillEffect;
		/// <summary>
		/// The stored value must be an OrderFillEffect or the cast throws. The text is the display
		/// name from IOrderGraphics, not the member name.
		/// </summary>
		public override string GetFormattedValue() => _orderGraphics.GetOrderFillEffectName((OrderFillEffect)GetValue());
	}

	internal sealed class OrderSizeOutput : OrderValueOutputBase<decimal>
	{
		public OrderSizeOutput(IOrderGraphics orderGraphics, IScaleProvider scaleProvider, IOrderState orderState) : base(orderState) { }
		protected override decimal GetValue(IOrderState orderState) => orderState.Size;
	}

	internal sealed class OrderRemainingSizeOutput : OrderValueOutputBase<decimal>
	{
		public OrderRemainingSizeOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override decimal GetValue(IOrderState orderState) => orderState.RemainingSize;
	}

	internal sealed class OrderPlaceTimeOutput : OrderValueOutputBase<DateTime>
	{
		public OrderPlaceTimeOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		/// <summary>
		/// Formatted with the current culture's default date and time pattern. Sorting uses the
		/// DateTime value itself.
		/// </summary>
		protected override DateTime GetValue(IOrderState orderState) => orderState.PlaceTime;
	}

	internal sealed class OrderLastFillTimeOutput : OrderValueOutputBase<DateTime>
	{
		public OrderLastFillTimeOutput(IOrderGraphics orderGraphics, IOrderState orderState) : base(orderState) { }
		protected override DateTime GetValue(IOrderState orderState) => orderState.LastFillTime;
	}
}
