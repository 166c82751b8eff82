/*
 * Builds tab-separated clipboard text of RTD links for option window cells, either for the whole
 * grid or for the band, column or cell named by an action context. Rows and columns are taken in
 * the control's current display order, and each option cell becomes a link built from the row's
 * call or put dialect symbol and the column's label name. Dialect symbols are resolved through
 * invokers that report back in callbacks: a single row uses two per-symbol invokers chained one
 * inside the other, and several rows use one group invoker. Every copy path ends in copyRtdData,
 * which writes the text to the clipboard, and CancelCopy and Dispose act on all three invokers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Framework.Service.RtdLinkBuilderContract;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Controller.OperationInvokers;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
using QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract;
using QUAREVIA.Options.OptionWindow.UI.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
	internal sealed class RtdCopyToClipboardManager : IDisposable
	{
		#region Constructors

		/// <summary>
		/// Call and put get separate invokers because the second lookup is started from inside the
		/// first one's callback. The group invoker serves CopyAll and multi-row copies.
		/// </summary>
		public RtdCopyToClipboardManager(IRtdLinkBuilder rtdLinkBuilder, IExpressionResolutionManager expressionResolutionManager,
			ICdpAdapter cdpAdapter, OptionWindowDataSource dataSource, IOptionSupervisor optionSupervisor,
			IOptionMetadataManager optionMetadataManager, IOptionWindowControl optionWindowControl)
		{
			_rtdLinkBuilder = rtdLinkBuilder;
			_callCopyRtdOperationInvoker = new DialectSymbolOperationInvoker(expressionResolutionManager);
			_putCopyRtdOperationInvoker = new DialectSymbolOperationInvoker(expressionResolutionManager);
			_copyMultipleRowsRtdOperationInvoker = new DialectOptionGroupOperationInvoker(cdpAdapter, optionMetadataManager);
			_dataSource = dataSource;
			_optionSupervisor = optionSupervisor;
			_optionMetadataManager = optionMetadataManager;
			_optionWindowControl = optionWindowControl;
		}

		#endregion

		public void CopyAll()
		{
			// Returns before any resolution starts when no columns are shown. An empty row set is
			// not checked here, so the copied text can be just the caption line.
			IEnumerable<OptionWindowColumn> columns = getOrderedColumns();
			if (!columns.Any())
			{
				Log.Warn("[RtdCopyToClipboardManager.CopyAll] There are no columns to copy data from.");
				return;
			}

			// getRows and getOrderedColumns return deferred queries, so row and column order are
			// read again each time the callback enumerates them.
			IEnumerable<OptionWindowRow> rows = getRows();
			_copyMultipleRowsRtdOperationInvoker.Invoke(specifications => copyRtdData(rows, columns, specifications));
		}

		public void Copy(OptionWindowActionContext context)
		{
			if (context == null || context == OptionWindowActionContext.Empty)
			{
				Log.Warn("[RtdCopyToClipboardManager.Copy] Context is null or empty. Nothing is copied.");
				return;
			}

			IEnumerable<OptionWindowRow> rows;
			IEnumerable<OptionWindowColumn> columns;
			// Band copies every row with the band's columns, and Column copies every row with that
			// column, or with all columns when it is the strike column. Cell copies only its own
			// row.
			switch (context.AreaType)
			{
				case OptionWindowAreaType.Band:
					columns = getColumns(context.Band);
					rows = getRows();
					break;
				case OptionWindowAreaType.Column:
					columns = getColumns(context.Column);
					rows = getRows();
					break;
				case OptionWindowAreaType.Cell:
					columns = getColumns(context.Column);
					OptionWindowRow optionRow = (OptionWindowRow)context.Row;
					// A null row gives an empty list, so the rows check below logs a warning and
					// returns.
					rows = optionRow != null ? new List<OptionWindowRow>() { optionRow } : new List<OptionWindowRow>();
					break;
				default:
					Log.Error("[RtdCopyToClipboardManager.Copy] Context area type is incorrect: {0}.", context.AreaType);
					return;
			}

			if (!rows.Any())
			{
				Log.Warn("[RtdCopyToClipboardManager.Copy] There are no rows to copy data from.");
				return;
			}

			if (!columns.Any())
			{
				Log.Warn("[RtdCopyToClipboardManager.Copy] There are no columns to copy data from.");
				return;
			}

			// Count re-enumerates the deferred row query. One row resolves its call and put
			// symbols one at a time, while more rows use the group invoker.
			int rowCount = rows.Count();
			if (rowCount == 1)
			{
				OptionWindowRow row = rows.ElementAt(0);
				var specifications = new List<SymbolSpecification>(2)
				{
					_optionMetadataManager.GetSymbolSpecification(OptionType.Call, row.StrikeId),
					_optionMetadataManager.GetSymbolSpecification(OptionType.Put, row.StrikeId)
				};
				// Either lookup may return null. After removal, specifications[0] is the put when
				// no call exists, so the first invoker handles whichever specification comes
				// first.
				specifications.RemoveAll(specification => specification == null);

				if (specifications.Count == 0)
				{
					// With no specifications every symbol cell and link cell is written empty, but
					// the captions and the strike are still copied.
					copyRtdData(rows, columns, new SymbolSpecification[0]);
					return;
				}

				var dialectSpecifications = new List<SymbolSpecification>(2);
				// Empty resolved symbols are not added, so the matching cells stay blank. The copy
				// happens only after the last lookup's callback has run.
				_callCopyRtdOperationInvoker.Invoke(specifications[0].FullSymbol, firstDialectSymbol =>
				{
					if (!string.IsNullOrEmpty(firstDialectSymbol))
					{
						dialectSpecifications.Add(new SymbolSpecification(firstDialectSymbol, specifications[0].OptionType, specifications[0].Strike));
					}

					if (specifications.Count > 1)
					{
						_putCopyRtdOperationInvoker.Invoke(specifications[1].FullSymbol, secondDialectSymbol =>
						{
							if (!string.IsNullOrEmpty(secondDialectSymbol))
							{
								dialectSpecifications.Add(new SymbolSpecification(secondDialectSymbol, specifications[1].OptionType, specifications[1].Strike));
							}

							copyRtdData(rows, columns, dialectSpecifications);
						});
					}
					else
					{
						copyRtdData(rows, columns, dialectSpecifications);
					}
				});
			}
			else
			{
				_copyMultipleRowsRtdOperationInvoker.Invoke(specifications => copyRtdData(rows, columns, specifications));
			}
		}

		public void CancelCopy()
		{
			// Cancels all three invokers, because any one of them may hold the pending copy.
			_callCopyRtdOperationInvoker.CancelInvoke();
			_putCopyRtdOperationInvoker.CancelInvoke();
			_copyMultipleRowsRtdOperationInvoker.CancelInvoke();
		}

		public void Dispose()
		{
			_callCopyRtdOperationInvoker.Dispose();
			_putCopyRtdOperationInvoker.Dispose();
			_copyMultipleRowsRtdOperationInvoker.Dispose();
		}

		#region Auxiliary Methods

		/// <summary>
		/// The strike band takes all ordered columns, while the call and put bands keep only the
		/// columns whose entity the supervisor reports as that option type. A null band or an
		/// unknown type gives an empty list, which makes Copy log a warning and return.
		/// </summary>
		private IEnumerable<OptionWindowColumn> getColumns(IOptionWindowBand band)
		{
			if (band == null)
			{
				Log.Warn("[RtdCopyToClipboardManager.copyBand] There is no band to copy data from.");
				return new List<OptionWindowColumn>();
			}

			IEnumerable<OptionWindowColumn> orderedColumns = getOrderedColumns();
			switch (band.BandType)
			{
				case Contract.BandType.Call:
					return orderedColumns.Where(column => _optionSupervisor.GetOptionType(column.OptionEntityId) == OptionType.Call);
				case Contract.BandType.Strike:
					return orderedColumns;
				case Contract.BandType.Put:
					return orderedColumns.Where(column => _optionSupervisor.GetOptionType(column.OptionEntityId) == OptionType.Put);
				default:
					Log.Error("[RtdCopyToClipboardManager.copyBand] Unknown band type {0}.", band.BandType);
					return new List<OptionWindowColumn>();
			}
		}

		/// <summary>
		/// A strike column widens the copy to all ordered columns, and any other column is copied
		/// alone. The cast expects the anchor to be an OptionWindowColumn.
		/// </summary>
		private IEnumerable<OptionWindowColumn> getColumns(IOptionWindowColumn anchorColumn)
		{
			OptionWindowColumn column = (OptionWindowColumn)anchorColumn;
			return _dataSource.IsStrikeOptionEntity(column.OptionEntityId) ? getOrderedColumns() : new List<OptionWindowColumn> { column };
		}

		private IEnumerable<OptionWindowRow> getRows()
		{
			// Maps each displayed row index to the data source row at that position. OfType drops
			// entries that are not OptionWindowRow instances.
			return _optionWindowControl.GetOrderedRowIndices()
					.Select(index => _dataSource.Rows.ElementAt(index))
					.OfType<OptionWindowRow>();
		}

		private void copyRtdData(IEnumerable<OptionWindowRow> rows, IEnumerable<OptionWindowColumn> columns, IEnumerable<SymbolSpecification> symbolSpecifications)
		{
			// If any strike column is being copied, no Symbol columns are added. Otherwise a
			// Symbol column is inserted before the first call column and the first put column.
			// Example: columns CallBid, CallAsk, PutBid give header cells Symbol, CallBid,
			// CallAsk, Symbol, PutBid, and each row gives callSymbol, link, link, putSymbol, link.
			bool hasStrikeColumns = columns.Any(column => _dataSource.IsStrikeColumn(column));
			OptionWindowColumn firstCallColumn = hasStrikeColumns
				? null
				: columns.FirstOrDefault(column => _optionSupervisor.GetOptionType(column.OptionEntityId) == OptionType.Call);
			OptionWindowColumn firstPutColumn = hasStrikeColumns
				? null
				: columns.FirstOrDefault(column => _optionSupervisor.GetOptionType(column.OptionEntityId) == OptionType.Put);
			StringBuilder clipboardText = copyCaptions(columns, firstCallColumn, firstPutColumn);
			foreach (OptionWindowRow row in rows)
			{
				StrikeSpecification strikeSpecification = _optionMetadataManager.GetStrikeSpecification(row.StrikeId);
				// Specifications are matched to the row by option type and numeric strike. When
				// none matches, that side gets an empty symbol and empty links.
				SymbolSpecification callSpecification = symbolSpecifications.FirstOrDefault(specification =>
					specification.OptionType == OptionType.Call && specification.Strike == strikeSpecification.Strike);
				SymbolSpecification putSpecification = symbolSpecifications.FirstOrDefault(specification =>
					specification.OptionType == OptionType.Put && specification.Strike == strikeSpecification.Strike);

				string callDialectSymbol = callSpecification == null ? string.Empty : callSpecification.FullSymbol;
				string putDialectSymbol = putSpecification == null ? string.Empty : putSpecification.FullSymbol;

				foreach (OptionWindowColumn column in columns)
				{
					if (_dataSource.IsStrikeOptionEntity(column.OptionEntityId))
					{
						// Strike cells hold the formatted strike text and never a link.
						clipboardText.AppendFormat("{0}\t", strikeSpecification.FormattedStrike);
						continue;
					}

					if (column == firstCallColumn)
					{
						clipboardText.AppendFormat("{0}\t", callDialectSymbol);
					}

					if (column == firstPutColumn)
					{
						clipboardText.AppendFormat("{0}\t", putDialectSymbol);
					}

					OptionType optionType = _optionSupervisor.GetOptionType(column.OptionEntityId);
					LabelSpecification labelSpecification = _optionSupervisor.GetOptionEntityTypeSpecification(column.OptionEntityId);

					// Any column whose type is not Call takes the put symbol. An empty symbol
					// produces an empty cell instead of a link.
					string dialectSymbol = optionType == OptionType.Call ? callDialectSymbol : putDialectSymbol;
					string link = string.IsNullOrEmpty(dialectSymbol) ? string.Empty : _rtdLinkBuilder.BuildLink(dialectSymbol, labelSpecification.Name);
					// Every cell, the last one included, is followed by a tab, so each line ends
					// in a tab before the newline.
					clipboardText.AppendFormat("{0}\t", link);
				}

				clipboardText.Append(Environment.NewLine);
			}

			copyToClipboard(clipboardText.ToString());
		}

		private IEnumerable<OptionWindowColumn> getOrderedColumns()
		{
			return _optionWindowControl.GetOrderedColumnIndices()
					.Select(columnIndex => (OptionWindowColumn)_dataSource.Columns.ElementAt(columnIndex));
		}

		/// <summary>
		/// Writes the header line in the same column order and with the same Symbol insertions as
		/// the data rows, so the headers line up with the cells below them.
		/// </summary>
		private static StringBuilder copyCaptions(IEnumerable<OptionWindowColumn> columns, OptionWindowColumn firstCallColumn, OptionWindowColumn firstPutColumn)
		{
			var caption = new StringBuilder();
			foreach (OptionWindowColumn column in columns)
			{
				if (column == firstCallColumn || column == firstPutColumn)
				{
					caption.AppendFormat("{0}\t", SYMBOL_COLUMN_CAPTION);
				}

				caption.AppendFormat("{0}\t", column.LongCaption);
			}

			return caption.AppendLine();
		}

		private static void copyToClipboard(string clipboardText)
		{
			try
			{
				if (string.IsNullOrEmpty(clipboardText))
				{
					return;
				}

				var dataObject = new DataObject();
				dataObject.SetText(clipboardText);
				// Passing true keeps the text on the clipboard after the application exits.
				// Clipboard failures are logged rather than thrown, so the invoker callbacks that
				// end here do not fail.
				Clipboard.SetDataObject(dataObject, true);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "[RtdCopyToClipboardManager.copyToClipboard] Cannot copy a following string to clipboard: {0}.", clipboardText);
			}
		}
		#endregion

		#region Data

		private const string SYMBOL_COLUMN_CAPTION = "Symbol";

		private readonly IRtdLinkBuilder _rtdLinkBuilder;
		private readonly DialectSymbolOperationInvoker _callCopyRtdOperationInvoker;
		private readonly DialectSymbolOperationInvoker _putCopyRtdOperationInvoker;
		private readonly OptionWindowDataSource _dataSource;
		private readonly IOptionSupervisor _optionSupervisor;
		private readonly DialectOptionGroupOperationInvoker _copyMultipleRowsRtdOperationInvoker;
		private readonly IOptionMetadataManager _optionMetadataManager;
		private readonly IOptionWindowControl _optionWindowControl;

		#endregion
	}
}
