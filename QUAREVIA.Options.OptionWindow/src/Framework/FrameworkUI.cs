using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.UI.Controls.Types;

namespace QUAREVIA.Market.UI.Accessories.Preferences
{
	public enum FontSize { Small, Normal, Large }

	public enum FontFamily { ProportionalMedium }
}

namespace QUAREVIA.Framework.UI.Controls.Types
{
	public sealed class BasicColors
	{
		public BasicColors()
		{
		}

		public BasicColors(Color backColor, Color foreColor)
		{
			BackColor = backColor;
			ForeColor = foreColor;
		}

		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}
}

namespace QUAREVIA.Framework.UI.Controls.Utility
{
	using QUAREVIA.Market.UI.Accessories.Preferences;

	public static class ColorUtilities
	{
		public static float GetBrightness(Color color) => color.GetBrightness();
		public static Color GetShadowColor(Color color) => ControlPaint.Dark(color);
	}

	public static class FontFactory
	{
		public static Font CreateFont(Market.UI.Accessories.Preferences.FontFamily fontFamily, FontSize fontSize)
		{
			// Small is 8 pt, Large is 11 pt and anything else is 9 pt. The family is always
			// generic sans serif.
			float points = fontSize == FontSize.Small ? 8f : fontSize == FontSize.Large ? 11f : 9f;
			return new Font(System.Drawing.FontFamily.GenericSansSerif, points);
		}
	}
}

namespace QUAREVIA.Framework.UI.Controls.Types
{
	public static class Utility
	{
		public static Color CalculateForeColor(Color foreColor, Color backColor, bool useHighContrast)
		{
			// Contrast applies only when requested and a background is known. Backgrounds brighter
			// than 0.5 get black text, others white: white gets black, navy gets white.
			if (!useHighContrast || backColor.IsEmpty)
				return foreColor;
			return backColor.GetBrightness() > 0.5f ? Color.Black : Color.White;
		}

		/// <summary>
		/// Data colors win where set, and grid colors fill the empty ones. The fore color is then
		/// judged against the merged back color.
		/// </summary>
		public static BasicColors MergeColors(BasicColors gridColors, BasicColors dataColors, bool useHighContrast)
		{
			var backColor = dataColors.BackColor.IsEmpty ? gridColors.BackColor : dataColors.BackColor;
			var foreColor = dataColors.ForeColor.IsEmpty ? gridColors.ForeColor : dataColors.ForeColor;
			return new BasicColors(backColor, CalculateForeColor(foreColor, backColor, useHighContrast));
		}
	}
}

namespace QUAREVIA.Framework.UI.Controls.MessageBox
{
	public enum DialogResult { None, Yes, No, Ok, Cancel }

	public enum MessageBoxIcon { None, Information, Question, Warning, Error }

	public sealed class MessageBoxCustomButton
	{
		public MessageBoxCustomButton(DialogResult result, string text)
		{
			Result = result;
			Text = text;
		}

		public DialogResult Result { get; private set; }
		public string Text { get; private set; }
	}

	public static class MessageBox
	{
		/// <summary>
		/// Returns cancelResult when the dialog closes without a button click, e.g. from the title
		/// bar.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxCustomButton[] buttons, MessageBoxIcon icon,
			DialogResult defaultResult, DialogResult cancelResult, bool showInTaskbar)
		{
			using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
				ClientSize = new Size(360, 110), ShowInTaskbar = showInTaskbar, MinimizeBox = false, MaximizeBox = false })
			{
				var result = cancelResult;
				form.Controls.Add(new Label { Text = text, Location = new Point(12, 12), Size = new Size(336, 50) });
				// Buttons are right-aligned: each is 80 wide on a 90 pitch. Two buttons start at
				// 360 - 180 = 180 and 270, and end at 350.
				var left = form.ClientSize.Width - buttons.Length * 90;
				foreach (var button in buttons)
				{
					var control = new Button { Text = button.Text, Location = new Point(left, 72), Size = new Size(80, 26) };
					// Copied per button, so each handler keeps its own result.
					var buttonResult = button.Result;
					control.Click += (s, e) => { result = buttonResult; form.Close(); };
					form.Controls.Add(control);
					// Enter triggers the default button.
					if (buttonResult == defaultResult) form.AcceptButton = control;
					left += 90;
				}
				// Modal. The using block disposes the form once it closes.
				form.ShowDialog(owner);
				return result;
			}
		}
	}
}

