/*
 * Keeps grid cells subscribed to option value output only while both their row and column are
 * visible, and unsubscribes hidden cells after a delay. Refresh runs a full pass only when the
 * flag set by the constructor or by PostSubscriptionUpdateRequest is raised. The pass subscribes
 * visible cells and stamps newly hidden subscribed cells with the current UTC time in a pending
 * dictionary. A WinForms timer, started while that dictionary is non-empty, ticks every ten
 * seconds and unsubscribes cells that have waited at least sixty seconds. It stops once none
 * remain. Both passes make their changes between suspend and resume calls on the supervisor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Model.OptionSupervisorContract;
using QUAREVIA.Options.OptionWindow.UI.Contract;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Controls the value subscriptions of the cells.
    /// </summary>
    /// <remarks>NOT thread-safe.</remarks>
    internal sealed class CellSubscriptionManager : IDisposable
    {
        private const int UNSUBSCRIPTION_COMMITTING_TIMEOUT = 10000;    // In milliseconds.
        private const int UNSUBSCRIPTION_PENDING_TIMEOUT = 60;          // In seconds.

        private readonly IOptionSupervisor _optionSupervisor;
        private readonly IOptionWindowControl _control;
        private readonly IOptionWindowDataSource _dataSource;
        private Timer _unsubscriptionCommittingTimer;
        private readonly Dictionary<ISubscribable, DateTime> _cellsPendingForUnsubscription;
        private bool _toUpdateSubscription;

        public CellSubscriptionManager(IOptionSupervisor optionSupervisor, IOptionWindowDataSource dataSource, IOptionWindowControl control)
        {
            _optionSupervisor = optionSupervisor;
            _dataSource = dataSource;
            _control = control;
            _cellsPendingForUnsubscription = new Dictionary<ISubscribable, DateTime>();
            // Starts raised so that the first Refresh performs a full pass.
            _toUpdateSubscription = true;
            _unsubscriptionCommittingTimer = createTimer(UNSUBSCRIPTION_COMMITTING_TIMEOUT, onUnsubscriptionCommittingTimerTick);
        }

        public void Dispose()
        {
            disposeTimer(ref _unsubscriptionCommittingTimer, onUnsubscriptionCommittingTimerTick);
        }

        public void PostSubscriptionUpdateRequest()
        {
            _toUpdateSubscription = true;
        }

        public void Refresh()
        {
            if (_toUpdateSubscription)
            {
                updateSubscription();
                // Cleared only after a successful pass; if the pass throws, the flag stays raised
                // and the next Refresh retries.
                _toUpdateSubscription = false;
            }
        }

        private void updateSubscription()
        {
            var currentTime = DateTime.UtcNow;
            // Rows and columns are counted once, so the loops below use the sizes from the start
            // of the pass.
            var rowCount = _dataSource.Rows.Count();
            var columnCount = _dataSource.Columns.Count();
            try
            {
                _optionSupervisor.SuspendOptionValueOutputSubscription();

                for (var rowIndex = 0; rowIndex < rowCount; ++rowIndex)
                    for (var columnIndex = 0; columnIndex < columnCount; ++columnIndex)
                    {
                        var cell = _dataSource.GetCell(rowIndex, columnIndex) as ISubscribable;
                        if (cell != null)
                            updateSubscription(rowIndex, columnIndex, cell, currentTime);
                    }
            }
            finally
            {
                // Runs in finally so that a cell which throws while subscribing cannot leave
                // output subscription suspended.
                _optionSupervisor.ResumeOptionValueOutputSubscription();
            }
            
            // The timer field is null after Dispose, so a Refresh after disposal does not touch a
            // disposed timer.
            if ((_unsubscriptionCommittingTimer != null) && (_cellsPendingForUnsubscription.Count > 0))
                _unsubscriptionCommittingTimer.Start();
        }

        private void updateSubscription(int rowIndex, int columnIndex, ISubscribable cell, DateTime currentTime)
        {

            // For a visible cell, removing it from the pending set cancels its delayed unsubscribe
            // and keeps its subscription. Otherwise it is subscribed only if not already
            // subscribed. A hidden subscribed cell is stamped only once, so repeated passes do not
            // push back its unsubscribe time.
            if (_control.IsRowVisible(rowIndex) && _control.IsColumnVisible(columnIndex))
            {
                if (!_cellsPendingForUnsubscription.Remove(cell) && !cell.IsSubscribed)
                    cell.Subscribe();
                else
                    return;
            }
            else if (cell.IsSubscribed && !_cellsPendingForUnsubscription.ContainsKey(cell))
                _cellsPendingForUnsubscription.Add(cell, currentTime);
        }

        private void onUnsubscriptionCommittingTimerTick(object sender, EventArgs e)
        {
            unsubscribe();
        }

        private void unsubscribe()
        {
            // Cells are collected first because the dictionary cannot be modified while it is
            // being enumerated.
            var cellsToUnsubscribe = new List<ISubscribable>();
            var currentTime = DateTime.UtcNow;
            foreach (var pair in _cellsPendingForUnsubscription)
            {
                // For example, a cell stamped at t is kept on a tick at t+50 s and unsubscribed on
                // the tick at t+60 s. A hidden cell is therefore released roughly 60 to 70 seconds
                // after stamping.
                if (Math.Abs((currentTime - pair.Value).TotalSeconds) >= UNSUBSCRIPTION_PENDING_TIMEOUT)
                    cellsToUnsubscribe.Add(pair.Key);
            }

            try
            {
                _optionSupervisor.SuspendOptionValueOutputSubscription();

                foreach (var cell in cellsToUnsubscribe)
                {
                    cell.Unsubscribe();
                    _cellsPendingForUnsubscription.Remove(cell);
                }
            }
            finally
            {
                _optionSupervisor.ResumeOptionValueOutputSubscription();
            }
            
            // The timer is restarted by the next pass that leaves cells pending.
            if (_cellsPendingForUnsubscription.Count == 0)
                _unsubscriptionCommittingTimer.Stop();
        }

        private static Timer createTimer(int interval, EventHandler handler)
        {
            var timer = new Timer
            {
                Interval = interval,
            };
            timer.Tick += handler;

            return timer;
        }

        /// <summary>
        /// Taken by ref so the caller's field becomes null. The handler is detached before the
        /// timer is disposed.
        /// </summary>
        private static void disposeTimer(ref Timer timer, EventHandler handler)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= handler;
                timer.Dispose();
                timer = null;
            }
        }
    }
}
