/*
 * Keeps comments on cases and uploads them in queue order. A new comment's images are hashed and
 * written to disk, the comment is stored on its case through CaseManager, and its ids are queued
 * in PendingDataRepository. SendPendingComments starts a single send chain, held in
 * _sendingCommentsTask, which peeks the head entry, uploads it with its attachments through
 * ICaseModifier, pops it on success and recurses until the queue is empty or a send fails. Approve
 * and reject wait for that chain, or start one, and run only if it ended without an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.Managers.Repositories;
using Case = LanlaZa.Mobile.DataStructures.Case.Case;
using Comment = LanlaZa.Mobile.DataStructures.Comments.Comment;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public class CommentHandler
    {
        private readonly CaseManager _caseManager;
        private readonly ICaseModifier _caseModifier;
        private readonly PendingDataRepository _pendingDataRepository;
        private readonly ImageDiskStorage _imageDiskStorage;
        /// <summary>
        /// The running send chain. Its result is the exception that stopped it, or null when the
        /// queue was drained, so callers read failures as a value rather than catching them.
        /// </summary>
        private Task<Exception> _sendingCommentsTask;
        /// <summary>
        /// True only while a chain has been started and has not completed. During that time a
        /// second SendPendingComments call does nothing, so only one chain consumes the queue.
        /// </summary>
        private bool IsBusy => _sendingCommentsTask != null && !_sendingCommentsTask.IsCompleted;

        public event Action<Guid, Exception> CommentAdded;
        public event Action<Guid, Exception> CommentSent;
        public event Action<Guid, Exception> StatusUpdated;
        /// <summary>
        /// Raised once per chain: with null when the queue runs empty, or with the exception of the
        /// send that stopped it.
        /// </summary>
        public event Action<Exception> SendingAllCommentsDidFinish;

        public CommentHandler(CaseManager caseManager, ImageDiskStorage imageDiskStorage,
                              PendingDataRepository pendingDataRepository, ICaseModifier caseModifier)
        {
            _caseManager = caseManager;
            _imageDiskStorage = imageDiskStorage;
            _pendingDataRepository = pendingDataRepository;
            _caseModifier = caseModifier;
        }

        public void PushPendingCommentIDs(PendingComment pendingComment) =>
            _pendingDataRepository.Add(pendingComment);

        public PendingComment? PeekPendingComment() => _pendingDataRepository.Peek();

        public PendingComment? PopPendingComment() => _pendingDataRepository.Pop();

        // sets all pending comments to the given state
        public void SetPendingCommentsToState(CommentState state)
        {
            // For every queued entry, this looks up its case, sets the matching comment's state
            // and writes the case back through AddCase. Entries whose case can no longer be found
            // are skipped and stay queued.
            foreach(PendingComment pendingComment in _pendingDataRepository.Data)
            {
                Case? dentalCase = _caseManager.GetCaseById(pendingComment.Id);
                if(dentalCase.HasValue)
                {
                    foreach(Comment comment in dentalCase.Value.Comments)
                    {
                        if(comment.CommentID == pendingComment.CommentID)
                        {
                            comment.CommentState = state;
                        }
                    }

                    _caseManager.AddCase(dentalCase.Value);
                }
            }
        }

        public async Task<CommentState> AddCommentAsync(Comment comment, IReadOnlyList<MemoryStream> images)
        {
            // Demo users have no upload, so their comment is marked Sent at once and is never
            // queued. Anyone else gets Pending until the send chain confirms the comment.
            CommentState newStatus = UserManager.Instance.IsDemoUser ? CommentState.Sent : CommentState.Pending;
            await AddCommentLocallyAsync(comment, images, newStatus);

            if(!UserManager.Instance.IsDemoUser)
            {
                // The returned task is not awaited, so this method returns Pending while the send
                // chain goes on; its outcome arrives through CommentSent and
                // SendingAllCommentsDidFinish.
                AddCommentToPendingQueue(comment);
            }

            // comment.Id holds the case id, so the event carries the case's Guid. new Guid throws
            // FormatException if that id is not in a Guid format.
            CommentAdded?.Invoke(new Guid(comment.Id), null);
            return newStatus;
        }

        /// <summary>
        /// Looks the case up with TryGetCaseById (second argument true) and returns the comment
        /// with the given CommentID, or null when either the case or the comment is missing.
        /// </summary>
        public Comment Comment(string caseId, Guid commentId)
        {
            Case? c = _caseManager.TryGetCaseById(caseId, true);
            return c?.Comments.FirstOrDefault(comment => comment.CommentID == commentId);
        }

        private async Task AddCommentLocallyAsync(Comment comment, IReadOnlyList<MemoryStream> images,
                                                  CommentState state)
        {
            // comment.Id is the key of the comment's case, and both the attachment file names and
            // the case lookup below depend on it.
            if(comment.Id == null)
            {
                throw new Exception("An internal error occurred (order id is missing). Please contact support.");
            }

            // Attachments are rebuilt from images, so any attachments already on the comment are
            // dropped first.
            comment.ClearAttachments();
            comment.CommentState = state;
            foreach(MemoryStream image in images)
            {
                // Each image is stored under the case id plus its content hash. The write runs on
                // the thread pool, and the attachment is added only after its file has been
                // written.
                string? hash = AttachmentValidator.CalculateHash(image);
                var attachmentInfo = new AttachmentInfo(comment.Id, hash, AttachmentType.Comment, ImageType.Unknown);
                await Task.Run(() => _imageDiskStorage.WriteImageToDisk(attachmentInfo, image.ToArray()));
                comment.AddAttachment(attachmentInfo);
            }

            // If the case is not found, the images stay on disk but the comment is not stored on
            // any case.
            Case? dentalCase = _caseManager.GetCaseById(comment.Id);
            if(dentalCase != null)
            {
                Case updatedCase = dentalCase.Value;
                updatedCase.AddComment(comment);
                // Case is a value type here, so the edited copy takes effect only once it is
                // passed back to AddCase.
                _caseManager.AddCase(updatedCase);
            }
        }

        /// <summary>
        /// Returns false when the case is unknown and true otherwise, even if no comment had that
        /// id. Marking a comment Sent also sets the case's Modified to that comment's TimeStamp.
        /// </summary>
        public bool UpdateCommentState(string caseId, Guid commentId, CommentState state)
        {
            Case? dentalCase = _caseManager.GetCaseById(caseId);
            if(!dentalCase.HasValue)
            {
                return false;
            }

            Case updatedCase = dentalCase.Value;
            foreach(Comment comment in updatedCase.Comments)
            {
                if(comment.CommentID == commentId)
                {
                    comment.CommentState = state;
                    if(state == CommentState.Sent)
                    {
                        updatedCase.Modified =
                            comment.TimeStamp;
                    }
                }
            }

            _caseManager.AddCase(updatedCase);
            return true;
        }

        /// <summary>
        /// Only the two ids are queued. The comment itself stays on its case and is read back at
        /// send time, so its state at that moment is what gets uploaded.
        /// </summary>
        public async Task AddCommentToPendingQueue(Comment comment)
        {
            var pendingComment = new PendingComment
            {
                Id = comment.Id,
                CommentID = comment.CommentID
            };

            PushPendingCommentIDs(pendingComment);
            await SendPendingComments();
        }

        public async Task SendPendingComments()
        {
            // Starts a chain only when none is running and the queue has entries. Otherwise it
            // returns at once without waiting for a chain that is already running.
            if(!IsBusy && _pendingDataRepository.Count > 0)
            {
                _sendingCommentsTask = ConsumeNextPendingComment();
                await _sendingCommentsTask;
            }
        }

        public Task<Permissions> GetPermissionsAsync(string caseId)
        {
            return _caseModifier.GetPermissionsAsync(caseId);
        }

        public async Task ApproveCase(string caseId, string userId)
        {
            // The status change runs only after pending comments are sent. Demo users skip the
            // server call but still get the local status change and the StatusUpdated event.
            await UpdateCaseState(async () =>
            {
                if(!UserManager.Instance.IsDemoUser)
                {
                    await _caseModifier.ApproveCaseAsync(caseId);
                }

                _caseManager.UpdateCaseStatusLocally(caseId, Status.Approved);
                StatusUpdated?.Invoke(new Guid(caseId), null);
            });
        }

        public async Task RejectCase(string caseId, string userId)
        {
            await UpdateCaseState(async () =>
            {
                if(!UserManager.Instance.IsDemoUser)
                {
                    await _caseModifier.RejectCaseAsync(caseId);
                }

                _caseManager.UpdateCaseStatusLocally(caseId, Status.Rejected);
                StatusUpdated?.Invoke(new Guid(caseId), null);
            });
        }

        public void CancelDataRequests()
        {
            _caseModifier?.Cancel();
        }

        public void ClearPendingCommentQueue()
        {
            // In-flight requests are cancelled first; then the persisted queue is deleted and an
            // empty list replaces it.
            CancelDataRequests();
            _pendingDataRepository.Clear();
        }

        /// <summary>
        /// Lets a case status change happen only after the queued comments have reached the server.
        /// Example: with two comments queued and no chain running, SendPendingComments starts and
        /// awaits a new chain, so the task reference differs from previousTask. Its result is then
        /// read, and a non-null exception is thrown before the action can run. With an empty queue
        /// no chain starts, the reference stays unchanged and the action runs at once.
        /// </summary>
        private async Task UpdateCaseState(Func<Task> stateUpdateAction)
        {
            if(IsBusy)
            {
                // Awaiting the running chain yields its stopping exception as a value, and the
                // action runs only when that value is null.
                Exception exception = await _sendingCommentsTask;
                if(exception == null)
                {
                    await stateUpdateAction();
                }
                else
                {
                    throw exception;
                }
            }
            else
            {
                // Kept to tell whether SendPendingComments started a new chain, because it
                // replaces the field only when it starts one.
                Task<Exception> previousTask = _sendingCommentsTask;
                await SendPendingComments();
                if(_sendingCommentsTask != previousTask)
                {
                    Exception sendException = await _sendingCommentsTask;
                    if(sendException != null)
                    {
                        throw sendException;
                    }
                }

                await stateUpdateAction();
            }
        }

        /// <summary>
        /// Drives the queue one entry at a time: peek, validate, send. An entry is popped only
        /// after a successful or duplicate send, so a failed entry stays at the head for the next
        /// chain.
        /// </summary>
        private async Task<Exception> ConsumeNextPendingComment()
        {
            if(_pendingDataRepository.Count <= 0)
            {
                DidFinish(null);
                return null;
            }


            PendingComment pendingComment = PeekPendingComment().Value;
            Comment comment = Comment(pendingComment.Id, pendingComment.CommentID);
            // Entries whose comment or case can no longer be found, and comments with neither text
            // nor attachments, are popped without sending, and the chain moves on to the next
            // entry.
            if(comment == null ||
               CaseManager.Instance.TryGetCaseById(comment.Id, false) == null ||
               string.IsNullOrWhiteSpace(comment.Text) && comment.Attachments.Count() == 0)
            {
                PopPendingComment();
                return await ConsumeNextPendingComment();
            }


            // Marks every queued comment Pending, including comments an earlier failed chain set
            // to Error.
            SetPendingCommentsToState(CommentState.Pending);
            return await SendPendingCommentsHttpRequest(comment);
        }

        private async Task<Exception> SendPendingCommentsHttpRequest(Comment comment)
        {
            UpdateCommentState(comment.Id, comment.CommentID, CommentState.Pending);

            var attachments = new List<Stream>();
            foreach(AttachmentInfo attachmentInfo in comment.Attachments)
            {
                // Attachments whose file cannot be read back are left out, and the comment is
                // uploaded with the remaining images.
                Stream image = await _imageDiskStorage.ImageStreamFromDiskAsync(attachmentInfo);
                if(image != null)
                {
                    attachments.Add(image);
                }
            }

            string commentWithAttachmentsString =
                attachments.Count > 0 ? "Comment with attachments" : "Comment without attachments";
            try
            {
                // On success the entry is popped and marked Sent before the next entry is sent.
                await _caseModifier.AddCommentAsync(comment.Id, comment, attachments);
                PendingCommentSentWithSuccess(comment);
                Console.WriteLine(
                    $"{commentWithAttachmentsString} was successfully sent at {DateTime.UtcNow:yyyy-MMMM-dd dddd HH:mm:ss tt zz}");
                // Sends the next entry here, so the first send's task completes only when the queue
                // is drained or fails.
                return await ConsumeNextPendingComment();
            }
            catch(Exception e) when(e.Message.Contains("already exists") ||
                                    e.InnerException != null && e.InnerException.Message.Contains("already exists"))
            {
                // A server error mentioning "already exists" means the comment was stored before.
                // It is counted as sent, and the chain continues instead of stopping.
                Console.WriteLine(commentWithAttachmentsString + " was failed to send, error type : " +
                                  e.GetType().Name + ", error message: " + (e.InnerException?.Message ?? e.Message));
                PendingCommentSentWithSuccess(comment);
                return await ConsumeNextPendingComment();
            }
            catch(Exception e)
            {
                // Any other error ends the chain. All queued comments go to Error, CommentSent and
                // SendingAllCommentsDidFinish carry the exception, and the entry stays queued for
                // a later chain.
                PendingCommentSentWithFailure(comment, e);
                Console.WriteLine(commentWithAttachmentsString + " was failed to send, error type : " +
                                  e.GetType().Name + ", error message: " + e.Message);
                return e;
            }
            finally
            {
                // Streams are disposed whatever the outcome. On success this runs only after the
                // rest of the chain has finished, because the recursive call is inside the try.
                foreach(Stream attachment in attachments)
                {
                    attachment.Dispose();
                }
            }
        }

        private void DidFinish(Exception exception)
        {
            SendingAllCommentsDidFinish?.Invoke(exception);
        }

        /// <summary>
        /// Removes the head entry, the one ConsumeNextPendingComment peeked. It then marks the
        /// comment Sent, which also moves the case's Modified time, and notifies listeners about
        /// the comment and its case.
        /// </summary>
        private void PendingCommentSentWithSuccess(Comment comment)
        {
            PopPendingComment();
            UpdateCommentState(comment.Id, comment.CommentID, CommentState.Sent);
            CommentSent?.Invoke(new Guid(comment.Id), null);
            CaseManager.Instance.CaseUpdated?.Invoke(comment.Id);
        }

        private void PendingCommentSentWithFailure(Comment comment, Exception e)
        {
            SetPendingCommentsToState(CommentState.Error);
            CommentSent?.Invoke(new Guid(comment.Id), e);
            DidFinish(e);
        }
    }
}
