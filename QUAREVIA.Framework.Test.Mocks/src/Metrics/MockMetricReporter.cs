/*
 * A reporter handed out by MetricManagerMockImpl that forwards each Report call to its manager,
 * which raises OnReportOccured. The numeric overloads also raise this reporter's own
 * MetricReported event. It is always enabled, and the begin, end and cancel calls do nothing.
 * CollectMetrics only raises MetricCollected, so tests observe behaviour through events alone.
 */
using System;
using QUAREVIA.Framework.Core.MetricsContract;
using QUAREVIA.Framework.Core.Components;
using System.Diagnostics.CodeAnalysis;

namespace QUAREVIA.Framework.Test.Mocks.Metrics
{
  [ExcludeFromCodeCoverage]
  public class MockMetricReporter : IMetricReporter
  {
    private MetricManagerMockImpl _manager;
    private MetricType _metricType;
    private MetricUnit _metricUnit;

    public MockMetricReporter(MetricManagerMockImpl manager, MetricType metricType)
    {
      _manager = manager;
      _metricType = metricType;
    }

    #region IMetricReporter Members

    public bool Enabled
    {
      get
      {
        return true;
      }
      set
      {
        //Do nothing
      }
    }

    public void Report()
    {
      _manager.FireReportingEvent(_metricType);

      // A report without a value counts as one occurrence, so MetricReported carries 1 and an
      // empty key.
      onMetricReported(1, string.Empty);
    }

    public void Report(double val)
    {
      _manager.FireReportingEvent(_metricType, val);

      onMetricReported(val, string.Empty);
    }

    public void Report(string key)
    {
      // This overload raises only the manager event, so subscribers to MetricReported see nothing
      // for key-only reports.
      _manager.FireReportingEvent(_metricType, key);
    }

    public void Report(double val, string key)
    {
      _manager.FireReportingEvent(_metricType, val, key);

      onMetricReported(val, key);
    }

    public void CancelBegin(object obj)
    {
    }

    public void ReportBegin(object obj)
    {
    }

    public void ReportEnd(object obj)
    {
    }

    public event EventHandler<MetricReporterEventArgs> MetricReported;

    private void onMetricReported(double value, string key)
    {
      if (MetricReported != null)
        MetricReported(this, new MetricReporterEventArgs(value, key, _metricType));
    }

    public event EventHandler MetricCollected;

    public MetricUnit MetricUnit
    {
      get { return _metricUnit; }
      set { _metricUnit = value; }
    }

    public void CollectMetrics() 
    {
        if (MetricCollected != null)
            MetricCollected(this, EventArgs.Empty);
    }
    #endregion
  }
}
