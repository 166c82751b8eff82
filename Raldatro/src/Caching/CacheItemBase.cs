using System;

namespace Raldatro.Caching
{
    /// <summary>
    /// Simple non-generic base class for a Cache item. This class is
    /// used so the Cache classes can interface generically.
    /// </summary>
    public abstract class CacheItemBase
    {
        /// <summary>
        /// Internal variable that actually holds the Key value.
        /// </summary>
        private string _key;
        /// <summary>
        /// The date that the cache entry was added to the cache
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CacheItemBase () : this (string.Empty) {}

        /// <summary>
        /// Per-item time to live in milliseconds. The value -1 means the item falls back to the
        /// cache's ExpirationTimeSpan, and any other value replaces it for this item alone.
        /// </summary>
        public int msTimeout = -1; //time to live in milliseconds, -1 uses the cache's expiration time span

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Key to be the cache.</param>
        public CacheItemBase (string key)
        {
            // The key is stored as given, with no null check, so a null key only fails later when
            // it is used in the dictionary.
            _key = key;
        }

        /// <summary>
        /// Returns the Key.
        /// </summary>
        public string Key
        {
            // Reads go through the virtual GetKey so subclasses can derive the key instead of
            // using the stored field.
            get { return GetKey(); }
            protected set { _key = value; }
        }

        /// <summary>
        /// Protected method. Returns the Key.
        /// </summary>
        /// <returns>Key.</returns>
        protected virtual string GetKey ()
        {
            return _key;
        }

    }
}
