namespace LanlaZa.Identity.TreatmentGroups.Client.Models
{
    /// <summary>
    /// Request body for adding a member to a treatment group.
    /// </summary>
    public class CreateTreatmentGroupMemberModel
    {
    }
}
