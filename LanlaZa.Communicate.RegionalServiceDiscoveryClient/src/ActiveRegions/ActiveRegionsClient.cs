/*
 * Fetches lists of active region ids over HTTP, either for the caller or for one treatment group.
 * Each method builds a URL under the configured endpoint and hands it, with the bearer token, to
 * the request helper. Both constructors end in the same state. The public one builds its own
 * helper from an HttpClient and the client software details. The internal one takes a prebuilt
 * helper, as the factory does.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation;

namespace LanlaZa.Communicate.ActiveRegions.Client
{
    public class ActiveRegionsClient : IActiveRegionsClient
    {
        private readonly ApiRequestHelper _apiRequestHelper;
        private readonly string _activeRegionsServiceEndpoint;

        /// <summary>
        /// Used by ActiveRegionsClientFactory; the helper it receives already carries the header
        /// utility that stamps client software details on each request.
        /// </summary>
        internal ActiveRegionsClient(ApiRequestHelper apiRequestHelper, string activeRegionsServiceEndpoint)
        {
            _apiRequestHelper = apiRequestHelper;
            _activeRegionsServiceEndpoint = activeRegionsServiceEndpoint;
        }

        public ActiveRegionsClient(HttpClient httpClient, string activeRegionsServiceEndpoint, ClientSoftwareInformation clientSoftwareInformation)
            : this(new ApiRequestHelper(httpClient, new HeaderUtility(clientSoftwareInformation)), activeRegionsServiceEndpoint)
        {
        }

        /// <summary>
        /// The caller's own active regions, as a patient identified by the bearer token.
        /// </summary>
        public Task<IEnumerable<int>> GetMyActiveRegions(string identityToken, CancellationToken cancellationToken = default)
        {
            // Sends the same request as GetPatientActiveRegions; the caller is identified only by
            // the token, with no id in the URL.
            return GetPatientActiveRegions(identityToken, cancellationToken);
        }

        public async Task<IEnumerable<int>> GetPatientActiveRegions(string identityToken, CancellationToken cancellationToken)
        {
            return await _apiRequestHelper.BasicGetRequest<IEnumerable<int>>(
                $"{_activeRegionsServiceEndpoint}/regions/patients/me", identityToken, cancellationToken).ConfigureAwait(false);
        }
        
        public async Task<IEnumerable<int>> GetTreatmentGroupActiveRegions(string identityToken, Guid treatmentGroupId, CancellationToken cancellationToken)
        {
            // The Guid is written into the path in its default hyphenated string form.
            return await _apiRequestHelper.BasicGetRequest<IEnumerable<int>>(
                $"{_activeRegionsServiceEndpoint}/regions/treatmentgroups/{treatmentGroupId}", identityToken, cancellationToken).ConfigureAwait(false);
        }
    }
}
