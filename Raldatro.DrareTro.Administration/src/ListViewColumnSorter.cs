using System.Collections;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// Supports sorting (or not) of ListView Column (by user interface)
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        #region Private Attributes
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
        #endregion

        /// <summary>
        /// Initializes the class
        /// </summary>
        public ListViewColumnSorter()
        {
            // Initialize the column to '0'
            _columnToSort = 0;

            // Initialize the sort order to 'none'
            _OrderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object
            _ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// Compares two objects to each other
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Compare the two items
            compareResult = _ObjectCompare.Compare(listviewX.SubItems[_columnToSort].Text, listviewY.SubItems[_columnToSort].Text);

            // Calculate correct return value based on object comparison
            if (_OrderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation
                return compareResult;
            }
            else if (_OrderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate they are equal
                return 0;
            }
        }

        #region Public Accessors

        /// <summary>
        /// Must be a valid subitem index for every item being compared.
        /// </summary>
        public int SortColumn
        {
            set
            {
                _columnToSort = value;
            }
            get
            {
                return _columnToSort;
            }
        }

        public SortOrder Order
        {
            set
            {
                _OrderOfSort = value;
            }
            get
            {
                return _OrderOfSort;
            }
        }

        #endregion
    }
}
