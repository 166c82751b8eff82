using System.Drawing;
using QUAREVIA.Monitor.Service.MonitorControllerContract;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource.Cells;

namespace QUAREVIA.Monitor.Service.MonitorController.PortfolioMonitor.DataSource.Cells
{
	/// <summary>
	/// Shared state of a portfolio monitor cell. Column, row, indicator data and comparison manager
	/// are fixed at construction, while histogram, heatmap and colors can change afterwards.
	/// </summary>
	internal abstract class CellBase
	{
		protected CellBase(IPortfolioMonitorColumn column, IPortfolioMonitorRow row, IndicatorData indicatorData, ICellComparisonManager cellComparisonManager)
		{
			Column = column;
			Row = row;
			IndicatorData = indicatorData;
			CellComparisonManager = cellComparisonManager;
		}

		public IPortfolioMonitorColumn Column { get; }
		public IPortfolioMonitorRow Row { get; }
		public IndicatorData IndicatorData { get; }
		public ICellComparisonManager CellComparisonManager { get; }
		public double? HistogramValue { get; set; }
		public double? HeatmapValue { get; set; }
		public Color ForeColor { get; private set; }
		public Color BackColor { get; private set; }

		/// <summary>
		/// This is the only way to change the colors from outside, and both are replaced in the
		/// same call.
		/// </summary>
		public void SetVisualizationColors(Color foreColor, Color backColor)
		{
			ForeColor = foreColor;
			BackColor = backColor;
		}
	}
}
