using System;

namespace LanlaZa.Communicate.MetaDataService.Dto.Events
{
    /// <summary>
    /// Service bus message, containing case delete information.
    /// </summary>
    public class DeletedCaseNotificationMessage
    {
        /// <summary>
        /// Carries only the version and the Id of the deleted case.
        /// </summary>
        public string MessageVersion { get; set; }
        public Guid CaseId { get; set; }
    }
}
