using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller.OperationInvokers
{
    /// <summary>
    /// Class which represents dialect symbol data.
    /// </summary>
    internal sealed class DialectSymbolData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialectSymbolData"/> class.
        /// </summary>
        /// <param name="optionType"> Option type of option. </param>
        /// <param name="strike"> Strike of option. </param>
        /// <param name="dialectSymbol"> Dialect symbol of option. </param>
        /// <param name="isCompleted"> Whether dialect option group is completed. </param>
        public DialectSymbolData(OptionType optionType, int strike, string dialectSymbol, bool isCompleted)
        {
            // All values are set once here; the private setters keep an instance unchanged
            // afterwards.
            OptionType = optionType;
            Strike = strike;
            DialectSymbol = dialectSymbol;
            // The completion flag comes from the data row and tells whether the whole dialect
            // group has arrived.
            IsCompleted = isCompleted;
        }

        /// <summary>
        /// Option type of option.
        /// </summary>
        public OptionType OptionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Strike of option.
        /// </summary>
        public int Strike
        {
            get;
            private set;
        }

        /// <summary>
        /// Dialect symbol of option.
        /// </summary>
        public string DialectSymbol
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether dialect option group is completed.
        /// </summary>
        public bool IsCompleted
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this <see cref="DialectSymbolData"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this <see cref="DialectSymbolData"/>.
        /// </returns>
        public override string ToString()
        {
            return new ToStringUtility(typeof(DialectSymbolData))
                .Append("OptionType", OptionType)
                .Append("Strike", Strike)
                .Append("DialectSymbol", DialectSymbol)
                .Append("IsCompleted", IsCompleted)
                .ToString();
        }

        /// <summary>
        /// Data set when error has occurred.
        /// </summary>
        public static readonly DialectSymbolData Empty = new DialectSymbolData(OptionType.Call, int.MinValue, string.Empty, true);
    }
}
