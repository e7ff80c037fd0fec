/*
 * Issues authenticated GET requests against the authorization endpoint of the identity API and
 * turns each response body into a role, context, user or id-list result. Every method follows the
 * same steps. It builds a URI from IdentityApiDiscovery.AuthorizationEndpoint, creates a GET
 * HttpRequestMessage and attaches the caller's token with SetBearerToken. It then passes the
 * request and the cancellation token to the inherited GetAndVerifyResponseAsync and reads the body
 * with ReadAsAsync. No state is declared here, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Authorization
{
    /// <summary>
    /// Sends each request through members inherited from BaseIdentityClient and reads the endpoint
    /// base address from the IdentityApiDiscovery supplied at construction.
    /// </summary>
    public class AuthorizationClient : BaseIdentityClient, IAuthorizationClient
    {
        /// <summary>
        /// Passes only the discovery object to the base, leaving the choice of HttpClient to
        /// BaseIdentityClient.
        /// </summary>
        public AuthorizationClient(IdentityApiDiscovery identityApiDiscovery) 
            : base(identityApiDiscovery)
        {
        }

        /// <summary>
        /// Passes a caller-supplied HttpClient on to the base together with the discovery object.
        /// </summary>
        public AuthorizationClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) 
            : base(identityApiDiscovery, client)
        {
        }

        public async Task<AggregatedUserRoles> GetAggregatedRolesAsync(string token, Guid id, Guid? companyId, CancellationToken cancellationToken = default)
        {
            var requestUri = $"{IdentityApiDiscovery.AuthorizationEndpoint}/{id}/roles";
            // A null companyId leaves the URI without a query string. A value is written in the
            // default hyphenated Guid form, e.g.
            // ".../{id}/roles?companyId=0f8fad5b-d9cb-469f-a165-70867728950e".
            if (companyId != null)
            {
                requestUri += $"?companyId={companyId}";
            }
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<AggregatedUserRoles>();
        }

        public async Task<AuthorizationContext> GetAuthorizationContextAsync(string token, Guid id, Guid? companyId, CancellationToken cancellationToken = default)
        {
            var requestUri = $"{IdentityApiDiscovery.AuthorizationEndpoint}/{id}/context";
            // Applies the same optional company filter as the roles request, here to the context
            // path.
            if (companyId != null)
            {
                requestUri += $"?companyId={companyId}";
            }
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<AuthorizationContext>();
        }

        public async Task<AuthorizationContext> GetUserAuthorizationContext(string token, Guid id, CancellationToken cancellationToken)
        {
            // Unlike the other context requests, this path never carries a companyId query. The
            // cancellation token has no default here, so callers must pass one.
            var requestUri = $"{IdentityApiDiscovery.AuthorizationEndpoint}/{id}/usercontext";
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<AuthorizationContext>();
        }

        public async Task<AuthorizationContext> GetExternalAuthorizationContext(string token, Guid userId, Guid? companyId, CancellationToken cancellationToken)
        {
            // Uses userId where the other paths use id, and appends the company filter exactly as
            // the roles request does.
            var requestUri = $"{IdentityApiDiscovery.AuthorizationEndpoint}/{userId}/externalContext";
            if (companyId != null)
            {
                requestUri += $"?companyId={companyId}";
            }
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<AuthorizationContext>();
        }

        public async Task<User> GetUserByLogin(string token, string loginProvider, string providerKey, CancellationToken cancellationToken = default)
        {
            // The provider name and key are appended as two consecutive path segments, so their
            // order in the call decides which segment the server reads as which.
            var requestUri = IdentityApiDiscovery.AuthorizationEndpoint + "/GetUserByLogin/" + loginProvider + "/" + providerKey;
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<User>();
        }

        public async Task<List<Guid>> GetCompanyIdsByTenantId(string token, string loginProvider, string tenantId, CancellationToken cancellationToken = default)
        {
            // Uses the same two-segment layout as the login lookup, with tenantId in place of the
            // provider key, and reads the response body as a list of Guid values.
            var requestUri = IdentityApiDiscovery.AuthorizationEndpoint + "/GetCompanyIdsByTenantId/" + loginProvider + "/" + tenantId;
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<List<Guid>>();
        }

        public async Task<List<Guid>> Get3ShapeCompanyIds(string token, CancellationToken cancellationToken = default)
        {
            // The path is fixed and has no user or company segment, so the only input that varies
            // per call is the bearer token.
            var requestUri = IdentityApiDiscovery.AuthorizationEndpoint + "/valnoBexCompanies";
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<List<Guid>>();
        }
    }
}
