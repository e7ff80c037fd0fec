/*
 * Declares the disposable client for single-case metadata. It creates a case with attachments,
 * adds comments, approves or rejects a case, and reads a case, its permissions and a comment's
 * text. Creation returns a regional result, and every other call takes a region id, so callers
 * keep the region beside each case id. Each call accepts an optional cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases.Clients
{
    public interface ICaseMetadataClient : IDisposable
    {
        Task<RegionalResult<CreatedCase>> CreateCaseAsync(Communicate.MetaDataService.Dto.Create.Case order, Communicate.MetaDataService.Dto.Create.Attachment[] attachments, CancellationToken cancellationToken = default);
        Task AddCommentAsync(string regionId, string caseId, Communicate.MetaDataService.Dto.Create.Comment comment, Communicate.MetaDataService.Dto.Create.Attachment[] attachments, CancellationToken cancellationToken = default);
        Task ApproveCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default);
        Task RejectCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default);
        Task<Case> GetCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default);
        Task<Permissions> GetPermissionsAsync(string regionId, string caseId, CancellationToken cancellationToken = default);
        Task<Case> GetNewestCaseAsync(string regionId, CancellationToken cancellationToken = default);
        Task<Case> GetPatientCasesAsync(string regionId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Yields UpdatedCase items newer than updateTime, the same type that GetCaseIncrementAsync
        /// takes.
        /// </summary>
        Task<IEnumerable<UpdatedCase>> GetUpdatesForCaseAsync(string regionId, string caseId, DateTime updateTime, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes an UpdatedCase rather than a case id, so an item from GetUpdatesForCaseAsync can
        /// be passed in directly.
        /// </summary>
        Task<CaseIncrement> GetCaseIncrementAsync(string regionId, UpdatedCase updatedCase, CancellationToken cancellationToken = default);
        Task<string> GetFullCommentAsync(string regionId, string caseId, Guid commentId, CancellationToken cancellationToken = default);
    }
}
