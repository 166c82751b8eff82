using System;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Controller.OperationInvokers
{
    /// <summary>
    /// Class which represents dialect symbol data mapper
    /// </summary>
    internal sealed class DialectSymbolDataMapper : EquatableType, IDataMapper<DialectSymbolData>
    {
        /// <summary>
        /// Creates a single instance of <see cref="DialectSymbolData"/> from row of data.
        /// </summary>
        /// <param name="dataRow"> Row of data. </param>
        /// <returns> An instance of <see cref="DialectSymbolData"/> class. </returns>
        public DialectSymbolData Create(IDataRow dataRow)
        {
            // Any expected read failure is logged and mapped to Empty, so one bad row never throws
            // into the subscription.
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");
                // Column order is fixed: option type, then strike, then dialect symbol.
                var optionTypeString = dataRow.AsString(0);
                var strikePrice = dataRow.AsInt32(1);
                var theoPriceDialectSymbol = dataRow.AsString(2);
                var isDataCompleted = dataRow.IsCompleted;

                // Only "C" maps to Call; any other text, including null, maps to Put.
                return new DialectSymbolData(optionTypeString == "C" ? OptionType.Call : OptionType.Put, strikePrice,
                    theoPriceDialectSymbol, isDataCompleted);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[DialectSymbolDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[DialectSymbolDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "[DialectSymbolDataMapper.Create] Error has occurred while getting data from the row.");
            }
            catch (InvalidCastException ex)
            {
                Log.Error(ex, "[DialectSymbolDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
            }

            // Reached only after a caught exception; the shared Empty instance is returned.
            return Empty;
        }

        /// <summary>
        /// Data set when error has occurred.
        /// </summary>
        public DialectSymbolData Empty
        {
            get
            {
                return DialectSymbolData.Empty;
            }
        }
    }
}
