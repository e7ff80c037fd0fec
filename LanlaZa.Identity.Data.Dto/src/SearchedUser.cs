namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// One user found by a user search.
    /// </summary>
    public class SearchedUser
    {
    }
}
