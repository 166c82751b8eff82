using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Service.EnablementsContract;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
    /// <summary>
    /// Base for the grid cells. It caches the output's formatted text, so the grid reads Text
    /// without asking the output again until Refresh runs.
    /// </summary>
    internal abstract class AlgoOrderMonitorCellBase : IAlgoOrderMonitorCell, IComparable
    {
        private readonly IOrderValueOutput _output;
        private readonly AlgoOrderMonitorCellComparisonManager _comparisonManager;
        private bool _isFilled;

        protected AlgoOrderMonitorCellBase(IOrderValueOutput output, AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column,
            AlgoOrderMonitorCellComparisonManager comparisonManager)
        {
            _output = output;
            Row = row;
            Column = column;
            _comparisonManager = comparisonManager;
            Text = string.Empty;
        }

        public AlgoOrderMonitorRow Row { get; private set; }
        public AlgoOrderMonitorColumn Column { get; private set; }
        public string Text { get; private set; }
        public bool HasNewData { get; private set; }
        public bool IsSubscribed { get; private set; }
        public bool IsDataRequestInProgress => _output.State == ValueRequestState.Requested;
        public abstract object Value { get; }

        /// <summary>
        /// Refresh runs right after subscribing so Text shows the current state at once. It is
        /// empty while the output is not yet Available.
        /// </summary>
        public void Subscribe()
        {
            _output.Subscribe();
            IsSubscribed = true;
            Refresh();
        }

        public void Unsubscribe()
        {
            _output.Unsubscribe();
            IsSubscribed = false;
        }

        public void Refresh()
        {
            string text = _output.State == ValueRequestState.Available ? _output.GetFormattedValue() : string.Empty;
            // The first Refresh never reports new data, because _isFilled is still false. After
            // that, HasNewData is set only when the formatted text differs from the cached text.
            HasNewData = _isFilled && text != Text;
            _isFilled = true;
            Text = text;
        }

        /// <summary>
        /// obj must be another AlgoOrderMonitorCellBase. Any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => _comparisonManager.Compare(this, (AlgoOrderMonitorCellBase)obj);

        public override string ToString() => Text;
    }

    internal sealed class AlgoOrderMonitorCell<T> : AlgoOrderMonitorCellBase
    {
        private readonly IOrderValueOutput<T> _output;

        public AlgoOrderMonitorCell(IOrderValueOutput<T> output, AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column,
            AlgoOrderMonitorCellComparisonManager comparisonManager) : base(output, row, column, comparisonManager) { _output = output; }

        public override object Value => _output.GetValue();
    }

    internal sealed class AlgoOrderMonitorNullableCell<T> : AlgoOrderMonitorCellBase where T : struct
    {
        private readonly IOrderValueOutput<T?> _output;

        public AlgoOrderMonitorNullableCell(IOrderValueOutput<T?> output, AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column,
            AlgoOrderMonitorCellComparisonManager comparisonManager) : base(output, row, column, comparisonManager) { _output = output; }

        public override object Value => _output.GetValue();
    }

    internal sealed class AlgoOrderMonitorEnumCell : AlgoOrderMonitorCellBase
    {
        private readonly IOrderValueOutput<Enum> _output;

        public AlgoOrderMonitorEnumCell(IOrderValueOutput<Enum> output, AlgoOrderMonitorRow row, AlgoOrderMonitorColumn column,
            AlgoOrderMonitorCellComparisonManager comparisonManager) : base(output, row, column, comparisonManager) { _output = output; }

        public override object Value => _output.GetValue();
    }

    internal sealed class AlgoOrderMonitorEmptyCell : IAlgoOrderMonitorCell
    {
        public string Text => string.Empty;
        public bool HasNewData => false;
        public override string ToString() => Text;
    }

    internal sealed class AlgoOrderMonitorCellComparisonManager
    {
        private readonly AlgoOrderMonitorDataSource _dataSource;
        private SortingDirection _sortingDirection;

        public AlgoOrderMonitorCellComparisonManager(AlgoOrderMonitorDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public void SetSortingDirection(SortingDirection sortingDirection)
        {
            _sortingDirection = sortingDirection;
        }

        /// <summary>
        /// Keeps child rows grouped under their root row. Cells under different roots compare by
        /// the root rows' values in the same column. Ties fall back to the roots' row indexes, so
        /// the order stays total.
        /// </summary>
        public int Compare(AlgoOrderMonitorCellBase x, AlgoOrderMonitorCellBase y)
        {
            var xRoot = (AlgoOrderMonitorRow)(x.Row.ParentRow ?? x.Row);
            var yRoot = (AlgoOrderMonitorRow)(y.Row.ParentRow ?? y.Row);
            if (xRoot != yRoot)
            {
                // Comparer<object>.Default sorts null first. It throws ArgumentException when
                // neither value implements IComparable.
                int result = Comparer<object>.Default.Compare(((AlgoOrderMonitorCellBase)_dataSource.GetCell(xRoot, x.Column)).Value,
                    ((AlgoOrderMonitorCellBase)_dataSource.GetCell(yRoot, y.Column)).Value);
                return result != 0 ? result : directed(_dataSource.GetRowIndex(xRoot).CompareTo(_dataSource.GetRowIndex(yRoot)));
            }

            // Both cells share a root. The root row precedes its children, and children keep their
            // row-index order. directed inverts both for Descending.
            if (x.Row == y.Row)
                return 0;
            if (x.Row == xRoot)
                return directed(-1);
            if (y.Row == yRoot)
                return directed(1);
            return directed(_dataSource.GetRowIndex(x.Row).CompareTo(_dataSource.GetRowIndex(y.Row)));
        }

        private int directed(int result) => _sortingDirection == SortingDirection.Descending ? -result : result;
    }

    internal static class AlgoOrderMonitorUtility
    {
        private const string TCA_ENABLEMENT_NAME = "TCA";

        /// <summary>
        /// Static entity types are always available. Every other type needs the "TCA" enablement.
        /// </summary>
        public static bool IsOrderEntityTypeEnabled(IEnablementProvider enablementProvider, OrderEntityType orderEntityType)
        {
            return orderEntityType.IsStatic || enablementProvider.IsEnabled(TCA_ENABLEMENT_NAME);
        }
    }
}
