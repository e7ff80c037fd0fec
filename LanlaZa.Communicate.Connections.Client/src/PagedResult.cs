using System.Collections.Generic;

namespace LanlaZa.Communicate.Connections.Client
{
    /// <summary>
    /// One page of a paged lookup.
    /// </summary>
    public class PagedResult<T>
    {
        public List<T> Items { get; set; }
    }
}
