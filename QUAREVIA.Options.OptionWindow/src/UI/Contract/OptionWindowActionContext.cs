using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Options.OptionWindow.Controller.Contract;

namespace QUAREVIA.Options.OptionWindow.UI.Contract
{
    public sealed class OptionWindowActionContext
    {
        /// <summary>
        /// Context with area Empty and no band, column or row. Consumers must expect these members
        /// to be null.
        /// </summary>
        public static readonly OptionWindowActionContext Empty = new OptionWindowActionContext(OptionWindowAreaType.Empty, null, null, null);

        public OptionWindowActionContext(OptionWindowAreaType areaType, IOptionWindowBand band, IOptionWindowColumn column, IOptionWindowRow row)
        {
            AreaType = areaType;
            Band = band;
            Column = column;
            Row = row;
        }

        public OptionWindowAreaType AreaType { get; private set; }
        public IOptionWindowBand Band { get; private set; }
        public IOptionWindowColumn Column { get; private set; }
        public IOptionWindowRow Row { get; private set; }
    }

    public sealed class OptionWindowContextMenuItemData
    {
        public OptionWindowContextMenuItemData(OptionWindowCommand command)
        {
            Command = command;
        }

        public OptionWindowCommand Command { get; private set; }
    }

    public sealed class OptionWindowContextMenuData
    {
        public static readonly OptionWindowContextMenuData Empty = new OptionWindowContextMenuData();

        /// <summary>
        /// Each group is copied into its own list here, so deferred sequences are evaluated once
        /// and later changes to the caller's collections are not seen. Empty has no groups at all.
        /// </summary>
        public OptionWindowContextMenuData(params IEnumerable<OptionWindowContextMenuItemData>[] itemGroups)
        {
            ItemGroups = itemGroups.Select(group => group.ToList()).ToList();
        }

        /// <summary>
        /// The menu manager shows one separator between each pair of groups.
        /// </summary>
        public IEnumerable<IEnumerable<OptionWindowContextMenuItemData>> ItemGroups { get; private set; }
    }

    public sealed class SymbolEnteredEventArgs : EventArgs
    {
        public SymbolEnteredEventArgs(string symbol, int? adjacentStrikesCount)
        {
            Symbol = symbol;
            AdjacentStrikesCount = adjacentStrikesCount;
        }

        public string Symbol { get; private set; }
        public int? AdjacentStrikesCount { get; private set; }
    }

    public sealed class FocusedCellChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the current and the previous focus, so handlers can tell which cell lost focus.
        /// </summary>
        public FocusedCellChangedEventArgs(int focusedRowIndex, int focusedColumnIndex, int previousFocusedRowIndex, int previousFocusedColumnIndex)
        {
            FocusedRowIndex = focusedRowIndex;
            FocusedColumnIndex = focusedColumnIndex;
            PreviousFocusedRowIndex = previousFocusedRowIndex;
            PreviousFocusedColumnIndex = previousFocusedColumnIndex;
        }

        public int FocusedRowIndex { get; private set; }
        public int FocusedColumnIndex { get; private set; }
        public int PreviousFocusedRowIndex { get; private set; }
        public int PreviousFocusedColumnIndex { get; private set; }
    }

    public sealed class ContextMenuRequestedEventArgs : EventArgs
    {
        public ContextMenuRequestedEventArgs(OptionWindowActionContext actionContext)
        {
            ActionContext = actionContext;
        }

        public OptionWindowActionContext ActionContext { get; private set; }
        /// <summary>
        /// The only settable member. A handler fills it in after inspecting ActionContext, and the
        /// raiser then reads it back.
        /// </summary>
        public OptionWindowContextMenuData ContextMenuData { get; set; }
    }

    public sealed class CommandExecutionRequestedEventArgs : EventArgs
    {
        public CommandExecutionRequestedEventArgs(OptionWindowCommand command, OptionWindowActionContext context)
        {
            Command = command;
            Context = context;
        }

        public OptionWindowCommand Command { get; private set; }
        public OptionWindowActionContext Context { get; private set; }
    }
}
