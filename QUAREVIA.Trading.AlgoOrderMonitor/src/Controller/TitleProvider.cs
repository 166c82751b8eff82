/*
 * Builds the title caption from the supervisor's online state and account filter and the data
 * source's pending request flag, and raises TitleDataChanged whenever a new TitleData is produced.
 * createTitleData remembers the three inputs it last used and returns the current instance while
 * they are unchanged. That lets Refresh detect no change by reference alone. The pending flag is
 * whatever the data source's last Refresh computed.
 */
using System;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data.TitleManager;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.ModelContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Controller
{
	/// <summary>
	/// The title provider snapshot.
	/// </summary>
    internal sealed class TitleProvider
    {
        private readonly AlgoOrderMonitorDataSource _dataSource;
        private readonly IOrderSupervisor _orderSupervisor;
        private readonly ITradingAccountManager _tradingAccountManager;

        private bool _lastHasDataRequestsInProgress;
        private AccountCollection _lastAccountCollection;
        /// <summary>
        /// Null before the first build, so comparing it with a real bool fails and the first
        /// Refresh always builds a title.
        /// </summary>
        private bool? _lastCanRequestOrderCollection;

		///<summary>Initializes a new instance of the TitleProvider class.
		/// </summary>
		/// <param name="dataSource">The datasource.</param>
		/// <param name="orderSupervisor">The OrderSupervisor.</param>
		/// <param name="tradingAccountManager">The trading account manager.</param>
        public TitleProvider(AlgoOrderMonitorDataSource dataSource, IOrderSupervisor orderSupervisor, ITradingAccountManager tradingAccountManager)
        {
            _dataSource = dataSource;
            _orderSupervisor = orderSupervisor;
            _tradingAccountManager = tradingAccountManager;
            // Starts as TitleData.Empty, so the first built title differs by reference and raises
            // the event.
            TitleData = TitleData.Empty;

            _lastHasDataRequestsInProgress = false;
            _lastAccountCollection = null;
            _lastCanRequestOrderCollection = null;
        }

		///<summary>Represents an event that is raised when the TitleData has been changed.
		/// </summary>
        public event EventHandler<DataEventArgs<TitleData>> TitleDataChanged;

		///<summary>Represents a created TitleData instance.
		/// </summary>
        public TitleData TitleData { get; private set; }

		///<summary>Refreshes the title data if necessary.
		/// </summary>
        public void Refresh()
        {
            TitleData newTitleData = createTitleData();
            // The current instance comes back when inputs are unchanged, so reference equality
            // means nothing to report; any new instance raises the event even if its text matches.
            if (ReferenceEquals(TitleData, newTitleData))
            {
                return; // data equals
            }

            TitleData = newTitleData;
            EventsHelper.InvokeEventHandler(TitleDataChanged, this, new DataEventArgs<TitleData>(TitleData));
        }

        private TitleData createTitleData()
        {
            bool canRequestOrderCollection = _orderSupervisor.CanRequestOrderCollection;
            AccountCollection accountCollection = _orderSupervisor.GetOrderFilterData().AccountCollection;
            if (_lastHasDataRequestsInProgress == _dataSource.HasDataRequestsInProgress
                && accountCollection.Equals(_lastAccountCollection)
                && _lastCanRequestOrderCollection == canRequestOrderCollection)
            {
                return TitleData;
            }

            // When orders cannot be requested, the offline text replaces the account description.
            string formattedCaption = canRequestOrderCollection ? formatAccounts(accountCollection) : Resources.Offline;
            if (_dataSource.HasDataRequestsInProgress)
            {
                formattedCaption += " " + Resources.TitleWorkingNote;
            }

            // Drops the leading space left when the account text is empty but the working note was
            // appended: empty plus space plus note becomes just the note.
            formattedCaption = formattedCaption.Trim();

            // Inputs are recorded only when a new title is built, for the comparison at the top.
            _lastHasDataRequestsInProgress = _dataSource.HasDataRequestsInProgress;
            _lastAccountCollection = accountCollection;
            _lastCanRequestOrderCollection = canRequestOrderCollection;

            return new TitleData(formattedCaption, formattedCaption, string.Empty, string.Empty);
        }

        private string formatAccounts(AccountCollection accountCollection)
        {
            if (accountCollection.AreAllAccounts)
            {
                return Resources.AllAccounts;
            }

            // More than one account fills the template with the count, e.g. 3 accounts give the
            // template filled with 3; exactly one shows that account's name; none logs and gives
            // empty text.
            int count = accountCollection.AccountIds.Count();
            if (count > 1)
            {
                return string.Format(Resources.SelectedAccountsTemplate, count);
            }

            if (count == 1)
            {
                var account = _tradingAccountManager.GetAccount(accountCollection.AccountIds.ElementAt(0));
                // An account id resolved to AccountData.Empty is logged and shown as empty text.
                if (account.Equals(AccountData.Empty))
                {
                    Log.Error("[{0}.{1}] Default account is selected.", GetType().Name, "formatAccounts");
                    return string.Empty;                    
                }

                return account.Name;
            }

            Log.Error("[{0}.{1}] There are no accounts to format.", GetType().Name, "formatAccounts");
            return string.Empty;
        }
    }
}
