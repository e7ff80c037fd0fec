/*
 * A Link whose relation is fixed to "next"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class NextLink : Link
    {
        public const string Relation = "next";

        public NextLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
