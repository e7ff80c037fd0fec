namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    /// <summary>
    /// Selects how a case download runs.
    /// </summary>
    public enum DownloadType
    {
        Synchronize,
        Refresh,
        // The names the app asks with. A whole new list (after a new case was created, or after
        // the cache was emptied) synchronizes; the other downloads refresh, so that a new case
        // someone else commented on shows as unread.
        Full = Synchronize,
        NewOnly = Synchronize,
        All = Refresh,
        Incremental = Refresh,
        Delta = Refresh
    }
}
