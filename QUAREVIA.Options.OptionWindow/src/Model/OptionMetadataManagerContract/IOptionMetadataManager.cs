using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract
{
    /// <summary>
    /// Interface for option metadata manager.
    /// </summary>
    internal interface IOptionMetadataManager : IArchiveSerializable, IReleasable
    {
        /// <summary>
        /// Occurs when option month data changes.
        /// </summary>
        event EventHandler OptionMonthDataChanged;

        /// <summary>
        /// Occurs when month selectability changes.
        /// </summary>
        event EventHandler<DataEventArgs<MonthSelectabilityData>> MonthSelectabilityChanged;

        /// <summary>
        /// Ocours when option instrument data changes.
        /// </summary>
        event EventHandler<DataEventArgs<int>> OptionInstrumentDataChanged;

        /// <summary>
        /// Option data request status.
        /// </summary>
        OptionDataRequestStatus OptionDataRequestStatus
        {
            get;
        }

        /// <summary>
        /// Selected month description.
        /// </summary>
        string SelectedMonthSymbolDescription
        {
            get;
        }

        /// <summary>
        /// Selected month underlying symbol.
        /// </summary>
        string SelectedMonthUnderlyingSymbol
        {
            get;
        }

        /// <summary>
        /// Quarevia option commodity name with country code.
        /// </summary>
        string QuareviaOptionCommodityWithCountryCode
        {
            // The invoker that fetches dialect symbols treats a null or empty value here as a
            // reason to return no data.
            get;
        }

        /// <summary>
        /// Subscribes to option data.
        /// </summary>
        /// <param name="quareviaOptionCommodityWithCountryCode"> Quarevia option commodity name with country code. </param>
        /// <param name="monthCode"> Month code. </param>
        /// <param name="year"> Year. </param>
        /// <param name="strike"> Strike. </param>
        /// <param name="adjacentStrikeCount"> Count of adjacent strikes, odd number. </param>
        void SubscribeToOptionData(string quareviaOptionCommodityWithCountryCode, string monthCode, string year, int strike, int? adjacentStrikeCount);

        /// <summary>
        /// Selects next/previous month.
        /// </summary>
        /// <param name="next"> Whether to select next month. </param>
        void SelectMonth(bool next);

        /// <summary>
        /// Gets selectability of previous/next months.
        /// </summary>
        /// <returns> Selectability of previous/next months. </returns>
        MonthSelectabilityData GetMonthSelectability();

        /// <summary>
        /// Gets selected month id.
        /// </summary>
        /// <returns> Selected month id. </returns>
        MonthId GetSelectedMonthId();

        /// <summary>
        /// Gets selected option series number.
        /// </summary>
        /// <returns> Selected option series number. </returns>
        int GetSelectedOptionSeriesNumber();

        /// <summary>
        /// Gets month ids.
        /// </summary>
        /// <returns> Month ids. </returns>
        IEnumerable<MonthId> GetMonthIds();

        /// <summary>
        /// Gets month specification for the given month id.
        /// </summary>
        /// <param name="monthId"> Month id. </param>
        /// <returns> Month specification. </returns>
        MonthSpecification GetMonthSpecification(MonthId monthId);

        /// <summary>
        /// Gets strike ids.
        /// </summary>
        /// <returns> Strike ids. </returns>
        IEnumerable<StrikeId> GetStrikeIds();

        /// <summary>
        /// Gets strike specification for the given strike id.
        /// </summary>
        /// <param name="strikeId"> Strike id. </param>
        /// <returns> Strike specification. </returns>
        StrikeSpecification GetStrikeSpecification(StrikeId strikeId);

        /// <summary>
        /// Gets symbol specification.
        /// </summary>
        /// <param name="optionType"> Option type. </param>
        /// <param name="strikeId"> Strike id. </param>
        /// <returns> Symbol specification. </returns>
        SymbolSpecification GetSymbolSpecification(OptionType optionType, StrikeId strikeId);

        /// <summary>
        /// Gets symbol specifications.
        /// </summary>
        /// <returns> Symbol specifications. </returns>
        IEnumerable<SymbolSpecification> GetSymbolSpecifications();

        /// <summary>
        /// Gets output that represent at the money strike.
        /// </summary>
        /// <returns> Output. </returns>
        IOptionValueOutput<int?> GetAtTheMoneyStrikeOutput();

        /// <summary>
        /// Cleans up all data and resets to initial state.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets strike id for strike nearest to given strike.
        /// </summary>
        /// <param name="strike"> Strike. </param>
        /// <returns> Strike id. </returns>
        StrikeId GetStrikeIdForNearestStrike(int strike);
    }
}
