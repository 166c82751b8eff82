namespace Raldatro
{
	/// <summary>
	/// Event data carrying one value.
	/// </summary>
	public class EventArgs<T> : System.EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
