using System.Collections.Generic;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;

namespace LanlaZa.Mobile.Apps.Shared
{
    /// <summary>
    /// Hands out the notification preferences shown on the notification settings screen.
    /// </summary>
    public interface INotificationSettingsService
    {
        List<NotificationSettingsGroup> GetSettings(bool isClinic);
    }
}
