using System;

namespace LanlaZa.Mobile.Managers
{
    /// <summary>
    /// A push message about a case: its id, and whether the user opened the app through the message.
    /// </summary>
    public class CasePushNotificationArgs : EventArgs
    {
        public CasePushNotificationArgs(string caseId, bool openedByUser)
        {
            CaseId = caseId;
            OpenedByUser = openedByUser;
        }

        public string CaseId { get; }

        public bool OpenedByUser { get; }
    }
}
