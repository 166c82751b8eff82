/*
 * Immutable description of one option symbol: its full symbol text, call or put type, and integer
 * strike.
 */
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Domain
{
	internal sealed class SymbolSpecification
	{
		public SymbolSpecification(string fullOptionSymbol, OptionType optionType, int strike)
		{
			FullSymbol = fullOptionSymbol;
			OptionType = optionType;
			Strike = strike;
		}

		public string FullSymbol { get; private set; }

		public OptionType OptionType { get; private set; }

		public int Strike { get; private set; }

		/// <summary>
		/// Empty uses int.MinValue as its strike, so it cannot match a real strike.
		/// </summary>
		public static readonly SymbolSpecification Empty = new SymbolSpecification(string.Empty, OptionType.Call, int.MinValue);
	}
}
