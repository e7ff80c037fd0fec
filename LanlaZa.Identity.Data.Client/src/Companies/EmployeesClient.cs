/*
 * Wraps the employees sub-resource of a company in the identity API as authenticated HTTP calls.
 * Each operation comes as a pair. The Guid-based overload builds a URI under
 * IdentityApiDiscovery.CompaniesEndpoint/{companyId}/employees and delegates to the Uri-based
 * overload. That overload creates the HttpRequestMessage, attaches the token with SetBearerToken
 * and sends it through the inherited GetAndVerifyResponseAsync, reading a result with ReadAsAsync
 * where one is expected. Callers holding a ready-made link can call the Uri overloads directly and
 * skip all path building, while paged reads get page and pageSize added to the query by
 * AddPaginationToUri.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;
#nullable enable

namespace LanlaZa.Identity.Data.Client.Companies
{
    /// <summary>
    /// Declared internal, so code outside this assembly normally works with it through
    /// IEmployeesClient.
    /// </summary>
    internal class EmployeesClient : BaseIdentityClient, IEmployeesClient
    {
        public EmployeesClient(IdentityApiDiscovery identityApiDiscovery)
            : base(identityApiDiscovery)
        {
        }

        public EmployeesClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client)
            : base(identityApiDiscovery, client)
        {
        }

        public async Task<Employee> AddAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees");
            return await AddAsync(token, requestUri, userId, cancellationToken);
        }

        public async Task<Employee> AddAsync(string token, Uri requestUri, Guid userId, CancellationToken cancellationToken = default)
        {
            // Adding is a PUT whose JSON body is built from an anonymous object with the single
            // member userId, and the response is read back as an Employee.
            var request = new HttpRequestMessage(HttpMethod.Put, requestUri)
            {
                Content = GetJsonContentFromObject(new { userId })
            };
            request.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<Employee>();
        }

        public async Task DeleteAllAsync(string token, Guid companyId, CancellationToken cancellationToken = default)
        {
            // This URI ends with a slash after employees, unlike the add and list paths, and the
            // delete request carries no body.
            Uri requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees/");
            await DeleteAllAsync(token, requestUri, cancellationToken);
        }

        public async Task DeleteAllAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task DeleteAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default)
        {
            Uri requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees/{userId}");
            await DeleteAsync(token, requestUri, userId, cancellationToken);
        }

        public async Task DeleteAsync(string token, Uri requestUri, Guid userId, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<PagedResult<Employee>> GetAllAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees");
            return await GetAllAsync(token, requestUri, page, pageSize, cancellationToken);
        }

        public async Task<PagedResult<Employee>> GetAllAsync(string token, Uri requestUri, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // The parameter is replaced with a copy that carries the paging query, so any query
            // already in the caller's URI is kept and page and pageSize are added after it.
            requestUri = AddPaginationToUri(requestUri, page, pageSize);
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<PagedResult<Employee>>();
        }

        /// <summary>
        /// Takes userId before companyId, the reverse of the other Guid overloads in this class,
        /// while the path still puts companyId first.
        /// </summary>
        public async Task<Employee> GetAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees/{userId}");
            return await GetAsync(token, requestUri, cancellationToken);
        }

        public async Task<Employee> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<Employee>();
        }

        public async Task AddRoleToEmployeeAsync(string token, Guid companyId, Guid userId, string roleName, CancellationToken cancellationToken = default)
        {
            // roleName becomes the last path segment and the PUT carries no body, so the role is
            // identified by the URI alone.
            var requestUri = new Uri($"{ (IdentityApiDiscovery.CompaniesEndpoint)}/{companyId}/employees/{userId}/roles/{roleName}");
            await AddRoleToEmployeeAsync(token, requestUri, cancellationToken);
        }

        public async Task AddRoleToEmployeeAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, requestUri);
            request.SetBearerToken(token);

            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Returns a new Uri with page and pageSize appended. With no existing query, "" becomes
        /// "?", the separator is "" and the result query is page=2&amp;pageSize=50. With an
        /// existing ?sort=name, the separator is "&amp;" and the result is
        /// sort=name&amp;page=2&amp;pageSize=50. The values are not range-checked, so a page of 0
        /// or a negative size reaches the server unchanged.
        /// </summary>
        private static Uri AddPaginationToUri(Uri requestUri, int page, int pageSize)
        {
            var uriBuilder = new UriBuilder(requestUri);
            var query = uriBuilder.Query;
            // UriBuilder.Query is empty when the URI has no query, so a single '?' is prefixed to
            // give the string the same shape in both cases.
            if (!query.StartsWith("?"))
            {
                query = "?" + query;
            }

            var sBuilder = new StringBuilder(query);
            // A query that is only "?" needs no '&' before page, while one that already holds
            // parameters does.
            string separator = query.EndsWith("?") ? "" : "&";
            sBuilder.Append($"{separator}page={page}");
            sBuilder.Append($"&pageSize={pageSize}");
            // The string assigned here has its leading '?' removed, because the setter adds one
            // on some platforms and keeps a single one on others.
            uriBuilder.Query = sBuilder.ToString(1, sBuilder.Length - 1);

            return uriBuilder.Uri;
        }
    }
}
