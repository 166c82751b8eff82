/*
 * Chooses which context menu entries the option window shows, based on the clicked area. Build
 * stores the context in a field that the private helpers read, so each helper reflects the most
 * recent Build call. Data cells get a views group, a copy group and a dialog group. Strike cells,
 * bands, columns and any other area get only the copy and dialog groups, and a cell with no column
 * gets an empty menu.
 */
using System.Collections.Generic;
using QUAREVIA.Options.OptionWindow.UI.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Encapsulates the logic of building a <see cref="OptionWindowContextMenuData"/>
    /// instance for a given data-source context and the table's current state.
    /// </summary>
    internal sealed class OptionWindowContextMenuDataBuilder
    {
        private readonly OptionWindowDataSource _dataSource;
        /// <summary>
        /// Starts as Empty and is overwritten by every Build call before any helper reads it.
        /// </summary>
        private OptionWindowActionContext _currentContext;

        public OptionWindowContextMenuDataBuilder(OptionWindowDataSource dataSource)
        {
            _dataSource = dataSource;
            _currentContext = OptionWindowActionContext.Empty;
        }

        /// <summary>
        /// Creates a <see cref="OptionWindowContextMenuData"/> instance tailored for a given data-source context and the table's current state.
        /// </summary>
        public OptionWindowContextMenuData Build(OptionWindowActionContext context)
        {
            _currentContext = context;

            // Band, Column and any unlisted area type share the default menu.
            switch (context.AreaType)
            {
                case OptionWindowAreaType.Cell:
                    return createMenuDataForCell();
                case OptionWindowAreaType.Band:
                case OptionWindowAreaType.Column:
                default:
                    return createDefaultMenuData();
            }
        }

        private OptionWindowContextMenuData createMenuDataForCell()
        {
            // A cell with no column cannot be tied to an option entity, so no menu items are
            // offered.
            if (_currentContext.Column == null)
            {
                return OptionWindowContextMenuData.Empty;
            }

            var column = (OptionWindowColumn) _currentContext.Column;
            // Cells in the strike column get the same menu as bands and columns, without the views
            // group.
            if (_dataSource.IsStrikeOptionEntity(column.OptionEntityId))
            {
                return createDefaultMenuData();
            }

            return createMenuDataForDataCell();
        }

        /// <summary>
        /// Two groups: copy commands first, then dialog commands.
        /// </summary>
        private OptionWindowContextMenuData createDefaultMenuData()
        {
            var contextMenuItemDataA = createCopyRelatedMenuData();
            var contextMenuItemDataB = createDialogRelatedMenuData();

            return new OptionWindowContextMenuData(
                contextMenuItemDataA, contextMenuItemDataB);
        }

        /// <summary>
        /// Data cells put the view commands ahead of the copy and dialog groups.
        /// </summary>
        private OptionWindowContextMenuData createMenuDataForDataCell()
        {
            var contextMenuItemDataA = createViewsRelatedMenuData();
            var contextMenuItemDataB = createCopyRelatedMenuData();
            var contextMenuItemDataC = createDialogRelatedMenuData();

            return new OptionWindowContextMenuData(
                contextMenuItemDataA, contextMenuItemDataB, contextMenuItemDataC);
        }

        private IEnumerable<OptionWindowContextMenuItemData> createViewsRelatedMenuData()
        {
            return new List<OptionWindowContextMenuItemData>
            {
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenTimeAndSalesView),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenSnapQuoteView),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenTradingView),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenIntradayChartView),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenHistoricalChartView)
            };
        }
        
        /// <summary>
        /// CopyToExcel is added only for cell, column and band areas; an area of any other type
        /// reaches this through the default branch and gets just CopyAllToExcel and CopyAll.
        /// </summary>
        private IEnumerable<OptionWindowContextMenuItemData> createCopyRelatedMenuData()
        {
            var menuItemData = new List<OptionWindowContextMenuItemData>();

            if (_currentContext.AreaType == OptionWindowAreaType.Cell ||
                _currentContext.AreaType == OptionWindowAreaType.Column ||
                _currentContext.AreaType == OptionWindowAreaType.Band)
            {
                menuItemData.Add(new OptionWindowContextMenuItemData(OptionWindowCommand.CopyToExcel));
            }

            menuItemData.Add(new OptionWindowContextMenuItemData(OptionWindowCommand.CopyAllToExcel));
            menuItemData.Add(new OptionWindowContextMenuItemData(OptionWindowCommand.CopyAll));

            return menuItemData;
        }

        private IEnumerable<OptionWindowContextMenuItemData> createDialogRelatedMenuData()
        {
            return new List<OptionWindowContextMenuItemData>
            {
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenWhatIfDialog),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenColumnManagerDialog),
                new OptionWindowContextMenuItemData(OptionWindowCommand.SaveColumnsAsDefault),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenOptionPreferencesDialog),
                new OptionWindowContextMenuItemData(OptionWindowCommand.OpenPreferencesDialog)
            };
        }
    }
}
