/*
 * Single-value counterpart of the keyed cache, with one cache item, one clock and one timeout.
 * Each call goes straight to the item, which either returns the stored value or runs the factory
 * passed in that call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching
{
    internal class LazyLoadValueWithTimeout<TValue>
    {
        private readonly CacheItem<TValue> _item;
        private readonly Func<DateTime> _utcDateTimeProvider;
        private readonly TimeSpan _timeout;

        public LazyLoadValueWithTimeout(Func<DateTime> utcDateTimeProvider, TimeSpan timeout)
        {
            _item = new CacheItem<TValue>();
            _utcDateTimeProvider = utcDateTimeProvider;
            _timeout = timeout;
        }

        public async Task<TValue> GetOrCreateValue(Func<CancellationToken, Task<TValue>> valueFactory, CancellationToken cancellationToken = default)
        {
            return await _item
                .GetOrCreateValue(_utcDateTimeProvider, _timeout, valueFactory, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
