using System;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.StudyEngineContract;

namespace QUAREVIA.Framework.Domain.Data.TimeSeries
{
    /// <summary>
    /// Bar length for a time series.
    /// </summary>
    public sealed class TimeInterval
    {
        private TimeInterval(TimeSpan length)
        {
            Length = length;
        }

        public TimeSpan Length { get; private set; }

        /// <summary>
        /// Whole minutes only, e.g. Minutely(5) gives a five-minute length.
        /// </summary>
        public static TimeInterval Minutely(int minutes) => new TimeInterval(TimeSpan.FromMinutes(minutes));
    }

    public sealed class Continuation
    {
        private Continuation(bool isContinuous)
        {
            IsContinuous = isContinuous;
        }

        public bool IsContinuous { get; private set; }

        public static Continuation NoContinuation() => new Continuation(false);
    }

    public sealed class RecalculationMode
    {
        private RecalculationMode(bool isEveryTick)
        {
            IsEveryTick = isEveryTick;
        }

        public bool IsEveryTick { get; private set; }

        public static RecalculationMode EveryTick() => new RecalculationMode(true);
    }

    /// <summary>
    /// Settings passed to CreateBarBuildSpecification to describe the bars a chart is built from.
    /// </summary>
    public sealed class TimeSeriesSpecification
    {
        public TimeInterval TimeInterval { get; set; }
        public Continuation Continuation { get; set; }
        public RecalculationMode RecalculationMode { get; set; }
    }
}

namespace QUAREVIA.Market.Service.StudyEngineContract
{
    /// <summary>
    /// Fixed identifiers, compared by value to select a study type when creating charts and adding
    /// studies.
    /// </summary>
    public static class StudyTypeId
    {
        public static readonly Guid BarStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0001");
        public static readonly Guid OrderFillsStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0002");
        public static readonly Guid OrderFillQtyStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0003");
        public static readonly Guid AggressiveFillQtyStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0004");
        public static readonly Guid PassiveFillQtyStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0005");
        public static readonly Guid OrderAverageFillPriceStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0006");
        public static readonly Guid TcaMetricStudyTypeId = new Guid("0B1E7A52-44A1-4F37-9C1F-2E1C6C0A0007");
    }

    public interface IStudyCurve { }

    public interface IStudyEngineObjectObserverRegister<T> { }

    public interface IBarBuildSpecification { }

    public interface IChartSpecification { }

    public interface IStudyParameter
    {
        string Value { get; set; }
    }

    public interface IStudyParameters
    {
        IStudyParameter this[string name] { get; }
    }

    /// <summary>
    /// Tag holds any caller object. Parameters are read as a snapshot and written back through
    /// ApplyParameters.
    /// </summary>
    public interface IStudy
    {
        Guid TypeId { get; }
        object Tag { get; set; }
        IStudyParameters GetParametersSnapshot();
        void ApplyParameters(IStudyParameters parameters);
    }

    public interface IStudyManager
    {
        string Symbol { get; }
        IStudy RootStudy { get; }
        IStudy AddStudy(IStudy parentStudy, Guid studyTypeId);
    }

    public interface IStudyFactory
    {
        IStudyEngineObjectObserverRegister<T> CreateStudyEngineObjectObserverRegister<T>();
        IBarBuildSpecification CreateBarBuildSpecification(TimeSeriesSpecification timeSeriesSpecification);
        IChartSpecification CreateChartSpecification(Guid studyTypeId, IBarBuildSpecification barBuildSpecification, string symbol);
        IStudyManager CreateStudyManager(IChartSpecification chartSpecification, string symbol, IStudyEngineObjectObserverRegister<IStudyCurve> curveObserverRegister);
    }
}

namespace QUAREVIA.Market.UI.StudyEngineUtility
{
    public sealed class IcViewLauncher
    {
        private const string CHART_VIEW_NAME = "ChartView";

        private readonly IAoObjectsFactory _aoObjectsFactory;

        public IcViewLauncher(IStudyFactory studyFactory, IAoObjectsFactory aoObjectsFactory)
        {
            _aoObjectsFactory = aoObjectsFactory;
        }

        /// <summary>
        /// The view name carries the column kind, e.g. "ChartView.Size" for Size. The document id
        /// is 0 for a new view and 1 otherwise.
        /// </summary>
        public void LaunchChartView(IStudyManager studyManager, OrderEntityType studyTag, bool isNewView)
        {
            _aoObjectsFactory.LaunchView(CHART_VIEW_NAME + "." + studyTag.OrderEntityTypeName, isNewView ? 0 : 1, studyManager.Symbol);
        }

        /// <summary>
        /// Same as above but with no column suffix, so the view name is plain "ChartView".
        /// </summary>
        public void LaunchChartView(IStudyManager studyManager, bool isNewView)
        {
            _aoObjectsFactory.LaunchView(CHART_VIEW_NAME, isNewView ? 0 : 1, studyManager.Symbol);
        }
    }
}
