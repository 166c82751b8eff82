using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
	/// <summary>
	/// Represents the AlgoOrderMonitor grid row.
	/// </summary>
    internal sealed class AlgoOrderMonitorRow : IAlgoOrderMonitorRow
    {
        private bool _canHaveChildRows;

		///<summary>Initializes a new instance of the AlgoOrderMonitorRow class.
		/// </summary>
		/// <param name="orderId">The order id.</param>
		/// <param name="parentRow">The parent row.</param>
		/// <param name="canHaveChildRows">Indicates whether the row can have child rows or not.</param>
        public AlgoOrderMonitorRow(OrderId orderId, IAlgoOrderMonitorRow parentRow, bool canHaveChildRows)
        {
            OrderId = orderId;
            ParentRow = parentRow;
            // New rows start collapsed.
            IsCollapsed = true;
            CanHaveChildRows = canHaveChildRows;
        }

		///<summary>Represents the order id.
		/// </summary>
        public OrderId OrderId { get; private set; }
        
		///<summary>Represents the parent row.
		/// </summary>
		public IAlgoOrderMonitorRow ParentRow { get; private set; }

		///<summary>Determines whether the row is collapsed or not.
		/// </summary>
        public bool IsCollapsed { get; set; }

		///<summary>Represents the row state that indicates whether the row can have child rows or not.
		/// </summary>
        public bool CanHaveChildRows
        {
            get { return _canHaveChildRows; }
            internal set
            {
                // Setting the same value again does nothing, so the error is logged only on an
                // actual change.
                if (_canHaveChildRows == value)
                {
                    return;
                }

                _canHaveChildRows = value;
                // A child row that is allowed to have children is logged as an error, but the
                // value is still stored.
                if (ParentRow != null && _canHaveChildRows)
                {
                    QUAREVIA.Framework.Core.Utility.Log.Error("[{0}.ctor] Child row can't have child rows. OrderId: {1}",
                        GetType().Name, OrderId);
                }
            }
        }
    }
}
