using System;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Monitor.Domain.Data.Identifiers;
using QUAREVIA.Monitor.Model.TradingSupervisorContract;
using PriceType = QUAREVIA.Framework.Domain.Data.PriceType;
using OrderSideMode = QUAREVIA.Monitor.Domain.Data.OrderSideMode;

namespace QUAREVIA.Monitor.Model.TradingSupervisor.TradingControlManager
{
    /// <summary>
    /// Serves for receive notifications from orders and positions managers and notify ui part about this 
    /// </summary>
    interface ITradingControlManager : ITradingManager
    {
        /// <summary>
        /// Raised when trading control data changes, so subscribers should re-read button naming,
        /// order side and permission state rather than rely on cached values.
        /// </summary>
        event EventHandler<EventArgs> ModelDataChanged;

        /// <summary>
        /// Brings the number of outputs kept for the given symbol in line with its current state;
        /// it takes only a symbol id, so the count comes from state held by the implementation.
        /// </summary>
        void SynchronizeOutputsCount(SymbolId symbolId);

        /// <summary>
        /// General button naming mode; SpecificButtonNameMode below is a separate setting, and both
        /// are settable after construction.
        /// </summary>
        ButtonNameMode ButtonNameMode { get; set; }

        /// <summary>
        /// Button naming setting kept alongside ButtonNameMode; callers that build button captions
        /// may need to consult both.
        /// </summary>
        SpecificButtonNameMode SpecificButtonNameMode { get; set; }

        /// <summary>
        /// Checks, if order type is inverted for symbol.
        /// </summary>
        /// <param name="symbolId">Symbol id.</param>
        /// <returns>Boolean value for check.</returns>
        bool IsOrderTypeInverted(SymbolId symbolId);

        /// <summary>
        /// Gets order type for placing order by drag and drop.
        /// </summary>
        /// <param name="symbolId">Symbol id, what is used for place an order.</param>
        /// <param name="distance">Quote distance.</param>
        /// <param name="priceType">Order price type.</param>
        /// <param name="orderSide">Order side.</param>
        /// <returns>Order type.</returns>
        DefaultOrderType GetDefaultOrderTypeForOrderPlacementByDragDrop(
            SymbolId symbolId,
            int distance,
            PriceType priceType,
            OrderSide orderSide);

        /// <summary>
        /// Gets order side in accordance with symbol id and order side mode.
        /// </summary>
        /// <param name="tradingEntityType">Trading entity type.</param>
        /// <param name="symbolId">Symbol id.</param>
        /// <param name="orderSideMode">Order side mode.</param>
        /// <returns>Order side.</returns>
        OrderSide GetOrderSide(TradingEntityType tradingEntityType, SymbolId symbolId, OrderSideMode orderSideMode);

        /// <summary>
        /// Sets if symbol is ready for trading.
        /// </summary>
        /// <param name="symbolId">Symbol id.</param>
        /// <param name="isReadyForTrading">Is symbol ready for trading.</param>
        void SetIsReadyForTrading(SymbolId symbolId, bool isReadyForTrading);

        /// <summary>
        /// Setup a value of InstrumentEnablementNotificationsReceived parameter.
        /// </summary>
        /// <param name="instrumentEnablementNotificationsReceived">Value of InstrumentEnablementNotificationsReceived parameter.</param>
        void SetInstrumentEnablementNotificationsReceived(bool instrumentEnablementNotificationsReceived);

        /// <summary>
        /// Gets true, if trading is allowed for symbol with symbol id.
        /// </summary>
        /// <param name="symbolId">Symbol id.</param>
        /// <param name="orderSide">Order side.</param>
        /// <param name="distance">Quote distance.</param>
        /// <returns>Value for check.</returns>
        bool CanTrade(SymbolId symbolId, OrderSide orderSide, int distance);

        /// <summary>
        /// Creates a place default order info.
        /// </summary>
        /// <param name="symbolId">Symbol id.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="priceType">Price type.</param>
        /// <param name="orderSide">Order side.</param>
        /// <param name="orderSize">Order size.</param>
        /// <returns>Place  default order info.</returns>
        PlaceDefaultOrderInfo CreatePlaceDefaultOrderInfo(
            SymbolId symbolId,
            DefaultOrderType orderType,
            PriceType priceType,
            OrderSide orderSide,
            decimal orderSize);
    }
}
