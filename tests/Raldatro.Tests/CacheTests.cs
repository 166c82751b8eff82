using System;
using System.Threading;
using Raldatro.Caching;
using Xunit;

namespace Raldatro.Tests
{
    public class CacheTests
    {
        private class Entry { }

        [Fact]
        public void ExpiredItemIsRemovedAndItsCallbackToldExpired()
        {
            var cache = new Cache(TimeSpan.FromMilliseconds(50));
            var fired = new ManualResetEvent(false);
            CacheItemRemovedReason reason = 0;
            cache.Add("k", new Entry(), DateTime.Now.AddMilliseconds(100), Cache.NoSlidingExpiration,
                new CacheItemRemovedCallback<Entry>((key, value, r) => { reason = r; fired.Set(); }));
            Assert.NotNull(cache.Get("k"));
            Assert.True(fired.WaitOne(5000));
            Assert.Equal(CacheItemRemovedReason.Expired, reason);
            Assert.Null(cache.Get("k"));
        }

        [Fact]
        public void RemovedItemCallbackToldRemoved()
        {
            var cache = new Cache(TimeSpan.FromMilliseconds(50));
            CacheItemRemovedReason reason = 0;
            var entry = new Entry();
            cache.Add(new CacheItem<Entry>("k", entry, Cache.NoAbsoluteExpiration, TimeSpan.FromMinutes(1),
                (key, value, r) => reason = r), true);
            Assert.Same(entry, cache.Remove<Entry>("k"));
            Assert.Equal(CacheItemRemovedReason.Removed, reason);
            Assert.Equal(0, cache.Count);
        }

        [Fact]
        public void MaintenanceGoesOnAfterAPassWithNoCaches()
        {
            var cache = new Cache(TimeSpan.FromMilliseconds(50));
            CacheManager.CacheMaintenanceOptions options = CacheManager.MaintainedCacheObjects[cache];
            CacheManager.MaintainedCacheObjects.Clear();
            Thread.Sleep(500);
            CacheManager.MaintainedCacheObjects.Add(cache, options);
            var fired = new ManualResetEvent(false);
            cache.Add("k", new Entry(), DateTime.Now.AddMilliseconds(100), Cache.NoSlidingExpiration,
                new CacheItemRemovedCallback<Entry>((key, value, r) => fired.Set()));
            Assert.True(fired.WaitOne(5000));
        }
    }
}
