/*
 * Keeps a set of option entities, each tied to a call or put option type and a label column type,
 * and builds live value outputs for them for every strike. The constructor creates the maps and
 * calls initialize, which runs processLabelList either at once or when column metadata first
 * becomes ready. processLabelList rebuilds each entity's label specification, drops entities that
 * have none, rebuilds every output and raises OptionEntityTypeSpecificationsChanged. Outputs are
 * kept per entity and strike, per strike, per option type and strike, and per option type. Only
 * the specifications and the entity map go through Serialize and Deserialize; outputs are always
 * rebuilt afterwards.
 */
namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
	#region Using Directives

	using QUAREVIA.Framework.Core.TimeContract;
	using QUAREVIA.Framework.Core.Utility;
	using QUAREVIA.Framework.Domain.Data;
	using QUAREVIA.Framework.Domain.DataContract;
	using QUAREVIA.Framework.Domain.DataContract.Observers;
	using QUAREVIA.Framework.Service.CdpClientContract;
	using QUAREVIA.Framework.Service.CdpClientContract.LabelList;
	using QUAREVIA.Market.Domain.Data.Output;
	using QUAREVIA.Market.Service.ColumnManagerContract;
	using QUAREVIA.Market.Service.ColumnManagerContract.Column;
	using QUAREVIA.Market.Service.LabelComponents;
	using QUAREVIA.Market.Service.LabelComponents.AggregatingLabelProvider;
	using QUAREVIA.Options.OptionWindow.Controller.Contract;
	using QUAREVIA.Options.OptionWindow.Domain;
	using QUAREVIA.Options.OptionWindow.Model.Contract;
	using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
	using QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Data = QUAREVIA.Options.Domain.Data;

	#endregion

	internal sealed class OptionSupervisor : IOptionSupervisor, IReleasable, IArchiveSerializable
	{
		private readonly ICdpAdapter _cdpAdapter;
		private readonly AggregatingLabelProvider _aggregatingLabelProvider;
		private readonly IColumnMetaDataProvider _columnMetaDataProvider;
		private readonly ITimeZoneManager _timeZoneManager;
		private readonly IOptionMetadataManager _optionMetadataManager;
		/// <summary>
		/// Label specifications keyed by label column type, shared by every entity of that type.
		/// Not readonly because deserialization replaces the whole dictionary.
		/// </summary>
		private IDictionary<ColumnTypeId, LabelSpecification> _optionEntityTypeSpecifications;
		private readonly IOptionValueCalculationContextManager _optionValueCalculationContextManager;
		/// <summary>
		/// Item1 is the option type and Item2 the label column type of each entity. Deserialization
		/// replaces this dictionary, so it is not readonly.
		/// </summary>
		private Dictionary<OptionEntityId, Tuple<Data.OptionType, ColumnTypeId>> _optionEntityIdToOptionEntityTypeDataMap;
		/// <summary>
		/// This and the next two maps hold derived outputs only; RemoveOptionOutputs clears them
		/// and createOutputs refills them.
		/// </summary>
		private readonly IDictionary<StrikeId, IOptionValueOutput<bool>> _isAtTheMoneyStrikeOutputs;
		private readonly IDictionary<Tuple<Data.OptionType, StrikeId>, IOptionValueOutput<OptionPriceStatusData>> _optionPriceStatusOutputs;
		private readonly IDictionary<Tuple<OptionEntityId, StrikeId>, IOptionValueOutput<string>> _optionValueOutputs;
		/// <summary>
		/// Stays null until metadata is ready and a symbol of the matching option type exists.
		/// </summary>
		private IOptionValueOutput<Domain.OptionCalculationParameterData> _callCalculationParametersOutput;
		private IOptionValueOutput<Domain.OptionCalculationParameterData> _putCalculationParametersOutput;
		private readonly IOptionPricingContextHolder _optionPricingContextHolder;
		/// <summary>
		/// Written as the first byte of the archive; Deserialize still accepts archives with
		/// version 0.
		/// </summary>
		private const byte SERIALIZATION_VERSION = 1;

		public OptionSupervisor(ICdpAdapter cdpAdapter, IColumnMetaDataProvider columnMetaDataProvider, ITimeZoneManager timeZoneManager, IOptionMetadataManager optionMetadataManager,
			IOptionValueCalculationContextManager optionValueCalculationContextManager, IOptionPricingContextHolder optionPricingContextHolder)
		{
			_cdpAdapter = cdpAdapter;
			_columnMetaDataProvider = columnMetaDataProvider;
			_timeZoneManager = timeZoneManager;
			_optionMetadataManager = optionMetadataManager;
			_optionValueCalculationContextManager = optionValueCalculationContextManager;
			_optionPricingContextHolder = optionPricingContextHolder;

			// Only the option value outputs are built over this wrapper, so suspending or resuming
			// it affects them and not the price status or calculation parameter outputs, which use
			// the adapter's label provider directly.
			_aggregatingLabelProvider = new AggregatingLabelProvider(cdpAdapter.LabelProvider);
			_optionEntityTypeSpecifications = new Dictionary<ColumnTypeId, LabelSpecification>();
			_isAtTheMoneyStrikeOutputs = new Dictionary<StrikeId, IOptionValueOutput<bool>>();
			_optionPriceStatusOutputs = new Dictionary<Tuple<Data.OptionType, StrikeId>, IOptionValueOutput<OptionPriceStatusData>>();
			_optionEntityIdToOptionEntityTypeDataMap = new Dictionary<OptionEntityId, Tuple<Data.OptionType, ColumnTypeId>>();
			_optionValueOutputs = new Dictionary<Tuple<OptionEntityId, StrikeId>, IOptionValueOutput<string>>();

			// Runs last because processLabelList needs the dictionaries above; at this point the
			// entity map is empty, so an immediate run only builds the per-strike and calculation
			// parameter outputs and raises the event.
			initialize();
		}

		#region IOptionSupervisor Implementation

		/// <inheritdoc />
		public IEnumerable<OptionEntityId> GetOptionEntityIds()
		{
			// Returns the live key collection, so it reflects later adds and removes, and
			// enumerating it while an entity is added or removed throws.
			return _optionEntityIdToOptionEntityTypeDataMap.Keys;
		}

		/// <inheritdoc />
		public IEnumerable<OptionEntityId> GetOptionEntityIds(Data.OptionType optionType)
		{
			var entityIds = new List<OptionEntityId>();
			foreach (var pair in _optionEntityIdToOptionEntityTypeDataMap)
			{
				if (pair.Value.Item1 == optionType)
				{
					entityIds.Add(pair.Key);
				}
			}
			return entityIds;
		}

		/// <inheritdoc />
		public Data.OptionType GetOptionType(OptionEntityId optionEntityId)
		{
			// An unknown id yields CallOption instead of failing.
			var result = Data.OptionType.CallOption;
			Tuple<Data.OptionType, ColumnTypeId> pair;
			if (_optionEntityIdToOptionEntityTypeDataMap.TryGetValue(optionEntityId, out pair))
			{
				result = pair.Item1;
			}
			return result;
		}

		/// <inheritdoc />
		public ColumnTypeId GetOptionEntityTypeId(OptionEntityId optionEntityId)
		{
			// Unlike GetOptionType, an unknown id throws KeyNotFoundException from the indexer.
			var pair = _optionEntityIdToOptionEntityTypeDataMap[optionEntityId];
			return pair.Item2;
		}

		/// <inheritdoc />
		public LabelSpecification GetOptionEntityTypeSpecification(OptionEntityId optionEntityId)
		{
			// Both lookups use the indexer and throw if the entity or its specification is
			// missing.
			var optionEntityTypeId = _optionEntityIdToOptionEntityTypeDataMap[optionEntityId].Item2;
			return _optionEntityTypeSpecifications[optionEntityTypeId];
		}

		/// <inheritdoc />
		public void AddOptionEntity(Data.OptionType optionType, ColumnTypeId optionEntityTypeId)
		{
			QUAREVIAUtils.VerifyArgument(optionEntityTypeId.ColumnType == ColumnType.Label, "Provided option entity type {0} is not label type.", optionEntityTypeId.ColumnType);

			// The new id is not returned; callers find it through GetOptionEntityIds.
			OptionEntityId entityId = new OptionEntityId();
			// A specification is built only the first time a column type is seen; if building
			// fails, the entity is not added at all.
			if (!_optionEntityTypeSpecifications.ContainsKey(optionEntityTypeId))
			{
				var specification = createOptionEntityTypeSpecification(optionEntityTypeId);
				if (specification == null)
				{
					Log.Warn("[OptionSupervisor.AddOptionEntity] Failed to create option entity type specification for option type {0} and option entity type id {1}.", optionType, optionEntityTypeId);
					return;
				}
				_optionEntityTypeSpecifications[optionEntityTypeId] = specification;
			}

			var optionEntityData = new Tuple<Data.OptionType, ColumnTypeId>(optionType, optionEntityTypeId);
			_optionEntityIdToOptionEntityTypeDataMap.Add(entityId, optionEntityData);
			// Outputs for the new entity are created for the current strikes right away, so no
			// AddOptionOutputs call is needed; strikes without a symbol or CDP label type are
			// skipped.
			foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
			{
				createOptionValueOutput(entityId, strikeId, optionType, optionEntityTypeId);
			}
		}

		/// <inheritdoc />
		public void RemoveOptionEntity(OptionEntityId entityId)
		{
			// An unknown id is logged and ignored rather than thrown.
			if (!_optionEntityIdToOptionEntityTypeDataMap.ContainsKey(entityId))
			{
				Log.Error("[OptionSupervisor.RemoveOptionEntity] Requested entity id {0} not found to be deleted.", entityId);
				return;
			}

			var optionEntityTypeId = _optionEntityIdToOptionEntityTypeDataMap[entityId].Item2;
			_optionEntityIdToOptionEntityTypeDataMap.Remove(entityId);
			// The specification is dropped only when no remaining entity uses the same column
			// type; with two entities of type T, removing one keeps T's specification.
			if (_optionEntityIdToOptionEntityTypeDataMap.Values.All(pair => pair.Item2 != optionEntityTypeId))
			{
				_optionEntityTypeSpecifications.Remove(optionEntityTypeId);
			}

			// Keys are copied to a list first because removing from the dictionary while
			// enumerating its keys would throw.
			var entityOutputKeysToRemove = _optionValueOutputs.Keys.Where(outputKey => outputKey.Item1 == entityId).ToList();
			foreach (var outputKey in entityOutputKeysToRemove)
			{
				_optionValueOutputs.Remove(outputKey);
			}
		}

		/// <inheritdoc />
		public void AddOptionOutputs()
		{
			// Clearing first is required: the at-the-money and price status maps are filled with
			// Add, which throws on a key left over from an earlier build.
			RemoveOptionOutputs();
			createOutputs();
		}

		/// <inheritdoc />
		public void RemoveOptionOutputs()
		{
			// Only derived outputs are dropped; entities and their specifications stay.
			_optionValueOutputs.Clear();
			_isAtTheMoneyStrikeOutputs.Clear();
			_optionPriceStatusOutputs.Clear();
			_putCalculationParametersOutput = null;
			_callCalculationParametersOutput = null;
		}

		/// <inheritdoc />
		public IOptionValueOutput<bool> GetIsAtTheMoneyStrikeOutput(StrikeId strikeId)
		{
			IOptionValueOutput<bool> result;
			// Yields null when no output exists for the strike.
			_isAtTheMoneyStrikeOutputs.TryGetValue(strikeId, out result);
			return result;
		}

		/// <inheritdoc />
		public IOptionValueOutput<OptionPriceStatusData> GetOptionPriceStatusOutput(Data.OptionType optionType, StrikeId strikeId)
		{
			var outputKey = new Tuple<Data.OptionType, StrikeId>(optionType, strikeId);
			IOptionValueOutput<OptionPriceStatusData> result;
			_optionPriceStatusOutputs.TryGetValue(outputKey, out result);
			return result;
		}

		/// <inheritdoc />
		public IOptionValueOutput<string> GetOptionValueOutput(OptionEntityId optionEntityId, StrikeId strikeId)
		{
			Tuple<OptionEntityId, StrikeId> outputKey = new Tuple<OptionEntityId, StrikeId>(optionEntityId, strikeId);
			IOptionValueOutput<string> result;
			_optionValueOutputs.TryGetValue(outputKey, out result);
			return result;
		}

		/// <inheritdoc />
		public IOptionValueOutput<Domain.OptionCalculationParameterData> GetOptionCalculationParameterOutput(Data.OptionType optionType)
		{
			// Every option type other than CallOption maps to the put output.
			if (optionType != Data.OptionType.CallOption)
			{
				return _putCalculationParametersOutput;
			}

			return _callCalculationParametersOutput;
		}

		/// <inheritdoc />
		public void SuspendOptionValueOutputSubscription()
		{
			_aggregatingLabelProvider.SuspendSubscriptions();
		}

		/// <inheritdoc />
		public void ResumeOptionValueOutputSubscription()
		{
			_aggregatingLabelProvider.ResumeSubscriptions();
		}

		/// <inheritdoc />
		public void Clear()
		{
			// Entities and specifications survive, and the metadata readiness handler stays
			// subscribed.
			RemoveOptionOutputs();

			Log.Info("[OptionSupervisor.Clear] Cleared.");
		}

		/// <inheritdoc />
		public event EventHandler<EventArgs> OptionEntityTypeSpecificationsChanged;
		#endregion

		#region Non-public methods

		private void initialize()
		{
			// processLabelList runs once, either now or on the first readiness change.
			if (_columnMetaDataProvider.IsMetaDataReady)
			{
				processLabelList();
			}
			else
			{
				_columnMetaDataProvider.IsMetaDataReadyChanged += onColumnMetaDataChanged;
			}
		}

		private void onColumnMetaDataChanged(object sender, EventArgs e)
		{
			// Unsubscribing first makes the handler run only once; it does not check
			// IsMetaDataReady itself.
			_columnMetaDataProvider.IsMetaDataReadyChanged -= onColumnMetaDataChanged;
			processLabelList();
		}

		private void processLabelList()
		{
			var optionEntityIdsToRemove = new List<OptionEntityId>();
			// Every entity's specification is rebuilt, so specifications from an archive or from
			// raw column data are replaced with ones from full label data.
			foreach (var pair in _optionEntityIdToOptionEntityTypeDataMap)
			{
				var specification = createOptionEntityTypeSpecification(pair.Value.Item2);
				if (specification == null)
				{
					optionEntityIdsToRemove.Add(pair.Key);
				}
				else
				{
					_optionEntityTypeSpecifications[pair.Value.Item2] = specification;
				}
			}

			// Failed entities are removed after the loop because RemoveOptionEntity changes the
			// map being enumerated above.
			foreach (var optionEntityId in optionEntityIdsToRemove)
			{
				RemoveOptionEntity(optionEntityId);
			}

			AddOptionOutputs();

			// Raised on every run, even when no specification changed.
			EventsHelper.InvokeEventHandler(OptionEntityTypeSpecificationsChanged, this, EventArgs.Empty);
		}

		private LabelSpecification createOptionEntityTypeSpecification(ColumnTypeId optionEntityTypeId)
		{
			// Before metadata is ready, a specification is built from raw column names only;
			// afterwards, it comes from full label data in default quote mode.
			if (!_columnMetaDataProvider.IsMetaDataReady)
			{
				var raw = _columnMetaDataProvider.GetRawColumnData(optionEntityTypeId);
				if (raw == null)
				{
					return null;
				}

				return new LabelSpecification(raw.Name, raw.LongName, raw.ShortName, raw.Description);
			}

			var labelData = _columnMetaDataProvider.GetLabelData(optionEntityTypeId, QuoteMode.Default);
			if (labelData == null)
			{
				return null;
			}

			return LabelUtility.CreateLabelSpecification(labelData);
		}

		private string getCdpLabelTypeId(ColumnTypeId optionEntityTypeId)
		{
			// Without ready metadata there is no CDP label type id, so no option value outputs can
			// be built until then.
			if (!_columnMetaDataProvider.IsMetaDataReady)
			{
				return null;
			}
			LabelData labelData = _columnMetaDataProvider.GetLabelData(optionEntityTypeId, QuoteMode.Default);
			if (labelData == null)
			{
				return null;
			}
			return labelData.CdpLabelTypeId;
		}

		private void createOutputs()
		{
			// Per strike: one value output per entity, one at-the-money output and a price status
			// output for both call and put.
			foreach (var strikeId in _optionMetadataManager.GetStrikeIds())
			{
				foreach (var pair in _optionEntityIdToOptionEntityTypeDataMap)
				{
					createOptionValueOutput(pair.Key, strikeId, pair.Value.Item1, pair.Value.Item2);
				}
				createIsAtTheMoneyStrikeOutput(strikeId);
				createOptionPriceStatusOutput(Data.OptionType.CallOption, strikeId);
				createOptionPriceStatusOutput(Data.OptionType.PutOption, strikeId);
			}

			createOptionCalculationParametersOutputs();
		}

		private void createOptionValueOutput(OptionEntityId optionEntityId, StrikeId strikeId, Data.OptionType optionType, ColumnTypeId optionEntityTypeId)
		{
			// A strike with no symbol for this option type is skipped silently, leaving no output
			// for that entity and strike.
			SymbolSpecification symbolSpecification = _optionMetadataManager.GetSymbolSpecification(optionType, strikeId);
			if (symbolSpecification == null)
			{
				return;
			}

			LabelSpecification labelSpecification;
			if (!_optionEntityTypeSpecifications.TryGetValue(optionEntityTypeId, out labelSpecification))
			{ return; }

			// A null label type id means metadata is not ready or has no label data for this
			// column.
			string labelTypeId = getCdpLabelTypeId(optionEntityTypeId);
			if (labelTypeId == null)
			{ return; }

			// The context id depends on the selected month and option type when the output is
			// built; outputs built earlier keep their old context until the next rebuild.
			Guid optionValueCalculationContextId = getOptionValueCalculationContextId(optionType);
			var outputKey = new Tuple<OptionEntityId, StrikeId>(optionEntityId, strikeId);
			var output = LabelUtility.CreateLabelOutput(_aggregatingLabelProvider, _cdpAdapter.ScaleProvider, _timeZoneManager, optionValueCalculationContextId, symbolSpecification.FullSymbol,
				labelTypeId, labelSpecification, DialectMode.Default);

			// The indexer overwrites any earlier output for the key; if wrapOutput returns null
			// for an unsupported type, null is stored and GetOptionValueOutput returns null.
			_optionValueOutputs[outputKey] = wrapOutput(labelSpecification.Type, output);
		}

		private void createOptionCalculationParametersOutputs()
		{
			// Before metadata is ready, both parameter outputs stay null.
			if (!_columnMetaDataProvider.IsMetaDataReady)
			{
				return;
			}

			_callCalculationParametersOutput = createOptionCalculationParametersOutput(Data.OptionType.CallOption);
			_putCalculationParametersOutput = createOptionCalculationParametersOutput(Data.OptionType.PutOption);
		}

		private void createIsAtTheMoneyStrikeOutput(StrikeId strikeId)
		{
			// Each output compares this strike value with the shared at-the-money strike output of
			// the metadata manager.
			int strike = _optionMetadataManager.GetStrikeSpecification(strikeId).Strike;
			var isAtTheMoneyStrikeOutput = new IsAtTheMoneyStrikeOutput(_optionMetadataManager.GetAtTheMoneyStrikeOutput(), strike);
			// Add throws on a duplicate strike, which is why AddOptionOutputs clears the maps
			// first.
			_isAtTheMoneyStrikeOutputs.Add(strikeId, isAtTheMoneyStrikeOutput);
		}

		private void createOptionPriceStatusOutput(Data.OptionType optionType, StrikeId strikeId)
		{
			var symbolSpecification = _optionMetadataManager.GetSymbolSpecification(optionType, strikeId);
			if (symbolSpecification == null)
			{
				return;
			}

			Guid optionValueCalculationContextId = getOptionValueCalculationContextId(optionType);
			var outputKey = new Tuple<Data.OptionType, StrikeId>(optionType, strikeId);
			// Built over the adapter's label provider, not the aggregating one, so suspending
			// subscriptions does not affect it.
			var optionValueOutput = new OptionPriceStatusOutput(_cdpAdapter.LabelProvider, symbolSpecification.FullSymbol, optionValueCalculationContextId);
			_optionPriceStatusOutputs.Add(outputKey, optionValueOutput);
		}

		private OptionCalculationParametersOutput createOptionCalculationParametersOutput(Data.OptionType optionType)
		{
			var symbolSpecifications = _optionMetadataManager.GetSymbolSpecifications();
			// The first symbol of the matching type supplies the symbol; if only puts are listed,
			// for example, the call output is null.
			if (symbolSpecifications.Any(symbolSpecification => symbolSpecification.OptionType == optionType))
			{
				Guid optionValueCalculationContextId = getOptionValueCalculationContextId(optionType);
				var symbolSpecification = symbolSpecifications.First(s => s.OptionType == optionType);

				return new OptionCalculationParametersOutput(_cdpAdapter.LabelProvider, _optionValueCalculationContextManager, symbolSpecification.FullSymbol, optionValueCalculationContextId,
					_optionPricingContextHolder);
			}

			return null;
		}

		/// <summary>
		/// Builds a context key from the selected month's year and month codes and the option type,
		/// then asks the context manager for its id.
		/// </summary>
		private Guid getOptionValueCalculationContextId(Data.OptionType optionType)
		{
			var monthId = _optionMetadataManager.GetSelectedMonthId();
			MonthSpecification monthSpecification = _optionMetadataManager.GetMonthSpecification(monthId);
			var optionValueCalculationContextIdData = new OptionValueCalculationContextId(monthSpecification.YearCode, monthSpecification.MonthCode, optionType);
			return _optionValueCalculationContextManager.GetOptionValueCalculationContextId(optionValueCalculationContextIdData);
		}

		private void serializeRecentVersion(IBitWriter archive)
		{
			// Layout: spec count, then per spec the column type id and four strings; then entity
			// count, then per entity its id, option type as Int32 and column type id.
			// deserializeVersion1 must read in the same order.
			ArchiveUtils.WriteInt32(archive, _optionEntityTypeSpecifications.Count);
			foreach (var pair in _optionEntityTypeSpecifications)
			{
				pair.Key.Serialize(archive);
				archive.WriteString(pair.Value.Name);
				archive.WriteString(pair.Value.FullName);
				archive.WriteString(pair.Value.ShortName);
				archive.WriteString(pair.Value.Description);
			}

			ArchiveUtils.WriteInt32(archive, _optionEntityIdToOptionEntityTypeDataMap.Count);
			foreach (var pair in _optionEntityIdToOptionEntityTypeDataMap)
			{
				SerializationUtils.Serialize(archive, pair.Key);
				ArchiveUtils.WriteInt32(archive, (int)pair.Value.Item1);
				pair.Value.Item2.Serialize(archive);
			}
		}

		private void deserializeVersion0(IBitReader archive)
		{
			int labelCount = ArchiveUtils.ReadInt32(archive);
			_optionEntityTypeSpecifications = new Dictionary<ColumnTypeId, LabelSpecification>(labelCount);
			for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
			{
				ColumnTypeId labelId = new ColumnTypeId(archive);
				// Version 0 stores each specification as a counted byte array in the legacy
				// format, read with its own BitReader.
				LabelSpecification specification = LabelUtility.DeserializeLegacyLabelSpecification(new BitReader(archive.ReadCountedByteArray()));
				_optionEntityTypeSpecifications.Add(labelId, specification);
			}

			deserializeOptionEntityIdToOptionEntityTypeDataMap(archive);
		}

		private void deserializeVersion1(IBitReader archive)
		{
			int labelCount = ArchiveUtils.ReadInt32(archive);
			// The dictionary is replaced rather than merged; outputs are not touched here but
			// rebuilt by processLabelList.
			_optionEntityTypeSpecifications = new Dictionary<ColumnTypeId, LabelSpecification>(labelCount);
			for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
			{
				ColumnTypeId labelId = new ColumnTypeId(archive);
				string name = archive.ReadString();
				string fullName = archive.ReadString();
				string shortName = archive.ReadString();
				string description = archive.ReadString();
				var specification = new LabelSpecification(name, fullName, shortName, description);
				_optionEntityTypeSpecifications.Add(labelId, specification);
			}

			deserializeOptionEntityIdToOptionEntityTypeDataMap(archive);
		}

		private void deserializeOptionEntityIdToOptionEntityTypeDataMap(IBitReader archive)
		{
			int pairsCount = ArchiveUtils.ReadInt32(archive);
			_optionEntityIdToOptionEntityTypeDataMap = new Dictionary<OptionEntityId, Tuple<Data.OptionType, ColumnTypeId>>(pairsCount);
			for (int index = 0; index < pairsCount; ++index)
			{
				OptionEntityId id = new OptionEntityId();
				SerializationUtils.Deserialize(archive, id);
				Data.OptionType optionType = (Data.OptionType)ArchiveUtils.ReadInt32(archive);
				ColumnTypeId optionEntityTypeId = new ColumnTypeId(archive);

				// Entities whose column type has no specification in the archive are dropped
				// silently.
				if (_optionEntityTypeSpecifications.ContainsKey(optionEntityTypeId))
				{
					_optionEntityIdToOptionEntityTypeDataMap.Add(id, new Tuple<Data.OptionType, ColumnTypeId>(optionType, optionEntityTypeId));
				}
			}
		}

		/// <summary>
		/// Adapts a typed label output to a string output. Each cast requires the output's value
		/// type to match the declared label type; a mismatch throws InvalidCastException.
		/// </summary>
		private static IOptionValueOutput<string> wrapOutput(LabelOutputType type, ISubscribableValueOutput output)
		{
			switch (type)
			{
				case LabelOutputType.DateTime:
					return new OptionValueOutputAdapter<DateTime>((ISubscribableValueOutput<DateTime>)output);
				case LabelOutputType.Double:
					return new OptionValueOutputAdapter<double>((ISubscribableValueOutput<double>)output);
				case LabelOutputType.Integer:
					return new OptionValueOutputAdapter<int>((ISubscribableValueOutput<int>)output);
				case LabelOutputType.String:
					return new OptionValueOutputAdapter<string>((ISubscribableValueOutput<string>)output);
				case LabelOutputType.Decimal:
					return new OptionValueOutputAdapter<decimal>((ISubscribableValueOutput<decimal>)output);
				default:
					Log.Error("[OptionSupervisor.wrapOutput] Invalid label data type: {0}", type);
					return null;
			}
		}

		#endregion

		#region IReleasable Implementation

		/// <inheritdoc />
		public void Release()
		{
			// Covers the case where metadata never became ready, so the readiness handler from
			// initialize is still attached.
			_columnMetaDataProvider.IsMetaDataReadyChanged -= onColumnMetaDataChanged;

			Log.Info("[OptionSupervisor.Release] Released.");
		}

		#endregion

		#region IArchiveSerializable Implementation

		/// <inheritdoc />
		public void Serialize(IBitWriter archive)
		{
			Log.Debug("[OptionSupervisor.Serialize] Started. Version: {0}.", SERIALIZATION_VERSION);

			QUAREVIAUtils.VerifyArgumentNotNull(archive, "archive");

			// The version byte comes first so Deserialize can choose the matching reader.
			archive.WriteByte(SERIALIZATION_VERSION);
			serializeRecentVersion(archive);

			Log.Debug("[OptionSupervisor.Serialize] Finished.");
		}

		/// <inheritdoc />
		public void Deserialize(IBitReader archive)
		{
			QUAREVIAUtils.VerifyArgumentNotNull(archive, "archive");

			// Version 0 is read in the legacy layout and version 1 in the current layout; any
			// other byte fails verification.
			var version = archive.ReadByte();
			Log.Info("[OptionSupervisor.Deserialize] Started. Version: {0}.", version);
			switch(version)
			{
				case 0:
					deserializeVersion0(archive);
					break;
				case SERIALIZATION_VERSION:
					deserializeVersion1(archive);
					break;
				default:
					QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", version, GetType());
					break;
			}

			// When metadata is not yet ready, the handler subscribed in initialize, if still
			// attached, rebuilds specifications and outputs later.
			if (_columnMetaDataProvider.IsMetaDataReady)
			{
				processLabelList();
			}

			Log.Info("[OptionSupervisor.Deserialize] Finished.");
		}

		#endregion
	}
}
