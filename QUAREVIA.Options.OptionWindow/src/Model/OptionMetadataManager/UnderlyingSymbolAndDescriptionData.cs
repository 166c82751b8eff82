/*
 * Pairs an underlying symbol with its description, read from the first two columns of a data row,
 * together with the mapper that builds the pair. Nulls are replaced by empty strings twice, once
 * in the mapper and again in the constructor, so UnderlyingSymbol and Description are never null
 * however the object is built. Caught read failures are logged and yield the shared Empty
 * instance.
 */
using System;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Service.CdpClientContract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
    internal sealed class UnderlyingSymbolAndDescriptionData
    {
        /// <summary>
        /// Failure sentinel with both strings empty and IsCompleted set to true.
        /// </summary>
        public static readonly UnderlyingSymbolAndDescriptionData Empty = new UnderlyingSymbolAndDescriptionData(string.Empty, string.Empty, true);

        public UnderlyingSymbolAndDescriptionData(string underlyingSymbol, string description, bool isCompleted)
        {
            // Coalescing here also covers code that calls the constructor directly, not only the
            // mapper.
            UnderlyingSymbol = underlyingSymbol ?? string.Empty;
            Description = description ?? string.Empty;
            IsCompleted = isCompleted;
        }
        
        public string UnderlyingSymbol { get; private set; }

        public string Description { get; private set; }

        public bool IsCompleted { get; private set; }
    }

    internal sealed class UnderlyingSymbolAndDescriptionDataMapper : EquatableType, IDataMapper<UnderlyingSymbolAndDescriptionData>
    {
        public UnderlyingSymbolAndDescriptionData Create(IDataRow dataRow)
        {
            try
            {
                QUAREVIAUtils.VerifyArgumentNotNull(dataRow, "dataRow");
                string underlyingSymbol = dataRow.AsString(0) ?? string.Empty;
                string description = dataRow.AsString(1) ?? string.Empty;

                // The completion flag comes from the row object itself, not from a column.
                return new UnderlyingSymbolAndDescriptionData(underlyingSymbol, description, dataRow.IsCompleted);
            }
            catch (ArgumentNullException ex)
            {
                Log.Error(ex, "[UnderlyingSymbolAndDescriptionDataMapper.Create] Argument is null: dataRow.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Error(ex, "[UnderlyingSymbolAndDescriptionDataMapper.Create] Error has occurred while getting data from the row: invalid index.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "[UnderlyingSymbolAndDescriptionDataMapper.Create] Error has occurred while getting data from the row.");
            }
            return Empty;
        }

        public UnderlyingSymbolAndDescriptionData Empty
        {
            get { return UnderlyingSymbolAndDescriptionData.Empty; }
        }
    }
}
