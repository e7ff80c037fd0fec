/*
 * Declares cancellable, disposable changes to an existing case, addressed by id only. It adds a
 * comment with raw attachment streams, approves or rejects the case, and reads its permissions. It
 * takes the app's own comment type rather than the service's create types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Comments;

namespace LanlaZa.Mobile.HttpHandling.Cases
{
    public interface ICaseModifier : IDisposable
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task AddCommentAsync(string caseId, LanlaZa.Mobile.DataStructures.Comments.Comment comment, List<Stream> attachmentStreams);
        Task ApproveCaseAsync(string caseId);
        Task RejectCaseAsync(string caseId);
        Task<Permissions> GetPermissionsAsync(string caseId);
        void Cancel();
    }
}
