using System.Collections.Generic;

namespace LanlaZa.Identity.TreatmentGroups.Dto
{
    /// <summary>
    /// One page of a paged lookup.
    /// </summary>
    public class PagedResult<T>
    {
        public List<T> Items { get; set; }
    }
}
