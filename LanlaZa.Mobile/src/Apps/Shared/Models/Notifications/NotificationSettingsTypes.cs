namespace LanlaZa.Mobile.Apps.Shared.Models.Notifications
{
    /// <summary>
    /// The groups the notification settings screen shows: messages, and case status changes.
    /// </summary>
    public enum NotificationSettingsGroupType
    {
        Messages,
        Status
    }

    /// <summary>
    /// One kind of push message a user can switch on or off.
    /// </summary>
    public enum NotificationSettingsType
    {
        MessageReceived,
        Received,
        OrderAccepted,
        OrderRejected,
        DesignReceived,
        DesignAccepted,
        DesignRejected,
        Shipped
    }
}
