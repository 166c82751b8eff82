using System.Drawing;
using QUAREVIA.Market.Service.VisualParametersContract.Histogram;

namespace QUAREVIA.Market.Service.VisualParametersContract.Histogram
{
	public class HistogramParameters
	{
		public bool IsEnabled { get; set; }
		public bool ShowText { get; set; }
	}

	public static class HistogramGroup
	{
		/// <summary>
		/// Text is allowed when the histogram is off, or when it is on with ShowText set. Only an
		/// enabled histogram without ShowText suppresses text.
		/// </summary>
		public static bool IsHistogramAllowDrawText(HistogramParameters histogram) => !histogram.IsEnabled || histogram.ShowText;
	}
}

namespace QUAREVIA.Market.Service.VisualParametersContract
{
	public class VisualParameters
	{
		/// <summary>
		/// Starts with a default instance, so Histogram is non-null unless null is assigned.
		/// </summary>
		public HistogramParameters Histogram { get; set; } = new HistogramParameters();
	}

	public interface IVisualParametersContext
	{
		VisualParameters Parameters { get; }
	}

	public interface IVisualParametersContextProvider
	{
		object Context { get; }
	}

	public interface IVisualParametersCell
	{
		object MatchableValue { get; }
		void SetVisualizationColors(Color foreColor, Color backColor);
	}
}
