using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Authorization
{
    /// <summary>
    /// All methods take a token that is sent as a bearer token and return the deserialized response
    /// body.
    /// </summary>
    public interface IAuthorizationClient
    {
        /// <summary>
        /// Gets a list of the aggregated roles for a user. Can be limited to a single company.
        /// </summary>
        /// <param name="token">The token used for authentication.</param>
        /// <param name="id">The identifier for the call. Typically the user id</param>
        /// <param name="companyId">The company id. Pass null to get all roles, else pass a company id to limit the search</param>
        /// <param name="cancellationToken">A optional token used to cancel the ongoing operation.</param>
        /// <returns>A list of roles for the specified user.</returns>
        Task<AggregatedUserRoles> GetAggregatedRolesAsync(string token, Guid id, Guid? companyId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets claims for the user, groups the user is member of, the product the user is logged into, and the user's licenses
        /// </summary>
        /// <param name="token">The authentication token.</param>
        /// <param name="id">The identifier for the call. Typically the user id</param>
        /// <param name="companyId">Id of the company the user is logged in with.</param>
        /// <param name="cancellationToken">A optional token used to cancel the ongoing operation.</param>
        Task<AuthorizationContext> GetAuthorizationContextAsync(string token, Guid id, Guid? companyId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets a authorization context for user with external license, for example and app user.
        /// </summary>
        /// <param name="token">The authentication token.</param>
        /// <param name="userId">The identifier of the user whose roles are to be retrieved.</param>
        /// <param name="companyId">An optional company for returning specific licenses/></param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>The authorization context for an external user</returns>
        Task<AuthorizationContext> GetExternalAuthorizationContext(string token, Guid userId, Guid? companyId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets a User from a login provider and the providers user id
        /// </summary>
        Task<User> GetUserByLogin(string token, string loginProvider, string providerKey, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Get a companyIds by login provider and tenant id
        /// </summary>
        Task<List<Guid>> GetCompanyIdsByTenantId(string token, string loginProvider, string tenantId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the company identifiers of the service provider's own companies.
        /// </summary>
        Task<List<Guid>> Get3ShapeCompanyIds(string token, CancellationToken cancellationToken = default(CancellationToken));
    }
}
