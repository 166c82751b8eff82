/*
 * Enumerates why a cache entry was removed, numbered from one, so zero names no reason.
 */
namespace Raldatro.Caching
{
    public enum CacheItemRemovedReason
    {
        Removed = 1,
        Expired = 2,
        Underused = 3,
        DependencyChanged = 4
    }
}
