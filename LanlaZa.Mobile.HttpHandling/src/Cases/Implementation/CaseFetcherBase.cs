/*
 * Turns backend case DTOs and per-version increments into the mobile Case model. ConvertFullCase
 * builds a case from a full DTO via MapDtoCase, then adds scans, designs and, on request, comments
 * with their full text and the read flag. UpdateCaseFromIncrements walks a list of version
 * updates, fetches each increment newer than the case and folds it in through
 * UpdateCaseFromIncrement, which reuses the same static helpers. Those helpers write into the case
 * passed by ref, and the read flag compares comment authors with the user given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Converters;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Regions;
using Case = LanlaZa.Mobile.DataStructures.Case.Case;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public abstract class CaseFetcherBase : HandlerBase<ICaseMetadataClient>
    {
        /// <summary>
        /// Model types that scans and designs must map to before they are kept; any other type is
        /// dropped.
        /// </summary>
        private readonly HashSet<ModelType> _supportedModelTypes;
        /// <summary>
        /// The current user; its full name decides the read flag, and it is passed to the state
        /// conversion and the state history.
        /// </summary>
        private readonly UserInfo _user;

        protected CaseFetcherBase(ICaseMetadataClient caseMetadataClient, UserInfo userInfo, HashSet<ModelType> supportedModelTypes)
            : base(caseMetadataClient)
        {
            _supportedModelTypes = supportedModelTypes;
            _user = userInfo;
        }

        /// <summary>
        /// The case counts as read unless the first entry of its Comments is by someone else; both
        /// names go through ToLower, so differences in letter case are ignored. With no comments
        /// the case stays read.
        /// </summary>
        protected void SetRead(ref Case target)
        {
            target.IsRead = true;
            var comment = target.Comments.FirstOrDefault();
            if (comment != null && comment.Author.ToLower() != _user.FullName.ToLower())
            {
                target.IsRead = false;
            }
        }

        /// <summary>
        /// Converts a <see cref="Case"/> object from the backend into an object reside for the mobile clients.
        /// If <paramref name="updateComments"/> is true, then it will fetch individual comments.
        /// </summary>
        protected async Task<Case> ConvertFullCase(string regionId, Communicate.MetaDataService.Dto.Case order, bool updateComments, CancellationTokenSource cancellationSource, DownloadType downloadType = DownloadType.Refresh)
        {
            // MapDtoCase sets Modified to the creation time; it is replaced with UpdatedOn here so
            // the case reflects the last backend change.
            Case newCase = MapDtoCase(order, _user);
            newCase.RegionId = regionId;
            newCase.Modified = order.UpdatedOn;
            newCase.Version = order.Version;

            // Scans are built before designs; UpdateScans throws ArgumentNullException when
            // ModelElements is null.
            UpdateScans(ref newCase, order.Scans, order.ModelElements, _supportedModelTypes);
            UpdateModels(ref newCase, order.ModelElements, order.Designs, _supportedModelTypes);

            if (updateComments)
            {
                var fullComments = await GetFullCommentsForIncrement(regionId, order.Id.ToString(), order.Comments, cancellationSource);
                UpdateComments(ref newCase, order.Comments, fullComments);

                // The read flag is recomputed only for Refresh downloads and only when comments
                // were loaded; otherwise IsRead stays true from MapDtoCase.
                if (downloadType == DownloadType.Refresh)
                {
                    SetRead(ref newCase);
                }
            }

            return newCase;
        }

        protected async Task<CaseUpdateFullInfo> UpdateCaseFromIncrements(string regionId, Case target, IEnumerable<UpdatedCase> updates, CancellationTokenSource cancellationSource)
        {
            var isModelUpdated = false;
            var caseUpdateType = CaseUpdateType.Ignored;

            // Updates are checked in list order, and each applied increment sets target.Version to
            // the increment's version, so a later entry whose version is not above it is skipped.
            // Example: a target at version 3 with updates 4 then 5 fetches both; with 5 then 4,
            // once the increment for 5 reports version 5, the entry for 4 is skipped.
            foreach (var caseUpdate in updates)
            {
                if (target.Version < caseUpdate.Version)
                {
                    CaseIncrement caseIncrement = await DataClient.GetCaseIncrementAsync(regionId, caseUpdate, cancellationSource.Token);
                    // A failed increment is skipped without changing the update type, so the next
                    // newer entry is still tried.
                    if (caseIncrement.State == "Failed")
                    {
                        continue;
                    }

                    if (caseIncrement.State == "Deleted")
                    {
                        // Deleted ends the loop at once; changes from earlier increments are
                        // already in target, but isModelUpdated is reported as false.
                        return new CaseUpdateFullInfo(target, target.Id, CaseUpdateType.Deleted, caseUpdate.UpdatedTime, false);
                    }

                    Dictionary<string, string> fullComments = await GetFullCommentsForIncrement(regionId, target.Id, caseIncrement.Comments, cancellationSource);
                    isModelUpdated |= UpdateCaseFromIncrement(ref target, caseIncrement, fullComments, caseUpdate.UpdatedTime);
                    caseUpdateType = CaseUpdateType.Updated;
                }
            }

            // When no increment was applied the type stays Ignored and the case's existing
            // UpdatedServerTime is returned.
            return new CaseUpdateFullInfo(target, target.Id, caseUpdateType, target.UpdatedServerTime, isModelUpdated);
        }

        private bool UpdateCaseFromIncrement(ref Case target, CaseIncrement increment,
            IReadOnlyDictionary<string, string> comments, DateTime updatedServerTime)
        {
            target.Id = increment.CaseId.ToString();
            target.UpdatedServerTime = updatedServerTime;
            target.Modified = increment.UpdatedOn;
            target.Version = increment.Version;
            // At version 1 the update time is also recorded as the creation time.
            if (target.Version == 1)
            {
                target.CreatedServerTime = target.UpdatedServerTime;
            }
            // Delivery date and case number are overwritten only when the increment carries them,
            // so a missing value keeps the earlier one.
            if (increment.DeliveryDate.HasValue)
            {
                target.DeliveryDate = increment.DeliveryDate.Value;
            }
            if (increment.LanlaZaOrderNo != null)
            {
                target.CaseNumber = increment.LanlaZaOrderNo;
            }

            if (increment.ModelElements != null)
            {
                UpdateMaterialsAndCaseTypes(ref target, increment.ModelElements);
            }

            UpdateActors(ref target, increment.Actors);
            UpdateStateAndStatus(ref target, increment.State, increment.StateFlag, _user);
            UpdateComments(ref target, increment.Comments, comments);
            // Runs after the comments are added so the read check sees the comments from this
            // increment.
            SetRead(ref target);
            // Like the material update, an increment without a model element list leaves the scans
            // unchanged.
            var scanUpdated = increment.ModelElements != null && UpdateScans(ref target, increment.Scans, increment.ModelElements, _supportedModelTypes);
            var modelUpdated = UpdateModels(ref target, increment.ModelElements, increment.Designs, _supportedModelTypes);
            UpdateAttachments(ref target, increment.Attachments);

            // True when the increment yielded at least one supported DCM scan or design, not only
            // when these differ from the previous ones.
            return scanUpdated || modelUpdated;
        }

        /// <summary>
        /// Only comments flagged MoreTextAvailable are fetched, one request at a time; the map is
        /// keyed by the comment id string, and a repeated id keeps the first text.
        /// </summary>
        private async Task<Dictionary<string, string>> GetFullCommentsForIncrement(string regionId, string caseId, IEnumerable<Comment> comments, CancellationTokenSource cancellationTokenSource)
        {
            var fullComments = new Dictionary<string, string>();
            foreach (var comment in comments)
            {
                if (comment.MoreTextAvailable)
                {
                    var fullComment = await DataClient.GetFullCommentAsync(regionId, caseId, comment.Id, cancellationTokenSource.Token);
                    if (!fullComments.ContainsKey(comment.Id.ToString()))
                    {
                        fullComments.Add(comment.Id.ToString(), fullComment);
                    }
                }
            }

            return fullComments;
        }

        private static Case MapDtoCase(Communicate.MetaDataService.Dto.Case source, UserInfo user)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // New cases start as read with Modified equal to Created; ConvertFullCase later
            // overwrites Modified and may recompute IsRead.
            var order = new Case(source.Id.ToString())
            {
                IsRead = true,
                Created = source.Created,
                Modified = source.Created,
                CreatorAccountID = source.CreatorId.ToString(),
            };

            if (source.DeliveryDate != null)
            {
                order.DeliveryDate = source.DeliveryDate;
            }
            if (source.LanlaZaOrderNo != null)
            {
                order.CaseNumber = source.LanlaZaOrderNo;
            }

            // Case attachments are filled before any comments are added, so UpdateComment can
            // later remove the ones that belong to a comment.
            UpdateAttachments(ref order, source.Attachments);
            UpdatePatient(ref order, source);
            UpdateActors(ref order, source.Actors);
            UpdateStateAndStatus(ref order, source.State, source.StateFlag, user);
            UpdateMaterialsAndCaseTypes(ref order, source.ModelElements);

            return order;
        }

        private static void UpdateStateAndStatus(ref Case target, string stateString, string statusString, UserInfo user)
        {
            // The combined CaseState is computed only when at least one string is present; with
            // both null it keeps its previous value.
            if(stateString != null || statusString != null)
            {
                var state = CaseStateConverter.GetOrderState(statusString, stateString, user);
                // Undefined is treated as "no state recognised" and leaves the previous value in
                // place; the same rule applies to state and status below.
                if (state != CaseState.Undefined)
                {
                    target.CaseState = state;
                }
            }
            
            var newState = CaseStateConverter.GetStateFromString(stateString);
            // An archived state forces the status to Ok, whatever status string was sent.
            var newStatus = newState == State.Archived
                ? Status.Ok
                : CaseStateConverter.GetStatusFromString(statusString);

            if (newState != State.Undefined)
            {
                target.State = newState;
            }
            if (newStatus != Status.Undefined)
            {
                target.Status = newStatus;
            }

            // A history entry is added when either value was recognised; the status passed may
            // still be Undefined when only the state was.
            if (newState != State.Undefined || newStatus != Status.Undefined)
            {
                target.UpdateStateHistory(setLocalStateDate: false, status: newStatus, userId: user.UserId);
            }
        }

        /// <summary>
        /// Collects material names and restoration labels across all model elements and stores them
        /// as comma-separated strings. Example: elements with materials X and Y give Material "X,
        /// Y", and each restoration contributes its RestorationType and Unn joined by a space. An
        /// empty collection leaves both fields unchanged, while elements without names or
        /// restorations write empty strings.
        /// </summary>
        private static void UpdateMaterialsAndCaseTypes(ref Case target, IReadOnlyCollection<ModelElement> modelElements)
        {
            var material = new List<string>();
            var caseTypes = new List<string>();

            foreach (var modelElement in modelElements)
            {
                if (modelElement.MaterialDisplayName != null)
                {
                    material.Add(modelElement.MaterialDisplayName);
                }

                caseTypes.AddRange(modelElement.Restorations.Select(rest => rest.RestorationType + " " + rest.Unn));
            }

            if (modelElements.Count > 0)
            {
                target.CaseTypeID = string.Join(", ", caseTypes);
                target.Material = string.Join(", ", material);
            }
        }

        private static bool UpdateScans(ref Case target, IReadOnlyCollection<Scan> scans, IReadOnlyCollection<ModelElement> models, IReadOnlyCollection<ModelType> supportedModelTypes)
        {
            if (models == null)
            {
                throw new ArgumentNullException(nameof(models));
            }

            var scanList = new HashSet<ModelInfo>();
            if (scans != null)
            {
                foreach (var scan in scans)
                {
                    (ModelType modelType, ModelAffiliation affiliation) = ModelElementConverter.ModelTypeForTypeClass(scan.Type, models);

                    if (supportedModelTypes.Contains(modelType))
                    {
                        // Only DCM files are kept; the file type check ignores letter case, and
                        // the resource is named after the scan id with a .dcm suffix.
                        if (scan.FileType.ToLower() == "dcm")
                        {
                            var resource = new ModelResource($"{scan.Id}.dcm", scan.Href.AbsoluteUri, scan.Hash);
                            var render = ShaderConverter.ShaderForModelType(modelType, isTrios: true);
                            var renderInfo = new RenderInfo(render.ShaderType, render.Opacity);
                            var info = new ModelInfo(scan.Id.ToString(), resource, renderInfo, modelType, affiliation);

                            scanList.Add(info);
                        }
                    }
                }

                // ScanFiles is replaced only when something qualified, so an update with no
                // supported DCM scans keeps the previous scan list.
                if (scanList.Any())
                {
                    target.ScanFiles = scanList;
                }
            }
            return scanList.Any();
        }

        /// <summary>
        /// Mirrors UpdateScans for designs and writes to ModelElements; null designs leave the case
        /// unchanged and return false.
        /// </summary>
        private static bool UpdateModels(ref Case target, IReadOnlyCollection<ModelElement> models, IReadOnlyCollection<Design> designs, IReadOnlyCollection<ModelType> supportedModelTypes)
        {
            var modelList = new HashSet<ModelInfo>();
            if (designs != null)
            {
                foreach (var design in designs)
                {
                    (ModelType modelType, ModelAffiliation affiliation) = ModelElementConverter.ModelTypeForTypeClass(design.Type, models);

                    if (supportedModelTypes.Contains(modelType))
                    {
                        if (design.FileType.ToLower() == "dcm")
                        {
                            var resource = new ModelResource($"{design.Id}.dcm", design.Href.AbsoluteUri, design.Hash);
                            var render = ShaderConverter.ShaderForModelType(modelType, isTrios: true);
                            var renderInfo = new RenderInfo(render.ShaderType, render.Opacity);
                            var info = new ModelInfo(design.Id.ToString(), resource, renderInfo, modelType, affiliation);
                            modelList.Add(info);
                        }
                    }
                }

                if (modelList.Any())
                {
                    target.ModelElements = modelList;
                }
            }

            return modelList.Any();
        }

        private static void UpdateComments(ref Case target, IReadOnlyCollection<Comment> comments, IReadOnlyDictionary<string, string> fullText)
        {
            foreach (var comment in comments)
            {
                UpdateComment(ref target, comment, fullText);
            }
        }

        private static void UpdateComment(ref Case target, Comment comment, IReadOnlyDictionary<string, string> fullText)
        {
            // Uses the fetched full text when one exists for this comment id, otherwise the short
            // text from the DTO; the comment is stored as Sent.
            var commentText = fullText.ContainsKey(comment.Id.ToString()) ? fullText[comment.Id.ToString()] : comment.ShortComment;
            var commentModel = new DataStructures.Comments.Comment(
                caseId: target.Id,
                commentId: comment.Id,
                message: commentText,
                author: comment.Author,
                timestamp: comment.Timestamp,
                commentState: DataStructures.Comments.CommentState.Sent);

            foreach (var attachmentDto in comment.Attachments)
            {
                // new Uri with UriKind.Absolute throws UriFormatException when Href is not an
                // absolute URI.
                var attInfo = new DataStructures.Attachments.AttachmentInfo(attachmentDto.Id.ToString(), DataStructures.Attachments.AttachmentType.File,
                    new Uri(attachmentDto.Href, UriKind.Absolute), attachmentDto.Hash, attachmentDto.Name, target.Id);
                commentModel.AddAttachment(attInfo);
                // The attachment is removed from the case-level set so that an attachment of a
                // comment is listed under that comment rather than on the case.
                target.AttachmentInfo.RemoveWhere(element => element.AttachmentId == attachmentDto.Id.ToString());
            }

            target.AddComment(commentModel);
        }

        private static void UpdateAttachments(ref Case target, IReadOnlyCollection<Attachment> attachments)
        {
            // New attachments are added to the case's existing set rather than replacing it.
            var newAttachments = target.AttachmentInfo;
            foreach (var attachmentDto in attachments)
            {
                // Only image file types pass, and the comparison is case-sensitive, unlike the DCM
                // check for scans.
                if (attachmentDto.FileType != "image" && attachmentDto.FileType != "png" && attachmentDto.FileType != "jpg" && attachmentDto.FileType != "jpeg")
                {
                    continue;
                }

                var attInfo = new DataStructures.Attachments.AttachmentInfo(attachmentDto.Id.ToString(), DataStructures.Attachments.AttachmentType.File,
                    new Uri(attachmentDto.Href, UriKind.Absolute), attachmentDto.Hash, attachmentDto.Name, target.Id);
                newAttachments.Add(attInfo);
            }

            target.AttachmentInfo = newAttachments;
        }

        private static void UpdatePatient(ref Case target, Communicate.MetaDataService.Dto.Case caseDto)
        {
            // The name is split at the last space: everything before it becomes the first name and
            // the final word the last name. Example: "A B C" gives first "A B" and last "C". With
            // no space, LastIndexOf returns -1, so the whole string becomes the last name and the
            // first name stays empty.
            var lastName = caseDto.PatientName.Substring(caseDto.PatientName.LastIndexOf(' ') + 1);
            var backInd = caseDto.PatientName.LastIndexOf(' ');
            string firstName = "";
            if (backInd >= 0)
            {
                firstName = caseDto.PatientName.Remove(backInd);
            }
            target.PatientFirstName = firstName;
            target.PatientLastName = lastName;
        }

        private static void UpdateActors(ref Case target, IEnumerable<Actor> actorsDto)
        {
            foreach (var actorDto in actorsDto)
            {
                // Actors with an empty GUID are skipped, roles that convert to None are dropped,
                // and each remaining actor is appended to target.Actors.
                if (actorDto.Id == Guid.Empty)
                {
                    continue;
                }

                var roles = new HashSet<ActorRole>(actorDto.Roles.Select(RoleConverter.GetRoleFromString).Where(r => r != ActorRole.None));
                var id = actorDto.Id.ToString();
                var name = actorDto.Name;
                var email = actorDto.Email;

                var actor = new CaseActor(id, name, email, roles);
                target.Actors.Add(actor);
            }
        }
    }
}
