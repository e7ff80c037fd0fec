/*
 * Hands out case origin clients that share one request helper and one region cache per factory
 * instance. The creator it returns calls the service directly every time. Each mapper wraps a new
 * client in the shared cache, so mappers from the same factory reuse each other's lookups for up
 * to a day.
 */
using System;
using System.Net.Http;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    public class CaseOriginServiceFactory
    {
        private readonly ApiRequestHelper _apiRequestHelper;
        /// <summary>
        /// Keyed by case origin, so equal origins written in any letter case hit the same entry
        /// across all mappers this factory creates.
        /// </summary>
        private readonly LazyLoadCacheWithTimeout<CaseOrigin, int> _lazyLoadCaseOriginCache;
        private readonly string _caseOriginServiceEndpoint;
        private static readonly TimeSpan _caseOriginCacheTimeout = TimeSpan.FromDays(1);

        public CaseOriginServiceFactory(HttpClient httpClient, ClientSoftwareInformation clientSoftwareInformation, string caseOriginServiceEndpoint)
        {
            var headerUtility = new HeaderUtility(clientSoftwareInformation);

            _apiRequestHelper = new ApiRequestHelper(httpClient, headerUtility);
            _lazyLoadCaseOriginCache = new LazyLoadCacheWithTimeout<CaseOrigin, int>(() => DateTime.UtcNow, _caseOriginCacheTimeout);
            _caseOriginServiceEndpoint = caseOriginServiceEndpoint;
        }

        public ICaseOriginCreator CreateCaseOriginCreator()
        {
            return CreateCaseOriginClient();
        }

        public ICaseOriginMapper CreateCaseOriginMapper()
        {
             // The client holds only the shared helper and the endpoint; all caching state lives
             // in the factory's cache.
             return new CachedCaseOriginMapper(_lazyLoadCaseOriginCache, CreateCaseOriginClient());
        }

        private CaseOriginClient CreateCaseOriginClient()
        {
            return new CaseOriginClient(_apiRequestHelper, _caseOriginServiceEndpoint);
        }
    }
}
