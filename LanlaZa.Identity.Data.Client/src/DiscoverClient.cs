/*
 * Fetches the identity service's discovery document and deserializes it into an
 * IdentityApiDiscovery, the object other clients read endpoint addresses from.
 * DiscoveryDocumentRequest holds the service's base address and resolves a fixed relative path
 * against it. The HttpClient extension methods then send a GET to that address, check the response
 * with VerifySuccessAsync and read the body.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client {

    public class DiscoveryDocumentRequest {
        /// <summary>
        /// The base address of the identity to get the discovery document from.
        /// </summary>
        public Uri Address { get; set; }

        public DiscoveryDocumentRequest(string address) : this(new Uri(address)) { }
        
        public DiscoveryDocumentRequest(Uri address) {
            Address = address;
        }

        public Uri GetDiscoveryAddress() {
            // This is relative resolution, so a trailing slash on Address matters: with the slash,
            // the last path segment of the base is kept; without it, that segment is replaced by
            // the relative path.
            return new Uri(Address, "api/.discover/api-configuration/v1");
        }
    }

    public static class HttpClientDiscoveryExtensions {
        public static async Task<IdentityApiDiscovery> GetDiscoveryDocumentAsync(this HttpClient client, string address,
            CancellationToken cancellationToken = default(CancellationToken)) {
            var request = new DiscoveryDocumentRequest(address);
            return await client.GetDiscoveryDocumentAsync(request, cancellationToken);
        }

        public static async Task<IdentityApiDiscovery> GetDiscoveryDocumentAsync(this HttpClient client, DiscoveryDocumentRequest request,
            CancellationToken cancellationToken = default(CancellationToken)) {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, request.GetDiscoveryAddress().OriginalString);

            // The continuation after this await does not resume on the captured synchronization
            // context.
            var response = await client.SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            
            await response.VerifySuccessAsync();
            return await response.ReadAsAsync<IdentityApiDiscovery>();
        }
    }
}
