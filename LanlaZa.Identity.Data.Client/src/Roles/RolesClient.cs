/*
 * Reads and creates roles through the identity API's roles endpoint, sending the caller's bearer
 * token each time. Both read calls deserialize the verified body as a collection of Role. Creation
 * first converts the role's text Type into its RoleType number. It then posts a reduced body and
 * returns the created Role read back from the response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Roles
{
    public class RolesClient : BaseIdentityClient, IRolesClient
    {
        public RolesClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery)
        {
        }

        public RolesClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client)
        {
        }

        public async Task<ICollection<Role>> GetAllRolesAsync(string token, CancellationToken cancellationToken = default)
        {
            // A null RolesEndpoint becomes an empty string, so the request gets an empty relative
            // URI instead of failing on null.
            var endpoint = IdentityApiDiscovery.RolesEndpoint ?? "";
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage result = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await result.ReadAsAsync<ICollection<Role>>();
        }

        public async Task<ICollection<Role>> GetRolesAsync(string token, RoleType type, CancellationToken cancellationToken = default)
        {
            // The enum value's ToString goes into the query. A null RolesEndpoint interpolates as
            // empty, leaving just "?type=...".
            var endpoint = $"{IdentityApiDiscovery.RolesEndpoint}?type={type}";
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.SetBearerToken(token);
            HttpResponseMessage result = await GetAndVerifyResponseAsync(request, cancellationToken);

            return await result.ReadAsAsync<ICollection<Role>>();
        }

        public async Task<Role?> CreateRolesAsync(string token, Role role, CancellationToken cancellationToken = default)
        {
            var endpoint = IdentityApiDiscovery.RolesEndpoint ?? "";
            // The parse ignores case and runs before the request is built. An unknown or null Type
            // therefore throws here, and nothing is sent.
            var typeInt = (int)Enum.Parse(typeof(RoleType), role.Type, true);

            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
            request.SetBearerToken(token);
            // Only Label, IsSelfAssignable, the numeric type and Name make up the body. Every
            // other Role member is left out.
            request.Content = GetJsonContentFromObject(
                new
                {
                        role.Label,
                        role.IsSelfAssignable,
                        type = typeInt,
                        role.Name,
                });

            var result = await GetAndVerifyResponseAsync(request, cancellationToken);
            return await result.ReadAsAsync<Role>();
        }
    }
}
