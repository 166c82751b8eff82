/*
 * Builds and maintains a DataTable that backs an option grid. It has one row per strike id from
 * the metadata manager and one column per option entity id from the supervisor, plus a strike
 * column. Each cell holds a cell object rather than a raw value. _rows[i] matches DataTable row i,
 * and _columns[j] matches DataTable column j, so every structural change updates both lists at the
 * same index. Synchronize reshapes rows, columns, bands and cells while the supervisor's output
 * subscription is suspended. Refresh then pulls values into the cells and bands and records
 * whether any request is still pending. The call and put band fields switch between a constant
 * band and a subscribed OptionWindowBand, depending on whether the supervisor supplies a
 * calculation-parameter output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.Contract;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
using QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract;
using QUAREVIA.Options.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    internal class OptionWindowDataSource : IOptionWindowDataSource, IReleasable
    {
        #region Fields

        /// <summary>
        /// The band captions double as the keys that GetBand switches on.
        /// </summary>
        public const string STRIKE_BAND_CAPTION = "Strike";
        public const string STRIKE_COLUMN_CAPTION = "Strike";
        /// <summary>
        /// Fixed id that marks the strike column; IsStrikeOptionEntity compares against it.
        /// </summary>
        private static readonly OptionEntityId STRIKE_COLUMN_KEY = new OptionEntityId(new Guid("D5F237C0-B583-4EA2-A6E5-8BF52902B230"));

        private const string CALL_BAND_CAPTION        = "Call";
        private const string PUT_BAND_CAPTION         = "Put";

        private readonly IOptionMetadataManager        _optionMetadataManager;
        private readonly IOptionSupervisor             _optionSupervisor;                // source of option value outputs
        private readonly DataTable                     _dataTable;                       // final data source.
        private readonly List<OptionWindowColumn>      _columns;
        private readonly List<OptionWindowRow>         _rows;
        /// <summary>
        /// Fold of the current strike id sequence; a changed value triggers a full rebuild of the
        /// rows.
        /// </summary>
        private int                                    _strikeIdsHash;
        /// <summary>
        /// Not readonly, because updateOptionWindowBand and removeMissingColumns replace it with a
        /// constant or a subscribed band.
        /// </summary>
        private IOptionWindowBand                      _callOptionWindowBand;
        private readonly OptionWindowConstantBand      _strikeOptionWindowBand;
        private IOptionWindowBand                      _putOptionWindowBand;
        private readonly OptionWindowAppeareanceManager _appeareanceManager;

        #endregion

        public OptionWindowDataSource(IOptionMetadataManager optionMetadataManager, IOptionSupervisor optionSupervisor, OptionWindowAppeareanceManager appeareanceManager)
        {
            _optionMetadataManager       = optionMetadataManager;
            _optionSupervisor            = optionSupervisor;
            _appeareanceManager          = appeareanceManager;
            _callOptionWindowBand        = new OptionWindowConstantBand(CALL_BAND_CAPTION,   BandType.Call);
            _strikeOptionWindowBand      = new OptionWindowConstantBand(STRIKE_BAND_CAPTION, BandType.Strike);
            _putOptionWindowBand         = new OptionWindowConstantBand(PUT_BAND_CAPTION,    BandType.Put);

            _dataTable                   = new DataTable();
            _columns                     = new List<OptionWindowColumn>();
            _rows                        = new List<OptionWindowRow>();

            _strikeIdsHash               = HashCodeUtility.SEED;
        }

        #region IOptionWindowDataSource Members

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
        }

        public IEnumerable<IOptionWindowColumn> Columns
        {
            get
            {
                return _columns;
            }
        }

        public IEnumerable<IOptionWindowRow> Rows
        {
            get
            {
                return _rows;
            }
        }

        public IOptionWindowCell GetCell(int rowIndex, int columnIndex)
        {
            // Relies on Synchronize having stored a cell object at that position; a DBNull value
            // there would make the cast throw.
            return (IOptionWindowCell)_dataTable.Rows[rowIndex][columnIndex];
        }

        public IOptionWindowBand GetBand(string bandKey)
        {
            switch (bandKey)
            {
                case PUT_BAND_CAPTION:
                    return _putOptionWindowBand;

                case STRIKE_BAND_CAPTION:
                    return _strikeOptionWindowBand;

                case CALL_BAND_CAPTION:
                    return _callOptionWindowBand;
 
               // An unknown key logs an error and returns a new Strike-type band with an empty
               // caption instead of null.
               default:
                    Log.Error("[OptionWindowDataSource.GetBand] Caption for unknown band {0} requested.", bandKey);
                    return new OptionWindowConstantBand(string.Empty, BandType.Strike);
            }
        }

        public void Release()
        {
            try
            {
                // Cells are unsubscribed between Suspend and Resume on the supervisor. The finally
                // block makes Resume run even if releasing a cell throws.
                _optionSupervisor.SuspendOptionValueOutputSubscription();
                releaseCells();
            }
            finally
            {
                _optionSupervisor.ResumeOptionValueOutputSubscription();
            }
            // The bands are released after the suspended section has ended.
            unsubscribeOptionWindowBand(_callOptionWindowBand, CALL_BAND_CAPTION);
            unsubscribeOptionWindowBand(_putOptionWindowBand, PUT_BAND_CAPTION);
        }

        public bool IsDataRequestInProgress { get; private set; }

        public void OnAppearanceManagerUpdated()
        {
            // The loop bounds come from _rows and _columns, which mirror the DataTable's row and
            // column counts.
            for (int row = 0; row < _rows.Count; row++)
            {
                for (int column = 0; column < _columns.Count; column++)
                {
                    // OptionWindowCell is sealed, so constant cells, strike cells and empty values
                    // fail the cast and are skipped.
                    var cell = _dataTable.Rows[row][column] as OptionWindowCell;
                    if (cell != null)
                    {
                        cell.OnAppearanceManagerUpdated();
                    }
                }
            }
        }

        public void Refresh()
        {
            // The flag is reset and then ORed over every live cell and band. For example, 200 idle
            // cells and one cell still in Requested state give true.
            IsDataRequestInProgress = false;
            for (int row = 0; row < _rows.Count; row++)
            {
                for (int column = 0; column < _columns.Count; column++)
                {
                    var cell = _dataTable.Rows[row][column] as OptionWindowCell;
                    if (cell != null)
                    {
                        cell.Refresh();
                        IsDataRequestInProgress |= cell.IsDataRequestInProgress;
                    }
                }
            }
            // Only a subscribed OptionWindowBand has values to refresh; constant bands are
            // skipped.
            var callBand = _callOptionWindowBand as OptionWindowBand;
            if (callBand != null)
            {
                callBand.Refresh();
                IsDataRequestInProgress |= (callBand.State == ValueRequestState.Requested);
            }
            var putBand = _putOptionWindowBand as OptionWindowBand;
            if (putBand != null)
            {
                putBand.Refresh();
                IsDataRequestInProgress |= (putBand.State == ValueRequestState.Requested);
            }
        }

        public void Synchronize()
        {
            try
            {
                _optionSupervisor.SuspendOptionValueOutputSubscription();
                // Rows are rebuilt only when the strike id fold changed. Cells are released first
                // because synchronizeRows clears the table, and subscribed cells would otherwise
                // be dropped while still subscribed.
                if (updateStrikeIdsHash())
                {
                    releaseCells();
                    synchronizeRows();
                }
                // Stale columns are removed before any are added. On the first call, call columns
                // come first, then the strike column, then put columns. Columns added later are
                // appended at the end. Cells are filled last because they need the final rows and
                // columns.
                removeMissingColumns();
                updateExistingColumns();
                _callOptionWindowBand = updateOptionWindowBand(_callOptionWindowBand, CALL_BAND_CAPTION, OptionType.Call);
                addMissingColumns(CALL_BAND_CAPTION, OptionType.Call);
                addStrikeColumnIfNecessary();
                _putOptionWindowBand = updateOptionWindowBand(_putOptionWindowBand, PUT_BAND_CAPTION, OptionType.Put);
                addMissingColumns(PUT_BAND_CAPTION, OptionType.Put);
                addOrUpdateCells();
            }
            finally
            {
                _optionSupervisor.ResumeOptionValueOutputSubscription();
            }
        }

        public bool IsStrikeColumn(OptionWindowColumn column)
        {
            return IsStrikeOptionEntity(column.OptionEntityId);
        }

        /// <summary>
        /// Maps a price to the row of its nearest strike. Returns -1 for a null price, a missing
        /// strike column, no nearest strike, or a strike id that is not among the rows, in which
        /// case FindIndex itself returns -1.
        /// </summary>
        public int GetRowIndex(int? strike)
        {
            if (strike == null)
            {
                return -1;
            }
            if (GetStrikeColumn() == null)
            {
                Log.Error("[OptionWindowDataSource.GetRowIndex] strike column is not found. Strike can't be got.");
                return -1;
            }
            var strikeId = _optionMetadataManager.GetStrikeIdForNearestStrike(strike.Value);
            if (strikeId == null)
            {
                return -1;
            }
            return _rows.FindIndex(row => row.StrikeId == strikeId);
        }

        public int? GetStrikePrice(int rowIndex)
        {
            // Reads the strike back by parsing the strike cell's displayed text. Text that is not
            // a plain integer, such as "105.5" or "1,050", yields null.
            if (rowIndex < 0 || rowIndex >= _dataTable.Rows.Count) return null;
            var columnIndex = _columns.FindIndex(IsStrikeColumn);
            if (columnIndex < 0)
            {
                Log.Error("[OptionWindowDataSource.GetStrikePrice] strike column is not found. Strike can't be got.");
                return null;
            }
            int strike;
            if (int.TryParse(((IOptionWindowCell)_dataTable.Rows[rowIndex][columnIndex]).Text, out strike))
            {
                return strike;
            }
            return null;
        }

        public OptionEntityId GetOptionEntityId(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= _columns.Count)
            {
                return null;
            }
            return _columns[columnIndex].OptionEntityId;
        }

        public bool IsStrikeOptionEntity(OptionEntityId optionEntityId)
        {
            // A null id is never treated as the strike column.
            return optionEntityId != null && optionEntityId == STRIKE_COLUMN_KEY;
        }

        public OptionWindowColumn GetStrikeColumn()
        {
            return _columns.Find(IsStrikeColumn);
        }
        #endregion

        #region Private methods

        private void synchronizeRows()
        {
            _rows.Clear();
            _dataTable.Rows.Clear();
            foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
            {
                addRow(strikeId);
            }
        }

        /// <summary>
        /// Folds the strike ids in enumeration order, starting from SEED. With no strike ids, the
        /// fold stays at SEED and equals the field's initial value, so no rebuild happens.
        /// </summary>
        private bool updateStrikeIdsHash()
        {
            var hash = HashCodeUtility.SEED;
            foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
            {
                hash = HashCodeUtility.hash(hash, strikeId);
            }
            if (_strikeIdsHash == hash)
            {
                return false;
            }
            _strikeIdsHash = hash;
            return true;
        }

        private IOptionWindowBand updateOptionWindowBand(IOptionWindowBand optionWindowBand, string caption, OptionType optionType)
        {
            // Transitions: a constant band with an available output becomes subscribed; a
            // subscribed band whose output is gone reverts to constant. A subscribed band with an
            // output is pointed at the current output through Replace, and a constant band without
            // an output is left unchanged.
            var band = _optionSupervisor.GetOptionCalculationParameterOutput(optionType);
            if (optionWindowBand is OptionWindowConstantBand && band != null)
            {
                return subscribeOptionWindowBand(optionWindowBand, caption, optionType);
            }
            if (optionWindowBand is OptionWindowBand && band == null)
            {
                return unsubscribeOptionWindowBand(optionWindowBand, caption);
            }
            if (optionWindowBand is OptionWindowBand && band != null)
            {
                ((OptionWindowBand)optionWindowBand).Replace(band);
            }
            return optionWindowBand;
        }

        private IOptionWindowBand subscribeOptionWindowBand(IOptionWindowBand optionWindowBand, string caption, OptionType optionType)
        {
            var band = _optionSupervisor.GetOptionCalculationParameterOutput(optionType);
            // The band also stays constant when the supervisor lists no entity ids of that option
            // type.
            if (band == null || _optionSupervisor.GetOptionEntityIds(optionType).Any() == false)
            {
                return optionWindowBand;
            }
            var subscribedBand = new OptionWindowBand(caption, band, optionWindowBand.BandType);
            subscribedBand.Subscribe();
            return subscribedBand;
        }

        private static IOptionWindowBand unsubscribeOptionWindowBand(IOptionWindowBand optionWindowBand, string caption)
        {
            var subscribedBand = optionWindowBand as OptionWindowBand;
            if (subscribedBand == null)
            {
                return optionWindowBand;
            }
            subscribedBand.Unsubscribe();
            // The returned constant band keeps the caption and band type of the band it replaces.
            return new OptionWindowConstantBand(caption, subscribedBand.BandType);
        }

        private void removeMissingColumns()
        {
            var actualOptionEntityIds = _optionSupervisor.GetOptionEntityIds();
            // Iterates over a copy, because removing from _columns while enumerating it would
            // throw.
            foreach (var column in new List<OptionWindowColumn>(_columns))
            {
                if (actualOptionEntityIds.Contains(column.OptionEntityId) == false && IsStrikeColumn(column) == false)
                {
                    // The index is looked up again for each column because earlier removals shift
                    // positions. Cells are unsubscribed before the column goes, and both lists
                    // drop the same index so they stay aligned.
                    var columnIndex = _columns.IndexOf(column);
                    releaseCells(_columns[columnIndex], columnIndex);
                    _columns.RemoveAt(columnIndex);
                    _dataTable.Columns.RemoveAt(columnIndex);
                }
            }

            // A band is reverted to constant once no entity ids of its option type remain.
            var anyCalls = _optionSupervisor.GetOptionEntityIds(OptionType.Call).Any();
            var anyPuts = _optionSupervisor.GetOptionEntityIds(OptionType.Put).Any();
            if (!anyCalls)
            {
                _callOptionWindowBand = unsubscribeOptionWindowBand(_callOptionWindowBand, CALL_BAND_CAPTION);
            }
            if (!anyPuts)
            {
                _putOptionWindowBand = unsubscribeOptionWindowBand(_putOptionWindowBand, PUT_BAND_CAPTION);
            }
        }

        private void releaseCells()
        {
            for (int columnIndex = 0; columnIndex < _columns.Count; columnIndex++)
            {
                releaseCells(_columns[columnIndex], columnIndex);
            }
        }

        private void releaseCells(OptionWindowColumn column, int columnIndex)
        {
            // The strike column is skipped outright; only OptionWindowCell instances in other
            // columns are unsubscribed.
            if (IsStrikeColumn(column))
            {
                return;
            }
            for (int rowIndex = 0; rowIndex < _dataTable.Rows.Count; rowIndex++)
            {
                var cell = _dataTable.Rows[rowIndex][columnIndex] as OptionWindowCell;
                if (cell != null && cell.IsSubscribed)
                {
                    cell.Unsubscribe();
                }
            }
        }

        private void updateExistingColumns()
        {
            foreach (var column in _columns.Where(column => !IsStrikeColumn(column)))
            {
                // Captions are refreshed from the current specification on every Synchronize.
                var spec = _optionSupervisor.GetOptionEntityTypeSpecification(column.OptionEntityId);
                column.SetCaptions(spec.FullName, spec.ShortName);
            }
        }

        private void addRow(StrikeId strikeId)
        {
            _rows.Add(new OptionWindowRow(strikeId));
            // The new row starts with DBNull in each column; addOrUpdateCells fills it later.
            _dataTable.Rows.Add(DataTable.NewRow());
        }

        private void addStrikeColumnIfNecessary()
        {
            if (_columns.Exists(IsStrikeColumn))
            {
                return;
            }
            var column = new OptionWindowColumn(STRIKE_COLUMN_KEY, STRIKE_BAND_CAPTION,
                STRIKE_COLUMN_CAPTION, STRIKE_COLUMN_CAPTION, true);
            _columns.Add(column);
            _dataTable.Columns.Add(column.Key, typeof(IOptionWindowCell));
        }

        private void addMissingColumns(string bandKey, OptionType optionType)
        {
            // Collects the new columns and adds them to the DataTable in a single AddRange.
            var columns = new List<DataColumn>();
            foreach (var optionEntityId in _optionSupervisor.GetOptionEntityIds(optionType))
            {
                // Entity ids that already have a column are skipped, so repeated calls add no
                // duplicates.
                if (_columns.Exists(col => col.OptionEntityId == optionEntityId) == false)
                {
                    var spec = _optionSupervisor.GetOptionEntityTypeSpecification(optionEntityId);
                    var column = new OptionWindowColumn(optionEntityId, bandKey, spec.FullName, spec.ShortName, false);
                    _columns.Add(column);
                    columns.Add(new DataColumn(column.Key, typeof(IOptionWindowCell)));
                }
            }

            DataTable.Columns.AddRange(columns.ToArray());
        }

        private void addOrUpdateCells()
        {
            for (int columnIndex = 0; columnIndex < _columns.Count; columnIndex++)
            {
                if(IsStrikeColumn(_columns[columnIndex]))
                {
                    updateStrikeCells(columnIndex);
                    continue;
                }
                var rowIndex = 0;
                var column = _columns[columnIndex];
                // The column's option type selects which price-status output each cell receives.
                var optionType = _optionSupervisor.GetOptionType(column.OptionEntityId);
                foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
                {
                    // rowIndex walks GetStrikeIds in step with the table rows, so it relies on the
                    // ids coming back in the same order as when the rows were built.
                    var cell = _dataTable.Rows[rowIndex][columnIndex] as OptionWindowCell;
                    var output = _optionSupervisor.GetOptionValueOutput(column.OptionEntityId, strikeId);
                    var atTheMoneyOutput = _optionSupervisor.GetIsAtTheMoneyStrikeOutput(strikeId);
                    var optionPriceStatusOutput = _optionSupervisor.GetOptionPriceStatusOutput(optionType, strikeId);
                    // A live cell is created only when all three outputs exist, and an existing
                    // OptionWindowCell is kept. A constant placeholder also reads as null here, so
                    // it is replaced once all outputs become available.
                    if (cell == null && output != null && atTheMoneyOutput != null && optionPriceStatusOutput != null)
                    {
                        _dataTable.Rows[rowIndex][columnIndex] = new OptionWindowCell(output, atTheMoneyOutput, optionPriceStatusOutput, _appeareanceManager);
                    }
                    else if (_dataTable.Rows[rowIndex][columnIndex] is DBNull)
                    {
                        // Empty slots without all three outputs get an empty constant cell, so no
                        // DBNull remains in this column.
                        _dataTable.Rows[rowIndex][columnIndex] = new OptionWindowConstantCell(string.Empty);
                    }
                    rowIndex++;
                }
            }
        }

        private void updateStrikeCells(int columnIndex)
        {
            var rowIndex = 0;
            foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
            {
                var strikeSpecification = _optionMetadataManager.GetStrikeSpecification(strikeId);
                var cell = _dataTable.Rows[rowIndex][columnIndex] as OptionWindowStrikeCell;
                // A strike cell is rebuilt when it is missing or its formatted strike text has
                // changed; otherwise it is kept.
                if (cell == null || cell.Text != strikeSpecification.FormattedStrike)
                {
                    _dataTable.Rows[rowIndex][columnIndex] = new OptionWindowStrikeCell(strikeSpecification);
                }
                rowIndex++;
            }
        }
       
        #endregion
    }
}
