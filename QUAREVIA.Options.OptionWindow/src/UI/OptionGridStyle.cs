using System.Drawing;
using QUAREVIA.Framework.UI.Controls.Table.TreeList;
using QUAREVIA.Framework.UI.Controls.Utility;
using QUAREVIA.Market.UI.Accessories.Preferences;

namespace QUAREVIA.Options.OptionWindow.UI
{
    /// <summary>
    /// OptionGridStyle contains all style-specific properties for the OptionGrid.
    /// </summary>
    public sealed class OptionGridStyle
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the OptionGridStyle class.
        /// </summary>
        /// <param name="headerBackColor">Initial header background color. Pass null for the default value.</param>
        /// <param name="headerTextColor">Initial header text color. Pass null for the default value.</param>
        /// <param name="headerDividerColor">Initial header divider color. Pass null for the default value.</param>
        /// <param name="textColor">Initial text color. Pass null for the default value.</param>
        /// <param name="rowColumnDividerColor">Initial row and column divider color. Pass null for the default value.</param>
        /// <param name="tableBorderColor">Initial table border color. Pass null for the default value.</param>
        /// <param name="oddRowBackColor">Initial background color of odd rows. Pass null for the default value.</param>
        /// <param name="evenRowBackColor">Initial background color of even rows. Pass null for the default value.</param>
        /// <param name="selectionBackColor">Initial background color of the selected cells. Pass null for the default value.</param>
        /// <param name="selectionForeColor">Initial foreground color of the selected cells. Pass null for the default value.</param>
        /// <param name="useHighContast">Whether to initially use high contrast or not.</param>
        /// <param name="fontSize">Fonts size.</param>
        public OptionGridStyle(Color? headerBackColor, Color? headerTextColor, Color? headerDividerColor, Color? textColor,
            Color? rowColumnDividerColor, Color? tableBorderColor, Color? oddRowBackColor, Color? evenRowBackColor,
            Color? selectionBackColor, Color? selectionForeColor, bool useHighContast, FontSize fontSize)
        {
            // A null argument means use the table's default, so callers pass only the colors they
            // want to change, and every color property ends up non-null.
            HeaderBackColor = headerBackColor ?? TreeListTableStyle.DefaultNormalHeaderBackColor;
            HeaderTextColor = headerTextColor ?? TreeListTableStyle.DefaultNormalHeaderTextColor;
            HeaderDividerColor = headerDividerColor ?? TreeListTableStyle.DefaultHeaderSplitterLeftColor;
            // The shadow color is always derived from the resolved divider color, so it follows a
            // custom divider color and there is no separate argument to pass for it.
            HeaderDividerShadowColor = ColorUtilities.GetShadowColor(HeaderDividerColor);
            // Text, divider, border and row colors each fall back on their own table default; no
            // color here is derived from another except the divider shadow.
            TextColor = textColor ?? TreeListTableStyle.DefaultTextColor;
            RowColumnDividerColor = rowColumnDividerColor ?? TreeListTableStyle.DefaultRowColumnDividerColor;
            TableBorderColor = tableBorderColor ?? TreeListTableStyle.DefaultTableBorderColor;
            // Odd and even rows are set independently; passing the same color for both removes the
            // striping.
            OddRowBackColor = oddRowBackColor ?? TreeListTableStyle.DefaultOddRowBackColor;
            EvenRowBackColor = evenRowBackColor ?? TreeListTableStyle.DefaultEvenRowBackColor;
            // The selection colors fall back on the table's default selected-cell colors, so
            // leaving both null keeps the usual selection look.
            SelectionBackColor = selectionBackColor ?? TreeListTableStyle.DefaultSelectedCellBackColor;
            SelectionForeColor = selectionForeColor ?? TreeListTableStyle.DefaultSelectedCellForeColor;
            // The parameter is spelled useHighContast while the property is UseHighContrast;
            // callers that use named arguments must use the parameter spelling.
            UseHighContrast = useHighContast;
            // The high contrast flag and the font size have no default and are stored exactly as
            // passed.
            FontSize = fontSize;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Initial header background color.
        /// </summary>
        public Color HeaderBackColor { get; private set; }

        /// <summary>
        /// Initial header text color.
        /// </summary>
        public Color HeaderTextColor { get; private set; }

        /// <summary>
        /// Initial header divider color.
        /// </summary>
        public Color HeaderDividerColor { get; private set; }

        /// <summary>
        /// Initial header divider shadow color.
        /// </summary>
        public Color HeaderDividerShadowColor { get; private set; }

        /// <summary>
        /// Initial text color.
        /// </summary>
        public Color TextColor { get; private set; }

        /// <summary>
        /// Initial row and column divider color.
        /// </summary>
        public Color RowColumnDividerColor { get; private set; }

        /// <summary>
        /// Initial table border color.
        /// </summary>
        public Color TableBorderColor { get; private set; }

        /// <summary>
        /// Initial background color of odd rows.
        /// </summary>
        public Color OddRowBackColor { get; private set; }

        /// <summary>
        /// Initial background color of even rows.
        /// </summary>
        public Color EvenRowBackColor { get; private set; }

        /// <summary>
        /// Initial background color for the selected cells.
        /// </summary>
        public Color SelectionBackColor { get; private set; }

        /// <summary>
        /// Initial foreground color for the selected cells.
        /// </summary>
        public Color SelectionForeColor { get; private set; }

        /// <summary>
        /// Whether to initially use high contrast or not.
        /// </summary>
        public bool UseHighContrast { get; private set; }

        /// <summary>
        /// Fonts size.
        /// </summary>
        public FontSize FontSize { get; private set; }

        #endregion
    }
}
