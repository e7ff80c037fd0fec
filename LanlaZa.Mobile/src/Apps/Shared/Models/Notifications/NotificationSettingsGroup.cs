/*
 * A titled list of notification settings of one group type. ContainsSetting reports whether any
 * item in the list has the given NotificationSettingsType.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanlaZa.Mobile.Apps.Shared.Models.Notifications
{
    public class NotificationSettingsGroup
    {
        public string Title { get; set; }
        public List<NotificationSettingsItem> Settings { get; set; }
        public NotificationSettingsGroupType Type { get; set; }

        public bool ContainsSetting(NotificationSettingsType item)
        {
            return Settings.Any(s => s.Type == item);
        }
    }
}
