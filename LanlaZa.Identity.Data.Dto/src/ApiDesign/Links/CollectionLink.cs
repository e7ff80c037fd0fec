/*
 * A Link whose relation is fixed to "collection"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class CollectionLink : Link
    {
        public const string Relation = "collection";

        public CollectionLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
