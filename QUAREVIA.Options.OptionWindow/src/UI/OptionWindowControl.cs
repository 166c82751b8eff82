/*
 * Shows option data in a DevExpress banded grid, where top-level bands group columns and
 * second-level bands stand in for the hidden column headers. AttachDataSource binds the grid to
 * the data source's table and calls Synchronize, which adds and removes grid columns to match the
 * data source and picks long or short captions by width. Refresh then repaints only the cells and
 * band captions whose HasNewData flag is set, and clears that flag. User actions such as clicks,
 * double-clicks, Delete, typed characters and context menu picks become events carrying a
 * hit-tested action context; only copy-all and symbol entry are handled here. Visibility, focus
 * and ordering queries translate between data source row indices and grid row handles, and the
 * grid layout is saved and restored as a versioned archive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QUAREVIA.Framework.Core.Components;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.UI.Controls;
using QUAREVIA.Framework.UI.Controls.MessageBox;
using QUAREVIA.Framework.UI.Controls.Table;
using QUAREVIA.Framework.UI.Controls.Table.Grid;
using QUAREVIA.Framework.UI.Controls.Table.Grid.ThemedView;
using QUAREVIA.Framework.UI.Controls.Types;
using QUAREVIA.Framework.UI.Controls.Utility;
using QUAREVIA.Framework.UI.SymbolEntryContract;
using QUAREVIA.Framework.UI.SymbolEntryIC;
using QUAREVIA.Framework.UI.SymbolEntryIC.SymbolAutosuggest;
using QUAREVIA.Market.UI.Accessories.Preferences;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.UI.Contract;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using GridCell = DevExpress.XtraGrid.Views.Base.GridCell;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = QUAREVIA.Framework.UI.Controls.MessageBox.MessageBox;
using MessageBoxIcon = QUAREVIA.Framework.UI.Controls.MessageBox.MessageBoxIcon;
using MessageBoxDialogResult = QUAREVIA.Framework.UI.Controls.MessageBox.DialogResult;

namespace QUAREVIA.Options.OptionWindow.UI
{
    /// <summary>
    /// Represents a grid control that displays option data.
    /// </summary>
    public class OptionWindowControl : UserControl, IOptionWindowControl, IArchiveSerializable
    {
        #region Constants

        /// <summary>
        /// Written first by Serialize and checked by Deserialize; only version 1 has a reader, so a
        /// new layout format needs both a new value here and a new branch in Deserialize.
        /// </summary>
        private const byte SERIALIZATION_VERSION = 1;

        /// <summary>
        /// Top-level band caption markup used when no calculation parameter has a value; the grid
        /// draws this markup because AllowHtmlDrawHeaders is set in the constructor.
        /// </summary>
        private const string SIMPLE_BAND_CAPTION_TEMPLATE = "<b>{0}</b>";

        /// <summary>
        /// Top-level band caption with the bold caption followed by its parameter list in
        /// parentheses; {1} receives the trimmed concatenation of formatOptionCalculationParameter
        /// results.
        /// </summary>
        private const string BAND_CAPTION_TEMPLATE = "<b>{0}</b> ({1})";

        private const string OPTION_PARAMETER_TEXT_TEMPLATE =
            "<color={0},{1},{2}>{3}</color>";

        /// <summary>
        /// Spacer that ends every formatted parameter so consecutive parameters stay apart; the
        /// spacer after the last one is removed by TrimEnd when the caption is built.
        /// </summary>
        private const string INTER_PARAMETER_SPACE = "   ";

        /// <summary>
        /// Parameter with only an actual value: the name in the computed parameter-name color, then
        /// the value bold and enlarged. This template already ends with the spacer, so
        /// formatOptionCalculationParameter uses it without appending INTER_PARAMETER_SPACE, unlike
        /// the two what-if templates.
        /// </summary>
        private const string ACTUAL_OPTION_PARAMETER_TEMPLATE =
            "<color={0},{1},{2}>{3}</color>" +
            "=<b><size=+2>{4}</size></b>" +
            INTER_PARAMETER_SPACE;

        /// <summary>
        /// Parameter with only a what-if value, drawn on a highlighted background so hypothetical
        /// inputs stand apart from actual ones.
        /// </summary>
        private const string WHAT_IF_OPTION_PARAMETER_TEMPLATE =
            "<color={0},{1},{2}>{3}</color>" +
            "=<b><backcolor=51,153,255><color=white><size=+2>{4}</size></color></backcolor></b>";

        /// <summary>
        /// Parameter with both values: the highlighted what-if value comes first, and the actual
        /// value follows in parentheses.
        /// </summary>
        private const string WHAT_IF_AND_ACTUAL_OPTION_PARAMETER_TEMPLATE =
            "<color={0},{1},{2}>{3}</color>" +
            "=<b><backcolor=51,153,255><color=white><size=+2>{4}</size></color></backcolor></b>" +
            "(<b><size=+2>{5}</size></b>)";

        /// <summary>
        /// Plain-text counterparts used by formatPlainCaption for clipboard captions, without color
        /// or size markup; for example, the name UndPr with what-if 105 and actual 100 becomes
        /// UndPr=105(100).
        /// </summary>
        private const string PLAIN_OPTION_PARAMETER_TEMPLATE = "{0}={1}";
        private const string PLAIN_WHAT_IF_AND_ACTUAL_OPTION_PARAMETER_TEMPLATE = "{0}={1}({2})";
        private const string PLAIN_BAND_CAPTION_TEMPLATE = "{0} ({1})";

        /// <summary>
        /// Separates the symbol from the adjacent strikes count in Ctrl-confirmed symbol entry;
        /// processSymbolEntryResult also accepts a space here.
        /// </summary>
        private const string ADJACENT_STRIKES_COUNT_SEPARATOR = ",";

        /// <summary>
        /// Short parameter labels shown in band captions; both caption formatters append them in
        /// the order UndPr, DTE, Exp, Vol, IVS, IR.
        /// </summary>
        private const string UNDERLYING_PRICE_PARAMETER_NAME = "UndPr";

        private const string DAYS_TO_EXPIRATION_PARAMETER_NAME = "DTE";

        private const string EXPIRATION_PARAMETER_NAME = "Exp";

        private const string VOLATILITY_PARAMETER_NAME = "Vol";

        private const string IMPLIED_VOLATILITY_SHIFT_PARAMETER_NAME = "IVS";

        private const string INTEREST_RATE_PARAMETER_NAME = "IR";

        #endregion

        #region Private Fields

        /// <summary>
        /// Owned by this control: setFont disposes the previous instance before creating the next,
        /// and every column and band header appearance points to it.
        /// </summary>
        private Font _font;
        /// <summary>
        /// Size used to create _font; setFont compares against it to skip rebuilding when the size
        /// has not changed.
        /// </summary>
        private FontSize _fontSize;

        /// <summary>
        /// Null until AttachDataSource is called. Most members read it without a check, so they
        /// require a data source to be attached first; onCustomDrawCell returns early while it is
        /// null.
        /// </summary>
        private IOptionWindowDataSource _dataSource;
        /// <summary>
        /// Drives the symbol entry popup opened by ShowSymbolEntryControl, which reports back
        /// through processSymbolEntryResult.
        /// </summary>
        private readonly ISymbolEntryController _symbolEntryController;

        /// <summary>
        /// Shows menus built from ContextMenuRequested results and reports the picked command to
        /// onContextMenuCommandSelected.
        /// </summary>
        private readonly OptionWindowContextMenuManager _contextMenuManager;
        /// <summary>
        /// Color for parameter names inside band caption markup, derived from the header colors in
        /// SetStyle; its R, G and B values fill the first three placeholders of each parameter
        /// template.
        /// </summary>
        private Color _optionParameterNameTextColor;
        /// <summary>
        /// High-contrast flag passed to every foreground color calculation and color merge in this
        /// control.
        /// </summary>
        private bool _useHighContrast;
        /// <summary>
        /// Copies the grid for the CopyAll command; SetStyle keeps its high-contrast flag in step
        /// with this control's flag.
        /// </summary>
        private readonly OptionWindowClipboardManager _clipboardManager;

        #endregion

        #region Construction

        /// <summary>
        /// Public ctor.
        /// </summary>
        public OptionWindowControl()
        {
            // Creates the grid and table and wires their event handlers; Dispose unsubscribes the
            // same set.
            this.InitializeComponent();
            // These layout options decide what SaveLayoutToStream and RestoreLayoutFromStream
            // carry. With RemoveOldColumns off, restoring a saved layout leaves in place any grid
            // columns the saved layout lacks, instead of dropping them.
            _gridView.OptionsLayout.StoreAllOptions = true;
            _gridView.OptionsLayout.Columns.RemoveOldColumns = false;
            _gridView.OptionsLayout.Columns.StoreAllOptions = true;
            _gridView.OptionsLayout.Columns.StoreAppearance = true;
            _gridView.OptionsLayout.Columns.StoreLayout = true;
            _gridView.OptionsView.AllowHtmlDrawHeaders = true;
            _gridView.AllowSelectHeadersOnClick = true;
            // Column headers stay hidden; the second-level bands that addColumns creates, one per
            // column, take their place and carry the column captions.
            _gridView.OptionsView.ShowColumnHeaders = false;
            _gridView.OptionsFind.AllowFindPanel = false;
            _gridView.FocusRectStyle = DrawFocusRectStyle.None;
            _gridView.Appearance.BandPanel.TextOptions.Trimming = Trimming.EllipsisCharacter;
            _gridView.Appearance.HeaderPanel.TextOptions.Trimming = Trimming.EllipsisCharacter;
            _gridView.Appearance.HeaderPanelSelected.TextOptions.Trimming = Trimming.EllipsisCharacter;
            _gridView.AllowDragRows = false;
            _gridView.DrawFocusedCellSelection = true;
            _gridView.OptionsCustomization.AllowQuickHideColumns = false;
            _gridView.AllowSortUsingBands = true;
            _gridView.DrawSortingShape = true;
            _gridView.AllowAutoResetFocusedRow = false;
            // This is the first call, so _font is still null and a font is always created here,
            // whatever value _fontSize starts with.
            this.setFont(FontSize.Normal);
            _symbolEntryController = new NoHistorySymbolEntryController(null);
            _contextMenuManager = new OptionWindowContextMenuManager();
            // Menu command picks flow back through onContextMenuCommandSelected; Dispose removes
            // this subscription before disposing the manager.
            _contextMenuManager.ContextMenuCommandSelected += this.onContextMenuCommandSelected;
            _clipboardManager = new OptionWindowClipboardManager(_gridView);
        }

        #endregion

        #region Events

        /// <summary>
        /// Fires when user selects a new symbol.
        /// </summary>
        public event EventHandler<SymbolEnteredEventArgs> SymbolEntered;

        /// <summary>
        /// Fires when visibility of option cells is changed.
        /// </summary>
        public event EventHandler<EventArgs> CellVisibilityChanged;

        /// <summary>
        /// Fires when columns should be removed from data source.
        /// </summary>
        public event EventHandler<DataEventArgs<IEnumerable<IOptionWindowColumn>>> ColumnsRemovalRequested;

        /// <summary>
        /// Fires when focused cell is changed.
        /// </summary>
        public event EventHandler<FocusedCellChangedEventArgs> FocusedCellChanged;

        /// <summary>
        /// Fires when data column is added, removed, resized or moved.
        /// </summary>
        public event EventHandler<EventArgs> LayoutChanged;

        /// <summary>
        /// Fires when context menu is requested.
        /// </summary>
        public event EventHandler<ContextMenuRequestedEventArgs> ContextMenuRequested;

        /// <summary>
        /// Fires when user requests execution of a grid command.
        /// </summary>
        public event EventHandler<CommandExecutionRequestedEventArgs> CommandExecutionRequested;

        #endregion

        #region Methods

        /// <summary>
        /// Attaches a data source to this control.
        /// </summary>
        /// <param name="dataSource">Data source to attach to the control.</param>
        public void AttachDataSource(IOptionWindowDataSource dataSource)
        {
            // The grid binds to the data source's table, and onCustomDrawCell treats each cell
            // value there as an IOptionWindowCell, from which it reads text and colors.
            _dataSource = dataSource;
            _gridTable.DataSource = dataSource.DataTable;
            // Builds columns and bands for the new data source at once; on a later call, grid
            // columns whose keys still exist are kept and the rest are removed.
            this.Synchronize();
        }

        /// <summary>
        /// Requests symbol entry autosuggest control.
        /// </summary>
        /// <param name="initialText">
        /// Initial text, which will be placed into symbol entry text box.
        /// </param>
        /// <remarks>
        /// After symbol entry process is finished, SymbolEntered event will be raised.
        /// </remarks>
        public void ShowSymbolEntryControl(string initialText)
        {
            // Anchors the popup at the horizontal center of the control's top edge, in screen
            // coordinates.
            var controlLocation = this.PointToScreen(new Point(this.ClientSize.Width / 2, 0));
            var controlPadding = new Padding(14);
            // processSymbolEntryResult receives the dialog result, the entered text and the
            // modifier keys once the popup closes.
            _symbolEntryController.Show(this, controlLocation, HorizontalAlignment.Center, System.Windows.Forms.VisualStyles.VerticalAlignment.Center,
                controlPadding, false, initialText, processSymbolEntryResult, true);
        }

        #region IGridViewModel State Providing

        /// <summary>
        /// Checks visibility of specified column for user
        /// (takes into account if column is in fact visible for user using view port and layout state).
        /// </summary>
        /// <param name="dataSourceColumnIndex">Column index to check visibility.</param>
        /// <returns>True if column is visible for user.</returns>
        public bool IsColumnVisible(int dataSourceColumnIndex)
        {
            // Maps the data source index to its column key, then finds the grid column with that
            // field name; an index past the end gives null and so false.
            var column = _dataSource.Columns.ElementAtOrDefault(dataSourceColumnIndex);
            if (column == null) return false;
            var bandedGridColumn = _gridView.Columns.OfType<BandedGridColumn>()
                .FirstOrDefault(gridColumn => gridColumn.FieldName == column.Key);
            // Also false while this control itself is hidden; true only when the column is on
            // screen at the current horizontal scroll position.
            return this.Visible && bandedGridColumn != null && _gridView.IsColumnVisibleOnScreen(bandedGridColumn, true);
        }

        /// <summary>
        /// Checks visibility of specified row for user
        /// (takes into account if row is in fact visible for user using view port and layout state).
        /// </summary>
        /// <param name="dataSourceRowIndex">Row index to check visibility.</param>
        /// <returns>True if row is visible for user.</returns>
        public bool IsRowVisible(int dataSourceRowIndex)
        {
            // small performance optimization, quicker to check is tab control visible than "IsRowVisable"
            if (!this.Visible) return false;
            // Converts the data source index to a grid row handle; an invalid handle means the row
            // is gone, and the Hidden state means the row is scrolled out of view.
            var rowHandle = _gridView.GetRowHandle(dataSourceRowIndex);
            return _gridView.IsValidRowHandle(rowHandle) && _gridView.IsRowVisible(rowHandle) != RowVisibleState.Hidden;
        }

        /// <summary>
        /// Synchronizes state of UI with data source.
        /// </summary>
        public void Synchronize()
        {
            // Columns are synchronized first so captions are fitted against the final column set.
            // LayoutChanged then recalculates the view before listeners hear that cell visibility
            // may have changed, and the changed cells and captions are repainted.
            this.synchronizeColumns();
            this.adjustSecondLevelBandCaptions();
            _gridView.LayoutChanged();
            this.onCellVisibilityChanged();
            this.Refresh();
        }

        /// <summary>
        /// Returns index of focused column in the data source.
        /// </summary>
        /// <returns>Index of focused column in the data source.</returns>
        public int GetFocusedColumnIndex()
        {
            // int.MinValue means no column has focus, the same value onFocusedCellDataChanged
            // reports for an absent cell. The column handle serves as the data source column
            // index, just as refreshCells passes it to GetCell.
            if (_gridView.FocusedColumn == null) return int.MinValue;
            return _gridView.FocusedColumn.ColumnHandle;
        }

        /// <summary>
        /// Returns index of focused row in the data source.
        /// </summary>
        /// <returns>Index of focused row in the data source.</returns>
        public int GetFocusedRowIndex()
        {
            // Converts the focused row handle back to its data source row index.
            return _gridView.GetFocusedDataSourceRowIndex();
        }

        /// <summary>
        /// Set focused row
        /// </summary>
        /// <param name="dataSourceRowIndex">Row index to focus in data source.</param>
        public void SetFocusedRowIndex(int dataSourceRowIndex)
        {
            // if row is removed - do nothing
            var rowHandle = _gridView.GetRowHandle(dataSourceRowIndex);
            if (!_gridView.IsValidRowHandle(rowHandle)) return;
            _gridView.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// Gets description of the top row for the current viewport.
        /// </summary>
        /// <returns>Row in the data source.</returns>
        public int GetTopRowIndex()
        {
            // TopRowIndex is a visible index, so it is turned into a row handle and then into a
            // data source row index.
            var visibleTopRow = _gridView.TopRowIndex;
            var rowHandle = _gridView.GetVisibleRowHandle(visibleTopRow);
            return _gridView.GetDataSourceRowIndex(rowHandle);
        }

        /// <summary>
        /// Set top row
        /// </summary>
        /// <param name="dataSourceRowIndex">Row index to set for top row in data source.</param>
        public void SetTopRowIndex(int dataSourceRowIndex)
        {
            // if row is removed - do nothing
            var rowHandle = _gridView.GetRowHandle(dataSourceRowIndex);
            if (!_gridView.IsValidRowHandle(rowHandle)) return;
            // The grid expects a visible index here, so the handle is converted back; this is the
            // inverse of GetTopRowIndex.
            _gridView.TopRowIndex = _gridView.GetVisibleIndex(rowHandle);
        }

        /// <summary>
        /// Center and focus specified row.
        /// </summary>
        /// <param name="dataSourceRowIndex">Row to be centered.</param>
        public void CenterRow(int dataSourceRowIndex)
        {
            // Indices outside the data source's row count are logged and ignored rather than
            // passed to the grid.
            if (dataSourceRowIndex < 0 || dataSourceRowIndex >= _dataSource.Rows.Count())
            {
                Log.Error("[OptionWindowControl.CenterRow] Invalid data source row index specified: {0}.", dataSourceRowIndex);
                return;
            }

            var rowHandle = _gridView.GetRowHandle(dataSourceRowIndex);
            // An index inside the row count can still map to no valid row handle; that case is
            // logged and ignored too.
            if (!_gridView.IsValidRowHandle(rowHandle))
            {
                Log.Error("[OptionWindowControl.CenterRow] Invalid row handle received for data source row index: {0}.", dataSourceRowIndex);
                return;
            }
            // Recalculates the view first so that the count of rows on screen reflects the current
            // size and font.
            _gridView.LayoutChanged();
            var visibleRowHandle = _gridView.GetVisibleIndex(rowHandle);
            var numberOfRowsOnScreen = ((GridViewInfo)_gridView.GetViewInfo()).RowsInfo.Count;
            // Places the row about halfway down the screen. With the row at visible index 40 and
            // 20 rows on screen, the top becomes 30. Near the start, such as index 5, the result
            // is negative and is clamped to 0, so the row stays above center.
            var targetVisibleRowHandle = visibleRowHandle - numberOfRowsOnScreen / 2;
            if (targetVisibleRowHandle < 0) targetVisibleRowHandle = 0;
            _gridView.TopRowIndex = targetVisibleRowHandle;
            _gridView.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// Gets indices of all rows in the same order as they are displayed.
        /// </summary>
        /// <returns>Rows indices in the same order as they are displayed.</returns>
        public IEnumerable<int> GetOrderedRowIndices()
        {
            // Walks the visible positions from 0 to RowCount - 1 and maps each back to its data
            // source index, so the result follows the current sorting.
            var result = new List<int>(_gridView.RowCount);
            for (var visibleIndex = 0; visibleIndex < _gridView.RowCount; visibleIndex++)
            {
                var rowHandle = _gridView.GetVisibleRowHandle(visibleIndex);
                var dataSourceRowIndex = _gridView.GetDataSourceRowIndex(rowHandle);
                result.Add(dataSourceRowIndex);
            }
            return result;
        }

        /// <summary>
        /// Gets indices of all columns in the same order as they are displayed.
        /// </summary>
        /// <returns>Columns indices in the same order as they are displayed.</returns>
        public IEnumerable<int> GetOrderedColumnIndices()
        {
            // Gives column handles in on-screen order and covers only the visible columns.
            var result = new List<int>(_gridView.VisibleColumns.Count);
            for (var visibleIndex = 0; visibleIndex < _gridView.VisibleColumns.Count; visibleIndex++)
            {
                var columnHandle = _gridView.VisibleColumns[visibleIndex].ColumnHandle;
                result.Add(columnHandle);
            }
            return result;
        }

        #endregion

        #region IGridViewModel State Modification

        /// <summary>
        /// Scroll grid view to the left.
        /// </summary>
        public void ScrollToLeft()
        {
            // Zero is the leftmost horizontal scroll position.
            _gridView.LeftCoord = 0;
        }

        /// <summary>
        /// Move the strike band to specified position
        /// </summary>
        /// <param name="position">Position to move strike band to.</param>
        public void MoveStrikeBand(ItemRelativePosition position)
        {
            // Looks for a top-level band named Strike; addColumns names bands after each data
            // source column's BandKey, so nothing moves unless some band key has that value.
            var strikeBand = _gridView.Bands.Cast<GridBand>().FirstOrDefault(band => band.Name == "Strike");
            if (strikeBand == null) return;
            // Begin moves the band to index 0, End to the current band count, and any other
            // position to the middle; with 5 bands the middle target is index 2.
            switch (position)
            {
                case ItemRelativePosition.Begin:
                    _gridView.Bands.MoveTo(0, strikeBand);
                    break;
                case ItemRelativePosition.End:
                    _gridView.Bands.MoveTo(_gridView.Bands.Count, strikeBand);
                    break;
                default:
                    _gridView.Bands.MoveTo(_gridView.Bands.Count / 2, strikeBand);
                    break;
            }
        }

        /// <summary>
        /// Refreshes state of the Grid Window.
        /// </summary>
        public void Refresh()
        {
            // Cells are refreshed first, then top-level captions; each step repaints only entries
            // whose data source flag marks them as changed.
            this.refreshCells();
            this.refreshTopLevelBandCaptions(false);
        }

        #endregion
            
        #region IArchiveSeriablizable Impl

        /// <summary>
        /// Serializes this instance using an archive.
        /// </summary>
        /// <param name="archive">The archive that is used for serialization.</param>
        public void Serialize(IBitWriter archive)
        {
            Log.Debug("[OptionWindowControl.Serialize] Started. Version: {0}.", SERIALIZATION_VERSION);
            // The version byte must come before the payload so that Deserialize can choose the
            // matching reader.
            archive.WriteByte(SERIALIZATION_VERSION);
            this.serializeRecentVersion(archive);
            Log.Debug("[OptionWindowControl.Serialize] Finished.");
        }

        /// <summary>
        /// Deserializes this instance using the given archive.
        /// </summary>
        /// <param name="archive">The archive that is used for deserialization.</param>
        public void Deserialize(IBitReader archive)
        {
            QUAREVIAUtils.VerifyArgumentNotNull(archive, nameof(archive));
            // Reads the version byte written by Serialize; any value other than 1 goes to the
            // failing Verify call, and no layout is read.
            var version = archive.ReadByte();
            Log.Info("[OptionWindowControl.Deserialize] Started. Version: {0}.", version);
            if (version == 1)
            {
                this.deserializeVersion1(archive);
            }
            else
            {
                QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", version, GetType());
            }
            // Captions are rebuilt from the data source after the grid layout is restored,
            // whichever branch ran above.
            this.refreshTopLevelBandCaptions(true);
            Log.Info("[OptionWindowControl.Deserialize] Finished.");
        }
         
        #endregion

        /// <summary>
        /// Gets the size that "perfectly" fits all the columns and a given amount of rows?
        /// </summary>
        public Size GetFitSize()
        {
            // Asks the grid for a size that fits every column and all current rows.
            return _gridView.GetFitSize(_gridView.RowCount);
        }

        /// <summary>
        /// Sets visual style.
        /// </summary>
        /// <param name="style">Style.</param>
        public void SetStyle(OptionGridStyle style)
        {
            // Set first because assignStyleToGridView and the later color merges read this flag.
            _useHighContrast = style.UseHighContrast;
            _clipboardManager.UseHighContrast = style.UseHighContrast;
            this.setFont(style.FontSize);
            this.assignStyleToGridView(style);
            // Computed before the forced caption refresh because every caption's markup embeds
            // this color; without forcing, unchanged captions would keep the old color.
            _optionParameterNameTextColor = getOptionParametersHeaderTextColor(style);
            this.refreshTopLevelBandCaptions(true);
            // Repaints the rows so cells are drawn with the new table colors.
            _gridView.InvalidateRows();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // A resize changes which rows and columns are on screen, so listeners are told to
            // check cell visibility again.
            base.OnSizeChanged(e);
            this.onCellVisibilityChanged();
        }

        #endregion

        #region Private Routines

        /// <summary>
        /// Blends the header text and back colors per channel. When the text is darker than the
        /// background, text weighs 0.8 and the background 0.2; otherwise the weights are 0.6 and
        /// 0.4. For white text on a black header, the text is brighter, so each channel is 255 ×
        /// 0.6, about 153, plus 0 from the background. Because the weights add to one and each part
        /// is truncated, every channel stays within 0 to 255.
        /// </summary>
        private Color getOptionParametersHeaderTextColor(OptionGridStyle style)
        {
            var backBrightness = ColorUtilities.GetBrightness(style.HeaderBackColor);
            var textBrightness = ColorUtilities.GetBrightness(style.HeaderTextColor);
            var modifiedBackMultiplier = textBrightness < backBrightness ? 0.8d : 0.6d;
            var backColor = multiplyColor(1 - modifiedBackMultiplier, style.HeaderBackColor);
            var foreColor = multiplyColor(modifiedBackMultiplier, style.HeaderTextColor);
            return Color.FromArgb(backColor.R + foreColor.R, backColor.G + foreColor.G, backColor.B + foreColor.B);
        }

        /// <summary>
        /// Scales each channel and truncates toward zero; the alpha value is not carried over, so
        /// the result is opaque.
        /// </summary>
        private Color multiplyColor(double multiplier, Color color)
        {
            return Color.FromArgb((int)(color.R * multiplier), (int)(color.G * multiplier), (int)(color.B * multiplier));
        }

        /// <summary>
        /// Only right clicks open the context menu; other buttons are left to the grid.
        /// </summary>
        private void onGridControlMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.openContextMenu(e.Location);
            }
        }

        private void onGridControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only left double clicks request the default double-click view, carrying the hit
            // context of the clicked spot.
            if (e.Button != MouseButtons.Left) return;

            var actionContext = this.createHitActionContext(e.Location);
            var eventArgs = new CommandExecutionRequestedEventArgs(
                OptionWindowCommand.OpenDefaultDoubleClickView, actionContext);
            CommandExecutionRequested.InvokeEventHandler(this, eventArgs);
        }

        /// <summary>
        /// Listeners fill ContextMenuData on the event args; if it is null or the shared Empty
        /// instance, no menu is shown.
        /// </summary>
        private void openContextMenu(Point hitLocation)
        {
            var actionContext = this.createHitActionContext(hitLocation);
            var contextMenuRequestedEventArgs = new ContextMenuRequestedEventArgs(actionContext);
            ContextMenuRequested.InvokeEventHandler(this, contextMenuRequestedEventArgs);
            if (contextMenuRequestedEventArgs.ContextMenuData == null
                || ReferenceEquals(contextMenuRequestedEventArgs.ContextMenuData, OptionWindowContextMenuData.Empty))
            {
                return;
            }

            _contextMenuManager.ShowMenu(this, contextMenuRequestedEventArgs.ContextMenuData, hitLocation);
        }

        /// <summary>
        /// Unknown commands are ignored. CopyAll is carried out here, with plain-text band captions
        /// keyed by band name. SaveColumnsAsDefault continues only after the user answers Yes.
        /// Every other command, and a confirmed save, is raised as CommandExecutionRequested with
        /// the hit context at the menu's position.
        /// </summary>
        private void onContextMenuCommandSelected(object sender, ContextMenuCommandSelectedEventArgs e)
        {
            if (e.Command == OptionWindowCommand.Unknown) return;

            if (e.Command == OptionWindowCommand.CopyAll)
            {
                // Plain captions are used because the clipboard receives text, not header markup;
                // each grid band is looked up in the data source by its name.
                var bandIdToCaptionDictionary = _gridView.Bands.OfType<GridBand>()
                    .ToDictionary(band => band.Name, band => formatPlainCaption(_dataSource.GetBand(band.Name).BandCaptionData));
                _clipboardManager.CopyAll(bandIdToCaptionDictionary);
                return;
            }
            if (e.Command == OptionWindowCommand.SaveColumnsAsDefault)
            {
                var dialogResult = MessageBox.Show(this, Resources.DialogMessageSaveColumnsAsDefault,
                    Resources.DialogTitleSaveColumnsAsDefault,
                    new[]
                    {
                        new MessageBoxCustomButton(MessageBoxDialogResult.Yes, "Yes"),
                        new MessageBoxCustomButton(MessageBoxDialogResult.No, "No")
                    },
                    MessageBoxIcon.Question, MessageBoxDialogResult.Yes, MessageBoxDialogResult.No, false);
                // Any answer other than Yes stops here, and no command is raised.
                if (dialogResult != MessageBoxDialogResult.Yes) return;
            }
            var actionContext = this.createHitActionContext(e.Position);
            var eventArgs = new CommandExecutionRequestedEventArgs(e.Command, actionContext);
            CommandExecutionRequested.InvokeEventHandler(this, eventArgs);
        }

        /// <summary>
        /// Hit-tests the point and gathers the context. A band is included only when a top-level
        /// band was hit. The column comes from a second-level band's single column or from the hit
        /// column. A row is included only when the hit maps to a data source row, so header hits
        /// give a null row.
        /// </summary>
        private OptionWindowActionContext createHitActionContext(Point hitLocation)
        {
            var hitInfo = _gridView.CalcHitInfo(hitLocation);
            var areaType = convertHitArea(hitInfo);
            var band = hitInfo.Band != null && hitInfo.Band.BandLevel == 0 ? _dataSource.GetBand(hitInfo.Band.Name) : null;
            IOptionWindowColumn column;
            if (hitInfo.Band != null && hitInfo.Band.BandLevel != 0) column = this.findColumnByUniqueName(hitInfo.Band.Columns[0].FieldName);
            else column = hitInfo.Column == null ? null : this.findColumnByUniqueName(hitInfo.Column.FieldName);
            var dataSourceRowIndex = _gridView.GetDataSourceRowIndex(hitInfo.RowHandle);
            // A negative data source index means no row was hit; otherwise ElementAt walks the
            // data source's rows up to that index.
            var row = dataSourceRowIndex < 0 ? null : _dataSource.Rows.ElementAt(dataSourceRowIndex);
            return new OptionWindowActionContext(areaType, band, column, row);
        }

        /// <summary>
        /// Cell hits map to Cell. Band hits map to Band for top-level bands and to Column for
        /// second-level bands, which stand in for the hidden column headers. Every other hit maps
        /// to Empty.
        /// </summary>
        private static OptionWindowAreaType convertHitArea(BandedGridHitInfo hitInfo)
        {
            switch (hitInfo.HitTest)
            {
                case BandedGridHitTest.RowCell:
                    return OptionWindowAreaType.Cell;
                case BandedGridHitTest.Band:
                    return hitInfo.Band != null && hitInfo.Band.BandLevel == 0 ? OptionWindowAreaType.Band : OptionWindowAreaType.Column;
            }
            return OptionWindowAreaType.Empty;
        }

        /// <summary>
        /// Header, row, selection and border colors come from the style; every foreground color
        /// goes through CalculateForeColor with its matching background and the high-contrast flag.
        /// </summary>
        private void assignStyleToGridView(OptionGridStyle style)
        {
            _gridView.TableStyle.HeaderBackColor = style.HeaderBackColor;
            _gridView.TableStyle.HeaderSplitterLeftColor = style.HeaderDividerColor;
            _gridView.TableStyle.HeaderSplitterRightColor = style.HeaderDividerShadowColor;
            _gridView.TableStyle.HeaderTextColor = Utility.CalculateForeColor(style.HeaderTextColor, style.HeaderBackColor, _useHighContrast);
            _gridView.TableStyle.EvenRowBackColor = style.EvenRowBackColor;
            _gridView.TableStyle.OddRowBackColor = style.OddRowBackColor;
            _gridView.TableStyle.RowColumnDividerColor = style.RowColumnDividerColor;
            _gridView.TableStyle.EvenRowTextColor = Utility.CalculateForeColor(style.TextColor, style.EvenRowBackColor, _useHighContrast);
            _gridView.TableStyle.OddRowTextColor = Utility.CalculateForeColor(style.TextColor, style.OddRowBackColor, _useHighContrast);
            _gridView.TableStyle.SelectionBackColor = style.SelectionBackColor;
            _gridView.TableStyle.SelectionForeColor = Utility.CalculateForeColor(style.SelectionForeColor, style.SelectionBackColor, _useHighContrast);
            _gridView.TableStyle.TableBorderColor = style.TableBorderColor;
            // The first top-level band without children is treated as the strike band. Its column
            // is painted in header colors so it reads like a row header, as addColumns also does
            // for new strike columns.
            var strikeBand = _gridView.Bands.Cast<GridBand>().FirstOrDefault(band => band.Children.Count == 0);
            if (strikeBand != null)
            {
                strikeBand.Columns[0].AppearanceCell.BackColor = style.HeaderBackColor;
                // The column's current cell foreground is adjusted against the new header
                // background.
                strikeBand.Columns[0].AppearanceCell.ForeColor = Utility.CalculateForeColor(strikeBand.Columns[0].AppearanceCell.ForeColor, style.HeaderBackColor, _useHighContrast);
            }
        }

        /// <summary>
        /// Delete asks processRemoveCommand to remove the columns of the selected band.
        /// </summary>
        private void onGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.processRemoveCommand();
            }
        }

        /// <summary>
        /// Processes 'Delete' key command which is suppose to remove column or band from the current view.
        /// </summary>
        private void processRemoveCommand()
        {
            var columnsOrLegsForRemove = new List<IOptionWindowColumn>();
            // Nothing happens when no band is selected.
            if (_gridView.SelectedBand == null) return;

            // A band with children is a top-level group, so all its columns are requested for
            // removal; a band without children holds one column directly. Columns are only
            // requested here; grid columns disappear when Synchronize later finds their keys gone
            // from the data source.
            if (_gridView.SelectedBand.HasChildren)
            {
                foreach (GridBand childBand in _gridView.SelectedBand.Children)
                {
                    var column = this.findColumnByUniqueName(childBand.Columns[0].FieldName);
                    columnsOrLegsForRemove.Add(column);
                }
            }
            else
            {
                var column = this.findColumnByUniqueName(_gridView.SelectedBand.Columns[0].FieldName);
                columnsOrLegsForRemove.Add(column);
            }
            if (columnsOrLegsForRemove.Count > 0) ColumnsRemovalRequested.InvokeEventHandler(this, new DataEventArgs<IEnumerable<IOptionWindowColumn>>(columnsOrLegsForRemove));
        }

        /// <summary>
        /// Linear search on the column key, which doubles as the grid field name; returns null when
        /// no column has that key.
        /// </summary>
        private IOptionWindowColumn findColumnByUniqueName(string uniqueName)
        {
            return _dataSource.Columns.FirstOrDefault(column => column.Key == uniqueName);
        }

        /// <summary>
        /// Call only on addition\deletion column and only from UI thread.
        /// </summary>
        private void synchronizeColumns()
        {
            // Additions run before removals; both compare grid columns with data source columns by
            // key.
            addColumns();
            removeColumns();
        }

        private void removeColumns()
        {
            // The horizontal scroll offset is saved here and restored at the end so that removing
            // bands does not make the view jump.
            var leftCoordToRestore = _gridView.LeftCoord;

            // Columns are collected first because removing them from _gridView.Columns inside its
            // own loop would change the collection being enumerated.
            var bandedGridColumnsToRemove = new List<BandedGridColumn>();
            foreach (BandedGridColumn column in _gridView.Columns)
            {
                if (this.findColumnByUniqueName(column.FieldName) == null) bandedGridColumnsToRemove.Add(column);
            }
            // A column's owner band is either a top-level band with no parent, the strike layout,
            // which is removed along with the column, or a child band, which is detached from its
            // parent. A parent left with no children is removed as well.
            foreach (var column in bandedGridColumnsToRemove)
            {
                var columnOwnerBand = column.OwnerBand;
                var parentBand = columnOwnerBand.ParentBand;
                _gridView.Columns.Remove(column);
                if (parentBand == null)
                {
                    _gridView.Bands.Remove(columnOwnerBand);
                    continue;
                }
                parentBand.Children.Remove(columnOwnerBand);
                if (parentBand.Children.Count == 0) _gridView.Bands.Remove(parentBand);
            }

            _gridView.LeftCoord = leftCoordToRestore;
        }

        private void addColumns()
        {
            // Holds the last added column so it can be scrolled into view; stays null when nothing
            // was added.
            BandedGridColumn latestColumn = null;
            foreach (var dataSourceColumn in _dataSource.Columns)
            {
                // Existing columns are left untouched, so repeated Synchronize calls only add new
                // keys.
                if (_gridView.Columns.ColumnByFieldName(dataSourceColumn.Key) != null) continue;
                var column = _gridView.Columns.Add();
                latestColumn = column;
                column.FieldName = dataSourceColumn.Key;
                column.Name = dataSourceColumn.Key;
                column.Visible = true;
                // Sortable columns start in ascending order and allow sorting; the others neither
                // sort nor allow it.
                column.SortOrder = dataSourceColumn.IsSortable ? ColumnSortOrder.Ascending : ColumnSortOrder.None;
                column.OptionsColumn.AllowEdit = false;
                column.OptionsColumn.AllowShowHide = false;
                column.AppearanceHeader.Font = _font;
                column.AppearanceCell.Font = _font;
                column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
                column.OptionsColumn.AllowSort = dataSourceColumn.IsSortable ? DefaultBoolean.True : DefaultBoolean.False;
                // Top-level bands are found by the column's BandKey, or created when missing.
                var band = _gridView.Bands[dataSourceColumn.BandKey];
                if (band == null)
                {
                    band = _gridView.Bands.Add();
                    band.Name = dataSourceColumn.BandKey;
                    band.AppearanceHeader.Font = _font;
                }
                // A Strike band owns its column directly and paints its cells in the header
                // background. Any other band gets a child band named after the column key, which
                // becomes the visible column header. removeColumns, adjustSecondLevelBandCaptions
                // and adjustBandWidth all rely on this two-level shape.
                if (_dataSource.GetBand(band.Name).BandType == BandType.Strike)
                {
                    column.OwnerBand = band;
                    column.AppearanceCell.BackColor = _gridView.TableStyle.HeaderBackColor;
                }
                else
                {
                    var strikeBand = new GridBand();
                    strikeBand.Name = dataSourceColumn.Key;
                    strikeBand.AppearanceHeader.Font = _font;
                    column.OwnerBand = strikeBand;
                    band.Children.Add(strikeBand);
                }
            }

            // Scrolls so that the newest column is visible.
            if (latestColumn != null) _gridView.MakeColumnVisible(latestColumn);
        }

        /// <summary>
        /// Does nothing while a band or column is being dragged or resized. Otherwise each
        /// top-level band's caption is rebuilt from its data source band when that band has new
        /// data, or always when forced, and the flag is then cleared.
        /// </summary>
        private void refreshTopLevelBandCaptions(bool forceUpdate)
        {
            if (_gridView.IsDraggingState || _gridView.IsSizingState) return;
            foreach (GridBand band in _gridView.Bands)
            {
                var dataSourceBand = _dataSource.GetBand(band.Name);
                if (dataSourceBand.HasNewData || forceUpdate)
                {
                    band.Caption = this.formatCaption(dataSourceBand.BandCaptionData);
                    dataSourceBand.HasNewData = false;
                }
            }
        }

        /// <summary>
        /// Visits each top-level band; the overload below handles its children.
        /// </summary>
        private void adjustSecondLevelBandCaptions()
        {
            foreach (GridBand band in _gridView.Bands)
            {
                this.adjustSecondLevelBandCaptions(band);
            }
        }

        /// <summary>
        /// A top-level band without children is the strike band and keeps its own caption. A band
        /// with children has each child's column fitted. A second-level band passed in directly, as
        /// from width events, is fitted itself.
        /// </summary>
        private void adjustSecondLevelBandCaptions(GridBand gridBand)
        {
            if (gridBand.BandLevel == 0 && !gridBand.HasChildren) return;
            var childBands = gridBand.HasChildren ? gridBand.Children.OfType<GridBand>() : new GridBand[] { gridBand };
            foreach (var childBand in childBands)
            {
                var column = childBand.Columns[0];
                var dataSourceColumn = findColumnByUniqueName(column.FieldName);
                if (dataSourceColumn == null)
                {
                    Log.Error("[OptionWindowControl.adjustSecondLevelBandCaptions] Data source column is not found for grid column {0}", column.FieldName);
                    continue;
                }
                // The long caption is tried first; if the column's best width then exceeds its
                // current width, the short caption replaces it on both the column and its owner
                // band, which is the visible header.
                column.Caption = dataSourceColumn.LongCaption;
                column.OwnerBand.Caption = dataSourceColumn.LongCaption;
                if (column.GetBestWidth() > column.Width)
                {
                    column.Caption = dataSourceColumn.ShortCaption;
                    column.OwnerBand.Caption = dataSourceColumn.ShortCaption;
                }
            }
        }

        /// <summary>
        /// Builds the clipboard caption, where a parameter adds text only if it has a value. With
        /// DTE 30 and nothing else, the result is Caption (DTE=30); with no parameter values it is
        /// the bare caption. Expiration never has a what-if value.
        /// </summary>
        private static string formatPlainCaption(BandCaptionData bandCaptionData)
        {
            var parameter = bandCaptionData.OptionCalculationParameterData;
            var parameterList = new StringBuilder();
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(UNDERLYING_PRICE_PARAMETER_NAME, parameter.UnderlyingPrice, parameter.WhatIfUnderlyingPrice));
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(DAYS_TO_EXPIRATION_PARAMETER_NAME, parameter.DaysToExpiration, parameter.WhatIfDaysToExpiration));
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(EXPIRATION_PARAMETER_NAME, parameter.ExpirationDate, string.Empty));
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(VOLATILITY_PARAMETER_NAME, parameter.Volatility, parameter.WhatIfVolatility));
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(IMPLIED_VOLATILITY_SHIFT_PARAMETER_NAME, parameter.ImpliedVolatilityShift, parameter.WhatIfImpliedVolatilityShift));
            parameterList.AppendFormat(formatPlainOptionCalculationParameter(INTEREST_RATE_PARAMETER_NAME, parameter.InterestRate, parameter.WhatIfInterestRate));
            if (parameterList.Length > 0)
            {
                // TrimEnd drops the spacer after the last parameter.
                var param = parameterList.ToString().TrimEnd();
                return string.Format(PLAIN_BAND_CAPTION_TEMPLATE, bandCaptionData.Caption, param);
            }
            return bandCaptionData.Caption;
        }

        /// <summary>
        /// Chooses by which values are present: actual only gives name=actual, what-if only gives
        /// name=whatif, both give name=whatif(actual), and neither gives an empty string. Every
        /// non-empty result ends with the spacer.
        /// </summary>
        private static string formatPlainOptionCalculationParameter(string parameterName, string actualValue, string whatIfValue)
        {
            if (string.IsNullOrEmpty(whatIfValue))
            {
                if (!string.IsNullOrEmpty(actualValue)) return string.Format(PLAIN_OPTION_PARAMETER_TEMPLATE + INTER_PARAMETER_SPACE, parameterName, actualValue);
                return string.Empty;
            }
            if (string.IsNullOrEmpty(actualValue)) return string.Format(PLAIN_OPTION_PARAMETER_TEMPLATE + INTER_PARAMETER_SPACE, parameterName, whatIfValue);
            return string.Format(PLAIN_WHAT_IF_AND_ACTUAL_OPTION_PARAMETER_TEMPLATE + INTER_PARAMETER_SPACE, parameterName, whatIfValue, actualValue);
        }

        /// <summary>
        /// Markup version of formatPlainCaption, with the same parameter order; when no parameter
        /// has a value, the caption is simply bold.
        /// </summary>
        private string formatCaption(BandCaptionData bandCaptionData)
        {
            var parameter = bandCaptionData.OptionCalculationParameterData;
            var parameterList = new StringBuilder();
            parameterList.AppendFormat(formatOptionCalculationParameter(UNDERLYING_PRICE_PARAMETER_NAME, parameter.UnderlyingPrice, parameter.WhatIfUnderlyingPrice));
            parameterList.AppendFormat(formatOptionCalculationParameter(DAYS_TO_EXPIRATION_PARAMETER_NAME, parameter.DaysToExpiration, parameter.WhatIfDaysToExpiration));
            parameterList.AppendFormat(formatOptionCalculationParameter(EXPIRATION_PARAMETER_NAME, parameter.ExpirationDate, string.Empty));
            parameterList.AppendFormat(formatOptionCalculationParameter(VOLATILITY_PARAMETER_NAME, parameter.Volatility, parameter.WhatIfVolatility));
            parameterList.AppendFormat(formatOptionCalculationParameter(IMPLIED_VOLATILITY_SHIFT_PARAMETER_NAME, parameter.ImpliedVolatilityShift, parameter.WhatIfImpliedVolatilityShift));
            parameterList.AppendFormat(formatOptionCalculationParameter(INTEREST_RATE_PARAMETER_NAME, parameter.InterestRate, parameter.WhatIfInterestRate));
            if (parameterList.Length > 0)
            {
                var param = parameterList.ToString().TrimEnd();
                return string.Format(BAND_CAPTION_TEMPLATE, bandCaptionData.Caption, param);
            }
            return string.Format(SIMPLE_BAND_CAPTION_TEMPLATE, bandCaptionData.Caption);
        }

        /// <summary>
        /// Covers the same cases as formatPlainOptionCalculationParameter, but with markup that
        /// colors the name with _optionParameterNameTextColor, highlights a what-if value and puts
        /// any actual value after it in parentheses.
        /// </summary>
        private string formatOptionCalculationParameter(string parameterName, string actualValue, string whatIfValue)
        {
            if (string.IsNullOrEmpty(whatIfValue))
            {
                if (!string.IsNullOrEmpty(actualValue)) return string.Format(ACTUAL_OPTION_PARAMETER_TEMPLATE,
                        _optionParameterNameTextColor.R, _optionParameterNameTextColor.G, _optionParameterNameTextColor.B, parameterName, actualValue);
                return string.Empty;
            }
            if (string.IsNullOrEmpty(actualValue)) return string.Format(WHAT_IF_OPTION_PARAMETER_TEMPLATE + INTER_PARAMETER_SPACE,
                _optionParameterNameTextColor.R, _optionParameterNameTextColor.G, _optionParameterNameTextColor.B, parameterName, whatIfValue);
            return string.Format(WHAT_IF_AND_ACTUAL_OPTION_PARAMETER_TEMPLATE + INTER_PARAMETER_SPACE,
                _optionParameterNameTextColor.R, _optionParameterNameTextColor.G, _optionParameterNameTextColor.B, parameterName, whatIfValue, actualValue);
        }

        /// <summary>
        /// Only cells whose data source flag marks them as changed are invalidated, and the flag is
        /// cleared so the next refresh skips them. BeginInvalidate and EndInvalidate wrap the pass,
        /// and the finally block runs EndInvalidate even if GetCell throws.
        /// </summary>
        private void refreshCells()
        {
            try
            {
                _gridView.BeginInvalidate();
                for (var rowIndex = 0; rowIndex < _gridView.DataRowCount; rowIndex++)
                {
                    // rowIndex is a data source index here and is converted to a grid handle for
                    // invalidation, while the column handle serves as the data source column
                    // index.
                    var rowHandle = _gridView.GetRowHandle(rowIndex);
                    foreach (BandedGridColumn gridColumn in _gridView.Columns)
                    {
                        var dataSourceCell = _dataSource.GetCell(rowIndex, gridColumn.ColumnHandle);
                        if (dataSourceCell.HasNewData)
                        {
                            dataSourceCell.HasNewData = false;
                            _gridView.InvalidateRowCell(rowHandle, gridColumn); 
                        }
                    }
                }
            }
            finally
            {
                _gridView.EndInvalidate();
            }
        }

        private void onCellVisibilityChanged()
        {
            // Raises CellVisibilityChanged with this control as the sender.
            this.onCellVisibilityChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared with the grid's scroll, width and sort events, which pass the grid view as the
        /// sender.
        /// </summary>
        private void onCellVisibilityChanged(object sender, EventArgs e)
        {
            CellVisibilityChanged.InvokeEventHandler(sender, e);
        }

        /// <summary>
        /// Reports the old and new focus as data source indices; when either side lacks a cell or
        /// column, that side's row and column are both reported as int.MinValue.
        /// </summary>
        private void onFocusedCellDataChanged(object sender, DataChangedEventArgs<DevExpress.XtraGrid.Views.Base.GridCell> e)
        {
            int newRowIndex = int.MinValue; 
            int newColumnIndex = int.MinValue;
            var newCell = e.NewValue;
            if (newCell != null && newCell.Column != null)
            {
                newRowIndex = _gridView.GetDataSourceRowIndex(newCell.RowHandle);
                newColumnIndex = newCell.Column.ColumnHandle;
            }

            int oldRowIndex = int.MinValue;
            int oldColumnIndex = int.MinValue;
            var oldCell = e.OldValue;
            if (oldCell != null && oldCell.Column != null)
            {
                oldRowIndex = _gridView.GetDataSourceRowIndex(oldCell.RowHandle);
                oldColumnIndex = oldCell.Column.ColumnHandle;
            }

            FocusedCellChanged.InvokeEventHandler(this,
                new FocusedCellChangedEventArgs(newRowIndex, newColumnIndex, oldRowIndex, oldColumnIndex));
        }

        /// <summary>
        /// A sort change is reported to listeners as a layout change.
        /// </summary>
        private void onSortedBandChanged(object sender, EventArgs e)
        {
            this.onLayoutChanged();
        }

        /// <summary>
        /// Sets the widths for the band, then picks long or short captions again against those
        /// widths, and marks the request handled.
        /// </summary>
        private void onBestFitBandRequested(object sender, BestFitBandRequestedEventArgs e)
        {
            this.adjustBandWidth(e.Band);
            this.adjustSecondLevelBandCaptions(e.Band);
            e.IsHandled = true;
        }

        /// <summary>
        /// After any band width change, captions are fitted again.
        /// </summary>
        private void onBandWidthChanged(object sender, BandEventArgs e)
        {
            this.adjustSecondLevelBandCaptions(e.Band);
        }

        /// <summary>
        /// A completed drop can move bands or columns, which changes both what is on screen and the
        /// layout.
        /// </summary>
        private void onDragObjectDrop(object sender, DragObjectDropEventArgs e)
        {
            if (e.Canceled == true) return;
            this.onCellVisibilityChanged();
            this.onLayoutChanged();
        }

        private void onLayoutChanged()
        {
            LayoutChanged.InvokeEventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles three cases. A second-level band with no children gets its column's
        /// short-caption best width. A top-level band without children gets the width that fits its
        /// own band caption. A band with children has its caption measured on the first child
        /// column, and if that is wider than the sum of the children's best widths, every child is
        /// widened by the same ratio.
        /// </summary>
        private void adjustBandWidth(GridBand band)
        {
            BandedGridColumn column;
            int childColumnsTotalWidth;
            if (band.HasChildren)
            {
                column = band.Children[0].Columns[0];
                childColumnsTotalWidth = band.Children.OfType<GridBand>()
                    .Sum(childBand => getBestWidth(childBand.Columns[0]));
            }
            else if (band.BandLevel == 0)
            {
                column = band.Columns[0];
                childColumnsTotalWidth = getBestWidth(column);
            }
            else
            {
                column = band.Columns[0];
                column.Width = getBestWidth(column);
                return;
            }
            // Temporarily puts the band caption on the column to measure it, then restores the
            // column's own caption.
            var caption = column.Caption;
            column.Caption = band.Caption;
            var bestWidth = column.GetBestWidth();
            column.Caption = caption;
            if (!band.HasChildren)
            {
                column.Width = bestWidth;
                return;
            }
            // For children with best widths 40 and 60 (total 100) and a band caption needing 150,
            // the difference is 50 and the multiplier 1.5, giving widths 60 and 90. When the
            // caption needs 100 or less, the multiplier is 1. Ceiling keeps the children's total
            // from falling below the caption width.
            var widthDifference = (double)bestWidth - childColumnsTotalWidth;
            var multiplier = 1 + (widthDifference <= 0 ? 0 : widthDifference / childColumnsTotalWidth);
            foreach (GridBand childBand in band.Children)
            {
                var childBandColumn = childBand.Columns[0];
                childBandColumn.Width = (int)Math.Ceiling(getBestWidth(childBandColumn) * multiplier);
            }
        }

        /// <summary>
        /// Measures with the short caption swapped in, then restores the previous caption, so the
        /// width reflects the short caption and the cell content; an unknown column is logged and
        /// measured as it stands.
        /// </summary>
        private int getBestWidth(GridColumn column)
        {
            var dataSourceColumn = this.findColumnByUniqueName(column.FieldName);
            if(dataSourceColumn == null)
            {
                Log.Error("[OptionWindowControl.getBestWidth] Data source column is not found for grid column {0}", column.FieldName);
                return column.GetBestWidth();
            }
            var caption = column.Caption;
            column.Caption = dataSourceColumn.ShortCaption;
            var bestWidth = column.GetBestWidth();
            column.Caption = caption;
            return bestWidth;
        }

        /// <summary>
        /// Each cell value is the data source cell object. Its colors are merged with the grid's
        /// row colors, and its Text replaces the display text. Returns early before a data source
        /// is attached, and logs any non-cell value with the stack trace.
        /// </summary>
        private void onCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (_dataSource == null)
            {
                return;
            }

            var dataSourceCell = e.CellValue as IOptionWindowCell;
            if (dataSourceCell == null)
            {
                Log.Error("[OptionWindowControl.onCustomDrawCell] Cell shouldn't be null. Data source is in incomplete state. Row handle {0}, column id: {1}, column caption {2}.\n {3}", e.RowHandle, e.Column.FieldName, e.Column.Caption, Environment.StackTrace);
                return;
            }
            var gridColors = new BasicColors(e.Appearance.BackColor, e.Appearance.ForeColor);
            var dataSourceColors = new BasicColors(dataSourceCell.BackgroundColor, dataSourceCell.ForegroundColor);
            var mergedColors = Utility.MergeColors(gridColors, dataSourceColors, _useHighContrast);
            e.Appearance.BackColor = mergedColors.BackColor;
            e.Appearance.ForeColor = mergedColors.ForeColor;

            e.DisplayText = dataSourceCell.Text;
        }

        /// <summary>
        /// Letters, digits, punctuation, symbols and space typed without Ctrl open symbol entry
        /// with that character already filled in; only those keys are marked handled.
        /// </summary>
        private void onKeyPress(object sender, KeyPressEventArgs e)
        {
            var isControlPressed = (ModifierKeys & Keys.Control) == Keys.Control;
            var isCharValid = (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSymbol(e.KeyChar) || e.KeyChar == ' ') && !isControlPressed;
            if (isCharValid)
            {
                this.ShowSymbolEntryControl(e.KeyChar.ToString());
            }
            e.Handled = isCharValid;
        }

        /// <summary>
        /// Cancel, empty input and whitespace-only input do nothing. Without exactly the Ctrl
        /// modifier, the trimmed text is the symbol. With Ctrl, input such as SYM,5 or SYM 5 splits
        /// into the symbol SYM and an adjacent strikes count of 5. Input that does not split into
        /// exactly two parts, or whose second part is not a non-negative integer, falls back to the
        /// whole trimmed text with no count.
        /// </summary>
        private void processSymbolEntryResult(DialogResult dialogResult, string userInput, Keys modifierKeys)
        {
            if (dialogResult != DialogResult.OK) return;
            if (string.IsNullOrEmpty(userInput)) return;

            var symbol = userInput.Trim();
            if (string.IsNullOrEmpty(symbol)) return;

            if (modifierKeys != Keys.Control)
            {
                SymbolEntered.InvokeEventHandler(this, new SymbolEnteredEventArgs(symbol, null));
                return;
            }

            // Splits the untrimmed input; RemoveEmptyEntries drops the blanks left by leading,
            // trailing or repeated separators, so SYM, 5 still gives two parts.
            var split = userInput.Split(new[] {ADJACENT_STRIKES_COUNT_SEPARATOR, " "},
                StringSplitOptions.RemoveEmptyEntries); 
            if (split.Length != 2)
            {
                SymbolEntered.InvokeEventHandler(this, new SymbolEnteredEventArgs(symbol, null));
                return;
            }

            int adjacentStrikesCount;
            if ((!int.TryParse(split[1], out adjacentStrikesCount)) || (adjacentStrikesCount < 0))
            {
                SymbolEntered.InvokeEventHandler(this, new SymbolEnteredEventArgs(symbol, null));
                return;
            }

            SymbolEntered.InvokeEventHandler(this, new SymbolEnteredEventArgs(split[0], adjacentStrikesCount));
        }

        #region Serialization

        /// <summary>
        /// Reads the counted byte array written by serializeRecentVersion and hands it to the grid
        /// to restore its layout.
        /// </summary>
        private void deserializeVersion1(IBitReader archive)
        {
            using (var stream = new MemoryStream(archive.ReadCountedByteArray()))
            {
                _gridView.RestoreLayoutFromStream(stream);
            }
        }
    
        /// <summary>
        /// Saves the grid layout into memory and writes it as a counted byte array;
        /// MemoryStream.ToArray still returns the bytes after the stream is closed.
        /// </summary>
        private void serializeRecentVersion(IBitWriter archive)
        {
            using (var stream = new MemoryStream())
            {
                _gridView.SaveLayoutToStream(stream);
                stream.Close();
                archive.WriteCountedByteArray(stream.ToArray());
            }
        }

        #endregion

        /// <summary>
        /// Applies _font to the view's appearances and to every existing column and band header;
        /// BeginUpdate and EndUpdate batch the changes into a single update.
        /// </summary>
        private void assignFontToGridView()
        {
            _gridView.Appearance.BeginUpdate();
            _gridView.Appearance.EvenRow.Font = _font;
            _gridView.Appearance.OddRow.Font = _font;
            _gridView.Appearance.BandPanel.Font = _font;
            _gridView.Appearance.HeaderPanelSelected.Font = _font;
            _gridView.Appearance.HeaderPanel.Font = _font;
            _gridView.Appearance.RowHeader.Font = _font;
            _gridView.Appearance.RowHeaderSelected.Font = _font;
            foreach (BandedGridColumn column in _gridView.Columns)
            {
                column.AppearanceHeader.Font = _font;
                column.AppearanceCell.Font = _font;
            }
            foreach (GridBand band in _gridView.Bands)
            {
                band.AppearanceHeader.Font = _font;
            }
            _gridView.Appearance.EndUpdate();
        }

        /// <summary>
        /// Does nothing when the size is unchanged and a font already exists. Otherwise the old
        /// font is disposed, a new proportional font is created and applied to all grid
        /// appearances, and listeners hear that cell visibility may have changed, since text size
        /// alters what fits on screen.
        /// </summary>
        private void setFont(FontSize fontSize)
        {
            if (_fontSize == fontSize && _font != null) return;

            _fontSize = fontSize;
            _font?.Dispose();
            _font = FontFactory.CreateFont(QUAREVIA.Market.UI.Accessories.Preferences.FontFamily.ProportionalMedium, fontSize);
            this.assignFontToGridView();
            this.onCellVisibilityChanged();
        }

        /// <summary>
        /// Unsubscribes every handler attached in InitializeComponent and the constructor, then
        /// disposes the context menu manager and the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _gridView.CustomDrawCell -= onCustomDrawCell;
                _gridView.TopRowChanged -= onCellVisibilityChanged;
                _gridView.LeftCoordChanged -= onCellVisibilityChanged;
                _gridView.ColumnWidthChanged -= onCellVisibilityChanged;
                _gridView.BandWidthChanged -= onCellVisibilityChanged;
                _gridView.EndSorting -= onCellVisibilityChanged;
                _gridView.KeyDown -= onGridKeyDown;
                _gridView.KeyPress -= onKeyPress;
                _gridView.FocusedCellChanged -= onFocusedCellDataChanged;
                _gridView.SortedBandChanged -= onSortedBandChanged;
                _gridView.BestFitBandRequested -= onBestFitBandRequested;
                _gridView.BandWidthChanged -= onBandWidthChanged;
                _gridView.DragObjectDrop -= onDragObjectDrop;
                _gridTable.MouseClick -= onGridControlMouseClick;
                _gridTable.MouseDoubleClick -= onGridControlMouseDoubleClick;

                _contextMenuManager.ContextMenuCommandSelected -= onContextMenuCommandSelected;
                _contextMenuManager.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Grid control that hosts the banded view and fills this control.
        /// </summary>
        private GridTable _gridTable;
        /// <summary>
        /// Banded view holding the top-level bands, their child bands and the columns; nearly every
        /// member works through it.
        /// </summary>
        private ThemedBandedGridView _gridView;

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._gridTable = new QUAREVIA.Framework.UI.Controls.Table.Grid.GridTable();
            this._gridView = new QUAREVIA.Framework.UI.Controls.Table.Grid.ThemedView.ThemedBandedGridView(null);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.SuspendLayout();
            // 
            // _gridView
            // 
            this._gridView.GridControl = this._gridTable;
            this._gridView.CustomDrawCell += onCustomDrawCell;
            this._gridView.TopRowChanged += onCellVisibilityChanged;
            this._gridView.LeftCoordChanged += onCellVisibilityChanged;
            this._gridView.ColumnWidthChanged += onCellVisibilityChanged;
            this._gridView.BandWidthChanged += onCellVisibilityChanged;
            this._gridView.EndSorting += onCellVisibilityChanged;
            this._gridView.KeyDown += onGridKeyDown;
            this._gridView.KeyPress += onKeyPress;
            this._gridView.FocusedCellChanged += onFocusedCellDataChanged;
            this._gridView.SortedBandChanged += onSortedBandChanged;
            this._gridView.BestFitBandRequested += onBestFitBandRequested;
            this._gridView.BandWidthChanged += onBandWidthChanged;
            this._gridView.DragObjectDrop += onDragObjectDrop;
            // 
            // _gridTable
            // 
            this._gridTable.Dock = DockStyle.Fill;
            this._gridTable.Location = new Point(0, 0);
            this._gridTable.Name = "_gridTable";
            this._gridTable.Size = new Size(420, 235);
            this._gridTable.TabIndex = 0;
            this._gridTable.MainView = this._gridView;
            this._gridTable.ViewCollection.Add(this._gridView);
            this._gridTable.MouseClick += this.onGridControlMouseClick;
            this._gridTable.MouseDoubleClick += this.onGridControlMouseDoubleClick;
            // 
            // OptionWindowControl
            // 
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Controls.Add(this._gridTable);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
