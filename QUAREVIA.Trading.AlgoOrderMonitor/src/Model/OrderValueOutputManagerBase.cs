using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Model
{
	/// <summary>
	/// Maps each added entity id to its column type. Outputs are cached per (order, column type),
	/// so entities of one type would share outputs.
	/// </summary>
	internal abstract class OrderValueOutputManagerBase : IArchiveSerializable
	{
		private const byte SERIALIZATION_VERSION = 0;

		private readonly IOrderEntityMetadataProvider _orderEntityMetadataProvider;
		private readonly List<OrderEntityId> _orderEntityIds = new List<OrderEntityId>();
		private readonly Dictionary<OrderEntityId, ColumnTypeId> _orderEntityTypeIds = new Dictionary<OrderEntityId, ColumnTypeId>();
		private readonly Dictionary<Tuple<OrderId, ColumnTypeId>, IOrderValueOutput> _orderValueOutputs = new Dictionary<Tuple<OrderId, ColumnTypeId>, IOrderValueOutput>();

		protected OrderValueOutputManagerBase(IOrderEntityMetadataProvider orderEntityMetadataProvider)
		{
			_orderEntityMetadataProvider = orderEntityMetadataProvider;
			ColumnTypeIdToOrderEntityTypeSpecificationMap = new Dictionary<ColumnTypeId, OrderEntityTypeSpecification>();
		}

		public IEnumerable<OrderEntityId> OrderEntityIds => _orderEntityIds.ToList();

		protected IDictionary<ColumnTypeId, OrderEntityTypeSpecification> ColumnTypeIdToOrderEntityTypeSpecificationMap { get; private set; }

		public void AddOrderEntity(ColumnTypeId orderEntityTypeId)
		{
			// One entity per column type. Re-adding an existing type is ignored and yields no new
			// id.
			if (ColumnTypeIdToOrderEntityTypeSpecificationMap.ContainsKey(orderEntityTypeId))
				return;

			OrderEntityType orderEntityType = orderEntityTypeId.GetColumnKey<OrderEntityType>();
			string name;
			// Metadata supplies the name when it knows the type; otherwise the type's own name is
			// used. Long and short names are always the same.
			if (!_orderEntityMetadataProvider.OrderEntityData.TryGetValue(orderEntityTypeId, out name))
				name = orderEntityType.OrderEntityTypeName;

			ColumnTypeIdToOrderEntityTypeSpecificationMap.Add(orderEntityTypeId, new OrderEntityTypeSpecification(name, name,
				GetOrderEntityDataType(orderEntityTypeId), IsOrderEntitySortable(orderEntityType)));
			var orderEntityId = new OrderEntityId(Guid.NewGuid());
			_orderEntityIds.Add(orderEntityId);
			_orderEntityTypeIds.Add(orderEntityId, orderEntityTypeId);
		}

		public void RemoveOrderEntity(OrderEntityId orderEntityId)
		{
			// An unknown id throws KeyNotFoundException. Every cached output of that type is
			// removed, across all orders.
			ColumnTypeId orderEntityTypeId = _orderEntityTypeIds[orderEntityId];
			_orderEntityIds.Remove(orderEntityId);
			_orderEntityTypeIds.Remove(orderEntityId);
			ColumnTypeIdToOrderEntityTypeSpecificationMap.Remove(orderEntityTypeId);
			// ToList snapshots the keys, because removing from the dictionary while enumerating
			// Keys throws InvalidOperationException.
			foreach (var key in _orderValueOutputs.Keys.Where(key => key.Item2 == orderEntityTypeId).ToList())
				_orderValueOutputs.Remove(key);
		}

		public ColumnTypeId GetOrderEntityTypeId(OrderEntityId orderEntityId) => _orderEntityTypeIds[orderEntityId];

		public OrderEntityTypeSpecification GetOrderEntityTypeSpecification(OrderEntityId orderEntityId) =>
			ColumnTypeIdToOrderEntityTypeSpecificationMap[_orderEntityTypeIds[orderEntityId]];

		public IOrderValueOutput GetOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId, IOrderState orderState)
		{
			var key = Tuple.Create(orderId, orderEntityTypeId);
			IOrderValueOutput orderValueOutput;
			// An output is created once per key. Later calls ignore orderState, and new states
			// arrive only through UpdateOrderValueOutputs.
			if (!_orderValueOutputs.TryGetValue(key, out orderValueOutput))
			{
				orderValueOutput = CreateOrderValueOutput(orderId, orderEntityTypeId, orderState);
				_orderValueOutputs.Add(key, orderValueOutput);
			}
			return orderValueOutput;
		}

		public void UpdateOrderValueOutputs(IOrderState orderState)
		{
			// Only outputs already created for this order are updated. Orders never shown get no
			// outputs.
			foreach (var key in _orderValueOutputs.Keys.Where(key => key.Item1 == orderState.Id).ToList())
				UpdateOrderValueOutput(orderState.Id, key.Item2, orderState);
		}

		public virtual void Serialize(IBitWriter archive)
		{
			archive.WriteByte(SERIALIZATION_VERSION);
		}

		public virtual void Deserialize(IBitReader archive)
		{
			// The version byte is read to keep the archive position aligned. All entities and
			// cached outputs are cleared before derived classes read their own state.
			archive.ReadByte();
			_orderEntityIds.Clear();
			_orderEntityTypeIds.Clear();
			_orderValueOutputs.Clear();
			ColumnTypeIdToOrderEntityTypeSpecificationMap.Clear();
		}

		/// <summary>
		/// Throws KeyNotFoundException when no output has been created for this pair yet.
		/// </summary>
		protected IOrderValueOutput GetOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId) =>
			_orderValueOutputs[Tuple.Create(orderId, orderEntityTypeId)];

		protected abstract IOrderValueOutput CreateOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId, IOrderState orderState);
		protected abstract OrderEntityDataType GetOrderEntityDataType(ColumnTypeId orderEntityTypeId);
		protected abstract bool IsOrderEntitySortable(OrderEntityType orderEntityType);
		protected abstract void UpdateOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId, IOrderState orderState);
	}
}
