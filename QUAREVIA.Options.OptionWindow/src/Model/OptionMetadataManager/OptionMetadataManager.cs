/*
 * Builds option metadata for one commodity through a chain of data subscriptions. Month data fills
 * an ordered list of expiration months. The selected month drives an at-the-money strike request
 * and an option instrument subscription. The first resulting symbol then drives a one-shot label
 * request for the underlying symbol and description. Each stage clears the data of the later
 * stages before it subscribes, and OptionDataRequestStatus follows the chain until it reaches
 * Available. Only the selected month specification is serialized, and it is used to reselect that
 * month when month data next arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.Data.Collections;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.Contract;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
using OptionType = QUAREVIA.Options.Domain.Data.OptionType;

namespace QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager
{
	#region Definition

	internal sealed partial class OptionMetadataManager : IOptionMetadataManager, IArchiveSerializable, IReleasable
	{
		/// <summary>
		/// Written as the first byte of the archive; Deserialize compares the byte it reads against
		/// this value to choose the reader, and any other value fails verification.
		/// </summary>
		private const byte SERIALIZATION_VERSION = 0;
		#region fields
		private readonly ICdpAdapter _cdpAdapter;
		private readonly IDataflowTracker _dataflowTracker;
		/// <summary>
		/// Current month subscription; null whenever no subscription is held, which
		/// releaseOptionMonthObserver relies on to make repeated releases harmless.
		/// </summary>
		private QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<IEnumerable<MonthData>> _optionMonthObserver;
		private QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<IEnumerable<OptionInstrumentData>> _optionInstrumentObserver;
		private QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<UnderlyingSymbolAndDescriptionData> _underlyingSymbolAndDescriptionObserver;

		/// <summary>
		/// Reference to the last month snapshot seen, so a repeated notification carrying the same
		/// object is ignored; set back to null on release so that the first snapshot of a new
		/// subscription is always processed.
		/// </summary>
		private IEnumerable<MonthData> _lastOptionMonthData;
		private IEnumerable<OptionInstrumentData> _lastOptionInstrumentData;

		/// <summary>
		/// Two-way map between generated ids and month specifications, so processing can test
		/// whether a specification is already present and findMonthIndex can look up an id from a
		/// specification.
		/// </summary>
		private readonly DualMap<MonthId, MonthSpecification> _monthSpecifications;
		private readonly DualMap<StrikeId, StrikeSpecification> _strikeSpecifications;
		/// <summary>
		/// Keyed by option type and strike id, so each strike holds at most one call and one put; a
		/// later instrument with the same key overwrites the earlier one.
		/// </summary>
		private readonly IDictionary<Tuple<OptionType, StrikeId>, SymbolSpecification> _symbolSpecifications;
		/// <summary>
		/// Month ids in the order the month data delivered them; _selectedMonthIdIndex indexes into
		/// this list, and the selected series number is that index plus one.
		/// </summary>
		private readonly IList<MonthId> _orderedMonthIds;
		private MonthSpecification _selectedMonthSpecification;
		/// <summary>
		/// Stays 0 while the list is empty, so getters that use it must check the list count first.
		/// </summary>
		private int _selectedMonthIdIndex;
		private AtTheMoneyStrikeOutput _atTheMoneyStrikeOutput;

		/// <summary>
		/// Static and shared by all instances; the static constructor creates them once, before any
		/// instance can subscribe.
		/// </summary>
		private static readonly IDataMapper<MonthData> _optionMonthDataMapper;
		private static readonly IDataMapper<OptionInstrumentData> _optionInstrumentDataMapper;
		private static readonly IDataMapper<UnderlyingSymbolAndDescriptionData> _underlyingSymbolAndDescriptionDataMapper;

		/// <summary>
		/// Month code and year from SubscribeToOptionData; findMonthIndex uses them for the initial
		/// selection when no month specification was selected or restored.
		/// </summary>
		private string _monthCode;
		private string _year;
		/// <summary>
		/// int.MinValue means no clicked strike; getNearestStrikeIndex then returns -1 and the
		/// instrument data is not narrowed to a strike window.
		/// </summary>
		private int _strike;
		/// <summary>
		/// Null means all strikes are kept; a value N keeps the nearest strike plus up to N strikes
		/// on each side.
		/// </summary>
		private int? _adjacentStrikeCount;
		#endregion
	}
	#endregion

	#region Definition
	
	internal sealed partial class OptionMetadataManager
	{
		static OptionMetadataManager()
		{
			_optionMonthDataMapper = new MonthDataMapper();
			_optionInstrumentDataMapper = new OptionInstrumentDataMapper();
			_underlyingSymbolAndDescriptionDataMapper = new UnderlyingSymbolAndDescriptionDataMapper();
		}

		public OptionMetadataManager(ICdpAdapter cdpAdapter, IDataflowTracker dataflowTracker)
		{
			_cdpAdapter = cdpAdapter;
			_dataflowTracker = dataflowTracker;
			_monthSpecifications = new DualMap<MonthId, MonthSpecification>();
			_strikeSpecifications = new DualMap<StrikeId, StrikeSpecification>();
			_symbolSpecifications = new Dictionary<Tuple<OptionType, StrikeId>, SymbolSpecification>();
			_orderedMonthIds = new List<MonthId>();
			// MonthSpecification.Empty marks that nothing is selected; findMonthIndex then falls
			// back to the month code and year.
			_selectedMonthSpecification = MonthSpecification.Empty;
			OptionDataRequestStatus = OptionDataRequestStatus.NotStarted;
			SelectedMonthUnderlyingSymbol = string.Empty;
			SelectedMonthSymbolDescription = string.Empty;
			_atTheMoneyStrikeOutput = null;
			QuareviaOptionCommodityWithCountryCode = string.Empty;
			_monthCode = string.Empty;
			_year = string.Empty;
			_strike = int.MinValue;
			_adjacentStrikeCount = null;
		}

		public OptionDataRequestStatus OptionDataRequestStatus { get; private set; }
		public string SelectedMonthSymbolDescription { get; private set; }

		public string SelectedMonthUnderlyingSymbol { get; private set; }

		public string QuareviaOptionCommodityWithCountryCode { get; private set; }
	}

	#endregion

	#region Options month
	internal sealed partial class OptionMetadataManager
	{
		/// <summary>
		/// Subscribes to option month data for specified commodity and month code.
		/// </summary>
		/// <param name="quareviaOptionCommodityWithCountryCode">Quarevia option commodity with country code.</param>
		/// <param name="monthCode">Month code.</param>
		/// <param name="year">Last digit of year.</param>
		/// <param name="strike">Strike.</param>
		/// <param name="adjacentStrikeCount">Number of strikes (before and after) to show.</param>
		public void SubscribeToOptionData(string quareviaOptionCommodityWithCountryCode, string monthCode, string year, int strike, int? adjacentStrikeCount)
		{
			// Stores the request parameters before subscribing, because later callbacks read them:
			// findMonthIndex reads the month and year, and filterAndGroupOptionInstrumentData
			// reads the strike and adjacent count.
			QuareviaOptionCommodityWithCountryCode = quareviaOptionCommodityWithCountryCode;
			_monthCode = monthCode;
			_year = year;
			_strike = strike;
			_adjacentStrikeCount = adjacentStrikeCount;
			Log.Info(
				"[OptionMetadataManager.SubscribeToOptionData] Initialized manager. Symbol: {0}, monthCode: {1}, year: {2}, strike: {3}, adjacentStrikeCount: {4}.",
				QuareviaOptionCommodityWithCountryCode, _monthCode, _year, _strike, _adjacentStrikeCount
			);

			// Starts the chain; the later stages run from month data processing, not from here.
			subscribeToOptionMonthData();
		}
	}
	#endregion

	#region Month navigation
	internal sealed partial class OptionMetadataManager 
	{
		/// <summary>
		/// Moves the selection one month forward or back; a move past either end does nothing, so
		/// with three months and index 2, next gives 3 and the call returns without change.
		/// </summary>
		public void SelectMonth(bool next)
		{
			if (_orderedMonthIds.Count == 0)
				return;

			int step = next ? 1 : -1;
			int nextIndex = _selectedMonthIdIndex + step;

			if (nextIndex < 0 || nextIndex >= _orderedMonthIds.Count)
				return;

			_selectedMonthIdIndex = nextIndex;
			// Writes the specification directly into the selected-month field, which is what later
			// serialization saves and later month refreshes use to reselect.
			_monthSpecifications.TryGetValue(_orderedMonthIds[_selectedMonthIdIndex], out _selectedMonthSpecification);
			onMonthSelectabilityChanged();
			Log.Info("[OptionMetadataManager.SelectMonth] Selected month: {0}.", _selectedMonthSpecification);
			// Changing the month restarts the at-the-money request and the instrument subscription
			// for the new series number.
			subscribeToAtTheMoneyStrikeAndOptionInstrumentData();
		}

		public MonthSelectabilityData GetMonthSelectability()
		{
			// With an empty list Count - 1 is -1, so both flags are false at index 0.
			bool next = _selectedMonthIdIndex < _orderedMonthIds.Count - 1;
			bool previous = _selectedMonthIdIndex > 0;
			return new MonthSelectabilityData(next, previous);
		}

		public MonthId GetSelectedMonthId()
		{
			if (_orderedMonthIds.Count == 0)
				return null;

			return _orderedMonthIds[_selectedMonthIdIndex];
		}

		/// <summary>
		/// One-based position of the selected month in delivery order; the instrument subscription
		/// and the at-the-money request use it as the option series number.
		/// </summary>
		public int GetSelectedOptionSeriesNumber()
		{
			return _selectedMonthIdIndex + 1;
		}
	}
	#endregion

	#region Getters
	internal sealed partial class OptionMetadataManager
	{
		public IEnumerable<MonthId> GetMonthIds()
		{
			return _monthSpecifications.Keys;
		}
		
		public MonthSpecification GetMonthSpecification(MonthId monthId)
		{
			// A null id gives null instead of reaching the map lookup.
			if (monthId == null)
				return null;
			return _monthSpecifications[monthId];
		}	

		public IEnumerable<StrikeId> GetStrikeIds()
		{
			return _strikeSpecifications.Keys;
		}

		public StrikeSpecification GetStrikeSpecification(StrikeId strikeId)
		{
			return _strikeSpecifications[strikeId];
		}

		public SymbolSpecification GetSymbolSpecification(OptionType optionType, StrikeId strikeId)
		{
			var key = new Tuple<OptionType, StrikeId>(optionType, strikeId);
			// Returns null when no instrument of that type exists at the strike, for example a
			// strike that has only a call.
			_symbolSpecifications.TryGetValue(key, out var result);
			return result;
		}

		public IEnumerable<SymbolSpecification> GetSymbolSpecifications()
		{
			return _symbolSpecifications.Values;
		}

		public IOptionValueOutput<int?> GetAtTheMoneyStrikeOutput()
		{
			return _atTheMoneyStrikeOutput;
		}

		/// <summary>
		/// Maps an arbitrary strike value to the id of the closest known strike, or null when no
		/// strikes are loaded or the value is the int.MinValue sentinel.
		/// </summary>
		public StrikeId GetStrikeIdForNearestStrike(int strike)
		{
			var strikes = _strikeSpecifications.Values.Select(spec => spec.Strike);
			var nearestStrikeIndex = getNearestStrikeIndex(strikes, strike);
			if (nearestStrikeIndex < 0)
				return null;

			// Rebuilds a specification from the chosen strike value and uses the reverse side of
			// the map to get its id; ElementAt enumerates the values again in the same order the
			// index was found in.
			var strikeSpecification = new StrikeSpecification(strikes.ElementAt(nearestStrikeIndex));
			return _strikeSpecifications[strikeSpecification];
		}
	}
	#endregion

	#region Clear
	internal sealed partial class OptionMetadataManager
	{
		/// <summary>
		/// Unlike Release, this also empties all collected data, resets the selection to the first
		/// position with no month, and notifies listeners of the new selectability.
		/// </summary>
		public void Clear()
		{
			release();
			_monthSpecifications.Clear();
			_orderedMonthIds.Clear();
			_strikeSpecifications.Clear();
			_symbolSpecifications.Clear();
			_selectedMonthIdIndex = 0;
			_selectedMonthSpecification = MonthSpecification.Empty;
			onMonthSelectabilityChanged();
			SelectedMonthUnderlyingSymbol = string.Empty;
			SelectedMonthSymbolDescription = string.Empty;
			Log.Info("[OptionMetadataManager.Clear] Cleared.");
		}
	}
	#endregion

	#region Data events
	internal sealed partial class OptionMetadataManager 
	{
		public event EventHandler OptionMonthDataChanged;
		public event EventHandler<DataEventArgs<MonthSelectabilityData>> MonthSelectabilityChanged;
		public event EventHandler<DataEventArgs<int>> OptionInstrumentDataChanged;
	}

	#endregion

	#region Release
	internal sealed partial class OptionMetadataManager
	{
		public void Release()
		{
			release();
			Log.Info("[OptionMetadataManager.Release] Released.");
		}
	}
	#endregion

	#region Serialization
	internal sealed partial class OptionMetadataManager
	{
		/// <summary>
		/// The archive format is the version byte followed by the selected month specification.
		/// </summary>
		public void Serialize(IBitWriter archive)
		{
			Log.Debug("[OptionMetadataManager.Serialize] Started. Version: {0}.", SERIALIZATION_VERSION);

			QUAREVIAUtils.VerifyArgumentNotNull(archive, nameof(archive));
			archive.WriteByte(SERIALIZATION_VERSION);
			serializeRecentVersion(archive);

			Log.Debug("[OptionMetadataManager.Serialize] Finished.");
		}

		public void Deserialize(IBitReader archive)
		{
			QUAREVIAUtils.VerifyArgumentNotNull(archive, nameof(archive));
			byte version = archive.ReadByte();
			Log.Info("[OptionMetadataManager.Deserialize] Started. Version: {0}.", version);

			// Only version 0 is readable; other versions go to QUAREVIAUtils.Verify with false.
			if (version == SERIALIZATION_VERSION)
			{
				deserializeVersion0(archive);
			}
			else
			{
				QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", version, GetType());
			}

			Log.Info("[OptionMetadataManager.Deserialize] Finished.");
		}

		private void serializeRecentVersion(IBitWriter archive)
		{
			SerializationUtils.Serialize(archive, _selectedMonthSpecification);
		}

		/// <summary>
		/// Restores only the selected month; the month list itself is not saved, so findMonthIndex
		/// maps this specification to an index when month data arrives.
		/// </summary>
		private void deserializeVersion0(IBitReader archive)
		{
			var selectedMonthSpecification = new MonthSpecification();
			SerializationUtils.Deserialize(archive, selectedMonthSpecification);
			_selectedMonthSpecification = selectedMonthSpecification;
		}
	}
	#endregion

	#region Subscription
	internal sealed partial class OptionMetadataManager
	{
		#region Month data	
		private void subscribeToOptionMonthData()
		{
			_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionMonthsSubscriptionStarted);
			Log.Info("[OptionMetadataManager.subscribeToOptionMonthData] Subscribing to option months. Symbol: {0}.", QuareviaOptionCommodityWithCountryCode);
			// Releasing the previous observer also clears _lastOptionMonthData, so the identity
			// check in processOptionMonthData cannot skip the first snapshot of this subscription.
			releaseOptionMonthObserver();
			_monthSpecifications.Clear();
			_orderedMonthIds.Clear();
			// Any at-the-money request belongs to the old month list, so it is dropped before the
			// new list arrives.
			unsubscribeAtTheMoneyStrikeOutput();
			const InstrumentAttributes attributes = InstrumentAttributes.ExpirationDate | InstrumentAttributes.PutCallIndicator;
			_optionMonthObserver = _cdpAdapter.InstrumentGroupProvider.SubscribeOnOptionGroup(QuareviaOptionCommodityWithCountryCode, _optionMonthDataMapper, attributes,
				OptionGroupSubscriptionParameters.Empty, EntryDuplicationMode.Skip, DialectMode.English, DataUpdateMode.SequentialFull
			);

			// Still connecting: mark the request as in progress and wait for a state change.
			if (_optionMonthObserver.GetState().Status == ObserverStatus.NotSubscribed)
			{
				OptionDataRequestStatus = OptionDataRequestStatus.InProgress;
				_optionMonthObserver.StateChanged += onOptionMonthObserverStateChanged;
			}
			else if (_optionMonthObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error("[OptionMetadataManager.subscribeToOptionMonthData] Option months subscription failed. Symbol {0}.", QuareviaOptionCommodityWithCountryCode);
				releaseOptionMonthObserver();
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
				// Listeners are notified even on failure so they can read the Unavailable status.
				EventsHelper.InvokeEventHandler(OptionMonthDataChanged, this, EventArgs.Empty);
			}
			else
			{
				// Already subscribed: listen for updates and process the value already available.
				_optionMonthObserver.LastChanged += onOptionMonthObserverLastChanged;
				processOptionMonthData(_optionMonthObserver.GetLast());
			}
		}

		private void onOptionMonthObserverStateChanged(object sender, DataEventArgs<ObserverState> e)
		{
			if (_optionMonthObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error("[OptionMetadataManager.onOptionMonthObserverStateChanged] Option months subscription failed. Symbol {0}.", QuareviaOptionCommodityWithCountryCode);
				releaseOptionMonthObserver();
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
				EventsHelper.InvokeEventHandler(OptionMonthDataChanged, this, EventArgs.Empty);
			}
			else if (_optionMonthObserver.GetState().Status != ObserverStatus.NotSubscribed)
			{
				_optionMonthObserver.LastChanged += onOptionMonthObserverLastChanged;
				processOptionMonthData(_optionMonthObserver.GetLast());
			}
		}

		private void onOptionMonthObserverLastChanged(object sender, DataEventArgs<IEnumerable<MonthData>> e)
		{
			processOptionMonthData(_optionMonthObserver.GetLast());
		}

		private void processOptionMonthData(IEnumerable<MonthData> data)
		{
			_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionMonthsDataRetrieved);

			// Identity check: the same snapshot object delivered again is ignored.
			if (ReferenceEquals(_lastOptionMonthData, data))
				return;

			_lastOptionMonthData = data;

			// No months at all: the chain stops here, the previous month list is kept, and the
			// status becomes Available.
			if (data == null || !data.Any())
			{
				OptionDataRequestStatus = OptionDataRequestStatus.Available;
				return;
			}

			// The completion flag of the first entry gates the whole snapshot; an incomplete
			// snapshot is remembered but not processed, so a later snapshot object is needed.
			if (!data.First().IsCompleted)
				return;

			Log.Info("[OptionMetadataManager.processOptionMonthData] Option months data received. Symbol: {0}.", QuareviaOptionCommodityWithCountryCode);
			_monthSpecifications.Clear();
			_orderedMonthIds.Clear();
			unsubscribeAtTheMoneyStrikeOutput();

			foreach (var monthData in  data)
			{
				// Empty and duplicate months are logged and skipped, so the ordered list can be
				// shorter than the snapshot.
				if (monthData == MonthData.Empty)
				{
					Log.Error("[OptionMetadataManager.processOptionMonthData] Empty month data was received. Symbol {0}.", QuareviaOptionCommodityWithCountryCode);
					continue;
				}
				var monthSpecification = new MonthSpecification(monthData.Month, monthData.Year);
				if (_monthSpecifications.Values.Contains(monthSpecification))
				{
					Log.Error("[OptionMetadataManager.processOptionMonthData] Duplicate month specification received {0} for symbol {1}.", monthSpecification, QuareviaOptionCommodityWithCountryCode);
					continue;
				}
				// Ids are new on every full refresh, so month ids obtained before a refresh no
				// longer resolve; the selection survives because it is matched again by
				// specification.
				var monthId = new MonthId();
				_monthSpecifications.Add(monthId, monthSpecification);
				_orderedMonthIds.Add(monthId);
				Log.Info("[OptionMetadataManager.processOptionMonthData] Created month specification. Specification: {0}, symbol: {1}.", monthSpecification, QuareviaOptionCommodityWithCountryCode);
			}

			// Reselects the previously selected or restored month, or the requested month code and
			// year, and falls back to the first month when no match is found.
			_selectedMonthIdIndex = findMonthIndex(_selectedMonthSpecification);
			onMonthSelectabilityChanged();
			
			EventsHelper.InvokeEventHandler(OptionMonthDataChanged, this, EventArgs.Empty);
			// Listeners are told about the months before the series subscription starts for the
			// selected month.
			subscribeToAtTheMoneyStrikeAndOptionInstrumentData();
		}

		#endregion

		#region At-The-Money

		private void subscribeToAtTheMoneyStrikeAndOptionInstrumentData()
		{
			unsubscribeAtTheMoneyStrikeOutput();
			releaseOptionInstrumentObserver();
			createAndSubscribeAtTheMoneyStrikeOutput();
			subscribeToOptionInstrumentData();
		}

		/// <summary>
		/// Creates a new at-the-money request for the selected series; when it finishes at once,
		/// the ready check runs now, and otherwise it waits for the state change event.
		/// </summary>
		private void createAndSubscribeAtTheMoneyStrikeOutput()
		{
			unsubscribeAtTheMoneyStrikeOutput();
			var optionSeriesNumber = GetSelectedOptionSeriesNumber();
			_atTheMoneyStrikeOutput = new AtTheMoneyStrikeOutput(_cdpAdapter.InstrumentGroupProvider, QuareviaOptionCommodityWithCountryCode, optionSeriesNumber);
			_atTheMoneyStrikeOutput.Subscribe();
			if (_atTheMoneyStrikeOutput.State == ValueRequestState.Completed || _atTheMoneyStrikeOutput.State == ValueRequestState.Failed)
			{
				raiseOptionInstrumentDataChangedIfReady();
			}
			else
			{
				_atTheMoneyStrikeOutput.StateChanged += onAtTheMoneyStrikeOutputStateChanged;
			}
		}

		private void unsubscribeAtTheMoneyStrikeOutput()
		{
			if (_atTheMoneyStrikeOutput != null)
			{
				// The handler is detached before unsubscribing so that a late state change from a
				// discarded request cannot raise the event.
				_atTheMoneyStrikeOutput.StateChanged -= onAtTheMoneyStrikeOutputStateChanged;
				_atTheMoneyStrikeOutput.Unsubscribe();
				_atTheMoneyStrikeOutput = null;
			}
		}

		private void onAtTheMoneyStrikeOutputStateChanged(object sender, EventArgs e)
		{
			raiseOptionInstrumentDataChangedIfReady();
		}

		/// <summary>
		/// OptionInstrumentDataChanged fires only when both the instrument snapshot and the
		/// at-the-money request are finished, so whichever of the two completes second raises it.
		/// </summary>
		private void raiseOptionInstrumentDataChangedIfReady()
		{
			if (_optionInstrumentObserver == null ||
			    _optionInstrumentObserver.GetState().Status != ObserverStatus.Subscribed ||
			    _lastOptionInstrumentData == null || 
			    !_lastOptionInstrumentData.Any() ||
			    !_lastOptionInstrumentData.First().IsCompleted ||
			    _atTheMoneyStrikeOutput == null || 
			    _atTheMoneyStrikeOutput.State == ValueRequestState.NotSubscribed || 
			    _atTheMoneyStrikeOutput.State == ValueRequestState.InProcess)
			{
				return;
			}

			// A failed request or a null value gives int.MinValue, the same sentinel
			// getNearestStrikeIndex treats as no strike.
			var strike = _atTheMoneyStrikeOutput.State == ValueRequestState.Completed
				? _atTheMoneyStrikeOutput.GetValue() ?? int.MinValue
				: int.MinValue;
			EventsHelper.InvokeEventHandler(OptionInstrumentDataChanged, this, new DataEventArgs<int>(strike));
		}

		#endregion

		#region Option instrument data

		/// <summary>
		/// Looks up the id for a specification through the reverse side of the month map and
		/// returns its position; 0 is returned when no id is found or the id is not in the ordered
		/// list.
		/// </summary>
		private int findMonthIndex(MonthSpecification monthSpecification)
		{
			MonthId monthId;

			if (!monthSpecification.Equals(MonthSpecification.Empty))
			{
				_monthSpecifications.TryGetKey(monthSpecification, out monthId);
			}
			else
			{
				// Nothing selected yet, so the month code and year from SubscribeToOptionData are
				// tried instead.
				var spec = new MonthSpecification(_monthCode, _year);
				_monthSpecifications.TryGetKey(spec, out monthId);
			}

			if (monthId == null)
				return 0;
			var result = _orderedMonthIds.IndexOf(monthId);
			if (result == -1)
				return 0;
			return result;
		}

		private void subscribeToOptionInstrumentData()
		{
			_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionInstrumentsSubscriptionStarted);
			releaseOptionInstrumentObserver();
			releaseUnderlyingSymbolAndDescriptionObserver();
			// Old strikes and symbols are cleared at once, so the getters return nothing until the
			// new snapshot is processed.
			_strikeSpecifications.Clear();
			_symbolSpecifications.Clear();
			SelectedMonthUnderlyingSymbol = string.Empty;
			SelectedMonthSymbolDescription = string.Empty;
			const InstrumentAttributes attributes = InstrumentAttributes.ExpirationDate | InstrumentAttributes.PutCallIndicator
			                                        | InstrumentAttributes.Strike | InstrumentAttributes.SessionTradingStatus;
			var optionSeriesNumber = GetSelectedOptionSeriesNumber();
			Log.Info("[OptionMetadataManager.subscribeToOptionInstrumentData] Subscribing to option instrument data. Symbol: {0}, series number: {1}.", QuareviaOptionCommodityWithCountryCode, optionSeriesNumber);
			// Start and end series are the same number, so only the selected month's instruments
			// are requested.
			var subscriptionParams = new OptionGroupSubscriptionParameters(optionSeriesStartNumber: optionSeriesNumber, optionSeriesEndNumber: optionSeriesNumber);
			_optionInstrumentObserver = _cdpAdapter.InstrumentGroupProvider.SubscribeOnOptionGroup(QuareviaOptionCommodityWithCountryCode, _optionInstrumentDataMapper, attributes,
				subscriptionParams, EntryDuplicationMode.Min, DialectMode.English, DataUpdateMode.SequentialFull
			);

			if (_optionInstrumentObserver.GetState().Status == ObserverStatus.NotSubscribed)
			{
				OptionDataRequestStatus = OptionDataRequestStatus.InProgress;
				_optionInstrumentObserver.StateChanged += onOptionInstrumentObserverStateChanged;
			}
			else if (_optionInstrumentObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error("[OptionMetadataManager.subscribeToOptionInstrumentData] Option instrument subscription failed. Symbol: {0}.", QuareviaOptionCommodityWithCountryCode);
				releaseOptionInstrumentObserver();
				// Unlike the month stage, no change event is raised here; only the status changes.
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
			}
			else
			{
				_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionInstrumentsPreparedForSubscriptions);
				_optionInstrumentObserver.LastChanged += onOptionInstrumentObserverLastChanged;
				processOptionInstrumentData(_optionInstrumentObserver.GetLast());
			}
		}

		private void onOptionInstrumentObserverStateChanged(object sender, DataEventArgs<ObserverState> e)
		{
			if (_optionInstrumentObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error("[OptionMetadataManager.onOptionInstrumentObserverStateChanged] Option instrument subscription failed. Symbol: {0}.", QuareviaOptionCommodityWithCountryCode);
				releaseOptionInstrumentObserver();
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
			}
			else if (_optionInstrumentObserver.GetState().Status == ObserverStatus.Subscribed)
			{
				_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionInstrumentsPreparedForSubscriptions);
				_optionInstrumentObserver.LastChanged += onOptionInstrumentObserverLastChanged;
				processOptionInstrumentData(_optionInstrumentObserver.GetLast());
			}
		}

		private void onOptionInstrumentObserverLastChanged(object sender, DataEventArgs<IEnumerable<OptionInstrumentData>> e)
		{
			processOptionInstrumentData(_optionInstrumentObserver.GetLast());
		}

		private void processOptionInstrumentData(IEnumerable<OptionInstrumentData> data)
		{
			_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionInstrumentsDataRetrieved);
			// Grouping and strike-window filtering happen before the identity check and completion
			// checks below.
			var groupedData = filterAndGroupOptionInstrumentData(data);

			if (ReferenceEquals(_lastOptionInstrumentData, data))
				return;

			_lastOptionInstrumentData = data;

			if (data == null || !data.Any())
			{
				OptionDataRequestStatus = OptionDataRequestStatus.Available;
				return;
			}

			// As with months, the first entry's completion flag gates processing of the whole
			// snapshot.
			if (!data.First().IsCompleted)
				return;

			_strikeSpecifications.Clear();
			_symbolSpecifications.Clear();
			SelectedMonthUnderlyingSymbol = string.Empty;
			SelectedMonthSymbolDescription = string.Empty;

			foreach (var instrument in groupedData )
			{
				// Each strike group receives a new id, so strike ids from an earlier snapshot do
				// not resolve afterwards.
				var strikeId = new StrikeId();
				var strikeSpecification = new StrikeSpecification(instrument.Key);
				_strikeSpecifications.Add(strikeId, strikeSpecification);
				foreach (var instrumentData in instrument)
				{
					// Empty entries stay inside their strike group after filtering and are dropped
					// here, so a strike can exist with no symbols.
					if (instrumentData == OptionInstrumentData.Empty || string.IsNullOrEmpty(instrumentData.QuareviaLongSymbol))
					{
						Log.Warn("[OptionMetadataManager.processOptionInstrumentData] Symbol is empty, instrument data is not added. Symbol: {0}, instrument data: {1}",
							QuareviaOptionCommodityWithCountryCode, instrumentData
						);
						continue;
					}

					// A prefix of exactly "C" means a call; every other prefix, including an empty
					// one, is treated as a put.
					var optionType = instrumentData.Prefix == "C" ? OptionType.Call : OptionType.Put;
					var key = new Tuple<OptionType, StrikeId>(optionType, strikeId);
					_symbolSpecifications[key] = new SymbolSpecification(instrumentData.QuareviaLongSymbol, optionType, instrumentData.Strike);
				}
			}

			Log.Info("[OptionMetadataManager.processOptionInstrumentData] Option instrument data processed. Strikes count: {0}, symbols count: {1}, symbol: {2}.", 
				_strikeSpecifications.Keys.Count, _symbolSpecifications.Keys.Count, QuareviaOptionCommodityWithCountryCode
			);
			_dataflowTracker.ReportCheckpoint(this, DataflowCheckpoint.OptionInstrumentsDataProcessed);
			// Listeners are notified before the underlying label request, so strikes can be shown
			// while the description is still loading.
			raiseOptionInstrumentDataChangedIfReady();
			// With no symbols there is nothing to request labels for, so the chain ends here as
			// Available.
			if (_symbolSpecifications.Count == 0)
			{
				releaseUnderlyingSymbolAndDescriptionObserver();
				OptionDataRequestStatus = OptionDataRequestStatus.Available;
			}
			else
			{
				// The label request uses whichever symbol the dictionary enumerates first; only
				// the underlying symbol and description are read from it.
				requestUnderlyingSymbolAndDescription(_symbolSpecifications.Values.First().FullSymbol);
			}
		}

		/// <summary>
		/// Groups instruments by strike and, when an adjacent count is set, keeps only the window
		/// of strikes around the clicked strike.
		/// </summary>
		private IEnumerable<IGrouping<int, OptionInstrumentData>> filterAndGroupOptionInstrumentData(IEnumerable<OptionInstrumentData> data)
		{
			if (data == null)
				return Enumerable.Empty<IGrouping<int, OptionInstrumentData>>();

			// Empty entries are only counted and logged here, not removed.
			if (data.Where(item => !ReferenceEquals(item, OptionInstrumentData.Empty)).Count() != data.Count())
			{
				Log.Error("[OptionMetadataManager.filterAndGroupOptionInstrumentData] Empty instrument data was received for symbol {0}.", QuareviaOptionCommodityWithCountryCode);
			}

			var groupedData = data
				.GroupBy(item => item.Strike)
				.ToList();
			
			// Without an adjacent count, groups are returned in first-seen order and are not
			// sorted.
			if (!_adjacentStrikeCount.HasValue || !data.Any())
				return groupedData;

			// Sorting ascending makes neighbouring indexes neighbouring strike values, which the
			// index window below depends on.
			groupedData.Sort((firstGroup, secondGroup) => firstGroup.Key.CompareTo(secondGroup.Key));
			var clickedStrikeIndex = getNearestStrikeIndex(groupedData.Select(grouping => grouping.Key), _strike);
			if (clickedStrikeIndex < 0)
				return groupedData;

			// Example: ten strikes, nearest index 1, adjacent count 2 gives the range -1 to 3,
			// which is clamped to 0 to 3, so four groups are kept.
			var firstAdjacentStrikeIndex = clickedStrikeIndex - _adjacentStrikeCount.Value;
			var lastAdjacentStrikeIndex = clickedStrikeIndex + _adjacentStrikeCount.Value;
			firstAdjacentStrikeIndex = Math.Max(firstAdjacentStrikeIndex, 0);
			lastAdjacentStrikeIndex = Math.Min(lastAdjacentStrikeIndex, groupedData.Count - 1);
			var result = new List<IGrouping<int, OptionInstrumentData>>(lastAdjacentStrikeIndex - firstAdjacentStrikeIndex + 1);
			for (int strikeIndex = firstAdjacentStrikeIndex; strikeIndex <= lastAdjacentStrikeIndex; strikeIndex++)
			{
				result.Add(groupedData[strikeIndex]);
			}

			return result;
		}

		/// <summary>
		/// Returns the position of the strike with the smallest absolute distance, or -1 for the
		/// int.MinValue sentinel or an empty sequence.
		/// </summary>
		private static int getNearestStrikeIndex(IEnumerable<int> strikes, int strikeToFind)
		{
			var result = -1;

			if (strikeToFind == int.MinValue)
			{
				Log.Warn("[OptionMetadataManager.getNearestStrikeIndex] Couldn't locate strike nearest to: {0}. Strikes count: {1}", strikeToFind, strikes.Count());
				return result;
			}

			double maxDiff = double.MaxValue;
			var strikeIndex = 0;
			foreach (var strike in strikes)
			{
				double diff = Math.Abs(strike - strikeToFind);
				// Only a smaller difference replaces the current best, so on a tie the earlier
				// strike wins; with strikes 100, 110, 120 and target 105 the differences are 5, 5,
				// 15 and the result is 0, and with target 114 they are 14, 4, 6 and the result is
				// 1.
				if (DoubleUtility.Compare(diff, maxDiff) < 0)
				{
					maxDiff = diff;
					result = strikeIndex;
				}

				strikeIndex++;
			}
			return result;
		}

		private void requestUnderlyingSymbolAndDescription(string symbol)
		{
			Log.Info(
				"[OptionMetadataManager.requestUnderlyingSymbolAndDescription] Requesting underlying data. Symbol for request: {0}, full symbol: {1}.",
				symbol, QuareviaOptionCommodityWithCountryCode
			);
			releaseUnderlyingSymbolAndDescriptionObserver();
			// Requests the two labels that the mapper turns into the underlying symbol and the
			// description.
			var labels = new List<string>(2) { "optionundsymbol", "longdescription" };
			var subscriptionParameters = new LabelSubscriptionParameters { DialectMode = DialectMode.English };
			_underlyingSymbolAndDescriptionObserver = _cdpAdapter.LabelProvider.Subscribe(
				symbol, labels, PriceScale.Raw, _underlyingSymbolAndDescriptionDataMapper, subscriptionParameters
			);

			if (_underlyingSymbolAndDescriptionObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error(
					"[OptionMetadataManager.requestUnderlyingSymbolAndDescription] Underlying data request failed. Symbol for request: {0}, full symbol: {1}.",
					symbol, QuareviaOptionCommodityWithCountryCode
				);
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
				releaseUnderlyingSymbolAndDescriptionObserver();
			}
			else if (_underlyingSymbolAndDescriptionObserver.GetState().Status == ObserverStatus.NotSubscribed)
			{
				_underlyingSymbolAndDescriptionObserver.StateChanged += onUnderlyingSymbolAndDescriptionObserverStateChanged;
			}
			else
			{
				var underlyingSymbolAndDescriptionData = _underlyingSymbolAndDescriptionObserver.GetLast();
				// Already subscribed but not complete: wait for updates instead of processing a
				// partial value.
				if (underlyingSymbolAndDescriptionData != null && underlyingSymbolAndDescriptionData.IsCompleted)
				{
					processUnderlyingSymbolAndDescription(underlyingSymbolAndDescriptionData);
				}
				else
				{
					_underlyingSymbolAndDescriptionObserver.LastChanged += onUnderlyingSymbolAndDescriptionObserverLastChanged;
				}
			}
		}

		private void onUnderlyingSymbolAndDescriptionObserverStateChanged(object sender, DataEventArgs<ObserverState> e)
		{
			// Events can still arrive after the observer field is cleared, so the handler stops
			// when it is null.
			if (_underlyingSymbolAndDescriptionObserver == null)
				return;

			if (_underlyingSymbolAndDescriptionObserver.GetState().Status == ObserverStatus.Error)
			{
				Log.Error(
					"[OptionMetadataManager.onUnderlyingSymbolAndDescriptionObserverStateChanged] Underlying data request failed. Symbol for request: {0}, full symbol: {1}.",
					_symbolSpecifications.Values.First().FullSymbol, QuareviaOptionCommodityWithCountryCode
				);
				OptionDataRequestStatus = OptionDataRequestStatus.Unavailable;
				releaseUnderlyingSymbolAndDescriptionObserver();
			}
			else if (_underlyingSymbolAndDescriptionObserver.GetState().Status == ObserverStatus.Subscribed)
			{
				var underlyingSymbolAndDescriptionData = _underlyingSymbolAndDescriptionObserver.GetLast();
				if (underlyingSymbolAndDescriptionData != null && underlyingSymbolAndDescriptionData.IsCompleted)
				{
					processUnderlyingSymbolAndDescription(underlyingSymbolAndDescriptionData);
				}
				else
				{
					_underlyingSymbolAndDescriptionObserver.LastChanged += onUnderlyingSymbolAndDescriptionObserverLastChanged;
				}
			}
		}

		private void onUnderlyingSymbolAndDescriptionObserverLastChanged(object sender, DataEventArgs<UnderlyingSymbolAndDescriptionData> e)
		{
			if (_underlyingSymbolAndDescriptionObserver == null)
				return;

			var data = _underlyingSymbolAndDescriptionObserver.GetLast();
			if (data == null || !data.IsCompleted)
			{
				return;
			}
			processUnderlyingSymbolAndDescription(data);
		}

		private void processUnderlyingSymbolAndDescription(UnderlyingSymbolAndDescriptionData underlyingSymbolAndDescriptionData)
		{
			SelectedMonthUnderlyingSymbol = underlyingSymbolAndDescriptionData.UnderlyingSymbol;
			// Keeps the text before the last comma; for example "A, B, C" becomes "A, B", and a
			// description without a comma becomes empty.
			var lastCommaIndex = underlyingSymbolAndDescriptionData.Description.LastIndexOf(',');
			var description = lastCommaIndex < 0
				? string.Empty
				: underlyingSymbolAndDescriptionData.Description.Remove(lastCommaIndex);
			SelectedMonthSymbolDescription = description;
			Log.Info("[OptionMetadataManager.processUnderlyingSymbolAndDescription] Underlying data processed. SelectedMonthUnderlyingSymbol: {0}, symbol: {1}.",
				SelectedMonthUnderlyingSymbol, QuareviaOptionCommodityWithCountryCode
			);
			// The label request is one-shot: after one completed value the observer is released
			// and the chain is Available.
			releaseUnderlyingSymbolAndDescriptionObserver();
			OptionDataRequestStatus = OptionDataRequestStatus.Available;
		}
		#endregion
	}
	#endregion

	#region Private methods
	internal sealed partial class OptionMetadataManager
	{
		private void onMonthSelectabilityChanged()
		{
			EventsHelper.InvokeEventHandler(MonthSelectabilityChanged, this, new DataEventArgs<MonthSelectabilityData>(GetMonthSelectability()));
		}
		
		/// <summary>
		/// Releases every stage in the order the chain builds them; each release is null-guarded,
		/// so calling this twice is harmless.
		/// </summary>
		private void release()
		{
			releaseOptionMonthObserver();
			unsubscribeAtTheMoneyStrikeOutput();
			releaseOptionInstrumentObserver();
			releaseUnderlyingSymbolAndDescriptionObserver();
		}

		private void releaseOptionMonthObserver()
		{
			if (_optionMonthObserver != null)
			{
				_lastOptionMonthData = null;
				// Handlers are detached before the observer is released, so no callback can reach
				// this instance for the old subscription.
				_optionMonthObserver.StateChanged -= onOptionMonthObserverStateChanged;
				_optionMonthObserver.LastChanged -= onOptionMonthObserverLastChanged;
				_optionMonthObserver.Release();
				_optionMonthObserver = null;
			}
		}

		private void releaseOptionInstrumentObserver()
		{
			if (_optionInstrumentObserver != null)
			{
				_lastOptionInstrumentData = null;
				_optionInstrumentObserver.StateChanged -= onOptionInstrumentObserverStateChanged;
				_optionInstrumentObserver.LastChanged -= onOptionInstrumentObserverLastChanged;
				_optionInstrumentObserver.Release();
				_optionInstrumentObserver = null;
			}
		}

		private void releaseUnderlyingSymbolAndDescriptionObserver()
		{
			if (_underlyingSymbolAndDescriptionObserver != null)
			{
				_underlyingSymbolAndDescriptionObserver.StateChanged -= onUnderlyingSymbolAndDescriptionObserverStateChanged;
				_underlyingSymbolAndDescriptionObserver.LastChanged -= onUnderlyingSymbolAndDescriptionObserverLastChanged;
				_underlyingSymbolAndDescriptionObserver.Release();
				_underlyingSymbolAndDescriptionObserver = null;
			}
		}
	}
	#endregion
}