namespace QUAREVIA.Framework.UI.Controls.Table.TreeList
{
	public static class TreeListTableStyle
	{
		public static readonly Color DefaultNormalHeaderBackColor = Color.FromArgb(224, 224, 224);
		public static readonly Color DefaultNormalHeaderTextColor = Color.Black;
		public static readonly Color DefaultHeaderSplitterLeftColor = Color.Gray;
		public static readonly Color DefaultTextColor = Color.Black;
		public static readonly Color DefaultRowColumnDividerColor = Color.LightGray;
		public static readonly Color DefaultTableBorderColor = Color.DarkGray;
		public static readonly Color DefaultOddRowBackColor = Color.FromArgb(245, 245, 245);
		public static readonly Color DefaultEvenRowBackColor = Color.White;
		public static readonly Color DefaultSelectedCellBackColor = Color.FromArgb(51, 153, 255);
		public static readonly Color DefaultSelectedCellForeColor = Color.White;
	}
}

namespace QUAREVIA.Framework.UI.Controls.Table.Grid
{
	public class GridTable : GridControl
	{
	}
}

namespace QUAREVIA.Framework.UI.Controls.Table.Grid.ThemedView
{
	public sealed class BestFitBandRequestedEventArgs : EventArgs
	{
		public BestFitBandRequestedEventArgs(GridBand band)
		{
			Band = band;
		}

		public GridBand Band { get; private set; }
		public bool IsHandled { get; set; }
	}

	/// <summary>
	/// The row colors write through to the view's appearance. The other colors are plain stored
	/// values.
	/// </summary>
	public sealed class ThemedTableStyle
	{
		private readonly BandedGridView _view;

		internal ThemedTableStyle(BandedGridView view)
		{
			_view = view;
		}

		public Color HeaderBackColor { get; set; }
		public Color HeaderSplitterLeftColor { get; set; }
		public Color HeaderSplitterRightColor { get; set; }
		public Color HeaderTextColor { get; set; }
		public Color RowColumnDividerColor { get; set; }
		public Color SelectionBackColor { get; set; }
		public Color SelectionForeColor { get; set; }
		public Color TableBorderColor { get; set; }
		public Color EvenRowBackColor { get { return _view.Appearance.EvenRow.BackColor; } set { _view.Appearance.EvenRow.BackColor = value; } }
		public Color OddRowBackColor { get { return _view.Appearance.OddRow.BackColor; } set { _view.Appearance.OddRow.BackColor = value; } }
		public Color EvenRowTextColor { get { return _view.Appearance.EvenRow.ForeColor; } set { _view.Appearance.EvenRow.ForeColor = value; } }
		public Color OddRowTextColor { get { return _view.Appearance.OddRow.ForeColor; } set { _view.Appearance.OddRow.ForeColor = value; } }
	}

	public class ThemedBandedGridView : BandedGridView
	{
		private GridCell _focusedCell;

		public ThemedBandedGridView(object themeProvider)
		{
			TableStyle = new ThemedTableStyle(this);
			FocusedRowChanged += onFocusedCellMoved;
			FocusedColumnChanged += onFocusedCellMoved;
			HeaderClick += (s, e) =>
			{
				// When enabled, a sender that is not a column clears the selected band.
				if (AllowSelectHeadersOnClick) SelectedBand = (s as BandedGridColumn)?.OwnerBand;
			};
		}

		public ThemedTableStyle TableStyle { get; private set; }
		public bool AllowSelectHeadersOnClick { get; set; }
		public bool AllowDragRows { get; set; }
		public bool DrawFocusedCellSelection { get; set; }
		public bool AllowSortUsingBands { get; set; }
		public bool DrawSortingShape { get; set; }
		public bool AllowAutoResetFocusedRow { get; set; }
		public GridBand SelectedBand { get; set; }

