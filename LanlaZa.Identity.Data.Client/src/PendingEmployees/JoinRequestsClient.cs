/*
 * Sends the identity service's join-request calls, with addresses built from the discovery
 * document's users and companies endpoints. A user creates a request by POST under
 * users/{userId}/joinRequests/{companyId}. The company reads, accepts or deletes it under
 * companies/{companyId}/joinRequests/{userId}, where the method alone tells accept (POST) from
 * delete (DELETE) from read (GET). Every request carries the bearer token and goes through the
 * base class's GetAndVerifyResponseAsync. Reads share GetAsync, which deserializes the response
 * body into the asked type.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.PendingEmployees
{
    /// <summary>
    /// The mirror of invitations: a user asks to join under the user's resource, and the company
    /// accepts or deletes the request under its own.
    /// </summary>
    internal class JoinRequestsClient : BaseIdentityClient, IJoinRequestsClient
    {
        public JoinRequestsClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client)
        {
        }

        public async Task RequestToJoinAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            // User side: the user's id comes first in the path and the company's id last.
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/joinRequests/{companyId}"));
            request.SetBearerToken(token);
            // The response is not read; the call returns once the exchange completes.
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<PagedResult<JoinRequest>> GetCompanyJoinRequestsAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Builds the first or a later page, then hands it to the Uri overload, which callers
            // may also use with an address built elsewhere.
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/joinRequests?page={page}&pageSize={pageSize}");
            return await GetCompanyJoinRequestsAsync(token, requestUri, cancellationToken);
        }

        public async Task<PagedResult<JoinRequest>> GetCompanyJoinRequestsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            return await GetAsync<PagedResult<JoinRequest>>(token, requestUri, cancellationToken);
        }

        public async Task<JoinRequest> GetJoinRequestAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            return await GetAsync<JoinRequest>(token, requestUri, cancellationToken);
        }

        public async Task<JoinRequest> GetJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            // Same address as accept and delete; only the GET method sets it apart.
            return await GetJoinRequestAsync(token, new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/joinRequests/{userId}"), cancellationToken);
        }

        public async Task AcceptJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            // Accepting is a POST on the company side, the mirror of the user's POST in
            // RequestToJoinAsync.
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/joinRequests/{userId}"));
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task DeleteJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            // Same address as accept, sent as DELETE.
            var request = new HttpRequestMessage(HttpMethod.Delete, new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/joinRequests/{userId}"));
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<PagedResult<JoinRequest>> GetUserJoinRequestsAsync(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // The user-side list, paged like the company list.
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/joinRequests?page={page}&pageSize={pageSize}");
            return await GetUserJoinRequestsAsync(token, requestUri, cancellationToken);
        }

        public async Task<PagedResult<JoinRequest>> GetUserJoinRequestsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            return await GetAsync<PagedResult<JoinRequest>>(token, requestUri, cancellationToken);
        }

        /// <summary>
        /// The shared read path for every GET in this class.
        /// </summary>
        private async Task<T> GetAsync<T>(string token, Uri requestUri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            // The inner await yields the response and the outer one reads its content as T.
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<T>();
        }
    }
}
