/*
 * Holds one month/year entry read from a data row, together with the mapper that builds it.
 * MonthDataMapper.Create reads column 0 as the month and column 1 as the year, and it takes the
 * completion flag from the row itself rather than from a column. If reading throws one of the
 * caught exception types, it logs the error and returns the shared MonthData.Empty instead of
 * throwing.
 */
using System;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
    internal sealed class MonthData
    {
        /// <summary>
        /// Shared sentinel the mapper returns after a caught failure. Unlike the sentinels of the
        /// other data types here, its IsCompleted is false.
        /// </summary>
        public static readonly MonthData Empty = new MonthData(string.Empty, string.Empty, false);

        public MonthData(string month, string year, bool isCompleted)
        {
            Month = month;
            Year = year;
            IsCompleted = isCompleted;
        }
        
        public string Month { get; private set; }

        public string Year { get; private set; }

        public bool IsCompleted { get; private set; }

        public override string ToString()
        {
            return new ToStringUtility(typeof(MonthData)).
                Append("Month", Month).
                Append("Year", Year).
                Append("IsCompleted", IsCompleted).ToString();
        }
    }

    internal sealed class MonthDataMapper : EquatableType, IDataMapper<MonthData>
    {
        public MonthData Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");

                // Columns are positional: 0 is the month and 1 is the year. If the source row's
                // columns were swapped, the fields would be swapped too, with no error raised.
                string month = dataRow.AsString(0);
                string year = dataRow.AsString(1);
                bool isCompleted = dataRow.IsCompleted;

                return new MonthData(month, year, isCompleted);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[MonthDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[MonthDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "[MonthDataMapper.Create] Error has occurred while getting data from the row.");
            }
            // Reached only after one of the three caught exceptions; any other exception type
            // propagates to the caller.
            return Empty;
        }

        public MonthData Empty
        {
            get { return MonthData.Empty; }
        }
    }
}
