using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A company with its address and the roles it holds.
    /// </summary>
    public class Company
    {
        public string Name { get; set; }
        public Address Address { get; set; }
        public List<AssignedRole> Roles { get; set; }
    }
}
