using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;

namespace QUAREVIA.Market.Service.OrdPosTrkAdapterContract
{
    public enum OrderType { Limit, Market, Stop, StopLimit }

    public enum OrderDuration { Day, GoodTillCancel, GoodTillDate, FillAndKill, FillOrKill }

    public enum SpeculationType { Speculation, Hedge, Arbitrage }

    /// <summary>
    /// Apart from AllOrders, a value matches an order only when an OrderStatus member has the same
    /// name.
    /// </summary>
    public enum OrderStatusFilter { AllOrders, Working, Filled, Cancelled, Exceptions, Parked }

    public interface IOrderState
    {
        OrderId Id { get; }
        string GatewayOrderId { get; }
        string ParentOrderId { get; }
        AccountId AccountId { get; }
        string Symbol { get; }
        OrderSide Side { get; }
        OrderType Type { get; }
        decimal Size { get; }
        decimal RemainingSize { get; }
        OrderStatus Status { get; }
        OrderDuration Duration { get; }
        DateTime PlaceTime { get; }
        DateTime LastFillTime { get; }
        string AlgoStrategy { get; }
        SpeculationType SpeculationType { get; }
        OrderFillEffect FillEffect { get; }
    }

    public interface IOrdPosTrkAdapter
    {
        bool IsConnected { get; }
        IEnumerable<IOrderState> GetOrders();
        event EventHandler ConnectionStateChanged;
        event EventHandler OrdersChanged;
    }

    /// <summary>
    /// Either every account or an explicit list. Ids are copied into a new list on construction.
    /// </summary>
    public sealed class AccountCollection : IEquatable<AccountCollection>
    {
        public static readonly AccountCollection AllAccounts = new AccountCollection(true, new AccountId[0]);

        private AccountCollection(bool areAllAccounts, IEnumerable<AccountId> accountIds)
        {
            AreAllAccounts = areAllAccounts;
            AccountIds = accountIds.ToList();
        }

        public static AccountCollection FromAccount(AccountId accountId) => new AccountCollection(false, new[] { accountId });

        public bool AreAllAccounts { get; private set; }
        public IEnumerable<AccountId> AccountIds { get; private set; }

        /// <summary>
        /// AllAccounts holds no ids but still contains every id.
        /// </summary>
        public bool Contains(AccountId accountId) => AreAllAccounts || AccountIds.Contains(accountId);

        /// <summary>
        /// Ids compare in order, so lists holding the same ids in a different order are unequal.
        /// The hash is 1 for all accounts and the id count otherwise, which stays consistent with
        /// this.
        /// </summary>
        public bool Equals(AccountCollection other) => !ReferenceEquals(other, null) && AreAllAccounts == other.AreAllAccounts && AccountIds.SequenceEqual(other.AccountIds);
        public override bool Equals(object obj) => Equals(obj as AccountCollection);
        public override int GetHashCode() => AreAllAccounts ? 1 : AccountIds.Count();
        /// <summary>
        /// Shows "All" or the gateway ids joined by commas, e.g. "1,2".
        /// </summary>
        public override string ToString() => AreAllAccounts ? "All" : string.Join(",", AccountIds);
    }

    /// <summary>
    /// Immutable filter. A null or empty Symbol and null dates leave that criterion open, and both
    /// date bounds are inclusive against PlaceTime. AccountCollection must not be null, because
    /// matching calls Contains on it.
    /// </summary>
    public sealed class OrderFilterData
    {
        public OrderFilterData(AccountCollection accountCollection, string symbol, DateTime? startDate, DateTime? endDate,
            OrderStatusFilter orderStatusFilter, string parentOrderId)
        {
            AccountCollection = accountCollection;
            Symbol = symbol;
            StartDate = startDate;
            EndDate = endDate;
            OrderStatusFilter = orderStatusFilter;
            ParentOrderId = parentOrderId;
        }

        public AccountCollection AccountCollection { get; private set; }
        public string Symbol { get; private set; }
        public DateTime? StartDate { get; private set; }
        public DateTime? EndDate { get; private set; }
        public OrderStatusFilter OrderStatusFilter { get; private set; }
        public string ParentOrderId { get; private set; }

        public override string ToString() => string.Format("Accounts: {0}; Symbol: {1}; Start: {2}; End: {3}; Status: {4}; Parent: {5}",
            AccountCollection, Symbol, StartDate, EndDate, OrderStatusFilter, ParentOrderId);
    }
}

namespace QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager
{
    /// <summary>
    /// Equality and hash come from the gateway id alone, which lets it key dictionaries.
    /// </summary>
    public sealed class AccountId : IEquatable<AccountId>
    {
        public AccountId(int gatewayAccountId)
        {
            GatewayAccountId = gatewayAccountId;
        }

        public int GatewayAccountId { get; private set; }

        public bool Equals(AccountId other) => !ReferenceEquals(other, null) && GatewayAccountId == other.GatewayAccountId;
        public override bool Equals(object obj) => Equals(obj as AccountId);
        public override int GetHashCode() => GatewayAccountId;
        public override string ToString() => GatewayAccountId.ToString();
    }

    public sealed class AccountData : IEquatable<AccountData>
    {
        /// <summary>
        /// Placeholder for unknown accounts; its null Id hashes to 0.
        /// </summary>
        public static readonly AccountData Empty = new AccountData(null, string.Empty, string.Empty);

        public AccountData(AccountId id, string name, string fcm)
        {
            Id = id;
            Name = name;
            Fcm = fcm;
        }

        public AccountId Id { get; private set; }
        public string Name { get; private set; }
        public string Fcm { get; private set; }

