/*
 * Wraps the identity API's user endpoints: activation, external logins, roles, email and password
 * changes, creation, deletion, lookups and search. Each method builds a path from
 * IdentityApiDiscovery and attaches the bearer token. Where needed, it adds a JSON body through
 * GetJsonContentFromObject. It then sends the request through the inherited
 * GetAndVerifyResponseAsync. Some operations pair an overload that builds an absolute Uri from an
 * id with one that takes a ready Uri. The others pass a string endpoint straight to
 * HttpRequestMessage. Reads deserialize with ReadAsAsync, while writes return nothing and leave
 * failures to the verifying call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users
{
    /// <summary>
    /// Holds no fields of its own. The endpoints come from IdentityApiDiscovery and the HTTP
    /// plumbing from BaseIdentityClient.
    /// </summary>
    internal class UsersClient : BaseIdentityClient, IUsersClient
    {
        public UsersClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery)
        {
        }

        public UsersClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client)
        {
        }

        /// <summary>
        /// The activation code sits in the path segment where other calls put a user id, and the
        /// POST has no body.
        /// </summary>
        public async Task ActivateAsync(string token, string code, CancellationToken cancellationToken = default)
        {
            string endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{code}/activateUser";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Here the user id fills that segment and the short code follows as a further segment,
        /// e.g. {UsersEndpoint}/{userId}/activateUser/{shortCode}.
        /// </summary>
        public async Task ActivateByShortCodeAsync(string token, Guid userId, string shortCode, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{userId}/activateUser/{shortCode}";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Posts to /activate with no code at all. This is a different path from the /activateUser
        /// used by the code-based methods.
        /// </summary>
        public async Task ActivateManually(string token, Guid id, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{id}/activate";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Logins sit under ImportUserEndpoint, not UsersEndpoint. The provider name is a path
        /// segment, while the key and display name travel in the PUT body. RemoveLoginAsync targets
        /// the same path with DELETE.
        /// </summary>
        public async Task AddLoginAsync(string token, Guid id, string loginProvider, string providerKey, string providerDisplayName, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.ImportUserEndpoint}/{id}/logins/{loginProvider}";
            var request = new HttpRequestMessage(HttpMethod.Put, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { providerKey, providerDisplayName });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task AddRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default)
        {
            // AddRoleAsync and DeleteRoleAsync share this path and differ only in POST versus
            // DELETE.
            var endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{id}/roles/{roleName}";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task ChangeEmailAsync(string token, Guid id, string newEmail, string code, CancellationToken cancellationToken = default)
        {
            // new Uri(string) needs an absolute UsersEndpoint. A relative one throws
            // UriFormatException before the request exists.
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{id}/changeEmail");
            await ChangeEmailAsync(token, requestUri, newEmail, code, cancellationToken);
        }

        public async Task ChangeEmailAsync(string token, Uri requestUri, string newEmail, string code, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            request.SetBearerToken(token);
            // The new address goes in a field named email, next to the confirmation code.
            request.Content = GetJsonContentFromObject(new { email = newEmail, code });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task ChangePasswordAsync(string token, Guid id, string oldPassword, string password, CancellationToken cancellationToken = default)
        {
            // Uses PUT with both the old and new password. SetPasswordAsync instead POSTs to a
            // path with a code in place of the id and sends only the new password.
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/" + id + "/password";
            var request = new HttpRequestMessage(HttpMethod.Put, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { oldPassword, password });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Returns the new user's id, which ExtractIdFromLocation takes from the verified response
        /// rather than from a deserialized body.
        /// </summary>
        public async Task<Guid> CreateAsync(string token, CreateUser user, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.UsersEndpoint;
            var content = GetJsonContentFromObject(user);
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            request.Content = content;

            var apiResult = await GetAndVerifyResponseAsync(request, cancellationToken);

            return apiResult.ExtractIdFromLocation();
        }

        public async Task DeleteAsync(string token, Guid id, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{id}");
            await DeleteAsync(token, requestUri, cancellationToken);
        }

        public async Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            // The user is addressed by the Uri alone. No body is sent, and nothing is returned on
            // success.
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task DeleteRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{id}/roles/{roleName}";
            var request = new HttpRequestMessage(HttpMethod.Delete, endpoint);
            request.SetBearerToken(token);
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Uses the same HEAD pattern as the invitation check. NotFoundException becomes false, and
        /// every other exception passes through.
        /// </summary>
        public async Task<bool> ExistsAsync(string token, string userIdentifier, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/" + userIdentifier;
            var request = new HttpRequestMessage(HttpMethod.Head, endpoint);
            request.SetBearerToken(token);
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

        public async Task<User?> GetAsync(string token, string identifier, CancellationToken cancellationToken = default)
        {
            // Unlike the string-endpoint methods, this overload requires an absolute UsersEndpoint
            // because of new Uri(string).
            var requestUri = new Uri(IdentityApiDiscovery.UsersEndpoint + "/" + identifier);
            return await GetAsync(token, requestUri, cancellationToken);
        }

        public async Task<User?> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            // The verified body is deserialized as a single User.
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await response.ReadAsAsync<User>();
        }

        public async Task<PagedResult<User>> GetAsync(string token, string? search, int page, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // A null search becomes an empty "search=" parameter. The value is URL-encoded, so
            // "&" or "#" inside it reaches the server as part of the search term.
            string endpoint = IdentityApiDiscovery.UsersEndpoint + $"?search={Uri.EscapeDataString(search ?? string.Empty)}&page={page}&pageSize={pageSize}";
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await response.ReadAsAsync<PagedResult<User>>();
        }

        /// <summary>
        /// The ids travel as a JSON array in a POST body to /find, not in the query string, and the
        /// matches come back as a List.
        /// </summary>
        public async Task<List<User>> GetAsync(string token, List<Guid> userIds, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/find";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(userIds);
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await response.ReadAsAsync<List<User>>();
        }

        public async Task<User?> GetByLoginAsync(string token, string loginProvider, string providerKey, CancellationToken cancellationToken = default)
        {
            // Goes to AuthorizationEndpoint, not UsersEndpoint. Provider and key become two
            // trailing path segments.
            var endpoint = IdentityApiDiscovery.AuthorizationEndpoint + "/GetUserByLogin/" + loginProvider + "/" + providerKey;
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage result = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await result.ReadAsAsync<User>();
        }

        public async Task<string> GetRegistrationPlatformAsync(string token, string userIdentifier, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri(IdentityApiDiscovery.UsersEndpoint + "/" + userIdentifier + "/registrationPlatform");
            return await GetRegistrationPlatformAsync(token, requestUri, cancellationToken);
        }

        public async Task<string> GetRegistrationPlatformAsync(string token, Uri requestUri, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.SetBearerToken(token);
            HttpResponseMessage result = await GetAndVerifyResponseAsync(request, cancellationToken);

            // Returns the body text as-is, with no JSON deserialization.
            return await result.Content.ReadAsStringAsync();
        }

        public async Task<UserStatus> GetStatusAsync(string token, string identifier, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/" + identifier + "/status";
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage result = await GetAndVerifyResponseAsync(request, cancellationToken);

            // The body of /status is deserialized as UserStatus.
            return await result.ReadAsAsync<UserStatus>();
        }

        public async Task RemoveLoginAsync(string token, Guid id, string loginProvider, string providerKey, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.ImportUserEndpoint}/{id}/logins/{loginProvider}";
            // A DELETE that still carries a JSON body, holding only providerKey to pick which
            // login under this provider to remove.
            var request = new HttpRequestMessage(HttpMethod.Delete, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { providerKey });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task<PagedResult<SearchedUser>> SearchAsync(string token, string? search, string? filter, string? sort, int page, int pageSize = 100, CancellationToken cancellationToken = default)
        {
            // Search, filter and sort are URL-encoded, and null values become empty parameters.
            string endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/search?search={Uri.EscapeDataString(search ?? string.Empty)}&filter={Uri.EscapeDataString(filter ?? string.Empty)}&sort={Uri.EscapeDataString(sort ?? string.Empty)}&page={page}&pageSize={pageSize}";
            // For example, search "a b" with null filter and sort gives
            // "search=a%20b&filter=&sort=&page=...".
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage response = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await response.ReadAsAsync<PagedResult<SearchedUser>>();
        }

        /// <summary>
        /// timeToLive defaults to 2 and is sent unchecked as timeToLiveInDays, so zero or negative
        /// values reach the server.
        /// </summary>
        public async Task SetCodeAsync(string token, Guid id, string code, int timeToLive = 2, CancellationToken cancellationToken = default)
        {
            var endpoint = $"{IdentityApiDiscovery.UsersEndpoint}/{id}/code";
            var request = new HttpRequestMessage(HttpMethod.Put, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { code = code, timeToLiveInDays = timeToLive });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task SetPasswordAsync(string token, string code, string password, CancellationToken cancellationToken = default)
        {
            // The code fills the path segment where other calls put a user id, so the user is
            // identified by the code, not by an id.
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/" + code + "/password";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { password });
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task UpdateAsync(string token, Guid id, UpdateUser user, CancellationToken cancellationToken = default)
        {
            var requestUri = new Uri($"{IdentityApiDiscovery.UsersEndpoint}/{id}");
            await UpdateAsync(token, requestUri, user, cancellationToken);
        }

        public async Task UpdateAsync(string token, Uri requestUri, UpdateUser user, CancellationToken cancellationToken = default)
        {
            // The whole UpdateUser object is serialized and sent with PUT.
            var content = GetJsonContentFromObject(user);
            var request = new HttpRequestMessage(HttpMethod.Put, requestUri);
            request.SetBearerToken(token);
            request.Content = content;
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }

        public async Task ValidatePasswordAsync(string token, Guid id, string password, CancellationToken cancellationToken = default)
        {
            // Guid.ToString() gives 32 hex digits in hyphenated 8-4-4-4-12 groups, so both
            // overloads reach the same /validatepassword path.
            await ValidatePasswordAsync(token, id.ToString(), password, cancellationToken);
        }

        public async Task ValidatePasswordAsync(string token, string identifier, string password, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.UsersEndpoint + "/" + identifier + "/validatepassword";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            request.Content = GetJsonContentFromObject(new { password });
            // Returns nothing on success. A rejected password surfaces only as the exception from
            // the verifying call.
            await GetAndVerifyResponseAsync(request, cancellationToken);
        }
    }
}
