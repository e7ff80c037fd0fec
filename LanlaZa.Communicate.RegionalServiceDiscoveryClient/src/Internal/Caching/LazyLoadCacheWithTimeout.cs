/*
 * Keeps one cache item per key, created on first request, and leaves loading and expiry to that
 * item, so each key is refreshed on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching
{
    internal class LazyLoadCacheWithTimeout<TKey, TValue>
    {
        private readonly IDictionary<TKey, CacheItem<TValue>> _cache;
        private readonly Func<DateTime> _utcDateTimeProvider;
        private readonly TimeSpan _itemTimeout;
        private readonly object _cacheLock;

        public LazyLoadCacheWithTimeout(Func<DateTime> utcDateTimeProvider, TimeSpan itemTimeout)
        {
            _cache = new Dictionary<TKey, CacheItem<TValue>>();
            _cacheLock = new object();
            _utcDateTimeProvider = utcDateTimeProvider;
            _itemTimeout = itemTimeout;
        }

        public async Task<TValue> GetOrCreateValue(TKey key, Func<TKey, CancellationToken, Task<TValue>> valueFactory, CancellationToken cancellationToken = default)
        {
            CacheItem<TValue> item;
            // The lock covers only the lookup and the insert. The load is awaited outside it,
            // since await is not allowed inside a lock, so a slow load for one key does not hold
            // up lookups for other keys.
            lock (_cacheLock)
            {
                if (!_cache.TryGetValue(key, out item))
                {
                    item = new CacheItem<TValue>();
                    _cache.Add(key, item);
                }
            }

            return await item
                .GetOrCreateValue(_utcDateTimeProvider, _itemTimeout, ct => valueFactory(key, ct), cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
