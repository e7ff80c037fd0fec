/*
 * Models a case as a mutable serializable struct that holds its actors, model and scan files,
 * attachments, state history, and patient and status fields. Derived properties find the smile
 * design before and after photos by file name, pick an overview thumbnail, and merge model and
 * scan files. The workflow methods look up the caller's roles among the actors by account ID to
 * decide which action step applies. They then advance State and Status and hand the case by
 * reference to its StateHistory. Equality compares every stored field, with patient names ignoring
 * case, and sorting puts the newest Modified first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.DataStructures.History;
using LanlaZa.Mobile.DataStructures.Model;
using System.Collections;

namespace LanlaZa.Mobile.DataStructures.Case {
    [Serializable]
    public struct Case : IComparable<Case>, IEquatable<Case>, IEntity
    {
        /// <summary>
        /// Only this constructor fills every collection and string; default(Case) leaves them null.
        /// The times start at DateTime's default value, IsRead starts true, and DeliveryDate, Href
        /// and RegionId start null.
        /// </summary>
        public Case(string caseId) {
            Id = caseId;
            Actors = new HashSet<CaseActor>();
            ModelElements = new HashSet<ModelInfo>();
            ScanFiles = new HashSet<ModelInfo>();
            AttachmentInfo = new SortedSet<AttachmentInfo>();
            StateHistory = new StateHistory();
            CaseNumber = string.Empty;
            PatientFirstName = string.Empty;
            PatientLastName = string.Empty;
            Material = string.Empty;
            CaseTypeID = string.Empty;
            CreatorAccountID = string.Empty;
            CreatorClientDatabaseID = string.Empty;
            State = State.Unknown;
            Status = Status.Unknown;
            CaseState = CaseState.Unknown;
            IsRead = true;
            IsHidden = false;
            Version = 0;
            Created = new DateTime();
            Modified = new DateTime();
            CreatedServerTime = new DateTime();
            UpdatedServerTime = new DateTime();
            DeliveryDate = null;
            Href = null;
            RegionId = null;
        }


        public string Id { get; set; }

        public string RegionId { get; set; }

        /// <summary>
        /// Because Case is a struct, a copy holds references to the same collection objects as the
        /// original, so a change made to a set through one copy shows in the other.
        /// </summary>
        public HashSet<CaseActor> Actors { get; set; }
        public HashSet<ModelInfo> ModelElements { get; set; }
        public HashSet<ModelInfo> ScanFiles { get; set; }
        public SortedSet<AttachmentInfo> AttachmentInfo { get; set; }
        public StateHistory StateHistory { get; set; }

        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public DateTime CreatedServerTime { get; set; }
        public DateTime UpdatedServerTime { get; set; }
        public string CreatorAccountID { get; set; }
        public string CreatorClientDatabaseID { get; set; }
        public string CaseNumber { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }

        /// <summary>
        /// Trims each name and joins them with one space, so two empty names give a single space.
        /// </summary>
        public string PatientName
        {
            get
            {
                var firstName = PatientFirstName.Trim();
                var lastName = PatientLastName.Trim();
                return firstName + " " + lastName;
            }
        }

        public string Material { get; set; }
        public string CaseTypeID { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public State State { get; set; }
        public Status Status { get; set; }
        public CaseState CaseState { get; set; }
        public bool IsRead { get; set; }
        public int Version { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets the attachment representing the first "real" attachment,
        /// i.e. if there is a smiledesign, the overview picture shouldn't be set
        /// to this as this could be a "before" picture.
        /// </summary>
        /// <param name="includeSmileDesign">If set smiledesign attachments will
        /// be considered as potential thumbnails.</param>
        /// <returns>Attachment representing an overview image or null if no such
        /// image exists.</returns>
        public AttachmentInfo OverviewThumbnail(bool includeSmileDesign = false) {
            if (includeSmileDesign) {
                return AttachmentInfo.FirstOrDefault();
            }
            // Reads both smile design photos once, before the search, instead of rescanning the
            // set for every attachment. AttachmentInfo is a SortedSet, so "first" means first in
            // its sort order.
            var after = SmileDesignAfter;
            var before = SmileDesignBefore;
            return AttachmentInfo.FirstOrDefault(attachment =>
                attachment != after && attachment != before);
        }

        public Uri Href { get; set; }

        public bool HasSmileDesign
        {
            get
            {
                // Both photos must be present; finding only one gives false.
                return SmileDesignBefore != default(AttachmentInfo) &&
                       SmileDesignAfter != default(AttachmentInfo);
            }
        }

        public bool HasRestorationModels
        {
            // True when either ModelElements or ScanFiles has any entry, because
            // RestorationModelInfo merges both.
            get { return RestorationModelInfo.Any(); }
        }

        public AttachmentInfo SmileDesignBefore
        {
            get
            {
                return AttachmentInfo.FirstOrDefault(a =>
                {
                    // A file counts as the before photo when its name starts with the first tag or
                    // contains the second identifier anywhere; null or empty names never match.
                    var beforeTag = ("PatientEngagement.SmileDesign.Photo", "74B05397-7AE2-44B8-8043-72F4730D0040");
                    return !string.IsNullOrEmpty(a.FileName) &&
                            (a.FileName.StartsWith(beforeTag.Item1) || a.FileName.Contains(beforeTag.Item2));
                });
            }
        }

        public AttachmentInfo SmileDesignAfter
        {
            get
            {
                return AttachmentInfo.FirstOrDefault(a =>
                    {
                        // Uses the same matching rule as SmileDesignBefore, with the simulation
                        // tags.
                        var afterTag = ("PatientEngagement.SmileDesign.Simulation", "BB2FBDF8-5832-48E6-8372-A7D0ADE427D8");
                        return !string.IsNullOrEmpty(a.FileName) &&
                            (a.FileName.StartsWith(afterTag.Item1) || a.FileName.Contains(afterTag.Item2));
                    });
            }
        }

        public IEnumerable<Comment> Comments
        {
            // Gathers the comments of every history entry, drops duplicates using the comment
            // type's equality, and lists the newest TimeStamp first. The query runs again each
            // time the sequence is enumerated.
            get { return StateHistory.History.SelectMany(list => list.Comments).Distinct().OrderByDescending(c => c.TimeStamp); }
        }

        public HashSet<ModelInfo> RestorationModelInfo
        {
            get
            {
                // Builds a new set on every read, so adding to it does not change the case. An
                // item found in both sources appears once, according to ModelInfo's equality.
                var outList = new HashSet<ModelInfo>();
                foreach (var model in ModelElements)
                {
                    outList.Add(model);
                }

                foreach (var scan in ScanFiles)
                {
                    outList.Add(scan);
                }

                return outList;
            }
        }

        public List<CaseActor> FilterActorsByUsername(string username)
        {
            // Keeps every actor whose email differs from username, ignoring case, so the named
            // user drops out of the list. ToLower follows the current culture. The CaseActor
            // constructor turns a missing email into an empty string.
            return Actors.Where(p => p.Email.ToLower() != username.ToLower()).ToList();
        }

        public void AddComment(Comment comment)
        {
            StateHistory.AddComment(comment);
        }

        public void AddComments(IEnumerable<Comment> comments)
        {
            // Adds the comments one at a time, in the order the sequence yields them.
            foreach (var comment in comments)
            {
                StateHistory.AddComment(comment);
            }
        }

        public bool UpdateStateHistory(bool setLocalStateDate, Status status, string userId)
        {
            // The action step must be worked out from State and Status as they were, before
            // UpdateStateLocally overwrites them.
            var actionState = CurrentActionState(userId);
            UpdateStateLocally(actionState, status);
            if (setLocalStateDate)
            {
                Modified = DateTime.UtcNow;
            }

            // Passes this struct by reference, so StateHistory reads and can change this instance
            // rather than a copy. Its result becomes the return value.
            return StateHistory.UpdateWithCaseState(ref this, setLocalStateDate, userId);
        }

        /// <summary>
        /// Picks the action step for the user. Approved or Rejected rules out every step. A Scanned
        /// case gives Scan to a designer who is not also a doctor. MarginLineDesigned and
        /// CADDesigned cases give their step to a manufacturer or a doctor. Example: State
        /// CADDesigned, Status Pending and a user with the Doctor role give Design.
        /// </summary>
        public ActionState CurrentActionState(string userId)
        {
            if (Status == Status.Approved || Status == Status.Rejected)
            {
                return ActionState.None;
            }

            if (State == State.Scanned && CurrentUserHasRole(ActorRole.Designer, userId) && !CurrentUserHasRole(ActorRole.Doctor, userId))
            {
                return ActionState.Scan;
            }

            if (State == State.MarginLineDesigned)
            {
                if (CurrentUserHasRole(ActorRole.Manufacturer, userId) || CurrentUserHasRole(ActorRole.Doctor, userId))
                {
                    return ActionState.MarginLine;
                }
            }

            if (State == State.CADDesigned)
            {
                if (CurrentUserHasRole(ActorRole.Manufacturer, userId) || CurrentUserHasRole(ActorRole.Doctor, userId))
                {
                    return ActionState.Design;
                }
            }
            return ActionState.None;
        }

        /// <summary>
        /// Gives Me when the user's roles match the party expected to act at the current State, and
        /// Other otherwise. Once Status is no longer Pending, Other becomes Nothing. Example: State
        /// Created and Status Approved give Me for a user with the Doctor role, and Nothing for a
        /// user without it.
        /// </summary>
        public StatusInitiator Initiator(string userId)
        {
            var initiator = StatusInitiator.Other;

            // The tests are exclusive and checked in order. A MarginLineDesigned case counts only
            // while Pending; otherwise it also fails the CADDesigned test, so initiator stays
            // Other.
            if (State == State.Created && CurrentUserHasRole(ActorRole.Doctor, userId))
            {
                initiator = StatusInitiator.Me;
            }
            else if (State == State.Scanned && CurrentUserHasRole(ActorRole.Designer, userId) && !CurrentUserHasRole(ActorRole.Doctor, userId))
            {
                initiator = StatusInitiator.Me;
            }
            else if (State == State.MarginLineDesigned && Status == Status.Pending)
            {
                if (CurrentUserHasRole(ActorRole.Manufacturer, userId) || CurrentUserHasRole(ActorRole.Doctor, userId))
                {
                    initiator = StatusInitiator.Me;
                }
            }
            else if (State == State.CADDesigned)
            {
                if (CurrentUserHasRole(ActorRole.Manufacturer, userId) || CurrentUserHasRole(ActorRole.Doctor, userId))
                {
                    initiator = StatusInitiator.Me;
                }
            }

            if (Status != Status.Pending)
            {
                return initiator == StatusInitiator.Other ? StatusInitiator.Nothing : StatusInitiator.Me;
            }

            return initiator;
        }

        /// <summary>
        /// Maps the action step to the State it completes. None leaves State unchanged, but Status
        /// is always overwritten.
        /// </summary>
        private void UpdateStateLocally(ActionState actionState, Status status)
        {
            switch (actionState)
            {
                case ActionState.MarginLine:
                    State = State.MarginLineDesigned;
                    break;
                case ActionState.Design:
                    State = State.CADDesigned;
                    break;
                case ActionState.Scan:
                    State = State.Scanned;
                    break;
                default:
                    // Do nothing
                    break;
            }

            Status = status;
        }

        /// <summary>
        /// Checks every actor whose AccountID matches userId, so a user listed more than once has
        /// the roles of all those entries. A userId that is absent from Actors has no role.
        /// </summary>
        private bool CurrentUserHasRole(ActorRole desiredRole, string userId)
        {
            foreach (var actor in Actors)
            {
                if (actor.AccountID == userId)
                {
                    foreach (var role in actor.Roles)
                    {
                        if (role == desiredRole)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false for null or for a boxed value of any other type; otherwise it unboxes and
        /// compares field by field.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            return Equals((Case)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the collections by their counts and the patient names without regard to case,
            // so two cases that Equals finds equal hash alike.
            unchecked { // Overflow is fine, just wrap
                int hash = 17;

                hash = hash * 23 + Id.GetHashCode();
                // The collections add only their counts, which is cheap; sequences that
                // SequenceEqual finds equal always have equal counts.
                hash = hash * 23 + Actors.Count;
                hash = hash * 23 + ModelElements.Count;
                hash = hash * 23 + ScanFiles.Count;
                hash = hash * 23 + AttachmentInfo.Count;
                hash = hash * 23 + StateHistory.GetHashCode();
                hash = hash * 23 + CaseNumber.GetHashCode();
                hash = hash * 23 + StringComparer.OrdinalIgnoreCase.GetHashCode(PatientFirstName);
                hash = hash * 23 + StringComparer.OrdinalIgnoreCase.GetHashCode(PatientLastName);
                hash = hash * 23 + Material.GetHashCode();
                hash = hash * 23 + CreatorClientDatabaseID.GetHashCode();
                hash = hash * 23 + State.GetHashCode();
                hash = hash * 23 + Status.GetHashCode();
                hash = hash * 23 + IsRead.GetHashCode();
                hash = hash * 23 + IsHidden.GetHashCode();
                hash = hash * 23 + Version.GetHashCode();
                hash = hash * 23 + Created.GetHashCode();
                hash = hash * 23 + Modified.GetHashCode();
                // A missing DeliveryDate adds 0.
                hash = hash * 23 + (DeliveryDate.HasValue ? DeliveryDate.GetHashCode() : 0);

                return hash;
            }
        }

        /// <summary>
        /// Example: if this case's Modified is later than other's,
        /// other.Modified.CompareTo(Modified) is negative, so this case sorts first. Cases with
        /// equal Modified compare as 0, whatever else differs.
        /// </summary>
        public int CompareTo(Case other) {
            // Strictly only to be used for sorting!!! Not to be used for anything else.

            if (GetType() != other.GetType()) {
                return 0;
            }

            // sort desc
            return other.Modified.CompareTo(Modified);
        }

        /// <summary>
        /// Compares the collections element by element in enumeration order; for the SortedSet of
        /// attachments this is its sort order. Patient names ignore case, as they do in
        /// GetHashCode.
        /// </summary>
        public bool Equals(Case o)
        {
            if (Actors.SequenceEqual(o.Actors) &&
                ModelElements.SequenceEqual(o.ModelElements) &&
                ScanFiles.SequenceEqual(o.ScanFiles) &&
                AttachmentInfo.SequenceEqual(o.AttachmentInfo) &&
                Created.Equals(o.Created) &&
                Modified.Equals(o.Modified) &&
                CreatedServerTime.Equals(o.CreatedServerTime) &&
                UpdatedServerTime.Equals(o.UpdatedServerTime) &&
                CreatorAccountID == o.CreatorAccountID &&
                CreatorClientDatabaseID == o.CreatorClientDatabaseID &&
                Id == o.Id &&
                StateHistory == o.StateHistory &&
                CaseNumber == o.CaseNumber &&
                string.Equals(PatientFirstName, o.PatientFirstName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(PatientLastName, o.PatientLastName, StringComparison.OrdinalIgnoreCase) &&
                (Material == o.Material) &&
                CaseTypeID == o.CaseTypeID &&
                DeliveryDate == o.DeliveryDate &&
                State == o.State &&
                Status == o.Status &&
                IsRead == o.IsRead &&
                Version == o.Version &&
                IsHidden == o.IsHidden)
            {
                // With both Hrefs set the URL comparison decides; otherwise the Hrefs, smile design
                // and comments must match as well.
                return Href != null && o.Href != null ? CompareUrls(Href, o.Href) :
                Href == o.Href &&
                HasSmileDesign == o.HasSmileDesign &&
                SmileDesignBefore == o.SmileDesignBefore &&
                SmileDesignAfter == o.SmileDesignAfter &&
                Comments.SequenceEqual(o.Comments);
            }

            // Any differing field makes the cases different.
            return false;
        }

        /// <summary>
        /// Compares the absolute URI forms with safe escapes decoded and letter case ignored, so
        /// two links that differ only in case count as equal.
        /// </summary>
        private bool CompareUrls(Uri u0, Uri u1) {
            return Uri.Compare(u0, u1, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
