/*
 * Declares invitation operations for companies and users, each as a pair of overloads that take
 * either ids or a full request Uri.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.PendingEmployees
{
    public interface IInvitationsClient
    {
        /// <summary>
        /// Create, cancel and accept return the HttpResponseMessage itself, so reading the status
        /// and body is left to the caller.
        /// </summary>
        Task<HttpResponseMessage> CreateAsync(string token, Guid companyId, CreateInvite newInvite, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpResponseMessage> CreateAsync(string token, Uri requestUri, CreateInvite newInvite, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// An invitation is cancelled by company id plus the invitee's email rather than by an
        /// invitation id.
        /// </summary>
        Task<HttpResponseMessage> CancelInvitationAsync(string token, Guid companyId, string userEmail, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpResponseMessage> CancelInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> ExistsAsync(string token, Guid companyId, string userEmail, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> ExistsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Company invitations are paged and default to page 1 of 100. The Uri overload takes no
        /// paging arguments, so any paging must already be in the Uri.
        /// </summary>
        Task<PagedResult<Invitation>> GetCompanyInvitationsAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<Invitation>> GetCompanyInvitationsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// A user's invitations come back as a plain list without paging.
        /// </summary>
        Task<List<Invitation>> GetUserInvitationsAsync(string token, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<Invitation>> GetUserInvitationsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpResponseMessage> AcceptInvitationAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpResponseMessage> AcceptInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Rejecting returns a plain Task, unlike accepting, so no response message reaches the
        /// caller.
        /// </summary>
        Task RejectInvitationAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default);
        Task RejectInvitationAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
    }
}
