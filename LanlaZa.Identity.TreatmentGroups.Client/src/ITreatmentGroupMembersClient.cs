/*
 * Asynchronous contract for treatment group member operations. Every method takes a token string
 * first and an optional cancellation token last. Results are a single TreatmentGroupMember, a
 * PagedResult page of them, a bool, or nothing for Delete.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.TreatmentGroups.Dto;
using LanlaZa.Identity.TreatmentGroups.Client.Models;

namespace LanlaZa.Identity.TreatmentGroups.Client
{
    public interface ITreatmentGroupMembersClient
    {
        Task<TreatmentGroupMember> Get(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// An omitted companyId or userId is passed as Guid.Empty, as it is in ExistsDefault.
        /// </summary>
        Task<TreatmentGroupMember> GetDefault(string token, Guid companyId = default(Guid), Guid userId = default(Guid), CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Without explicit values, this returns page 1 with 100 members per page.
        /// </summary>
        Task<PagedResult<TreatmentGroupMember>> GetByTreatmentGroupId(string token, Guid treatmentGroupId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroupMember> Create(string token, CreateTreatmentGroupMemberModel createTreatmentGroupMemberModel, CancellationToken cancellationToken = default(CancellationToken));
        Task<TreatmentGroupMember> UpdateDefault(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task Delete(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> ExistsDefault(string token, Guid companyId = default(Guid), Guid userId = default(Guid), CancellationToken cancellationToken = default(CancellationToken));
    }
}
