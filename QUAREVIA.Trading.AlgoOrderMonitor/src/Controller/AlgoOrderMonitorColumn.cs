using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
	/// <summary>
	/// The AlgoOrderMonitorColumn contains presentation metadata about the OrderEntity that represents column.
    /// See the OrderEntity for details.
	/// </summary>
    internal sealed class AlgoOrderMonitorColumn : IAlgoOrderMonitorColumn
    {
		/// <summary>Initializes a new instance of the AlgoOrderMonitorColumn class.
        /// </summary>
        public AlgoOrderMonitorColumn(OrderEntityId orderEntityId, string longCaption, string shortCaption, OrderEntityDataType orderEntityDataType, bool isSortable)
        {
			OrderEntityId = orderEntityId;
            // The key is the entity id's string form, and it is used as the DataColumn name, so it
            // must be unique per entity.
            Key = orderEntityId.ToString();
            LongCaption = longCaption;
            ShortCaption = shortCaption;
            OrderEntityDataType = orderEntityDataType;
            IsSortable = isSortable;
        }

		///<summary>Represents the unique column key. It is OrderEntityId string representation.
        /// </summary>
        public string Key { get; private set; }

		///<summary>Represents the column's long caption.
        /// </summary>
	    public string LongCaption { get; private set; }

		///<summary>Represents the column's short caption.
		/// </summary>
        public string ShortCaption { get; private set; }

		///<summary>Represents the column's is sortable state.
		/// </summary>
        public bool IsSortable { get; private set; }

		///<summary>Represents the column's order entity identifier.
        /// </summary>
        public OrderEntityId OrderEntityId { get; private set; }

		///<summary>Represents the column's order entity data type.
		/// </summary>
        public OrderEntityDataType OrderEntityDataType { get; private set; }
    }
}
