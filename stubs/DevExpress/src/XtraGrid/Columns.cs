// Stand-in for DevExpress.XtraGrid columns and bands (GridColumn, BandedGridColumn, GridBand and their collections).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace DevExpress.XtraGrid.Columns
{
	public sealed class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool AllowShowHide { get; set; } = true;
		public DefaultBoolean AllowSort { get; set; }
	}

	public class GridColumn
	{
		private string _caption = string.Empty;
		private int _width = 75;

		internal BandedGridView View { get; set; }

		public string FieldName { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		public bool Visible { get; set; }
		public ColumnSortOrder SortOrder { get; set; }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

		public string Caption
		{
			get { return _caption; }
			set
			{
				_caption = value ?? string.Empty;
				View?.UpdateHeaders();
			}
		}

		public int Width
		{
			get { return _width; }
			set
			{
				_width = Math.Max(1, value);
				View?.ApplyColumnWidth(this);
			}
		}

		public int ColumnHandle => View?.GridControl?.Table?.Columns.IndexOf(FieldName) ?? -1;

		public int GetBestWidth()
		{
			var font = AppearanceCell.Font ?? Control.DefaultFont;
			var best = TextRenderer.MeasureText(BandedGridView.StripHtml(Caption), AppearanceHeader.Font ?? font).Width;
			var table = View?.GridControl?.Table;
			if (table != null && table.Columns.Contains(FieldName))
			{
				foreach (System.Data.DataRow row in table.Rows)
					best = Math.Max(best, TextRenderer.MeasureText(Convert.ToString(row[FieldName]), font).Width);
			}
			return best + 12;
		}
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	using DevExpress.XtraGrid.Columns;

	public class BandedGridColumn : GridColumn
	{
		private GridBand _ownerBand;

		public GridBand OwnerBand
		{
			get { return _ownerBand; }
			set
			{
				_ownerBand?.Columns.Items.Remove(this);
				_ownerBand = value;
				_ownerBand?.Columns.Items.Add(this);
			}
		}
	}

	public sealed class BandedGridColumnCollection : IEnumerable<BandedGridColumn>
	{
		private readonly BandedGridView _view;
		private readonly List<BandedGridColumn> _items = new List<BandedGridColumn>();

		internal BandedGridColumnCollection(BandedGridView view)
		{
			_view = view;
		}

		public int Count => _items.Count;

		public BandedGridColumn Add()
		{
			var column = new BandedGridColumn { View = _view };
			_items.Add(column);
			return column;
		}

		public void Remove(BandedGridColumn column)
		{
			column.OwnerBand = null;
			column.View = null;
			_items.Remove(column);
		}

		public BandedGridColumn ColumnByFieldName(string fieldName) => _items.FirstOrDefault(column => column.FieldName == fieldName);

		public IEnumerator<BandedGridColumn> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class GridBandColumnCollection : IEnumerable<BandedGridColumn>
	{
		internal readonly List<BandedGridColumn> Items = new List<BandedGridColumn>();

		public int Count => Items.Count;
		public BandedGridColumn this[int index] => Items[index];

		public IEnumerator<BandedGridColumn> GetEnumerator() => Items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class GridBand
	{
		private string _caption = string.Empty;

		public GridBand()
		{
			Children = new GridBandCollection(null, this);
		}

		internal BandedGridView View { get; set; }

		public string Name { get; set; } = string.Empty;
		public GridBand ParentBand { get; internal set; }
		public GridBandCollection Children { get; private set; }
		public GridBandColumnCollection Columns { get; } = new GridBandColumnCollection();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public bool HasChildren => Children.Count > 0;
		public int BandLevel => ParentBand == null ? 0 : ParentBand.BandLevel + 1;

		public string Caption
		{
			get { return _caption; }
			set
			{
				_caption = value ?? string.Empty;
				(View ?? ParentBand?.View)?.UpdateHeaders();
			}
		}
	}

	public sealed class GridBandCollection : IEnumerable<GridBand>
	{
		private readonly BandedGridView _view;
		private readonly GridBand _parent;
		private readonly List<GridBand> _items = new List<GridBand>();

		internal GridBandCollection(BandedGridView view, GridBand parent)
		{
			_view = view;
			_parent = parent;
		}

		public int Count => _items.Count;
		public GridBand this[int index] => _items[index];
		public GridBand this[string name] => _items.FirstOrDefault(band => band.Name == name);

		public GridBand Add()
		{
			var band = new GridBand();
			Add(band);
			return band;
		}

		public void Add(GridBand band)
		{
			band.ParentBand = _parent;
			band.View = _view ?? _parent?.View;
			_items.Add(band);
		}

		public void Remove(GridBand band)
		{
			_items.Remove(band);
			band.ParentBand = null;
		}

		public void MoveTo(int index, GridBand band)
		{
			_items.Remove(band);
			_items.Insert(Math.Max(0, Math.Min(index, _items.Count)), band);
			_view?.LayoutChanged();
		}

		public IEnumerator<GridBand> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class BandEventArgs : EventArgs
	{
		public BandEventArgs(GridBand band)
		{
			Band = band;
		}

		public GridBand Band { get; private set; }
	}
}
