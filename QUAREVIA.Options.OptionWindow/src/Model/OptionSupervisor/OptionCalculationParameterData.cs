/*
 * Immutable holder of four option-calculation inputs, already formatted as display strings; Empty
 * carries an empty string in every field. OptionCalculationParametersDataMapper fills it, so the
 * formatting rules are applied there rather than here.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class OptionCalculationParameterData
    {
        public static readonly OptionCalculationParameterData Empty = new OptionCalculationParameterData(string.Empty, string.Empty, string.Empty, string.Empty);

        public OptionCalculationParameterData(string underlyingPrice, 
                                              string expirationDate, 
                                              string volatility, 
                                              string interestRate)
        {
            UnderlyingPrice = underlyingPrice;
            ExpirationDate = expirationDate;
            Volatility = volatility;
            InterestRate = interestRate;
        }
        
        public string UnderlyingPrice { get; private set; }

        public string ExpirationDate { get; private set; }

        public string Volatility { get; private set; }

        public string InterestRate { get; private set; }
    }
}
