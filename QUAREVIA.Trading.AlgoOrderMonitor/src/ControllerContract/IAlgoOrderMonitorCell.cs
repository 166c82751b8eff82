namespace QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract
{
    /// <summary>
    /// The AlgoOrderMonitorCell represents text with TextColor and HasNewData indication within the BackgroundColor.
    /// </summary>
    public interface IAlgoOrderMonitorCell
    {
		///<summary>
		/// Represents the cell text. If cell contains enumerables, the text contains its string representation separated with comas.
		/// </summary>
        string Text { get; }

		///<summary>
		///Indicates whether the cell is hilighted because the new value has been catched or not.
		/// </summary>
		bool HasNewData { get; }
    }
}
