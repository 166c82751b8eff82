/*
 * Abstract base for portfolio monitor cells whose content is a nullable double, linking them to
 * the numeric-cell and visual-parameters contracts. The explicit interface members forward to
 * inherited HistogramValue, HeatmapValue and SetVisualizationColors members, and ToDrawText
 * consults the column's visual-parameters context.
 */
using System.Drawing;
using QUAREVIA.Market.Service.VisualParametersContract;
using QUAREVIA.Market.Service.VisualParametersContract.Histogram;
using QUAREVIA.Monitor.Service.MonitorControllerContract;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource.Cells;

namespace QUAREVIA.Monitor.Service.MonitorController.PortfolioMonitor.DataSource.Cells
{
    internal abstract class NumericCell : CellBase, INumericCell<double>, IVisualParametersCell
    {
        #region Constructors

        protected NumericCell(IPortfolioMonitorColumn column, IPortfolioMonitorRow row, IndicatorData indicatorData, ICellComparisonManager cellComparisonManager)
            : base(column, row, indicatorData, cellComparisonManager)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Supplied by each concrete cell; null means the cell has no number.
        /// </summary>
        public abstract double? Value { get; }

        double? INumericCell<double>.HistogramValue
        {
            get => HistogramValue;
            set => HistogramValue = value;
        }

        double? INumericCell<double>.HeatmapValue
        {
            get => HeatmapValue;
            set => HeatmapValue = value;
        }

        object IVisualParametersCell.MatchableValue
        {
            // A null Value boxes to a null object rather than a boxed double.
            get => Value;
        }

        void IVisualParametersCell.SetVisualizationColors(Color foreColor, Color backColor)
        {
            SetVisualizationColors(foreColor, backColor);
        }

        #endregion

        public bool ToDrawText
        {
            get
            {
                // Text is drawn whenever the column has no context; otherwise the histogram
                // parameters decide. The casts throw if Column or its context lacks the expected
                // interface.
                return ((IVisualParametersContextProvider)Column).Context == null || HistogramGroup.IsHistogramAllowDrawText(((IVisualParametersContext)((IVisualParametersContextProvider)Column).Context).Parameters.Histogram);
            }
        }
    }
}
