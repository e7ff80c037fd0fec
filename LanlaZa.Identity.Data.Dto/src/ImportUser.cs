namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A user carried over from an earlier user store.
    /// </summary>
    public class ImportUser
    {
    }
}
