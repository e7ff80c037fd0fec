namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    /// <summary>
    /// Selects how a case download runs.
    /// </summary>
    public enum DownloadType
    {
        Synchronize,
        Refresh
    }
}
