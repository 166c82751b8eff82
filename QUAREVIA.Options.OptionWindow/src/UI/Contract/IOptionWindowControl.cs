using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Options.OptionWindow.Controller.Contract;

namespace QUAREVIA.Options.OptionWindow.UI.Contract
{
    /// <summary>
    /// Represents an option window control.
    /// </summary>
    public interface IOptionWindowControl : IArchiveSerializable
    {
        /// <summary>
        /// Called when focused cell changes.
        /// </summary>
        event EventHandler<FocusedCellChangedEventArgs> FocusedCellChanged;

        /// <summary>
        /// Called when cell visibility changes.
        /// </summary>
        event EventHandler<EventArgs> CellVisibilityChanged;

        /// <summary>
        /// Called when symbol entered.
        /// </summary>
        event EventHandler<SymbolEnteredEventArgs> SymbolEntered;

        /// <summary>
        /// Called when layout is changed.
        /// </summary>
        event EventHandler<EventArgs> LayoutChanged;

        /// <summary>
        /// Called when remove column is requested.
        /// </summary>
        event EventHandler<DataEventArgs<IEnumerable<IOptionWindowColumn>>> ColumnsRemovalRequested;

        /// <summary>
        /// Called when context menu is requested.
        /// </summary>
        event EventHandler<ContextMenuRequestedEventArgs> ContextMenuRequested;

        /// <summary>
        /// Called when command execution is requested.
        /// </summary>
        event EventHandler<CommandExecutionRequestedEventArgs> CommandExecutionRequested;

        /// <summary>
        /// Attaches data source.
        /// </summary>
        /// <param name="dataSource"> Data source. </param>
        void AttachDataSource(IOptionWindowDataSource dataSource);

        /// <summary>
        /// Shows symbol entry control.
        /// </summary>
        /// <param name="initialText"> Initial text for the contol. </param>
        void ShowSymbolEntryControl(string initialText);
        
        /// <summary>
        /// Whether column is visible.
        /// </summary>
        /// <param name="dataSourceColumnIndex"> Data source column index. </param>
        /// <returns> Whether column is visible. </returns>
        bool IsColumnVisible(int dataSourceColumnIndex);

        /// <summary>
        /// Whether row is visible.
        /// </summary>
        /// <param name="dataSourceRowIndex"> Data source row index. </param>
        /// <returns> Whether row is visible. </returns>
        bool IsRowVisible(int dataSourceRowIndex);

        /// <summary>
        /// Refresh.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Synchronize.
        /// </summary>
        void Synchronize();

        /// <summary>
        /// Gets focused column index.
        /// </summary>
        /// <returns> Focused column index. </returns>
        int GetFocusedColumnIndex();

        /// <summary>
        /// Gets focused row index.
        /// </summary>
        /// <returns> Focused row index. </returns>
        int GetFocusedRowIndex();

        /// <summary>
        /// Sets focused row index.
        /// </summary>
        /// <param name="dataSourceRowIndex"> Data source row index. </param>
        void SetFocusedRowIndex(int dataSourceRowIndex);

        /// <summary>
        /// Gets top row index.
        /// </summary>
        /// <returns> Top row index. </returns>
        int GetTopRowIndex();

        /// <summary>
        /// Sets top row index.
        /// </summary>
        /// <param name="dataSourceRowIndex"> Data source row index. </param>
        void SetTopRowIndex(int dataSourceRowIndex);

        /// <summary>
        /// Centers row.
        /// </summary>
        /// <param name="dataSourceRowIndex"> Data source row index. </param>
        void CenterRow(int dataSourceRowIndex);

        /// <summary>
        /// Gets ordered row indices.
        /// </summary>
        /// <returns> Ordered row indices. </returns>
        IEnumerable<int> GetOrderedRowIndices();

        /// <summary>
        /// Gets ordered column indices.
        /// </summary>
        /// <returns> Ordered column indices. </returns>
        IEnumerable<int> GetOrderedColumnIndices();

        /// <summary>
        /// Scroll to left.
        /// </summary>
        void ScrollToLeft();

        /// <summary>
        /// Move strike band.
        /// </summary>
        /// <param name="position"> Position. </param>
        void MoveStrikeBand(ItemRelativePosition position);
    }
}
