using System;
using System.Diagnostics;
using Raldatro.Trace;

namespace Raldatro.Server.Caching
{
    /// <summary>
    /// Timer.cs - Deadline timers in here, based on hashed wheel timers
    /// All times are UTC so that everything is consistent.
    /// This is pretty ok for the server to be using but probably shouldn't ever
    /// use these timers on the client-side since they are SERVER timers not
    /// connection control timers.
    /// </summary>
    public class Timer : IComparable
    {
        /// <summary>
        /// Absolute expiry time; it must be fixed while the timer sits in a wheel, since its slot
        /// is derived from it.
        /// </summary>
        private ulong _time;
        private Timer.TimerWheel wheel;
        private Timer next;
        private Timer prev;

        public ulong time
        {
            get{ return _time;}
            set {
                // Changing the time while the timer is in a wheel would leave it in the wrong
                // slot, so the setter throws while a wheel owns it.
                if(wheel != null)
                    throw new FieldAccessException();
                _time = value;
            }
        }

        /// <summary>
        /// Timer class used in wheel. Construct with UTC absolute ms time.
        /// </summary>
        /// <param name="time"></param>
        public Timer(ulong time)
        {
            _time = time;
        }

        #region IComparable Members
        public int CompareTo(object obj)
        {
            Timer other = obj as Timer;
            if (other == null)
                return 1;
            return this.time.CompareTo(other.time);
        }
        #endregion

        // not used, but this is really how you should implement the delegate
        public class Example
        {
            private Timer timer;

            void StartTimer(long mstimeout)
            {
                TimeoutCallback callback = new TimeoutCallback(OnTimeout);

                // Converts milliseconds to DateTime ticks (10,000 ticks per ms); 250 ms adds
                // 2,500,000 ticks.
                ulong expiryTime = (ulong)(System.DateTime.UtcNow.Ticks + (10000*mstimeout));
                timer = AddCallBack(callback, expiryTime );
                
            }

            internal void OnTimeout(object args)
            {
                //stuff to do if this code is called for whatever reason
    
            }

            Timer AddCallBack(TimeoutCallback callback, ulong expiryTime)
            {
                //Code for creating a new callback registered with the parent timer service/wheel 
                return new Timer(expiryTime);
            }

            bool RemoveTimeoutCallback(Timer timerToRemove)
            {
                //code for removing the timer from the service wheel
                return true;
            }

            internal void StopTimer()
            {
                if (timer != null)
                {
                    DestroyTimer();
                }
            }

            void ReInitialize()
            {
                DestroyTimer();
            }

            internal void DestroyTimer()
            {
                DestroyTimer(ref timer, "Ye Old Timer");
            }

            void DestroyTimer(ref Timer timer, String timerName)
            {
                if (timer != null)
                {
                    RemoveTimeoutCallback(timer);
                    timer = null;
                }
            }

            [Conditional("DEBUG_TIMERWHEEL")]
            static void DebugPrint(String format, params object[] args)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled) Raldatro.Trace.WTrace.TraceVerbose( typeof( Timer ), format, args);
                
            }
            #region Cache.Timer

        }

        #endregion

        #region TimerWheel
        /// <summary>
        /// Hashed timer wheel. A timer sits in slot (time / resolution) % clicks, and each slot is
        /// a doubly linked list kept sorted by time. Example: resolution 10, clicks 100, time 12345
        /// goes to slot 34.
        /// </summary>
        public class TimerWheel
        {
            private readonly ulong resolution;  // ms
            private readonly uint clicks;       // # of ms slots in wheel
            private readonly Timer[] wheel;     // array of timer lists
            private uint numtimers;	    // # of timers in the wheel
            private ulong now;			// should be synced with the current (real) time when Advance() is called

            public int Count { get { return (int)numtimers; } }
            public ulong Now { get { return now; } }

            public void Add(Timer t)
            {
                // A time earlier than now or a timer already in a wheel throws, so a timer belongs
                // to at most one wheel.
                if (t.time < now || t.wheel != null)
                    throw new ArgumentException();

                uint n = (uint)((t.time / resolution) % clicks);

                Timer prev = null,
                    next = wheel[n];
                // Insertion is after any timers with equal time, so equal times keep their order
                // of insertion.
                while (next != null && next.time < t.time)
                {
                    prev = next;
                    next = next.next;
                }
                t.next = next;
                t.prev = prev;

                if (prev != null)
                    prev.next = t;
                else
                    wheel[n] = t;

                if (next != null)
                    next.prev = t;

                t.wheel = this;
                numtimers++;
            }

            public bool Remove(Timer t)
            {
                if (!ReferenceEquals(t.wheel, this)) return false;
                uint n = (uint)((t.time / resolution) % clicks);

                if (ReferenceEquals(wheel[n], t))  // first element
                {
                    wheel[n] = t.next;
                    if (t.next != null)
                        t.next.prev = null;
                }
                else
                {
                    t.prev.next = t.next;
                    if (t.next != null)
                        t.next.prev = t.prev;

                }

                t.next = t.prev = null;
                t.wheel = null;
                numtimers--;
                return true;
            }

            // find soonest element. could keep a tally smallest element disregarding wheel bin,
            // but then when we Advance(), we need to scan the lists anyway ...
            public Timer GetSoonest()
            {
                if (numtimers == 0) return null;

                // Scanning starts at the slot for now. Any slot head earlier than spill, the end
                // of one full turn of the wheel from the start of the current slot, is the soonest
                // due, because later slots in this turn hold later times. Heads from later turns
                // are only compared as a fallback.
                uint start = (uint)((now / resolution) % clicks);
                ulong spill = (now - (now % resolution)) + (resolution * clicks);

                Timer best = null;
                uint i = start;
                do
                {
                    Timer cur = wheel[i];
                    if (cur != null)
                    {
                        if (cur.time < spill)
                            return cur;

                        if (best == null)
                            best = cur;
                        else if (best.time > cur.time)
                            best = cur;
                    }

                    i = (i + 1) % clicks;
                }
                while (i != start);

                return best;
            }

            /// <summary>
            /// Advances wheel to current time, returns expired Timer. Call repeatedly until null.
            /// Moves wheel's now to timer.time, not 'time'.
            /// </summary>
            /// <returns></returns>
            public Timer Advance()
            {
                // Takes out the soonest timer whether or not it is due and moves now forward to
                // its time; callers loop until null.
                Timer ret = GetSoonest();
                if (ret != null)
                {
                    Remove(ret);
                    now = ret.time;
                }
                return ret;
            }

            public Timer Advance(ulong time)
            {
                Timer t = GetSoonest();
                // When nothing is due by the given time, now jumps to that time; otherwise now
                // moves only to the expired timer's time, so repeated calls drain each due timer
                // in order.
                if (t == null || time < t.time)
                {
                    now = time;
                    return null;
                }

                Remove(t);
                now = t.time;
                return t;
            }

            /// <summary>
            /// TimerWheel(resolution, clicks, now) -> a new timer wheel. Adds 
            /// clicks * resolution ms to the current time, to form maximum timer horizon
            /// </summary>
            /// <param name="resolution"></param>
            /// <param name="clicks"></param>
            /// <param name="now"></param>
            public TimerWheel(ulong resolution, uint clicks, ulong now)
            {
                // clicks must be non-zero, since slot indexes are taken modulo clicks, and
                // resolution must be non-zero, since times are divided by it.
                wheel = new Timer[clicks];
                this.resolution = resolution;
                this.clicks = clicks;
                this.now = now;
            }
        }
        #endregion
    }
}
