/*
 * Takes a snapshot of the current Excel selection and of a separately given active cell, and can
 * write both back. SaveRange must run before LoadRange, because LoadRange reads the fields that
 * SaveRange fills. Called first, LoadRange fails inside its try block and only shows a message.
 */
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
        /// Each entry pairs cell content with a flag that is true when the content is a formula and
        /// false when it is a raw Value2.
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
            Range selection = (Range)m_applicationObject.Selection;
            // Stores a relative A1 address, which is later resolved on the saved sheet so that the
            // restore reaches the right cells even if another sheet is active.
            m_sOldAddress = selection.AddressLocal[false, false, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
            m_oldSheet = selection.Worksheet;
            m_savedValues = new KeyValuePair<object, bool>[selection.Rows.Count, selection.Columns.Count];

            for (int i = 0; i < selection.Rows.Count; i++)
            {
                for (int j = 0; j < selection.Columns.Count; j++)
                {
                    // Excel's Cells is 1-based while the array is 0-based, hence the +1.
                    Range cell = (Range)selection.Cells[i + 1, j + 1];
                    if (cell.HasFormula)
                        m_savedValues[i, j] = new KeyValuePair<object, bool>(cell.Formula, true);
                    else
                        m_savedValues[i, j] = new KeyValuePair<object, bool>(cell.Value2, false);
                }
            }

        }

        public void LoadRange()
        {
            try
            {
                if (m_savedValues.Length > 0 && m_applicationObject != null)
                {
                    Range savedRange = m_oldSheet.Range[m_sOldAddress];
                    // Clear removes contents and formats. Formats were never saved, so they are
                    // not restored.
                    savedRange.Clear();
                    for (int i = 0; i < savedRange.Rows.Count; i++)
                    {
                        for (int j = 0; j < savedRange.Columns.Count; j++)
                        {
                            Range cell = (Range)savedRange.Cells[i + 1, j + 1];
                            if (m_savedValues[i, j].Value)
                                cell.Formula = m_savedValues[i, j].Key;
                            else
                                cell.Value2 = m_savedValues[i, j].Key;
                        }
                    }
                    // The active cell is written last, so if it lies inside the selection its
                    // saved value overrides the snapshot.
                    Range activeCell = m_activeCell;
                    if (m_activeCellValue.Value)
                        activeCell.Formula = m_activeCellValue.Key;
                    else
                        activeCell.Value2 = m_activeCellValue.Key;
                }
            }
            catch (Exception)
            {
                // Any failure ends here with no rethrow. Cells written before the failure stay
                // changed.
                MessageBox.Show("Could not complete operation.");
            }
        }
    }
}
