/*
 * Keeps a grid of order value cells in step with the order supervisor and exposes it as a
 * DataTable whose values are cell objects. The _rows and _columns lists mirror the table's rows
 * and columns index for index, so each insertion or removal touches both at the same position.
 * Synchronize reconciles rows, then columns, then creates and subscribes missing cells. Refresh
 * then pulls values into every cell and combines their pending request flags. Cells are
 * unsubscribed before their row or column is dropped, and the rest on Dispose. One comparison
 * manager, built over this instance, is shared by every cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain.Exception;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;
using Column = QUAREVIA.Market.Service.ColumnManagerContract.Column;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
	/// <summary>
	/// The AlgoOrderMonitorDataSource contains hierarchical assembly of AlgoOrderMonitorRow objects.
    /// Each AlgoOrderMonitorRow contains tuples consisting of AlgoOrderMonitorColumn and AlgoOrderMonitorCell.
    /// The DataTable is intended for client applications and it is a table representation of tuples.
	/// </summary>
    internal sealed class AlgoOrderMonitorDataSource : IAlgoOrderMonitorDataSource, IDisposable
    {
        /// <summary>
        /// Supplies order ids, column ids, type specifications and value outputs; each
        /// reconciliation step reads its current state instead of caching it.
        /// </summary>
        private readonly IOrderSupervisor _orderSupervisor;
        /// <summary>
        /// Holds one DataColumn per entry of _columns, keyed by the column Key, and one DataRow per
        /// entry of _rows; values are cells, or DBNull until addMissingCells fills them.
        /// </summary>
        private readonly DataTable  _dataTable;
        /// <summary>
        /// Ordered column metadata; the collapse/expand column is added while the list is still
        /// empty and is never removed, so it stays at index 0.
        /// </summary>
        private readonly List<AlgoOrderMonitorColumn> _columns;
        /// <summary>
        /// Ordered rows, with each child row inserted directly below its parent and linked to it
        /// through ParentRow.
        /// </summary>
        private readonly List<AlgoOrderMonitorRow> _rows;
        /// <summary>
        /// Passed to every created cell; SetSortingDirection forwards to it, so a direction change
        /// reaches all cells at once.
        /// </summary>
        private readonly AlgoOrderMonitorCellComparisonManager _cellComparisonManager;

        /// <summary>
        /// Used only by IsTcaColumnConvertableToChart, to look up TCA metric metadata for
        /// non-static column types.
        /// </summary>
        private IOrderEntityMetadataProvider _orderEntityMetadataProvider;

		///<summary>Initializes a new instance of the AlgoOrderMonitorDataSource class.
		/// </summary>
		/// <param name="orderSupervisor">The data source for get data only.</param>
		/// <param name="orderEntityMetadataProvider">The order entity metadata source.</param>
        public AlgoOrderMonitorDataSource(IOrderSupervisor orderSupervisor, IOrderEntityMetadataProvider orderEntityMetadataProvider)
        {
            _orderSupervisor = orderSupervisor;
            _orderEntityMetadataProvider = orderEntityMetadataProvider;
            _dataTable = new DataTable();
            _columns = new List<AlgoOrderMonitorColumn>();
            _rows = new List<AlgoOrderMonitorRow>();
            _cellComparisonManager = new AlgoOrderMonitorCellComparisonManager(this);
        }

		///<summary>Represents the data table that contains AlgoOrderMonitorCell tuples.
		/// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
	    }

        ///<summary>Represents the AlgoOrderMonitorColumn collection.
		/// </summary>
        public IEnumerable<IAlgoOrderMonitorColumn> Columns
        {
            get { return _columns; }
        }

		///<summary>Represents the AlgoOrderMonitorRow collection.
		/// </summary>
        public IEnumerable<IAlgoOrderMonitorRow> Rows
        {
            get { return _rows; }
        }

		///<summary>Returns a cell that is located at the specified row and column indices.
		/// </summary>
		/// <param name="rowIndex">The row index.</param>
		/// <param name="columnIndex">The column index.</param>
        public IAlgoOrderMonitorCell GetCell(int rowIndex, int columnIndex)
        {
            // Indexes the table directly, so a position that still holds DBNull (cell not yet
            // created) makes the cast throw.
            return (IAlgoOrderMonitorCell) _dataTable.Rows[rowIndex][columnIndex];
        }

		///<summary>Determines whether the column can be converted into a TCA group or not.
		/// </summary>
		/// <param name="columnIndex">The column index.</param>
        public bool IsTcaColumnConvertableToChart(int columnIndex)
        {
            // The collapse/expand column is rejected before any supervisor lookup is made for its
            // id.
            if (IsCollapseExpandColumn(columnIndex))
            {
                return false;
            }

            AlgoOrderMonitorColumn column = _columns[columnIndex];
            var columnTypeId = _orderSupervisor.GetOrderEntityTypeId(column.OrderEntityId);
            var columnKey = columnTypeId.GetColumnKey<Column.OrderEntityType>();
            // Static column types are judged by the supervisor; other types by the metadata
            // provider's TCA metric type below.
            if (columnKey.IsStatic)
            {
                return _orderSupervisor.IsTcaOrderEntityType(column.OrderEntityId);
            }

            // A non-static type missing from the metadata dictionary is treated as not convertible
            // instead of being queried.
            if (!_orderEntityMetadataProvider.OrderEntityData.ContainsKey(columnTypeId))
            {
                return false;
            }

            TcaMetricType tcaMetricType = _orderEntityMetadataProvider.GetTcaMetricType(columnTypeId);
            // Only Slippage and Latency qualify; every other metric type gives false.
            return tcaMetricType == TcaMetricType.Slippage || tcaMetricType == TcaMetricType.Latency;
        }

		///<summary>Determines whether there is at least one column that can be converted into a TCA group or not.
		/// </summary>
        public bool HasTcaColumnConvertableToChart()
        {
            // Stops at the first convertible column; with no columns the result is false.
            for (int index = 0; index < _columns.Count; index++)
            {
                if (IsTcaColumnConvertableToChart(index))
                {
                    return true;
                }
            }

            return false;
        }

		///<summary>Determines whether the column serves to expand or collapse or not.
		/// </summary>
        public bool IsCollapseExpandColumn(int columnIndex)
        {
            // Compares with the fixed collapse/expand id, so the result does not depend on the
            // column's position.
            return _columns[columnIndex].OrderEntityId == COLLAPSE_EXPAND_COLUMN_ID;
        }

        // IDisposable realization:
        public void Dispose()
        {
            // Unsubscribes every subscribed cell still in the table; the lists and the table
            // themselves are left unchanged.
            unsubscribeCells();
        }

        /// <summary>
        /// Set by Refresh and read by TitleProvider when it builds the title caption.
        /// </summary>
        public bool HasDataRequestsInProgress { get; private set; }

		///<summary>Gets cells value from the information model and update them.
		/// </summary>
        public void Refresh()
        {
            // Starts from the supervisor's flag and ORs in each cell's flag, so a single pending
            // cell is enough to make it true.
            HasDataRequestsInProgress = _orderSupervisor.HasDataRequestsInProgress;
            for (int rowIndex = 0; rowIndex < _rows.Count; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < _columns.Count; columnIndex++)
                {
                    // This column holds an empty cell that has nothing to refresh.
                    if (IsCollapseExpandColumn(columnIndex))
                    {
                        continue;
                    }

			        AlgoOrderMonitorCellBase cell = _dataTable.Rows[rowIndex][columnIndex] as AlgoOrderMonitorCellBase;
			        // A missing cell means Synchronize has not filled this position; the method
			        // logs and stops, leaving later cells unrefreshed and the flag as accumulated
			        // so far.
			        if (cell == null)
			        {
			            Log.Error("[{0}.Refresh] Cell cannot be null. rowIndex: {1}. columnIndex: {2}.", 
			                GetType().Name, rowIndex, columnIndex);
			            return;
			        }

					cell.Refresh();
					HasDataRequestsInProgress |= cell.IsDataRequestInProgress;
                }
            }
        }

		///<summary>Synchronizes the source canvase with the information model.
		/// </summary>
		public void Synchronize()
        {
            // Cells come last because createCell needs both the final row and the final column at
            // each position, and rows or columns added just before leave DBNull there.
            removeRedundantRows();
            addMissingAndUpdateExistingRows();
            removeRedundantColumns();
            addMissingColumns();
            addMissingCells();
        }

		///<summary>Gets the order identifier that corresponds to the specified row.
		/// </summary>
        public OrderId GetOrderId(int rowIndex)
        {
            return _rows[rowIndex].OrderId;
        }

		///<summary>Gets order entity identifier that corresponds to the specified column index.
        /// </summary>
        public OrderEntityId GetOrderEntityId(int columnIndex)
        {
            return _columns[columnIndex].OrderEntityId;
        }

		///<summary>Changes expanding/collapse state of the row.
		/// </summary>
        public void ChangeExpandCollapseState(IAlgoOrderMonitorRow row)
        {
            if (row.ParentRow != null)
            {
                return; // only root rows can change IsCollapsed
            }

            ((AlgoOrderMonitorRow) row).IsCollapsed = !((AlgoOrderMonitorRow) row).IsCollapsed;
        }

		///<summary>Gets cell that located at the specified row and column.
        /// </summary>
		/// <param name="row">The row.</param>
		/// <param name="column">The column.</param>
        public IAlgoOrderMonitorCell GetCell(AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column)
        {
            // IndexOf compares references here; a row or column not in the lists gives -1, which
            // the table indexers reject.
            int rowIndex = _rows.IndexOf(row);
            int columnIndex = _columns.IndexOf(column);
            return (IAlgoOrderMonitorCell) _dataTable.Rows[rowIndex][columnIndex];
        }

		///<summary>Gets index of the specified row.
		/// </summary>
		/// <param name="row">The row.</param>
        public int GetRowIndex(AlgoOrderMonitorRow row)
        {
            return _rows.IndexOf(row);
        }

		///<summary>Sets the color scheme that represents relation among order values.
		/// </summary>
		/// <param name="sortingDirection">The sorting direction.</param>
        public void SetSortingDirection(SortingDirection sortingDirection)
        {
            _cellComparisonManager.SetSortingDirection(sortingDirection);
        }

        private void removeRedundantRows()
        {
            var orderIds = _orderSupervisor.GetParentOrderIds();
            // Iterates a copy of the root rows because removeRow deletes from _rows inside the
            // loop.
            foreach (AlgoOrderMonitorRow row in new List<AlgoOrderMonitorRow>(_rows.Where(row => row.ParentRow == null)))
            {
                // Children are pruned against this parent's child id list before the parent itself
                // is checked.
                removeRedundantChildRows(row);
                
                if (!orderIds.Contains(row.OrderId))
                {
                    removeRow(row);
                }
            }
        }

        private void removeRedundantChildRows(AlgoOrderMonitorRow parentRow)
        {
            var orderIds = _orderSupervisor.GetChildOrderIds(parentRow.OrderId);
            // Copied for the same reason; only direct children of parentRow are considered.
            foreach (AlgoOrderMonitorRow row in new List<AlgoOrderMonitorRow>(_rows.Where(row => row.ParentRow == parentRow)))
            {
                if (!orderIds.Contains(row.OrderId))
                {
                    removeRow(row);
                }
            }
        }

        private void removeRow(AlgoOrderMonitorRow row)
        {
            int rowIndex = _rows.IndexOf(row);
            // Cells are unsubscribed in every table column before the row leaves both the list and
            // the table at the same index.
            for (int columnIndex = 0; columnIndex < _dataTable.Columns.Count; columnIndex++)
            {
                unsubscribeCell(rowIndex, columnIndex);
            }

            _rows.RemoveAt(rowIndex);
            _dataTable.Rows.RemoveAt(rowIndex);
        }

        private void addMissingAndUpdateExistingRows()
        {
            foreach (OrderId orderId in _orderSupervisor.GetParentOrderIds())
            {
                // The lookup covers all rows; a missing id gets a new root row appended to both
                // lists, while an existing row only has its child capability refreshed.
                AlgoOrderMonitorRow row = _rows.Find(row1 => row1.OrderId == orderId);
                bool canHaveChildOrders = _orderSupervisor.CanHaveChildOrders(orderId);
                if (row == null)
                {
                    // New rows start collapsed, because the row constructor sets IsCollapsed to
                    // true.
                    row = new AlgoOrderMonitorRow(orderId, null, canHaveChildOrders);
                    _rows.Add(row);
                    _dataTable.Rows.Add(DataTable.NewRow());
                }
                else
                {
                    row.CanHaveChildRows = canHaveChildOrders;
                }

                // Runs for new and existing parents alike, so children reported on a later pass
                // are still picked up.
                addMissingChildRows(row);
            }
        }

        private void addMissingChildRows(AlgoOrderMonitorRow parentRow)
        {
            // Each new child is inserted at this same index, so one pass leaves children in
            // reverse enumeration order: parent at 2 with new children A then B gives row 3 = B,
            // row 4 = A.
            int rowIndex = GetRowIndex(parentRow) + 1;
            foreach (OrderId orderId in _orderSupervisor.GetChildOrderIds(parentRow.OrderId))
            {
                // Checked against all rows by order id, so an id already present anywhere is not
                // inserted again.
                if (!_rows.Exists(row => row.OrderId == orderId))
                {
                    var row = new AlgoOrderMonitorRow(orderId, parentRow, false);
                    _rows.Insert(rowIndex, row);
                    _dataTable.Rows.InsertAt(DataTable.NewRow(), rowIndex);
                }
            }
        }

        private void removeRedundantColumns()
        {
            var orderEntityIds = _orderSupervisor.GetOrderEntityIds();
            // Iterates a copy because columns are removed inside the loop; the index is looked up
            // each time since earlier removals shift positions.
            foreach (AlgoOrderMonitorColumn column in new List<AlgoOrderMonitorColumn>(_columns))
            {
                // The collapse/expand column is kept regardless of the supervisor's list.
                if (!orderEntityIds.Contains(column.OrderEntityId)
                    && column.OrderEntityId != COLLAPSE_EXPAND_COLUMN_ID)
                {
                    int columnIndex = _columns.IndexOf(column);
                    // Cells in this column are unsubscribed in every row before the column leaves
                    // both the list and the table.
                    for (int rowIndex = 0; rowIndex < _dataTable.Rows.Count; rowIndex++)
                    {
                        unsubscribeCell(rowIndex, columnIndex);
                    }

                    _columns.RemoveAt(columnIndex);
                    _dataTable.Columns.RemoveAt(columnIndex);
                }
            }
        }

        private void addMissingColumns()
        {
            // New DataColumns are collected and added by one AddRange, in the order their metadata
            // entries were appended, which keeps table column j aligned with _columns[j].
            var columns = new List<DataColumn>();

            if (!_columns.Exists(col => col.OrderEntityId == COLLAPSE_EXPAND_COLUMN_ID))
            {
                var column = new AlgoOrderMonitorColumn(COLLAPSE_EXPAND_COLUMN_ID, string.Empty, string.Empty, OrderEntityDataType.String, false);
                _columns.Add(column);
                columns.Add(new DataColumn(column.Key, typeof(IAlgoOrderMonitorCell)));
            }

            foreach (OrderEntityId orderEntityId in _orderSupervisor.GetOrderEntityIds())
            {
                if (!_columns.Exists(col => col.OrderEntityId == orderEntityId))
                {
                    OrderEntityTypeSpecification specification = _orderSupervisor.GetOrderEntityTypeSpecification(orderEntityId);
                    // Captions, data type and sortability come from the supervisor's type
                    // specification for the entity.
                    var column = new AlgoOrderMonitorColumn(orderEntityId, specification.LongName, specification.ShortName, specification.OrderEntityDataType, specification.IsSortable);
                    _columns.Add(column);
                    columns.Add(new DataColumn(column.Key, typeof(IAlgoOrderMonitorCell)));
                }
            }

            DataTable.Columns.AddRange(columns.ToArray());
        }

        private void addMissingCells()
        {
            for (int rowIndex = 0; rowIndex < _rows.Count; rowIndex++)
            {
                var row = _rows[rowIndex];
                DataRow dataRow = _dataTable.Rows[rowIndex];
                for (int columnIndex = 0; columnIndex < _columns.Count; columnIndex++)
                {
                    if (IsCollapseExpandColumn(columnIndex))
                    {
                        // An existing cell is kept; DBNull is not a cell and is replaced by a new
                        // empty cell, which is never subscribed.
                        var emptyCell = dataRow[columnIndex] as IAlgoOrderMonitorCell ?? new AlgoOrderMonitorEmptyCell();
                        dataRow[columnIndex] = emptyCell;
                    }
                    else
                    {
                        var column = _columns[columnIndex];
                        // Only positions without a cell (DBNull from a new row or column) get one;
                        // existing cells are left as they are.
                        var cell = dataRow[columnIndex] as AlgoOrderMonitorCellBase;
                        if (cell == null)
                        {
							cell = createCell(row, column);
							// Subscribed before being stored; removeRow, removeRedundantColumns
							// and Dispose undo this through unsubscribeCell.
							cell.Subscribe();
							dataRow[columnIndex] = cell;
                        }
                    }
                }
            }
        }

        private AlgoOrderMonitorCellBase createCell(AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column)
        {
            // The data type picks the cell class and the value output type to request: nullable
            // types use the nullable cell with a nullable output, Enumeration uses an Enum output,
            // and any unlisted type throws.
            var dataType = column.OrderEntityDataType;
            switch (dataType)
            {
                case OrderEntityDataType.String:
                    return new AlgoOrderMonitorCell<string>(_orderSupervisor.GetOrderValueOutput<string>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.Integer:
                    return new AlgoOrderMonitorCell<int>(_orderSupervisor.GetOrderValueOutput<int>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.Decimal:
                    return new AlgoOrderMonitorCell<decimal>(_orderSupervisor.GetOrderValueOutput<decimal>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.NullableDouble:
                    return new AlgoOrderMonitorNullableCell<double>(_orderSupervisor.GetOrderValueOutput<double?>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.Enumeration:
                    return new AlgoOrderMonitorEnumCell(_orderSupervisor.GetOrderValueOutput<Enum>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.DateTime:
                    return new AlgoOrderMonitorCell<DateTime>(_orderSupervisor.GetOrderValueOutput<DateTime>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.NullableLong:
                    return new AlgoOrderMonitorNullableCell<long>(_orderSupervisor.GetOrderValueOutput<long?>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                case OrderEntityDataType.NullableBoolean:
                    return new AlgoOrderMonitorNullableCell<bool>(_orderSupervisor.GetOrderValueOutput<bool?>(row.OrderId, column.OrderEntityId), row, column, _cellComparisonManager);
                default:
                    throw ExceptionUtility.Create("Invalid entity data type: {0}.", dataType);
            }
        }

        private void unsubscribeCells()
        {
            // Covers every table row and every column in _columns.
            for (int rowIndex = 0; rowIndex < _dataTable.Rows.Count; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < _columns.Count; columnIndex++)
                {
	                unsubscribeCell(rowIndex, columnIndex);
                }
            }
        }

	    private void unsubscribeCell(int rowIndex, int columnIndex)
	    {
			AlgoOrderMonitorCellBase cell = _dataTable.Rows[rowIndex][columnIndex] as AlgoOrderMonitorCellBase;
			// DBNull and the empty cell are skipped, as is a cell already reporting it is
			// unsubscribed, so repeated calls do not unsubscribe twice.
			if (cell != null && cell.IsSubscribed)
			{
				cell.Unsubscribe();
			}
	    }

        /// <summary>
        /// Fixed id reserved for the collapse/expand column; its string form is that column's key
        /// in the DataTable.
        /// </summary>
        private static readonly OrderEntityId COLLAPSE_EXPAND_COLUMN_ID = new OrderEntityId(new Guid("E758D061-6243-42AB-87D2-216259B02868"));
    }
}
