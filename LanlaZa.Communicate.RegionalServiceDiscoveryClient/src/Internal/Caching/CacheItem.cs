/*
 * Holds one lazily loaded value together with its load time. A one-slot semaphore lets only one
 * caller check or refresh it at a time, so concurrent callers wait for a single load and then
 * reuse its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching
{
    internal class CacheItem<TValue>
    {
        private TValue _value;
        private DateTime _utcCreationTime;
        private readonly SemaphoreSlim _itemLock;

        public CacheItem()
        {
            _itemLock = new SemaphoreSlim(1);
            _utcCreationTime = DateTime.MinValue;
        }

        public async Task<TValue> GetOrCreateValue(
            Func<DateTime> utcDateTimeProvider, 
            TimeSpan itemTimeout,
            Func<CancellationToken, Task<TValue>> valueFactory,
            CancellationToken cancellationToken)
        {
            // Taken before try, so a cancelled wait never releases a semaphore it did not take.
            await _itemLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_value != null && IsStillValid(utcDateTimeProvider(), itemTimeout))
                {
                    return _value;
                }

                // The time is read before the load, so a value's age counts from the start of the
                // request. With a one-day timeout, a value loaded at 10:00 is reloaded from 10:00
                // the next day, when the strict comparison fails.
                DateTime newValueCreationTime = utcDateTimeProvider();
                
                // If this throws or is cancelled, nothing is stored and the next caller retries.
                TValue newValue = await valueFactory(cancellationToken).ConfigureAwait(false);
                SetValue(newValueCreationTime, newValue);

                return newValue;
            }
            finally
            {
                _itemLock.Release();
            }
        }

        private bool IsStillValid(DateTime utcNow, TimeSpan itemTimeout)
        {
            return _utcCreationTime + itemTimeout > utcNow;
        }

        private void SetValue(DateTime utcCreationTime, TValue value)
        {
            _value = value;
            _utcCreationTime = utcCreationTime;
        }
    }
}