        /// <summary>
        /// Equality also compares name and FCM, while the hash uses only Id, so equal values still
        /// share a hash.
        /// </summary>
        public bool Equals(AccountData other) => !ReferenceEquals(other, null) && Equals(Id, other.Id) && Name == other.Name && Fcm == other.Fcm;
        public override bool Equals(object obj) => Equals(obj as AccountData);
        public override int GetHashCode() => Id == null ? 0 : Id.GetHashCode();
    }

    public interface ITradingAccountManager
    {
        AccountData GetAccount(AccountId accountId);
        event EventHandler AccountCollectionChanged;
    }
}

namespace QUAREVIA.Market.Service.TradingComponentsContract.OrderProvider
{
    using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;

    public interface IOrderCollectionProvider
    {
        bool HasDataRequestsInProgress { get; }
        IEnumerable<IOrderState> GetOrders();
        void RequestAllOrders();
        void RequestOrders(int ordersCount);
        void Unsubscribe();
        event EventHandler OrderCollectionChanged;
    }

    public sealed class OrderProviderFactory
    {
        private readonly IOrdPosTrkAdapter _ordPosTrkAdapter;

        public OrderProviderFactory(IOrdPosTrkAdapter ordPosTrkAdapter)
        {
            _ordPosTrkAdapter = ordPosTrkAdapter;
        }

        public IOrderCollectionProvider Create(OrderFilterData orderFilterData, OrderSortingData orderSortingData)
        {
            return new OrderCollectionProvider(_ordPosTrkAdapter, orderFilterData, orderSortingData);
        }
    }

    /// <summary>
    /// Filtered, sorted and truncated snapshot of the adapter's orders. Once requested, it is
    /// rebuilt on every adapter change.
    /// </summary>
    internal sealed class OrderCollectionProvider : IOrderCollectionProvider
    {
        private readonly IOrdPosTrkAdapter _ordPosTrkAdapter;
        private readonly OrderFilterData _orderFilterData;
        private readonly OrderSortingData _orderSortingData;
        private List<IOrderState> _orders = new List<IOrderState>();
        private int _ordersCount;
        private bool _isSubscribed;

        public OrderCollectionProvider(IOrdPosTrkAdapter ordPosTrkAdapter, OrderFilterData orderFilterData, OrderSortingData orderSortingData)
        {
            _ordPosTrkAdapter = ordPosTrkAdapter;
            _orderFilterData = orderFilterData;
            _orderSortingData = orderSortingData;
        }

        public bool HasDataRequestsInProgress => false;

        public IEnumerable<IOrderState> GetOrders() => _orders;

        /// <summary>
        /// int.MaxValue makes Take keep every matching order.
        /// </summary>
        public void RequestAllOrders() => RequestOrders(int.MaxValue);

        /// <summary>
        /// Subscribes only once, however often this is called. Later calls just change the count
        /// and rebuild.
        /// </summary>
        public void RequestOrders(int ordersCount)
        {
            _ordersCount = ordersCount;
            if (!_isSubscribed)
            {
                _ordPosTrkAdapter.OrdersChanged += onOrdersChanged;
                _isSubscribed = true;
            }
            update();
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so this may run before any
        /// request.
        /// </summary>
        public void Unsubscribe()
        {
            _ordPosTrkAdapter.OrdersChanged -= onOrdersChanged;
            _isSubscribed = false;
        }

        public event EventHandler OrderCollectionChanged;

        private void onOrdersChanged(object sender, EventArgs e) => update();

        /// <summary>
        /// The count is applied after sorting, so it keeps the first N in sort order, or in adapter
        /// order when there is no sorting data. OrderBy is stable, so ties keep adapter order. A
        /// new list replaces the old one each time, so lists already handed out stay unchanged. The
        /// event fires even when the content is the same.
        /// </summary>
        private void update()
        {
            IEnumerable<IOrderState> orders = _ordPosTrkAdapter.GetOrders().Where(matches);
            if (_orderSortingData != null)
                orders = _orderSortingData.SortingOrder == SortingOrder.Ascending ? orders.OrderBy(getSortingKey) : orders.OrderByDescending(getSortingKey);
            _orders = orders.Take(_ordersCount).ToList();
            OrderCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool matches(IOrderState order)
        {
            // Null and empty parent ids count as equal. With no parent filter, only top-level
            // orders match and child orders are hidden.
            return (order.ParentOrderId ?? string.Empty) == (_orderFilterData.ParentOrderId ?? string.Empty)
                && _orderFilterData.AccountCollection.Contains(order.AccountId)
                && (string.IsNullOrEmpty(_orderFilterData.Symbol) || order.Symbol == _orderFilterData.Symbol)
                && (_orderFilterData.StartDate == null || order.PlaceTime >= _orderFilterData.StartDate)
                && (_orderFilterData.EndDate == null || order.PlaceTime <= _orderFilterData.EndDate)
                && (_orderFilterData.OrderStatusFilter == OrderStatusFilter.AllOrders || _orderFilterData.OrderStatusFilter.ToString() == order.Status.ToString());
        }

        /// <summary>
        /// Keys are boxed and compared by the default comparer. Each criterion returns a single
        /// type, so keys within one sort are comparable. Criteria not listed sort by PlaceTime.
        /// </summary>
        private object getSortingKey(IOrderState order)
        {
            switch (_orderSortingData.SortingCriterion)
            {
                case SortingCriterion.Account: return order.AccountId.GatewayAccountId;
                case SortingCriterion.Symbol: return order.Symbol;
                case SortingCriterion.Status: return order.Status;
                case SortingCriterion.Type: return order.Type;
                case SortingCriterion.Side: return order.Side;
                case SortingCriterion.Size: return order.Size;
                case SortingCriterion.LastFillTime: return order.LastFillTime;
                default: return order.PlaceTime;
            }
        }
    }
}
