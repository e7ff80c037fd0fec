namespace LanlaZa.Mobile.DataStructures.Settings
{
    /// <summary>
    /// Keys of the saved case-list filters; the names the case list reads are aliases of the ones the case manager writes.
    /// </summary>
    public enum ActiveCase
    {
        Search,
        BySearch = Search,
        ByRecent,
        ByNew = ByRecent,
        ByConnectionsIds
    }
}
