using System.Collections.Generic;
using System.Data;

namespace QUAREVIA.Options.OptionWindow.Controller.Contract
{
    /// <summary>
    /// Represents a data source of option window.
    /// </summary>
    public interface IOptionWindowDataSource
    {
        /// <summary>
        /// Gets a data table.
        /// </summary>
        DataTable DataTable
        {
            get;
        }

        /// <summary>
        /// Columns.
        /// </summary>
        IEnumerable<IOptionWindowColumn> Columns
        {
            get;
        }

        /// <summary>
        /// Rows.
        /// </summary>
        IEnumerable<IOptionWindowRow> Rows
        {
            get;
        }

        /// <summary>
        /// Gets a cell with the specified coordinates.
        /// </summary>
        /// <param name="rowIndex"> Row index. </param>
        /// <param name="columnIndex"> Column index. </param>
        /// <returns> Option window cell. </returns>
        IOptionWindowCell GetCell(int rowIndex, int columnIndex);

        /// <summary>
        /// Gets a band with the specified key.
        /// </summary>
        /// <param name="bandKey"> Band key. </param>
        /// <returns> Option window band. </returns>
        IOptionWindowBand GetBand(string bandKey);
    }
}
