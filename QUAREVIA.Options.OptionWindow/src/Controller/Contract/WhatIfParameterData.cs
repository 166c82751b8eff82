namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// What if parameter data.
    /// </summary>
    public sealed class WhatIfParameterData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WhatIfParameterData"/> class.
        /// </summary>
        /// <param name="formattedUnderlyingPrice"> Formatted underlying price. </param>
        /// <param name="formattedVolatility"> Volatility. </param>
        /// <param name="formattedImpliedVolatilityShift"> Implied volatility shift. </param>
        /// <param name="formattedInterestRate"> Interest rate. </param>
        /// <param name="formattedDaysToExpiration"> Days to expiration. </param>
        public WhatIfParameterData(
            string formattedUnderlyingPrice,
            string formattedVolatility,
            string formattedImpliedVolatilityShift,
            string formattedInterestRate,
            string formattedDaysToExpiration)
        {
            // All values are text that is already formatted; this class does no parsing or
            // validation.
            FormattedUnderlyingPrice = formattedUnderlyingPrice;
            FormattedVolatility = formattedVolatility;
            FormattedImpliedVolatilityShift = formattedImpliedVolatilityShift;
            FormattedInterestRate = formattedInterestRate;
            FormattedDaysToExpiration = formattedDaysToExpiration;
        }

        /// <summary>
        /// Formatted underlying price.
        /// </summary>
        public string FormattedUnderlyingPrice
        {
            get;
            private set;
        }

        /// <summary>
        /// Volatility.
        /// </summary>
        public string FormattedVolatility
        {
            get;
            private set;
        }

        /// <summary>
        /// Implied volatility shift.
        /// </summary>
        public string FormattedImpliedVolatilityShift
        {
            get;
            private set;
        }

        /// <summary>
        /// Interest rate.
        /// </summary>
        public string FormattedInterestRate
        {
            get;
            private set;
        }

        /// <summary>
        /// Days to expiration.
        /// </summary>
        public string FormattedDaysToExpiration
        {
            get;
            private set;
        }

        /// <summary>
        /// Data set when error has occurred.
        /// </summary>
        public static readonly WhatIfParameterData Empty = new WhatIfParameterData(
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
}
