/*
 * Runs periodic maintenance for registered CacheBase objects on one shared background thread.
 * MaintainCache records the fastest frequency requested and starts the "Cache Maintenance" thread
 * if none is running. That thread sleeps for the fastest interval and then calls
 * MaintainCacheObjects. Each pass picks every cache whose own interval has elapsed since it was
 * last maintained, calls its Maintain, and stamps a new time only on caches that return true. All
 * state is static, and the cache table is guarded by a reader-writer lock taken for writing both
 * when registering and during a pass.
 */
using System;
using System.Collections.Generic;
using Raldatro.Trace;
using System.Threading;

namespace Raldatro.Caching
{
    public class CacheManager
    {
        /// <summary>
        /// Checked by the maintenance thread before each sleep, so setting it false ends the loop
        /// after the current sleep and pass, and a thread started while it is false exits at once.
        /// </summary>
        private static bool _enabled = true;
        /// <summary>
        /// Enables or disables cache maintenance thread operations for the duration of the application session.
        /// </summary>
        public static bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
            }
        }

        public struct CacheMaintenanceOptions
        {
            public TimeSpan MaintenanceFrequency;
            public DateTime LastMaintained;

            /// <summary>
            /// A cache registered with only a frequency starts with LastMaintained at
            /// DateTime.MinValue, so it is due on the first pass.
            /// </summary>
            public CacheMaintenanceOptions(TimeSpan frequency)
            {
                this.MaintenanceFrequency = frequency;
                this.LastMaintained = DateTime.MinValue;
            }

            public CacheMaintenanceOptions(DateTime lastMaintained)
            {
                this.LastMaintained = lastMaintained;
                this.MaintenanceFrequency = TimeSpan.Zero;
            }

            public CacheMaintenanceOptions(TimeSpan frequency, DateTime lastMaintained)
            {
                this.MaintenanceFrequency = frequency;
                this.LastMaintained = lastMaintained;
            }
        }

        private static Dictionary<CacheBase, CacheMaintenanceOptions> _maintainedCacheObjects = null;
        private static Timer _maintenanceTimer = null;
        private static ReaderWriterLock _rwMaintainLock = null;
        /// <summary>
        /// Smallest non-zero frequency passed to AddMaintainedCache; it only ever shrinks and sets
        /// the thread's sleep. Example: caches registered at 5 s and then 2 s leave it at 2 s, so
        /// the 5 s cache is checked every 2 s but maintained only once 5 s have passed.
        /// </summary>
        private static TimeSpan _fastestMaintenanceFrequency = TimeSpan.Zero;

        private static ReaderWriterLock RWCacheObjectsLock
        {
            get
            {
                if (_rwMaintainLock == null)
                {
                    _rwMaintainLock = new ReaderWriterLock();
                }
                return _rwMaintainLock;
            }
        }

        private static Thread _expireThread;
        /// <summary>
        /// Default cache maintenance frequency for all instances of Cache
        /// </summary>
        public static TimeSpan DefaultMaintenanceFrequency = TimeSpan.FromSeconds(2);

        private static void expireThreadProc()
        {
            try
            {
                while (_enabled)
                {
                    // sleep between runs
                    Thread.Sleep((int) _fastestMaintenanceFrequency.TotalMilliseconds);

                    // check all maintained objects
                    MaintainCacheObjects();
                }
            }
            catch (ThreadAbortException)
            { }
            catch (ArgumentException argex)
            {
                // An ArgumentException ends the thread after tracing; the next AddMaintainedCache
                // with a non-zero frequency finds it Stopped and starts a new one.
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceError("CacheManager", typeof(Cache), argex.ToString());
                }
            }
        }

        /// <summary>
        /// Adds a cache to the Maintenance List at the default rate.
        /// </summary>
        /// <param name="cache"></param>
        public static void MaintainCache(CacheBase cache)
        {
            MaintainCache(cache, DefaultMaintenanceFrequency);
        }

        public static void MaintainCache(CacheBase cache, TimeSpan maintenanceFrequency)
        {
            AddMaintainedCache(cache, maintenanceFrequency);
        }

        private static void AddMaintainedCache(CacheBase cache, TimeSpan maintenanceFrequency)
        {
            // A zero frequency still registers the cache but neither changes the sleep interval
            // nor starts the thread; since LastMaintained plus zero is never after now, such a
            // cache is due on every pass of a thread started for other caches.
            if (maintenanceFrequency != TimeSpan.Zero)
            {
                // the fastest maintenance we have been asked to support is the minimum specified for any cache
                if (_fastestMaintenanceFrequency == TimeSpan.Zero || _fastestMaintenanceFrequency > maintenanceFrequency)
                {
                    _fastestMaintenanceFrequency = maintenanceFrequency;
                }

                if (_expireThread == null || _expireThread.ThreadState == ThreadState.Aborted || _expireThread.ThreadState == ThreadState.Stopped)
                {
                    _expireThread = new Thread(new ThreadStart(expireThreadProc));
                    _expireThread.IsBackground = true;
                    _expireThread.Name = @"Cache Maintenance";
                    _expireThread.Start();
                }
            }

            RWCacheObjectsLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Dictionary.Add throws ArgumentException when the same cache is registered twice.
                MaintainedCacheObjects.Add(cache, new CacheMaintenanceOptions(maintenanceFrequency));
            }
            finally
            {
                RWCacheObjectsLock.ReleaseWriterLock();
            }
        }

        private static void MaintainCacheObjects()
        {
            // With nothing registered, the pass returns without taking the lock.
            if (MaintainedCacheObjects.Count == 0)
            {
                // stop the thread timer, there are no objects to maintain
                if (_maintenanceTimer != null)
                    _maintenanceTimer.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }

            RWCacheObjectsLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // One timestamp serves the due test, the Maintain call and the stored
                // LastMaintained, so every cache handled in a pass gets the same time.
                DateTime now = DateTime.Now;
                // Due caches and their options are copied into parallel lists, so the Maintain
                // calls and the later updates do not change the dictionary while it is being
                // enumerated.
                List<CacheBase> lazyCacheObjects = new List<CacheBase>();
                List<CacheMaintenanceOptions> lazyMaintenanceOptions = new List<CacheMaintenanceOptions>();
                // avoid modifying the collection during enumeration

                foreach (KeyValuePair<CacheBase, CacheMaintenanceOptions> kvpair in MaintainedCacheObjects)
                {
                    DateTime lastChecked = kvpair.Value.LastMaintained;
                    if (lastChecked.Add(kvpair.Value.MaintenanceFrequency) <= now)
                    {
                        lazyCacheObjects.Add(kvpair.Key);
                        lazyMaintenanceOptions.Add(kvpair.Value);
                    }
                }

                List<CacheBase> maintainedObjects = new List<CacheBase>();

                for (int i = 0; i < lazyCacheObjects.Count; i++)
                {
                    CacheBase cache = lazyCacheObjects[i];
                    CacheMaintenanceOptions options = lazyMaintenanceOptions[i];

                    // Only caches whose Maintain returns true get a new LastMaintained, so a cache
                    // returning false stays due and is tried again on the next pass.
                    if (cache.Maintain(options, now))
                    {
                        // add to pending update list
                        maintainedObjects.Add(cache);
                    }
                }

                // we avoided updating the option collection while it was being enumerated, so do it now
                foreach (CacheBase cache in maintainedObjects)
                {
                    // CacheMaintenanceOptions is a struct, so the indexer returns a copy; the
                    // changed copy must be written back for the new timestamp to be kept.
                    CacheMaintenanceOptions options = MaintainedCacheObjects[cache];
                    options.LastMaintained = now;
                    MaintainedCacheObjects[cache] = options;
                }
            }
            catch (ThreadAbortException)
            { }
            catch (ArgumentException)
            { }
            finally
            {
                RWCacheObjectsLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Created on first access, this returns the same table the maintenance pass uses; the
        /// reader-writer lock is taken only inside this class.
        /// </summary>
        public static Dictionary<CacheBase, CacheManager.CacheMaintenanceOptions> MaintainedCacheObjects
        {
            get
            {
                if (_maintainedCacheObjects == null)
                {
                    _maintainedCacheObjects = new Dictionary<CacheBase, CacheMaintenanceOptions>();
                }
                return _maintainedCacheObjects;
            }
        }
    }
}
