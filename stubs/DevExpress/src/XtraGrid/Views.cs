// Stand-in for the DevExpress.XtraGrid views (BaseView, BandedGridView, hit info, view info, event args), drawn by a DataGridView.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
	public abstract class BaseView
	{
		public GridControl GridControl { get; set; }

		internal virtual void Attach(GridControl gridControl)
		{
			GridControl = gridControl;
		}

		public abstract void LayoutChanged();

		internal abstract void SyncRowCount();
	}

	public sealed class GridCell
	{
		public GridCell(int rowHandle, GridColumn column)
		{
			RowHandle = rowHandle;
			Column = column;
		}

		public int RowHandle { get; private set; }
		public GridColumn Column { get; private set; }
	}

	public sealed class RowCellCustomDrawEventArgs : EventArgs
	{
		public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance, string displayText)
		{
			RowHandle = rowHandle;
			Column = column;
			CellValue = cellValue;
			Appearance = appearance;
			DisplayText = displayText;
		}

		public int RowHandle { get; private set; }
		public GridColumn Column { get; private set; }
		public object CellValue { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public string DisplayText { get; set; }
	}

	public sealed class DragObjectDropEventArgs : EventArgs
	{
		public bool Canceled { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus }

	public enum RowVisibleState { Hidden, Visible, Partially }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public sealed class GridViewInfo
	{
		public GridViewInfo(int visibleRowCount)
		{
			RowsInfo = new List<int>(Enumerable.Range(0, visibleRowCount));
		}

		public List<int> RowsInfo { get; private set; }
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid.ViewInfo
{
	using DevExpress.XtraGrid.Views.BandedGrid;

	public enum BandedGridHitTest { None, RowCell, Band, Column }

	public sealed class BandedGridHitInfo
	{
		public BandedGridHitTest HitTest { get; set; }
		public GridBand Band { get; set; }
		public BandedGridColumn Column { get; set; }
		public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	public sealed class OptionsLayoutColumns
	{
		public bool RemoveOldColumns { get; set; }
		public bool StoreAllOptions { get; set; }
		public bool StoreAppearance { get; set; }
		public bool StoreLayout { get; set; }
	}

	public sealed class OptionsLayoutGrid
	{
		public bool StoreAllOptions { get; set; }
		public OptionsLayoutColumns Columns { get; } = new OptionsLayoutColumns();
	}

	public sealed class GridOptionsView
	{
		public bool AllowHtmlDrawHeaders { get; set; }
		public bool ShowColumnHeaders { get; set; } = true;
	}

	public sealed class GridOptionsFind
	{
		public bool AllowFindPanel { get; set; }
	}

	public sealed class GridOptionsCustomization
	{
		public bool AllowQuickHideColumns { get; set; }
	}

	public sealed class GridViewAppearances
	{
		public AppearanceObject BandPanel { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanelSelected { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject RowHeader { get; } = new AppearanceObject();
		public AppearanceObject RowHeaderSelected { get; } = new AppearanceObject();
		/// <summary>
		/// Empty here; in DevExpress these batch appearance changes until EndUpdate.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { }
	}

	public class BandedGridView : BaseView
	{
		private static readonly Regex _htmlTags = new Regex("<[^>]*>");
		private int _focusedRowHandle = GridControl.InvalidRowHandle;
		private GridColumn _focusedColumn;
		private int _topRowIndex;
		private bool _syncing;

		public BandedGridView()
		{
			Columns = new BandedGridColumnCollection(this);
			Bands = new GridBandCollection(this, null);
		}

		public OptionsLayoutGrid OptionsLayout { get; } = new OptionsLayoutGrid();
		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridViewAppearances Appearance { get; } = new GridViewAppearances();
		public DrawFocusRectStyle FocusRectStyle { get; set; }
		public BandedGridColumnCollection Columns { get; private set; }
		public GridBandCollection Bands { get; private set; }
		/// <summary>
		/// Both always false here; DevExpress reports an ongoing drag or resize.
		/// </summary>
		public bool IsDraggingState => false;
		public bool IsSizingState => false;

		public event EventHandler<RowCellCustomDrawEventArgs> CustomDrawCell;
		public event EventHandler TopRowChanged;
		public event EventHandler LeftCoordChanged;
		public event EventHandler ColumnWidthChanged;
		public event EventHandler<BandEventArgs> BandWidthChanged;
		public event EventHandler EndSorting;
		public event KeyEventHandler KeyDown;
		public event KeyPressEventHandler KeyPress;
		public event EventHandler<DragObjectDropEventArgs> DragObjectDrop;
		public event EventHandler FocusedRowChanged;
		public event EventHandler FocusedColumnChanged;
		public event EventHandler HeaderClick;

		protected DataGridView Grid => GridControl?.Grid;

		public List<BandedGridColumn> VisibleColumns
		{
			get
			{
				var result = new List<BandedGridColumn>();
				foreach (var band in Bands)
				{
					foreach (var child in band.HasChildren ? band.Children.ToList() : new List<GridBand> { band })
						result.AddRange(child.Columns.Where(column => column.Visible));
				}
				return result;
			}
		}

		public int DataRowCount => GridControl?.Table?.Rows.Count ?? 0;
		public int RowCount => DataRowCount;

		public GridColumn FocusedColumn
		{
			get { return _focusedColumn; }
			set
			{
				if (_focusedColumn == value) return;
				_focusedColumn = value;
				FocusedColumnChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public int FocusedRowHandle
		{
			get { return _focusedRowHandle; }
			set
			{
				if (_focusedRowHandle == value) return;
				_focusedRowHandle = value;
				if (_focusedColumn == null) _focusedColumn = VisibleColumns.FirstOrDefault();
				applyCurrentCell();
				FocusedRowChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public int TopRowIndex
		{
			get { return _topRowIndex; }
			set
			{
				_topRowIndex = Math.Max(0, Math.Min(value, Math.Max(0, RowCount - 1)));
				if (Grid != null && _topRowIndex < Grid.RowCount)
				{
					try { Grid.FirstDisplayedScrollingRowIndex = _topRowIndex; } catch (InvalidOperationException) { }
				}
				TopRowChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public int LeftCoord
		{
			get { return Grid?.HorizontalScrollingOffset ?? 0; }
			set
			{
				if (Grid != null) Grid.HorizontalScrollingOffset = Math.Max(0, value);
				LeftCoordChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A row handle is always the data row index here; DevExpress remaps handles once rows are
		/// sorted or grouped.
		/// </summary>
		public int GetRowHandle(int dataSourceRowIndex) => IsValidRowHandle(dataSourceRowIndex) ? dataSourceRowIndex : GridControl.InvalidRowHandle;
		public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;
		public int GetDataSourceRowIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? rowHandle : GridControl.InvalidRowHandle;
		public int GetFocusedDataSourceRowIndex() => GetDataSourceRowIndex(FocusedRowHandle);
		public int GetVisibleRowHandle(int visibleIndex) => GetRowHandle(visibleIndex);
		public int GetVisibleIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? rowHandle : -1;

		/// <summary>
		/// Never returns Partially here, unlike DevExpress, which does so for a row cut off at the
		/// edge.
		/// </summary>
		public RowVisibleState IsRowVisible(int rowHandle)
		{
			if (!IsValidRowHandle(rowHandle)) return RowVisibleState.Hidden;
			var visibleCount = VisibleRowCount;
			return rowHandle >= _topRowIndex && rowHandle < _topRowIndex + visibleCount ? RowVisibleState.Visible : RowVisibleState.Hidden;
		}

		public GridViewInfo GetViewInfo() => new GridViewInfo(VisibleRowCount);

		private int VisibleRowCount
		{
			get
			{
				if (Grid == null || Grid.Height <= 0) return RowCount;
				return Math.Max(1, (Grid.ClientSize.Height - Grid.ColumnHeadersHeight) / Math.Max(1, Grid.RowTemplate.Height));
			}
		}

		public void MakeColumnVisible(GridColumn column)
		{
			var gridColumn = Grid?.Columns[column.FieldName];
			if (gridColumn == null || Grid.RowCount == 0 || !Grid.IsHandleCreated) return;
			try { Grid.FirstDisplayedScrollingColumnIndex = gridColumn.Index; } catch (InvalidOperationException) { }
		}

		public BandedGridHitInfo CalcHitInfo(Point point)
		{
			var result = new BandedGridHitInfo();
			if (Grid == null) return result;
			var hit = Grid.HitTest(point.X, point.Y);
			var column = hit.ColumnIndex >= 0 ? Columns.ColumnByFieldName(Grid.Columns[hit.ColumnIndex].Name) : null;
			// A column header hit is reported as Band here; DevExpress tells band and column
			// headers apart.
			if (hit.Type == DataGridViewHitTestType.Cell)
			{
				result.HitTest = BandedGridHitTest.RowCell;
				result.Column = column;
				result.RowHandle = hit.RowIndex;
			}
			else if (hit.Type == DataGridViewHitTestType.ColumnHeader && column != null)
			{
				result.HitTest = BandedGridHitTest.Band;
				result.Band = column.OwnerBand;
			}
			return result;
		}

		public override void LayoutChanged()
		{
			if (Grid == null) return;
			var columns = VisibleColumns;
			if (!Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).SequenceEqual(columns.Select(c => c.FieldName)))
			{
				_syncing = true;
				Grid.Columns.Clear();
				foreach (var column in columns)
				{
					Grid.Columns.Add(new DataGridViewTextBoxColumn
					{
						Name = column.FieldName,
						Width = column.Width,
						SortMode = DataGridViewColumnSortMode.NotSortable
					});
				}
				_syncing = false;
			}
			// OptionsView.ShowColumnHeaders is ignored; headers are always shown here, unlike
			// DevExpress.
			Grid.ColumnHeadersVisible = true;
			SyncRowCount();
			UpdateHeaders();
		}

		internal override void SyncRowCount()
		{
			if (Grid == null || Grid.RowCount == DataRowCount) return;
			_syncing = true;
			Grid.RowCount = Grid.Columns.Count == 0 ? 0 : DataRowCount;
			_syncing = false;
		}

		internal void UpdateHeaders()
		{
			if (Grid == null) return;
			foreach (var column in Columns)
			{
				var gridColumn = Grid.Columns[column.FieldName];
				if (gridColumn == null) continue;
				var band = column.OwnerBand;
				gridColumn.HeaderText = StripHtml(band == null ? column.Caption : band.Caption);
				gridColumn.ToolTipText = StripHtml(band?.ParentBand?.Caption ?? gridColumn.HeaderText);
			}
		}

		internal void ApplyColumnWidth(GridColumn column)
		{
			var gridColumn = Grid?.Columns[column.FieldName];
			if (gridColumn != null) gridColumn.Width = column.Width;
		}

		public static string StripHtml(string text) => _htmlTags.Replace(text ?? string.Empty, string.Empty);

		public object GetRowCellValue(int rowHandle, GridColumn column)
		{
			var table = GridControl?.Table;
			if (table == null || !IsValidRowHandle(rowHandle) || !table.Columns.Contains(column.FieldName)) return null;
			var value = table.Rows[rowHandle][column.FieldName];
			return value is DBNull ? null : value;
		}

		public string GetRowCellDisplayText(int rowHandle, GridColumn column)
		{
			var args = new RowCellCustomDrawEventArgs(rowHandle, column, GetRowCellValue(rowHandle, column), new AppearanceObject(),
				Convert.ToString(GetRowCellValue(rowHandle, column)));
			CustomDrawCell?.Invoke(this, args);
			return args.DisplayText;
		}

		public void InvalidateRows() => Grid?.Invalidate();

		public void InvalidateRowCell(int rowHandle, GridColumn column)
		{
			var gridColumn = Grid?.Columns[column.FieldName];
			if (gridColumn != null && rowHandle < Grid.RowCount) Grid.InvalidateCell(gridColumn.Index, rowHandle);
		}

		/// <summary>
		/// Writes tab-separated band and column lines, not the XML layout DevExpress writes, so
		/// layouts do not carry over between them.
		/// </summary>
		public void SaveLayoutToStream(Stream stream)
		{
			var writer = new StreamWriter(stream);
			foreach (var band in Bands)
				writer.WriteLine("B\t" + band.Name);
			foreach (var column in Columns)
				writer.WriteLine("C\t" + column.FieldName + "\t" + column.Width);
			writer.Flush();
		}

		public void RestoreLayoutFromStream(Stream stream)
		{
			var reader = new StreamReader(stream);
			var bandIndex = 0;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				var parts = line.Split('\t');
				if (parts[0] == "B" && Bands[parts[1]] != null)
					Bands.MoveTo(bandIndex++, Bands[parts[1]]);
				else if (parts[0] == "C" && Columns.ColumnByFieldName(parts[1]) != null)
					Columns.ColumnByFieldName(parts[1]).Width = int.Parse(parts[2]);
			}
			LayoutChanged();
		}

		internal override void Attach(GridControl gridControl)
		{
			base.Attach(gridControl);
			var grid = gridControl.Grid;
			grid.CellValueNeeded += (s, e) =>
			{
				var column = Columns.ColumnByFieldName(grid.Columns[e.ColumnIndex].Name);
				e.Value = column == null ? null : GetRowCellValue(e.RowIndex, column);
			};
			grid.CellFormatting += onCellFormatting;
			grid.CurrentCellChanged += (s, e) =>
			{
				if (_syncing || grid.CurrentCell == null) return;
				FocusedColumn = Columns.ColumnByFieldName(grid.Columns[grid.CurrentCell.ColumnIndex].Name);
				FocusedRowHandle = grid.CurrentCell.RowIndex;
			};
			grid.Scroll += (s, e) =>
			{
				if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
				{
					LeftCoordChanged?.Invoke(this, EventArgs.Empty);
					return;
				}
				_topRowIndex = Math.Max(0, grid.FirstDisplayedScrollingRowIndex);
				TopRowChanged?.Invoke(this, EventArgs.Empty);
			};
			grid.ColumnWidthChanged += (s, e) =>
			{
				var column = Columns.ColumnByFieldName(e.Column.Name);
				if (_syncing || column == null || column.Width == e.Column.Width) return;
				column.Width = e.Column.Width;
				ColumnWidthChanged?.Invoke(this, EventArgs.Empty);
				BandWidthChanged?.Invoke(this, new BandEventArgs(column.OwnerBand));
			};
			grid.ColumnHeaderMouseClick += (s, e) => HeaderClick?.Invoke(Columns.ColumnByFieldName(grid.Columns[e.ColumnIndex].Name), EventArgs.Empty);
			grid.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
			grid.KeyPress += (s, e) => KeyPress?.Invoke(this, e);
			grid.ColumnDisplayIndexChanged += (s, e) => DragObjectDrop?.Invoke(this, new DragObjectDropEventArgs());
			LayoutChanged();
		}

		private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			var column = Columns.ColumnByFieldName(Grid.Columns[e.ColumnIndex].Name);
			if (column == null) return;
			var rowAppearance = e.RowIndex % 2 == 0 ? Appearance.EvenRow : Appearance.OddRow;
			var appearance = new AppearanceObject
			{
				BackColor = column.AppearanceCell.BackColor.IsEmpty ? rowAppearance.BackColor : column.AppearanceCell.BackColor,
				ForeColor = column.AppearanceCell.ForeColor.IsEmpty ? rowAppearance.ForeColor : column.AppearanceCell.ForeColor
			};
			var args = new RowCellCustomDrawEventArgs(e.RowIndex, column, e.Value, appearance, Convert.ToString(e.Value));
			CustomDrawCell?.Invoke(this, args);
			e.Value = args.DisplayText;
			if (!args.Appearance.BackColor.IsEmpty) e.CellStyle.BackColor = args.Appearance.BackColor;
			if (!args.Appearance.ForeColor.IsEmpty) e.CellStyle.ForeColor = args.Appearance.ForeColor;
			if (column.AppearanceCell.Font != null) e.CellStyle.Font = column.AppearanceCell.Font;
			e.FormattingApplied = true;
		}

		private void applyCurrentCell()
		{
			var column = _focusedColumn == null ? null : Grid?.Columns[_focusedColumn.FieldName];
			if (column == null || !IsValidRowHandle(_focusedRowHandle) || _focusedRowHandle >= Grid.RowCount || !Grid.IsHandleCreated) return;
			_syncing = true;
			try { Grid.CurrentCell = Grid[column.Index, _focusedRowHandle]; } catch (InvalidOperationException) { }
			_syncing = false;
		}
	}
}
