/*
 * A role given to a user, stored as a name and a label.
 */
namespace LanlaZa.Identity.Data.Dto
{
    public class AssignedRole
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }
}
