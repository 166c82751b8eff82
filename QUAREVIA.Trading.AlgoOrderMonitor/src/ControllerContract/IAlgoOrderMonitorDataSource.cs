using System.Collections.Generic;
using System.Data;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;

namespace QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract
{
	/// <summary>
	/// The AlgoOrderMonitorDataSource contains hierarchical assembly of AlgoOrderMonitorRow objects.
	/// Each AlgoOrderMonitorRow contains tuples that consist 
	/// of AlgoOrderMonitorColumn and AlgoOrderMonitorCell.
	/// The DataTable is intended for client applications and it is a table representation of tuples.
	/// </summary>
    public interface IAlgoOrderMonitorDataSource
    {
	    ///<summary>
	    ///Represents the data table that contains AlgoOrderMonitorCell tuples.
	    /// </summary>
        DataTable DataTable { get; }

		/// <summary>
		/// Represents AlgoOrderMonitorColumn collection.
		/// </summary>
	    IEnumerable<IAlgoOrderMonitorColumn> Columns { get; }

		/// <summary>
		/// Represents AlgoOrderMonitorRow collection.
		/// </summary>
	    IEnumerable<IAlgoOrderMonitorRow> Rows { get; }

		/// <summary>
		/// Gets cell that is located at the specified row and column indices.
		/// </summary>
		/// <param name="rowIndex">The row index.</param>
		/// <param name="columnIndex">The column index.</param>
		IAlgoOrderMonitorCell GetCell(int rowIndex, int columnIndex);

		/// <summary>
		/// Determines whether the column can be converted into a TCA group or not.
		/// </summary>
		/// <param name="columnIndex">The column index.</param>
		bool IsTcaColumnConvertableToChart(int columnIndex);

		/// <summary>
		/// Determines whether there is at least one column that can be converted into a TCA group or not.
		/// </summary>
		bool HasTcaColumnConvertableToChart();

		/// <summary>
		/// Determines whether the column serves to expand or collapse group or not.
		/// </summary>
		/// <param name="columnIndex">The column index.</param>
		bool IsCollapseExpandColumn(int columnIndex);
    }
}
