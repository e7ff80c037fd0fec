namespace LanlaZa.Identity.TreatmentGroups.Dto
{
    /// <summary>
    /// A user's membership of a treatment group.
    /// </summary>
    public class TreatmentGroupMember
    {
    }
}
