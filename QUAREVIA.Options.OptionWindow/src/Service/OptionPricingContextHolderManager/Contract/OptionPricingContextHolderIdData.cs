using System;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract
{
    /// <summary>
    /// Container class for the option pricing context holder information.
    /// </summary>
    public sealed class OptionPricingContextHolderIdData
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the OptionPricingContextHolderIdData class.
        /// </summary>
        /// <param name="id">Id of the option pricing context holder that this container represents.</param>
        /// <param name="yearCode">Cboe year code of the option series that the option pricing context holder represents.</param>
        /// <param name="monthCode">Cboe month code of the option series that the option pricing context holder represents.</param>
        /// <param name="optionType">Option type of the option series that the option pricing context holder represents.</param>
        public OptionPricingContextHolderIdData(Guid id, int yearCode, String monthCode, OptionType optionType)
        {
            // No argument is validated, so a null month code or an empty Guid is stored as given
            // and reaches every reader of this container unchanged.
            Id = id;
            YearCode = yearCode;
            MonthCode = monthCode;
            // All four values are fixed here; the setters are private, so an instance never
            // changes after construction and can be shared between callers without copying.
            OptionType = optionType;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Id of the option pricing context holder that is represented by this container.
        /// </summary>
        public Guid Id { get; private set; }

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

        #endregion
    }
}
