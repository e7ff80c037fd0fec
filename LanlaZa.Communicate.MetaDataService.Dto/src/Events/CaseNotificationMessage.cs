using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto.Events
{
    /// <summary>
    /// Service bus message, containing case update information.
    /// </summary>
    public class CaseNotificationMessage
    {
        public string MessageVersion { get; set; }

        /// <summary>
        /// Region of the case, sent as a number.
        /// </summary>
        public int RegionId { get; set; }

        [Obsolete("Use NotificationReceiverId instead of this property")]
        public Guid ActorId { get; set; }

        public string ResourceLocation { get; set; }
        public DateTime UpdatedOn { get; set; }

        public string NotificationKey { get; set; }
        public Guid CaseId { get; set; }
        public Guid UpdateId { get; set; }

        /// <summary>
        ///  Id of the user or treatment group designed to receive the notification based on the notification rules.
        ///  The actor can either be a user of a treatment group.
        /// </summary>
        public Guid NotificationReceiverId { get; set; }

        /// <summary>
        /// Reads UpdateAuthor.UserId, or Guid.Empty when no author is set.
        /// The empty setter lets deserialization pass over the value without error.
        /// </summary>
        public Guid CaseUpdatedByUserId
        {
            get { return UpdateAuthor?.UserId ?? Guid.Empty; }
            set { }
        }

        /// <summary>
        /// The user that performed the update.
        /// </summary>
        public Author UpdateAuthor { get; set; }

        /// <summary>
        ///  Version number number of the updated case. 
        /// </summary>
        public int CaseVersion { get; set; }

        /// <summary>
        /// When resolved, the URL will contain the CaseId and another ID that is specific to
        /// this very update. This means that even if the update is the same, the URL will be
        /// different, and will not receive any cached results.
        /// </summary>
        public string CaseIncrementResourceLocation { get; set; }

        public string ScannerDisplayName { get; set; }
        public string ScannerSoftwareVersion { get; set; }
        public string ScannerSerialNumber { get; set; }

        public string CaseState { get; set; }
        public string CaseStateFlag { get; set; }
        /// <summary>
        /// Null when no previous state is included.
        /// </summary>
        public PreviousVersionNotificationData PreviousVersion { get; set; }
        public List<string> Indications { get; set; }
        public List<string> AssignedCategories { get; set; }
        /// <summary>
        /// Guids of case participants, not full Actor objects.
        /// </summary>
        public List<Guid> Actors { get; set; }
        
        /// <summary>
        /// Company (group) the case originated from.
        /// </summary>
        public string OriginCompany { get; set; }

        /// <summary>
        /// ClientId used to create the case.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Country and version of where the case was made.
        /// </summary>
        public CaseOrigin CaseOrigin { get; set; }

        public bool HasNewComment { get; set; }
    }
}
