/*
 * Describes one option instrument (prefix, month, year, strike and long symbol) read from a
 * positional data row, together with the mapper that builds it. OptionInstrumentDataMapper.Create
 * reads columns 0 to 4 in order and takes the completion flag from the row. If a caught exception
 * occurs, including a failed cast while reading the strike as an integer, the error is logged and
 * the shared OptionInstrumentData.Empty is returned in place of a partly read instance.
 */
using System;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
    internal sealed class OptionInstrumentData
    {
        /// <summary>
        /// Sentinel returned after a caught read failure. It uses int.MinValue rather than 0 as the
        /// strike and reports IsCompleted as true.
        /// </summary>
        public static readonly OptionInstrumentData Empty = new OptionInstrumentData(string.Empty, string.Empty, string.Empty, int.MinValue, string.Empty, true);

        public OptionInstrumentData(string prefix,
                                    string month, 
                                    string year, 
                                    int strike, 
                                    string quareviaLongSymbol, 
                                    bool isCompleted)
        {
            Prefix = prefix;
            Month = month;
            Year = year;
            Strike = strike;
            QuareviaLongSymbol = quareviaLongSymbol;
            IsCompleted = isCompleted;
        }
        
        public string Prefix { get; private set; }

        public string Month { get; private set; }

        public string Year { get; private set; }

        /// <summary>
        /// Strike exactly as read from column 3 with AsInt32; this class applies no scaling or
        /// rounding to it.
        /// </summary>
        public int Strike { get; private set; }

        public string QuareviaLongSymbol { get; private set; }

        public bool IsCompleted { get; private set; }

        public override string ToString()
        {
            return new ToStringUtility(typeof(OptionInstrumentData)).
                Append("Prefix", Prefix).
                Append("Month", Month).
                Append("Year", Year).
                Append("Strike", Strike).
                Append("QuareviaLongSymbol", QuareviaLongSymbol).
                Append("IsCompleted", IsCompleted).ToString();
        }
    }

    internal sealed class OptionInstrumentDataMapper : EquatableType, IDataMapper<OptionInstrumentData>
    {
        public OptionInstrumentData Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");

                // Column order is fixed: 0 prefix, 1 month, 2 year, 3 strike, 4 long symbol.
                // Reordering the string columns in the source would swap these fields without
                // raising any error.
                string prefix = dataRow.AsString(0);
                string month = dataRow.AsString(1);
                string year = dataRow.AsString(2);
                int strike = dataRow.AsInt32(3);
                string quareviaLongSymbol = dataRow.AsString(4);
                bool isCompleted = dataRow.IsCompleted;

                return new OptionInstrumentData(prefix, month, year, strike, quareviaLongSymbol, isCompleted);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[OptionInstrumentDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[OptionInstrumentDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "[OptionInstrumentDataMapper.Create] Error has occurred while getting data from the row.");
            }
            catch (InvalidCastException ex)
            {
                Log.Error(ex, "[OptionInstrumentDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
            }
            return Empty;
        }

        public OptionInstrumentData Empty
        {
            get { return OptionInstrumentData.Empty; }
        }
    }
}
