namespace QUAREVIA.Framework.Domain.Data
{
	public enum PriceType
	{
		/// <summary>
		/// Bid is 0, so it is the value of any PriceType field that was never assigned.
		/// </summary>
		Bid,
		Ask,
		Trade,
		Custom
	}
}
