/*
 * Reads, updates and deletes a user's employments through the identity API. Each operation has a
 * pair of overloads. One builds the address under UsersEndpoint from a user id, plus a company id
 * for a single employment, and forwards to the other. The other accepts any Uri, attaches the
 * bearer token, sends through the shared client with GetAndVerifyResponseAsync and, for reads,
 * deserializes the body.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users {
    internal class EmploymentsClient : BaseIdentityClient, IEmploymentsClient {
        public EmploymentsClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery) { }
        public EmploymentsClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client) { }

        public async Task DeleteAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken)) {
            // For user id U and company id C, the address is UsersEndpoint/U/employments/C, with
            // the Guids in hyphenated form. new Uri throws UriFormatException if UsersEndpoint is
            // not absolute.
            var requestAddress = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/employments/{companyId}");
            await DeleteAsync(token, requestAddress, cancellationToken);
        }
        
        public async Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken)) {
            var delRequest = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            delRequest.SetBearerToken(token);
            // The response is discarded, so the only sign of success is that
            // GetAndVerifyResponseAsync finishes without throwing.
            await GetAndVerifyResponseAsync(delRequest, cancellationToken);
        }

        public async Task<Employment> GetAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken)) {
            var requestAddress = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/employments/{companyId}");
            return await GetAsync(token, requestAddress, cancellationToken);
        }

        public async Task<Employment> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken)) {
            var getRequest = new HttpRequestMessage(HttpMethod.Get, requestUri);
            getRequest.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(getRequest, cancellationToken);
            return await response.ReadAsAsync<Employment>();
        }

        public async Task<EmploymentsResult> GetAllAsync(string token, Guid userId, CancellationToken cancellationToken = default(CancellationToken)) {
            // Same address as the single-employment form but without the company segment;
            // UpdateAsync also puts to this address.
            var requestAddress = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/employments");
            return await GetAllAsync(token, requestAddress, cancellationToken);
        }

        public async Task<EmploymentsResult> GetAllAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken)) {
            var getRequest = new HttpRequestMessage(HttpMethod.Get, requestUri);
            getRequest.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(getRequest, cancellationToken);
            
            return await response.ReadAsAsync<EmploymentsResult>();
        }

        public async Task UpdateAsync(string token, Guid userId, UpdateEmployments updateEmployments, CancellationToken cancellationToken = default) {
            var requestAddress = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{userId}/employments");
            await UpdateAsync(token, requestAddress, updateEmployments, cancellationToken);
        }
        
        public async Task UpdateAsync(string token, Uri requestUri, UpdateEmployments updateEmployments, CancellationToken cancellationToken = default) {
            // System.Text.Json with default options keeps the property name as written, so the
            // body is a JSON object whose DefaultEmployment property holds the chosen Guid.
            var putRequest = new HttpRequestMessage(HttpMethod.Put, requestUri) {
                Content = GetJsonContentFromObject(updateEmployments)
            };
            
            putRequest.SetBearerToken(token);
            await GetAndVerifyResponseAsync(putRequest, cancellationToken);
        }
    }
}
