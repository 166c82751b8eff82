using System;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;

namespace QUAREVIA.Options.OptionWindow.Controller.OperationInvokers
{
    /// <summary>
    /// Gets launch symbol from given QUAREVIA symbol.
    /// </summary>
    internal sealed class DialectSymbolOperationInvoker : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialectSymbolOperationInvoker"/> class.
        /// </summary>
        /// <param name="expressionResolutionManager"> Expression resolution manager. </param>
        public DialectSymbolOperationInvoker(IExpressionResolutionManager expressionResolutionManager)
        {
            _expressionResolutionManager = expressionResolutionManager;

            // The handler is attached for the whole lifetime of the instance and removed only in
            // Dispose.
            _expressionResolutionManager.ExpressionResolved += onExpressionResolved;
        }

        /// <summary>
        /// Asynchronously invokes a possibly long task of getting launch symbol from given QUAREVIA symbol.
        /// </summary>
        /// <param name="quareviaSymbol"> QUAREVIA symbol. </param>
        /// <param name="action"> Method is invoked when task is completed. </param>
        public void Invoke(string quareviaSymbol, Action<string> action)
        {
            // A pending request is released first, so only the latest Invoke can deliver a result.
            releaseRequest();

            if (string.IsNullOrEmpty(quareviaSymbol))
            {
                // An empty symbol is answered synchronously with an empty string and places no
                // request.
                action?.Invoke(string.Empty);
                return;
            }

            _action = action;
            _requestId = _expressionResolutionManager.PlaceRequestQuarevia(quareviaSymbol);
        }

        /// <summary>
        /// Cancels asynchronous invocation.
        /// </summary>
        public void CancelInvoke()
        {
            releaseRequest();
        }

        /// <summary>
        /// Method used to free resources in deterministic manner.
        /// </summary>
        public void Dispose()
        {
            releaseRequest();

            // Detaching the handler after the release means no late resolution can reach a
            // disposed instance.
            _expressionResolutionManager.ExpressionResolved -= onExpressionResolved;
        }

        private void onExpressionResolved(object sender, ResolvedExpressionArgs e)
        {
            // Results for other request ids are ignored, because the manager raises this event for
            // every resolution.
            if (_requestId == e.RequestId)
            {
                // The launch symbol is preferred; the proposed expression is used only when the
                // launch symbol is null.
                _action?.Invoke(e.ResolvedExpressionData.LaunchSymbol ?? e.ResolvedExpressionData.ProposedExpression);
                releaseRequest();
            }
        }

        private void releaseRequest()
        {
            // uint.MaxValue marks "no request pending", so releasing twice is harmless.
            if (_requestId != uint.MaxValue)
            {
                _expressionResolutionManager.ReleaseRequest(_requestId);

                _requestId = uint.MaxValue;
                _action = null;
            }
        }

        private readonly IExpressionResolutionManager _expressionResolutionManager;
        private Action<string> _action;
        private uint _requestId = uint.MaxValue;
    }
}
