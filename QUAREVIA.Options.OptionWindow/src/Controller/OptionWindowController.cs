/*
 * Drives an options chain window by connecting a symbol resolver, an option metadata manager, an
 * option supervisor, a grid data source and the window control. A symbol entered by the user goes
 * to setProposedSymbol. If the metadata manager already knows that full symbol, the matching row
 * is centered. Otherwise the model is cleared and the resolver starts; a resolved status
 * subscribes to option data, and the instrument data change that follows adds outputs,
 * synchronizes the grid and restores or centers rows. The shared field
 * _optionInstrumentDataChangeReason tells that last step why the data changed, and it is reset to
 * External after each change. The constructor builds everything, Start attaches every handler, and
 * Release detaches them again; the last symbol and the column layout persist in the user ini file,
 * and the window state persists in a versioned archive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Core.PreferencesContract;
using QUAREVIA.Framework.Core.PreferencesContract.SystemWide;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Framework.Service.RtdLinkBuilderContract;
using QUAREVIA.Framework.UI.BrandingContract;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.UI.AccessoriesContract;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Controller.OperationInvokers;
using QUAREVIA.Options.OptionWindow.Domain;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManager;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
using QUAREVIA.Options.OptionWindow.Model.OptionSupervisor;
using QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract;
using QUAREVIA.Options.OptionWindow.Model.SymbolResolver;
using QUAREVIA.Options.OptionWindow.Model.SymbolResolverContract;
using QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract;
using QUAREVIA.Options.OptionWindow.UI.Contract;
using QUAREVIA.Market.UI.Accessories;


namespace QUAREVIA.Options.OptionWindow.Controller
{
	/// <summary>
	/// The controller for the Options Window.
	/// </summary>
	public sealed class OptionWindowController: IReleasable, IArchiveSerializable
	{
		#region Constants
		/// <summary>
		/// Written as the first byte by Serialize; Deserialize reads the body only when the first
		/// byte equals this value.
		/// </summary>
		private const int SERIALIZATION_VERSION = 1;
		/// <summary>
		/// Both the last used symbol and the default column layout are stored under this section of
		/// the user ini file.
		/// </summary>
		private const string OPTION_INI_SECTION_NAME = "OptionWindow";
		private const string LAST_USED_SYMBOL_INI_PARAMETER_NAME = "LastUsedSymbol";
		private const string DEFAULT_LAYOUT_INI_PARAMETER_NAME = "DefaultLayout";
		/// <summary>
		/// Produces one layout entry per column, for example OptionType.Put with key "Ask" gives
		/// "Put.Ask;", because the enum is formatted by its name.
		/// </summary>
		private const string COLUMN_DESCRIPTION_FORMAT = "{0}.{1};";
		/// <summary>
		/// readColumnLayoutFromIni splits each entry on a dot, so "Put.Ask" yields the two parts
		/// "Put" and "Ask".
		/// </summary>
		private const string COLUMN_DESCRIPTION_PARTS_SEPARATOR_IN_INI_FILE = ".";
		/// <summary>
		/// Each entry written with COLUMN_DESCRIPTION_FORMAT ends with this separator, so the saved
		/// value has a trailing separator; the reader drops the empty piece that follows it.
		/// </summary>
		private const string COLUMNS_SEPARATOR_IN_INI_FILE = ";";
		#endregion //Constants


		#region Fields
		private readonly IRefreshingManager _refreshingManager;
		private readonly IIniFile _iniFile;
		private readonly BrandingHelper _brandingHelper;
		private readonly IOptionWindowControl _optionWindowControl;
		private readonly OptionWindowDataSource _dataSource;
		private readonly CellSubscriptionManager _cellSubscriptionManager;
		private readonly IOptionMetadataManager _optionMetadataManager;
		private readonly IOptionSupervisor _optionSupervisor;
		private readonly ISymbolResolver _symbolResolver;
		private readonly TitleProvider _titleProvider;
		private readonly OptionWindowAppeareanceManager _optionWindowAppeareanceManager;
		private readonly IOptionValueCalculationContextManager _optionValueCalculationContextManager;
		private readonly IOptionPricingContextHolderManager _optionPricingContextHolderManager;
		private readonly OptionWindowContextMenuDataBuilder _contextMenuDataBuilder;
		private readonly IViewLauncher _viewLauncher;
		/// <summary>
		/// Passed to every view launch; it can be replaced later by SetQuareviaIcDocumentId and
		/// affects only launches made after that.
		/// </summary>
		private long _documentId;
		/// <summary>
		/// Records why the next instrument data change happens. onOptionInstrumentDataChanged uses
		/// it to choose between centering a row and restoring the saved rows, then resets it to
		/// External.
		/// </summary>
		private OptionInstrumentDataChangeReason _optionInstrumentDataChangeReason;
		/// <summary>
		/// Strike prices are kept instead of row indices because the indices move when the strike
		/// rows are rebuilt; null means there is nothing to restore. Both are set back to null
		/// after each instrument data change.
		/// </summary>
		private int? _focusedRowStrike;
		private int? _topVisibleRowStrike;
		/// <summary>
		/// Taken from symbol entry or from the archive, and passed to SubscribeToOptionData once
		/// resolution completes.
		/// </summary>
		private int? _adjacentStrikesCount;
		/// <summary>
		/// The symbol handed to the resolver and re-resolved when the resolver reports a removed
		/// symbol; it starts empty.
		/// </summary>
		private string _proposedSymbol;
		/// <summary>
		/// Holds "CountryCode.CommodityName" from the last resolution that was not in progress, or
		/// empty after a failure. It lets a re-resolution after a symbol removal detect that the
		/// commodity did not change.
		/// </summary>
		private string _optionCommodityWithCountryCode;
		private readonly RtdCopyToClipboardManager _rtdCopyToClipboardManager;
		private readonly SystemWidePreferencesConsumer _systemWidePreferences;
		/// <summary>
		/// Two separate invokers are built over the same expression resolution manager: one serves
		/// double-click view launches, the other fills the launch info symbol.
		/// </summary>
		private readonly DialectSymbolOperationInvoker _openDefaultDoubleClickViewOperationInvoker;
		private readonly DialectSymbolOperationInvoker _fillLaunchInfoOperationInvoker;
		/// <summary>
		/// Set only by raiseSelectedSymbolChanged and returned as is by GetSymbolForLaunchInfo.
		/// </summary>
		private string _dialectSymbolForLaunchInfo;
		#endregion //Fields



		#region Constructors
		/// <summary>
		/// Builds the whole model graph in dependency order. The metadata manager comes before the
		/// supervisor, the appearance manager before the data source, and the data source before
		/// the cell subscription manager, title provider, context menu builder and clipboard
		/// manager that take it. Only refreshingManager, iniFile and brandingHelper are checked for
		/// null here. No event is attached yet; Start does that.
		/// </summary>
		public OptionWindowController(
				ICdpAdapter cdpAdapter, IRefreshingManager refreshingManager,
				IDataflowTracker dataflowTracker,
				IColumnMetaDataProvider columnMetaDataProvider, ITimeZoneManager timeZoneManager, IIniFile iniFile,
				IPreferenceManager preferenceManager,
				IAoObjectsFactory aoObjectsFactory, IRtdLinkBuilder rtdLinkBuilder,
				long documentId, BrandingHelper brandingHelper,
				IOptionValueCalculationContextManager optionValueCalculationContextManager,
				IOptionPricingContextHolderManager optionPricingContextHolderManager,
				IOptionPricingContextHolder optionPricingContextHolder,
				IExpressionResolutionManager expressionResolutionManager,
				IOptionWindowControl optionWindowControl)
		{
			_refreshingManager = refreshingManager.EnsureArgumentNotNull("refreshingManager");;
			_iniFile = iniFile.EnsureArgumentNotNull("iniFile");
			_brandingHelper = brandingHelper.EnsureArgumentNotNull("brandingHelper");

			_documentId = documentId;
			_optionWindowControl = optionWindowControl;
			_optionValueCalculationContextManager = optionValueCalculationContextManager;
			_optionPricingContextHolderManager = optionPricingContextHolderManager;

			_symbolResolver = new SymbolResolver(expressionResolutionManager, dataflowTracker);

			_optionMetadataManager = new OptionMetadataManager(cdpAdapter, dataflowTracker);
			_optionSupervisor = new OptionSupervisor(cdpAdapter, columnMetaDataProvider, timeZoneManager,
					_optionMetadataManager, optionValueCalculationContextManager, optionPricingContextHolder);
			_systemWidePreferences = new SystemWidePreferencesConsumer(preferenceManager);
			_optionWindowAppeareanceManager = new OptionWindowAppeareanceManager(_systemWidePreferences);

			_dataSource = new OptionWindowDataSource(_optionMetadataManager, _optionSupervisor, _optionWindowAppeareanceManager);
			_cellSubscriptionManager = new CellSubscriptionManager(_optionSupervisor, _dataSource, _optionWindowControl);
			_titleProvider = new TitleProvider(_symbolResolver, _optionMetadataManager, _dataSource, optionPricingContextHolder);
			_contextMenuDataBuilder = new OptionWindowContextMenuDataBuilder(_dataSource);

			_viewLauncher = new ViewLauncher(aoObjectsFactory);
			_rtdCopyToClipboardManager = new RtdCopyToClipboardManager(rtdLinkBuilder, expressionResolutionManager, cdpAdapter,
					_dataSource, _optionSupervisor, _optionMetadataManager, _optionWindowControl);

			// Starting from empty strings keeps the commodity comparison in
			// onSymbolResolutionStatusChanged working on a string even before the first
			// resolution.
			_proposedSymbol = string.Empty;
			_optionCommodityWithCountryCode = string.Empty;
			// External is the neutral reason: a data change arriving with it captures the current
			// focused and top rows before synchronizing.
			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.External;

			_openDefaultDoubleClickViewOperationInvoker = new DialectSymbolOperationInvoker(expressionResolutionManager);
			_fillLaunchInfoOperationInvoker = new DialectSymbolOperationInvoker(expressionResolutionManager);
			_dialectSymbolForLaunchInfo = string.Empty;
		}
		#endregion //Constructors



		#region Public methods
		/// <summary>
		/// Undoes Start. Each handler that Start attaches is detached here, and the owned objects
		/// are disposed or released. For every source, the handlers are removed before that source
		/// is released, so events raised during its release do not reach this controller.
		/// </summary>
		public void Release()
		{
			//CellSubscriptionManager
			_cellSubscriptionManager.Dispose();

			//_systemWidePreferences
			_systemWidePreferences.Updated -= onSystemWidePreferencesUpdated;
			// The Updated handler is removed before Unsubscribe, mirroring Start, which attaches
			// it only after LoadAndSubscribe.
			_systemWidePreferences.Unsubscribe();

			//_titleProvider
			_titleProvider.TitleDataChanged -= onTitleDataChanged;

			//_optionMetadataManager
			_optionMetadataManager.OptionMonthDataChanged -= onOptionMonthDataChanged;
			_optionMetadataManager.OptionInstrumentDataChanged -= onOptionInstrumentDataChanged;
			_optionMetadataManager.MonthSelectabilityChanged -= onMonthSelectabilityChanged;
			_optionMetadataManager.Release();

			//_optionSupervisor
			_optionSupervisor.OptionEntityTypeSpecificationsChanged -= onOptionEntityTypeSpecificationsChanged;
			_optionSupervisor.Release();

			//_dataSource
			_dataSource.Release();

			//_symbolResolver
			_symbolResolver.StatusChanged -= onSymbolResolutionStatusChanged;
			_symbolResolver.SymbolRemoved -= onSymbolResolverSymbolRemoved;
			_symbolResolver.Release();

			//_optionWindowControl
			_optionWindowControl.CommandExecutionRequested -= onCommandExecutionRequested;
			_optionWindowControl.ContextMenuRequested -= onContextMenuRequested;
			_optionWindowControl.CellVisibilityChanged -= onCellVisibilityChanged;
			_optionWindowControl.SymbolEntered -= onSymbolEntered;
			_optionWindowControl.ColumnsRemovalRequested -= onColumnsRemovalRequested;
			_optionWindowControl.FocusedCellChanged -= onFocusedCellChanged;
			_optionWindowControl.LayoutChanged -= onLayoutChanged;

			//_refreshingManager
			_refreshingManager.RefreshFinished -= onRefreshFinished;

			//_rtdCopyToClipboardManager
			_rtdCopyToClipboardManager.Dispose();

			//_openDefaultDoubleClickViewOperationInvoker
			_openDefaultDoubleClickViewOperationInvoker.Dispose();

			//_fillLaunchInfoOperationInvoker
			_fillLaunchInfoOperationInvoker.Dispose();

			Log.Info("[OptionWindowController.Release] Released.");
		}

		/// <summary>
		/// The archive layout is a version byte followed by the body from serializeRecentVersion;
		/// deserializeVersion1 must read the body fields in the same order.
		/// </summary>
		public void Serialize(IBitWriter archive)
		{
			archive.VerifyArgumentNotNull("archive");

			archive.WriteByte((byte)SERIALIZATION_VERSION);
			serializeRecentVersion(archive);
		}

		public void Deserialize(IBitReader archive)
		{
			archive.VerifyArgumentNotNull("archive");

			// Only SERIALIZATION_VERSION is read; any other version byte goes to Verify with false
			// instead of being parsed.
			byte archiveVersion = archive.ReadByte();
			Log.Info("[OptionWindowController.Deserialize] Started. Version: {0}.", archiveVersion);
			if (archiveVersion == SERIALIZATION_VERSION)
			{
				deserializeVersion1(archive);
			}
			else
			{
				QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", archiveVersion, GetType());
			}

			// After reading, the title gets the restored symbol. The reason
			// ProposedSymbolDeserilazied makes the next instrument data change center the
			// resolver's full symbol or the at-the-money strike rather than restore saved rows.
			_titleProvider.SetProposedSymbol(_proposedSymbol);
			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.ProposedSymbolDeserilazied;
			synchronize();

			Log.Info("[OptionWindowController.Deserialize] Finished.");
		}

		/// <summary>
		/// Carries "CountryCode.CommodityName" after a successful resolution, and an empty string
		/// after a failed resolution or when a new symbol is typed.
		/// </summary>
		public event EventHandler<DataEventArgs<string>> CommodityChanged;

		public event EventHandler<DataEventArgs<Framework.Domain.Data.TitleManager.TitleData>> TitleChanged;

		/// <summary>
		/// Forwarded from the metadata manager after the pricing context holder manager has been
		/// told the selected month.
		/// </summary>
		public event EventHandler<DataEventArgs<MonthSelectabilityData>> MonthSelectabilityChanged;

		/// <summary>
		/// Raised when a symbol is proposed, the month changes, columns are added or removed, the
		/// focused row moves between valid rows, or the control reports a layout change.
		/// </summary>
		public event EventHandler<EventArgs> DataLayoutChanged;

		/// <summary>
		/// Raised after a dialect symbol has been stored; listeners read it through
		/// GetSymbolForLaunchInfo.
		/// </summary>
		public event EventHandler<EventArgs> SelectedSymbolChanged;

		/// <summary>
		/// This event and the three dialog events below are raised only from processCommand; the
		/// controller itself opens no dialog.
		/// </summary>
		public event EventHandler<EventArgs> AddColumnsDialogRequested;

		public event EventHandler<EventArgs> WhatIfDialogRequested;

		public event EventHandler<EventArgs> OptionPreferencesDialogRequested;

		public event EventHandler<EventArgs> PreferencesDialogRequested;

		/// <summary>
		/// Attaches every handler that Release later detaches and gives the control its data
		/// source. Until this runs, no model or control event reaches the controller.
		/// </summary>
		public void Start()
		{
			//_refreshingManager
			_refreshingManager.RefreshFinished += onRefreshFinished;

			//_optionWindowControl
			_optionWindowControl.CellVisibilityChanged += onCellVisibilityChanged;
			_optionWindowControl.SymbolEntered += onSymbolEntered;
			_optionWindowControl.ColumnsRemovalRequested += onColumnsRemovalRequested;
			_optionWindowControl.FocusedCellChanged += onFocusedCellChanged;
			_optionWindowControl.LayoutChanged += onLayoutChanged;
			_optionWindowControl.ContextMenuRequested += onContextMenuRequested;
			_optionWindowControl.CommandExecutionRequested += onCommandExecutionRequested;
			_optionWindowControl.AttachDataSource(_dataSource);

			//_symbolResolver
			_symbolResolver.StatusChanged += onSymbolResolutionStatusChanged;
			_symbolResolver.SymbolRemoved += onSymbolResolverSymbolRemoved;

			//_optionMetadataManager
			_optionMetadataManager.OptionMonthDataChanged += onOptionMonthDataChanged;
			_optionMetadataManager.OptionInstrumentDataChanged += onOptionInstrumentDataChanged;
			_optionMetadataManager.MonthSelectabilityChanged += onMonthSelectabilityChanged;

			//_optionSupervisor
			_optionSupervisor.OptionEntityTypeSpecificationsChanged += onOptionEntityTypeSpecificationsChanged;

			//_titleProvider
			_titleProvider.TitleDataChanged += onTitleDataChanged;

			//_systemWidePreferences
			_systemWidePreferences.LoadAndSubscribe(string.Empty);
			// Attached only after LoadAndSubscribe has returned, so onSystemWidePreferencesUpdated
			// handles later updates.
			_systemWidePreferences.Updated += onSystemWidePreferencesUpdated;
		}

		/// <summary>
		/// Builds the initial column set and shows the first symbol. The saved ini layout is used
		/// when it yields any entry; otherwise 16 defaults are used: eight call columns, then the
		/// same eight put columns in reverse order, so Bid sits on both sides of the middle.
		/// </summary>
		public void SetupDefaultLayout(string symbol)
		{
			Log.Info("[OptionWindowController.SetupDefaultLayout] Symbol: {0}.", symbol);
			// Ini layout has higher priority.
			List<Tuple<OptionType, string>> optionColumnVisibility = readColumnLayoutFromIni(_iniFile);
			// The list is never empty after this block, so First and Last below cannot throw.
			if (optionColumnVisibility.Count == 0)
			{
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "COI"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "DElta"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "ImpliedVolatility"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "OptionNetChange"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "OptionPrice"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "TheoreticalValue"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "Ask"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Call, "Bid"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "Bid"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "Ask"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "TheoreticalValue"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "OptionPrice"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "OptionNetChange"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "ImpliedVolatility"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "DElta"));
				optionColumnVisibility.Add(new Tuple<OptionType, string>(OptionType.Put, "COI"));
			}

			foreach (Tuple<OptionType, string> typeAndColumnKey in optionColumnVisibility)
			{
				// A "Strike" entry adds no option entity; it only fixes where the strike band
				// goes. For example, "Call.Strike;Call.Bid;Put.Bid;" makes Strike first and moves
				// the band to Begin, and Strike last gives End.
				if (typeAndColumnKey.Item2 != "Strike")
				{
					_optionSupervisor.AddOptionEntity(typeAndColumnKey.Item1, ColumnTypeId.CreateDataLabelId(typeAndColumnKey.Item2));
				}
			}

			// A null or empty argument falls back to the last used symbol from the ini file, which
			// in turn falls back to the branding default contract.
			string symbolToResolve = (string.IsNullOrEmpty(symbol)) ? getLastUsedSymbol() : symbol;
			setProposedSymbol(symbolToResolve);
			synchronize();
			// The grid is scrolled to the left before the strike band is moved to its position.
			_optionWindowControl.ScrollToLeft();

			ItemRelativePosition columnBandPosition = ItemRelativePosition.Center;
			if (optionColumnVisibility.First().Item2 == "Strike")
			{
				columnBandPosition = ItemRelativePosition.Begin;
			}
			else
			if (optionColumnVisibility.Last().Item2 == "Strike")
			{
				columnBandPosition = ItemRelativePosition.End;
			}

			_optionWindowControl.MoveStrikeBand(columnBandPosition);
		}

		/// <summary>
		/// Null and empty symbols are ignored; any other value, even the current one, goes through
		/// the full proposal path.
		/// </summary>
		public void SetProposedSymbol(string symbol)
		{
			Log.Info("[OptionWindowController.SetProposedSymbol] Symbol: {0}.", symbol);
			if (!string.IsNullOrEmpty(symbol))
			{
				// The same symbol is allowed to be re-entered. Maybe month selectability has been changed.
				setProposedSymbol(symbol);
			}
		}

		/// <summary>
		/// Resolution finishes asynchronously from the caller's view; its result arrives through
		/// onSymbolResolutionStatusChanged.
		/// </summary>
		public void Resolve()
		{
			Log.Info("[OptionWindowController.Resolve] Proposed symbol: {0}.", _proposedSymbol);
			_symbolResolver.Resolve(_proposedSymbol);
		}

		public void ShowSymbolEntryControl(string initialText)
		{
			_optionWindowControl.ShowSymbolEntryControl(initialText);
		}

		/// <summary>
		/// Empty until the first dialect symbol is delivered to raiseSelectedSymbolChanged.
		/// </summary>
		public string GetSymbolForLaunchInfo()
		{
			return _dialectSymbolForLaunchInfo;
		}

		public void SelectMonth(bool next)
		{
			Log.Info("[OptionWindowController.SelectMonth] Next: {0}.", next);
			// Rows are captured only on the first step of a run of month changes. A second step
			// before the new data arrives keeps the strikes captured at the first step, and
			// onOptionInstrumentDataChanged restores them because the reason stays
			// SelectedMonthChanged.
			if (_optionInstrumentDataChangeReason != OptionInstrumentDataChangeReason.SelectedMonthChanged)
			{
				// Switching between month is allowed without entering a new symbol. But we save a row that has been focused before.
				updateFocusedAndTopVisibleRowsStrikes();
			}

			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.SelectedMonthChanged;
			// Any pending clipboard copy is cancelled before the displayed month changes.
			_rtdCopyToClipboardManager.CancelCopy();
			// Outputs are removed before the month changes and are added again in
			// onOptionInstrumentDataChanged once the new month's data arrives.
			_optionSupervisor.RemoveOptionOutputs();
			_optionMetadataManager.SelectMonth(next);
			synchronize();
			onDataLayoutChanged();
		}

		public MonthSelectabilityData GetMonthSelectability()
		{
			return _optionMetadataManager.GetMonthSelectability();
		}

		/// <summary>
		/// The result is passed on unchecked here; onMonthSelectabilityChanged checks it for null
		/// before using it.
		/// </summary>
		public MonthSpecification GetSelectedMonthSpecification()
		{
			MonthId selectedMonthId = _optionMetadataManager.GetSelectedMonthId();
			return _optionMetadataManager.GetMonthSpecification(selectedMonthId);
		}

		/// <summary>
		/// Runs on every RefreshFinished from the refreshing manager: the data source first, then
		/// the control, the cell subscriptions and the title.
		/// </summary>
		public void Refresh()
		{
			_dataSource.Refresh();
			_optionWindowControl.Refresh();
			_cellSubscriptionManager.Refresh();
			_titleProvider.Refresh();
		}

		/// <summary>
		/// A lazy iterator: the supervisor is queried when the caller enumerates, not when this
		/// method is called. Each entity of the given side yields a ColumnData with its type id, a
		/// null second field and an empty string.
		/// </summary>
		public IEnumerable<ColumnData> GetColumns(OptionType optionType)
		{
			IEnumerable<OptionEntityId> optionEntityIds = _optionSupervisor.GetOptionEntityIds(optionType);
			foreach (OptionEntityId optionEntityId in optionEntityIds)
			{
				ColumnTypeId columnTypeId = _optionSupervisor.GetOptionEntityTypeId(optionEntityId);
				yield return new ColumnData(columnTypeId, null, string.Empty);
			}
		}

		/// <summary>
		/// Adds each requested column type to a side only when no entity on that side has an equal
		/// type id. For example, with Bid shown on the call side only, adding Bid creates a put Bid
		/// entity alone.
		/// </summary>
		public void AddColumns(IEnumerable<ColumnData> columns)
		{
			IEnumerable<OptionEntityId> callOptionEntityIds = _optionSupervisor.GetOptionEntityIds(OptionType.Call);
			IEnumerable<OptionEntityId> putOptionEntityIds = _optionSupervisor.GetOptionEntityIds(OptionType.Put);
			foreach (ColumnData columnData in columns)
			{
				if (!callOptionEntityIds.Any(entityId => doesContainColumn(columnData.TypeId, entityId)))
				{
					// Current collumns does not contain a column with this type.
					_optionSupervisor.AddOptionEntity(OptionType.Call, columnData.TypeId);
				}

				if (!putOptionEntityIds.Any(entityId => doesContainColumn(columnData.TypeId, entityId)))
				{
					// Current collumns does not contain a column with this type.
					_optionSupervisor.AddOptionEntity(OptionType.Put, columnData.TypeId);
				}
			}

			// Synchronizes once after all additions and then raises DataLayoutChanged.
			synchronize();
			onDataLayoutChanged();
		}

		public void UpdateCellSubscription()
		{
			_cellSubscriptionManager.PostSubscriptionUpdateRequest();
		}

		public void SetQuareviaIcDocumentId(long documentId)
		{
			_documentId = documentId;
		}

		/// <summary>
		/// The data source is told about the appearance change right after the new settings are
		/// applied.
		/// </summary>
		public void SetOptionPreferenceSettings(OptionPreferenceSettings optionPreferenceSettings)
		{
			_optionWindowAppeareanceManager.SetOptionPreferenceSettings(optionPreferenceSettings);
			_dataSource.OnAppearanceManagerUpdated();
		}

		/// <summary>
		/// Also called by clear, so a failed resolution or a new symbol removes the calculation
		/// contexts as well.
		/// </summary>
		public void RemoveOptionValueCalculationContexts()
		{
			_optionValueCalculationContextManager.RemoveOptionValueCalculationContexts();
		}
		#endregion //Public methods



		#region SymbolResolver event handlers
		/// <summary>
		/// Handles each resolver status. For a resolved symbol with country code "US" and commodity
		/// "ABC", the commodity string is "US.ABC"; for any other status it is empty.
		/// </summary>
		private void onSymbolResolutionStatusChanged(object sender, System.EventArgs e)
		{
			Log.Info("[OptionWindowController.onSymbolResolutionStatusChanged] proposedSymbol: {0}, FullSymbol: {1}, Status: {2}.",
					_proposedSymbol, _symbolResolver.QuareviaFullSymbol, _symbolResolver.Status);
			string optionCommodityWithCountryCode = (_symbolResolver.Status == ResolutionStatus.Resolved) ?
					_symbolResolver.CountryCode + '.' + _symbolResolver.QuareviaOptionCommodityName : string.Empty;
			// InProgress raises no CommodityChanged; only final statuses do.
			if (_symbolResolver.Status == ResolutionStatus.Resolved || _symbolResolver.Status == ResolutionStatus.Unresolved)
			{
				CommodityChanged.InvokeEventHandler(this, new DataEventArgs<string>(optionCommodityWithCountryCode));
			}

			// On failure the model is cleared and the grid synchronized, so the window shows no
			// stale chain.
			if (_symbolResolver.Status == ResolutionStatus.Unresolved)
			{
				clear();
				synchronize();
				Log.Warn("[OptionWindowController.onSymbolResolutionStatusChanged] Failed to resolve symbol: {0}.", _proposedSymbol);
			}

			// If the failing symbol is the stored last used one, the branding default is written
			// instead, so the next start that falls back to the ini value does not retry the
			// failing symbol.
			if (_symbolResolver.Status == ResolutionStatus.Unresolved && getLastUsedSymbol() == _proposedSymbol)
			{
				// The last synbol that could not be resolved has been entered. Restore the defualt symbol.
				setLastUsedSymbol(_brandingHelper.DefaultContractName);
			}

			if (_symbolResolver.Status == ResolutionStatus.Resolved)
			{
				// The reason is also reset to External here, so later data changes go back to
				// capturing and restoring the focused rows.
				if ((_optionInstrumentDataChangeReason == OptionInstrumentDataChangeReason.SymbolRemoved)
						&& (_optionCommodityWithCountryCode == optionCommodityWithCountryCode))
				{
					// The new option commodity has already been subscribed by CdpOptionInstrumentSubscription when previous one was removed.
					// Do nothing.
					_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.External;
					return;
				}

				// A new subscription replaces the chain, so any pending copy is cancelled first;
				// month, year and strike come from the resolver, and the adjacent strike count
				// from the last entry or archive.
				_rtdCopyToClipboardManager.CancelCopy();
				_optionMetadataManager.SubscribeToOptionData(optionCommodityWithCountryCode, _symbolResolver.MonthCode, _symbolResolver.Year,
						_symbolResolver.Strike, _adjacentStrikesCount);
			}

			// InProgress leaves the stored commodity untouched; Unresolved stores an empty string,
			// and Resolved stores the new value.
			if (_symbolResolver.Status != ResolutionStatus.InProgress)
			{
				_optionCommodityWithCountryCode = optionCommodityWithCountryCode;
			}
		}

		/// <summary>
		/// Re-resolves the same proposed symbol with the reason SymbolRemoved. A result with the
		/// same commodity skips resubscription, and the next data change centers the resolver's
		/// full symbol or the at-the-money strike.
		/// </summary>
		private void onSymbolResolverSymbolRemoved(object sender, System.EventArgs e)
		{
			Log.Info("[OptionWindowController.onSymbolResolverSymbolRemoved] Re-resolving {0}.", _proposedSymbol);
			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.SymbolRemoved;
			_symbolResolver.Resolve(_proposedSymbol);
		}
		#endregion //SymbolResolver event handlers



		#region Other private members
		/// <summary>
		/// InvalidOperationException from the ini read is logged and replaced by the branding
		/// default; other exceptions are not caught here.
		/// </summary>
		private string getLastUsedSymbol()
		{
			try
			{
				return _iniFile.GetValue(OPTION_INI_SECTION_NAME, LAST_USED_SYMBOL_INI_PARAMETER_NAME,
						_brandingHelper.DefaultContractName, IniFileIdentifier.User);
			}
			catch (System.InvalidOperationException ex)
			{
				Log.Warn("[OptionWindowController.getLastUsedSymbol] Ini file read error. Section: {0}, key: {1}. {2}.",
						OPTION_INI_SECTION_NAME, LAST_USED_SYMBOL_INI_PARAMETER_NAME, ex);
			}

			return _brandingHelper.DefaultContractName;
		}

		private void setLastUsedSymbol(string symbol)
		{
			// An empty or null symbol is stored as the branding default, and write failures of
			// type InvalidOperationException are only logged.
			string symbolToWrite = (string.IsNullOrEmpty(symbol)) ? _brandingHelper.DefaultContractName : symbol;
			try
			{
				_iniFile.SetValue(OPTION_INI_SECTION_NAME, LAST_USED_SYMBOL_INI_PARAMETER_NAME, symbolToWrite, IniFileIdentifier.User);
			}
			catch (System.InvalidOperationException ex)
			{
				Log.Warn("[OptionWindowController.setLastUsedSymbol] Ini file write error. Section: {0}, key: {1}. {2}.",
						OPTION_INI_SECTION_NAME, LAST_USED_SYMBOL_INI_PARAMETER_NAME, ex);
			}
		}

		/// <summary>
		/// Stores the symbol, updates the title, persists it and raises DataLayoutChanged before
		/// deciding anything. A symbol already known to the metadata manager is only centered and
		/// sent for launch info, without resolving. Any other symbol clears the model, synchronizes
		/// the empty grid and starts resolution.
		/// </summary>
		private void setProposedSymbol(string symbol)
		{
			_proposedSymbol = symbol;
			_titleProvider.SetProposedSymbol(symbol);
			setLastUsedSymbol(symbol);
			onDataLayoutChanged();

			SymbolSpecification symbolSpec = findSymbolSpecification(symbol);
			if (symbolSpec != SymbolSpecification.Empty)
			{
				// Instrument for the proposed symbol has already forwarding time. No subscription request for CdpOptionInstruments is there.
				// 'Center' the first row that matches a symbol that has been entered.
				centerRowByCommodityStrike(symbol, int.MinValue);

				_topVisibleRowStrike = null;
				_focusedRowStrike = null;

				_fillLaunchInfoOperationInvoker.Invoke(symbolSpec.FullSymbol, raiseSelectedSymbolChanged);

				return;
			}

			clear();
			synchronize();
			// The reason is set after clearing and before Resolve, so the data change that follows
			// this resolution restores rows from the saved strikes.
			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.ProposedSymbolSet;
			Resolve();
		}

		private SymbolSpecification getOptionSymbol(OptionEntityId optionEntity, int rowIndex)
		{
			// Returns null for a row index outside the data source rows.
			if (!isValidRow(rowIndex))
			{
				return null;
			}

			OptionType optionType = getOptionType(optionEntity);
			return _optionMetadataManager.GetSymbolSpecification(optionType, _dataSource.Rows.ElementAt(rowIndex).StrikeId);
		}

		private OptionType getOptionType(OptionEntityId optionEntity)
		{
			// The strike column's entity is not a call or put column, so it is treated as Call.
			if (_dataSource.IsStrikeOptionEntity(optionEntity))
			{
				return OptionType.Call;
			}

			return _optionSupervisor.GetOptionType(optionEntity);
		}

		private bool doesContainColumn(ColumnTypeId columnTypeId, OptionEntityId entityId)
		{
			return _optionSupervisor.GetOptionEntityTypeId(entityId) == columnTypeId;
		}

		private void onRefreshFinished(object sender, System.EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Each visibility change posts a subscription update request rather than updating the
		/// subscriptions directly.
		/// </summary>
		private void onCellVisibilityChanged(object sender, System.EventArgs e)
		{
			_cellSubscriptionManager.PostSubscriptionUpdateRequest();
		}

		private void onLayoutChanged(object sender, EventArgs e)
		{
			onDataLayoutChanged();
		}

		private void onDataLayoutChanged()
		{
			DataLayoutChanged.InvokeEventHandler(this, EventArgs.Empty);
		}

		private void onContextMenuRequested(object sender, ContextMenuRequestedEventArgs e)
		{
			// The handler answers by setting ContextMenuData on the event args it received.
			e.ContextMenuData = _contextMenuDataBuilder.Build(e.ActionContext);
		}

		private void onCommandExecutionRequested(object sender, CommandExecutionRequestedEventArgs e)
		{
			processCommand(e.Command, e.Context);
		}

		/// <summary>
		/// View launches use the stored document id, not the action context; a command without a
		/// case here is ignored.
		/// </summary>
		private void processCommand(OptionWindowCommand command, OptionWindowActionContext context)
		{
			switch (command)
			{
				case OptionWindowCommand.OpenTimeAndSalesView:
					_viewLauncher.LaunchTimeAndSalesView(_documentId);
					break;

				case OptionWindowCommand.OpenSnapQuoteView:
					_viewLauncher.LaunchSnapQuoteView(_documentId);
					break;

				case OptionWindowCommand.OpenTradingView:
					_viewLauncher.LaunchPreferredTriView(_documentId);
					break;

				case OptionWindowCommand.OpenIntradayChartView:
					_viewLauncher.LaunchIntradayChartView(_documentId);
					break;

				case OptionWindowCommand.OpenHistoricalChartView:
					_viewLauncher.LaunchHistoricalChartView(_documentId);
					break;

				case OptionWindowCommand.OpenWhatIfDialog:
					WhatIfDialogRequested.InvokeEventHandler(this, EventArgs.Empty);
					break;

				case OptionWindowCommand.OpenColumnManagerDialog:
					AddColumnsDialogRequested.InvokeEventHandler(this, EventArgs.Empty);
					break;

				case OptionWindowCommand.SaveColumnsAsDefault:
					// Saves the current visible column order as the default layout that
					// SetupDefaultLayout reads.
					writeColumnLayoutToIni(_iniFile);
					break;

				case OptionWindowCommand.OpenOptionPreferencesDialog:
					OptionPreferencesDialogRequested.InvokeEventHandler(this, EventArgs.Empty);
					break;

				case OptionWindowCommand.OpenPreferencesDialog:
					PreferencesDialogRequested.InvokeEventHandler(this, EventArgs.Empty);
					break;

				case OptionWindowCommand.OpenDefaultDoubleClickView:
					openDefaultDoubleClickView(context.Column, context.Row);
					break;

				case OptionWindowCommand.CopyToExcel:
					_rtdCopyToClipboardManager.Copy(context);
					break;

				case OptionWindowCommand.CopyAllToExcel:
					_rtdCopyToClipboardManager.CopyAll();
					break;
			}
		}

		private void openDefaultDoubleClickView(IOptionWindowColumn column, IOptionWindowRow row)
		{
			Log.Info("[OptionWindowController.openDefaultDoubleClickView] Start.");
			// Returns without action for a null row or column, for the strike column, or when no
			// symbol spec exists for that side and strike.
			if ((row == null) || (column == null))
			{
				return;
			}

			// The cast requires the control to hand back OptionWindowColumn instances; any other
			// type throws InvalidCastException.
			OptionWindowColumn optionWindowColumn = (OptionWindowColumn)column;
			if (_dataSource.IsStrikeOptionEntity(optionWindowColumn.OptionEntityId))
			{
				// Not an option value. Do nothing.
				return;
			}

			OptionType optionType = getOptionType(optionWindowColumn.OptionEntityId);
			SymbolSpecification optionSymbol = _optionMetadataManager.GetSymbolSpecification(optionType, row.StrikeId);
			if (optionSymbol == null)
			{
				return;
			}

			// The invoker resolves the full option symbol and passes the resulting dialect symbol
			// to the launcher with the current document id.
			_openDefaultDoubleClickViewOperationInvoker.Invoke(optionSymbol.FullSymbol, dialectSymbol => _viewLauncher.ActivateOrLaunchDefaultDoubleClickView(_documentId, dialectSymbol));
			Log.Info("[OptionWindowController.openDefaultDoubleClickView] Finish. FullSymbol: {0}.", optionSymbol.FullSymbol);
		}

		/// <summary>
		/// Decides whether a focus move changes the selected option. Moving from call Bid to call
		/// Ask in the same row returns without updating; moving from call Bid to put Bid, or to
		/// another row, refreshes the launch info symbol.
		/// </summary>
		private void onFocusedCellChanged(object sender, FocusedCellChangedEventArgs eventArgs)
		{
			if (!isValidRow(eventArgs.FocusedRowIndex))
			{
				// It is not a valid select row change.
				return;
			}

			// DataLayoutChanged is raised only when both the new and the previous row are valid
			// and differ.
			if ((eventArgs.FocusedRowIndex != eventArgs.PreviousFocusedRowIndex) && isValidRow(eventArgs.PreviousFocusedRowIndex))
			{
				// Selected symbol changed because of different row.
				onDataLayoutChanged();
			}

			// Check whether the targetted column cell (column index) is out of focused cell area.
			OptionEntityId focusedCellOptionEntityId = _dataSource.GetOptionEntityId(eventArgs.FocusedColumnIndex);
			// A focus on the strike column, or on an index with no entity, leaves the selected
			// symbol unchanged.
			if ((focusedCellOptionEntityId == null) || _dataSource.IsStrikeOptionEntity(focusedCellOptionEntityId))
			{
				return;
			}

			// Focused cell is in focused area and on either on call or put
			if (isValidRow(eventArgs.PreviousFocusedRowIndex) && (eventArgs.FocusedRowIndex == eventArgs.PreviousFocusedRowIndex))
			{
				OptionEntityId previousFocusedCellOptionEntityId = _dataSource.GetOptionEntityId(eventArgs.PreviousFocusedColumnIndex);
				if ((previousFocusedCellOptionEntityId != null) && !_dataSource.IsStrikeOptionEntity(previousFocusedCellOptionEntityId))
				{
					var previousFocusedCellOptionType = getOptionType(previousFocusedCellOptionEntityId);
					// Focused cell has not changed as far as call/put.
					if (getOptionType(focusedCellOptionEntityId) == previousFocusedCellOptionType)
					{
						return;
					}
				}
			}

			// Update selected option symbbol.
			var quareviaSymbol = getQuareviaSymbolForSelectedOption();

			_fillLaunchInfoOperationInvoker.Invoke(quareviaSymbol, raiseSelectedSymbolChanged);
		}

		/// <summary>
		/// Counts the data source rows on every call, so the check always reflects the current
		/// rows.
		/// </summary>
		private bool isValidRow(int rowIndex)
		{
			return (0 <= rowIndex) && (rowIndex < _dataSource.Rows.Count());
		}

		private void onSymbolEntered(object sender, SymbolEnteredEventArgs e)
		{
			Log.Info("[OptionWindowController.onSymbolEntered] Symbol: {0}, AdjacentStrikesCount {1}.", e.Symbol, e.AdjacentStrikesCount);
			// The commodity is cleared for listeners as soon as a new symbol is typed; the
			// resolution handler later reports the new value.
			CommodityChanged.InvokeEventHandler(this, new DataEventArgs<string>(string.Empty));
			// This is set before setProposedSymbol, which may start Resolve. It is read when
			// resolution completes and SubscribeToOptionData is called.
			_adjacentStrikesCount = e.AdjacentStrikesCount;
			setProposedSymbol(e.Symbol);
		}

		private void onColumnsRemovalRequested(object sender, DataEventArgs<IEnumerable<IOptionWindowColumn>> e)
		{
			removeColumns(e.Data);
			synchronize();
			onDataLayoutChanged();
		}

		/// <summary>
		/// Each column must be an OptionWindowColumn for the foreach cast to succeed; the strike
		/// column is kept and every other column loses its entity.
		/// </summary>
		private void removeColumns(IEnumerable<IOptionWindowColumn> columns)
		{
			foreach (OptionWindowColumn optionWindowColumn in columns)
			{
				// Can not remove fixed column types.
				if (!_dataSource.IsStrikeColumn(optionWindowColumn))
				{
					_optionSupervisor.RemoveOptionEntity(optionWindowColumn.OptionEntityId);
				}
			}
		}

		/// <summary>
		/// e.Data is used as the at-the-money strike when centering. Outputs are added back and the
		/// grid synchronized before any row is focused, centered or scrolled, since the new rows
		/// exist only after synchronize.
		/// </summary>
		private void onOptionInstrumentDataChanged(object sender, DataEventArgs<int> e)
		{
			Log.Info("[OptionWindowController.onOptionInstrumentDataChanged] _optionInstrumentDataChangeReason: {0}.",
					_optionInstrumentDataChangeReason);
			if (_optionInstrumentDataChangeReason == OptionInstrumentDataChangeReason.External)
			{
				// Data just updated, row stikes have not changed yet. Getting actual focused and top visible rows strikes.
				updateFocusedAndTopVisibleRowsStrikes();
			}

			_optionSupervisor.AddOptionOutputs();

			synchronize();

			// After restoring the window or re-resolving a removed symbol, the row for the
			// resolver's full symbol, or else the at-the-money strike, is centered; every other
			// reason restores the saved focused and top rows.
			if ((_optionInstrumentDataChangeReason == OptionInstrumentDataChangeReason.ProposedSymbolDeserilazied) ||
					(_optionInstrumentDataChangeReason == OptionInstrumentDataChangeReason.SymbolRemoved))
			{
				centerRowByCommodityStrike(_symbolResolver.QuareviaFullSymbol, e.Data);

			}
			else
			{
				setFocusedAndTopVisibleRows();
			}

			// Resetting the reason and the saved strikes makes each reason apply to exactly one
			// data change.
			_optionInstrumentDataChangeReason = OptionInstrumentDataChangeReason.External;
			_topVisibleRowStrike = null;
			_focusedRowStrike = null;

			// Update option symbol for copying symbol to clipboard.
			var quareviaSymbol = getQuareviaSymbolForSelectedOption();

			// The launch info symbol is refreshed for the focused cell of the rebuilt grid.
			_fillLaunchInfoOperationInvoker.Invoke(quareviaSymbol, raiseSelectedSymbolChanged);
		}

		/// <summary>
		/// Builds one call and one put calculation context id per known month, so three months give
		/// six ids, and merges them into the calculation context manager.
		/// </summary>
		private void onOptionMonthDataChanged(object sender, EventArgs e)
		{
			Log.Info("[OptionWindowController.onOptionMonthDataChanged].");
			var calculationContextIds = new List<OptionValueCalculationContextId>();

			foreach (MonthId monthId in _optionMetadataManager.GetMonthIds())
			{
				MonthSpecification monthSpecification = _optionMetadataManager.GetMonthSpecification(monthId);
				calculationContextIds.Add(new OptionValueCalculationContextId(monthSpecification.YearCode, monthSpecification.MonthCode,
						OptionType.Call));
				calculationContextIds.Add(new OptionValueCalculationContextId(monthSpecification.YearCode, monthSpecification.MonthCode,
						OptionType.Put));
			}

			_optionValueCalculationContextManager.MergeOptionValueCalculationContextIds(calculationContextIds);
		}

		private void onTitleDataChanged(object sender, DataEventArgs<Framework.Domain.Data.TitleManager.TitleData> e)
		{
			TitleChanged.InvokeEventHandler(this, e);
		}

		/// <summary>
		/// A system-wide preference change is treated like an appearance settings change.
		/// </summary>
		private void onSystemWidePreferencesUpdated(object sender, System.EventArgs e)
		{
			_dataSource.OnAppearanceManagerUpdated();
		}

		/// <summary>
		/// Records the strike prices of the focused and top rows, so the same strikes can be found
		/// again after the row order changes.
		/// </summary>
		private void updateFocusedAndTopVisibleRowsStrikes()
		{
			int focusedRowIndex = _optionWindowControl.GetFocusedRowIndex();
			int topVisibleRowIndex = _optionWindowControl.GetTopRowIndex();
			_focusedRowStrike = _dataSource.GetStrikePrice(focusedRowIndex);
			_topVisibleRowStrike = _dataSource.GetStrikePrice(topVisibleRowIndex);
		}

		/// <summary>
		/// Maps the saved strikes back to row indices in the rebuilt grid, then focuses and scrolls
		/// to them.
		/// </summary>
		private void setFocusedAndTopVisibleRows()
		{
			// Strikes order has been changed. Selecting a row that matches focused row and setting top row that has had after the last synchronization.
			int rowIndexForFocusing = _dataSource.GetRowIndex(_focusedRowStrike);
			int rowIndexForTopVisible = _dataSource.GetRowIndex(_topVisibleRowStrike);
			_optionWindowControl.SetFocusedRowIndex(rowIndexForFocusing);
			_optionWindowControl.SetTopRowIndex(rowIndexForTopVisible);
		}

		/// <summary>
		/// Prefers the strike of the spec whose full symbol matches; otherwise it uses the
		/// at-the-money strike. int.MinValue means no strike, and a negative row index means the
		/// strike is not in the grid; in both cases nothing moves.
		/// </summary>
		private void centerRowByCommodityStrike(string symbol, int atTheMoneyStrike)
		{
			SymbolSpecification symbolSpec = findSymbolSpecification(symbol);
			int selectedStrike;
			if ((symbolSpec != SymbolSpecification.Empty) && (symbolSpec.Strike != int.MinValue))
			{
				// Found at least one symbol with the existing entered contract and strike, or with the existing entered contract only.
				selectedStrike = symbolSpec.Strike;
			}
			else
			{
				// Selecting ATM strike.
				selectedStrike = atTheMoneyStrike;
			}

			if (selectedStrike == int.MinValue)
			{
				return;
			}

			int rowIndexForCentering = _dataSource.GetRowIndex(selectedStrike);
			if (rowIndexForCentering < 0)
			{
				// Strike not found
				return;
			}

			_optionWindowControl.CenterRow(rowIndexForCentering);
		}

		/// <summary>
		/// Uses exact string equality on the full symbol and returns SymbolSpecification.Empty
		/// instead of null when nothing matches.
		/// </summary>
		private SymbolSpecification findSymbolSpecification(string symbol)
		{
			return _optionMetadataManager.GetSymbolSpecifications().FirstOrDefault(spec => spec.FullSymbol == symbol)
					?? SymbolSpecification.Empty;
		}

		/// <summary>
		/// A change in the supervisor's column type specifications only needs the grid to be
		/// synchronized.
		/// </summary>
		private void onOptionEntityTypeSpecificationsChanged(object sender, EventArgs e)
		{
			Log.Info("[OptionWindowController.onOptionEntityTypeSpecificationsChanged].");
			synchronize();
		}

		private void onMonthSelectabilityChanged(object sender, DataEventArgs<MonthSelectabilityData> e)
		{
			var monthSpecification = GetSelectedMonthSpecification();
			if (monthSpecification != null)
			{
				// The pricing context holder manager learns the selected month before listeners
				// get the selectability event.
				_optionPricingContextHolderManager.OnSelectedMonthChanged(monthSpecification.YearCode, monthSpecification.MonthCode);
			}

			MonthSelectabilityChanged.InvokeEventHandler(this, e);
		}

		/// <summary>
		/// The data source is synchronized first, then the control, which reads from the data
		/// source attached in Start.
		/// </summary>
		private void synchronize()
		{
			_dataSource.Synchronize();
			_optionWindowControl.Synchronize();
		}

		/// <summary>
		/// Removes the calculation contexts and clears the supervisor and the metadata manager, in
		/// that order.
		/// </summary>
		private void clear()
		{
			RemoveOptionValueCalculationContexts();
			_optionSupervisor.Clear();
			_optionMetadataManager.Clear();
			Log.Info("[OptionWindowController.clear] Cleared.");
		}

		/// <summary>
		/// Returns null when the focused column has no entity or is the strike column, an empty
		/// string when the focused row is invalid or has no symbol spec, and otherwise the option's
		/// full symbol.
		/// </summary>
		private string getQuareviaSymbolForSelectedOption()
		{
			int columnIndex = _optionWindowControl.GetFocusedColumnIndex();
			OptionEntityId optionEntityId = _dataSource.GetOptionEntityId(columnIndex);
			if ((optionEntityId == null) || _dataSource.IsStrikeOptionEntity(optionEntityId))
			{
				// Means that row with ATM
				return null;
			}

			var optionSymbol = getOptionSymbol(optionEntityId, _optionWindowControl.GetFocusedRowIndex());
			if (optionSymbol != null)
			{
				return optionSymbol.FullSymbol;
			}

			return string.Empty;
		}

		private void raiseSelectedSymbolChanged(string dialectSymbol)
		{
			_dialectSymbolForLaunchInfo = dialectSymbol;
			// The dialect symbol is stored before the event is raised, so listeners that call
			// GetSymbolForLaunchInfo see the new value.
			SelectedSymbolChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion //Other private members



		#region Serialization members
		/// <summary>
		/// The current focused and top strikes are captured from the live grid first, so the
		/// archive reflects what is on screen, not the last saved values.
		/// </summary>
		private void serializeRecentVersion(IBitWriter archive)
		{
			updateFocusedAndTopVisibleRowsStrikes();
			ArchiveUtils.WriteNullableInt32(archive, _focusedRowStrike);
			ArchiveUtils.WriteNullableInt32(archive, _topVisibleRowStrike);
			ArchiveUtils.WriteNullableInt32(archive, _adjacentStrikesCount);
			archive.WriteString(_proposedSymbol);
			SerializationUtils.Serialize(archive, _optionMetadataManager);
			SerializationUtils.Serialize(archive, _optionSupervisor);
			SerializationUtils.Serialize(archive, _optionWindowControl);
		}

		/// <summary>
		/// The data source is synchronized between restoring the supervisor and restoring the
		/// control, so the control state is applied to columns rebuilt from the restored metadata
		/// and entities.
		/// </summary>
		private void deserializeVersion1(IBitReader archive)
		{
			_focusedRowStrike = ArchiveUtils.ReadNullableInt32(archive);
			_topVisibleRowStrike = ArchiveUtils.ReadNullableInt32(archive);
			_adjacentStrikesCount = ArchiveUtils.ReadNullableInt32(archive);
			_proposedSymbol = archive.ReadString();
			SerializationUtils.Deserialize(archive, _optionMetadataManager);
			SerializationUtils.Deserialize(archive, _optionSupervisor);
			_dataSource.Synchronize();
			SerializationUtils.Deserialize(archive, _optionWindowControl);
		}

		/// <summary>
		/// Parses the saved layout into pairs of option type and column key. For
		/// "Call.Bid;Put.Ask;;Foo.Bid;Put", the result is Call.Bid and Put.Ask: the empty piece is
		/// dropped, "Foo" does not parse as OptionType, and "Put" has one part, so the last two are
		/// logged and skipped.
		/// </summary>
		private static List<Tuple<OptionType, string>> readColumnLayoutFromIni(IIniFile iniFile)
		{
			List<Tuple<OptionType, string>> optionColumnVisibility = new List<Tuple<OptionType, string>>();
			foreach (string columnDescription in iniFile.GetValue(OPTION_INI_SECTION_NAME, DEFAULT_LAYOUT_INI_PARAMETER_NAME, string.Empty,
					IniFileIdentifier.User).Split(new string[] { COLUMNS_SEPARATOR_IN_INI_FILE }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Empty parts are removed, so "Call..Bid" still yields two parts, while a key that
				// itself contains a dot yields more than two and is skipped.
				string[] columnTypeParts = columnDescription.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				OptionType optionType;
				if ((columnTypeParts.Length != 2) || !Enum.TryParse(columnTypeParts[0], out optionType))
				{
					Log.Error("[OptionWindowController.readColumnLayoutFromIni] Unexpected option type in column description.");
					continue;
				}

				string columnKey = columnTypeParts[1];
				optionColumnVisibility.Add(new Tuple<OptionType, string>(optionType, columnKey));
			}

			return optionColumnVisibility;
		}

		/// <summary>
		/// Walks the columns in the order the control displays them and writes one entry per
		/// column, replacing the whole saved value. The strike column is written with the key
		/// "Strike", so its position survives a round trip through SetupDefaultLayout.
		/// </summary>
		private void writeColumnLayoutToIni(IIniFile iniFile)
		{
			var columnsStringBuilder = new StringBuilder();
			foreach (int columnIndex in _optionWindowControl.GetOrderedColumnIndices())
			{
				// The control's ordered indices are used as positions in the data source columns;
				// an element that is not an OptionWindowColumn is skipped.
				OptionWindowColumn column = _dataSource.Columns.ElementAt(columnIndex) as OptionWindowColumn;
				if (column == null)
				{
					continue;
				}

				string columnKey;
				if (_dataSource.IsStrikeColumn(column))
				{
					columnKey = "Strike";
				}
				else
				{
					ColumnTypeId columnTypeId = _optionSupervisor.GetOptionEntityTypeId(column.OptionEntityId);
					// Only label columns can be saved, because the reader recreates entities with
					// CreateDataLabelId; any other type is logged and left out.
					if (columnTypeId.ColumnType != ColumnType.Label)
					{
						Log.Error("[OptionWindowController.writeColumnLayoutToIni] Unexpected column type. Option Monitors shows strike " +
								"and label columns only.");
						continue;
					}

					columnKey = columnTypeId.GetColumnKey<string>();
					if (string.IsNullOrEmpty(columnKey))
					{
						continue;
					}
				}

				// The option type is formatted by its enum name, which Enum.TryParse in
				// readColumnLayoutFromIni parses back.
				columnsStringBuilder.AppendFormat(COLUMN_DESCRIPTION_FORMAT, _optionSupervisor.GetOptionType(column.OptionEntityId), columnKey);
			}

			iniFile.SetValue(OPTION_INI_SECTION_NAME, DEFAULT_LAYOUT_INI_PARAMETER_NAME, columnsStringBuilder.ToString(), IniFileIdentifier.User);
		}
		#endregion //Serialization members
	} //OptionWindowController
} //QUAREVIA.Options.OptionWindow.Controller
