using System;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract
{
    /// <summary>
    /// Container class for What If parameters specified by the user for an individual strike row in the options window.
    /// </summary>
    public sealed class WhatIfParameterData
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the WhatIfParameterData class.
        /// </summary>
        /// <param name="groupId">Id of the underlying group that this djustment parameter set belongs to.</param>
        /// <param name="yearCode">Cboe year code of the option series that the option pricing context holder represents.</param>
        /// <param name="monthCode">Cboe month code of the option series that the option pricing context holder represents.</param>
        /// <param name="optionType">Option type of the option series that the option pricing context holder represents.</param>
        /// <param name="formattedUnderlyingPrice">Underlying price variation parameter specified by the user in a format that
        /// is consistent with that specified for the underlying strike row of the options window.</param>
        /// <param name="formattedVolatility">Volatility variation parameter specified by the user in a format that
        /// is consistent with that specified for the underlying strike row of the options window.</param>
        /// <param name="formattedImpliedVolatilityShift">Implied volatility shift variation parameter specified by the user in a format
        /// that is consistent with that specified for the underlying strike row of the options window.</param>
        /// <param name="formattedInterestRate">Interest rate variation parameter specified by the user in a format that
        /// is consistent with that specified for the underlying strike row of the options window.</param>
        /// <param name="formattedDaysToExpiration">Days to expiration variation parameter specified by the user in a format that
        /// is consistent with that specified for the underlying strike row of the options window.</param>
        public WhatIfParameterData(Guid groupId, Int32 yearCode, String monthCode, OptionType optionType,
            String formattedUnderlyingPrice, String formattedVolatility, String formattedImpliedVolatilityShift,
            String formattedInterestRate, String formattedDaysToExpiration)
        {
            // Nothing is checked or parsed here: every formatted value is kept as the exact text
            // the user entered, including null or empty strings.
            GroupId = groupId;
            YearCode = yearCode;
            MonthCode = monthCode;
            OptionType = optionType;
            // The five formatted parameters stay strings so that they keep the row's display
            // format; turning them into numbers is left to whoever consumes this container, and
            // malformed text surfaces only there.
            FormattedUnderlyingPrice = formattedUnderlyingPrice;
            FormattedVolatility = formattedVolatility;
            // The implied volatility shift is held apart from the volatility value, so a row can
            // carry both at once and neither overwrites the other.
            FormattedImpliedVolatilityShift = formattedImpliedVolatilityShift;
            FormattedInterestRate = formattedInterestRate;
            // Like the other properties, these have private setters, so a changed What If entry
            // needs a new instance rather than an edit of an existing one.
            FormattedDaysToExpiration = formattedDaysToExpiration;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Id of an underlying group that this djustment parameter set belongs to.
        /// </summary>
        public Guid GroupId { get; private set; }

        /// <summary>
        /// Cboe year code of the option series that the option pricing context holder represents.
        /// </summary>
        public Int32 YearCode { get; private set; }

        /// <summary>
        /// Cboe month code of the option series that the option pricing context holder represents.
        /// </summary>
        public String MonthCode { get; private set; }

        /// <summary>
        /// Option type of the option series that the option pricing context holder represents.
        /// </summary>
        public OptionType OptionType { get; private set; }

        /// <summary>
        /// Underlying price variation parameter specified by the user in a format that is consistent with
        /// that specified for the underlying strike row of the options window.
        /// </summary>
        public String FormattedUnderlyingPrice { get; private set; }

        /// <summary>
        /// Volatility variation parameter specified by the user in a format that is consistent with
        /// that specified for the underlying strike row of the options window.
        /// </summary>
        public String FormattedVolatility { get; private set; }

        /// <summary>
        /// Implied volatility shift variation parameter specified by the user in a format that is consistent with
        /// that specified for the underlying strike row of the options window.
        /// </summary>
        public String FormattedImpliedVolatilityShift { get; private set; }

        /// <summary>
        /// Interest rate variation parameter specified by the user in a format that is consistent with that specified for
        /// the underlying strike row of the options window.
        /// </summary>
        public String FormattedInterestRate { get; private set; }

        /// <summary>
        /// Days to expiration variation parameter specified by the user in a format that is consistent with
        /// that specified for the underlying strike row of the options window.
        /// </summary>
        public String FormattedDaysToExpiration { get; private set; }

        #endregion
    }
}
