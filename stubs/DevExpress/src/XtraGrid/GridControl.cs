// Stand-in for DevExpress.XtraGrid.GridControl: hosts a plain WinForms DataGridView that the main view fills.
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	public class GridControl : UserControl
	{
		public const int InvalidRowHandle = int.MinValue;
		private object _dataSource;
		private BaseView _mainView;

		public GridControl()
		{
			Grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				VirtualMode = true,
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				RowHeadersVisible = false,
				AutoGenerateColumns = false,
				SelectionMode = DataGridViewSelectionMode.CellSelect
			};
			Grid.MouseClick += (s, e) => OnMouseClick(e);
			Grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
			Controls.Add(Grid);
		}

		public DataGridView Grid { get; private set; }

		public List<BaseView> ViewCollection { get; } = new List<BaseView>();

		public BaseView MainView
		{
			get { return _mainView; }
			set
			{
				_mainView = value;
				_mainView?.Attach(this);
			}
		}

		/// <summary>
		/// Only a DataTable source supplies rows here; DevExpress also binds lists and other
		/// sources.
		/// </summary>
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				var old = _dataSource as DataTable;
				if (old != null)
				{
					old.RowChanged -= onRowsChanged;
					old.TableCleared -= onRowsChanged;
				}
				_dataSource = value;
				var table = _dataSource as DataTable;
				if (table != null)
				{
					table.RowChanged += onRowsChanged;
					table.TableCleared += onRowsChanged;
				}
				_mainView?.LayoutChanged();
			}
		}

		internal DataTable Table => _dataSource as DataTable;

		private void onRowsChanged(object sender, System.EventArgs e)
		{
			_mainView?.SyncRowCount();
		}
	}
}
