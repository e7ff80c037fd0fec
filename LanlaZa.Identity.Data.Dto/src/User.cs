/*
 * Extends BaseUser with the list of roles assigned to the user.
 */
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Dto
{
    public class User : BaseUser
    {

        public List<AssignedRole> Roles { get; set; }
    }
}
