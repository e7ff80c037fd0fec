namespace LanlaZa.Communicate.MetaDataService.Client;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.MetaDataService.Dto.Create;
using Case = LanlaZa.Communicate.MetaDataService.Dto.Case;
using Attachment = LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment;

/// <summary>
/// All case operations for one region; every call carries its own access token for authorization
/// rather than holding one.
/// </summary>
public interface IRegionalCasesClient
{
    /// <summary>
    /// Adds a comment on a case, using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case to add the comment to.</param>
    /// <param name="comment">The comment to add to the case.</param>
    /// <param name="attachments">Any files to upload with the new comment.</param>
    /// <returns>A task that represents the asynchronous retrieval of information.</returns>
    Task AddCommentAsync(
        string accessToken,
        Guid caseId,
        CommentModel comment,
        CancellationToken cancellationToken = default,
        params Attachment[] attachments);

    /// <summary>
    /// Gets whether a given case exists and is accessible using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case to check if exists.</param>
    /// <returns>A Task that represents the asynchronous retrieval of information. The task returns a <see.typeparam name="bool"/> which indicates whether the requested case exists and is accessible with the given <paramref name="accessToken"/>.</returns>
    Task<bool> CaseExistsAsync(
        string accessToken,
        Guid caseId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a case with all comments, all images, all files and all increments using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case to return.</param>
    /// <returns>A Task that represents the asynchronous retrieval of information. The task returns a <see.typeparam name="Case"/> which is the requested case.</returns>
    Task<Case> GetCaseAsync(
        string accessToken,
        Guid caseId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a restricted case with limited amount of comments and no images, no files and no increments using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case to return.</param>
    /// <returns>A Task that represents the asynchronous retrieval of information. The task returns a <see.typeparam name="Case"/> which is the requested case.</returns>
    Task<RestrictedCase?> GetRestrictedCaseAsync(
        string accessToken,
        Guid caseId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets an attachment on a case, using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case containing the attachment.</param>
    /// <param name="attachmentId">The id of the attachment to return.</param>
    /// <returns>A task that represents the asynchronous retrieval of information. The task returns a <see.typeparam name="Stream"/> containing the contents of the attachment.</returns>
    Task<Stream> GetAttachmentAsync(
        string accessToken,
        Guid caseId,
        Guid attachmentId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets low resolution scan image.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case containing the attachment.</param>
    /// <param name="imageId">The id of the low resolution image scan to return.</param>
    /// <returns>A task that represents the asynchronous retrieval of information. The task returns a <see.typeparam name="Stream"/> containing the contents of the low resolution image scan.</returns>
    Task<Stream> GetLowResImageAsync(
        string accessToken,
        Guid caseId,
        Guid imageId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a list of cases according to the <paramref name="accessToken"/> using the optional parameters.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="treatmentGroupId">The treatment group id to get cases for.</param>
    /// <param name="page">An optional specificatation of how many pages to skip when returning results. Use this to fetch more results than the current maximum of 50 results.</param>
    /// <param name="from">An optional specificatation of which time range to return results from. i.e. only return cases created later than the supplied value.</param>
    /// <param name="to">An optional specificatation of which time range to return results to. i.e. only return cases created earlier than the supplied value.</param>
    /// <param name="actorId">An optional specificatation of a specific doctor or lab.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<CaseList> GetCasesAsync(
        string accessToken,
        Guid treatmentGroupId,
        int page = 0,
        DateTime? from = null,
        DateTime? to = null,
        Guid? actorId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a list of cases with the role of patient for the current user,
    /// according to the <paramref name="accessToken"/> using the optional parameters.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="page">An optional specificatation of how many pages to skip when returning results. Use this to fetch more results than the current maximum of 50 results.</param>
    /// <param name="from">An optional specificatation of which time range to return results from. i.e. only return cases created later than the supplied value.</param>
    /// <param name="to">An optional specificatation of which time range to return results to. i.e. only return cases created earlier than the supplied value.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<CaseList> GetPatientCasesAsync(
        string accessToken,
        int page = 0,
        DateTime? from = null,
        DateTime? to = null,
        Guid? actorId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a list of permissions that is relevant to current user in a case according to <paramref name="accessToken"/>.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The server-id of the case to get permissions for.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<Permissions> GetPermissionsAsync(
        string accessToken,
        Guid caseId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a list of permissions that is relevant to current user in a case according to <paramref name="accessToken"/>.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The server-id of the case to get permissions for.</param>
    /// <param name="treatmentGroupId">The server-id of the treatment group containing the case.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<Permissions> GetPermissionsAsync(
        string accessToken,
        Guid caseId,
        Guid treatmentGroupId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Sets the status of a case to deleted.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The server-id of the case to get permissions for.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task DeleteCaseAsync(
        string accessToken,
        Guid caseId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets an enumerable of Updated cases from a specific time until now.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="treatmentGroupId">The treatment group to scope the operation to.</param>
    /// <param name="from">An specification of which timestamp to return updated cases from. I.e. only return cases updated later than the supplied value</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(
        string accessToken,
        Guid treatmentGroupId,
        DateTime from,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets an enumerable of Updated cases from a specific time until another specific time.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="treatmentGroupId">The treatment group to scope the operation to.</param>
    /// <param name="from">An specification of which timestamp to return updated cases from. I.e. only return cases updated later than the supplied value</param>
    /// <param name="to">An specification of which timestamp to return updated cases to. I.e. only return cases updated earlier than the supplied value</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(
        string accessToken,
        Guid treatmentGroupId,
        DateTime from,
        DateTime to,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a case increment by id.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The case to get the increment for.</param>
    /// <param name="incrementId">The id of the increment.</param>
    /// <returns>A task that contains the result of the created query.</returns>
    Task<CaseIncrement> GetCaseIncrementAsync(
        string accessToken,
        Guid caseId,
        Guid incrementId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Update a case on a treatment group, using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="caseId">The id of the case to update.</param>
    /// <param name="treatmentGroupId">The id of the treatment group containing the case.</param>
    /// <param name="updateCaseModel">The command object to send to the server, containing emails to share with, recipientInformation, AddedAttachments and RemovableAttachments (by attachment server id).</param>
    /// <param name="attachments">The case attachments to add to the case along with AddedAttachments in the updateCaseModel.</param>
    /// <param name="cancellationToken">The cancel token.</param>
    /// /// <returns>A task that represents the asynchronous operation.</returns>
    Task UpdateCase(
        string accessToken,
        Guid caseId,
        Guid treatmentGroupId,
        UpdateCaseModel updateCaseModel,
        CancellationToken cancellationToken = default,
        params Attachment[] attachments);

    /// <summary>
    /// Gets the full text version of a comment, using the provided <paramref name="accessToken"/> for authorization.
    /// </summary>
    /// <param name="accessToken">The acccess token</param>
    /// <param name="caseId">The id of the case that contains the comment to return a full text version of.</param>
    /// <param name="commentId">The id of the comment to return a full text version of.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task<string?> GetCommentFullText(
        string accessToken, Guid caseId, Guid commentId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Search results are paged, and page 0 is the first page.
    /// </summary>
    Task<CaseList> SearchCasesAsync(
        string accessToken,
        string searchTerm,
        int page = 0,
        CancellationToken cancellationToken = default);
}
