/*
 * A Link whose relation is fixed to "prev"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class PreviousLink : Link
    {
        public const string Relation = "prev";

        public PreviousLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
