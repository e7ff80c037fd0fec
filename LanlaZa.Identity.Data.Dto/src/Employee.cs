namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A user employed by a company.
    /// </summary>
    public class Employee
    {
    }
}
