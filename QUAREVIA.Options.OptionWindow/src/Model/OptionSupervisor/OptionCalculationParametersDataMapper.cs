/*
 * Turns a data row into OptionCalculationParameterData by reading four positional columns and
 * formatting each one with the invariant culture, so the text does not depend on the user's
 * locale. Missing values become empty strings. Caught read or cast failures are logged and yield
 * OptionCalculationParameterData.Empty instead of an exception.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;
using System;
using System.Globalization;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class OptionCalculationParametersDataMapper : EquatableType, IDataMapper<OptionCalculationParameterData>
    {
        #region Implementation of IDataMapper<out OptionCalculationParameterData>

        public OptionCalculationParameterData Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");

                // The underlying price is passed through as text without any formatting; a null
                // column becomes an empty string.
                string underlyingPrice = dataRow.AsString(0) ?? string.Empty;
                DateTime? nullableExpirationDate = dataRow.AsNullableUtcDateTime(1);
                // Invariant "d" is the month/day/four-digit-year short date pattern. The UTC value
                // is formatted as it is, with no conversion to local time.
                string expirationDate = nullableExpirationDate.HasValue ? nullableExpirationDate.Value.ToString("d", CultureInfo.InvariantCulture) : string.Empty;
                double? nullableVolatility = dataRow.AsNullableDouble(2);
                // F2 rounds to two decimals with a period as the separator: 0.256 gives "0.26" and
                // 3 gives "3.00". The interest rate below follows the same rule.
                string volatility = nullableVolatility.HasValue ? nullableVolatility.Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
                double? nullableInterestRate = dataRow.AsNullableDouble(3);
                string interestRate = nullableInterestRate.HasValue ? nullableInterestRate.Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;

                return new OptionCalculationParameterData(underlyingPrice, expirationDate,
                    volatility, interestRate);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[OptionCalculationParametersDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[OptionCalculationParametersDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "[OptionCalculationParametersDataMapper.Create] Error has occurred while getting data from the row.");
            }
            catch (InvalidCastException ex)
            {
                Log.Error(ex, "[OptionCalculationParametersDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
            }

            return Empty;
        }

        public OptionCalculationParameterData Empty
        {
            get { return OptionCalculationParameterData.Empty; }
        }

        #endregion
    }
}
