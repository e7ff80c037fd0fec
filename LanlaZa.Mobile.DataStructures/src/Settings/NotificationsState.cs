/*
 * Notification states, from pending permission through enabled or disabled.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    public enum NotificationsState
    {
        AllowedPending,
        Enabled,
        Disabled,
        DisablePending,
        AllowakenFailed
    }
}
