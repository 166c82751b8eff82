namespace QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract
{
    /// <summary>
    /// The AlgoOrderMonitorColumn contains presentation metadata about the OrderEntity that represents column.
    /// </summary>
    public interface IAlgoOrderMonitorColumn
    {
		///<summary>
		///Represents the unique column key. The OrderEntityId string representation serves as a key.
		/// </summary>
        string Key { get; }

		///<summary>
		///Represents the column's long caption.
		/// </summary>
		string LongCaption { get; }

		///<summary>
		///Represents the column's short caption.
		/// </summary>
        string ShortCaption { get; }

		///<summary>
		///Represents the column's is sortable state.
		/// </summary>
        bool IsSortable { get; }
    }
}
