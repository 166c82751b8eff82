using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract
{
    /// <summary>
    /// Option pricing context holder manager.
    /// </summary>
    public interface IOptionPricingContextHolderManager
    {
        /// <summary>
        /// Called when what if parameters changes.
        /// </summary>
        event EventHandler<DataEventArgs<IEnumerable<WhatIfParameterData>>> WhatIfParametersChanged;

        /// <summary>
        /// Called when what if parameters reset.
        /// </summary>
        event EventHandler<DataEventArgs<Guid>> WhatIfParametersReset;

        /// <summary>
        /// Creates a holder group.
        /// </summary>
        /// <returns> Holder group id. </returns>
        Guid CreateGroup();

        /// <summary>
        /// Removes a holder group.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        void RemoveGroup(Guid groupId);

        /// <summary>
        /// Selects a holder group.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        void SelectGroup(Guid groupId);

        /// <summary>
        /// Creates an option pricing context holder.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        /// <param name="yearCode"> Year code. </param>
        /// <param name="monthCode"> Month code. </param>
        /// <param name="optionType"> Option type. </param>
        /// <returns> Option pricing context holder Id. </returns>
        Guid CreateOptionPricingContextHolder(Guid groupId, int yearCode, string monthCode, OptionType optionType);

        /// <summary>
        /// Removes an option pricing context holder.
        /// </summary>
        /// <param name="optionPricingContextHolderId"> Option pricing context holder Id. </param>
        void RemoveOptionPricingContextHolder(Guid optionPricingContextHolderId);

        /// <summary>
        /// Sets commodity for the group.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        /// <param name="commodityName"> Commodity name. </param>
        void SetCommodity(Guid groupId, string commodityName);

        /// <summary>
        /// Gets option pricing context holder ids of the group.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        /// <returns> Option pricing context holder ids. </returns>
        IEnumerable<OptionPricingContextHolderIdData> GetOptionPricingContextHolderIds(Guid groupId);

        /// <summary>
        /// Gets what if parameters of the group.
        /// </summary>
        /// <param name="groupId"> Holder group id. </param>
        /// <returns> What if parameters. </returns>
        IEnumerable<WhatIfParameterData> GetWhatIfParameters(Guid groupId);

        /// <summary>
        /// Should be called when selected month changes.
        /// </summary>
        /// <param name="yearCode"> Year code. </param>
        /// <param name="monthCode"> Month code. </param>
        void OnSelectedMonthChanged(int yearCode, string monthCode);
    }
}
