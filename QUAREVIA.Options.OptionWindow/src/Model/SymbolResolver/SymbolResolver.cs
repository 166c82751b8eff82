using System;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Options.OptionWindow.Model.SymbolResolverContract;

namespace QUAREVIA.Options.OptionWindow.Model.SymbolResolver
{
    /// <summary>
    /// Tracks at most one outstanding resolution request. A request id of uint.MaxValue means none
    /// is held.
    /// </summary>
    internal sealed class SymbolResolver : ISymbolResolver
    {
        private readonly IExpressionResolutionManager _expressionResolutionManager;
        private readonly IDataflowTracker _dataflowTracker;
        private uint _requestId = uint.MaxValue;
        private ResolvedExpressionData _data = new ResolvedExpressionData();

        public SymbolResolver(IExpressionResolutionManager expressionResolutionManager, IDataflowTracker dataflowTracker)
        {
            _expressionResolutionManager = expressionResolutionManager;
            _dataflowTracker = dataflowTracker;
            Status = ResolutionStatus.NotStarted;
            // These handlers stay attached until Release is called, so every instance must be
            // released.
            _expressionResolutionManager.ExpressionResolved += onExpressionResolved;
            _expressionResolutionManager.ExpressionRemoved += onExpressionRemoved;
        }

        public event EventHandler<EventArgs> StatusChanged;

        public event EventHandler<EventArgs> SymbolRemoved;

        public ResolutionStatus Status { get; private set; }

        /// <summary>
        /// The string properties return empty rather than null, both before the first result and
        /// after Resolve resets the data.
        /// </summary>
        public string OptionCommodityName => _data.OptionCommodityName ?? string.Empty;

        public string QuareviaOptionCommodityName => _data.QuareviaOptionCommodityName ?? string.Empty;

        public string MonthCode => _data.MonthCode ?? string.Empty;

        public string Year => _data.Year ?? string.Empty;

        public int Strike => _data.Strike;

        public string QuareviaFullSymbol => _data.QuareviaFullSymbol ?? string.Empty;

        public string CountryCode => _data.CountryCode ?? string.Empty;

        public void Resolve(string symbol)
        {
            // The previous request is dropped first, so its late result fails the id check below.
            // The data is reset so old values are not visible while the status is InProgress.
            releaseRequest();
            _data = new ResolvedExpressionData();
            _dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionPanelModelCommodityApplying);
            setStatus(ResolutionStatus.InProgress);
            _requestId = _expressionResolutionManager.PlaceRequest(symbol);
        }

        public void Release()
        {
            releaseRequest();
            _expressionResolutionManager.ExpressionResolved -= onExpressionResolved;
            _expressionResolutionManager.ExpressionRemoved -= onExpressionRemoved;
        }

        private void onExpressionResolved(object sender, ResolvedExpressionArgs e)
        {
            // Results for any other request, including ones already released, are ignored.
            if (e.RequestId != _requestId)
                return;
            _data = e.ResolvedExpressionData;
            _dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionPanelModelSymbolResolutionFinish);
            // Counts as resolved only if the manager resolved it and it also produced a non-empty
            // commodity name.
            setStatus(_data.IsResolved && !string.IsNullOrEmpty(_data.QuareviaOptionCommodityName) ? ResolutionStatus.Resolved : ResolutionStatus.Unresolved);
        }

        private void onExpressionRemoved(object sender, ResolvedExpressionArgs e)
        {
            if (e.RequestId == _requestId)
                SymbolRemoved.InvokeEventHandler(this, EventArgs.Empty);
        }

        private void setStatus(ResolutionStatus status)
        {
            Status = status;
            StatusChanged.InvokeEventHandler(this, EventArgs.Empty);
        }

        private void releaseRequest()
        {
            // Does nothing when no request is held, so Resolve and Release can both call it
            // freely.
            if (_requestId == uint.MaxValue)
                return;
            _expressionResolutionManager.ReleaseRequest(_requestId);
            _requestId = uint.MaxValue;
        }
    }
}
