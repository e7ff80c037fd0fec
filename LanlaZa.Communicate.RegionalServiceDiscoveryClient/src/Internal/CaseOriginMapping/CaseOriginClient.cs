/*
 * Calls the case origin service directly, with no caching. One request resolves a country code to
 * its current origin and region. The other resolves an origin's country code and version to a
 * region id. Each reply is deserialized into a DTO and then mapped to the public domain type.
 */
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping.Dto;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping
{
    internal class CaseOriginClient : ICaseOriginCreator, ICaseOriginMapper
    {
        private readonly ApiRequestHelper _apiRequestHelper;
        private readonly string _caseOriginServiceEndpoint;

        public CaseOriginClient(ApiRequestHelper apiRequestHelper, string caseOriginServiceEndpoint)
        {
            _apiRequestHelper = apiRequestHelper;
            _caseOriginServiceEndpoint = caseOriginServiceEndpoint;
        }

        public async Task<OriginAndRegion> GetOrigin(string identityToken, string countryCode, CancellationToken cancellationToken = default)
        {
            // The country code goes into the path as given, so "DK" requests .../v1/origins/DK.
            var response = await _apiRequestHelper.BasicGetRequest<CaseOriginResponse>($"{_caseOriginServiceEndpoint}/v1/origins/{countryCode}", identityToken, cancellationToken).ConfigureAwait(false);

            return response.MapToDomain();
        }

        public async Task<int> GetRegion(string identityToken, RegionResolution.CaseOrigin caseOrigin, CancellationToken cancellationToken = default)
        {
            // For an origin ("DK", 3) the path is .../v1/regions/DK/3.
            var response = await _apiRequestHelper.BasicGetRequest<RegionResponse>($"{_caseOriginServiceEndpoint}/v1/regions/{caseOrigin.CountryCode}/{caseOrigin.Version}", identityToken, cancellationToken).ConfigureAwait(false);

            return response.MapToDomain();
        }
    }
}
