/*
 * Carries the roles assigned to a user, optionally tied to one company.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Dto
{
    public class AggregatedUserRoles
    {
        public Guid? CompanyId { get; set; }
        public List<AssignedRole> Roles { get; set; }
    }
}
