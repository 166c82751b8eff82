/*
 * Identifies an option value calculation by year code, month code and option type, with value
 * equality so equal ids can serve as dictionary or set keys. The values are set only in the
 * constructor, and both Equals and GetHashCode use all three.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    public sealed class OptionValueCalculationContextId :
                                          System.IEquatable<OptionValueCalculationContextId>
    {
        /// <summary>
        /// The month code is not checked, so a null month code is stored as given.
        /// </summary>
        public OptionValueCalculationContextId(int yearCode, string monthCode, OptionType optionType)
        {
            YearCode = yearCode;
            MonthCode = monthCode;
            OptionType = optionType;
        }

        /// <summary>
        ///  Gets the year code
        /// </summary>
        public int YearCode { get; private set; }

        /// <summary>
        ///  Gets the month code
        /// </summary>
        public string MonthCode { get; private set; }

        /// <summary>
        ///  Gets the option type
        /// </summary>
        public OptionType OptionType { get; private set; }

        public bool Equals(OptionValueCalculationContextId other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // String == compares month codes by value, so two null month codes count as equal.
            return this.YearCode == other.YearCode &&
                   this.MonthCode == other.MonthCode &&
                   this.OptionType == other.OptionType;
        }

        public override bool Equals(object obj)
        {
            // Any other type casts to null, so the result is false.
            return Equals(obj as OptionValueCalculationContextId);
        }

        public override int GetHashCode()
        {
            // This folds the same three fields that Equals compares, so equal ids get equal
            // hashes.
            return HashCodeUtility.hash(
                       HashCodeUtility.hash(
                           HashCodeUtility.hash(HashCodeUtility.SEED, YearCode),
                               MonthCode),
                                  OptionType);
        }
    }
}
