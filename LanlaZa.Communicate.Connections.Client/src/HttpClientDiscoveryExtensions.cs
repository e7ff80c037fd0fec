/*
 * Fetches and deserializes the discovery document from the address given by the request.
 */
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.Connections.Client
{
    public static class HttpClientDiscoveryExtensions
    {
        /// <summary>
        /// Fetches the discovery document that names the service's endpoints; a failing status
        /// throws HttpRequestException.
        /// </summary>
        public static async Task<ConnectionApiDiscovery> GetDiscoveryDocumentAsync(this HttpClient client, DiscoveryDocumentRequest request,
            CancellationToken cancellationToken = default)
        {
            var response = await client.GetAsync(request.GetDiscoveryAddress(), cancellationToken);
            response.EnsureSuccessStatusCode();
            // Reuses the connections client's options, so names are read regardless of case here
            // too.
            return JsonSerializer.Deserialize<ConnectionApiDiscovery>(await response.Content.ReadAsStringAsync(), ConnectionsClient.ReadOptions);
        }
    }
}
