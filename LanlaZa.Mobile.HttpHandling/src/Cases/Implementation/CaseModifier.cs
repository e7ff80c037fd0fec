/*
 * Sends user actions on a cached case to the metadata service: approval, rejection, adding a
 * comment with image attachments, and reading permissions. Each action first looks up the case in
 * the cache to get its region and id. If the case is not cached, the action returns without
 * contacting the server. Approval, rejection and commenting run through the base Execute wrapper,
 * while the permission query calls the client directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using Comment = LanlaZa.Mobile.DataStructures.Comments.Comment;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public sealed class CaseModifier : HandlerBase<ICaseMetadataClient>, ICaseModifier
    {
        private readonly ICaseCache _caseCache;

        public CaseModifier(ICaseCache caseCache, ICaseMetadataClient caseMetadataClient) :
            base(caseMetadataClient)
        {
            _caseCache = caseCache;
        }

        public async Task ApproveCaseAsync(string caseId)
        {
            await Execute(async () =>
            {
                var @case = _caseCache.TryGetCaseById(caseId);

                if (@case == null)
                    return;

                await DataClient.ApproveCaseAsync(@case.Value.RegionId, @case.Value.Id, CancellationTokenSource.Token);
            });
        }

        public async Task RejectCaseAsync(string caseId)
        {
            await Execute(async () =>
            {
                var @case = _caseCache.TryGetCaseById(caseId);

                if (@case == null)
                    return;

                await DataClient.RejectCaseAsync(@case.Value.RegionId, @case.Value.Id, CancellationTokenSource.Token);
            });
        }

        public async Task AddCommentAsync(string caseId, Comment comment, List<Stream> attachmentStreams)
        {
            await Execute(async () =>
            {
                // Cancellation-type errors raised in this block, as judged by IsCancelationType,
                // end the call silently; other exceptions propagate to Execute.
                try
                {
                    var @case = _caseCache.TryGetCaseById(caseId);
                    if (@case == null)
                        return;

                    // The domain comment is mapped to the create DTO, and Importance is sent as
                    // its ToString text.
                    var cmt = new LanlaZa.Communicate.MetaDataService.Dto.Create.Comment
                    {
                        Id = comment.CommentID,
                        Text = comment.Text,
                        Importance = comment.Importance.ToString()
                    };

                    // attachmentStreams must not be null, because Count is read here; an empty
                    // list sends an empty attachment array. Each stream keeps its list position
                    // and gets the same fixed PNG file name.
                    var attachments = new LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment[attachmentStreams.Count];
                    for (int i = 0; i < attachmentStreams.Count; i++)
                    {
                        var attachment = new LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment
                        {
                            FileName = "comment_attachment_image.png",
                            Content = attachmentStreams[i]
                        };
                        attachments[i] = attachment;
                    }

                    await DataClient.AddCommentAsync(@case.Value.RegionId, @case.Value.Id, cmt, attachments, CancellationTokenSource.Token);
                }
                catch (Exception e) when (e.IsCancelationType())
                {

                }
            });
        }

        public async Task<Permissions> GetPermissionsAsync(string caseId)
        {
            // A default Permissions object is the result whenever the case is not cached or the
            // request fails.
            Permissions permissions = new Permissions();
            try
            {
                var @case = _caseCache.TryGetCaseById(caseId);
                if (@case == null) return permissions;
                // This call is not wrapped in Execute and passes no cancellation token. It sends
                // the caseId argument rather than the cached case's Id.
                permissions = await DataClient.GetPermissionsAsync(@case.Value.RegionId, caseId);
            }
            catch (System.Exception e)
            {
                // Every exception is written to the console and swallowed, so callers cannot tell
                // a failure from default permissions.
                System.Console.WriteLine(e);
            }

            return permissions;
        }
    }
}
