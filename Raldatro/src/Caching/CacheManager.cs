/*
 * Keeps a static registry of CacheBase objects, each with a maintenance frequency and
 * last-maintained time, and runs one background thread that periodically maintains the due ones.
 * MaintainCache adds the entry under a writer lock. For a non-zero frequency, it also lowers the
 * thread's sleep interval and starts the thread if none is running. Each pass takes the same lock,
 * collects due caches and calls Maintain on each. It stamps LastMaintained only for caches that
 * return true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Raldatro.Trace;

namespace Raldatro.Caching
{
    public class CacheManager
    {
        #region Enabled

        /// <summary>
        /// Setting this false makes the thread exit after its current sleep and pass; setting it
        /// true again starts nothing until another non-zero-frequency registration.
        /// </summary>
        private static bool _enabled = true;

        public static bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        #endregion

        #region Thread

        private static Thread _expireThread;

        private static void expireThreadProc()
        {
            try
            {
                while (_enabled)
                {
                    // Sleeps for the smallest registered interval. With caches at 2 s and 500 ms,
                    // it wakes every 500 ms, and the 2 s cache is due about every fourth pass.
                    Thread.Sleep((Int32)(_fastestMaintenanceFrequency.TotalMilliseconds));
                    MaintainCacheObjects();
                }
            }
            catch (ThreadAbortException)
            { }
            catch (ArgumentException ae)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError("CacheManager", typeof(Cache), ae.ToString());
            }
        }


        #endregion

        public static TimeSpan DefaultMaintenanceFrequency = new TimeSpan(0, 0, 2);

        public struct CacheMaintenanceOptions
        {
            public TimeSpan MaintenanceFrequency;
            public DateTime LastMaintained;

            public CacheMaintenanceOptions(TimeSpan frequency)
            {
                MaintenanceFrequency = frequency;

                // MinValue plus any frequency is in the past, so a newly registered cache is due
                // on the first pass.
                LastMaintained = DateTime.MinValue;
            }
            /// <summary>
            /// With zero frequency, last plus zero is never after now, so such a cache is due on
            /// every pass.
            /// </summary>
            public CacheMaintenanceOptions(DateTime lastMaintained)
            {
                LastMaintained = lastMaintained;

                MaintenanceFrequency = TimeSpan.Zero;
            }
            public CacheMaintenanceOptions(TimeSpan frequency, DateTime lastMaintained)
            {
                MaintenanceFrequency = frequency;

                LastMaintained = lastMaintained;
            }
        };



        /// <summary>
        /// Keyed by cache instance; registering the same instance twice makes Dictionary.Add throw
        /// ArgumentException to the caller.
        /// </summary>
        private static Dictionary<CacheBase, CacheMaintenanceOptions> _maintainedCacheObjects = null;

        public static Dictionary<CacheBase, CacheMaintenanceOptions> MaintainedCacheObjects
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

        private static Timer _maintenanceTimer = null;

        private static ReaderWriterLock _rwMaintainLock = null;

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

        /// <summary>
        /// Sleep interval for the maintenance thread; the smallest non-zero frequency passed to
        /// registration replaces it.
        /// </summary>
        private static TimeSpan _fastestMaintenanceFrequency = TimeSpan.Zero;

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
            // A zero frequency registers the cache without changing the sleep interval or starting
            // the thread.
            if (maintenanceFrequency != TimeSpan.Zero)
            {
                if (_fastestMaintenanceFrequency == TimeSpan.Zero || _fastestMaintenanceFrequency > maintenanceFrequency)
                    _fastestMaintenanceFrequency = maintenanceFrequency;

                // Starts a new thread when none exists or the previous one has finished, for
                // example after Enabled was set false.
                if (_expireThread == null || _expireThread.ThreadState == ThreadState.Aborted || _expireThread.ThreadState == ThreadState.Stopped)
                {
                    _expireThread = new Thread(new ThreadStart(expireThreadProc));
                    _expireThread.IsBackground = true;
                    _expireThread.Name = "Cache Maintenance";
                    _expireThread.Start();
                }
            }
            // The frequency and thread updates above run before this lock, so they have already
            // happened even if Add then throws on a duplicate.
            RWCacheObjectsLock.AcquireWriterLock(Timeout.Infinite);
            try
            {

                MaintainedCacheObjects.Add(cache, new CacheMaintenanceOptions(maintenanceFrequency));
            }
            finally
            {
                RWCacheObjectsLock.ReleaseWriterLock();
            }
        }

        private static void MaintainCacheObjects()
        {
            if (MaintainedCacheObjects.Count == 0)
            {
                if (_maintenanceTimer != null)
                    _maintenanceTimer.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }
            // A writer lock is needed because the pass rewrites entries; registrations block until
            // the pass, including every Maintain call, finishes.
            RWCacheObjectsLock.AcquireWriterLock(Timeout.Infinite);

            try
            {
                // One timestamp is used both for the due checks and for the new LastMaintained
                // values.
                DateTime now = DateTime.Now;

                List<CacheBase> fastestCaches = new List<CacheBase>();
                List<CacheMaintenanceOptions> fastestOptions = new List<CacheMaintenanceOptions>();


                foreach (KeyValuePair<CacheBase, CacheMaintenanceOptions> keyvalue in MaintainedCacheObjects)
                {
                    DateTime last = keyvalue.Value.LastMaintained;

                    // With a frequency of 2 s and a last run at 10:00:00, the cache is due at
                    // 10:00:02 or later.
                    if (last.Add(keyvalue.Value.MaintenanceFrequency) <= now)
                    {
                        fastestCaches.Add(keyvalue.Key);
                        fastestOptions.Add(keyvalue.Value);
                    }
                }

                List<CacheBase> maintainedCaches = new List<CacheBase>();

                for (Int32 i = 0; i < fastestCaches.Count; i++)
                {
                    CacheBase dueCache = fastestCaches[i];
                    CacheMaintenanceOptions dueOptions = fastestOptions[i];

                    // A false result leaves LastMaintained unchanged, so the cache is due again on
                    // the next pass.
                    if (dueCache.Maintain(dueOptions, now))
                    {
                        maintainedCaches.Add(dueCache);
                    }
                }

                // The stamps are written after enumeration, since changing the dictionary inside
                // its foreach would throw.
                foreach (CacheBase maintainedCache in maintainedCaches)
                {
                    CacheMaintenanceOptions options = MaintainedCacheObjects[maintainedCache];

                    // The options struct is a copy, so it must be stored back for the new time to
                    // stick.
                    options.LastMaintained = now;

                    MaintainedCacheObjects[maintainedCache] = options;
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
    }
}
