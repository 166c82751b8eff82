using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract
{
    /// <summary>
    /// Interface for option supervisor.
    /// </summary>
    internal interface IOptionSupervisor : IReleasable, IArchiveSerializable
    {
        /// <summary>
        /// Occurs when option entity type specifications change.
        /// </summary>
        event EventHandler<EventArgs> OptionEntityTypeSpecificationsChanged;

        /// <summary>
        /// Gets option entity ids.
        /// </summary>
        /// <returns> Option entity ids. </returns>
        IEnumerable<OptionEntityId> GetOptionEntityIds();

        /// <summary>
        /// Gets option entity ids for the option type.
        /// </summary>
        /// <param name="optionType"> Option type. </param>
        /// <returns> Option entity ids. </returns>
        IEnumerable<OptionEntityId> GetOptionEntityIds(OptionType optionType);

        /// <summary>
        /// Gets option type.
        /// </summary>
        /// <param name="optionEntityId"> Option entity id. </param>
        /// <returns> Option type. </returns>
        OptionType GetOptionType(OptionEntityId optionEntityId);

        /// <summary>
        /// Gets option entity type id.
        /// </summary>
        /// <param name="optionEntityId"> Option entity id. </param>
        /// <returns> Option type id. </returns>
        ColumnTypeId GetOptionEntityTypeId(OptionEntityId optionEntityId);

        /// <summary>
        /// Gets option entity type specification.
        /// </summary>
        /// <param name="optionEntityId"> Option entity id. </param>
        /// <returns> Option type specification. </returns>
        LabelSpecification GetOptionEntityTypeSpecification(OptionEntityId optionEntityId);

        /// <summary>
        /// Adds option entity for the option type.
        /// </summary>
        /// <param name="optionType"> Option type. </param>
        /// <param name="optionEntityTypeId"> Option entity type id. </param>
        void AddOptionEntity(OptionType optionType, ColumnTypeId optionEntityTypeId);

        /// <summary>
        /// Removes option entity.
        /// </summary>
        /// <param name="entityId"> Option entity id. </param>
        void RemoveOptionEntity(OptionEntityId entityId);

        /// <summary>
        /// Adds option outputs.
        /// </summary>
        void AddOptionOutputs();

        /// <summary>
        /// Removes option outputs.
        /// </summary>
        void RemoveOptionOutputs();

        /// <summary>
        /// Gets output for the strike that indicates whether strike is at the money.
        /// </summary>
        /// <param name="strikeId"> Strike id. </param>
        /// <returns> Output. </returns>
        IOptionValueOutput<bool> GetIsAtTheMoneyStrikeOutput(StrikeId strikeId);

        /// <summary>
        /// Gets output for the option type at the specified strike that provides status of option price.
        /// </summary>
        /// <param name="optionType"> Option type. </param>
        /// <param name="strikeId"> Strike id. </param>
        /// <returns> Output. </returns>
        IOptionValueOutput<OptionPriceStatusData> GetOptionPriceStatusOutput(OptionType optionType, StrikeId strikeId);

        /// <summary>
        /// Gets option output for the specified option series.
        /// </summary>
        /// <param name="optionEntityId"> Option entity id. </param>
        /// <param name="strikeId"> Strike id. </param>
        /// <returns> Output. </returns>
        IOptionValueOutput<string> GetOptionValueOutput(OptionEntityId optionEntityId, StrikeId strikeId);

        /// <summary>
        /// Gets output that provides option calculation parameters for the specified option type.
        /// </summary>
        /// <param name="optionType"> Option type. </param>
        /// <returns> Output. </returns>
        IOptionValueOutput<OptionCalculationParameterData> GetOptionCalculationParameterOutput(OptionType optionType);

        /// <summary>
        /// Suspends option value output subscription.
        /// </summary>
        void SuspendOptionValueOutputSubscription();

        /// <summary>
        /// Resumes option value output subscription.
        /// </summary>
        void ResumeOptionValueOutputSubscription();

        /// <summary>
        /// Cleans up all data and resets to initial state.
        /// </summary>
        void Clear();
    }
}
