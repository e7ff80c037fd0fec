/*
 * Criteria for selecting companies: the list of user IDs to match.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Dto
{
    public class CompanyFilter
    {
        public List<Guid> UserIds { get; set; }
    }
}
