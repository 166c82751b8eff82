/*
 * Holds a rectangle of grid cells as start and end column and row indices, set once in the
 * constructor and then only readable through the properties.
 */
namespace Raldatro.Windows.Forms {
    public class GridSelectedArea {
        /// <summary>
        /// Values are stored as given, with no ordering or range check, so a start beyond its end
        /// or a negative index is kept unchanged.
        /// </summary>
        public GridSelectedArea(int startCol, int startRow, int endCol, int endRow) {
            m_StartCol = startCol;
            m_StartRow = startRow;
            m_EndCol = endCol;
            m_EndRow = endRow;
        }

        public int StartCol {
            get {
                return m_StartCol;
            }
        }

        public int StartRow {
            get {
                return m_StartRow;
            }
        }

        public int EndCol {
            get {
                return m_EndCol;
            }
        }

        public int EndRow {
            get {
                return m_EndRow;
            }
        }

        private int m_StartCol;
        private int m_EndCol;
        private int m_StartRow;
        private int m_EndRow;
    }
}
