using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using Column = QUAREVIA.Market.Service.ColumnManagerContract.Column;
using OrderFilterData = QUAREVIA.Trading.AlgoOrderMonitor.Domain.OrderFilterData;

namespace QUAREVIA.Trading.AlgoOrderMonitor.ModelContract
{
    /// <summary>
    /// The OrderSupervisor contains observable order data. 
    /// There are parent OrderCollections orders and child OrderCollections orders that are related to parent orders.
    /// Also there is OrderEntityMetadataCollection that represents column metadata.
    ///
    /// OrderSupervisor doesn't provide concret order data, rather it allows to observe any data
    /// that supports IOrderEntityProvider intrerface. The IOrderEntityProvider evaluates corresponding property
    /// by usage of reflection. 
    /// </summary>
    internal interface IOrderSupervisor : IArchiveSerializable, IDisposable
    {
        /// <summary>
        /// When this is false, the title shows the offline text instead of the account selection,
        /// and TitleProvider rebuilds the title whenever this flag changes. The contract also
        /// raises CanRequestOrderCollectionChanged when it flips. The data source reads the parent
        /// and child order ids, the entity ids and the type specifications from this supervisor on
        /// every Synchronize. It therefore expects repeated calls to return consistent sets between
        /// changes, otherwise rows and columns are removed and added back.
        /// </summary>
        bool CanRequestOrderCollection { get; }

        /// <summary>
        /// Provides initialization data to OrderSupervisor.
        /// It starts observe data and methods related to it are started to return meaningful results.
        /// </summary>
        void Start();

        /// <summary>
        /// Sets the order filter data.
        /// OrderCollection is updated asynchronously.
        /// If orderSortingData content doesn't change, it is ignored.
        /// </summary>
        /// <param name="orderFilterData">The order filter data.</param>
        void SetOrderFilterData(OrderFilterData orderFilterData);
        
        /// <summary>
        /// Sets the order sorting data.
        /// OrderCollection is updated synchronously.
        /// If orderSortingData contains empty string it is ignored.
        /// If orderSortingData same to old one it is ignored.
        /// </summary>
        /// <param name="orderSortingData">The order sorting data.</param>
        void SetOrderSortingData(OrderSortingData orderSortingData);

        /// <summary>
        /// Requests order collection.
        /// OrderCollection is updated asynchronously.
        /// If ordersCount doesn't change, it is ignored.
        /// </summary>
        /// <param name="ordersCount">The order count.</param>
        void RequestOrderCollection(int ordersCount);

        /// <summary>
        /// Requests specified child order collection.
        /// Even if all orders are requested then additional request is required to get the child OrderCollection latest state.
        /// The child orders that are not requested don't update.
        /// </summary>
        /// <param name="parentOrderId">The parent order id.</param>
        void RequestChildOrdersCollection(OrderId parentOrderId);

        /// <summary>
        /// Stops child order collection observing.
        /// The child orders that are not requested don't update.
        /// </summary>
        /// <param name="parentOrderId">The parent order id.</param>
        void ReleaseChildOrdersCollection(OrderId parentOrderId);

        /// <summary>
        /// Gets the parent order id collection.
        /// </summary>
        IEnumerable<OrderId> GetParentOrderIds();

        /// <summary>
        /// Gets the child order id collection.
        /// </summary>
        /// <param name="parentOrderId">The parent order id.</param>
        IEnumerable<OrderId> GetChildOrderIds(OrderId parentOrderId);

        /// <summary>
        /// Determines if the order is supposed to have children or not.
        /// </summary>
        /// <param name="parentOrderId">The parent order id.</param>
        bool CanHaveChildOrders(OrderId parentOrderId);

        /// <summary>
        /// Gets the order entity id collection that corresponds to the columns.
        /// </summary>
        IEnumerable<OrderEntityId> GetOrderEntityIds();

        /// <summary>
        /// Adds an order entity metadata.
        /// </summary>
        /// <param name="orderEntityTypeId">The order entity type.</param>
        void AddOrderEntity(Column.ColumnTypeId orderEntityTypeId);

        /// <summary>
        /// Removes an order entity metadata.
        /// </summary>
        /// <param name="orderEntityId">The order entity identifier.</param>
        void RemoveOrderEntity(OrderEntityId orderEntityId);

        /// <summary>
        /// Gets the order entity type id.
        /// </summary>
        /// <param name="orderEntityId">The order entity identifier.</param>
        Column.ColumnTypeId GetOrderEntityTypeId(OrderEntityId orderEntityId);

        /// <summary>
        /// Gets the OrderEntityTypeSpecification that represents OrderEntityTypeSpecification body.
        /// </summary>
        /// <param name="orderEntityId">The order entity identifier.</param>
        OrderEntityTypeSpecification GetOrderEntityTypeSpecification(OrderEntityId orderEntityId);

        /// <summary>
        /// Gets the IOrderValueOutput that represents order value output.
        /// </summary>
        /// <typeparam name="T">The order value type.</typeparam>
        /// <param name="orderId">The order id.</param>
        /// <param name="orderEntityId">The order entity id.</param>
        IOrderValueOutput<T> GetOrderValueOutput<T>(OrderId orderId, OrderEntityId orderEntityId);

        /// <summary>
        /// Gets the OrderState that represents order state.
        /// </summary>
        /// <param name="orderId">The order id.</param>
        IOrderState GetOrderState(OrderId orderId);

        /// <summary>
        /// Gets the order symbol collection.
        /// </summary>
        IEnumerable<string> GetOrderSymbols();

        /// <summary>
        /// Determines whether the common OrderCollection or any child OrderCollection has data request in progress or not.
        /// </summary>
        bool HasDataRequestsInProgress { get; }

        /// <summary>
        /// Determines whether the order entity type is TCA or not.
        /// </summary>
        /// <param name="orderEntityId">The order entity identifier.</param>
        bool IsTcaOrderEntityType(OrderEntityId orderEntityId);

        /// <summary>
        /// GEts the TCA study type id that represents order entity.
        /// </summary>
        /// <param name="orderEntityId">The order entity identifier.</param>
        Guid GetTcaStudyTypeId(OrderEntityId orderEntityId);

        /// <summary>
        /// Gets the order filter that represents current state.
        /// </summary>
        OrderFilterData GetOrderFilterData();

        /// <summary>
        /// Gets the order sorting data that represents current state.
        /// </summary>
        OrderSortingData GetOrderSortingData();

        /// <summary>
        /// Represents an event that is raised when the OrderCollection has been changed.
        /// </summary>
        event EventHandler<EventArgs> OrderCollectionChanged;

        /// <summary>
        /// Represents an event that is raised when the OrderEntityCollection has been changed.
        /// </summary>
        event EventHandler<EventArgs> OrderSymbolsChanged;

        /// <summary>
        /// Represents an event that is raised when the CanRequestOrderCollection flag has been changed.
        /// </summary>
        event EventHandler<EventArgs> CanRequestOrderCollectionChanged;

        /// <summary>
        /// Represents an event that is raised when the AccountCollection has been changed.
        /// </summary>
        event EventHandler<EventArgs> AccountCollectionChanged;
    }
}
