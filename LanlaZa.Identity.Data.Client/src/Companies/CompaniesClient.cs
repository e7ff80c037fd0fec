/*
 * Wraps the company endpoints of an HTTP identity service: company records, logos, roles,
 * id-provider tenant links, groups and employee listings. Every operation builds an
 * HttpRequestMessage whose address starts from IdentityApiDiscovery.CompaniesEndpoint. It attaches
 * the caller's token through SetBearerToken in all but the logo fetch and passes the request to
 * the base class's GetAndVerifyResponseAsync. The verified response is then dropped, read as a
 * JSON DTO through ReadAsAsync, turned into an id from its Location header, or read as raw bytes.
 * The class declares no fields of its own; the discovery object and any HttpClient given to the
 * constructor go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Companies
{
    /// <summary>
    /// Each public operation has a string-id form that builds a URL under the companies endpoint
    /// and a Uri form that sends the request, so callers holding a link from the service can skip
    /// URL building.
    /// </summary>
    internal class CompaniesClient : BaseIdentityClient, ICompaniesClient
    {
        /// <summary>
        /// This overload passes only the discovery object to the base class, while the next one
        /// also passes a caller-supplied HttpClient.
        /// </summary>
        public CompaniesClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery)
        {
        }

        public CompaniesClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client)
        {
        }

        /// <summary>
        /// Returns the new company's id, read from the Location header of the response rather than
        /// from a body.
        /// </summary>
        public async Task<Guid> CreateAsync(string token, CreateCompany company, string requestId = "", CancellationToken cancellationToken = default)
        {
            // The endpoint reaches HttpRequestMessage as a string, which .NET accepts as either
            // relative or absolute; the methods that first wrap the address in new Uri need an
            // absolute address and throw UriFormatException otherwise.
            string uri = IdentityApiDiscovery.CompaniesEndpoint;

            // The DTO is serialized into the body by the base class's GetJsonContentFromObject,
            // the same helper used for every JSON body in this class.
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = GetJsonContentFromObject(company)
            };
            // The header is added even when requestId is left at its empty default, so the service
            // always receives an X-Request-ID header.
            request.Headers.Add("X-Request-ID", requestId);
            request.SetBearerToken(token);

            // Any failing status surfaces as an exception from GetAndVerifyResponseAsync; nothing
            // below runs on failure.
            var response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return response.ExtractIdFromLocation();
        }

        public async Task DeleteAsync(string token, string companyId, CancellationToken cancellationToken = default)
        {
            // The id is concatenated as is, not escaped, so it must already be a valid URL path
            // segment.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId);
            // The string form only composes "{endpoint}/{companyId}" and delegates, so the request
            // itself is built in one place, the Uri overload; a change to headers or method
            // belongs there.
            await DeleteAsync(token, requestUrl, cancellationToken);
        }

        public async Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            // Used both by the string form and by callers that already hold a link; it sends a
            // DELETE with no body and returns nothing once verification passes.
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task DeleteLogoAsync(string token, string companyId, CancellationToken cancellationToken = default)
        {
            // For companyId "42" this yields "{endpoint}/42/logo", the same address that
            // GetLogoAsync and UploadLogoAsync build, so fetching, uploading and deleting a logo
            // all target one resource and differ only by HTTP method.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/logo");
            await DeleteLogoAsync(token, requestUrl, cancellationToken);
        }

        public async Task DeleteLogoAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<Company> GetAsync(string token, string identifier, CancellationToken cancellationToken = default)
        {
            // Unlike ExistsAsync, which escapes the company name, the identifier is placed into
            // the path unchanged.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + identifier);
            return await GetAsync(token, requestUrl, cancellationToken);
        }

        public async Task<Company> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            // The inner await yields the verified response and the outer one reads its body as a
            // Company; several read methods below use the same form.
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<Company>();
        }

        /// <summary>
        /// This call and its Uri form send no bearer token, unlike every other request here.
        /// </summary>
        public async Task<Logo> GetLogoAsync(string companyId, CancellationToken cancellationToken = default)
        {
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/logo");
            return await GetLogoAsync(requestUrl, cancellationToken);
        }

        public async Task<Logo> GetLogoAsync(Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            var responseMessage = await GetAndVerifyResponseAsync(request, cancellationToken);
            // The body is read as raw bytes rather than through ReadAsAsync because the logo is
            // image data, not JSON.
            var content = await responseMessage.Content.ReadAsByteArrayAsync();
            // ContentType is read without a null check, so a response with no Content-Type header
            // fails when MediaType is read below.
            var mimeType = responseMessage.Content.Headers.ContentType;
            // Href keeps the address that was fetched, so the returned Logo can be handed back to
            // the Uri forms of DeleteLogoAsync or UploadLogoAsync.
            return new Logo { Content = content, ContentType = mimeType.MediaType, Href = requestUri };
        }

        /// <summary>
        /// Null searchFields drops the fields parameter entirely; an empty array still sends
        /// "&amp;fields=" with no value.
        /// </summary>
        public async Task<PagedResult<SearchedCompany>> SearchAsync(string token, string search, string filter, string sort, int page, int pageSize = 100, string[] searchFields = null, CancellationToken cancellationToken = default)
        {
            // Field names are joined with commas exactly as given, with no escaping.
            string fieldParameter = searchFields == null ? "" : "&fields=" + string.Join(",", searchFields);
            // Search, filter and sort are URL encoded; null values become empty parameters.
            var requestUrl = $"{IdentityApiDiscovery.CompaniesEndpoint}/search?search={Uri.EscapeDataString(search ?? "")}&filter={Uri.EscapeDataString(filter ?? "")}&sort={Uri.EscapeDataString(sort ?? "")}&page={page}&pageSize={pageSize}{fieldParameter}";
            // For search "a b", filter null, sort "name", page 2, the default pageSize and fields
            // {"name","city"}, the request targets
            // "{endpoint}/search?search=a%20b&filter=&sort=name&page=2&pageSize=100&fields=name,city".
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            request.SetBearerToken(token);

            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<SearchedCompany>>();
        }

        /// <summary>
        /// Plain listing by search text, unlike SearchAsync, which also takes filter, sort and
        /// field selection.
        /// </summary>
        public async Task<PagedResult<Company>> GetAsync(string token, string search, int page, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Page has no default here, unlike the group and employee listings, which default to
            // page 1; search text "x y" goes out as "search=x%20y".
            var requestUrl = $"{IdentityApiDiscovery.CompaniesEndpoint}?search={Uri.EscapeDataString(search ?? "")}&page={page}&pageSize={pageSize}";
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<Company>>();
        }

        /// <summary>
        /// Posts the id list as the JSON body of a find request so that many ids do not have to fit
        /// in the URL.
        /// </summary>
        public async Task<List<Company>> GetAsync(string token, List<Guid> companyIds, CancellationToken cancellationToken = default)
        {
            // Like CreateAsync, this builds a string address, so it may be relative; the Guid list
            // is serialized as a JSON array in the body.
            string uri = IdentityApiDiscovery.CompaniesEndpoint + "/find";

            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = GetJsonContentFromObject(companyIds)
            };
            request.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            // The result is a plain list with no paging wrapper, unlike the search and listing
            // calls.
            return await response.ReadAsAsync<List<Company>>();
        }

        public async Task<IList<IdProviderTenantLink>> GetIdProviderTenantLinksAsync(string token, Guid companyId, CancellationToken cancellationToken = default)
        {
            // companyId is a Guid, so interpolation formats it as hex digits with hyphens and no
            // escaping is needed; the string-id methods have no such guarantee.
            string uri = $"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/idProviderTenantLinks";

            // The links are fetched with POST and an empty body rather than GET.
            var request = new HttpRequestMessage(HttpMethod.Post, uri);
            request.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await response.ReadAsAsync<IList<IdProviderTenantLink>>();
        }

        public async Task DeleteIdProviderTenantLinkAsync(string token, Guid companyId, Guid id, CancellationToken cancellationToken = default)
        {
            // Both path segments are Guids; id selects one link under the same collection address
            // that GetIdProviderTenantLinksAsync posts to.
            string uri = $"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/idProviderTenantLinks/{id}";

            var request = new HttpRequestMessage(HttpMethod.Delete, uri);
            request.SetBearerToken(token);

            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task UpdateAsync(string token, Guid id, Company company, CancellationToken cancellationToken = default)
        {
            // The Guid id is formatted in its hyphenated form, and new Uri requires the composed
            // address to be absolute, as in the other Uri-building forms.
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{id}");
            await UpdateAsync(token, requestUrl, company, cancellationToken);
        }

        public async Task UpdateAsync(string token, Uri requestUri, Company company, CancellationToken cancellationToken = default)
        {
            // PUT sends the whole Company DTO as the body; no response body is read, so the
            // updated state has to be fetched again with GetAsync if it is needed.
            var request = new HttpRequestMessage(HttpMethod.Put, requestUri)
            {
                Content = GetJsonContentFromObject(company)
            };
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task UploadLogoAsync(string token, string companyId, byte[] logo, LogoMimeTypeEnum mimeType, CancellationToken cancellationToken = default)
        {
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/logo");
            await UploadLogoAsync(token, requestUrl, logo, mimeType, cancellationToken);
        }

        public async Task UploadLogoAsync(string token, Uri requestUri, byte[] logo, LogoMimeTypeEnum mimeType, CancellationToken cancellationToken = default)
        {
            // The enum value indexes this array directly, so the enum members must stay in the
            // order gif, jpeg, png; any other value throws IndexOutOfRangeException before the
            // request is sent.
            string[] mimetypes = { "image/gif", "image/jpeg", "image/png" };
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = new ByteArrayContent(logo),
            };
            // Content-Type is set on the content headers, not the request headers, because .NET
            // keeps that header with the body; for (int)mimeType == 1 this sends "image/jpeg".
            request.Content.Headers.ContentType = new MediaTypeHeaderValue(mimetypes[(int)mimeType]);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task AddRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default)
        {
            // The role name becomes a path segment without escaping, so names containing '/' or
            // '?' reach a different URL.
            var uri = $"{IdentityApiDiscovery.CompaniesEndpoint}/{id}/roles/{roleName}";

            var request = new HttpRequestMessage(HttpMethod.Post, uri);
            request.SetBearerToken(token);

            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task DeleteRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default)
        {
            // Builds the same address as AddRoleAsync; only the HTTP method differs, POST to add
            // and DELETE to remove.
            var uri = $"{IdentityApiDiscovery.CompaniesEndpoint}/{id}/roles/{roleName}";

            var request = new HttpRequestMessage(HttpMethod.Delete, uri);
            request.SetBearerToken(token);

            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Paging goes in the query string while the filter travels as the JSON body of a POST.
        /// </summary>
        public async Task<PagedResult<UsersCompany>> GetCompanies(string token, CompanyFilter companyFilter, int page, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // For page 3 and pageSize 50 the address is "{endpoint}/query?page=3&pageSize=50".
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/query?page={page}&pageSize={pageSize}");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, requestUrl)
            {
                Content = GetJsonContentFromObject(companyFilter)
            };
            request.SetBearerToken(token);

            var response = await GetAndVerifyResponseAsync(request, cancellationToken);

            // Items come back as UsersCompany rather than Company, unlike the other company
            // listings.
            return await response.ReadAsAsync<PagedResult<UsersCompany>>();
        }

        /// <summary>
        /// A HEAD request addressed by company name; only the status decides the result.
        /// </summary>
        public async Task<bool> ExistsAsync(string token, string companyName, CancellationToken cancellationToken = default)
        {
            // Escaping keeps names with spaces or reserved characters inside one segment, so "Acme
            // & Co" becomes "Acme%20%26%20Co"; a null name becomes "", and the HEAD then goes to
            // the endpoint followed by a bare "/".
            var requestUrl = IdentityApiDiscovery.CompaniesEndpoint + "/" + Uri.EscapeDataString(companyName ?? "");

            var request = new HttpRequestMessage(HttpMethod.Head, requestUrl);
            request.SetBearerToken(token);

            try
            {
                // Only NotFoundException maps to false; every other failure still throws to the
                // caller.
                await GetAndVerifyResponseAsync(request, cancellationToken);
            }
            catch (NotFoundException)
            {
                // A NotFoundException from the verify step means that no company answers to that
                // name.
                return false;
            }

            // Reached only when GetAndVerifyResponseAsync returned without throwing; a HEAD
            // response has no body, so nothing is read.
            return true;
        }
        #region Groups

        public async Task DeleteGroupAsync(string token, string companyId, string groupId, CancellationToken cancellationToken = default)
        {
            // The address "{endpoint}/{companyId}/groups/{groupId}" is the one that the member
            // methods below extend with "/employees/{userId}".
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/groups/" + groupId);
            await DeleteGroupAsync(token, requestUrl, cancellationToken);
        }

        public async Task DeleteGroupAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<List<Group>> GetGroupsAsync(string token, string companyId, CancellationToken cancellationToken = default)
        {
            // The same collection address that CreateGroupAsync posts to; a GET here lists the
            // groups.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/groups");
            return await GetGroupsAsync(token, requestUrl, cancellationToken);
        }

        public async Task<List<Group>> GetGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<List<Group>>();
        }

        public async Task<List<Group>> GetAssignableGroupsAsync(string token, string companyId, CancellationToken cancellationToken = default)
        {
            // "assignableGroups" is a separate resource from "groups", but its result has the same
            // List<Group> shape.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/assignableGroups");
            return await GetAssignableGroupsAsync(token, requestUrl, cancellationToken);
        }

        public async Task<List<Group>> GetAssignableGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<List<Group>>();
        }

        public async Task CreateGroupAsync(string token, string companyId, CreateGroup group, string requestId = "", CancellationToken cancellationToken = default)
        {
            // Group creation has no Uri overload, and nothing from the response is returned,
            // unlike CreateAsync, which returns the new id.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/groups");

            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl)
            {
                Content = GetJsonContentFromObject(group)
            };
            // As in CreateAsync, the header is added with requestId even when it is left at the
            // empty default.
            request.Headers.Add("X-Request-ID", requestId);
            request.SetBearerToken(token);

            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Page numbering starts at 1 by default here, and each page holds up to 100 entries unless
        /// pageSize says otherwise.
        /// </summary>
        public async Task<PagedResult<Employee>> GetEmployeesByCompanyGroupAsync(string token, string companyId, string groupId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // For page 2 the address ends in "/employees?page=2&pageSize=100"; the Uri overload
            // takes such an address whole, so paging exists only in this string form.
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/groups/{groupId}/employees?page={page}&pageSize={pageSize}");
            return await GetEmployeesByCompanyGroupAsync(token, requestUrl, cancellationToken);
        }

        /// <summary>
        /// Because paging is already inside requestUri, a caller moving to another page passes a
        /// new address rather than page numbers.
        /// </summary>
        public async Task<PagedResult<Employee>> GetEmployeesByCompanyGroupAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<Employee>>();
        }

        public async Task AddEmployeeToGroupAsync(string token, string companyId, string groupId, string userId, CancellationToken cancellationToken = default)
        {
            // RemoveEmployeeFromGroupAsync builds this identical address, and the HTTP method
            // alone, PUT or DELETE, decides whether the employee is added or removed.
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/groups/" + groupId + "/employees/" + userId);
            await AddEmployeeToGroupAsync(token, requestUrl, cancellationToken);
        }

        public async Task AddEmployeeToGroupAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            // Adding a member is a PUT to the member's own URL with no body.
            var request = new HttpRequestMessage(HttpMethod.Put, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task RemoveEmployeeFromGroupAsync(string token, string companyId, string groupId, string userId, CancellationToken cancellationToken = default)
        {
            var requestUrl = new Uri(IdentityApiDiscovery.CompaniesEndpoint + "/" + companyId + "/groups/" + groupId + "/employees/" + userId);
            await RemoveEmployeeFromGroupAsync(token, requestUrl, cancellationToken);
        }

        public async Task RemoveEmployeeFromGroupAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<PagedResult<Group>> GetEmployeeGroupsAsync(string token, Guid companyId, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Looks up membership from the employee side: the path runs under employees/{userId}
            // rather than groups/{groupId}, with both Guid ids in hyphenated form.
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees/{userId}/groups?page={page}&pageSize={pageSize}");
            return await GetEmployeeGroupsAsync(token, requestUrl, cancellationToken);
        }

        public async Task<PagedResult<Group>> GetEmployeeGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<Group>>();
        }

        public async Task<PagedResult<AssignedRole>> GetEmployeeRolesAsync(string token, Guid companyId, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Same employee path as GetEmployeeGroupsAsync with "/roles" in place of "/groups";
            // the items are AssignedRole.
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees/{userId}/roles?page={page}&pageSize={pageSize}");
            return await GetEmployeeRolesAsync(token, requestUrl, cancellationToken);
        }

        public async Task<PagedResult<AssignedRole>> GetEmployeeRolesAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<AssignedRole>>();
        }

        public async Task<PagedResult<User>> GetEmployeesAsync(string token, string companyId, Guid? groupId, string roleName = null, string email = null, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // A null groupId, roleName or email still sends the parameter with an empty value
            // rather than leaving it out.
            var requestUrl = new Uri($"{IdentityApiDiscovery.CompaniesEndpoint}/{companyId}/employees?groupId={groupId}&roleName={Uri.EscapeDataString(roleName ?? "")}&email={Uri.EscapeDataString(email ?? "")}&page={page}&pageSize={pageSize}");

            // For companyId "c1", groupId null, roleName "Admin Role", email null and default
            // paging, the address above is
            // "{endpoint}/c1/employees?groupId=&roleName=Admin%20Role&email=&page=1&pageSize=100".
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            request.SetBearerToken(token);

            // Items here are User, while GetEmployeesByCompanyGroupAsync returns Employee items
            // for a single group.
            return await (await GetAndVerifyResponseAsync(request, cancellationToken)).ReadAsAsync<PagedResult<User>>();
        }

        #endregion
    }
}
