using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderProvider;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using OrderFilterData = QUAREVIA.Market.Service.OrdPosTrkAdapterContract.OrderFilterData;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Model
{
	/// <summary>
	/// Provides model of managing child orders for the order monitor side data.
	/// </summary>
	/// <image url="$(SolutionDir)Model/ChildOrdersManager.cd"/>
	internal sealed class ChildOrderManager
	{
		#region Data members.

		private readonly OrderProviderFactory _orderProviderFactory;
		/// <summary>
		/// Both settings are read by RequestOrderCollection; the filter must be set before the
		/// first request or its fields are read from an unset value.
		/// </summary>
		private Domain.OrderFilterData _orderFilterData;
		private Domain.OrderSortingData _orderSortingData;
		/// <summary>
		/// Holds at most one provider per parent order id.
		/// </summary>
		private Dictionary<string, IOrderCollectionProvider> _orderCollectionProvidersMap;

		#endregion


		public ChildOrderManager(OrderProviderFactory orderProviderFactory)
		{
			_orderProviderFactory = QUAREVIAUtils.EnsureArgumentNotNull(orderProviderFactory, "orderProviderFactory");
			_orderCollectionProvidersMap = new Dictionary<string, IOrderCollectionProvider>();
		}

		/// <summary> Gets ids of parent orders that have child order collections. </summary>
		public IEnumerable<string> ParentOrderIds
		{
			get { return _orderCollectionProvidersMap.Keys; }
		}

		/// <summary> Gets child orders collection by specified parent order id. </summary>
		/// <param name="parentOrderId">
		/// Parent order id, for which child orders collection will be returned.
		/// </param>
		public IEnumerable<IOrderState> GetOrderCollection(string parentOrderId)
		{
			IOrderCollectionProvider orderProvider;
			_orderCollectionProvidersMap.TryGetValue(parentOrderId, out orderProvider);
			// An unknown parent order yields an empty list, not null.
			if (orderProvider == null)
				return new List<IOrderState>();

			return orderProvider.GetOrders();
		}

		/// <summary>
		/// Gets flag that indicates whether some order provider has some data requests in progress.
		/// </summary>
		public bool HasDataRequestsInProgress
		{
			get { return _orderCollectionProvidersMap.Values.Any(provider => provider.HasDataRequestsInProgress); }
		}

		/// <summary> Sets order filter data without resubscribing. </summary>
		/// <param name="orderFilterData">Order filter data.</param>
		public void SetOrderFilterData(Domain.OrderFilterData orderFilterData)
		{
			// Takes effect only for collections requested afterwards; call
			// ResubscribeAllOrderCollections to apply it to existing ones.
			_orderFilterData = orderFilterData;
		}

		/// <summary> Sets order sorting data without resubscribing. </summary>
		/// <param name="orderSortingData">Order sorting data.</param>
		public void SetOrderSortingData(Domain.OrderSortingData orderSortingData)
		{
			_orderSortingData = orderSortingData;
		}

		/// <summary>
		/// Occurs, if child orders collection for certain parent order is changed.
		/// </summary>
		public event EventHandler<DataEventArgs<string>> OrderCollectionChanged;

		#region Implementation.

		/// <summary>
		/// Requests order collection by specified parent order id.
		/// </summary>
		/// <param name="parentOrderId">Parent order id for which child orders will be requested.</param>
		public void RequestOrderCollection(string parentOrderId)
		{
			// A repeated request for the same parent order is ignored, keeping one provider and
			// one handler per parent.
			if (_orderCollectionProvidersMap.ContainsKey(parentOrderId))
				return;

			OrderFilterData filterData = new OrderFilterData(
				_orderFilterData.AccountCollection,
				_orderFilterData.Symbol,
				_orderFilterData.StartDate,
				_orderFilterData.EndDate,
				OrderStatusFilter.AllOrders,
				parentOrderId);

			IOrderCollectionProvider orderProvider = _orderProviderFactory.Create(filterData, _orderSortingData);
			// The request is made before the handler is attached, so a change raised during this
			// call is not reported.
			orderProvider.RequestAllOrders();

			Log.Info(
				"[ChildOrdersManager.SubscribeOrderCollection] New order collection requested with parameters {0} for parent order id {1}.",
				filterData,
				parentOrderId);

			orderProvider.OrderCollectionChanged += onOrderCollectionChanged;
			_orderCollectionProvidersMap.Add(parentOrderId, orderProvider);
		}

		/// <summary>
		/// Unsubscribes order collection for order with specified parent order id.
		/// </summary>
		/// <param name="parentOrderId">Parent order id for order collection unsubscribing.</param>
		/// <returns>
		/// True - child order collection for the specified parent order is removed successfully;
		/// false - internal dictionary has no order collection for the specified order.
		/// </returns>
		public bool UnsubscribeOrderCollection(string parentOrderId)
		{
			IOrderCollectionProvider orderProvider;
			if (!_orderCollectionProvidersMap.TryGetValue(parentOrderId, out orderProvider))
				return false;

			// Detaching before Unsubscribe keeps events raised during unsubscribing from reaching
			// this manager.
			orderProvider.OrderCollectionChanged -= onOrderCollectionChanged;
			orderProvider.Unsubscribe();

			_orderCollectionProvidersMap.Remove(parentOrderId);

			return true;
		}

		/// <summary>
		/// Unsubscribes all order collections.
		/// </summary>
		public void UnsubscribeAllOrderCollections()
		{
			foreach (IOrderCollectionProvider orderProvider in _orderCollectionProvidersMap.Values)
			{
				orderProvider.OrderCollectionChanged -= onOrderCollectionChanged;
				orderProvider.Unsubscribe();
			}

			// The map is cleared after the loop, since removing entries while enumerating Values
			// would throw.
			_orderCollectionProvidersMap.Clear();
		}

		/// <summary>
		/// Resubscribes all order collections.
		/// </summary>
		public void ResubscribeAllOrderCollections()
		{
			// Ids are copied first because UnsubscribeAllOrderCollections clears the map they come
			// from.
			var currentParentOrdersId = new List<string>(_orderCollectionProvidersMap.Keys);
			UnsubscribeAllOrderCollections();
			foreach (var parentOrderId in currentParentOrdersId)
			{
				// New providers pick up the current filter and sorting data.
				RequestOrderCollection(parentOrderId);
			}
		}

		private void onOrderCollectionChanged(object sender, EventArgs eventArgs)
		{
			IOrderCollectionProvider provider = sender as IOrderCollectionProvider;
			if (provider == null)
			{
				Log.Error(
					"[ChildOrdersManager.onOrderCollectionChanged] Order collection changed event is risen for incorrect source {0}.",
					sender);
				return;
			}

			KeyValuePair<string, IOrderCollectionProvider> pair =
				_orderCollectionProvidersMap.FirstOrDefault(dictPair => dictPair.Value == provider);

			string parentOrderId = pair.Key;
			if (string.IsNullOrEmpty(parentOrderId))
			{
				Log.Error(
					"[ChildOrdersManager.onOrderCollectionChanged] Order collection changed event is risen for non existing provider.");
				return;
			}

			Log.Info(
				"[ChildOrdersManager.onOrderCollectionChanged] Order collection changed for parent order id: {0}.",
				parentOrderId);

			EventsHelper.InvokeEventHandler(OrderCollectionChanged, this,
				new DataEventArgs<string>(parentOrderId));
		}

		#endregion
	}
}
