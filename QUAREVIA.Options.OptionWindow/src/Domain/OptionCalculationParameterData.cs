/*
 * Immutable set of option calculation inputs, each kept as display text: underlying price, days to
 * expiration, expiration date, volatility, implied volatility shift and interest rate, plus a
 * what-if version of each input except the expiration date. Values are stored as given and are
 * never parsed. Empty sets all eleven values to empty strings.
 */
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Domain
{
	public sealed class OptionCalculationParameterData
	{
		/// <summary>
		/// All eleven parameters are strings and are matched by position, so swapping two arguments
		/// still compiles and silently mixes up the values.
		/// </summary>
		public OptionCalculationParameterData(string underlyingPrice, string daysToExpiration, string expirationDate, string volatility, string impliedVolatilityShift, string interestRate,
			string whatIfUndelryingPrice, string whatIfDaysToExpiration, string whatIfVolatility, string whatIfImpliedVolatilityShift, string whatIfInterestRate)
		{
			UnderlyingPrice = underlyingPrice;
			DaysToExpiration = daysToExpiration;
			ExpirationDate = expirationDate;
			Volatility = volatility;
			ImpliedVolatilityShift = impliedVolatilityShift;
			InterestRate = interestRate;
			WhatIfUnderlyingPrice = whatIfUndelryingPrice;
			WhatIfDaysToExpiration = whatIfDaysToExpiration;
			WhatIfVolatility = whatIfVolatility;
			WhatIfImpliedVolatilityShift = whatIfImpliedVolatilityShift;
			WhatIfInterestRate = whatIfInterestRate;
		}

		public string UnderlyingPrice { get; private set; }

		public string DaysToExpiration { get; private set; }

		public string ExpirationDate { get; private set; }

		public string Volatility { get; private set; }

		public string ImpliedVolatilityShift { get; private set; }

		public string InterestRate { get; private set; }

		public string WhatIfUnderlyingPrice { get; private set; }

		public string WhatIfDaysToExpiration { get; private set; }

		public string WhatIfVolatility { get; private set; }

		public string WhatIfImpliedVolatilityShift { get; private set; }

		public string WhatIfInterestRate { get; private set; }

		public static readonly OptionCalculationParameterData Empty =
			new OptionCalculationParameterData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}
}
