/*
 * Holds a study name, its output names and its parameter pairs, and turns each output into the
 * text and cell format used for it. For a study named Bar, the outputs Settlement, LastQuote and
 * ExchangeClose are reported as a Close output plus a separate daily bar close name. Every other
 * output passes through unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    internal class StudySettings
    {
        private readonly string m_studyName;
        private readonly KeyValuePair<string, string>[] m_params;
        private readonly string[] m_outputs;

        public StudySettings(string i_studyName, string[] i_outputs,
                             KeyValuePair<string, string>[] i_params)
        {
            // An empty name or an empty outputs array is rejected. A null name or null outputs
            // throws from the Length check instead. The params array is not checked, so it may be
            // null or empty.
            if (i_studyName.Length == 0)
            {
                throw new ArgumentException("The study name is empty");
            }
            if (i_outputs.Length == 0)
            {
                throw new ArgumentException("The study outputs array is empty");
            }

            m_studyName = i_studyName;
            m_params = i_params;
            m_outputs = i_outputs;
        }

        public KeyValuePair<string, string>[] Parameters
        {
            get
            {
                return m_params;
            }
        }

        public int OutputsCount
        {
            get
            {
                return m_outputs.Length;
            }
        }

        public string StudyName
        {
            get
            {
                return m_studyName;
            }
        }

        public string GetOutput(int index)
        {
            // Remapped closes come back as Close. For example, study "bar" with output
            // "settlement" gives "Close", while study "Line" with output "Settlement" gives
            // "Settlement".
            return isNonDefaultBarClose(index) ? "Close" : m_outputs[index];
        }

        public string GetDailyBarClose(int index)
        {
            // Gives the actual output name only for a remapped close, and an empty string
            // otherwise.
            return isNonDefaultBarClose(index) ? m_outputs[index] : "";
        }

        public void ApplyCellFormat(int index, Range excelCell)
        {
            // Only Time outputs get a date-time number format. Any other cell keeps its existing
            // format.
            if (string.Equals(m_outputs[index], "Time", StringComparison.OrdinalIgnoreCase))
            {
                excelCell.NumberFormat = "m/d/yy hh:mm";
            }
        }

        private bool isNonDefaultBarClose(int index)
        {
            // All name comparisons are ordinal and ignore case.
            if (!string.Equals(m_studyName, "Bar", StringComparison.OrdinalIgnoreCase))
                return false;

            return string.Equals(m_outputs[index], "Settlement", StringComparison.OrdinalIgnoreCase)
                || string.Equals(m_outputs[index], "LastQuote", StringComparison.OrdinalIgnoreCase)
                || string.Equals(m_outputs[index], "ExchangeClose", StringComparison.OrdinalIgnoreCase);
        }
    }
}
