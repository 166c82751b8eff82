namespace Raldatro.Threading
{
	/// <summary>
	/// Association, category and classification of ThreadStateEnum object types or state.
	/// </summary> 
	public enum ThreadStateEnum
	{

		/// <summary>
		/// Working Mode.
		/// </summary>
		Working,

		/// <summary>
		/// Sleeping Mode.
		/// </summary>
		Sleeping,

		/// <summary>
		/// Aborting Mode.
		/// </summary>
		Aborting
	}
}
