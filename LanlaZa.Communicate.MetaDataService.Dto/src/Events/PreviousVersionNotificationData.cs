namespace LanlaZa.Communicate.MetaDataService.Dto.Events
{
    /// <summary>
    /// Message data for case properties where NotificationRule.IncludeBeforeState should be respected.
    /// </summary>
    public class PreviousVersionNotificationData
    {
        public string CaseState { get; set; }
        public string CaseStateFlag { get; set; }
    }
}
