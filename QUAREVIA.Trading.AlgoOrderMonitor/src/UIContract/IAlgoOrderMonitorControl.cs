using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.UI.LegacyTradingControlsContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.UIContract
{
    /// <summary>
    /// View contract for the algo order monitor grid. Rows and columns in its events and results
    /// are identified by their index in the data source.
    /// </summary>
    public interface IAlgoOrderMonitorControl : IArchiveSerializable
    {
        bool IsLastRowVisible { get; }
        void AttachDataSource(IAlgoOrderMonitorDataSource dataSource);
        void EnableOrderFilter(bool isEnabled);
        void SetFilterData(OrderFilterData orderFilterData);
        OrderFilterData GetFilterData();
        void SetSymbols(IEnumerable<string> symbols);
        ColumnSortingData GetColumnSortingData();
        int? GetFocusedRowIndex();
        int GetVisibleRowsCount();
        void BeginDataUpdate();
        void EndDataUpdate();
        void Synchronize();
        void Refresh();

        event EventHandler<EventArgs> AddColumnDialogOpeningRequested;
        event EventHandler<ChartOpeningForTcaColumnRequestedEventArgs> ChartOpeningForTcaColumnRequested;
        event EventHandler<ChartOpeningForAllTcaColumnsRequestedEventArgs> ChartOpeningForAllTcaColumnsRequested;
        event EventHandler<ClientOrderIdToClipboardCopyingRequestedEventArgs> ClientOrderIdToClipboardCopyingRequested;
        event EventHandler<GatewayAccountIdToClipboardCopyingRequestedEventArgs> GatewayAccountIdToClipboardCopyingRequested;
        event EventHandler<DataEventArgs<int>> ColumnRemovalRequested;
        event EventHandler<EventArgs> FocusedRowChanged;
        event EventHandler<EventArgs> FilterDataChanged;
        event EventHandler<RowDraggingStartedEventArgs> RowDraggingStarted;
        event EventHandler<EventArgs> VisibleRowsChanged;
        event EventHandler<EventArgs> ColumnSortingDataChanged;
        event EventHandler<EventArgs> LayoutChanged;
        event EventHandler<DataEventArgs<IAlgoOrderMonitorRow>> ExpandCollapseRowStateChanged;
    }

    /// <summary>
    /// Both values are set only in the constructor. ToString joins them with a space, so index 2
    /// gives "2 " followed by the direction's name.
    /// </summary>
    public sealed class ColumnSortingData
    {
        public ColumnSortingData(int dataSourceColumnIndex, SortingDirection columnSortingDirection)
        {
            DataSourceColumnIndex = dataSourceColumnIndex;
            ColumnSortingDirection = columnSortingDirection;
        }

        public int DataSourceColumnIndex { get; private set; }
        public SortingDirection ColumnSortingDirection { get; private set; }

        public override string ToString() => DataSourceColumnIndex + " " + ColumnSortingDirection;
    }

    /// <summary>
    /// Base for the events that concern one row, which is identified by its index in the data
    /// source.
    /// </summary>
    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(int dataSourceRowIndex)
        {
            DataSourceRowIndex = dataSourceRowIndex;
        }

        public int DataSourceRowIndex { get; private set; }
    }

    public sealed class ChartOpeningForTcaColumnRequestedEventArgs : RowEventArgs
    {
        /// <summary>
        /// Besides the row, this names the single TCA column whose chart is requested.
        /// </summary>
        public ChartOpeningForTcaColumnRequestedEventArgs(int dataSourceRowIndex, int dataSourceColumnIndex) : base(dataSourceRowIndex)
        {
            DataSourceColumnIndex = dataSourceColumnIndex;
        }

        public int DataSourceColumnIndex { get; private set; }
    }

    public sealed class ChartOpeningForAllTcaColumnsRequestedEventArgs : RowEventArgs
    {
        /// <summary>
        /// Carries no column, because the request covers every TCA column of the row.
        /// </summary>
        public ChartOpeningForAllTcaColumnsRequestedEventArgs(int dataSourceRowIndex) : base(dataSourceRowIndex) { }
    }

    public sealed class ClientOrderIdToClipboardCopyingRequestedEventArgs : RowEventArgs
    {
        public ClientOrderIdToClipboardCopyingRequestedEventArgs(int dataSourceRowIndex) : base(dataSourceRowIndex) { }
    }

    public sealed class GatewayAccountIdToClipboardCopyingRequestedEventArgs : RowEventArgs
    {
        public GatewayAccountIdToClipboardCopyingRequestedEventArgs(int dataSourceRowIndex) : base(dataSourceRowIndex) { }
    }
}

namespace QUAREVIA.Trading.UI.LegacyTradingControlsContract
{
    /// <summary>
    /// This sits in another namespace and does not derive from RowEventArgs. Its row index is still
    /// the data-source index.
    /// </summary>
    public sealed class RowDraggingStartedEventArgs : EventArgs
    {
        public RowDraggingStartedEventArgs(int dataSourceRowIndex)
        {
            DataSourceRowIndex = dataSourceRowIndex;
        }

        public int DataSourceRowIndex { get; private set; }
    }
}
