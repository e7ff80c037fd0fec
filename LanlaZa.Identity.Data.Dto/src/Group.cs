namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A group of employees within a company.
    /// </summary>
    public class Group
    {
    }
}
