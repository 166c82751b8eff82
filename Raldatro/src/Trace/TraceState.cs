namespace Raldatro.Trace
{
	/// <summary>
	/// Describes the state of the Trace singleton.
	/// </summary>
	public enum TraceState
	{

		/// <summary>
		/// The Trace object is stopped.
		/// </summary>
		Stopped,

		/// <summary>
		/// The Trace object is stopping.
		/// </summary>
		Stopping,

		/// <summary>
		/// The Trace object is waiting for some background thread to finish.
		/// </summary>
		Waiting,

		/// <summary>
		/// The Trace object is starting.
		/// </summary>
		Starting,

		/// <summary>
		/// The Trace object is already started.
		/// </summary>
		Started,

		/// <summary>
		/// Not used currently.
		/// </summary>
		Other,

		Paused,
		Created = Stopped,
		Enabled = Started,
		Running = Started
	}
}
