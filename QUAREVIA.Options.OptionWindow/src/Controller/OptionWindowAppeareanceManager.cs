/*
 * Works out the background and foreground colors of an option window data cell from the request
 * state of its value, the option's price status and whether the row is the at-the-money strike.
 * Values that were not requested or are unavailable short-circuit to fixed colors. Otherwise
 * colors are picked by priority: a candidate is used only if every earlier candidate is empty.
 * Fast market and net change colors come from system-wide preferences, while at-the-money,
 * yesterday, old and stale colors come from the option preference settings. Callers push those
 * settings in through SetOptionPreferenceSettings, and empty settings are used until then.
 */
using QUAREVIA.Framework.Core.PreferencesContract.SystemWide;
using QUAREVIA.Framework.UI.Controls.Types;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.LabelComponents;
using System.Drawing;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    internal sealed class OptionWindowAppeareanceManager
    {
        private static readonly Color UNAVAILABLE_DATA_CELL_BACKCOLOR = Color.LightGray;

        /// <summary>
        /// Never null, because the constructor and SetOptionPreferenceSettings both substitute
        /// OptionPreferenceSettings.Empty, so the color lookups read its members without null
        /// checks.
        /// </summary>
        private OptionPreferenceSettings _optionPreferenceSettings;
        private readonly SystemWidePreferencesConsumer _systemWidePreferences;

        public OptionWindowAppeareanceManager(
            SystemWidePreferencesConsumer systemWidePreferences)
        {
            _systemWidePreferences = systemWidePreferences;

            _optionPreferenceSettings = OptionPreferenceSettings.Empty;
        }

        /// <summary>
        /// The at-the-money color beats every status color, but only when it is not empty;
        /// otherwise the background falls through to the price-status chain. Example: an
        /// at-the-money stale cell with an empty at-the-money color takes the stale back color, or
        /// the net change back color if that is empty too.
        /// </summary>
        public Color GetBackgroundColor(ValueRequestState requestState, OptionPriceStatusData optionPriceStatusData, bool isAtTheMoneyStrike)
        {
            if (requestState == ValueRequestState.NotAttempted || requestState == ValueRequestState.NotAvailable)
            {
                return UNAVAILABLE_DATA_CELL_BACKCOLOR;
            }

            Color backColor = Color.Empty;
            if (isAtTheMoneyStrike)
            {
                backColor = _optionPreferenceSettings.AtTheMoneyColor;
            }

            return selectFirstNonEmptyColor(backColor, getOptionPriceStatusColors(optionPriceStatusData).BackColor);
        }

        /// <summary>
        /// Unlike the background, unavailable values get Color.Empty here, and the at-the-money
        /// flag plays no part.
        /// </summary>
        public Color GetForegroundColor(ValueRequestState requestState, OptionPriceStatusData optionPriceStatusData)
        {
            if (requestState == ValueRequestState.NotAttempted || requestState == ValueRequestState.NotAvailable)
            {
                return Color.Empty;
            }

            return getOptionPriceStatusColors(optionPriceStatusData).ForeColor;
        }

        public void SetOptionPreferenceSettings(OptionPreferenceSettings optionPreferenceSettings)
        {
            _optionPreferenceSettings = optionPreferenceSettings ?? OptionPreferenceSettings.Empty;
        }

        /// <summary>
        /// Fore and back colors are resolved independently in a fixed priority: fast market,
        /// yesterday, old, stale, then net change. Because selectFirstNonEmptyColor keeps a color
        /// already chosen, the first flag that is set and has a non-empty color wins, so reordering
        /// these blocks changes which status shows. Example: a cell that is both old and stale,
        /// with an empty old back color, gets the stale back color but can still get the old fore
        /// color.
        /// </summary>
        private BasicColors getOptionPriceStatusColors(OptionPriceStatusData optionPriceStatusData)
        {
            Color foreColor = Color.Empty;
            Color backColor = Color.Empty;

            if (optionPriceStatusData.IsFastMarket)
            {
                foreColor = selectFirstNonEmptyColor(foreColor, _systemWidePreferences.FastMktTextColor);
                backColor = selectFirstNonEmptyColor(backColor, _systemWidePreferences.FastMktBkColor);
            }

            if (optionPriceStatusData.IsYesterday)
            {
                foreColor = selectFirstNonEmptyColor(foreColor, _optionPreferenceSettings.YesterdayForeColor);
                backColor = selectFirstNonEmptyColor(backColor, _optionPreferenceSettings.YesterdayBackColor);
            }

            if (optionPriceStatusData.IsOld)
            {
                foreColor = selectFirstNonEmptyColor(foreColor, _optionPreferenceSettings.OldForeColor);
                backColor = selectFirstNonEmptyColor(backColor, _optionPreferenceSettings.OldBackColor);
            }

            if (optionPriceStatusData.IsStale)
            {
                foreColor = selectFirstNonEmptyColor(foreColor, _optionPreferenceSettings.StaleForeColor);
                backColor = selectFirstNonEmptyColor(backColor, _optionPreferenceSettings.StaleBackColor);
            }

            // Net change colors are the last fallback and are Color.Empty when the matching
            // coloring option is off.
            var netChangeColors = getNetChangeColors(optionPriceStatusData.NetChangeType);

            foreColor = selectFirstNonEmptyColor(foreColor, netChangeColors.ForeColor);
            backColor = selectFirstNonEmptyColor(backColor, netChangeColors.BackColor);

            return new BasicColors(backColor, foreColor);
        }

        /// <summary>
        /// Returns color1 unless it is Color.Empty, so the earlier argument always has priority.
        /// </summary>
        private static Color selectFirstNonEmptyColor(Color color1, Color color2)
        {
            if (!color1.IsEmpty)
            {
                return color1;
            }

            return color2;
        }

        private BasicColors getNetChangeColors(NetChangeType netChangeType)
        {
            var colors = new BasicColors();

            colors.ForeColor = getNetChangeColor(
                netChangeType,
                _optionPreferenceSettings.IsForePriceColoringUsed,
                _systemWidePreferences.NetChgPosTextColor,
                _systemWidePreferences.NetChgNegTextColor,
                _systemWidePreferences.NetChgZeroTextColor);

            colors.BackColor = getNetChangeColor(
                netChangeType,
                _optionPreferenceSettings.IsBackPriceColoringUsed,
                _systemWidePreferences.NetChgPosBkColor,
                _systemWidePreferences.NetChgNegBkColor,
                _systemWidePreferences.NetChgZeroBkColor);

            return colors;
        }

        /// <summary>
        /// Returns Color.Empty when coloring is disabled or when the net change type is none of the
        /// three handled values, leaving the cell uncolored by net change.
        /// </summary>
        private Color getNetChangeColor(NetChangeType netChangeType, bool isPriceColoringUsed, Color positiveColor, Color negativeColor, Color zeroColor)
        {
            if (!isPriceColoringUsed)
            {
                return Color.Empty;
            }

            switch (netChangeType)
            {
                case NetChangeType.POSITIVE:
                {
                    return positiveColor;
                }
                case NetChangeType.NEGATIVE:
                {
                    return negativeColor;
                }
                case NetChangeType.ZERO:
                {
                    return zeroColor;
                }
            }

            return Color.Empty;
        }
    }
}