		public event EventHandler<DataChangedEventArgs<GridCell>> FocusedCellChanged;
		public event EventHandler SortedBandChanged;
		public event EventHandler<BestFitBandRequestedEventArgs> BestFitBandRequested;

		/// <summary>
		/// The left edge is the width of all columns displayed before this one, minus LeftCoord.
		/// Without partially, the left edge must lie on screen. With partially, any overlap counts.
		/// In a 100-wide view, a 50-wide column at -30 counts only when partially is set. A zero
		/// client width is treated as 1.
		/// </summary>
		public bool IsColumnVisibleOnScreen(BandedGridColumn column, bool partially)
		{
			var gridColumn = Grid?.Columns[column.FieldName];
			if (gridColumn == null) return false;
			var left = Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.DisplayIndex < gridColumn.DisplayIndex).Sum(c => c.Width) - LeftCoord;
			return left < Math.Max(Grid.ClientSize.Width, 1) && left + (partially ? gridColumn.Width : 0) >= 0;
		}

		public Size GetFitSize(int rowCount)
		{
			// Without a grid, the header is 24 and each row is 22, so 10 rows give 24 + 220 + 2 =
			// 246.
			var width = VisibleColumns.Sum(column => column.Width) + 2;
			var height = (Grid?.ColumnHeadersHeight ?? 24) + rowCount * (Grid?.RowTemplate.Height ?? 22) + 2;
			return new Size(width, height);
		}

		public void BeginInvalidate()
		{
		}

		/// <summary>
		/// Rows are repainted only here, and BeginInvalidate does nothing.
		/// </summary>
		public void EndInvalidate()
		{
			InvalidateRows();
		}

		private void onFocusedCellMoved(object sender, EventArgs e)
		{
			var oldCell = _focusedCell;
			// The first event carries null as the old cell.
			_focusedCell = new GridCell(FocusedRowHandle, FocusedColumn);
			FocusedCellChanged?.Invoke(this, new DataChangedEventArgs<GridCell>(oldCell, _focusedCell));
		}
	}
}

namespace QUAREVIA.Framework.UI.SymbolEntryContract
{
	public interface ISymbolEntryController
	{
		void Show(Control owner, Point location, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Padding padding,
			bool showHistory, string initialText, Action<System.Windows.Forms.DialogResult, string, Keys> callback, bool selectAll);
	}
}

namespace QUAREVIA.Framework.UI.SymbolEntryIC.SymbolAutosuggest
{
	using QUAREVIA.Framework.UI.SymbolEntryContract;

	public sealed class NoHistorySymbolEntryController : ISymbolEntryController
	{
		private readonly IEnumerable<string> _suggestions;

		public NoHistorySymbolEntryController(IEnumerable<string> suggestions)
		{
			// Null suggestions are treated as none.
			_suggestions = suggestions ?? Enumerable.Empty<string>();
		}

		public void Show(Control owner, Point location, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Padding padding,
			bool showHistory, string initialText, Action<System.Windows.Forms.DialogResult, string, Keys> callback, bool selectAll)
		{
			var form = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual,
				Size = new Size(200 + padding.Horizontal, 24 + padding.Vertical) };
			// Centered horizontally on location, with its top at location.Y. The size is 200 x 24
			// plus the padding.
			form.Location = new Point(location.X - form.Width / 2, location.Y);
			var textBox = new TextBox { Text = initialText, Dock = DockStyle.Fill };
			textBox.AutoCompleteCustomSource.AddRange(_suggestions.ToArray());
			textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			textBox.KeyDown += (s, e) =>
			{
				// Only Enter and Escape close the popup. The key press is suppressed so it does
				// not reach the text box.
				if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape) return;
				e.SuppressKeyPress = true;
				// The popup is closed before the callback runs.
				form.Close();
				// Enter gives OK and Escape gives Cancel. The text and modifier keys are passed in
				// both cases.
				callback(e.KeyCode == Keys.Enter ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel, textBox.Text, e.Modifiers);
			};
			form.Padding = padding;
			form.Controls.Add(textBox);
			form.Show(owner);
			// Caret is placed at the end, and focus is set after Show, once the form is visible.
			textBox.SelectionStart = textBox.Text.Length;
			textBox.Focus();
		}
	}
}
