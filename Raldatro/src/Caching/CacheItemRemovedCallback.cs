/*
 * Declares generic and object-typed callbacks that receive a removed cache entry's key, value and
 * removal reason.
 */
using System;

namespace Raldatro.Caching
{
    public delegate void CacheItemRemovedCallback<T>(String key, T value, CacheItemRemovedReason reason) where T : class;

    public delegate void CacheItemRemovedCallback(String key, Object value, CacheItemRemovedReason reason);
}
