namespace QUAREVIA.Options.OptionWindow.OBVONIA.ApplicationWrapperContract
{
	public interface IOptionPricingContextHolderAx
	{
		string ModelName { get; }
		double GetDaysToExpiration();
		void SetConsumer(IOptionPricingContextHolderConsumerAx consumer);
	}

	/// <summary>
	/// Callback interface passed to SetConsumer.
	/// </summary>
	public interface IOptionPricingContextHolderConsumerAx
	{
		void ContextChanged();
	}
}
