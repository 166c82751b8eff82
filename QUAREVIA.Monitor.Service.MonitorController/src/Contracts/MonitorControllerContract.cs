namespace QUAREVIA.Monitor.Service.MonitorControllerContract
{
	public class IndicatorData
	{
	}
}

namespace QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource
{
	public interface IPortfolioMonitorColumn
	{
	}

	public interface IPortfolioMonitorRow
	{
	}
}

namespace QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource.Cells
{
	public interface ICellComparisonManager
	{
	}

	/// <summary>
	/// T is a value type, so each value can be absent as null. Value is read-only, while the
	/// histogram and heatmap values are settable.
	/// </summary>
	public interface INumericCell<T> where T : struct
	{
		T? Value { get; }
		T? HistogramValue { get; set; }
		T? HeatmapValue { get; set; }
	}
}
