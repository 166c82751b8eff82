namespace Raldatro.PerformanceCounters
{
	/// <summary>
	/// Describes the basic functionality a callback counter should implement.
	/// </summary>
	public interface ICallback
	{

		/// <summary>
		/// Called by the timer at the specified intervals.
		/// </summary>
		void Callback();
	}
}
