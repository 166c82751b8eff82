namespace QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract
{
	/// <summary>
	/// Represents the AlgoOrderMonitor grid row.
	/// </summary>
    public interface IAlgoOrderMonitorRow
    {
		///<summary>
		///Represents the parent row.
		/// </summary>
		IAlgoOrderMonitorRow ParentRow { get; }

		///<summary>
		///Represents the row state that indicates whether the row can have child rows or not.
		/// </summary>
        bool CanHaveChildRows { get; }

		///<summary>
		/// Determines whether the row is collapsed or not.
		/// </summary>
        bool IsCollapsed { get; }
    }
}
