using QUAREVIA.Market.Domain.Data;

namespace QUAREVIA.Trading.AlgoOrderMonitor.ModelContract
{
	/// <summary>
    /// The representation of order value.
	/// Any value is sensitive for update and get more data.
	/// </summary>
	internal interface IOrderValueOutput
	{
	    /// <summary>
	    /// The state of the value request; it lets a consumer tell a value that is still being
	    /// fetched apart from one that has arrived.
	    /// </summary>
	    ValueRequestState State { get; }
		string GetFormattedValue();
		/// <summary>
		/// Subscribe and Unsubscribe are called in pairs by the data source, which checks the
		/// subscription state before it unsubscribes.
		/// </summary>
		void Subscribe();
        void Unsubscribe();
	}

	/// <summary>
	/// The generic representation of order value.
	/// Any value is sensitive for update and get more data.
    /// This class is used by OrderSupervisor.
    /// It is used internally. For display values use IOrderEntity.Value/FormattedValue properties.
	/// </summary>
	internal interface IOrderValueOutput<out TValue> : IOrderValueOutput
	{
		/// <summary>
		/// The type parameter is covariant, so a reference of a more derived value type can be read
		/// through a less derived one.
		/// </summary>
		TValue GetValue();
	}
}
