/*
 * Maps a data row to the nullable integer option price status held in its first column, returning
 * null when a caught exception occurs.
 */
using System;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class OptionPriceStatusDataMapper : EquatableType, IDataMapper<int?>
    {
        public int? Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");

                // A null read from the column and a caught failure both reach the caller as null,
                // so the two cases look the same downstream.
                return dataRow.AsNullableInt32(0);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[OptionPriceStatusDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[OptionPriceStatusDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidCastException ex)
            {
                Log.Error(ex, "[OptionPriceStatusDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
            }
            // Unlike the other mappers here, this one does not catch InvalidOperationException, so
            // that exception propagates to the caller.
            return Empty;
        }

        public int? Empty
        {
            get { return null; }
        }
    }
}
