namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a holder for option pricing context.
    /// </summary>
    public interface IOptionPricingContextHolder
    {
        /// <summary>
        /// Option pricing model name.
        /// </summary>
        string ModelName
        {
            get;
        }

        /// <summary>
        /// Gets days to expiration.
        /// </summary>
        /// <returns> Days to expiration. </returns>
        double? GetDaysToExpiration();
    }
}
