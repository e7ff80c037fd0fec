/*
 * Sends a GET request, optionally with a bearer token, stamps client software headers on it and
 * turns a successful JSON reply into the requested type. The active regions, case origin and
 * regional URL clients all route their calls through here.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation;
using Newtonsoft.Json;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal
{
    internal class ApiRequestHelper
    {
        private readonly HttpClient _httpClient;
        private readonly IHeaderUtility _clientSoftwareHeaderUtility;

        public ApiRequestHelper(HttpClient httpClient, IHeaderUtility clientSoftwareHeaderUtility)
        {
            _httpClient = httpClient;
            _clientSoftwareHeaderUtility = clientSoftwareHeaderUtility;
        }

        public async Task<TResponse> BasicGetRequest<TResponse>(string requestUrl, string identityToken = null, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            // A null token, as RegionalUrlClient passes, sends the request with no Authorization
            // header at all.
            if (identityToken != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", identityToken);
            }

            _clientSoftwareHeaderUtility.AddHeaders(request);

            var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // Any non-success status throws HttpRequestException here, so the body of an error
            // reply is never read or deserialized.
            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TResponse>(responseString);
        }
    }
}
