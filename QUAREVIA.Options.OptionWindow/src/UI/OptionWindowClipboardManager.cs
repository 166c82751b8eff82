using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.BandedGrid;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.Options.OptionWindow.UI
{
    internal sealed class OptionWindowClipboardManager
    {
        private readonly BandedGridView _gridView;

        public OptionWindowClipboardManager(BandedGridView gridView)
        {
            _gridView = gridView;
        }

        public bool UseHighContrast { get; set; }

        /// <summary>
        /// Builds tab-separated text: a row of band captions, a row of column headers, then one
        /// line per visible row.
        /// </summary>
        public void CopyAll(IDictionary<string, string> bandIdToCaptionDictionary)
        {
            var text = new StringBuilder();
            foreach (var band in _gridView.Bands)
            {
                // A band's caption is followed by one tab per child band, or by a single tab for a
                // band without children. A missing caption appends nothing.
                var columnCount = band.HasChildren ? band.Children.Count : 1;
                string caption;
                bandIdToCaptionDictionary.TryGetValue(band.Name, out caption);
                text.Append(caption).Append('\t', columnCount);
            }
            text.AppendLine();
            var columns = _gridView.VisibleColumns;
            // HTML markup is stripped from the headers.
            text.AppendLine(string.Join("\t", columns.Select(column => BandedGridView.StripHtml(column.Caption))));
            for (var visibleIndex = 0; visibleIndex < _gridView.RowCount; visibleIndex++)
            {
                // Going through the visible index keeps rows in the grid's current display order.
                var rowHandle = _gridView.GetVisibleRowHandle(visibleIndex);
                text.AppendLine(string.Join("\t", columns.Select(column => _gridView.GetRowCellDisplayText(rowHandle, column))));
            }
            try
            {
                // Clipboard failures are logged rather than thrown.
                Clipboard.SetText(text.ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[OptionWindowClipboardManager.CopyAll] Cannot copy the table to clipboard.");
            }
        }
    }
}
