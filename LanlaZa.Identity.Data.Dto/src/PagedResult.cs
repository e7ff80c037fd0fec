/*
 * One page of items with its count, page number, last page and page size, plus the search, filter
 * and sort strings. Nothing here checks that Page stays within LastPage.
 */
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class PagedResult<T> : ApiResource
    {
        public int Count { get; set; }
        public int Page { get; set; }
        public int LastPage { get; set; }
        public int PageSize { get; set; }
        public string Search { get; set; }
        public string Filter { get; set; }
        public string Sort { get; set; }
        public List<T> Items { get; set; }
    }
}
