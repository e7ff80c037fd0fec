using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.HttpHandling.Cases.Dto
{
    /// <summary>
    /// Ignored means the change was seen but not applied.
    /// </summary>
    public enum CaseUpdateType
    {
        Created,
        Deleted,
        Updated,
        Ignored,
        // The names the app reads them by.
        New = Created,
        Removed = Deleted,
        None = Ignored
    }
}
