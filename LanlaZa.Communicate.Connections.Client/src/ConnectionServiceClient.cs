/*
 * Calls the connections service over a shared HttpClient. ConnectionServiceClient builds
 * ConnectionsClient from a discovery document that supplies the endpoint address. Each call sends
 * a bearer token, throws on a non-success status, and reads the JSON body with the shared
 * ReadOptions.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.Connections.Client
{
    /// <summary>
    /// Built from the service's discovery document; every sub-client shares the one HttpClient.
    /// </summary>
    public class ConnectionServiceClient : IConnectionServiceClient
    {
        public ConnectionServiceClient(ConnectionApiDiscovery discovery, HttpClient client)
        {
            Client = client;
            Connections = new ConnectionsClient(discovery, client);
        }

        public HttpClient Client { get; }

        public IConnectionsClient Connections { get; }
    }

    internal class ConnectionsClient : IConnectionsClient
    {
        /// <summary>
        /// Shared with the discovery extension, so both read property names regardless of case.
        /// </summary>
        internal static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private readonly ConnectionApiDiscovery _discovery;
        private readonly HttpClient _client;

        public ConnectionsClient(ConnectionApiDiscovery discovery, HttpClient client)
        {
            _discovery = discovery;
            _client = client;
        }

        public async Task<PagedResult<Connection>> GetConnectionsAsync(string token, Guid treatmentGroupId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Filter and paging go in the query string. For example, page 2 with pageSize 50 adds
            // page=2&pageSize=50.
            var request = new HttpRequestMessage(HttpMethod.Get, $"{_discovery.ConnectionsEndpoint}?treatmentGroupId={treatmentGroupId}&page={page}&pageSize={pageSize}");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await _client.SendAsync(request, cancellationToken);
            // A non-success status throws HttpRequestException before the body is read.
            response.EnsureSuccessStatusCode();
            // The body is read as a string and deserialized in one step.
            return JsonSerializer.Deserialize<PagedResult<Connection>>(await response.Content.ReadAsStringAsync(), ReadOptions);
        }
    }
}
