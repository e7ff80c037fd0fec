/*
 * Input for Create, carrying the new group's id, email, name, company id and default flag.
 */
using System;

namespace LanlaZa.Identity.TreatmentGroups.Client.Models
{
    public class CreateTreatmentGroupModel
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public Guid CompanyId { get; set; }
        public bool IsDefault { get; set; }
    }
}
