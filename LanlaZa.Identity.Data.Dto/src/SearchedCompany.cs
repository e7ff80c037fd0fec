namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// One company found by a company search.
    /// </summary>
    public class SearchedCompany
    {
    }
}
