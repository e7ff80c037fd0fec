/*
 * Asynchronous contract for treatment group operations. It covers lookups by id, id list, email,
 * company or user, text search, and creation and deletion. It also covers changes to name, email
 * and default flag, moving groups between companies, and bool checks over id lists. Every method
 * except GetLogo takes a token string first, and every method accepts an optional cancellation
 * token last. Paged methods default to page 1 with 100 items and return PagedResult; the others
 * return one group, a plain List, a bool or nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.TreatmentGroups.Dto;
using LanlaZa.Identity.TreatmentGroups.Client.Models;

namespace LanlaZa.Identity.TreatmentGroups.Client
{
    public interface ITreatmentGroupsClient
    {
        /// <summary>
        /// Returns a plain List with no paging, unlike GetMultiplePaged, which takes the same ids
        /// plus page and pageSize.
        /// </summary>
        Task<List<TreatmentGroup>> GetMultiple(string token, List<Guid> ids, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<TreatmentGroup>> GetMultiplePaged(string token, List<Guid> ids, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> Get(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> GetByEmail(string token, string email, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> Exists(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<TreatmentGroup>> Search(string token, string query, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<TreatmentGroup>> GetByCompanyId(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> GetDefaultByCompanyId(string token, Guid companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<TreatmentGroup>> GetByUserId(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Takes userId before companyId, the reverse of the method name's order, and returns an
        /// unpaged List. Swapping the two Guid arguments still compiles, so callers must pass them
        /// in this order.
        /// </summary>
        Task<List<TreatmentGroup>> GetByCompanyAndUserId(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<TreatmentGroup>> GetForCurrentCompanyByUserId(string token, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> Create(string token, CreateTreatmentGroupModel createTreatmentGroupModel, CancellationToken cancellationToken = default(CancellationToken));
        Task Delete(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This is the only method here with no token, and it identifies the logo by a string id
        /// instead of a Guid.
        /// </summary>
        Task<Logo> GetLogo(string id, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> UpdateEmail(string token, Guid id, string email, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> UpdateName(string token, Guid id, string name, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroup> SetDefault(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Takes source and target company ids in one model and returns a List of Guid values
        /// instead of groups.
        /// </summary>
        Task<List<Guid>> MoveToNewCompany(string token, MoveTreatmentGroupsModel moveTreatmentGroupsModel, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns one bool for the whole id list, not one result per id.
        /// </summary>
        Task<bool> DoesAnyBelongToCurrentCompany(string token, List<Guid> ids, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns one bool for the whole id list, not one result per id.
        /// </summary>
        Task<bool> IsMemberOfAny(string token, List<Guid> ids, CancellationToken cancellationToken = default(CancellationToken));
    }
}
