namespace LanlaZa.Mobile.Apps.Shared.ViewModels
{
    /// <summary>
    /// What the settings screen is asked to show or do next.
    /// </summary>
    public enum SettingsStates
    {
        Cutoff,
        CutoffChanged,
        LanguagePreference,
        NotificationSettings,
        CacheCleanup
    }
}
