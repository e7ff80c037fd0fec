/*
 * Looks up patients at the identity API by email or id. ExistsAsync sends a HEAD request and turns
 * a NotFoundException into false. The other two methods send a GET and read the body, as a Guid or
 * as raw text. Every method attaches the bearer token and sends through GetAndVerifyResponseAsync.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Client.Patients;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users {
    internal class PatientsClient : BaseIdentityClient, IPatientsClient {
        public PatientsClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client) { }
        
        public async Task<bool> ExistsAsync(string token, string email, CancellationToken cancellationToken = default(CancellationToken)) {
            var requestAddress = IdentityApiDiscovery.PatientsEndpoint + "/" + email;

            var requestMessage = new HttpRequestMessage(HttpMethod.Head, requestAddress);
            requestMessage.SetBearerToken(token);

            // Only a NotFoundException becomes false; any other exception from the request or its
            // check reaches the caller.
            try {
                await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
            }
            catch (NotFoundException) {
                return false;
            }

            return true;
        }

        public async Task<Guid> GetIdByEmailAsync(string token, string email, CancellationToken cancellationToken = default(CancellationToken)) {
            // Unlike ExistsAsync, this builds a Uri first, so a PatientsEndpoint that is not
            // absolute throws UriFormatException here.
            var requestAddress = new Uri(IdentityApiDiscovery.PatientsEndpoint + "/" + email + "/id");

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestAddress);
            requestMessage.SetBearerToken(token);
            
            var response = await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await response.ReadAsAsync<Guid>();
        }

        public async Task<string> GetEmailByIdAsync(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken)) {
            var requestAddress = new Uri($"{IdentityApiDiscovery.PatientsEndpoint}/{id}/email");

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestAddress);
            requestMessage.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
            // The body text is returned as sent, without JSON parsing, so a JSON-quoted string
            // would keep its quotes.
            return await response.Content.ReadAsStringAsync();
        }
    }
}
