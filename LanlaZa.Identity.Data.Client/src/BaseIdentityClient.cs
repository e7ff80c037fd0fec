/*
 * Base for the identity API clients: it keeps the discovery data that derived clients use to build
 * endpoint addresses, and one HttpClient that sends every request. A derived client builds an
 * HttpRequestMessage, may attach JSON from GetJsonContentFromObject, and passes it to
 * GetAndVerifyResponseAsync.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client {
    public abstract class BaseIdentityClient {
        protected readonly IdentityApiDiscovery IdentityApiDiscovery;

        protected BaseIdentityClient(IdentityApiDiscovery identityApiDiscovery) {
            IdentityApiDiscovery = identityApiDiscovery;
            Client = new HttpClient();
        }
        
        protected BaseIdentityClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : this(identityApiDiscovery) {
            Client = client;
        }

        public HttpClient Client { get; }

        protected static StringContent GetJsonContentFromObject(object obj) {
            return new StringContent(JsonSerializer.Serialize(obj), Encoding.UTF8, "application/json");
        }

        protected async Task<HttpResponseMessage> GetAndVerifyResponseAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken) {
            var response = await Client.SendAsync(requestMessage, cancellationToken);
            // Callers get the response only after VerifySuccessAsync has completed without
            // throwing.
            await response.VerifySuccessAsync();
            return response;
        }
    }
}
