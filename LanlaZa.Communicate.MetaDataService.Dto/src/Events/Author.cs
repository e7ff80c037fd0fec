/*
 * Identifies who made an update by user, treatment group and company ids.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto.Events
{
    public class Author
    {
        public Guid UserId { get; set; }
        public Guid TreatmentGroupId { get; set; }
        public Guid CompanyId { get; set; }
    }
}
