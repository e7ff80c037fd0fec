/*
 * Declares an asynchronous contract for join requests, each keyed by a company and user pair:
 * sending one, listing them per company or per user, fetching one, accepting one and deleting one.
 * Every method takes the token string first and an optional cancellation token last. Listing and
 * fetching come in pairs: one overload takes identifiers and page numbers, the other takes a ready
 * Uri.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.PendingEmployees
{
    public interface IJoinRequestsClient
    {
        Task RequestToJoinAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// When omitted, page defaults to 1 and pageSize to 100. The result is nullable, unlike the
        /// per-user listing further down.
        /// </summary>
        Task<PagedResult<JoinRequest>?> GetCompanyJoinRequestsAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<JoinRequest>?> GetCompanyJoinRequestsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<JoinRequest?> GetJoinRequestAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<JoinRequest?> GetJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task AcceptJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteJoinRequestAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<JoinRequest>> GetUserJoinRequestsAsync(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<JoinRequest>> GetUserJoinRequestsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
    }
}
