using System;
using System.Collections;

namespace QUAREVIA.Framework.Core.MetricsContract
{
	public enum MetricType
	{
		/// <summary>
		/// Members take implicit values 0 to 3. Inserting or reordering members changes the number
		/// behind existing names.
		/// </summary>
		ApplicationStart,
		WindowOpened,
		OrderPlaced,
		Latency
	}

	public enum MetricUnit
	{
		Count,
		Milliseconds,
		Bytes
	}

	/// <summary>
	/// All three properties are get-only, set once in the constructor.
	/// </summary>
	public class MetricReporterEventArgs : EventArgs
	{
		public MetricReporterEventArgs(double value, string key, MetricType metricType)
		{
			Value = value;
			Key = key;
			MetricType = metricType;
		}

		public double Value { get; }
		public string Key { get; }
		public MetricType MetricType { get; }
	}

	public interface IMetricReporter
	{
		bool Enabled { get; set; }
		MetricUnit MetricUnit { get; set; }
		void Report();
		void Report(double val);
		void Report(string key);
		void Report(double val, string key);
		void ReportBegin(object obj);
		void ReportEnd(object obj);
		void CancelBegin(object obj);
		void CollectMetrics();
		event EventHandler<MetricReporterEventArgs> MetricReported;
		event EventHandler MetricCollected;
	}

	public interface IMetricManager
	{
		event EventHandler ConfigurationUpdated;
		/// <summary>
		/// Both arguments are non-generic IEnumerable, so their element types are not checked at
		/// compile time.
		/// </summary>
		void Configure(IEnumerable systemMetrics, IEnumerable systemSinks);
		IMetricReporter GetReporter(MetricType metricId);
	}
}
