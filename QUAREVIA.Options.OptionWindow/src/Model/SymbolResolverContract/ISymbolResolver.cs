using System;
using QUAREVIA.Framework.Domain.DataContract.Observers;

namespace QUAREVIA.Options.OptionWindow.Model.SymbolResolverContract
{
    /// <summary>
    /// Single symbol resolver.
    /// </summary>
    internal interface ISymbolResolver : IReleasable
    {
        /// <summary>
        /// Called when status changes.
        /// </summary>
        event EventHandler<EventArgs> StatusChanged;

        /// <summary>
        /// Called when symbol removes.
        /// </summary>
        event EventHandler<EventArgs> SymbolRemoved;

        /// <summary>
        /// Status.
        /// </summary>
        ResolutionStatus Status
        {
            // Listen to StatusChanged to learn when this value changes.
            get;
        }

        /// <summary>
        /// Option commodity name.
        /// </summary>
        string OptionCommodityName
        {
            get;
        }

        /// <summary>
        /// Quarevia option commodity name.
        /// </summary>
        string QuareviaOptionCommodityName
        {
            get;
        }

        /// <summary>
        /// Month code.
        /// </summary>
        string MonthCode
        {
            get;
        }

        /// <summary>
        /// Year.
        /// </summary>
        string Year
        {
            get;
        }

        /// <summary>
        /// Strike.
        /// </summary>
        int Strike
        {
            // Integer strike, the same type DialectSymbolData uses for its strike.
            get;
        }

        /// <summary>
        /// Quarevia full symbol.
        /// </summary>
        string QuareviaFullSymbol
        {
            get;
        }

        /// <summary>
        /// Country code.
        /// </summary>
        string CountryCode
        {
            get;
        }

        /// <summary>
        /// Resolves given symbol.
        /// </summary>
        /// <param name="symbol"> Symbol. </param>
        void Resolve(string symbol);
    }
}
