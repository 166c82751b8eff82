/*
 * Builds and maintains the per-order value outputs for the monitor's columns, and saves and
 * restores which columns are present. The entity key taken from each ColumnTypeId selects the
 * output class to create, its data type, whether it can be sorted and how it is refreshed from a
 * new order state. The three collaborators given to the constructor are passed on to the outputs
 * that need them. Serialize writes the base data, then a version byte, then a counted block of
 * column ids, and Deserialize must read them back in that same order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain.Exception;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Model
{
	/// <summary>
	/// Provides model of managing order information outputs.
	/// </summary>
	/// <image url="$(SolutionDir)Model/OrderValueOutputManager.cd"/>
	internal sealed class OrderValueOutputManager : OrderValueOutputManagerBase
	{
		#region Data members

		/// <summary>
		/// Written right after the base data; Deserialize accepts only 0, so a new layout needs a
		/// new value and a matching case there.
		/// </summary>
		private const byte SERIALIZATION_VERSION = 0;

		/// <summary>
		/// Stored as given, with no null checks: the account manager goes to the Fcm and Account
		/// outputs, the scale provider only to the Size output, and the graphics to most others.
		/// </summary>
		private readonly IOrderGraphics _orderGraphics;
		private readonly ITradingAccountManager _tradingAccountManager;
		private readonly IScaleProvider _scaleProvider;

		#endregion

		#region Construction.

		/// <summary>
		/// Creates order value output manager.
		/// </summary>
		/// <param name="orderGraphics">Order graphics.</param>
		/// <param name="tradingAccountManager">Trading account manager.</param>
		/// <param name="scaleProvider">Scale provider.</param>
		/// <param name="orderEntityMetadataProvider">Order entity metadata provider.</param>
		public OrderValueOutputManager(
			IOrderGraphics orderGraphics,
			ITradingAccountManager tradingAccountManager,
			IScaleProvider scaleProvider,
			IOrderEntityMetadataProvider orderEntityMetadataProvider)
			: base(orderEntityMetadataProvider)
		{
			_orderGraphics = orderGraphics;
			_tradingAccountManager = tradingAccountManager;
			_scaleProvider = scaleProvider;
		}

		#endregion

		#region Interface implementation.

		/// <see cref="OrderValueOutputManagerBase.Serialize"/>
		public override void Serialize(IBitWriter archive)
		{
			Log.Debug("[OrderValueOutputManager.Serialize] Started. Version: {0}.", SERIALIZATION_VERSION);
			// The base state comes first and the version byte second, matching the read order in
			// Deserialize; reordering these steps would make existing archives unreadable.
			base.Serialize(archive);
			archive.WriteByte(SERIALIZATION_VERSION);
			serializeRecentVersion(archive);
			Log.Debug("[OrderValueOutputManager.Serialize] Finished.");
		}

		/// <see cref="OrderValueOutputManagerBase.Deserialize"/>
		public override void Deserialize(IBitReader archive)
		{
			base.Deserialize(archive);
			// The version is read only after base.Deserialize has taken its part, so this byte
			// lines up with the one Serialize wrote.
			byte version = archive.ReadByte();
			Log.Debug("[OrderValueOutputManager.Deserialize] Started. Version: {0}.", version);

			switch (version)
			{
				case 0:
					{
						deserializeVersion0(archive);
						break;
					}
				default:
					{
						// An unknown version is reported through Verify, and nothing more is read
						// from the archive for this type.
						QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", version,
							GetType());
						break;
					}
			}

			Log.Debug("[OrderValueOutputManager.Deserialize] Finished.");
		}

		/// <see cref="OrderValueOutputManagerBase.CreateOrderValueOutput"/>
		protected override IOrderValueOutput CreateOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId, IOrderState orderState)
		{
			// Each entity maps to exactly one output class, and only the classes that need
			// services get them; for example, Size gets both the graphics and the scale provider,
			// while Symbol gets only the order state.
			OrderEntityType entity = orderEntityTypeId.GetColumnKey<OrderEntityType>();
			if (entity == OrderEntityType.GatewayOrderId)
				return new GatewayOrderIdOutput(orderState);

			if (entity == OrderEntityType.Symbol)
				return new OrderSymbolOutput(orderState);

			if (entity == OrderEntityType.Fcm)
				return new OrderFcmOutput(_tradingAccountManager, orderState);

			if (entity == OrderEntityType.Account)
				return new OrderAccountOutput(_tradingAccountManager, orderState);

			if (entity == OrderEntityType.Side)
				return new OrderSideOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.Type)
				return new OrderTypeOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.Size)
				return new OrderSizeOutput(_orderGraphics, _scaleProvider, orderState);

			if (entity == OrderEntityType.RemainingSize)
				return new OrderRemainingSizeOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.Status)
				return new OrderStatusOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.Duration)
				return new OrderDurationOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.PlaceTime)
				return new OrderPlaceTimeOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.LastFillTime)
				return new OrderLastFillTimeOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.AlgoStrategy)
				return new OrderAlgoStrategyOutput(orderState);

			if (entity == OrderEntityType.SpeculationType)
				return new OrderSpeculationTypeOutput(_orderGraphics, orderState);

			if (entity == OrderEntityType.FillEffect)
				return new OrderFillEffectOutput(_orderGraphics, orderState);

			// Any entity outside the fifteen handled above ends here, so a new entity needs a
			// branch in this method and in GetOrderEntityDataType.
			throw ExceptionUtility.Create("Invalid order entity type: {0}.", entity);
		}

		/// <see cref="OrderValueOutputManagerBase.GetOrderEntityDataType"/>
		protected override OrderEntityDataType GetOrderEntityDataType(ColumnTypeId orderEntityTypeId)
		{
			// Covers the same fifteen entities as CreateOrderValueOutput; for example, Account is
			// reported as Integer, and both Size and RemainingSize as Decimal.
			OrderEntityType orderEntityType = orderEntityTypeId.GetColumnKey<OrderEntityType>();
			if (orderEntityType == OrderEntityType.GatewayOrderId ||
				orderEntityType == OrderEntityType.Symbol ||
				orderEntityType == OrderEntityType.Fcm ||
				orderEntityType == OrderEntityType.AlgoStrategy)
			{
				return OrderEntityDataType.String;
			}

			if (orderEntityType == OrderEntityType.Side ||
				orderEntityType == OrderEntityType.Type ||
				orderEntityType == OrderEntityType.Status ||
				orderEntityType == OrderEntityType.Duration ||
				orderEntityType == OrderEntityType.SpeculationType ||
				orderEntityType == OrderEntityType.FillEffect)
			{
				return OrderEntityDataType.Enumeration;
			}

			if (orderEntityType == OrderEntityType.Account)
				return OrderEntityDataType.Integer;

			if (orderEntityType == OrderEntityType.Size ||
				orderEntityType == OrderEntityType.RemainingSize)
			{
				return OrderEntityDataType.Decimal;
			}

			if (orderEntityType == OrderEntityType.LastFillTime ||
				orderEntityType == OrderEntityType.PlaceTime)
			{
				return OrderEntityDataType.DateTime;
			}

			throw ExceptionUtility.Create("Unknown orderEntityType {0}.", orderEntityType);
		}

		/// <see cref="OrderValueOutputManagerBase.IsOrderEntitySortable"/>
		protected override bool IsOrderEntitySortable(OrderEntityType orderEntityType)
		{
			// Built as an exclusion list, so every entity not named here counts as sortable,
			// including Symbol, Account, Side, Status, Size and both times, and also any entity
			// added later unless it is listed.
			return
				orderEntityType != OrderEntityType.GatewayOrderId &&
				orderEntityType != OrderEntityType.Duration &&
				orderEntityType != OrderEntityType.Type &&
				orderEntityType != OrderEntityType.RemainingSize &&
				orderEntityType != OrderEntityType.AlgoStrategy &&
				orderEntityType != OrderEntityType.SpeculationType &&
				orderEntityType != OrderEntityType.FillEffect &&
				orderEntityType != OrderEntityType.Fcm;
		}

		/// <see cref="OrderValueOutputManagerBase.UpdateOrderValueOutput"/>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "There is separate method for the each entity.")]
		protected override void UpdateOrderValueOutput(OrderId orderId, ColumnTypeId orderEntityTypeId, IOrderState orderState)
		{
			OrderEntityType orderEntityType = orderEntityTypeId.GetColumnKey<OrderEntityType>();
			// The output is looked up in the base class's store; it must already have been created
			// there for this order and column.
			IOrderValueOutput orderOutput = GetOrderValueOutput(orderId, orderEntityTypeId);

			// Only seven entities are refreshed: GatewayOrderId, Size, RemainingSize, Status,
			// PlaceTime, LastFillTime and Symbol. For any other entity the method returns without
			// changing the output.
			if (orderEntityType == OrderEntityType.GatewayOrderId)
			{
				updateOutput<GatewayOrderIdOutput, string>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.Size)
			{
				// The second type argument must be the data type on which the output class's base
				// is built; the generic constraint makes the compiler reject a mismatched pair.
				updateOutput<OrderSizeOutput, decimal>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.RemainingSize)
			{
				updateOutput<OrderRemainingSizeOutput, decimal>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.Status)
			{
				updateOutput<OrderStatusOutput, Enum>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.PlaceTime)
			{
				updateOutput<OrderPlaceTimeOutput, DateTime>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.LastFillTime)
			{
				updateOutput<OrderLastFillTimeOutput, DateTime>(orderOutput, orderState, orderEntityType);
				return;
			}

			if (orderEntityType == OrderEntityType.Symbol)
			{
				updateOutput<OrderSymbolOutput, string>(orderOutput, orderState, orderEntityType);
				return;
			}
		}

		#endregion

		#region Implementation.

		private void updateOutput<TOutput, TOutputDataType>(IOrderValueOutput orderValueOutput, IOrderState orderState, OrderEntityType orderEntityType) where TOutput : OrderValueOutputBase<TOutputDataType>
		{
			// The cast uses as, so an output of another class gives null, which EnsureNotNull
			// reports together with the entity type before Update can run.
			TOutput output = orderValueOutput as TOutput;
			ExceptionUtility.EnsureNotNull(output, "Invalid output. Entity type: {0}.", orderEntityType);
			output.Update(orderState);
		}

		private void serializeRecentVersion(IBitWriter archive)
		{
			// The column ids are written into a separate writer and stored as one counted byte
			// array, so deserializeVersion0 can read the whole block in a single step.
			var outputArchive = new BitWriter();
			// The layout is an Int32 count followed by each serialized id; with two columns that
			// is 2, then id one, then id two.
			ArchiveUtils.WriteInt32(outputArchive, ColumnTypeIdToOrderEntityTypeSpecificationMap.Count);

			// The ids are written in the order the dictionary enumerates its keys, and
			// deserializeVersion0 adds them again in that same order.
			foreach (var columnTypeId in ColumnTypeIdToOrderEntityTypeSpecificationMap.Keys)
			{
				columnTypeId.Serialize(outputArchive);
			}

			archive.WriteCountedByteArray(outputArchive.ToArray());
		}

		private void deserializeVersion0(IBitReader archive)
		{
			// The counted block gets its own reader, so reading the ids cannot move past the end
			// of this block into the outer archive.
			IBitReader dataArchive = new BitReader(archive.ReadCountedByteArray());

			int orderEntityCount = ArchiveUtils.ReadInt32(dataArchive);
			// A count of zero adds no entities; otherwise each id is rebuilt from the block and
			// registered through AddOrderEntity.
			for (int i = 0; i < orderEntityCount; ++i)
			{
				ColumnTypeId columnTypeId = new ColumnTypeId(dataArchive);
				AddOrderEntity(columnTypeId);
			}
		}

		#endregion
	}
}
