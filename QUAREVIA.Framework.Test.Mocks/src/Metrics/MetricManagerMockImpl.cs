/*
 * A test double for the metric manager that turns every metric report into an event tests can
 * subscribe to. GetReporter creates a MockMetricReporter bound to this manager the first time a
 * metric type is requested. Later calls get the cached instance, so all callers of one type share
 * a reporter. Reporters call back into FireReportingEvent, which raises OnReportOccured with the
 * type and the reported values. Configure ignores its arguments and only raises
 * ConfigurationUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUAREVIA.Framework.Core.MetricsContract;
using QUAREVIA.Framework.Core.ComponentsContract;
using Components = QUAREVIA.Framework.Core.Components;
using System.Diagnostics.CodeAnalysis;

namespace QUAREVIA.Framework.Test.Mocks.Metrics
{
  [ExcludeFromCodeCoverage]
  public sealed class MetricManagerMockImpl : IMetricManager
  {
    [ExcludeFromCodeCoverage]
    public class ReportArguments : EventArgs
    {
      private readonly MetricType _metricType;
      /// <summary>
      /// Holds whatever the reporter passed: an empty array from Report(), one double from
      /// Report(val), or a double and a key from Report(val, key).
      /// </summary>
      private readonly object[] _params;

      public ReportArguments(MetricType metricType, params object[] parameters)
      {
        _metricType = metricType;
        _params = parameters;
      }

      public object[] Parameters
      {
        get { return _params; }
      }

      public MetricType MetricType
      {
        get { return _metricType; }
      }
    }

    public event EventHandler<ReportArguments> OnReportOccured;

    public void FireReportingEvent(MetricType type, params object[] parameters)
    {
      if (OnReportOccured != null)
        OnReportOccured(this, new ReportArguments(type, parameters));
    }

    public event EventHandler ConfigurationUpdated;

    public void Configure(IEnumerable systemMetrics, IEnumerable systemSinks)
    {
      if (ConfigurationUpdated != null)
        ConfigurationUpdated(this, EventArgs.Empty);
    }

    private IDictionary<MetricType, IMetricReporter> _reportersByMetricType = new Dictionary<MetricType, IMetricReporter>();

    public IMetricReporter GetReporter(MetricType metricId)
    {
      IMetricReporter result;
      if (_reportersByMetricType.TryGetValue(metricId, out result) == false)
      {
        result = new MockMetricReporter(this, metricId);
        _reportersByMetricType.Add(metricId, result);
      }
      return result;
    }
  }
}
