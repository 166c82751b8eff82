using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.UIContract;
using QUAREVIA.Trading.UI.LegacyTradingControlsContract;
using OrderFilterData = QUAREVIA.Trading.AlgoOrderMonitor.Domain.OrderFilterData;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Example
{
    /// <summary>
    /// WinForms grid with symbol and status filters. The control holds the filter and sort state
    /// itself and reports changes to the controller through events.
    /// </summary>
    public sealed class AlgoOrderMonitorControl : UserControl, IAlgoOrderMonitorControl
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private readonly ComboBox _symbolComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Left };
        /// <summary>
        /// Lists every OrderStatus value, so SelectedItem can always be cast back to OrderStatus in
        /// GetFilterData.
        /// </summary>
        private readonly ComboBox _statusComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Left, DataSource = Enum.GetValues(typeof(OrderStatus)) };
        private IAlgoOrderMonitorDataSource _dataSource;
        private AccountCollection _accountCollection = AccountCollection.AllAccounts;
        private ColumnSortingData _columnSortingData;
        private bool _isFilterUpdating;

        public AlgoOrderMonitorControl()
        {
            // Docking runs in reverse order of addition. The panel, added last, takes the top
            // before the grid fills what is left. Inside the panel, the symbol box docks left of
            // the status box.
            var filterPanel = new Panel { Dock = DockStyle.Top, Height = 24 };
            filterPanel.Controls.Add(_statusComboBox);
            filterPanel.Controls.Add(_symbolComboBox);
            Controls.Add(_grid);
            Controls.Add(filterPanel);
            // The empty entry means no symbol filter. SetFilterData maps a null symbol to it.
            _symbolComboBox.Items.Add(string.Empty);
            _symbolComboBox.SelectedIndexChanged += onFilterChanged;
            _statusComboBox.SelectedIndexChanged += onFilterChanged;
            _grid.ColumnHeaderMouseClick += onColumnHeaderMouseClick;
            _grid.CellContentClick += onCellClick;
            _grid.CellFormatting += onCellFormatting;
            _grid.CurrentCellChanged += (sender, e) => FocusedRowChanged?.Invoke(this, EventArgs.Empty);
            _grid.Scroll += (sender, e) => VisibleRowsChanged?.Invoke(this, EventArgs.Empty);
            _grid.ContextMenuStrip = new ContextMenuStrip();
            _grid.ContextMenuStrip.Items.Add("Copy Order Id", null, (sender, e) => raiseForFocusedRow(ClientOrderIdToClipboardCopyingRequested, index => new ClientOrderIdToClipboardCopyingRequestedEventArgs(index)));
            _grid.ContextMenuStrip.Items.Add("Copy Account Id", null, (sender, e) => raiseForFocusedRow(GatewayAccountIdToClipboardCopyingRequested, index => new GatewayAccountIdToClipboardCopyingRequestedEventArgs(index)));
        }

        public DataGridView Grid => _grid;
        public ComboBox SymbolComboBox => _symbolComboBox;
        public ComboBox StatusComboBox => _statusComboBox;

        /// <summary>
        /// True when there are no rows or when the last row is at least partly shown, since the
        /// count includes partial rows.
        /// </summary>
        public bool IsLastRowVisible => _grid.Rows.Count == 0 || _grid.FirstDisplayedScrollingRowIndex + _grid.DisplayedRowCount(true) >= _grid.Rows.Count;

        public void AttachDataSource(IAlgoOrderMonitorDataSource dataSource)
        {
            _dataSource = dataSource;
            _grid.DataSource = dataSource.DataTable;
        }

        public void EnableOrderFilter(bool isEnabled)
        {
            _symbolComboBox.Enabled = isEnabled;
            _statusComboBox.Enabled = isEnabled;
        }

        public void SetFilterData(OrderFilterData orderFilterData)
        {
            // This flag stops onFilterChanged from raising FilterDataChanged while the combos are
            // set from code.
            _isFilterUpdating = true;
            _accountCollection = orderFilterData.AccountCollection;
            string symbol = orderFilterData.Symbol ?? string.Empty;
            // An unknown symbol is added first so that SelectedItem can take it.
            if (!_symbolComboBox.Items.Contains(symbol))
                _symbolComboBox.Items.Add(symbol);
            _symbolComboBox.SelectedItem = symbol;
            _statusComboBox.SelectedItem = orderFilterData.OrderStatus;
            _isFilterUpdating = false;
        }

        public OrderFilterData GetFilterData()
        {
            // The symbol is an empty string when there is no filter, never null once selected.
            return new OrderFilterData(_accountCollection, (string)_symbolComboBox.SelectedItem, null, null, (OrderStatus)_statusComboBox.SelectedItem);
        }

        public void SetSymbols(IEnumerable<string> symbols)
        {
            // Only adds symbols, never removes them. Symbols already listed are skipped.
            foreach (string symbol in symbols.Where(symbol => !_symbolComboBox.Items.Contains(symbol)))
                _symbolComboBox.Items.Add(symbol);
        }

        public ColumnSortingData GetColumnSortingData() => _columnSortingData;

        /// <summary>
        /// Returns the row's index in the DataTable, which differs from the grid index whenever the
        /// view is sorted.
        /// </summary>
        public int? GetFocusedRowIndex() => _grid.CurrentRow == null ? (int?)null : dataSourceRowIndex(_grid.CurrentRow.Index);

        public int GetVisibleRowsCount() => _grid.DisplayedRowCount(true);

        public void BeginDataUpdate()
        {
            // The grid is unbound and the view sort cleared for the update. Synchronize rebinds
            // and reapplies the sort; EndDataUpdate does nothing, so Synchronize must follow.
            _grid.DataSource = null;
            _dataSource.DataTable.DefaultView.Sort = string.Empty;
        }

        public void EndDataUpdate() { }

        public void Synchronize()
        {
            _grid.DataSource = _dataSource.DataTable;

            List<IAlgoOrderMonitorColumn> columns = _dataSource.Columns.ToList();
            foreach (DataGridViewColumn gridColumn in _grid.Columns)
            {
                // Grid columns are matched to data-source columns by key through DataPropertyName.
                // The header text, sortability and sort glyph all come from the match.
                int columnIndex = columns.FindIndex(column => column.Key == gridColumn.DataPropertyName);
                gridColumn.HeaderText = columns[columnIndex].LongCaption;
                // Programmatic mode means a header click does not sort the grid itself; the click
                // handler only records the choice.
                gridColumn.SortMode = columns[columnIndex].IsSortable ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
                gridColumn.HeaderCell.SortGlyphDirection = _columnSortingData == null || _columnSortingData.DataSourceColumnIndex != columnIndex ? SortOrder.None
                    : _columnSortingData.ColumnSortingDirection == SortingDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
            }

            if (_columnSortingData != null)
            {
                // The sort is reapplied here because rebinding the DataSource reset it.
                DataGridViewColumn sortedColumn = _grid.Columns.Cast<DataGridViewColumn>().Single(column => column.DataPropertyName == columns[_columnSortingData.DataSourceColumnIndex].Key);
                _grid.Sort(sortedColumn, _columnSortingData.ColumnSortingDirection == SortingDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
            }
        }

        public override void Refresh()
        {
            _grid.Invalidate();
            base.Refresh();
        }

        public void Serialize(IBitWriter archive)
        {
            // Writes two nullable ints, the column index and then the direction. Both are null
            // when there is no sort. Deserialize reads them in the same order.
            ArchiveUtils.WriteNullableInt32(archive, _columnSortingData?.DataSourceColumnIndex);
            ArchiveUtils.WriteNullableInt32(archive, (int?)_columnSortingData?.ColumnSortingDirection);
        }

        public void Deserialize(IBitReader archive)
        {
            int? columnIndex = ArchiveUtils.ReadNullableInt32(archive);
            int? sortingDirection = ArchiveUtils.ReadNullableInt32(archive);
            // A null column index restores the unsorted state.
            _columnSortingData = columnIndex == null ? null : new ColumnSortingData(columnIndex.Value, (SortingDirection)sortingDirection.Value);
        }

        public event EventHandler<EventArgs> AddColumnDialogOpeningRequested;
        public event EventHandler<ChartOpeningForTcaColumnRequestedEventArgs> ChartOpeningForTcaColumnRequested;
        public event EventHandler<ChartOpeningForAllTcaColumnsRequestedEventArgs> ChartOpeningForAllTcaColumnsRequested;
        public event EventHandler<ClientOrderIdToClipboardCopyingRequestedEventArgs> ClientOrderIdToClipboardCopyingRequested;
        public event EventHandler<GatewayAccountIdToClipboardCopyingRequestedEventArgs> GatewayAccountIdToClipboardCopyingRequested;
        public event EventHandler<DataEventArgs<int>> ColumnRemovalRequested;
        public event EventHandler<EventArgs> FocusedRowChanged;
        public event EventHandler<EventArgs> FilterDataChanged;
        public event EventHandler<RowDraggingStartedEventArgs> RowDraggingStarted;
        public event EventHandler<EventArgs> VisibleRowsChanged;
        public event EventHandler<EventArgs> ColumnSortingDataChanged;
        public event EventHandler<EventArgs> LayoutChanged;
        public event EventHandler<DataEventArgs<IAlgoOrderMonitorRow>> ExpandCollapseRowStateChanged;

        private void onFilterChanged(object sender, EventArgs e)
        {
            // Not raised during SetFilterData, or while either combo has no selection.
            if (!_isFilterUpdating && _symbolComboBox.SelectedItem != null && _statusComboBox.SelectedItem != null)
                FilterDataChanged?.Invoke(this, EventArgs.Empty);
        }

        private void onColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn gridColumn = _grid.Columns[e.ColumnIndex];
            if (gridColumn.SortMode == DataGridViewColumnSortMode.NotSortable)
                return;

            int columnIndex = _dataSource.Columns.ToList().FindIndex(column => column.Key == gridColumn.DataPropertyName);
            // Toggles the direction: the same column sorted ascending becomes descending, and
            // anything else becomes ascending. For example, clicking A gives ascending, clicking A
            // again gives descending, a third click gives ascending, and clicking B gives
            // ascending.
            SortingDirection sortingDirection = _columnSortingData != null && _columnSortingData.DataSourceColumnIndex == columnIndex
                && _columnSortingData.ColumnSortingDirection == SortingDirection.Ascending ? SortingDirection.Descending : SortingDirection.Ascending;
            _columnSortingData = new ColumnSortingData(columnIndex, sortingDirection);
            // Only the recorded sort changes here. The grid is not re-sorted until Synchronize
            // runs.
            ColumnSortingDataChanged?.Invoke(this, EventArgs.Empty);
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        private void onCellClick(object sender, DataGridViewCellEventArgs e)
        {
            int columnIndex = _dataSource.Columns.ToList().FindIndex(column => column.Key == _grid.Columns[e.ColumnIndex].DataPropertyName);
            // Header clicks arrive with row index -1 and give no row.
            IAlgoOrderMonitorRow row = e.RowIndex < 0 ? null : _dataSource.Rows.ElementAt(dataSourceRowIndex(e.RowIndex));
            if (row != null && row.CanHaveChildRows && _dataSource.IsCollapseExpandColumn(columnIndex))
                ExpandCollapseRowStateChanged?.Invoke(this, new DataEventArgs<IAlgoOrderMonitorRow>(row));
        }

        private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Cells holding IAlgoOrderMonitorCell show their Text, on a yellow background while
            // HasNewData is set. Other values keep the default formatting.
            var cell = e.Value as IAlgoOrderMonitorCell;
            if (cell == null)
                return;
            e.Value = cell.Text;
            e.FormattingApplied = true;
            if (cell.HasNewData)
                e.CellStyle.BackColor = Color.Yellow;
        }

        /// <summary>
        /// Maps through the bound DataRowView, so the grid must be bound to this DataTable.
        /// </summary>
        private int dataSourceRowIndex(int gridRowIndex) => _dataSource.DataTable.Rows.IndexOf(((DataRowView)_grid.Rows[gridRowIndex].DataBoundItem).Row);

        /// <summary>
        /// Nothing is raised when there is no current row.
        /// </summary>
        private void raiseForFocusedRow<T>(EventHandler<T> handler, Func<int, T> createEventArgs) where T : EventArgs
        {
            int? rowIndex = GetFocusedRowIndex();
            if (rowIndex != null)
                handler?.Invoke(this, createEventArgs(rowIndex.Value));
        }
    }
}
