using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;
using QUAREVIA.Framework.Service.EnablementsContract;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.StudyEngineContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Example
{
    /// <summary>
    /// Settable order state for samples; the host's factory method sets every property.
    /// </summary>
    public sealed class DemoOrder : IOrderState
    {
        public OrderId Id { get; set; }
        public string GatewayOrderId { get; set; }
        public string ParentOrderId { get; set; }
        public AccountId AccountId { get; set; }
        public string Symbol { get; set; }
        public OrderSide Side { get; set; }
        public OrderType Type { get; set; }
        public decimal Size { get; set; }
        public decimal RemainingSize { get; set; }
        public OrderStatus Status { get; set; }
        public OrderDuration Duration { get; set; }
        public DateTime PlaceTime { get; set; }
        public DateTime LastFillTime { get; set; }
        public string AlgoStrategy { get; set; }
        public SpeculationType SpeculationType { get; set; }
        public OrderFillEffect FillEffect { get; set; }
    }

    /// <summary>
    /// Adapter over an in-memory list that always reports itself connected.
    /// </summary>
    public sealed class DemoOrdPosTrkAdapter : IOrdPosTrkAdapter
    {
        /// <summary>
        /// GetOrders hands out this same list, and changing the list raises nothing. Call
        /// NotifyOrdersChanged after edits so subscribed providers filter again.
        /// </summary>
        public List<IOrderState> Orders { get; } = new List<IOrderState>();
        public bool IsConnected => true;
        public IEnumerable<IOrderState> GetOrders() => Orders;
        public event EventHandler ConnectionStateChanged;
        public event EventHandler OrdersChanged;
        public void NotifyOrdersChanged() => OrdersChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// One object stands in for every service the controller needs. The study factory members
    /// return null, and every enablement is off.
    /// </summary>
    public sealed class DemoServices : ITradingAccountManager, IRefreshingManager, IEnablementProvider, IOrderGraphics, IOrdPosTrkUtility,
        IOrderEntityMetadataProvider, ICdpAdapter, IAoObjectsFactory, IStudyFactory
    {
        private readonly Dictionary<AccountId, AccountData> _accounts = new Dictionary<AccountId, AccountData>();

        /// <summary>
        /// Dictionary.Add throws on a repeated gateway account id, since AccountId equality is by
        /// that id.
        /// </summary>
        public void AddAccount(int gatewayAccountId, string name, string fcm) =>
            _accounts.Add(new AccountId(gatewayAccountId), new AccountData(new AccountId(gatewayAccountId), name, fcm));

        /// <summary>
        /// An unknown id yields AccountData.Empty rather than null; its Id is null and its name and
        /// FCM are empty.
        /// </summary>
        public AccountData GetAccount(AccountId accountId) => _accounts.TryGetValue(accountId, out AccountData account) ? account : AccountData.Empty;
        public event EventHandler AccountCollectionChanged;
        public event EventHandler RefreshFinished;
        /// <summary>
        /// Raises RefreshFinished synchronously on the caller's thread.
        /// </summary>
        public void Refresh() => RefreshFinished?.Invoke(this, EventArgs.Empty);
        public bool IsEnabled(string enablementName) => false;
        public event EventHandler EnablementChanged;
        /// <summary>
        /// Strips the enum prefix, e.g. OrderFillEffectOpen becomes "Open".
        /// </summary>
        public string GetOrderFillEffectName(OrderFillEffect orderFillEffect) => orderFillEffect.ToString().Replace("OrderFillEffect", string.Empty);
        /// <summary>
        /// Always empty, whatever tracking type or flag is passed.
        /// </summary>
        public IEnumerable<OrderFillEffect> GetAvailableOrderFillEffectValues(PositionTrackingType positionTrackingType, bool includeAutomatic) => new OrderFillEffect[0];
        public IDictionary<ColumnTypeId, string> OrderEntityData { get; } = new Dictionary<ColumnTypeId, string>();
        public TcaMetricType GetTcaMetricType(ColumnTypeId orderEntityTypeId) => TcaMetricType.None;
        public Guid GetTcaStudyTypeId(ColumnTypeId orderEntityTypeId) => Guid.Empty;
        public ILabelProvider LabelProvider => null;
        public IInstrumentGroupProvider InstrumentGroupProvider => null;
        public IScaleProvider ScaleProvider => null;
        public void LaunchView(string viewName, long documentId, string symbol) { }
        public IStudyEngineObjectObserverRegister<T> CreateStudyEngineObjectObserverRegister<T>() => null;
        public IBarBuildSpecification CreateBarBuildSpecification(TimeSeriesSpecification timeSeriesSpecification) => null;
        public IChartSpecification CreateChartSpecification(Guid studyTypeId, IBarBuildSpecification barBuildSpecification, string symbol) => null;
        public IStudyManager CreateStudyManager(IChartSpecification chartSpecification, string symbol, IStudyEngineObjectObserverRegister<IStudyCurve> curveObserverRegister) => null;
    }
}
