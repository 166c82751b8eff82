using System;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
    /// <summary>
    /// Shared result for a row with no usable data: no strike and not flagged as the at-the-money
    /// strike. The mapper below also falls back to it when reading a row fails.
    /// </summary>
    internal sealed class AtTheMoneyStrikeData
    {
        public static readonly AtTheMoneyStrikeData Empty = new AtTheMoneyStrikeData(null, false);

        public AtTheMoneyStrikeData(int? strike, bool isAtTheMoneyStrike)
        {
            Strike = strike;
            IsAtTheMoneyStrike = isAtTheMoneyStrike;
        }

        public int? Strike { get; private set; }

        public bool IsAtTheMoneyStrike { get; private set; }
    }

    internal sealed class AtTheMoneyStrikeDataMapper : EquatableType, IDataMapper<AtTheMoneyStrikeData>
    {
        public AtTheMoneyStrikeData Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");
                // Column 0 is the strike and column 1 is the flag. Only a value of exactly 1
                // counts as true, so null, 0 or any other number gives false.
                return new AtTheMoneyStrikeData(dataRow.AsNullableInt32(0), dataRow.AsNullableInt32(1) == 1);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[AtTheMoneyStrikeDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidCastException ex)
            {
                Log.Error(ex, "[AtTheMoneyStrikeDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
            }
            // Reached only after an index or cast error has been logged. Any other exception from
            // the row propagates to the caller.
            return Empty;
        }

        public AtTheMoneyStrikeData Empty
        {
            get { return AtTheMoneyStrikeData.Empty; }
        }
    }
}
