/*
 * Connects a grid control that lists algorithmic orders to an order supervisor that fetches and
 * tracks them. A data source sits between the two, and the control reads its rows and columns from
 * it. The constructor builds the supervisor, data source, title provider and chart launcher. Start
 * then subscribes to supervisor, control, refresh, enablement and title events and issues the
 * first order request; Dispose detaches the same handlers. Most control events lead to one of
 * three things: columns change on the supervisor followed by a resynchronization, filter or
 * sorting changes followed by a new order request sized from the visible rows, or the event is
 * passed on to the host through this class's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Domain.Data.TitleManager;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.EnablementsContract;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.StudyEngineContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Market.UI.StudyEngineUtility;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain.Exception;
using QUAREVIA.Trading.AlgoOrderMonitor.Model;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;
using QUAREVIA.Trading.AlgoOrderMonitor.UIContract;
using QUAREVIA.Trading.UI.LegacyTradingControlsContract;
using OrderFilterData = QUAREVIA.Trading.AlgoOrderMonitor.Domain.OrderFilterData;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
    /// <summary>
    /// Nothing reacts to supervisor or control events until Start has run. Dispose must be called
    /// to detach from the injected refreshing manager, enablement provider and control.
    /// </summary>
    public sealed class AlgoOrderMonitorController : IArchiveSerializable, IDisposable
    {
        /// <summary>
        /// Serialize writes this as the first byte. Deserialize accepts only this value and throws
        /// on any other, so changing the serialized layout needs a new value and a matching
        /// deserialize branch.
        /// </summary>
        private const int SERIALIZATION_VERSION = 0;

        private readonly IRefreshingManager _refreshingManager;
        private readonly IEnablementProvider _enablementProvider;
        private readonly IAlgoOrderMonitorControl _algoOrderMonitorControl;
        /// <summary>
        /// Created in the constructor from the supervisor, attached to the control, and disposed in
        /// Dispose.
        /// </summary>
        private readonly AlgoOrderMonitorDataSource _dataSource;
        /// <summary>
        /// Created in the constructor from most of the injected services. It is the single source
        /// of orders, columns (order entities), filter and sorting for this controller, and Dispose
        /// disposes it.
        /// </summary>
        private readonly IOrderSupervisor _orderSupervisor;
        /// <summary>
        /// Built from the data source, supervisor and account manager. Its TitleDataChanged is
        /// re-raised as TitleChanged, and it is refreshed after every filter, account or
        /// request-ability change.
        /// </summary>
        private readonly TitleProvider _titleProvider;
        /// <summary>
        /// Opens chart views for the study managers built in createStudyManagerForChartView.
        /// </summary>
        private readonly IcViewLauncher _icViewLauncher;
        private readonly ITradingAccountManager _tradingAccountManager;
        private readonly IStudyFactory _studyFactory;

        /// <summary>
        /// Most arguments pass straight to the new OrderSupervisor. The constructor attaches no
        /// handlers, so changes made here raise nothing into this class.
        /// </summary>
        public AlgoOrderMonitorController(IRefreshingManager refreshingManager,
            IEnablementProvider enablementProvider,
            IOrdPosTrkAdapter ordPosTrkAdapter,
            IOrdPosTrkUtility ordPosTrkUtility,
            IOrderGraphics orderGraphics,
            ITradingAccountManager tradingAccountManager,
            IAoObjectsFactory aoObjectsFactory,
            IStudyFactory studyFactory,
            IOrderEntityMetadataProvider orderEntityMetadataProvider,
            ICdpAdapter cdpAdapter,
            IIniFile iniFile,
            IExpressionResolutionManager expressionResolutionManager,
            string defaultSymbol,
            IAlgoOrderMonitorControl algoOrderMonitorControl)
        {
            _refreshingManager = refreshingManager;
            _enablementProvider = enablementProvider;
            _algoOrderMonitorControl = algoOrderMonitorControl;
            _tradingAccountManager = tradingAccountManager;
            _studyFactory = studyFactory;
            _orderSupervisor = new OrderSupervisor(ordPosTrkAdapter,
                ordPosTrkUtility,
                orderGraphics,
                tradingAccountManager,
                studyFactory,
                orderEntityMetadataProvider,
                cdpAdapter,
                iniFile,
                expressionResolutionManager,
                defaultSymbol);
            _dataSource = new AlgoOrderMonitorDataSource(_orderSupervisor, orderEntityMetadataProvider);
            _titleProvider = new TitleProvider(_dataSource, _orderSupervisor, tradingAccountManager);
            _icViewLauncher = new IcViewLauncher(studyFactory, aoObjectsFactory);

            // The filter editor starts disabled; onCanRequestOrderCollectionChanged turns it on
            // once the supervisor reports it can request orders.
            _algoOrderMonitorControl.EnableOrderFilter(false);
            _algoOrderMonitorControl.AttachDataSource(_dataSource);
            // Seeds the control's filter editor with the supervisor's current filter so both start
            // from the same values.
            OrderFilterData orderFilterData = _orderSupervisor.GetOrderFilterData();
            _algoOrderMonitorControl.SetFilterData(orderFilterData);
        }

        /// <summary>
        /// Call once after construction. Each call adds every handler again, because C# events keep
        /// duplicate subscriptions, so a second call would run each handler twice per event.
        /// </summary>
        public void Start()
        {
            try
            {
                Log.Info("[AlgoOrderMonitorController.Start] Start."
                );
                // Handlers are attached before _orderSupervisor.Start, so any event the supervisor
                // raises while starting already reaches this controller.
                _refreshingManager.RefreshFinished += onRefreshFinished;
                _enablementProvider.EnablementChanged += onEnablementChanged;

                _orderSupervisor.OrderCollectionChanged += onOrderCollectionChanged;
                _orderSupervisor.OrderSymbolsChanged += onOrderSymbolsChanged;
                _orderSupervisor.CanRequestOrderCollectionChanged += onCanRequestOrderCollectionChanged;
                _orderSupervisor.AccountCollectionChanged += onAccountCollectionChanged;
                _algoOrderMonitorControl.AddColumnDialogOpeningRequested += onAddColumnDialogOpeningRequested;
                _algoOrderMonitorControl.ChartOpeningForTcaColumnRequested += onChartOpeningForTcaColumnRequested;
                _algoOrderMonitorControl.ChartOpeningForAllTcaColumnsRequested +=
                    onChartOpeningForAllTcaColumnsRequested;
                _algoOrderMonitorControl.ClientOrderIdToClipboardCopyingRequested +=
                    onClientOrderIdToClipboardCopyingRequested;
                _algoOrderMonitorControl.GatewayAccountIdToClipboardCopyingRequested +=
                    onGatewayAccountIdToClipboardCopyingRequested;
                _algoOrderMonitorControl.ColumnRemovalRequested += onColumnRemovalRequested;
                _algoOrderMonitorControl.FocusedRowChanged += onFocusedRowChanged;
                _algoOrderMonitorControl.FilterDataChanged += onFilterDataChanged;
                _algoOrderMonitorControl.RowDraggingStarted += onRowDraggingStarted;
                _algoOrderMonitorControl.VisibleRowsChanged += onVisibleRowsChanged;
                _algoOrderMonitorControl.ColumnSortingDataChanged += onColumnSortingDataChanged;
                _algoOrderMonitorControl.LayoutChanged += onLayoutChanged;
                _algoOrderMonitorControl.ExpandCollapseRowStateChanged += onExpandCollapseRowStateChanged;
                _titleProvider.TitleDataChanged += onTitleDataChanged;

                // Started only after all subscriptions are in place; the calls below then read the
                // started supervisor's state.
                _orderSupervisor.Start();

                // Called directly because the supervisor may already allow requests without
                // raising a change event. When it does, this enables the filter and sends a
                // request for visible rows plus five.
                onCanRequestOrderCollectionChanged();

                // With no parent orders held yet, this sends a request of its own, again sized
                // from the visible rows.
                requestMoreOrdersIfNeeded();

                Log.Info("[AlgoOrderMonitorController.Start] Finish."
                );
            }
            catch (System.Exception e)
            {
                // Logged and rethrown, so the host sees the failure and the controller may be left
                // partly subscribed.
                Log.Error(e, "[AlgoOrderMonitorController.Start] Error occurred."
                );
                throw;
            }
        }

        /// <summary>
        /// Adds twelve columns through AddColumns, so any column type not enabled is skipped and
        /// logged there, and ColumnsChanged fires once for the whole set.
        /// </summary>
        public void SetupDefaultLayout()
        {
            var defaultColumns = new List<ColumnTypeId>
            {
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.GatewayOrderId),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Account),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Symbol),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Side),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Type),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Size),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.RemainingSize),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Status),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.Duration),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.PlaceTime),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.LastFillTime),
                ColumnTypeId.CreateOrderColumnId(OrderEntityType.AlgoStrategy),
            };

            AddColumns(defaultColumns);
            Log.Info("[AlgoOrderMonitorController.SetupDefaultLayout] Finish."
                );
        }

        /// <summary>
        /// Builds one ColumnData per order entity the supervisor holds, in the supervisor's order,
        /// each with a null second argument and an empty string.
        /// </summary>
        public IEnumerable<ColumnData> GetColumns()
        {
            try
            {
                // ToList forces the projection inside the try, so errors from the supervisor are
                // logged here rather than surfacing later during enumeration by the caller.
                return
                    _orderSupervisor.GetOrderEntityIds()
                        .Select(
                            orderEntityId =>
                                new ColumnData(_orderSupervisor.GetOrderEntityTypeId(orderEntityId), null,
                                    string.Empty)).ToList();
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.GetColumns] Error occurred."
                );
                throw;
            }
        }

        /// <summary>
        /// Column types that enablement does not allow are skipped with an error log, not an
        /// exception. Synchronization and ColumnsChanged run once after the whole batch, even when
        /// every column was skipped.
        /// </summary>
        public void AddColumns(IEnumerable<ColumnTypeId> columns)
        {
            try
            {
                var columnsList = new StringBuilder();
                foreach (var columnTypeId in columns)
                {
                    if (!isOrderEntityTypeIdEnabled(columnTypeId))
                    {
                        Log.Error("[AlgoOrderMonitorController.AddColumns] Column is not enabled and shall not be added. columnTypeId: {0}.", columnTypeId);
                        continue;
                    }
                    _orderSupervisor.AddOrderEntity(columnTypeId);
                    // Builds the log text from column keys, for example "Symbol; Side; " for two
                    // added columns.
                    columnsList.Append(columnTypeId.GetColumnKey<OrderEntityType>() + "; ");
                }

                // Synchronized before ColumnsChanged is raised, so listeners that read GetColumns
                // or the grid see the new columns.
                synchronize();
                onColumnsChanged();
                Log.Info("[AlgoOrderMonitorController.AddColumns] Added {0}.",
                    columnsList.ToString());
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.AddColumns] Error occurred."
                );
                throw;
            }
        }

        /// <summary>
        /// Returns null when no row has focus. Otherwise getOrder throws if the focused row has no
        /// order id or the supervisor has no state for it, and that error is logged and rethrown.
        /// </summary>
        public IOrderState GetFocusedOrderState()
        {
            try
            {
                var focusedRowIndex = _algoOrderMonitorControl.GetFocusedRowIndex();
                if (focusedRowIndex == null)
                {
                    return null;
                }

                return getOrder(focusedRowIndex.Value);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.GetFocusedOrderState] Error occurred."
                );
                throw;
            }
        }

        /// <summary>
        /// Narrows the filter to a single account. It does nothing when the supervisor cannot
        /// request orders or the account manager returns AccountData.Empty for the id. Errors are
        /// logged but not rethrown, unlike the other public methods.
        /// </summary>
        public void SetGatewayAccountId(int gatewayAccountId)
        {
            try
            {
                if (!_orderSupervisor.CanRequestOrderCollection ||
                    AccountData.Empty.Equals(_tradingAccountManager.GetAccount(new AccountId(gatewayAccountId))))
                {
                    return;
                }

                var accountId = new AccountId(gatewayAccountId);
                OrderFilterData oldOrderFilterData = _orderSupervisor.GetOrderFilterData();
                // Keeps symbol, start date, end date and status from the current filter and
                // replaces only the account collection.
                var newOrderFilterData = new OrderFilterData(AccountCollection.FromAccount(accountId),
                    oldOrderFilterData.Symbol, oldOrderFilterData.StartDate, oldOrderFilterData.EndDate,
                    oldOrderFilterData.OrderStatus);
                // An unchanged filter sends no request and leaves the title as it is.
                if (newOrderFilterData.Equals(oldOrderFilterData))
                {
                    return;
                }

                _algoOrderMonitorControl.SetFilterData(newOrderFilterData);
                _orderSupervisor.SetOrderFilterData(newOrderFilterData);
                // Passing 0 sizes the request from the visible rows alone, because orders loaded
                // for the previous account no longer match. For example, 20 visible rows gives a
                // request for 25.
                var orderCountToRequest = getOrderCountToRequest(0);
                _orderSupervisor.RequestOrderCollection(orderCountToRequest);
                _titleProvider.Refresh();

                Log.Info("[AlgoOrderMonitorController.SetGatewayAccountId] gateway account id: {0}.", gatewayAccountId);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.SetGatewayAccountId] Error occurred."
                );
            }
        }

        /// <summary>
        /// Raised only when focus lands on a row, never when focus moves to no row.
        /// </summary>
        public event EventHandler<EventArgs> FocusedOrderChanged;
        /// <summary>
        /// Raised on every layout change and on filter changes that differ from the previous
        /// filter. The host can use it to know that Serialize would produce different data.
        /// </summary>
        public event EventHandler<EventArgs> SerializationDataChanged;
        public event EventHandler<EventArgs> AddColumnDialogOpeningRequested;
        public event EventHandler<EventArgs> ColumnsChanged;
        /// <summary>
        /// Carries the order state behind the row the user started to drag.
        /// </summary>
        public event EventHandler<DataEventArgs<IOrderState>> OrderDraggingStarted;
        public event EventHandler<DataEventArgs<TitleData>> TitleChanged;

        #region IArchiveSerializable Members

        /// <summary>
        /// Writes the version byte, then supervisor state, then control state, in the order
        /// deserializeVersion0 reads them back.
        /// </summary>
        public void Serialize(IBitWriter archive)
        {
            try
            {
                Log.Info("[AlgoOrderMonitorController.Serialize] Start. Version: {0}.", SERIALIZATION_VERSION);
                ExceptionUtility.EnsureArgumentNotNull(archive, "archive");
                archive.WriteByte(SERIALIZATION_VERSION);
                serializeRecentVersion(archive);
                Log.Info("[AlgoOrderMonitorController.Serialize] Finish."
                );
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.Serialize] Error occurred."
                );
                throw;
            }
        }

        /// <summary>
        /// After restoring, this re-derives sorting, drops disabled columns, synchronizes, and
        /// pushes the restored filter into the control. It does not raise ColumnsChanged.
        /// </summary>
        public void Deserialize(IBitReader archive)
        {
            try
            {
                ExceptionUtility.EnsureArgumentNotNull(archive, "archive");
                byte serializationVersion = archive.ReadByte();
                Log.Info("[AlgoOrderMonitorController.Deserialize] Start. Version: {0}.",
                    serializationVersion);

                // Only version 0 is readable; any other byte throws, and the error is logged and
                // rethrown.
                if (serializationVersion == SERIALIZATION_VERSION)
                {
                    deserializeVersion0(archive);
                }
                else
                {
                    throw ExceptionUtility.Create("Not supported serialization version {0}.",
                        serializationVersion);
                }

                // The data source's sorting direction is not serialized with it, so it is rebuilt
                // from the control's restored sort. When there is no sorting data it becomes
                // Undefined.
                ColumnSortingData columnSortingData = _algoOrderMonitorControl.GetColumnSortingData();
                SortingDirection sortingDirection = columnSortingData == null
                    ? SortingDirection.Undefined
                    : columnSortingData.ColumnSortingDirection;
                _dataSource.SetSortingDirection(sortingDirection);
                // Restored state may name column types that enablement no longer allows. They are
                // removed before synchronize so the grid never shows them.
                removeNotEnabledOrderEntities();
                synchronize();
                // Takes the filter restored into the supervisor and shows it in the control's
                // filter editor.
                OrderFilterData orderFilterData = _orderSupervisor.GetOrderFilterData();
                _algoOrderMonitorControl.SetFilterData(orderFilterData);
                Log.Info("[AlgoOrderMonitorController.Deserialize] Finish."
                );
            }
            catch (System.Exception e)
            {
                Log.Error(e, "[AlgoOrderMonitorController.Deserialize] Error occurred."
                );
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Detaches every handler Start attached and disposes the supervisor and data source, which
        /// this class created. Removing a handler that was never added has no effect in C#, so
        /// calling this without Start is harmless.
        /// </summary>
        public void Dispose()
        {
            _refreshingManager.RefreshFinished -= onRefreshFinished;
            _enablementProvider.EnablementChanged -= onEnablementChanged;

            _orderSupervisor.OrderCollectionChanged -= onOrderCollectionChanged;
            _orderSupervisor.OrderSymbolsChanged -= onOrderSymbolsChanged;
            _orderSupervisor.CanRequestOrderCollectionChanged -= onCanRequestOrderCollectionChanged;
            _orderSupervisor.AccountCollectionChanged -= onAccountCollectionChanged;
            // The supervisor's handlers are removed first, so nothing it raises while disposing
            // reaches this controller.
            _orderSupervisor.Dispose();

            _algoOrderMonitorControl.AddColumnDialogOpeningRequested -= onAddColumnDialogOpeningRequested;
            _algoOrderMonitorControl.ChartOpeningForTcaColumnRequested -= onChartOpeningForTcaColumnRequested;
            _algoOrderMonitorControl.ChartOpeningForAllTcaColumnsRequested -= onChartOpeningForAllTcaColumnsRequested;
            _algoOrderMonitorControl.ClientOrderIdToClipboardCopyingRequested -=
                onClientOrderIdToClipboardCopyingRequested;
            _algoOrderMonitorControl.GatewayAccountIdToClipboardCopyingRequested -=
                onGatewayAccountIdToClipboardCopyingRequested;
            _algoOrderMonitorControl.ColumnRemovalRequested -= onColumnRemovalRequested;
            _algoOrderMonitorControl.FocusedRowChanged -= onFocusedRowChanged;
            _algoOrderMonitorControl.FilterDataChanged -= onFilterDataChanged;
            _algoOrderMonitorControl.RowDraggingStarted -= onRowDraggingStarted;
            _algoOrderMonitorControl.VisibleRowsChanged -= onVisibleRowsChanged;
            _algoOrderMonitorControl.ColumnSortingDataChanged -= onColumnSortingDataChanged;
            _algoOrderMonitorControl.LayoutChanged -= onLayoutChanged;
            _algoOrderMonitorControl.ExpandCollapseRowStateChanged -= onExpandCollapseRowStateChanged;
            _titleProvider.TitleDataChanged -= onTitleDataChanged;

            // Disposed last, after the control's handlers are detached, so no control event can
            // reach a disposed data source through this class.
            _dataSource.Dispose();

            Log.Info("[AlgoOrderMonitorController.Dispose] Finish."
            );
        }

        /// <summary>
        /// Rebuilds the data source first so the control synchronizes against updated rows and
        /// columns. The finally block always ends the data update, so a failing synchronization
        /// never leaves the control stuck in update mode.
        /// </summary>
        private void synchronize()
        {
            try
            {
                _algoOrderMonitorControl.BeginDataUpdate();
                _dataSource.Synchronize();
                _algoOrderMonitorControl.Synchronize();
            }
            finally
            {
                _algoOrderMonitorControl.EndDataUpdate();
            }
        }

        /// <summary>
        /// Paging step that counts only parent orders. It requests when nothing is loaded or the
        /// grid's last row is visible. For example, 40 parent orders, 25 visible rows and a visible
        /// last row give a request for max(25, 40) + 5 = 45.
        /// </summary>
        private void requestMoreOrdersIfNeeded()
        {
            int parentOrdersCount = _orderSupervisor.GetParentOrderIds().Count();
            // onOrderCollectionChanged re-runs this check after every order change, so while the
            // last row stays visible each change asks for five more orders than the larger of the
            // two counts.
            if (parentOrdersCount == 0 || _algoOrderMonitorControl.IsLastRowVisible)
            {
                int orderCountToRequest = getOrderCountToRequest(parentOrdersCount);
                _orderSupervisor.RequestOrderCollection(orderCountToRequest);
            }
        }

        /// <summary>
        /// Returns the larger of the visible row count and currentOrderCount, plus five. With 20
        /// visible rows, 0 gives 25 and 30 gives 35. Callers pass 0 whenever the loaded orders are
        /// being replaced.
        /// </summary>
        private int getOrderCountToRequest(int currentOrderCount)
        {
            const int
                ORDERS_TO_REQUEST_ADDITIONAL_COUNT = 5;

            int visibleRowsCount = _algoOrderMonitorControl.GetVisibleRowsCount();
            return Math.Max(visibleRowsCount, currentOrderCount) + ORDERS_TO_REQUEST_ADDITIONAL_COUNT;
        }

        /// <summary>
        /// Redraws the data source, control and title on each refresh cycle. It has no try/catch,
        /// so exceptions go back to the refreshing manager.
        /// </summary>
        private void onRefreshFinished(object sender, EventArgs e)
        {
            _dataSource.Refresh();
            _algoOrderMonitorControl.Refresh();
            _titleProvider.Refresh();
        }

        /// <summary>
        /// Resynchronizes the grid, then checks whether more orders are needed. Errors are logged
        /// and not propagated to the supervisor.
        /// </summary>
        private void onOrderCollectionChanged(object sender, EventArgs e)
        {
            try
            {
                synchronize();
                requestMoreOrdersIfNeeded();
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onOrderCollectionChanged] Error occurred."
                );
            }
        }

        /// <summary>
        /// Copies the supervisor's current order symbols into the control on each symbol change.
        /// </summary>
        private void onOrderSymbolsChanged(object sender, EventArgs e)
        {
            _algoOrderMonitorControl.SetSymbols(_orderSupervisor.GetOrderSymbols());
        }

        /// <summary>
        /// Event adapter for the parameterless overload, which Start also calls directly.
        /// </summary>
        private void onCanRequestOrderCollectionChanged(object sender, EventArgs e)
        {
            onCanRequestOrderCollectionChanged();
        }

        /// <summary>
        /// Enables or disables the filter editor to match CanRequestOrderCollection and refreshes
        /// the title in both cases. Only when requests are allowed does it push the filter into the
        /// control and request orders.
        /// </summary>
        private void onCanRequestOrderCollectionChanged()
        {
            _algoOrderMonitorControl.EnableOrderFilter(_orderSupervisor.CanRequestOrderCollection);
            _titleProvider.Refresh();

            if (!_orderSupervisor.CanRequestOrderCollection)
            {
                return;
            }

            OrderFilterData newOrderFilterData = _orderSupervisor.GetOrderFilterData();
            _algoOrderMonitorControl.SetFilterData(newOrderFilterData);
            // ensures that data will be requested even if order filter data has not been changed
            _orderSupervisor.RequestOrderCollection(getOrderCountToRequest(0));
        }

        /// <summary>
        /// Mirrors the supervisor's filter into the control and refreshes the title, but only while
        /// requests are allowed. It sends no order request.
        /// </summary>
        private void onAccountCollectionChanged(object sender, EventArgs e)
        {
            if (_orderSupervisor.CanRequestOrderCollection)
            {
                _algoOrderMonitorControl.SetFilterData(_orderSupervisor.GetOrderFilterData());
                _titleProvider.Refresh();
            }
        }

        /// <summary>
        /// Forwards the control's arguments unchanged, with this controller as sender.
        /// </summary>
        private void onAddColumnDialogOpeningRequested(object sender, EventArgs e)
        {
            EventsHelper.InvokeEventHandler(AddColumnDialogOpeningRequested, this, e);
        }

        /// <summary>
        /// Opens a chart for one TCA cell. Clicks on columns the data source cannot chart return
        /// silently without logging an error.
        /// </summary>
        private void onChartOpeningForTcaColumnRequested(object sender,
            ChartOpeningForTcaColumnRequestedEventArgs e)
        {
            try
            {
                Log.Info("[AlgoOrderMonitorController.onChartOpeningForTcaColumnRequested] Start."
                );
                if (!_dataSource.IsTcaColumnConvertableToChart(e.DataSourceColumnIndex))
                {
                    return;
                }

                OrderId orderId = _dataSource.GetOrderId(e.DataSourceRowIndex);
                OrderEntityId orderEntityId = _dataSource.GetOrderEntityId(e.DataSourceColumnIndex);
                // Throws when either index resolves to no id; the catch below logs it, and no
                // chart opens.
                ExceptionUtility.Verify(orderId != null && orderEntityId != null,
                    "Invalid column and/or row indices. DataSourceRowIndex: {0}. DataSourceColumnIndex: {1}.",
                    e.DataSourceRowIndex, e.DataSourceColumnIndex);

                IOrderState orderState = _orderSupervisor.GetOrderState(orderId);
                IStudyManager studyManager = createStudyManagerForChartView(orderState,
                    new[] { orderEntityId });
                // The same OrderEntityType becomes the TCA study's Tag in
                // createStudyManagerForChartView, so this value matches the tag of the study just
                // added.
                OrderEntityType studyTag =
                    _orderSupervisor.GetOrderEntityTypeId(orderEntityId).GetColumnKey<OrderEntityType>();
                _icViewLauncher.LaunchChartView(studyManager, studyTag, true);
                Log.Info(
                    "[AlgoOrderMonitorController.onChartOpeningForTcaColumnRequested] Finish. ClientOrderId: {0}. studyTag: {1}.",
                    orderState.Id.ClientOrderId, studyTag);
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onChartOpeningForTcaColumnRequested] Error occurred."
                );
            }
        }

        /// <summary>
        /// Charts every chartable TCA column for one row. When none is chartable, the list is empty
        /// and the chart holds only the root bar study.
        /// </summary>
        private void onChartOpeningForAllTcaColumnsRequested(object sender,
            ChartOpeningForAllTcaColumnsRequestedEventArgs e)
        {
            try
            {
                Log.Info(
                    "[AlgoOrderMonitorController.onChartOpeningForAllTcaColumnsRequested] Start."
                );
                OrderId orderId = _dataSource.GetOrderId(e.DataSourceRowIndex);
                // Throws when the row index maps to no order; the catch logs it together with the
                // index.
                ExceptionUtility.EnsureNotNull(orderId, "orderId");
                IOrderState orderState = _orderSupervisor.GetOrderState(orderId);
                var tcaOrderEntityIds = new List<OrderEntityId>();
                for (int dataSourceColumnIndex = 0;
                    dataSourceColumnIndex < _dataSource.Columns.Count();
                    dataSourceColumnIndex++)
                {
                    if (_dataSource.IsTcaColumnConvertableToChart(dataSourceColumnIndex))
                    {
                        tcaOrderEntityIds.Add(_dataSource.GetOrderEntityId(dataSourceColumnIndex));
                    }
                }

                IStudyManager studyManager = createStudyManagerForChartView(orderState, tcaOrderEntityIds);
                // Throws if the factory returned null, before LaunchChartView is called.
                ExceptionUtility.EnsureNotNull(studyManager, "studyManager");
                _icViewLauncher.LaunchChartView(studyManager, true);
                Log.Info(
                    "[AlgoOrderMonitorController.onChartOpeningForAllTcaColumnsRequested] Finish. ClientOrderId: {0}.",
                    orderState.Id.ClientOrderId);
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onChartOpeningForAllTcaColumnsRequested] Error occurred. DataSourceRowIndex: {0}.",
                    e.DataSourceRowIndex);
            }
        }

        /// <summary>
        /// Builds a 5-minute bar chart on the order's symbol, with no continuation and
        /// recalculation on every tick, and tags its root study "ROOT_STUDY". It then adds one TCA
        /// study per entity id as a child of the root, in input order.
        /// </summary>
        private IStudyManager createStudyManagerForChartView(IOrderState orderState,
            IEnumerable<OrderEntityId> orderEntityIds)
        {
            IStudyEngineObjectObserverRegister<IStudyCurve> curveObserverRegister =
                _studyFactory.CreateStudyEngineObjectObserverRegister<IStudyCurve>();

            var timeSeriesSpecification = new TimeSeriesSpecification();
            timeSeriesSpecification.TimeInterval = TimeInterval.Minutely(5);
            timeSeriesSpecification.Continuation = Continuation.NoContinuation();
            timeSeriesSpecification.RecalculationMode = RecalculationMode.EveryTick();
            IBarBuildSpecification barSpecification =
                _studyFactory.CreateBarBuildSpecification(timeSeriesSpecification);

            IChartSpecification chartSpecification = _studyFactory.CreateChartSpecification(
                StudyTypeId.BarStudyTypeId,
                barSpecification,
                orderState.Symbol);

            IStudyManager studyManager = _studyFactory.CreateStudyManager(chartSpecification,
                orderState.Symbol, curveObserverRegister);
            // Gives the root a tag distinct from the OrderEntityType tags set on the child TCA
            // studies.
            studyManager.RootStudy.Tag = "ROOT_STUDY";

            foreach (OrderEntityId orderEntityId in orderEntityIds)
            {
                // The supervisor maps each order entity to the study type that computes it.
                Guid tcaStudyTypeId = _orderSupervisor.GetTcaStudyTypeId(orderEntityId);
                IStudy tcaStudy = studyManager.AddStudy(studyManager.RootStudy, tcaStudyTypeId);
                OrderEntityType orderEntityType =
                    _orderSupervisor.GetOrderEntityTypeId(orderEntityId).GetColumnKey<OrderEntityType>();
                tcaStudy.Tag = orderEntityType;
                // Parameters are set after the study is added to the manager, because the study
                // object comes from AddStudy.
                setStudyParameters(tcaStudy, orderState, orderEntityType);
            }

            return studyManager;
        }

        /// <summary>
        /// Edits a parameter snapshot, so nothing changes until ApplyParameters at the end. Every
        /// study gets the order's client order id and its gateway account id as text.
        /// </summary>
        private static void setStudyParameters(IStudy study, IOrderState orderState,
            OrderEntityType orderEntityType)
        {
            var parameters = study.GetParametersSnapshot();
            parameters["PlaceOrderGuid"].Value = orderState.Id.ClientOrderId;
            parameters["GWAccountId"].Value = orderState.AccountId.GatewayAccountId.ToString();

            // The five fill-related study types get AccumulateFills "0"; all other types keep
            // their default for this parameter.
            if (study.TypeId == StudyTypeId.OrderFillsStudyTypeId ||
                study.TypeId == StudyTypeId.OrderFillQtyStudyTypeId ||
                study.TypeId == StudyTypeId.AggressiveFillQtyStudyTypeId ||
                study.TypeId == StudyTypeId.PassiveFillQtyStudyTypeId ||
                study.TypeId == StudyTypeId.OrderAverageFillPriceStudyTypeId)
            {
                parameters["AccumulateFills"].Value = "0";
            }

            // A TCA metric study is told which metric to compute by the entity type name. Every
            // other study type instead gets DropOnCompletion "1".
            if (study.TypeId == StudyTypeId.TcaMetricStudyTypeId)
            {
                parameters["TCAMetric"].Value = orderEntityType.OrderEntityTypeName;
            }
            else
            {
                parameters["DropOnCompletion"].Value = "1";
            }

            study.ApplyParameters(parameters);
        }

        /// <summary>
        /// Copies the row's client order id. Passing true to SetDataObject keeps the text on the
        /// clipboard after the application exits. Clipboard calls need an STA thread.
        /// </summary>
        private void onClientOrderIdToClipboardCopyingRequested(object sender,
            ClientOrderIdToClipboardCopyingRequestedEventArgs e)
        {
            try
            {
                Log.Info(
                    "[AlgoOrderMonitorController.onClientOrderIdToClipboardCopyingRequested] Start."
                );
                // getOrder throws for a row without an order; the catch logs it with the row
                // index.
                IOrderState orderState = getOrder(e.DataSourceRowIndex);
                System.Windows.Forms.Clipboard.SetDataObject(orderState.Id.ClientOrderId, true);
                Log.Info(
                    "[AlgoOrderMonitorController.onClientOrderIdToClipboardCopyingRequested] Finish. ClientOrderId: {0}.",
                    orderState.Id.ClientOrderId);
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onClientOrderIdToClipboardCopyingRequested] Error occurred. DataSourceRowIndex: {0}.",
                    e.DataSourceRowIndex);
            }
        }

        /// <summary>
        /// Copies the row's gateway account id as decimal text. The finish log records the client
        /// order id to identify the row.
        /// </summary>
        private void onGatewayAccountIdToClipboardCopyingRequested(object sender,
            GatewayAccountIdToClipboardCopyingRequestedEventArgs e)
        {
            try
            {
                Log.Info(
                    "[AlgoOrderMonitorController.onGatewayAccountIdToClipboardCopyingRequested] Start."
                );
                IOrderState orderState = getOrder(e.DataSourceRowIndex);
                System.Windows.Forms.Clipboard.SetDataObject(
                    orderState.AccountId.GatewayAccountId.ToString(), true);
                Log.Info(
                    "[AlgoOrderMonitorController.onGatewayAccountIdToClipboardCopyingRequested] Finish. ClientOrderId: {0}.",
                    orderState.Id.ClientOrderId);
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onGatewayAccountIdToClipboardCopyingRequested] Error occurred. DataSourceRowIndex: {0}.",
                    e.DataSourceRowIndex);
            }
        }

        /// <summary>
        /// e.Data is the data-source column index. The entity type is read before removal so it can
        /// still be logged after the entity is gone.
        /// </summary>
        private void onColumnRemovalRequested(object sender, DataEventArgs<int> e)
        {
            try
            {
                OrderEntityId orderEntityId = _dataSource.GetOrderEntityId(e.Data);
                OrderEntityType orderEntityType =
                    _orderSupervisor.GetOrderEntityTypeId(orderEntityId).GetColumnKey<OrderEntityType>();
                _orderSupervisor.RemoveOrderEntity(orderEntityId);
                synchronize();
                // Raised after synchronize, so listeners see the grid without the removed column.
                onColumnsChanged();
                Log.Info("[AlgoOrderMonitorController.onColumnRemovalRequested] Removed {0}.",
                    orderEntityType);
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onColumnRemovalRequested] Error occurred. DataSourceColumnndex: {0}.",
                    e.Data);
            }
        }

        /// <summary>
        /// Focus moving to no row raises nothing, so handlers of FocusedOrderChanged see a focused
        /// row at the time they are called.
        /// </summary>
        private void onFocusedRowChanged(object sender, EventArgs e)
        {
            if (_algoOrderMonitorControl.GetFocusedRowIndex() == null)
            {
                return;
            }

            EventsHelper.InvokeEventHandler(FocusedOrderChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Both locals are declared before the try so the catch can log them. Int32.MinValue marks
        /// that the request count was never computed.
        /// </summary>
        private void onFilterDataChanged(object sender, EventArgs e)
        {
            OrderFilterData orderFilterData = null;
            int orderCountToRequest = Int32.MinValue;
            try
            {
                orderFilterData = _algoOrderMonitorControl.GetFilterData();
                OrderFilterData prevOrderFilterData = _orderSupervisor.GetOrderFilterData();
                // The filter is applied and orders are re-requested even when the filter is
                // unchanged. Only the serialization notification depends on a difference.
                _orderSupervisor.SetOrderFilterData(orderFilterData);
                // Passing 0 replaces the loaded orders with visible rows plus five under the new
                // filter.
                orderCountToRequest = getOrderCountToRequest(0);
                _orderSupervisor.RequestOrderCollection(orderCountToRequest);
                _titleProvider.Refresh();

                if (!orderFilterData.Equals(prevOrderFilterData))
                {
                    EventsHelper.InvokeEventHandler(SerializationDataChanged, this, EventArgs.Empty);
                }
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onFilterDataChanged] Error occurred. orderFilterData: {0}. orderCountToRequest: {1}.",
                    orderFilterData == null ? "null" : orderFilterData.ToString(), orderCountToRequest
                );
            }
        }

        /// <summary>
        /// Resolves the dragged row to its order state and hands it to the host through
        /// OrderDraggingStarted. Failures are logged and no event is raised.
        /// </summary>
        private void onRowDraggingStarted(object sender, RowDraggingStartedEventArgs e)
        {
            try
            {
                IOrderState orderState = getOrder(e.DataSourceRowIndex);
                EventsHelper.InvokeEventHandler(OrderDraggingStarted, this,
                    new DataEventArgs<IOrderState>(orderState));
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onRowDraggingStarted] Error occurred. DataSourceRowIndex: {0}.",
                    e.DataSourceRowIndex
                );
            }
        }

        /// <summary>
        /// Translates the grid's sort into supervisor sorting and re-requests orders. Null sorting
        /// data changes nothing.
        /// </summary>
        private void onColumnSortingDataChanged(object sender, EventArgs e)
        {
            ColumnSortingData columnSortingData = null;
            try
            {
                columnSortingData = _algoOrderMonitorControl.GetColumnSortingData();
                if (columnSortingData == null)
                {
                    return;
                }

                // getSortingCriterion throws for column types outside the eight it maps, and
                // getSortingOrder throws for Undefined. Both run before any state changes, so a
                // failure leaves the data source and supervisor on their previous sort.
                var newOrderSortingData = new OrderSortingData(
                    getSortingCriterion(columnSortingData.DataSourceColumnIndex),
                    getSortingOrder(columnSortingData.ColumnSortingDirection));
                // The data source direction is set from the grid, while the supervisor gets the
                // translated SortingOrder. Deserialize keeps the data source in line with the same
                // value.
                _dataSource.SetSortingDirection(columnSortingData.ColumnSortingDirection);
                _orderSupervisor.SetOrderSortingData(newOrderSortingData);
                // Passing 0 reloads from the top under the new order.
                _orderSupervisor.RequestOrderCollection(getOrderCountToRequest(0));
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onSortedBandChanged] Error occurred. SortedColumnData: {0}.",
                    columnSortingData);
            }
        }

        /// <summary>
        /// Scrolling or resizing can reveal the last row, so the paging check runs here too.
        /// </summary>
        private void onVisibleRowsChanged(object sender, EventArgs e)
        {
            try
            {
                requestMoreOrdersIfNeeded();
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onVisibleRowsChanged] Error occurred."
                );
            }
        }

        /// <summary>
        /// Layout changes are not applied here; they only tell the host that serialized data
        /// differs.
        /// </summary>
        private void onLayoutChanged(object sender, EventArgs e)
        {
            EventsHelper.InvokeEventHandler(SerializationDataChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Updates the data source first, then releases the child orders of a collapsed row or
        /// requests them for an expanded row. The cast requires the concrete AlgoOrderMonitorRow;
        /// any other row type throws and is logged.
        /// </summary>
        private void onExpandCollapseRowStateChanged(object sender, DataEventArgs<IAlgoOrderMonitorRow> e)
        {
            try
            {
                _dataSource.ChangeExpandCollapseState(e.Data);

                var tableRow = (AlgoOrderMonitorRow)e.Data;
                if (e.Data.IsCollapsed)
                {
                    _orderSupervisor.ReleaseChildOrdersCollection(tableRow.OrderId);
                }
                else
                {
                    _orderSupervisor.RequestChildOrdersCollection(tableRow.OrderId);
                }
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onExpandCollapseRowStateChanged] Error occurred."
                );
            }
        }

        /// <summary>
        /// Re-raises the title provider's arguments unchanged, with this controller as sender.
        /// </summary>
        private void onTitleDataChanged(object sender, DataEventArgs<TitleData> e)
        {
            EventsHelper.InvokeEventHandler(TitleChanged, this, e);
        }

        /// <summary>
        /// Only removes columns whose type became disabled, and synchronizes and raises
        /// ColumnsChanged only when one was removed. Newly enabled types are not added back.
        /// </summary>
        private void onEnablementChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                if (removeNotEnabledOrderEntities())
                {
                    synchronize();
                    onColumnsChanged();
                }
                Log.Info(
                    "[AlgoOrderMonitorController.onEnablementChanged] Finish." 
                );
            }
            catch (System.Exception exception)
            {
                Log.Error(exception,
                    "[AlgoOrderMonitorController.onEnablementChanged] Error occurred."
                );
            }
        }

        private void onColumnsChanged()
        {
            EventsHelper.InvokeEventHandler(ColumnsChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared by the row-based handlers. It throws when the row has no order id or the
        /// supervisor has no state for it, so callers never receive null.
        /// </summary>
        private IOrderState getOrder(int dataSourceRowIndex)
        {
            OrderId orderId = _dataSource.GetOrderId(dataSourceRowIndex);
            ExceptionUtility.EnsureNotNull(orderId, "orderId");
            IOrderState orderState = _orderSupervisor.GetOrderState(orderId);
            ExceptionUtility.EnsureNotNull(orderState, "order");
            return orderState;
        }

        /// <summary>
        /// Maps the grid direction to the supervisor's order. Undefined and any other value throw,
        /// which onColumnSortingDataChanged catches and logs.
        /// </summary>
        private SortingOrder getSortingOrder(SortingDirection columnSortingDirection)
        {
            switch (columnSortingDirection)
            {
                case SortingDirection.Ascending:
                    return SortingOrder.Ascending;
                case SortingDirection.Descending:
                    return SortingOrder.Descending;
                default:
                    throw ExceptionUtility.Create("Unsupported sorting direction: {0}.",
                        columnSortingDirection);
            }
        }

        private SortingCriterion getSortingCriterion(int dataSourceColumnIndex)
        {
            OrderEntityId orderEntityId = _dataSource.GetOrderEntityId(dataSourceColumnIndex);
            OrderEntityType orderEntityType =
                _orderSupervisor.GetOrderEntityTypeId(orderEntityId).GetColumnKey<OrderEntityType>();
            return getSortingCriterionByOrderEntityType(orderEntityType);
        }

        /// <summary>
        /// Supports eight types: Account, Symbol, PlaceTime, Status, Type, Side, Size and
        /// LastFillTime. Other types, including default columns such as GatewayOrderId,
        /// RemainingSize, Duration and AlgoStrategy, throw.
        /// </summary>
        private static SortingCriterion getSortingCriterionByOrderEntityType(
            OrderEntityType orderEntityType)
        {
            if (orderEntityType == OrderEntityType.Account)
            {
                return SortingCriterion.Account;
            }
            if (orderEntityType == OrderEntityType.Symbol)
            {
                return SortingCriterion.Symbol;
            }
            if (orderEntityType == OrderEntityType.PlaceTime)
            {
                return SortingCriterion.PlaceTime;
            }
            if (orderEntityType == OrderEntityType.Status)
            {
                return SortingCriterion.Status;
            }
            if (orderEntityType == OrderEntityType.Type)
            {
                return SortingCriterion.Type;
            }
            if (orderEntityType == OrderEntityType.Side)
            {
                return SortingCriterion.Side;
            }
            if (orderEntityType == OrderEntityType.Size)
            {
                return SortingCriterion.Size;
            }
            if (orderEntityType == OrderEntityType.LastFillTime)
            {
                return SortingCriterion.LastFillTime;
            }

            throw ExceptionUtility.Create("Unsupported order entity type for sorting: {0}.",
                orderEntityType);
        }

        /// <summary>
        /// Returns true if at least one entity was removed, so callers synchronize only when
        /// something changed.
        /// </summary>
        private bool removeNotEnabledOrderEntities()
        {
            bool isAnyOrderEntityRemoved = false;
            // The ids are copied into a new list first, because RemoveOrderEntity changes the
            // supervisor's collection during the loop.
            foreach (OrderEntityId orderEntityId in new List<OrderEntityId>(_orderSupervisor.GetOrderEntityIds()))
            {
                ColumnTypeId orderEntityTypeId = _orderSupervisor.GetOrderEntityTypeId(orderEntityId);
                if (!isOrderEntityTypeIdEnabled(orderEntityTypeId))
                {
                    _orderSupervisor.RemoveOrderEntity(orderEntityId);
                    isAnyOrderEntityRemoved = true;
                }
            }
            return isAnyOrderEntityRemoved;
        }

        /// <summary>
        /// Enablement is decided per OrderEntityType taken from the column key, by
        /// AlgoOrderMonitorUtility with the injected provider.
        /// </summary>
        private bool isOrderEntityTypeIdEnabled(ColumnTypeId orderEntityTypeId)
        {
            OrderEntityType orderEntityType = orderEntityTypeId.GetColumnKey<OrderEntityType>();
            return AlgoOrderMonitorUtility.IsOrderEntityTypeEnabled(_enablementProvider, orderEntityType);
        }

        /// <summary>
        /// The write order must match the read order in deserializeVersion0.
        /// </summary>
        private void serializeRecentVersion(IBitWriter archive)
        {
            SerializationUtils.Serialize(archive, _orderSupervisor);
            SerializationUtils.Serialize(archive, _algoOrderMonitorControl);
        }

        // ReSharper disable once InconsistentNaming
        private void deserializeVersion0(IBitReader archive)
        {
            // The data source is synchronized between the two reads, so the control's state is
            // restored against columns that already reflect the restored order entities.
            SerializationUtils.Deserialize(archive, _orderSupervisor);
            _dataSource.Synchronize();
            SerializationUtils.Deserialize(archive, _algoOrderMonitorControl);
        }
    }
}
