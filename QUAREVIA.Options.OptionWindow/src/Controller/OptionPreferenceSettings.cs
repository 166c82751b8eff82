/*
 * Immutable set of the colours and two on/off flags used for price colouring in the option window.
 * The constructor assigns every value once and the private setters keep them fixed afterwards.
 * Empty is a default instance in which every colour is Color.Empty and both flags are false.
 */
using System.Drawing;

namespace QUAREVIA.Options.OptionWindow.Controller
{
	public sealed class OptionPreferenceSettings
	{
		public OptionPreferenceSettings(Color yesterdayForeColor, Color yesterdayBackColor,
			Color oldForeColor, Color oldBackColor, Color staleForeColor, Color staleBackColor,
			Color atTheMoneyColor, bool isForePriceColoringUsed, bool isBackPriceColoringUsed)
		{
			YesterdayForeColor = yesterdayForeColor;
			YesterdayBackColor = yesterdayBackColor;
			OldForeColor = oldForeColor;
			OldBackColor = oldBackColor;
			StaleForeColor = staleForeColor;
			StaleBackColor = staleBackColor;
			AtTheMoneyColor = atTheMoneyColor;
			IsForePriceColoringUsed = isForePriceColoringUsed;
			IsBackPriceColoringUsed = isBackPriceColoringUsed;
		}

		public Color YesterdayForeColor { get; private set; }

		public Color YesterdayBackColor { get; private set; }

		public Color OldForeColor { get; private set; }

		public Color OldBackColor { get; private set; }

		public Color StaleForeColor { get; private set; }

		public Color StaleBackColor { get; private set; }

		public Color AtTheMoneyColor { get; private set; }

		public bool IsForePriceColoringUsed { get; private set; }

		public bool IsBackPriceColoringUsed { get; private set; }

		/// <summary>
		/// Shared default instance: all seven colours are Color.Empty and both coloring flags are
		/// false.
		/// </summary>
		public static OptionPreferenceSettings Empty = new OptionPreferenceSettings(Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, false, false);
	}
}
