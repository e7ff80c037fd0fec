/*
 * Assembles a regional service URL provider. A header utility feeds a request helper, the helper
 * serves the region URL client, and the client's map is kept in a single-value cache that uses the
 * UTC clock. Each Create call builds its own cache, so providers from separate calls fetch and
 * hold separate copies of the map.
 */
using System;
using System.Net.Http;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.Caching;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.RegionalUrlClient;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.RegionalUrlProvider;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    public static class RegionalServiceUrlProviderFactory
    {
        /// <summary>
        /// With this one-day timeout, a map fetched at 08:00 is served until just before 08:00 the
        /// next day.
        /// </summary>
        private static readonly TimeSpan _serviceDiscoveryInfoTimeout = TimeSpan.FromDays(1);

        public static IRegionalServiceUrlProvider Create(HttpClient httpClient, ClientSoftwareInformation clientSoftwareInformation, string serviceDiscoveryEndpoint)
        {
            HeaderUtility clientSoftwareInformationHelper = new HeaderUtility(clientSoftwareInformation);
            ApiRequestHelper apiRequestHelper = new ApiRequestHelper(httpClient, clientSoftwareInformationHelper);

            RegionalUrlClient client = new RegionalUrlClient(apiRequestHelper, serviceDiscoveryEndpoint);

            LazyLoadValueWithTimeout<System.Collections.Generic.IDictionary<int, string>> cache = new LazyLoadValueWithTimeout<System.Collections.Generic.IDictionary<int, string>>(() => DateTime.UtcNow, _serviceDiscoveryInfoTimeout);

            return new RegionalServiceUrlProvider(cache, client);
        }
    }
}
