/*
 * A list of employments with links. DefaultEmployment is a string, not a Guid like Employment.Id.
 */
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class EmploymentsResult : ApiResource
    {
        public List<Employment> Employments { get; set; }
        public string DefaultEmployment { get; set; }
    }
}
