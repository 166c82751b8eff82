/*
 * Wraps an integer strike together with its text form, fixed once at construction, with equality
 * and hashing on the number alone.
 */
namespace QUAREVIA.Options.OptionWindow.Domain
{
	using System;
	using System.Globalization;

	using QUAREVIA.Framework.Core.Utility;

	internal sealed class StrikeSpecification: IEquatable<StrikeSpecification>
	{
		public StrikeSpecification(int strike)
		{
			Strike = strike;
			// Invariant culture keeps the text the same on every machine, e.g. 1500 always becomes
			// "1500".
			FormattedStrike = strike.ToString(CultureInfo.InvariantCulture);
		}

		public bool Equals(StrikeSpecification other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// FormattedStrike is derived from Strike, so it is left out of the comparison.
			return Strike == other.Strike;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as StrikeSpecification);
		}

		public override int GetHashCode()
		{
			return Strike.GetHashCode();
		}

		public int Strike { get; private set; }

		public string FormattedStrike { get; private set; }
	}
}
