/*
 * Wraps the identity API's invitation endpoints, where a company invites a user and the user
 * accepts or rejects. Every request carries the caller's bearer token and goes through the
 * inherited GetAndVerifyResponseAsync. Each operation comes as a pair of overloads. The one taking
 * ids builds an absolute Uri from IdentityApiDiscovery and forwards to the one taking a ready Uri,
 * which builds and sends the request. Company-side calls sit under CompaniesEndpoint and user-side
 * calls under UsersEndpoint, so an invitation is reached from both sides. Results are the verified
 * response, a bool, or a body read with ReadAsAsync.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.PendingEmployees
{
    /// <summary>
    /// Declares no fields of its own, so one instance can serve any company or user; each call gets
    /// all it needs from its arguments and the base class.
    /// </summary>
    internal class InvitationsClient : BaseIdentityClient, IInvitationsClient
    {
        public InvitationsClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery)
        {
        }

        /// <summary>
        /// Hands a caller-supplied HttpClient, together with the discovery settings, on to the base
        /// class.
        /// </summary>
        public InvitationsClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client)
        {
        }

        public async Task<HttpResponseMessage> CreateAsync(string token, Guid companyId, CreateInvite newInvite, CancellationToken cancellationToken = default)
        {
            // new Uri(string) accepts only an absolute string, so a relative CompaniesEndpoint
            // throws UriFormatException here, before any request exists.
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/invitations");
            return await CreateAsync(token, requestUri, newInvite, cancellationToken);
        }

        /// <summary>
        /// GetJsonContentFromObject serializes newInvite as the POST body, sent to whatever
        /// requestUri the caller passes.
        /// </summary>
        public async Task<HttpResponseMessage> CreateAsync(string token, Uri requestUri, CreateInvite newInvite, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(newInvite);

            return await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<HttpResponseMessage> CancelInvitationAsync(string token, Guid companyId, string userEmail, CancellationToken cancellationToken = default)
        {
            // CancelInvitationAsync and ExistsAsync build this same company/email path. Cancelling
            // sends DELETE and the existence check sends HEAD.
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/invitations/{userEmail}");
            return await CancelInvitationAsync(token, requestUri, cancellationToken);
        }

        public async Task<HttpResponseMessage> CancelInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);

            return await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<bool> ExistsAsync(string token, Guid companyId, string userEmail, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/invitations/{userEmail}");
            return await ExistsAsync(token, requestUri, cancellationToken);
        }

        /// <summary>
        /// The HEAD request carries no body, so the status alone decides the result.
        /// </summary>
        public async Task<bool> ExistsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Head, requestUri);
            request.SetBearerToken(token);
            // A NotFoundException becomes false. Any other exception, including cancellation,
            // passes through to the caller.
            try
            {
                await GetAndVerifyResponseAsync(request, cancellationToken);
                return true;
            }
            catch (NotFoundException)
            {
                return false;
            }
        }

        public async Task<PagedResult<Invitation>> GetCompanyInvitationsAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // For example, page 2 with the default pageSize gives
            // ".../invitations?page=2&pageSize=100". Zero or negative values are not checked here
            // and reach the server unchanged.
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/invitations?page={page}&pageSize={pageSize}");
            return await GetCompanyInvitationsAsync(token, requestUri, cancellationToken);
        }

        public async Task<PagedResult<Invitation>> GetCompanyInvitationsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            // The body is deserialized as one page of invitations plus paging data, not as the
            // full list.
            return await response.ReadAsAsync<PagedResult<Invitation>>();
        }

        public async Task<List<Invitation>> GetUserInvitationsAsync(string token, Guid userId, CancellationToken cancellationToken = default)
        {
            // The user-side list takes no paging parameters and comes back as a plain List rather
            // than a PagedResult.
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/invitations");
            return await GetUserInvitationsAsync(token, requestUri, cancellationToken);
        }

        public async Task<List<Invitation>> GetUserInvitationsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await response.ReadAsAsync<List<Invitation>>();
        }

        public async Task<HttpResponseMessage> AcceptInvitationAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default)
        {
            // Accepting and rejecting address the same user/company path. Accept POSTs to it with
            // no body, and reject sends DELETE.
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/invitations/{companyId}");
            return await AcceptInvitationAsync(token, requestUri, cancellationToken);
        }

        public async Task<HttpResponseMessage> AcceptInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            request.SetBearerToken(token);
            return await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task RejectInvitationAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/invitations/{companyId}");
            await RejectInvitationAsync(token, requestUri, cancellationToken);
        }

        public async Task RejectInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            // The response is only verified and then dropped. A failure reaches the caller only as
            // whatever GetAndVerifyResponseAsync throws.
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }
    }
}
