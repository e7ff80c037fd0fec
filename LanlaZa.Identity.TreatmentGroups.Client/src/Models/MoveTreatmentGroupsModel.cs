/*
 * Input for MoveToNewCompany, giving the source and target company ids.
 */
using System;

namespace LanlaZa.Identity.TreatmentGroups.Client.Models
{
    public class MoveTreatmentGroupsModel
    {
        public Guid FromCompanyId { get; set; }
        public Guid ToCompanyId { get; set; }
    }
}
