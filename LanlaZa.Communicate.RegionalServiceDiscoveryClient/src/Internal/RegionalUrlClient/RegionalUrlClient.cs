/*
 * Fetches the list of regional services from the discovery endpoint, without any identity token,
 * and turns it into a dictionary from region id to service URL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.RegionalUrlClient
{
    internal class RegionalUrlClient : IRegionalUrlClient
    {
        private readonly ApiRequestHelper _apiRequestHelper;
        private readonly string _serviceDiscoveryEndpoint;

        public RegionalUrlClient(ApiRequestHelper apiRequestHelper, string serviceDiscoveryEndpoint)
        {
            _apiRequestHelper = apiRequestHelper;
            _serviceDiscoveryEndpoint = serviceDiscoveryEndpoint;
        }

        public async Task<IDictionary<int, string>> GetRegionalServiceUrls(CancellationToken cancellationToken)
        {
            var response = await _apiRequestHelper.BasicGetRequest<IEnumerable<RegionalUrlEntryDto>>($"{_serviceDiscoveryEndpoint}/regional-services", cancellationToken: cancellationToken).ConfigureAwait(false);

            // Duplicate region ids in the reply make ToDictionary throw ArgumentException, so the
            // whole fetch fails rather than keeping one of the entries.
            return response.ToDictionary(
                regionEntry => regionEntry.RegionId,
                regionEntry => regionEntry.Service);
        }
    }

    /// <summary>
    /// Bound by Json.NET through its public fields rather than properties.
    /// </summary>
    internal class RegionalUrlEntryDto
    {
        public int RegionId;
        public string Service;
    }
}
