using System;
using System.Collections.Generic;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Option value calculation context manager.
    /// </summary>
    public interface IOptionValueCalculationContextManager
    {
        /// <summary>
        /// Merges option value calculation context ids.
        /// </summary>
        /// <param name="optionValueCalculationContextIds"> Option value calculation context ids. </param>
        void MergeOptionValueCalculationContextIds(IEnumerable<OptionValueCalculationContextId> optionValueCalculationContextIds);

        /// <summary>
        /// Removes option value calculation contexts.
        /// </summary>
        void RemoveOptionValueCalculationContexts();

        /// <summary>
        /// Gets option value calculation context id.
        /// </summary>
        /// <param name="optionValueCalculationContextId"> Option value calculation context id. </param>
        /// <returns> Option value calculation context id. </returns>
        Guid GetOptionValueCalculationContextId(OptionValueCalculationContextId optionValueCalculationContextId);

        /// <summary>
        /// Gets what if parameter data.
        /// </summary>
        /// <param name="optionPricingContextHolderId"> Option pricing context holder id. </param>
        /// <returns> What if parameter data. </returns>
        WhatIfParameterData GetWhatIfParameterData(Guid optionPricingContextHolderId);
    }
}
