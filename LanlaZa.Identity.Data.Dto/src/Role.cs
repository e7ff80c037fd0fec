namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A role definition; Type names a RoleType (User, Company or Group).
    /// </summary>
    public class Role
    {
        public string Type { get; set; }
        public string Label { get; set; }
        public bool IsSelfAssignable { get; set; }
        public string Name { get; set; }
    }
}
