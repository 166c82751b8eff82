using System;
using System.Collections;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client {
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	public class ListViewColumnSorter : IComparer {
		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		private int _columnToSort;
		/// <summary>
		/// Specifies the order in which to sort (i.e. 'Ascending').
		/// </summary>
		private SortOrder _OrderOfSort;
		/// <summary>
		/// Case insensitive comparer object
		/// </summary>
		private CaseInsensitiveComparer _ObjectCompare;

		/// <summary>
		/// Class constructor.  Initializes various elements
		/// </summary>
		public ListViewColumnSorter() {
			// Initialize the column to '0'
			_columnToSort = 0;

			// Initialize the sort order to 'none'
			_OrderOfSort = SortOrder.None;

			// Initialize the CaseInsensitiveComparer object
			_ObjectCompare = new CaseInsensitiveComparer();
		}

		/// <summary>
		/// Event handler for ListView.ColumnClick. It updates the sort state first and then
		/// re-sorts the sender. It has no effect on the view if the sender is not a ListView.
		/// </summary>
		public void OnClick(object sender, ColumnClickEventArgs args) {
			Click(args.Column);
			ListView list = sender as ListView;
			if (list != null)
				list.Sort();
		}

		/// <summary>
		/// Clicking the sorted column again flips the direction, and None becomes Ascending. A new
		/// column always starts ascending. For example, clicking column 2 twice gives Ascending and
		/// then Descending.
		/// </summary>
		public void Click(int column) {
			// Determine if clicked column is already the column that is being sorted.
			if (column == _columnToSort) {
				// Reverse the current sort direction for this column.
				if (_OrderOfSort == SortOrder.Ascending) {
					_OrderOfSort = SortOrder.Descending;
				}
				else {
					_OrderOfSort = SortOrder.Ascending;
				}
			}
			else {
				// Set the column number that is to be sorted; default to ascending.
				_columnToSort = column;
				_OrderOfSort = SortOrder.Ascending;
			}
		}

		/// <summary>
		/// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
		public int Compare(object x, object y) {
			int compareResult = 0;
			ListViewItem listviewX = null;
			ListViewItem listviewY = null;

			// Cast the objects to be compared to ListViewItem objects
			listviewX = (ListViewItem)x;
			// Both arguments must be ListViewItem, otherwise the cast throws. Each item also needs
			// a subitem at _columnToSort, or the lookup below throws.
			listviewY = (ListViewItem)y;

			// Compare the two items
			compareResult = _ObjectCompare.Compare(listviewX.SubItems[_columnToSort].Text, listviewY.SubItems[_columnToSort].Text);

			// Calculate correct return value based on object comparison
			if (_OrderOfSort == SortOrder.Ascending) {
				// Cell texts are compared without regard to case and as text, not by value, so
				// "10" sorts before "9".
				return compareResult;
			}
			else if (_OrderOfSort == SortOrder.Descending) {
				return (-compareResult);
			}
			else {
				// With SortOrder.None every pair counts as equal, which leaves no defined order.
				return (0);
			}
		}

		/// <summary>
		/// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
		/// </summary>
		public int SortColumn {
			// Setting this does not reset Order or re-sort the list; only Click and OnClick
			// combine the two.
			set { _columnToSort = value; }
			get { return _columnToSort; }
		}

		/// <summary>
		/// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
		/// </summary>
		public SortOrder Order {
			set { _OrderOfSort = value; }
			get { return _OrderOfSort; }
		}

	}
}
