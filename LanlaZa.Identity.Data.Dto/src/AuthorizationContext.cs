namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// What a user may do, alone or within a company.
    /// </summary>
    public class AuthorizationContext
    {
    }
}
