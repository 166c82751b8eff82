/*
 * Turns a data row into the string held in its first column. When the row is null, that column is
 * missing or the value cannot be cast, the error is logged and an empty string is returned.
 */
using System;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
	internal sealed class OptionValueDataMapper : EquatableType, IDataMapper<string>
	{

		#region IDataMapper<string> Members

		public string Create(IDataRow dataRow)
		{
			try
			{
				QUAREVIAUtils.VerifyNotNull(dataRow, "dataRow");
				return dataRow.AsString(0);
			}
			catch (ArgumentNullException ex)
			{
				Log.Error(ex, "[OptionValueDataMapper.Create] Argument is null: dataRow.");
			}
			catch (ArgumentOutOfRangeException ex)
			{
				Log.Error(ex, "[OptionValueDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
			}
			catch (InvalidCastException ex)
			{
				Log.Error(ex, "[OptionValueDataMapper.Create] Error has occurred while getting data from the row: invalid cast.");
			}

			// Any other exception type is not caught here and reaches the caller.
			return Empty;
		}

		public string Empty
		{
			get { return string.Empty; }
		}
		#endregion
	}
}
