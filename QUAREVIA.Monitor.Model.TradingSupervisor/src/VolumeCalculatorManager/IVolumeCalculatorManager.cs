using QUAREVIA.Monitor.Domain.Data.Identifiers;
using QUAREVIA.Monitor.Model.TradingSupervisorContract;
using PriceType = QUAREVIA.Framework.Domain.Data.PriceType;

namespace QUAREVIA.Monitor.Model.TradingSupervisor.VolumeCalculatorManager
{
    /// <summary>
    /// Allows to manage volume calculators.
    /// </summary>
    internal interface IVolumeCalculatorManager
    {
        /// <summary>
        /// Allows to add volume calculators for specified symbol.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        void AddSymbol(SymbolId symbolId);

        /// <summary>
        /// Allows to remove volume calculators for specified symbol.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        void RemoveSymbol(SymbolId symbolId);

        /// <summary>
        /// Allows to replace volume calculators for specified symbol.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        void ReplaceSymbol(SymbolId symbolId);

        /// <summary>
        /// Gets for price type standard volume calculator.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        /// <param name="priceType">Price type including simple and synthetic.</param>
        /// <returns>Standard volume calculator.</returns>
        IVolumeCalculator GetStandardVolumeCalculator(SymbolId symbolId, PriceType priceType);

        /// <summary>
        /// Gets for price type cumulative volume calculator.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        /// <param name="priceType">Price type including simple and synthetic.</param>
        /// <returns>Cumulative volume calculator.</returns>
        IVolumeCalculator GetCumulativeVolumeCalculator(SymbolId symbolId, PriceType priceType);

        /// <summary>
        /// Gets for price type custom price cumulative volume calculator.
        /// </summary>
        /// <param name="symbolId">Symbol Id.</param>
        /// <param name="priceType">Price type must been a custom one.</param>
        /// <returns>Custom price cumulative volume calculator.</returns>
        IVolumeCalculator GetCustomPriceCumulativeVolumeCalculator(SymbolId symbolId, PriceType priceType);
    }
}
