/*
 * Resolves a region id to its service URL from a region map that is fetched as a whole and cached.
 * After the first call, lookups make no request until the cache timeout passes. Both methods read
 * through the same cached value and pass the client's fetch method as the loader.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.RegionalUrlProvider
{
    internal class RegionalServiceUrlProvider : IRegionalServiceUrlProvider
    {
        private LazyLoadValueWithTimeout<IDictionary<int, string>> _regionalServiceUrlsCache;
        private readonly IRegionalUrlClient _regionalUrlClient;

        public RegionalServiceUrlProvider(
            LazyLoadValueWithTimeout<IDictionary<int, string>> regionalServiceUrlsCache,
            IRegionalUrlClient regionalUrlClient)
        {
            _regionalServiceUrlsCache = regionalServiceUrlsCache;
            _regionalUrlClient = regionalUrlClient;
        }

        public async Task<string> GetUrl(int regionId, CancellationToken cancellationToken)
        {
            var urlCache = await _regionalServiceUrlsCache.GetOrCreateValue(_regionalUrlClient.GetRegionalServiceUrls, cancellationToken).ConfigureAwait(false);

            // An unknown region does not trigger a refetch; it throws ArgumentException at once,
            // and the region can only appear after the cached map expires.
            if (!urlCache.TryGetValue(regionId, out var regionalServiceUrl))
            {
                throw new ArgumentException($"Service is not available in region '{regionId}'");
            }

            return regionalServiceUrl;
        }
        
        public async Task<IDictionary<int, string>> GetAllUrls(CancellationToken cancellationToken = default)
        {
            return await _regionalServiceUrlsCache.GetOrCreateValue(_regionalUrlClient.GetRegionalServiceUrls, cancellationToken).ConfigureAwait(false);
        }
    }
}
