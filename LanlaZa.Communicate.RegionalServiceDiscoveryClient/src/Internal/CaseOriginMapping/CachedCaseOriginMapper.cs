/*
 * Answers region lookups for a case origin from a shared timed cache and calls the wrapped mapper
 * only when that origin has no fresh entry.
 */
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping
{
    internal class CachedCaseOriginMapper : ICaseOriginMapper
    {
        private LazyLoadCacheWithTimeout<CaseOrigin, int> _caseOriginToRegionCache;
        private readonly ICaseOriginMapper _caseOriginClient;

        public CachedCaseOriginMapper(LazyLoadCacheWithTimeout<CaseOrigin, int> caseOriginToRegionCache, ICaseOriginMapper caseOriginClient)
        {
            _caseOriginToRegionCache = caseOriginToRegionCache;
            _caseOriginClient = caseOriginClient;
        }

        public async Task<int> GetRegion(string identityToken, CaseOrigin caseOrigin, CancellationToken cancellationToken)
        {
            // The cache key is the origin alone. The token of whichever call triggers a load is
            // used for that request, and the stored region is then returned to later callers
            // whatever their token.
            return await _caseOriginToRegionCache.GetOrCreateValue(caseOrigin, (key, cancel) => _caseOriginClient.GetRegion(identityToken, key, cancel), cancellationToken).ConfigureAwait(false);
        }
    }
}
