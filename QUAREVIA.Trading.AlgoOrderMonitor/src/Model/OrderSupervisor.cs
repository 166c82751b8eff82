using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.StudyEngineContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderProvider;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain.Exception;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;
using OrderFilterData = QUAREVIA.Trading.AlgoOrderMonitor.Domain.OrderFilterData;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Model
{
	/// <summary>
	/// Owns the parent order collection provider, hands child orders to ChildOrderManager, and
	/// caches value outputs per order and entity type. Parent orders exist only between
	/// RequestOrderCollection and the next filter or sorting change.
	/// </summary>
	internal sealed class OrderSupervisor : IOrderSupervisor
	{
		/// <summary>
		/// Deserialize rejects any other version byte.
		/// </summary>
		private const byte SERIALIZATION_VERSION = 0;

		private readonly IOrdPosTrkAdapter _ordPosTrkAdapter;
		private readonly ITradingAccountManager _tradingAccountManager;
		private readonly IOrderEntityMetadataProvider _orderEntityMetadataProvider;
		private readonly OrderProviderFactory _orderProviderFactory;
		private readonly ChildOrderManager _childOrderManager;
		private readonly OrderValueOutputManager _orderValueOutputManager;
		private OrderFilterData _orderFilterData;
		private OrderSortingData _orderSortingData;
		private IOrderCollectionProvider _orderCollectionProvider;
		private int _requestedOrdersCount;
		private List<string> _orderSymbols = new List<string>();

		public OrderSupervisor(IOrdPosTrkAdapter ordPosTrkAdapter, IOrdPosTrkUtility ordPosTrkUtility, IOrderGraphics orderGraphics,
			ITradingAccountManager tradingAccountManager, IStudyFactory studyFactory, IOrderEntityMetadataProvider orderEntityMetadataProvider,
			ICdpAdapter cdpAdapter, IIniFile iniFile, IExpressionResolutionManager expressionResolutionManager, string defaultSymbol)
		{
			_ordPosTrkAdapter = ordPosTrkAdapter;
			_tradingAccountManager = tradingAccountManager;
			_orderEntityMetadataProvider = orderEntityMetadataProvider;
			_orderProviderFactory = new OrderProviderFactory(ordPosTrkAdapter);
			_childOrderManager = new ChildOrderManager(_orderProviderFactory);
			_orderValueOutputManager = new OrderValueOutputManager(orderGraphics, tradingAccountManager, cdpAdapter.ScaleProvider, orderEntityMetadataProvider);
			// Defaults are all accounts, the default symbol, no date range, all statuses, and
			// place time descending. The child manager gets the same filter and sorting so child
			// collections match the parents.
			_orderFilterData = new OrderFilterData(AccountCollection.AllAccounts, defaultSymbol, null, null, OrderStatus.All);
			_orderSortingData = new OrderSortingData(SortingCriterion.PlaceTime, SortingOrder.Descending);
			_childOrderManager.SetOrderFilterData(_orderFilterData);
			_childOrderManager.SetOrderSortingData(_orderSortingData);
		}

		public bool CanRequestOrderCollection => _ordPosTrkAdapter.IsConnected;

		public bool HasDataRequestsInProgress =>
			(_orderCollectionProvider != null && _orderCollectionProvider.HasDataRequestsInProgress) || _childOrderManager.HasDataRequestsInProgress;

		public void Start()
		{
			_ordPosTrkAdapter.ConnectionStateChanged += onConnectionStateChanged;
			_ordPosTrkAdapter.OrdersChanged += onOrdersChanged;
			_tradingAccountManager.AccountCollectionChanged += onAccountCollectionChanged;
			_childOrderManager.OrderCollectionChanged += onChildOrderCollectionChanged;
			// _orderSymbols starts empty, so this first scan raises OrderSymbolsChanged whenever
			// any order exists.
			updateOrderSymbols();
		}

		public void SetOrderFilterData(OrderFilterData orderFilterData)
		{
			// An equal filter changes nothing. Otherwise child collections resubscribe with the
			// new filter and the parent provider is dropped. Parent orders stay empty until the
			// next RequestOrderCollection builds a provider with the new filter.
			if (orderFilterData.Equals(_orderFilterData))
				return;

			_orderFilterData = orderFilterData;
			_childOrderManager.SetOrderFilterData(orderFilterData);
			_childOrderManager.ResubscribeAllOrderCollections();
			releaseOrderCollection();
		}

		public void SetOrderSortingData(OrderSortingData orderSortingData)
		{
			// Same rule as the filter: the parent provider is rebuilt on the next request so the
			// new sorting takes effect.
			if (orderSortingData.Equals(_orderSortingData))
				return;

			_orderSortingData = orderSortingData;
			_childOrderManager.SetOrderSortingData(orderSortingData);
			_childOrderManager.ResubscribeAllOrderCollections();
			releaseOrderCollection();
		}

		public void RequestOrderCollection(int ordersCount)
		{
			// A repeated request with the same count is ignored while a provider exists. A
			// different count reuses the existing provider and only requests again.
			if (_orderCollectionProvider != null && ordersCount == _requestedOrdersCount)
				return;

			_requestedOrdersCount = ordersCount;
			if (_orderCollectionProvider == null)
			{
				// The domain status maps to the adapter filter by member name, and All becomes
				// AllOrders. Enum.Parse throws ArgumentException for a status name with no
				// matching filter member.
				var filterData = new Market.Service.OrdPosTrkAdapterContract.OrderFilterData(_orderFilterData.AccountCollection,
					_orderFilterData.Symbol, _orderFilterData.StartDate, _orderFilterData.EndDate,
					_orderFilterData.OrderStatus == OrderStatus.All ? OrderStatusFilter.AllOrders
						: (OrderStatusFilter)Enum.Parse(typeof(OrderStatusFilter), _orderFilterData.OrderStatus.ToString()), null);
				_orderCollectionProvider = _orderProviderFactory.Create(filterData, _orderSortingData);
				_orderCollectionProvider.OrderCollectionChanged += onOrderCollectionChanged;
			}
			_orderCollectionProvider.RequestOrders(ordersCount);
		}

		public void RequestChildOrdersCollection(OrderId parentOrderId) => _childOrderManager.RequestOrderCollection(parentOrderId.ClientOrderId);

		public void ReleaseChildOrdersCollection(OrderId parentOrderId) => _childOrderManager.UnsubscribeOrderCollection(parentOrderId.ClientOrderId);

		public IEnumerable<OrderId> GetParentOrderIds() => getParentOrders().Select(order => order.Id).ToList();

		public IEnumerable<OrderId> GetChildOrderIds(OrderId parentOrderId) =>
			_childOrderManager.GetOrderCollection(parentOrderId.ClientOrderId).Select(order => order.Id).ToList();

		/// <summary>
		/// Only orders with a non-empty AlgoStrategy can have children. An unknown id gives false.
		/// </summary>
		public bool CanHaveChildOrders(OrderId parentOrderId)
		{
			IOrderState orderState = GetOrderState(parentOrderId);
			return orderState != null && !string.IsNullOrEmpty(orderState.AlgoStrategy);
		}

		public IEnumerable<OrderEntityId> GetOrderEntityIds() => _orderValueOutputManager.OrderEntityIds;

		public void AddOrderEntity(ColumnTypeId orderEntityTypeId) => _orderValueOutputManager.AddOrderEntity(orderEntityTypeId);

		public void RemoveOrderEntity(OrderEntityId orderEntityId) => _orderValueOutputManager.RemoveOrderEntity(orderEntityId);

		public ColumnTypeId GetOrderEntityTypeId(OrderEntityId orderEntityId) => _orderValueOutputManager.GetOrderEntityTypeId(orderEntityId);

		public OrderEntityTypeSpecification GetOrderEntityTypeSpecification(OrderEntityId orderEntityId) =>
			_orderValueOutputManager.GetOrderEntityTypeSpecification(orderEntityId);

		public IOrderValueOutput<T> GetOrderValueOutput<T>(OrderId orderId, OrderEntityId orderEntityId)
		{
			// T must match the output's value type, or the cast throws InvalidCastException. The
			// output is created on first use with the order state found now, which is null for an
			// unknown id.
			return (IOrderValueOutput<T>)_orderValueOutputManager.GetOrderValueOutput(orderId, GetOrderEntityTypeId(orderEntityId), GetOrderState(orderId));
		}

		public IOrderState GetOrderState(OrderId orderId)
		{
			// Linear search over parent orders, then every tracked child collection. The first
			// match wins, and null means not found.
			return getParentOrders().Concat(_childOrderManager.ParentOrderIds.SelectMany(_childOrderManager.GetOrderCollection))
				.FirstOrDefault(order => order.Id == orderId);
		}

		public IEnumerable<string> GetOrderSymbols() => _orderSymbols;

		public bool IsTcaOrderEntityType(OrderEntityId orderEntityId)
		{
			ColumnTypeId orderEntityTypeId = GetOrderEntityTypeId(orderEntityId);
			// Membership is checked first, so GetTcaMetricType is asked only about types known to
			// the metadata provider.
			return _orderEntityMetadataProvider.OrderEntityData.ContainsKey(orderEntityTypeId)
				&& _orderEntityMetadataProvider.GetTcaMetricType(orderEntityTypeId) != TcaMetricType.None;
		}

		public Guid GetTcaStudyTypeId(OrderEntityId orderEntityId) => _orderEntityMetadataProvider.GetTcaStudyTypeId(GetOrderEntityTypeId(orderEntityId));

		public OrderFilterData GetOrderFilterData() => _orderFilterData;

		public OrderSortingData GetOrderSortingData() => _orderSortingData;

		public event EventHandler<EventArgs> OrderCollectionChanged;
		public event EventHandler<EventArgs> OrderSymbolsChanged;
		public event EventHandler<EventArgs> CanRequestOrderCollectionChanged;
		public event EventHandler<EventArgs> AccountCollectionChanged;

		public void Serialize(IBitWriter archive)
		{
			// The version byte goes first. The output manager then writes its own versioned block.
			archive.WriteByte(SERIALIZATION_VERSION);
			SerializationUtils.Serialize(archive, _orderValueOutputManager);
		}

		public void Deserialize(IBitReader archive)
		{
			byte version = archive.ReadByte();
			// A mismatched version throws QUAREVIAException before any state is touched.
			ExceptionUtility.Verify(version == SERIALIZATION_VERSION, "Not supported serialization version {0} of type {1}.", version, GetType());
			SerializationUtils.Deserialize(archive, _orderValueOutputManager);
		}

		public void Dispose()
		{
			// Mirrors the subscriptions made in Start, then releases child and parent collections.
			_ordPosTrkAdapter.ConnectionStateChanged -= onConnectionStateChanged;
			_ordPosTrkAdapter.OrdersChanged -= onOrdersChanged;
			_tradingAccountManager.AccountCollectionChanged -= onAccountCollectionChanged;
			_childOrderManager.OrderCollectionChanged -= onChildOrderCollectionChanged;
			_childOrderManager.UnsubscribeAllOrderCollections();
			releaseOrderCollection();
		}

		private IEnumerable<IOrderState> getParentOrders() =>
			_orderCollectionProvider == null ? Enumerable.Empty<IOrderState>() : _orderCollectionProvider.GetOrders();

		private void releaseOrderCollection()
		{
			if (_orderCollectionProvider == null)
				return;

			// The handler is detached before unsubscribing, so notifications from the old provider
			// no longer reach this instance.
			_orderCollectionProvider.OrderCollectionChanged -= onOrderCollectionChanged;
			_orderCollectionProvider.Unsubscribe();
			_orderCollectionProvider = null;
		}

		private void updateOrderSymbols()
		{
			// Distinct symbols sorted with the default string comparer. The event fires only when
			// the resulting list differs.
			List<string> orderSymbols = _ordPosTrkAdapter.GetOrders().Select(order => order.Symbol).Distinct().OrderBy(symbol => symbol).ToList();
			if (orderSymbols.SequenceEqual(_orderSymbols))
				return;

			_orderSymbols = orderSymbols;
			EventsHelper.InvokeEventHandler(OrderSymbolsChanged, this, EventArgs.Empty);
		}

		private void onOrderCollectionChanged(object sender, EventArgs e)
		{
			// Outputs are updated before the event is raised, so listeners read the new values.
			foreach (IOrderState orderState in getParentOrders())
				_orderValueOutputManager.UpdateOrderValueOutputs(orderState);
			EventsHelper.InvokeEventHandler(OrderCollectionChanged, this, EventArgs.Empty);
		}

		private void onChildOrderCollectionChanged(object sender, DataEventArgs<string> e)
		{
			// e.Data names the parent whose child collection changed. Only that collection is
			// refreshed.
			foreach (IOrderState orderState in _childOrderManager.GetOrderCollection(e.Data))
				_orderValueOutputManager.UpdateOrderValueOutputs(orderState);
			EventsHelper.InvokeEventHandler(OrderCollectionChanged, this, EventArgs.Empty);
		}

		private void onOrdersChanged(object sender, EventArgs e) => updateOrderSymbols();

		private void onConnectionStateChanged(object sender, EventArgs e) =>
			EventsHelper.InvokeEventHandler(CanRequestOrderCollectionChanged, this, EventArgs.Empty);

		private void onAccountCollectionChanged(object sender, EventArgs e) =>
			EventsHelper.InvokeEventHandler(AccountCollectionChanged, this, EventArgs.Empty);
	}
}
