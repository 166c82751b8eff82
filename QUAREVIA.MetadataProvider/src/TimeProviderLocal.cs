/*
 * Supplies the current UTC time as an ITimeProvider and raises ServerUtcTimeChanged on each tick
 * of an optional System.Timers timer. The timer runs only after Start and stops in Dispose.
 */
using System;
using System.Timers;
using QUAREVIA.Framework.Core.TimeContract;

namespace QUAREVIA.MetadataProvider
{
    public sealed class TimeProviderLocal : ITimeProvider, IDisposable
    {
        private Timer _timer;

        public TimeProviderLocal(TimeSpan timerInterval)
        {
            // A negative interval creates no timer, which makes Start and Dispose no-ops and means
            // the event never fires.
            if (timerInterval >= TimeSpan.Zero)
            {
                _timer = new Timer(timerInterval.TotalMilliseconds);
                _timer.Elapsed += (o, e) => ServerUtcTimeChanged?.Invoke(this, GetUTCTime());
            }
        }

        public DateTime GetUTCTime()
        {
            return DateTime.UtcNow;
        }

        public event TimeChanged ServerUtcTimeChanged;

        /// <summary>
        /// Server time is ignored; GetUTCTime always reads the local clock.
        /// </summary>
        public void SetServerUtcTime(DateTime serverUtcTime)
        {
        }

        public void Dispose()
        {
            _timer?.Stop();
            _timer?.Dispose();
        }

        public void Start()
        {
            _timer?.Start();
        }
    }
}
