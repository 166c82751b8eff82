namespace Raldatro.Net.Security
{
	/// <summary>
	/// A connection filter: a value to match against and the action it belongs to.
	/// </summary>
	public interface IFilter
	{
		FilterAction Action { get; set; }

		object Value { get; }

		bool Matches(object value);
	}

	/// <summary>
	/// Base of the typed filters; ToString gives the "Action Value" text that FilterCollection.Add reads back.
	/// </summary>
	public abstract class FilterBase<T> : IFilter
	{
		public FilterAction Action { get; set; }

		public T Value { get; set; }

		object IFilter.Value
		{
			get { return Value; }
		}

		public abstract bool Matches(object value);

		public override string ToString()
		{
			return Action + " " + Value;
		}
	}
}
