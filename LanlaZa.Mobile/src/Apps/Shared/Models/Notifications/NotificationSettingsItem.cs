/*
 * One notification setting: its title, its type and a channel string such as "disabled".
 */
namespace LanlaZa.Mobile.Apps.Shared.Models.Notifications
{
    public class NotificationSettingsItem
    {
        public string Title { get; set; }
        public NotificationSettingsType Type { get; set; }
        public string Channel { get; set; }
    }
}
