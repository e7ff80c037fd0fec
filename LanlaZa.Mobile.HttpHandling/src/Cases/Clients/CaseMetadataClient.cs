/*
 * Wraps case operations of the metadata service: creating a case, approving or rejecting it,
 * commenting, and reading cases, permissions, updates and full comments. Each method first obtains
 * the user's token through the base class's GetUserToken and then a service client.
 * CreateCaseAsync uses CreateMetadataClient with the settings' company country, and every other
 * method uses the regional client for the given region id. Case ids arrive as strings and are
 * parsed with new Guid, which throws FormatException on malformed input before any request is
 * sent. The settings' treatment group id scopes creation, state updates, the update query and the
 * newest-case listing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases.Clients
{
    public class CaseMetadataClient : MetadataClient, ICaseMetadataClient
    {
        /// <summary>
        /// Approval status values written by ApproveCaseAsync and RejectCaseAsync.
        /// _caseTypeForSmileDesign is the case type given to every case CreateCaseAsync creates.
        /// </summary>
        private const string _approvedState = "approved";
        private const string _rejectedState = "rejected";
        private const string _caseTypeForSmileDesign = "smileDesign";

        public CaseMetadataClient(
            MetadataSettings metadataSettings, 
            Func<Task<string>> getUserToken, 
            int clientTimeOut = 90
        ) : base(
            metadataSettings, 
            getUserToken,
            clientTimeOut)
        {
        }

        public async Task<RegionalResult<CreatedCase>> CreateCaseAsync(
            Communicate.MetaDataService.Dto.Create.Case @case, 
            Communicate.MetaDataService.Dto.Create.Attachment[] attachments, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await CreateMetadataClient();
            // Attachments are passed with the case in the same create call, and the result is
            // returned as the service gives it.
            return await client.CreateCaseAsync(token, Settings.CompanyCountry, @case, Settings.TreatmentGroupId, _caseTypeForSmileDesign, cancellationToken, attachments);
        }

        public async Task ApproveCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            // Approve and reject differ only in this status string. The update carries nothing but
            // the state.
            var state = new StateModel {ApprovalStatus = _approvedState};
            var updateCase= new UpdateCaseModel{State = state};
            await client.UpdateCase(token, new Guid(caseId), Settings.TreatmentGroupId, updateCase, cancellationToken);
        }

        public async Task RejectCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            var state = new StateModel {ApprovalStatus = _rejectedState};
            var updateCase = new UpdateCaseModel{State = state};
            await client.UpdateCase(token, new Guid(caseId), Settings.TreatmentGroupId, updateCase, cancellationToken);
        }

        public async Task AddCommentAsync(string regionId, string caseId, Communicate.MetaDataService.Dto.Create.Comment comment, Communicate.MetaDataService.Dto.Create.Attachment[] attachments, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var casesClient = await GetRegionalClient(regionId);
            // Only the id, text and importance are copied into the service's comment model;
            // attachments are sent alongside it.
            var commentModel = new CommentModel {Id = comment.Id, Text = comment.Text, Importance = comment.Importance};
            await casesClient.AddCommentAsync(token, new Guid(caseId), commentModel, cancellationToken, attachments);
        }

        public async Task<Case> GetCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            return await client.GetCaseAsync(token, new Guid(caseId), cancellationToken);
        }

        public async Task<Permissions> GetPermissionsAsync(string regionId, string caseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            return await client.GetPermissionsAsync(token, new Guid(caseId), cancellationToken);
        }

        public async Task<System.Collections.Generic.IEnumerable<UpdatedCase>> GetUpdatesForCaseAsync(string regionId, string caseId, DateTime updateTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            // The service returns updates for the whole treatment group from updateTime to the
            // current UTC time, and they are narrowed here by comparing the case id as text.
            // Guid.ToString gives the lowercase hyphenated form, so caseId must be written the
            // same way to match; an uppercase id matches nothing.
            var updatedCases = await client.GetUpdatedCasesAsync(token, Settings.TreatmentGroupId, updateTime, DateTime.UtcNow, cancellationToken);
            var updatesForThisCase = updatedCases.Where(uCase => uCase.CaseId.ToString() == caseId);
            // Oldest version first.
            return updatesForThisCase.OrderBy(c => c.Version);
        }

        public async Task<CaseIncrement> GetCaseIncrementAsync(string regionId, UpdatedCase updatedCase, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            // Takes the case and update ids from an UpdatedCase, such as one returned by
            // GetUpdatesForCaseAsync.
            return await client.GetCaseIncrementAsync(token, updatedCase.CaseId, updatedCase.UpdateId, cancellationToken);
        }

        public async Task<string> GetFullCommentAsync(string regionId, string caseId, Guid commentId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            return await client.GetCommentFullText(token, new Guid(caseId), commentId, cancellationToken);
        }

        public async Task<Case> GetNewestCaseAsync(string regionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            var casesResult = await client.GetCasesAsync(token, Settings.TreatmentGroupId, 0, null, null, null, cancellationToken);
            // Keeps only the case with the latest UpdatedOn. An empty result gives the type's
            // default value.
            var newestCase = casesResult.Cases.OrderByDescending(c => c.UpdatedOn).FirstOrDefault();
            return newestCase;
        }

        public async Task<Case> GetPatientCasesAsync(string regionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            var casesResult = await client.GetPatientCasesAsync(token, 0, null, null, null, cancellationToken);
            // Like GetNewestCaseAsync, only the single most recently updated case of the patient
            // list is returned, or the default value when the list is empty.
            var newestCase = casesResult.Cases.OrderByDescending(c => c.UpdatedOn).FirstOrDefault();
            return newestCase;
        }
    }
}
