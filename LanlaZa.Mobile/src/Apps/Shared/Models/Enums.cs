namespace LanlaZa.Mobile.Apps.Shared.Models
{
    /// <summary>
    /// The rows of the settings screen, shown in this order (SettingsViewModel makes one per value).
    /// </summary>
    public enum OptionType
    {
        Cutoff,
        NotificationSettings,
        LanguagePreference,
        CacheCleanup,
        Support,
        PrivacyPolicy,
        Licensing,
        LogOut
    }

    /// <summary>
    /// Side menu entries. The screens come first, in the order the menu lists them, right after None
    /// (the menu adapter indexes its rows by value minus one); Nothing is None under the name navigation uses.
    /// </summary>
    public enum MenuEnum
    {
        None,
        OrderList,
        Create,
        Settings,
        HelpCenter,
        Logout,
        MarketPlace,
        Team,
        SupportChat,
        Nothing = None
    }

    /// <summary>
    /// What a case-list filter entry selects by: a connection (with its logo) or smile-design cases.
    /// </summary>
    public enum FilterType
    {
        Connection,
        Smile
    }
}
