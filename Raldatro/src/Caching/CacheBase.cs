using System;
using System.Collections.Generic;
using System.Threading;

namespace Raldatro.Caching
{

    /// <summary>
    /// This is a generic cache object. It extracts out some of the common functionality
    /// of various caching classes.
    /// </summary>
    public abstract class CacheBase
    {
        /// <summary>
        /// Protected Property. This returns an initialized ReaderWriterLock object.
        /// Mostly for convenience.
        /// </summary>
        protected ReaderWriterLock RWLock
        {
            get
            {
                if (_rwLock == null)
                {
                    Interlocked.CompareExchange(ref _rwLock, new ReaderWriterLock(), null);
                }
                return _rwLock;
            }
        }

        /// <summary>
        /// This is the main maintenance method that will be called by the CacheManager.
        /// A maintenance thread in the CacheManager will request this call after checking
        /// to see if enough time has passed to ask for the call again.
        /// </summary>
        public abstract bool Maintain (CacheManager.CacheMaintenanceOptions options, DateTime maintenanceTime);
        /// <summary>
        /// Returns the time span after which cache entries expire.
        /// </summary>
        public TimeSpan ExpirationTimeSpan
        {
            get
            {
                // Zero marks the span as unset and is replaced by the two-minute default. A zero
                // expiration therefore cannot be kept.
                if (_expiration == TimeSpan.Zero)
                {
                    _expiration = new TimeSpan(0, 2, 0);
                }

                return _expiration;
            }
        }

        private TimeSpan _expiration = TimeSpan.Zero;

        private ReaderWriterLock _rwLock = new ReaderWriterLock();
    }

