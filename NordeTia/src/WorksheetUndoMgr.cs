using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    public class WorksheetUndoMgr
    {
        private string m_sOldAddress;
        /// <summary>
        /// One entry per selected cell: the formula or value, and whether it is a formula.
        /// </summary>
        private KeyValuePair<object, bool>[,] m_savedValues;
        private KeyValuePair<object, bool> m_activeCellValue;
        private Worksheet m_oldSheet;
        private Range m_activeCell;
        private Microsoft.Office.Interop.Excel.Application m_applicationObject;

        public WorksheetUndoMgr(Microsoft.Office.Interop.Excel.Application app)
        {
            m_applicationObject = app;
        }

        /// <summary>
        /// i_activeCell, i_value and i_isFormula describe the active cell separately from the
        /// selection snapshot.
        /// </summary>
        public void SaveRange(Range i_activeCell, object i_value, bool i_isFormula)
        {
            m_activeCell = i_activeCell;
            m_activeCellValue = new KeyValuePair<object, bool>(i_value, i_isFormula);
            Range dr = (Range)m_applicationObject.Selection;
            m_sOldAddress = dr.AddressLocal[false, false, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
            m_oldSheet = dr.Worksheet;
            // Array indices are zero-based; Excel cell indices start at 1, hence the +1 below.
            m_savedValues = new KeyValuePair<object, bool>[dr.Rows.Count, dr.Columns.Count];

            for (int i = 0; i < dr.Rows.Count; i++)
            {
                for (int j = 0; j < dr.Columns.Count; j++)
                {
                    Range c = (Range)dr.Cells[i + 1, j + 1];
                    if (c.HasFormula)
                        m_savedValues[i, j] = new KeyValuePair<object, bool>(c.Formula, true);
                    else
                        m_savedValues[i, j] = new KeyValuePair<object, bool>(c.Value2, false);
                }
            }

        }

        /// <summary>
        /// Restores the snapshot at the address saved by SaveRange, which fixes the size so it
        /// matches the saved array.
        /// </summary>
        public void LoadRange()
        {
            try
            {
                if (m_savedValues.Length > 0 && m_applicationObject != null)
                {
                    Range dr = m_oldSheet.Range[m_sOldAddress];
                    // Clear also drops formats, so restored cells come back unformatted.
                    dr.Clear();
                    for (int i = 0; i < dr.Rows.Count; i++)
                    {
                        for (int j = 0; j < dr.Columns.Count; j++)
                        {
                            Range c = (Range)dr.Cells[i + 1, j + 1];
                            if (m_savedValues[i, j].Value)
                                c.Formula = m_savedValues[i, j].Key;
                            else
                                c.Value2 = m_savedValues[i, j].Key;
                        }
                    }
                    // This must come after the loop, or the loop would overwrite the active cell
                    // value with the snapshot.
                    Range c1 = m_activeCell;
                    if (m_activeCellValue.Value)
                        c1.Formula = m_activeCellValue.Key;
                    else
                        c1.Value2 = m_activeCellValue.Key;
                }
            }
            catch (Exception)
            {
                // Any failure ends here, including a call before SaveRange has run, so callers
                // never see an exception.
                MessageBox.Show("Could not complete operation.");
            }
        }
    }
}
