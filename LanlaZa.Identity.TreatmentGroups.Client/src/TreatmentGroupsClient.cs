/*
 * Builds each request URL from one endpoint, sends it through the instance's HttpClient with an
 * optional bearer token and JSON body, and turns the reply into a model or a typed exception.
 * Every public method picks the HTTP method, path and body, then calls one of two private
 * SendAsync overloads. The raw one sends the request and checks the status. The generic one also
 * parses the body as case-insensitive JSON. Paths hang off two prefixes fixed at construction, so
 * the endpoint can't change afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.TreatmentGroups.Client.Exceptions;
using LanlaZa.Identity.TreatmentGroups.Client.Models;
using LanlaZa.Identity.TreatmentGroups.Dto;

namespace LanlaZa.Identity.TreatmentGroups.Client
{
    /// <summary>
    /// Talks to the treatment groups service under {endpoint}/api, with the conventions of the
    /// identity data clients: bearer token on every call but the logo, page and pageSize in the
    /// query, lists of ids posted as JSON, HEAD for existence. Failing statuses become the typed
    /// errors of Client.Exceptions.
    /// </summary>
    public class TreatmentGroupsClient : ITreatmentGroupsClient
    {
        /// <summary>
        /// Case-insensitive names let camelCase JSON fields fill PascalCase model properties;
        /// serializing request bodies uses default options instead.
        /// </summary>
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private readonly string _groups;
        private readonly string _api;

        /// <summary>
        /// Creates a fresh HttpClient for this instance; the two-argument form lets the caller
        /// supply and share one.
        /// </summary>
        public TreatmentGroupsClient(string endpoint) : this(endpoint, new HttpClient()) { }

        public TreatmentGroupsClient(string endpoint, HttpClient client)
        {
            // All trailing slashes are trimmed before appending, so an endpoint ending in "/" or
            // "//" still yields exactly one slash before "api"; _groups then extends _api with
            // "/treatmentgroups".
            _api = endpoint.TrimEnd('/') + "/api";
            _groups = _api + "/treatmentgroups";
            Client = client;
        }

        public HttpClient Client { get; }

        public Task<List<TreatmentGroup>> GetMultiple(string token, List<Guid> ids, CancellationToken cancellationToken = default)
            => SendAsync<List<TreatmentGroup>>(HttpMethod.Post, $"{_groups}/find", token, ids, cancellationToken);

        /// <summary>
        /// page and pageSize go into the query unchecked, defaulting to 1 and 100; the ids travel
        /// in the POST body as a JSON array.
        /// </summary>
        public Task<PagedResult<TreatmentGroup>> GetMultiplePaged(string token, List<Guid> ids, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
            => SendAsync<PagedResult<TreatmentGroup>>(HttpMethod.Post, $"{_groups}/find/paged?page={page}&pageSize={pageSize}", token, ids, cancellationToken);

        public Task<TreatmentGroup> Get(string token, Guid id, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Get, $"{_groups}/{id}", token, null, cancellationToken);

        /// <summary>
        /// The email is percent-escaped as one path segment, so "a+b@c" is sent as "a%2Bb%40c".
        /// </summary>
        public Task<TreatmentGroup> GetByEmail(string token, string email, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Get, $"{_groups}/email/{Uri.EscapeDataString(email)}", token, null, cancellationToken);

        /// <summary>
        /// Only NotFoundException maps to false; every other failure still throws.
        /// </summary>
        public async Task<bool> Exists(string token, Guid id, CancellationToken cancellationToken = default)
        {
            try
            {
                // HEAD returns no body to parse, so the raw overload is used; a 404 throws
                // NotFoundException inside it before true is reached.
                await SendAsync(HttpMethod.Head, $"{_groups}/{id}", token, null, cancellationToken);
                return true;
            }
            catch (NotFoundException)
            {
                return false;
            }
        }

        public Task<PagedResult<TreatmentGroup>> Search(string token, string query, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
            => SendAsync<PagedResult<TreatmentGroup>>(HttpMethod.Get, $"{_groups}/search?query={Uri.EscapeDataString(query ?? "")}&page={page}&pageSize={pageSize}", token, null, cancellationToken);

        public Task<PagedResult<TreatmentGroup>> GetByCompanyId(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
            => SendAsync<PagedResult<TreatmentGroup>>(HttpMethod.Get, $"{_api}/companies/{companyId}/treatmentgroups?page={page}&pageSize={pageSize}", token, null, cancellationToken);

        public Task<TreatmentGroup> GetDefaultByCompanyId(string token, Guid companyId, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Get, $"{_api}/companies/{companyId}/treatmentgroups/default", token, null, cancellationToken);

        public Task<PagedResult<TreatmentGroup>> GetByUserId(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
            => SendAsync<PagedResult<TreatmentGroup>>(HttpMethod.Get, $"{_api}/users/{userId}/treatmentgroups?page={page}&pageSize={pageSize}", token, null, cancellationToken);

        /// <summary>
        /// Parameter order differs from the path: userId comes first here, but companyId comes
        /// first in the URL.
        /// </summary>
        public Task<List<TreatmentGroup>> GetByCompanyAndUserId(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default)
            => SendAsync<List<TreatmentGroup>>(HttpMethod.Get, $"{_api}/companies/{companyId}/users/{userId}/treatmentgroups", token, null, cancellationToken);

        /// <summary>
        /// The service takes the current company from the token.
        /// </summary>
        public Task<PagedResult<TreatmentGroup>> GetForCurrentCompanyByUserId(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
            => SendAsync<PagedResult<TreatmentGroup>>(HttpMethod.Get, $"{_api}/companies/current/users/{userId}/treatmentgroups?page={page}&pageSize={pageSize}", token, null, cancellationToken);

        /// <summary>
        /// The model is serialized with default options, so its property names go out as declared.
        /// </summary>
        public Task<TreatmentGroup> Create(string token, CreateTreatmentGroupModel createTreatmentGroupModel, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Post, _groups, token, createTreatmentGroupModel, cancellationToken);

        public Task Delete(string token, Guid id, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Delete, $"{_groups}/{id}", token, null, cancellationToken);

        /// <summary>
        /// Sent without a token; the body is the image itself.
        /// </summary>
        public async Task<Logo> GetLogo(string id, CancellationToken cancellationToken = default)
        {
            var response = await SendAsync(HttpMethod.Get, $"{_groups}/{id}/logo", null, null, cancellationToken);
            // The body is read as raw bytes and wrapped in a Logo, with no JSON parsing; a failing
            // status has already thrown inside SendAsync.
            return new Logo { Content = await response.Content.ReadAsByteArrayAsync() };
        }

        /// <summary>
        /// The anonymous object serializes to a JSON object with a single "email" field, named
        /// after the parameter.
        /// </summary>
        public Task<TreatmentGroup> UpdateEmail(string token, Guid id, string email, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Put, $"{_groups}/{id}/email", token, new { email }, cancellationToken);

        public Task<TreatmentGroup> UpdateName(string token, Guid id, string name, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Put, $"{_groups}/{id}/name", token, new { name }, cancellationToken);

        /// <summary>
        /// No body is sent, so the PUT has no content and no Content-Type.
        /// </summary>
        public Task<TreatmentGroup> SetDefault(string token, Guid id, CancellationToken cancellationToken = default)
            => SendAsync<TreatmentGroup>(HttpMethod.Put, $"{_groups}/{id}/default", token, null, cancellationToken);

        public Task<List<Guid>> MoveToNewCompany(string token, MoveTreatmentGroupsModel moveTreatmentGroupsModel, CancellationToken cancellationToken = default)
            => SendAsync<List<Guid>>(HttpMethod.Post, $"{_groups}/move", token, moveTreatmentGroupsModel, cancellationToken);

        /// <summary>
        /// The reply body is parsed as a bare JSON boolean.
        /// </summary>
        public Task<bool> DoesAnyBelongToCurrentCompany(string token, List<Guid> ids, CancellationToken cancellationToken = default)
            => SendAsync<bool>(HttpMethod.Post, $"{_groups}/belongToCurrentCompany", token, ids, cancellationToken);

        public Task<bool> IsMemberOfAny(string token, List<Guid> ids, CancellationToken cancellationToken = default)
            => SendAsync<bool>(HttpMethod.Post, $"{_groups}/isMemberOfAny", token, ids, cancellationToken);

        private async Task<T> SendAsync<T>(HttpMethod method, string uri, string token, object body, CancellationToken cancellationToken)
        {
            var response = await SendAsync(method, uri, token, body, cancellationToken);
            // Reads the whole body as a string before parsing; an empty body makes JsonSerializer
            // throw, so this overload suits only calls that always return JSON.
            return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(), ReadOptions);
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, string token, object body, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, uri);
            // A null token skips the header entirely instead of sending "Bearer" with nothing
            // after it.
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                // The body is UTF-8 JSON; a null body means the request goes out with no content.
                request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            }

            var response = await Client.SendAsync(request, cancellationToken);
            // On success the response is returned unread, so each caller decides whether to parse
            // JSON, read bytes or ignore it.
            if (response.IsSuccessStatusCode)
            {
                return response;
            }

            // On failure the body text becomes the exception message; when it is empty the status
            // code and reason phrase fill in, so a bare 404 reads like "404 Not Found".
            var message = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(message))
            {
                message = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            // Five statuses map to dedicated exceptions, which is what lets Exists catch just
            // NotFoundException; any other failure, such as 409, becomes an HttpRequestException
            // that keeps the status code.
            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest: throw new BadRequestException(message);
                case HttpStatusCode.Unauthorized: throw new UnauthorizedException(message);
                case HttpStatusCode.Forbidden: throw new ForbiddenException(message);
                case HttpStatusCode.NotFound: throw new NotFoundException(message);
                case HttpStatusCode.InternalServerError: throw new InternalServerErrorException(message);
                default: throw new HttpRequestException(message, null, response.StatusCode);
            }
        }
    }
}