    /// <summary>
    /// This is the base class for most caching items.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class CacheBase<T> : CacheBase
        where T : CacheItemBase
    {
        /// <summary>
        /// Default Constructor that defaults to a Dictionary cache collection
        /// </summary>
        public CacheBase () : this (new Dictionary<string, T>()) {}
        /// <summary>
        /// Constructing with a pre-set dictionary of cache values
        /// </summary>
        /// <param name="cache"></param>
        public CacheBase (Dictionary<string, T> cache)
        {
            _cache = cache;
        }

        private Dictionary<string, T> _cache;

        /// <summary>
        /// Current number of items in the cache.
        /// </summary>
        public int Count
        {
            get
            {
                // Timeout.Infinite waits indefinitely for the reader lock.
                RWLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    return _cache.Count;
                }
                finally
                {
                    RWLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Caching item callback signature for OnExpiredCallback.
        /// </summary>
        /// <param name="key">Cache item key value.</param>
        /// <param name="value">Cache item value.</param>
        public delegate void CacheItemExpiredCallback (string key, T value);
        /// <summary>
        /// Callback that fires when a cache item is expired.
        /// </summary>
        public CacheItemExpiredCallback OnExpiredCallback;
        /// <summary>
        /// Caching item callback signature for OnRemovedCallback.
        /// </summary>
        /// <param name="key">Cache item key value.</param>
        /// <param name="value">Cache item value.</param>
        public delegate void CacheItemRemovedCallback (string key, T value);
        /// <summary>
        /// Callback that fires when a cache item is removed.
        /// </summary>
        public CacheItemRemovedCallback OnRemovedCallback;

        /// <summary>
        /// Gets a cache entry by key, or adds or updates an existing value based on a Key index.
        /// </summary>
        /// <param name="key">Key value for index.</param>
        /// <returns>Returns the cache entry or null if key is not found.</returns>
        public T this[string key]
        {
            get
            {
                T retVal = default(T);

                RWLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    try
                    {
                        // A missing key leaves retVal as default(T), which is null for these
                        // reference types, so the getter returns null instead of throwing.
                        _cache.TryGetValue(key, out retVal);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    RWLock.ReleaseReaderLock();
                }

                return retVal;
            }

            set
            {
                RWLock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    // This overwrites or inserts without touching CreateTime, so the item keeps
                    // whatever CreateTime it already carries.
                    _cache[key] = value;
                }
                finally
                {
                    RWLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Collection of all the cache entries (read-only)
        /// </summary>
        public IEnumerable<T> Items
        {
            get
            {
                RWLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    return new List<T>(_cache.Values);
                }
                finally
                {
                    RWLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Collection of all the cache keys (read-only)
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                RWLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    return new List<string>(_cache.Keys);
                }
                finally
                {
                    RWLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Add method adds a new cache entry.
        /// </summary>
        /// <param name="key">Key value for index.</param>
        /// <param name="value">The cache entry value itself.</param>
        /// <returns>Returns the added cache entry.</returns>
        public virtual T Add(string key, T value)
        {
            // The timestamp is taken before waiting for the lock, so time spent blocked does not
            // shorten the item's life.
            DateTime insertTime = DateTime.Now;
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                value.CreateTime = insertTime;
                // Dictionary.Add throws ArgumentException on a duplicate key. CreateTime has
                // already been set on the value by then.
                _cache.Add(key, value);
            }
            finally
            {
                RWLock.ReleaseWriterLock();
            }
            return value;
        }
        /// <summary>
        /// This method adds a bunch of objects into the Cache.
        /// </summary>
        /// <param name="items">Cache items to add.</param>
        public void Add(IEnumerable<T> items)
        {
            // Every item in the batch gets the same CreateTime, so they all expire together.
            DateTime insertTime = DateTime.Now;
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                foreach (T item in items)
                {
                    item.CreateTime = insertTime;
                    // A duplicate key throws partway through the loop. Items added before it stay
                    // in the cache.
                    _cache.Add(item.Key, item);
                }
            }
            finally
            {
                RWLock.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// This method adds or updates a bunch of objects in the Cache.
        /// </summary>
        /// <param name="items">Cache items to add.</param>
        public void AddOrUpdate(IEnumerable<T> items)
        {
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                foreach (T item in items)
                {
                    // Existing keys go through the indexer and new keys through Add; either way the
                    // item is stamped with the current time.
                    if (Contains(item.Key))
                    {
                        item.CreateTime = DateTime.Now;
                        this[item.Key] = item;
                    }
                    else
                    {
                        Add(item.Key, item);
                    }
                }
            }
            finally
            {
                RWLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Method to check if a particular key value exists.
        /// </summary>
        /// <param name="key">Key value for index.</param>
        /// <returns>True/False if the item is in cache or not.</returns>
        public bool Contains(string key)
        {
            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return _cache.ContainsKey(key);
            }
            finally
            {
                RWLock.ReleaseReaderLock();
            }
        }
        /// <summary>
        /// Method to retreive a cache entry.
        /// </summary>
        /// <param name="key">Key that identifies the entry.</param>
        /// <returns>Cache entry of type requested.</returns>
        public T Get(string key)
        {
            T value = default(T);
            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // The dictionary indexer throws KeyNotFoundException for a missing key, unlike
                // this[key], which returns null.
                value = _cache[key];
            }
            finally
            {
                RWLock.ReleaseReaderLock();
            }
            return value;
        }
        /// <summary>
        /// Method that checks to see if the key exists in the cache.
        /// </summary>
        /// <param name="key">Key Identifier.</param>
        /// <returns>True/False if key exists.</returns>
        public bool Exists(string key)
        {
            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return _cache.ContainsKey(key);
            }
            finally
            {
                RWLock.ReleaseReaderLock();
            }
        }
        /// <summary>
        /// Method to retrieve the cache enumerator to loop through all entries.
        /// </summary>
        /// <returns>Cache dictionary enumerator.</returns>
        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return _cache.GetEnumerator();
        }
        /// <summary>
        /// Mehtod to remove a cache entry identified by key.
        /// </summary>
        /// <param name="key">Cache key identifier.</param>
        /// <returns>True/False if remove operation succeeded.</returns>
        public virtual bool Remove(string key)
        {
            return Remove(key, false);
        }
        /// <summary>
        /// Mehtod to remove a cache entry identified by key.
        /// </summary>
        /// <param name="key">Cache key identifier.</param>
        /// <param name="expired">True if removed because of an expired timeout.</param>
        /// <returns>True/False if remove operation succeeded.</returns>
        public virtual bool Remove(string key, bool expired)
        {
            bool retVal = false;
            T cacheItem = default(T);

            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                retVal = _cache.TryGetValue(key, out cacheItem);
            }
            finally
            {
                RWLock.ReleaseReaderLock();
            }
            // Callbacks fire only when a non-null entry was found. A key mapped to null is left in
            // place.
            if (retVal && cacheItem != null)
            {
                RWLock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    retVal = _cache.Remove(key);
                }
                finally
                {
                    RWLock.ReleaseWriterLock();
                }

                // The expired flag decides which callback fires. At most one of them runs.
                if (!expired && OnRemovedCallback != null)
                {
                    // Callbacks run after the writer lock is released, so they may call back into
                    // the cache.
                    OnRemovedCallback(key, cacheItem);
                }
                else if (expired && OnExpiredCallback != null)
                {
                    OnExpiredCallback(key, cacheItem);
                }
            }

            return retVal;
        }

        /// <summary>
        /// This is the main maintenance method that will be called by the CacheManager.
        /// A maintenance thread in the CacheManager will request this call after checking
        /// to see if enough time has passed to ask for the call again.
        /// </summary>
        public override bool Maintain (CacheManager.CacheMaintenanceOptions options, DateTime maintenanceTime)
        {
            // Maintenance is skipped until a full interval has passed. For example, if
            // LastMaintained is 10:00 and MaintenanceFrequency is 5 minutes, a call at 10:04
            // returns false and a call at 10:06 removes items.
            if (options.LastMaintained.Add(options.MaintenanceFrequency) >= maintenanceTime)
            {
                return false;
            }
            // Returning true tells the caller that maintenance actually ran.
            RemoveItems();
            return true;

        }

        /// <summary>
        /// This is the main method handling the removal cache entries that have been in
        /// the cache a bit too long.
        /// </summary>
        public virtual void RemoveItems()
        {
            // This is the override point for subclasses that need extra removal rules beyond
            // expiry.
            RemoveExpiredItems();
        }
        /// <summary>
        /// This method searches out the expired cache items, gets removed from cache and calls an OnRemovedCallback method.
        /// </summary>
        public virtual void RemoveExpiredItems ()
        {
            // Expired items are gathered first under the reader lock, because the dictionary
            // cannot be modified while it is being enumerated.
            List<CacheItemBase> expiredItems = new List<CacheItemBase>();
            DateTime expirationTime = DateTime.Now;
            expirationTime.Add(ExpirationTimeSpan);

            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                foreach (T item in Items)
                {
                    CacheItemBase cacheItem = item;
                    // A per-item timeout is measured from CreateTime. For example, an item created
                    // at 10:00:00 with msTimeout 30000 is due at 10:00:30.
                    if (cacheItem.msTimeout != -1)
                    {
                        var dueTime = cacheItem.CreateTime.AddMilliseconds(cacheItem.msTimeout);
                        if (dueTime <= expirationTime)
                        {
                            expiredItems.Add(cacheItem);
                            continue;
                        }
                    }
                    // Items without their own timeout use the cache span. With the default two
                    // minutes, an item created at 10:00 is due at 10:02.
                    if (cacheItem.msTimeout == -1)
                    {  
                        if (cacheItem.CreateTime.Add(ExpirationTimeSpan) <= expirationTime)
                        {
                            expiredItems.Add(cacheItem);
                        }
                    }
                }
            }
            finally
            {
                RWLock.ReleaseReaderLock();
            }
            if (expiredItems.Count > 0)
            {
                // The writer lock is requested only after the reader lock is released. A
                // ReaderWriterLock thread that holds a reader lock and asks for the writer lock
                // waits for itself.
                RWLock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    // Removal and callbacks both run while the writer lock is held, so a callback
                    // that waits on this cache's lock from another thread will block.
                    foreach (CacheItemBase item in expiredItems)
                    {
                        _cache.Remove(item.Key);
                        if (OnRemovedCallback != null)
                        {
                            // Maintenance reports expired items through OnRemovedCallback, not
                            // OnExpiredCallback, unlike Remove(key, true).
                            OnRemovedCallback(item.Key, item as T);
                        }
                    }
                }
                finally
                {
                    RWLock.ReleaseWriterLock();
                }
            }
        }
    }
}
