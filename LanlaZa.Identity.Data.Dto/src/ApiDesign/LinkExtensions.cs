/*
 * Self returns the first link whose Rel equals "self", ignoring case, or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto.ApiDesign
{
    public static class LinkExtensions
    {
        public static Link Self(this List<Link> links)
        {
            return links.FirstOrDefault(x => x.Rel.Equals(SelfLink.Relation, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
