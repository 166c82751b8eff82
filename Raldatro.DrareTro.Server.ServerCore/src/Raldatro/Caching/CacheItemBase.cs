/*
 * Base for cached items: a string key read through the overridable GetKey, a creation time and a
 * timeout field.
 */
using System;

namespace Raldatro.Caching
{
    public abstract class CacheItemBase
    {
        private string _key;

        public CacheItemBase()
            : this(String.Empty)
        {

        }

        public CacheItemBase(string key)
        {
            this._key = key;
        }

        public string Key
        {
            get
            {
                return GetKey();
            }
            protected set
            {
                this._key = value;
            }
        }

        /// <summary>
        /// Key's getter calls this, so an override changes what Key returns while the setter still
        /// writes only _key.
        /// </summary>
        protected virtual string GetKey()
        {
            return _key;
        }

        public DateTime CreateTime { get; set; }

        public int msTimeout = -1;
    }
}
