using System;

namespace LanlaZa.Identity.TreatmentGroups.Dto
{
    /// <summary>
    /// A treatment group: the unit that sends and receives cases for a company.
    /// </summary>
    public class TreatmentGroup
    {
        public Guid Id { get; set; }
    }
}
