using System;
using System.Collections.Generic;
using System.Threading;

namespace Raldatro.Caching
{
    public class Cache : CacheBase
    {
        public static readonly DateTime NoAbsoluteExpiration = DateTime.MaxValue;
        public static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        private readonly Dictionary<string, ICacheEntry> _items = new Dictionary<string, ICacheEntry>();

        public Cache()
            : this(CacheManager.DefaultMaintenanceFrequency)
        {
        }

        public Cache(TimeSpan maintenanceFrequency)
        {
            CacheManager.MaintainCache(this, maintenanceFrequency);
        }

        public int Count
        {
            get
            {
                RWLock.AcquireReaderLock(Timeout.Infinite);
                try { return _items.Count; }
                finally { RWLock.ReleaseReaderLock(); }
            }
        }

        public object this[string key]
        {
            get { return Get(key); }
            set
            {
                RWLock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    ICacheEntry entry;
                    if (_items.TryGetValue(key, out entry))
                    {
                        entry.Value = value;
                        entry.Touch(DateTime.Now);
                        return;
                    }
                }
                finally { RWLock.ReleaseWriterLock(); }
                Insert<object>(key, value, NoAbsoluteExpiration, NoSlidingExpiration);
            }
        }

        public void Add<T>(CacheItem<T> item, bool overwrite) where T : class
        {
            DateTime now = DateTime.Now;
            item.CreateTime = now;
            item.LastAccessed = now;
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (overwrite || !_items.ContainsKey(item.Key))
                {
                    _items[item.Key] = item;
                }
            }
            finally { RWLock.ReleaseWriterLock(); }
        }

        public void Add<T>(string key, T value, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemRemovedCallback<T> onRemovedCallback) where T : class
        {
            Add(new CacheItem<T>(key, value, absoluteExpiration, slidingExpiration, onRemovedCallback), false);
        }

        public void Insert<T>(string key, T value, DateTime absoluteExpiration, TimeSpan slidingExpiration) where T : class
        {
            Add(new CacheItem<T>(key, value, absoluteExpiration, slidingExpiration, null), true);
        }

        public object Get(string key)
        {
            DateTime now = DateTime.Now;
            RWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                ICacheEntry entry;
                if (_items.TryGetValue(key, out entry) && !entry.IsExpired(now))
                {
                    entry.Touch(now);
                    return entry.Value;
                }
                return null;
            }
            finally { RWLock.ReleaseReaderLock(); }
        }

        public object Remove(string key)
        {
            ICacheEntry entry;
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (!_items.TryGetValue(key, out entry))
                {
                    return null;
                }
                _items.Remove(key);
            }
            finally { RWLock.ReleaseWriterLock(); }
            entry.OnRemoved(CacheItemRemovedReason.Removed);
            return entry.Value;
        }

        public T Remove<T>(string key) where T : class
        {
            return Remove(key) as T;
        }

        public void Clear()
        {
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try { _items.Clear(); }
            finally { RWLock.ReleaseWriterLock(); }
        }

        public override bool Maintain(CacheManager.CacheMaintenanceOptions options, DateTime maintenanceTime)
        {
            List<ICacheEntry> expired = new List<ICacheEntry>();
            RWLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                foreach (KeyValuePair<string, ICacheEntry> pair in _items)
                {
                    if (pair.Value.IsExpired(maintenanceTime))
                    {
                        expired.Add(pair.Value);
                    }
                }
                foreach (ICacheEntry entry in expired)
                {
                    _items.Remove(((CacheItemBase)entry).Key);
                }
            }
            finally { RWLock.ReleaseWriterLock(); }
            foreach (ICacheEntry entry in expired)
            {
                try
                {
                    entry.OnRemoved(CacheItemRemovedReason.Expired);
                }
                catch (Exception)
                {
                }
            }
            return true;
        }
    }
}
