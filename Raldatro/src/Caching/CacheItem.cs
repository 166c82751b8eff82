using System;

namespace Raldatro.Caching
{
    internal interface ICacheEntry
    {
        object Value { get; set; }
        bool IsExpired(DateTime now);
        void Touch(DateTime now);
        void OnRemoved(CacheItemRemovedReason reason);
    }

    public class CacheItem<T> : CacheItemBase, ICacheEntry where T : class
    {
        public CacheItem(string key, T value, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemRemovedCallback<T> onRemovedCallback)
            : base(key)
        {
            Value = value;
            AbsoluteExpiration = absoluteExpiration;
            SlidingExpiration = slidingExpiration;
            OnRemovedCallback = onRemovedCallback;
        }

        public T Value { get; set; }
        public DateTime AbsoluteExpiration { get; set; }
        public TimeSpan SlidingExpiration { get; set; }
        public DateTime LastAccessed { get; set; }
        public CacheItemRemovedCallback<T> OnRemovedCallback { get; set; }

        object ICacheEntry.Value
        {
            get { return Value; }
            // A value that is not a T throws InvalidCastException; null passes the cast.
            set { Value = (T)value; }
        }

        /// <summary>
        /// LastAccessed starts at DateTime.MinValue, so an item with a positive sliding window
        /// counts as expired until Touch has run. Absolute expiry always applies. A zero or
        /// negative SlidingExpiration turns the sliding check off.
        /// </summary>
        bool ICacheEntry.IsExpired(DateTime now)
        {
            return now >= AbsoluteExpiration
                || (SlidingExpiration > TimeSpan.Zero && now - LastAccessed >= SlidingExpiration);
        }

        void ICacheEntry.Touch(DateTime now)
        {
            LastAccessed = now;
        }

        void ICacheEntry.OnRemoved(CacheItemRemovedReason reason)
        {
            // A null callback means removal is silent. Otherwise it gets the key and value the
            // item holds at the moment of removal.
            if (OnRemovedCallback != null)
            {
                OnRemovedCallback(Key, Value, reason);
            }
        }
    }
}
